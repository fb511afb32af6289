/*
 * The continue button loads the menu scene, first shutting down the Bolt network when it is
 * running.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartMatchmaking : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button continueButton;
    public UnityEngine.UI.Button ContinueButton => this.continueButton; 

    void Start()
    {
        // Restart is public, so it can also be called directly without the button.
        this.ContinueButton.onClick.AddListener(() => this.Restart());
    }
    
    public void Restart()
    {
        if (BoltNetwork.isRunning)
            BoltLauncher.Shutdown();
        
        SceneManager.LoadScene("Menu");
    }
}
