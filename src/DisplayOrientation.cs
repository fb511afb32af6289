/*
 * Classifies the screen shape by comparing Screen.width with Screen.height: wider is Landscape,
 * taller is Portrait, equal is Square, and Unknown is never returned.
 */
using UnityEngine;

public static class DisplayOrientation {
    public enum DisplayOrientations {
        Portrait,
        Landscape,
        Square,
        Unknown
    }

    public static DisplayOrientations CurrentDisplayOrientation {
        get {
            if(Screen.width > Screen.height)
                return DisplayOrientations.Landscape;

            if(Screen.height > Screen.width)
                return DisplayOrientations.Portrait;

            return DisplayOrientations.Square;
        }
    }
}
