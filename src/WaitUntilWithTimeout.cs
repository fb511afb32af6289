using System;
using UnityEngine;

/// <summary>Waits until the predicate holds or the time is up, whichever comes first.</summary>
public class WaitUntilWithTimeout : CustomYieldInstruction
{
    private readonly Func<bool> predicate;
    private readonly float endTime;

    public WaitUntilWithTimeout(Func<bool> predicate, float timeoutSeconds)
    {
        this.predicate = predicate;
        endTime = Time.realtimeSinceStartup + timeoutSeconds;
    }

    public override bool keepWaiting => !predicate() && Time.realtimeSinceStartup < endTime;
}
