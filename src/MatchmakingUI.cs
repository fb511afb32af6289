/*
 * Wires the lobby UI to a Matchmaking instance for quick play, hosting with a code and joining by
 * code. Init relies on Awake having created the connection dictionary that the PlayerConnected and
 * PlayerDisconnected handlers fill and drain. Button listeners call into Matchmaking, and
 * Matchmaking's events drive the UI back. Joined players appear as copies of a template row, and
 * status messages are routed by their localized prefix. Match start swaps the lobby camera for the
 * match camera and canvas until EnableMatch hides the remaining lobby and loading screens.
 * LoadingLerp holds a progress value capped by step marks.
 */
using CALDEZO;
using CALDEZO.SerializableTypes;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MatchmakingUI : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI codeText;
    [SerializeField]
    private TextMeshProUGUI clientStatus;
    [SerializeField]
    private Button serverBtn;
    [SerializeField]
    private Button clientBtn;
    [SerializeField]
    private Button serverStartBtn;
    [SerializeField]
    private Button clientStartBtn;
    [SerializeField]
    private Button exitClientButton;
    [SerializeField]
    private Button exitServerButton;
    [SerializeField]
    private GameObject localClientBtn;
    [SerializeField]
    private GameObject localServerBtn;
    [SerializeField]
    private GameObject matchDisconnectedScreen;
    [SerializeField]
    private GameObject lobbyDisconnectedScreen;
    [SerializeField]
    private GameObject connectedPlayersRect;
    [SerializeField]
    private GameObject playerConectedItem;
    [SerializeField]
    private TMP_InputField codeField;
    [SerializeField]
    private EventTrigger quickPlayBtn;
    [SerializeField]
    private GameObject lobbyLoadingScreen;
    [SerializeField]
    private GameObject loadingScreen;
    [SerializeField]
    private LoadingLerp loadingLerp;
    [SerializeField]
    private GameObject lobbyCanvas;
    [SerializeField]
    private GameObject matchCanvas;
    [SerializeField]
    private Camera main;

    /// <summary>
    /// Maps each connected peer to its row in the lobby list, so that row can be destroyed when the
    /// peer disconnects.
    /// </summary>
    private Dictionary<BoltConnection, GameObject> connectedPlayers;
    private bool isDev;
    private bool updateSlider = false;

    /// <summary>
    /// Written by the host button and read by the StatusUpdated handler.
    /// </summary>
    private string serverCode;

    /// <summary>
    /// Counts connections since the last server exit and numbers unnamed players; disconnects do
    /// not decrement it.
    /// </summary>
    private int playerCount;

    private void Awake() {
        connectedPlayers = new Dictionary<BoltConnection, GameObject>();

        // The local client and server buttons stay visible only in development builds.
        if(!Debug.isDebugBuild) {
            localClientBtn.WithActiveFlag(false);
            localServerBtn.WithActiveFlag(false);
        }
    }

    public void Init(Matchmaking matchmaking) {
        // Replaces any inspector-assigned LoadingLerp with a fresh one at value 0 and step 0.
        loadingLerp = new LoadingLerp();

        Debug.Log("Adding UI lambdas");

        // PointerDown rather than a click, so quick play starts as soon as the button is pressed.
        var quickPlayEntry = new EventTrigger.Entry() {
            eventID = EventTriggerType.PointerDown
        };
        quickPlayEntry.callback.AddListener(_ => {
            matchmaking.StartQuickMatchmaking();
            loadingScreen.WithActiveFlag(true);
        });
        quickPlayBtn.triggers.Add(quickPlayEntry);

        serverBtn.onClick.AddListener(() => {
            // The code returned here is shown later, when the status message reports the server
            // was created.
            serverCode = matchmaking.StartAsServer();
            serverStartBtn.GetComponentInChildren<TMP_Text>().text = I2.Loc.ScriptLocalization.LocalMultiplayer.Btn_StartMatch;
        });

        serverStartBtn.onClick.AddListener(() => {
            // Does nothing when matchmaking is not active.
            if(matchmaking.IsMatchmaking) {
                matchmaking.StartMatchAsServer();
                serverStartBtn.GetComponentInChildren<TMP_Text>().text = $"Starting";
                serverStartBtn.interactable = false;
                loadingScreen.WithActiveFlag(true);
            }
        });

        clientBtn.onClick.AddListener(() => {
            clientStartBtn.interactable = true;
        });

        clientStartBtn.onClick.AddListener(() => {
            // The code must be exactly four characters; anything else shows the invalid-code
            // message and stops matchmaking.
            if(!string.IsNullOrEmpty(codeField.text) && codeField.text.Length == 4) {
                matchmaking.ConnectToServerViaCode(codeField.text);

                // A disabled start button marks a connection attempt in progress; the exit handler
                // checks it, and a failure status re-enables it.
                clientStartBtn.interactable = false;
                clientStatus.text = I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_AttemptingToConnectToServer;
            } else {
                clientStatus.text = I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_InvalidServerCode;
                matchmaking.StopMatchmaking();
            }
        });

        exitServerButton.onClick.AddListener(() => {
            matchmaking.StopMatchmaking();
            serverStartBtn.interactable = false;
            playerCount = 0;
            // Removes every player row except the template that later rows are cloned from.
            connectedPlayersRect.Children().ForEachDo(child => {
                if(child != playerConectedItem)
                    Destroy(child);
            });
        });

        exitClientButton.onClick.AddListener(() => {
            // Leaves for the Menu scene only when Bolt is running and a connection attempt has
            // disabled the start button; otherwise it just clears the inputs.
            if(BoltNetwork.isRunning && !clientStartBtn.interactable) {
                matchmaking.StopMatchmaking();
                SceneManager.LoadScene("Menu");
            }
            codeField.text = string.Empty;
            clientStatus.text = string.Empty;
        });

        matchmaking.MatchmakingStarted += () => {
            loadingScreen.WithActiveFlag(true);
        };

        matchmaking.PlayerConnected += (BoltConnection conn) => {
            playerCount++;
            // The connect token is expected to be a SkinToken; an empty pName falls back to a
            // numbered label, so the second connection becomes Player 2.
            var token = conn.ConnectToken as SkinToken;
            var go = Instantiate(playerConectedItem);
            connectedPlayers.Add(conn, go);
            go.GetComponent<TMP_Text>().text = token.pName.Equals(string.Empty) ? "Player " + playerCount : token.pName;
            // The clone is placed beside the template and activated, then its scale and position
            // are reset so it sits correctly in the list layout.
            go.WithParent(playerConectedItem.transform.parent).WithActiveFlag(true);
            var rect = go.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;

            // The host may start once at least one player has joined.
            serverStartBtn.interactable = true;
        };

        matchmaking.ConnectedToServer += () => {
            Debug.Log("CONNECTED TO SERVER!!!!!");
            clientStatus.text = I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_WaitingForHostToStart;
        };

        matchmaking.MatchStarting += () => {
            Debug.Log("MATCH STARTING!!!!!");
            // Raises the progress cap, for example from the first mark 0.09 to 0.24.
            loadingLerp.Step();
            RenderSettings.fogDensity = 0.001f;
            
            // Turns off the lobby camera, if one exists, before enabling the match camera.
            var obj = GameObject.FindWithTag("LobbyCam");
            if(obj != null) {
                obj.WithActiveFlag(false);
            }

            main.enabled = true;
            lobbyLoadingScreen.WithActiveFlag(true);
            matchCanvas.WithActiveFlag(true);
        };

        matchmaking.StatusUpdated += (msg, errored) => {
            // Messages are matched by prefix against the localized texts. Server-not-found or
            // lobby-full re-enables joining and stops matchmaking, server-created reveals the
            // stored code, and any other text is shown as client status.
            if(msg.StartsWith(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_ServerNotFound) || msg.StartsWith(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_LobbyFull)) {
                clientStartBtn.interactable = true;
                clientStatus.text = msg;
                matchmaking.StopMatchmaking();
            } else if(msg.StartsWith(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_ServerCreated)) {
                codeText.text = serverCode;
            }
            else {
                clientStatus.text = msg;
            }
        };

        matchmaking.PlayerDisconnected += (conn) => {
            // Looks up the row by connection, so the connection must have been added by
            // PlayerConnected.
            Destroy(connectedPlayers[conn]);
            connectedPlayers.Remove(conn);
        };

        matchmaking.PlayerDisconnectedFromServer += () => {
            // In a match, where a GameData object exists, the match-disconnected screen appears
            // only if the game is not over. In the lobby, the Bolt session is shut down before
            // both screens are shown.
            if(GameObject.FindGameObjectWithTag("GameData")) {
                var data = GameObject.FindGameObjectWithTag("GameData").GetComponent<GameDataEventListener>();
                if(!data.IsGameOver)
                    matchDisconnectedScreen.WithActiveFlag(true);
                lobbyDisconnectedScreen.WithActiveFlag(true);
            } else if(BoltNetwork.isRunning) {
                BoltLauncher.Shutdown();
                matchDisconnectedScreen.WithActiveFlag(true);
                lobbyDisconnectedScreen.WithActiveFlag(true);
            }
        };

        Debug.Log("Done adding lambdas");

        // Editing the code clears any earlier status message.
        codeField.onValueChanged.AddListener((_) => {
            clientStatus.text = string.Empty;
        });

        lobbyCanvas.WithActiveFlag(true);
        matchCanvas.WithActiveFlag(false);

        Debug.Log("Done initializing");
    }

    private void Update() {
        if(updateSlider) {
            loadingLerp.Tick();
        }
    }

    /// <summary>
    /// Hides the lobby canvas and both loading screens turned on by the lobby flow; the match
    /// canvas enabled by MatchStarting stays on.
    /// </summary>
    public void EnableMatch() {
        Debug.Log("ENABLED MATCH!!!!!");
        lobbyCanvas.WithActiveFlag(false);
        loadingScreen.WithActiveFlag(false);
        lobbyLoadingScreen.WithActiveFlag(false);
    }
}

/// <summary>
/// Progress value that grows at 0.19 per second but never passes the mark for the current step;
/// steps beyond the last mark stay capped at 0.88.
/// </summary>
public class LoadingLerp {
    private bool canUpdate;
    private int step;

    private float tickAmount = 0.19f;
    private float[] loadingSliderMarks = { 0.09f, 0.24f, 0.65f, 0.88f };
    public float CurrentVal { get; private set; }

    public void Step() {
        step++;
    }

    public void Tick() {
        // At step 0 the cap is 0.09, so at 60 fps, about +0.0032 per frame, the value reaches the
        // cap after about half a second; after four or more steps the cap is the last mark, 0.88.
        CurrentVal = Mathf.Clamp(CurrentVal + (tickAmount * Time.deltaTime), 0, loadingSliderMarks[Mathf.Min(step, loadingSliderMarks.Length - 1)]);
    }
}
