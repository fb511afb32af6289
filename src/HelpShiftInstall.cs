/*
 * Gets the Helpshift SDK singleton and installs it when this component starts.
 */
using UnityEngine;
using Helpshift;
using TMPro;
using System.Linq.Expressions;

public class HelpShiftInstall : MonoBehaviour
{
    public void Start()
    {
        HelpshiftSdk helpshift = HelpshiftSdk.getInstance();
        helpshift.install();
    }
}
