/*
 * Loads the scene named `sceneName`, either by itself after `loadTime` seconds when `isTimed` is
 * on, or whenever `ButtonLoad` is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour
{
    public string sceneName;
    public bool isTimed = false;
    public float loadTime;

    /// <summary>
    /// Start runs as a coroutine; when `isTimed` is false it ends at once without loading anything.
    /// </summary>
    private IEnumerator Start() {
        if(isTimed) {
            yield return new WaitForSeconds(loadTime);
            SceneManager.LoadScene(sceneName);
        }
    }

    public void ButtonLoad() {
        SceneManager.LoadScene(sceneName);
    }

}
