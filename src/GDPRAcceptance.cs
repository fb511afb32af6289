using UnityEngine;

/// <summary>
/// Small code module that holds whether the user has accepted the privacy policies and terms and conditions.
/// </summary>
public class GDPRAcceptance : MonoBehaviour
{
    /// <summary>
    /// Static, so every scene reads one flag; it is not saved and starts false on each launch.
    /// </summary>
    public static bool Accepted = false;

    public void AcceptedGDPR()
    {
        Accepted = true;
    }

}
