/*
 * Drives two scene-changing components through the simulated engine. A ClearPlayerPrefs button
 * wipes stored prefs and moves to the Start scene. LoadScene components change scene either after
 * a timer or when their button method is called.
 */
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class SceneButtonTests : EngineTest
{
    [Test]
    public void J29_ClearPrefsWipesAndLoadsSceneThree()
    {
        Button button = null;
        Engine.AddScene("Consent", () =>
        {
            button = Make<Button>("ClearPrefs");
            button.gameObject.AddComponent<ClearPlayerPrefs>();
        });
        // The other scenes are registered empty so that loading any of them succeeds.
        foreach (var name in new[] { "Menu", "MatchLevel", "Start" }) Engine.AddScene(name, () => { });
        Engine.LoadScene("Consent");
        PlayerPrefs.SetString("Nickname", "Quint");
        Engine.Frames(1);

        button.OnSubmit(null);
        // The wipe happens during the submit itself, but the scene change only shows after the
        // next frame.
        Assert.That(PlayerPrefs.HasKey("Nickname"), Is.False);
        Engine.Frames(1);
        Assert.That(Engine.ActiveScene, Is.EqualTo("Start"));
        // Unity's overloaded == makes a destroyed component compare equal to null, so this shows
        // the Consent scene was unloaded.
        Assert.That(button == null, "the old scene is gone");
    }

    [Test]
    public void LoadSceneWaitsOrWaitsForTheButton()
    {
        LoadScene timed = null, manual = null;
        Engine.AddScene("Splash", () =>
        {
            timed = Make<LoadScene>();
            timed.sceneName = "Menu";
            timed.isTimed = true;
            timed.loadTime = 2;
            manual = Make<LoadScene>();
            manual.sceneName = "Other";
        });
        Engine.AddScene("Menu", () => { });
        Engine.AddScene("Other", () => { });
        Engine.LoadScene("Splash");

        // At 1.5 seconds the 2-second timer has not fired; one more second brings the total to
        // 2.5, past loadTime.
        Engine.Seconds(1.5f);
        Assert.That(Engine.ActiveScene, Is.EqualTo("Splash"));
        Engine.Seconds(1);
        Assert.That(Engine.ActiveScene, Is.EqualTo("Menu"));

        Engine.LoadScene("Splash");
        // manual never sets isTimed, so only ButtonLoad moves it on.
        manual.ButtonLoad();
        Engine.Frames(1);
        Assert.That(Engine.ActiveScene, Is.EqualTo("Other"));
    }
}
