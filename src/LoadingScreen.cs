/*
 * Shows a loading overlay with a random tip and a sprite loaded from Resources by name, and can
 * follow it with a scene load. LoadSceneSequence waits for LoadSequence to finish, then waits
 * loadDelay more before loading the named scene. The fade-out path dims the overlay image and
 * hides it. It then raises ScreenFadedOut a frame later and unloads the sprite that LoadSequence
 * loaded.
 */
using DG.Tweening;
using CALDEZO;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {
    [SerializeField] private string ImageName;
    [SerializeField] private Image screenHolder;
    [SerializeField] private GameObject LoadingGo;
    [SerializeField] private string[] tipMessages;
    [SerializeField] private Text currentText;

    private Sprite currentScreen;

    public event Action ScreenFadedOut;

    public void OpenLoadingScreen(float delay)
        => StartCoroutine(LoadSequence(delay));

    public void OpenLoadingScreenAndLoadScene(string name, float Startdelay, float loadDelay)
        => StartCoroutine(LoadSceneSequence(name, Startdelay, loadDelay));

    /// <summary>
    /// Shows the screen, then loads the scene loadDelay seconds later.
    /// </summary>
    IEnumerator LoadSceneSequence(string name, float startDelay, float loadDelay) {
        yield return StartCoroutine(LoadSequence(startDelay));
        yield return new WaitForSeconds(loadDelay);
        SceneManager.LoadScene(name);
    }

    public IEnumerator LoadSequence(float delay) {
        if(delay > 0)
            yield return new WaitForSeconds(delay);

        LoadingGo.WithActiveFlag(true);
        screenHolder.gameObject.WithActiveFlag(true);

        // The int overload of Random.Range excludes the upper bound, so any index from 0 to
        // Length-1 can be picked; tipMessages must not be empty.
        currentText.text = tipMessages[UnityEngine.Random.Range(0, tipMessages.Length)];
        // The loaded sprite is kept in currentScreen so the fade-out can release it with
        // Resources.UnloadAsset.
        currentScreen = CurrentSprite;
        screenHolder.sprite = currentScreen;
    }


    Sprite CurrentSprite => Resources.Load<Sprite>(ImageName);

    IEnumerator FadeoutSequence() {
        yield return StartCoroutine(FadeScreen(1f, 0f));
        screenHolder.sprite = null;
        screenHolder.gameObject.WithActiveFlag(false);
        yield return null;
        ScreenFadedOut?.Invoke();
        Resources.UnloadAsset(currentScreen);
        currentScreen = null;
    }

    IEnumerator FadeScreen(float start, float end) {
        float timeElapsed = 0;
        float tweenSpeed = 0.75f;
        Color col = screenHolder.color;
        col.a = start;
        // Alpha moves away from start at 0.75 per second: after 0.5 s it is |1 - 0.375| = 0.625,
        // and the loop ends once elapsed time passes about 1.33 s.
        while(timeElapsed * tweenSpeed <= 1f) {
            timeElapsed += Time.deltaTime;
            screenHolder.color = col;
            col.a = Mathf.Abs(start - timeElapsed * tweenSpeed);
            yield return null;
        }
    }
}
