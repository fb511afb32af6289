/*
 * Sets up networked play over Photon Bolt for a match: a player hosts, joins a host, or falls back
 * to a single-player session, and the match is then started through ServerCallbacks on the host or
 * through the MatchStarting event. Entry points such as StartQuickMatchmaking, StartAsServer with
 * its room code, ConnectToServerViaCode and the debug local paths only launch Bolt. The work
 * continues in Bolt's callbacks: BoltStartDone picks the host routine, SessionListUpdated chooses
 * a session for a client, and Connected starts the match on clients. Shared flags carry state
 * between these steps: isQuick selects quick play, didStart records that Bolt finished starting,
 * acceptsConnections holds the lobby open, and isPlaying refuses late joiners. Connection failures
 * drop to single-player, and a client that loses its server is sent back to the Menu scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using Bolt;
using BoltInternal;
using Bolt.Matchmaking;
using CALDEZO.GameRules;
using UdpKit;
using UdpKit.Platform.Photon;
using Bolt.Utils;
using CALDEZO;
using CALDEZO.IO;
using Sirenix.Serialization;
using UdpKit.Collections.Generic;
using udpkit.platform.photon;
using udpkit.platform.photon.photon;
using UniRx;
using Debug = UnityEngine.Debug;

[BoltGlobalBehaviour("MatchLevel")]
public class Matchmaking : GlobalEventListener
{
    /// <summary>
    /// Honoured only inside the editor by StartQuickMatchmaking; if both flags are set, forceServer
    /// wins.
    /// </summary>
    [SerializeField] private bool forceServer = false;
    [SerializeField] private bool forceClient = false;
    /// <summary>
    /// Supplies randomServerChance and serverSearchTime for quick play, and is passed to
    /// ServerCallbacks.Init when StartMatch has to add that component.
    /// </summary>
    [SerializeField] private GameConfig gameConfig = null;

    /// <summary>
    /// Set by StartQuickMatchmaking and cleared by StopMatchmaking. It decides the host routine,
    /// the session-name filter in SessionListUpdated, and whether timeouts fall back to
    /// single-player.
    /// </summary>
    private bool isQuick = false;
    
    // Quickplay
    private const float QuickServerWaitTime = 6;
    private const int QuickSessionPollingAttempts = 0;
    
    // Private Server
    private string serverCode = string.Empty;
    
    // Matchmaking stuff
    public const int MaxPlayers = 8;
    /// <summary>
    /// True during the lobby phase of hosting or joining. Clearing it, through StartMatchAsServer
    /// or StopMatchmaking, ends the QuickServerRoutine wait early.
    /// </summary>
    private bool acceptsConnections = false;
    /// <summary>
    /// Static, so IsPartyMode can read it from anywhere. Awake resets it on each load of this
    /// component, and StartAsServer sets it.
    /// </summary>
    private static bool isServer = false;
    /// <summary>
    /// Set by StartMatch. From then on, ConnectRequest refuses every new endpoint.
    /// </summary>
    private bool isPlaying;
    private bool isLocal;
    /// <summary>
    /// Set by BoltStartDone or StartDevMatch. StartMatch waits on it, and CheckTimeElapsed treats
    /// false as "Bolt never finished starting".
    /// </summary>
    private bool didStart = false;
    /// <summary>
    /// Lets StartMatch take the host branch without a Bolt server, and stops a second fallback from
    /// CheckTimeElapsed.
    /// </summary>
    private bool isSinglePlayer;
    /// <summary>
    /// Incremented for each host-side connection; decremented only for disconnects handled by
    /// ServerCallbacks.
    /// </summary>
    private int numConnections = 0;

    private float RandomServerChance = 2f;
    /// <summary>
    /// Read only in Awake, so it must be set before this component awakes to have any effect.
    /// </summary>
    public static bool isDebug = false;
    /// <summary>
    /// The local server binds this port, and the local client connects to it in BoltStartDone.
    /// </summary>
    private const ushort localHostPort = 60668; 
    
    /// <summary>
    /// Filled only on the debug path in Awake, then passed to BoltLauncher by the Local*Matchmaking
    /// methods.
    /// </summary>
    private BoltConfig cfg;

    public bool IsMatchmaking
    {
        get { return acceptsConnections; }
    }

    public static bool IsPartyMode
    {
        // True on a peer that took the host path through StartAsServer, until Awake or
        // StopMatchmaking resets it.
        get { return isServer; }
    }

    /// <summary>
    /// Created by QuickServerRoutine. Connected restarts it only outside quick play, and uses ?.
    /// because it may not exist yet.
    /// </summary>
    private CALDEZO.GameRules.Cooldown countdown = null;

    /// <summary>
    /// Found or added by StartMatch. Once it is set, host-side disconnects go to it instead of the
    /// PlayerDisconnected event.
    /// </summary>
    private ServerCallbacks serverCallbacks;

        //======UI-related======
        GameObject lobby = null;
        
        /// <summary>
        /// UI hooks invoked with null checks, so none needs a subscriber. MatchStarting is the
        /// exception: when it has a subscriber, StartMatch waits for didStart.
        /// </summary>
        public event Action MatchmakingStarted;
        public event Action MatchStarting;
        /// <summary>
        /// The bool is true for failure messages (lobby full, server not found, refused) and false
        /// for the countdown and the server-created notice.
        /// </summary>
        public event Action<string, bool> StatusUpdated;
        public event Action<BoltConnection> PlayerConnected;
        public event Action ConnectedToServer;
        public event Action PlayerDisconnectedFromServer;
        public event Action<BoltConnection> PlayerDisconnected;

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                UnityEngine.Debug.Log("Got paused Matchmaking");
            }
            else
            {
                UnityEngine.Debug.Log("Got unzpaused Matchmaking");
            }
        }

        //---------------------------------------------------------------------

        void Awake()
        {
            // The platform, prefab pool and log writer are configured here, ahead of any
            // BoltLauncher start call made by this component.
            BoltLauncher.SetUdpPlatform(new PhotonPlatform(new PhotonPlatformConfig()
            {
                AppId = "YOUR_PHOTON_APP_ID"
            }));

            BoltNetwork.SetPrefabPool(new BoltPrefabPool());

            // All existing Bolt log writers are removed, so ShutupWriter is the only one left.
            BoltLog.RemoveAll();
            BoltLog.Add(new ShutupWriter());

            if (isDebug)
            {
                var orig = BoltRuntimeSettings.instance;
                cfg = orig.GetConfigCopy();

                //set some Bolt Config parameters.
                cfg.connectionTimeout = 60000000;
                // Connection requests use a short timeout but many attempts, on the config used
                // only by the local debug start.
                cfg.connectionRequestTimeout = 500;
                cfg.connectionRequestAttempts = 1000;

                UnityEngine.Debug.Log("Is debug true?: " + isDebug);

                // If neither debug setting is on, nothing is launched here and a later call must
                // start Bolt.
                if (BoltDebugStartSettings.DebugStartIsServer)
                {
                    LocalServerMatchmaking();
                }
                else if (BoltDebugStartSettings.DebugStartIsClient)
                {
                    LocalClientMatchmaking();
                }

                BoltDebugStartSettings.PositionWindow();
            }

        // The lobby canvas is looked up once; BoltShutdownCompleted later checks whether it is
        // active.
        lobby = GameObject.FindGameObjectWithTag("LobbyCanvas");
        isServer = false;
    }

    //---------------------------------------------------------------------

    public void LocalClientMatchmaking()
        {
            isLocal = true;
            // Port 0 leaves the client's local port to be picked when it binds; only the server
            // needs the fixed localHostPort.
            var endpoint = new UdpEndPoint(UdpKit.UdpIPv4Address.Localhost, 0);
            BoltLauncher.StartClient(endpoint, cfg);
        }

        //---------------------------------------------------------------------

        public void LocalServerMatchmaking()
        {
            isLocal = true;
            var endpoint = new UdpEndPoint(UdpKit.UdpIPv4Address.Localhost, localHostPort);
            BoltLauncher.StartServer(endpoint, cfg);
        }

        //---------------------------------------------------------------------

        public void StopMatchmaking()
        {
            // If Bolt is not running, nothing is reset. Clearing isQuick and acceptsConnections
            // here is what stops the pending quick-play coroutines from starting a match or a
            // fallback.
            if (BoltNetwork.isRunning)
            {
                BoltLauncher.Shutdown();
                isQuick = false;
                acceptsConnections = false;
                isServer = false;
                isPlaying = false;
                isLocal = false;
                didStart = false;
                isSinglePlayer = false;
                isDebug = false;
            }
        }

        //---------------------------------------------------------------------

        public void StartQuickMatchmaking()
        {
            isQuick = true;
            MatchmakingStarted?.Invoke();

            // Random.value lies in [0, 1]. The roll is used only if neither a command-line
            // argument nor an editor force flag decides the role.
            float value = UnityEngine.Random.value;

            if (CommandLineArgsParser.HasArg("netMode"))
            {
                // Expects an argument such as netMode=server. Any value other than client or
                // server starts nothing and skips the timeout fallback.
                string netMode = CommandLineArgsParser.Parse("netMode", '=');

                if (netMode == "client")
                {
                    StartAsClient();
                }
                else if (netMode == "server")
                {
                    StartAsServer();
                }

                return;
            }

            // Outside the editor the force flags are ignored, and the random roll decides.
            if (forceClient || forceServer)
            {
                if (Application.isEditor)
                {
                    if (forceServer)
                    {
                        StartAsServer();
                    }
                    else if (forceClient)
                    {
                        StartAsClient();
                    }

                    return;
                }
            }

            // Example: with randomServerChance 0.3, a roll of 0.25 hosts and a roll of 0.6 joins
            // as a client.
            if (value <= gameConfig.gameData.MatchMaking.randomServerChance)
            {
                StartAsServer(); 
            }
            else
            {
                StartAsClient();
            }

            // If BoltStartDone has not set didStart within 4 seconds, quick play falls back to
            // single-player, unless StopMatchmaking has cleared isQuick in the meantime.
            StartCoroutine(CheckTimeElapsed());
        }
        
        IEnumerator CheckTimeElapsed()
        {
            yield return new WaitForSeconds(4f);
            // The isSinglePlayer check keeps a fallback already taken by a failure callback from
            // running a second time.
            if (isQuick && !didStart && !isSinglePlayer)
            {
                SinglePlayer();
            }
        }
        
        /// <summary>
        /// Resets the role flags, restarts Bolt in single-player mode and queues StartMatch.
        /// isSinglePlayer sends StartMatch down the host branch.
        /// </summary>
        public void SinglePlayer()
        {
            isServer = false;
            didStart = false;
            isPlaying = false;
            isSinglePlayer = true;
            BoltLauncher.Shutdown();
            BoltLauncher.StartSinglePlayer();
            StartCoroutine(StartMatch());
        }

        /// <summary>
        /// The code is kept so SessionListUpdated can look for a session named "Room" plus this
        /// code. isQuick is not changed here.
        /// </summary>
        public void ConnectToServerViaCode(string code)
        {
            UnityEngine.Debug.Log("Connecting!");
            serverCode = code;
            didStart = false;
            isPlaying = false;
            StartAsClient();
        }

        /// <summary>
        /// Returns the room code; BoltStartDone later publishes it as "Room" plus the code, unless
        /// the host is in quick play or local mode.
        /// </summary>
        public string StartAsServer()
        {
            UnityEngine.Debug.Log("Started as server");
            isServer = true;
            
            didStart = false;
            isPlaying = false;
            acceptsConnections = true;
            
                BoltLauncher.StartServer(-1);
                // Integer Range excludes its maximum, so codes run from 1000 to 9998.
                serverCode = UnityEngine.Random.Range(1000, 9999).ToString();
            
            return serverCode;
        }

        /// <summary>
        /// Clearing acceptsConnections also ends a running QuickServerRoutine wait before the match
        /// is started here.
        /// </summary>
        public void StartMatchAsServer()
        {
            UnityEngine.Debug.Log($"Is Server? {BoltNetwork.isServer}");
            acceptsConnections = false;

            StartCoroutine(StartMatch());
        }

        private void StartAsClient()
        {
            // An already running client is left alone. The session to join is chosen later in
            // SessionListUpdated.
            if (!BoltNetwork.isClient)
            {
                didStart = false;
                isPlaying = false;
                isServer = false;
                acceptsConnections = true;
                
                BoltLauncher.StartClient(-1);
            }
        }

        /// <summary>
        /// Quick-play host loop: it advertises a session, reports the remaining time each second,
        /// and waits for the countdown to end or for the lobby to close.
        /// </summary>
        private IEnumerator QuickServerRoutine()
        {
            countdown = new Cooldown(gameConfig.gameData.MatchMaking.serverSearchTime, true);

            var obs = Observable
                .Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { 
                    // Ceil rounds the display up: 4.2 seconds left shows "Time Left: 5", while the
                    // log below truncates it to 4.
                    StatusUpdated?.Invoke($"Time Left: {Mathf.Ceil(countdown.TimeRemaining)}", false);
                    UnityEngine.Debug.Log($"Elapsed Time left {(int)countdown.TimeRemaining}");
                });
            
            // The name is "Quick" plus the first five characters of a GUID, such as Quick3f9a1. It
            // never begins with "Room", which is how quick clients tell it apart from code rooms.
            BoltNetwork.SetServerInfo("Quick" + Guid.NewGuid().ToString().Substring(0,5), null);
            
            yield return new WaitWhile(() =>
            {
                // The wait ends when the countdown expires or when StartMatchAsServer or
                // StopMatchmaking clears acceptsConnections.
                return countdown.IsCoolingDown() && acceptsConnections;
            });

            acceptsConnections = false;

            // A host with at least one client starts the match. A host with none drops to
            // single-player. After StopMatchmaking (isQuick cleared) neither happens.
            if (isQuick && BoltNetwork.connections.Any())
            {
                StartCoroutine(StartMatch());
            }
            else if (isQuick)
            {
                SinglePlayer();
            }
            // The per-second status ticker is disposed of only after the start-or-fallback
            // decision.
            obs.Dispose();
        }
        
        /// <summary>
        /// didStart is set up front, so StartMatch does not wait for BoltStartDone; the match
        /// begins 3 seconds after the first connection.
        /// </summary>
        public void StartDevMatch()
        {
            didStart = true;
            StartCoroutine(WaitForPlayers());
        }

        private IEnumerator WaitForPlayers()
        {
            // Polled once per frame until any connection exists.
            while (!BoltNetwork.connections.Any())
            {
                yield return null;
            }

            yield return new WaitForSeconds(3);
            StartCoroutine(StartMatch());
        }

        /// <summary>
        /// Shared match start for host, client and single-player. It waits a few frames, marks the
        /// match as playing, then either initialises the match through ServerCallbacks or only
        /// raises MatchStarting.
        /// </summary>
        private IEnumerator StartMatch()
        {
            // Delay three frames
            yield return null;
            yield return null;
            yield return null;

            // Set before any further waiting, so connection requests are refused as soon as a
            // start is underway.
            isPlaying = true;

            while (!didStart && MatchStarting != null)
            {
                yield return null;
            }

            if (BoltNetwork.isServer || isSinglePlayer)
            {
                // An existing ServerCallbacks is reused. One is added and initialised only if none
                // exists in the scene.
                if (serverCallbacks == null)
                {
                    serverCallbacks = FindObjectOfType<ServerCallbacks>();
                }

                if (serverCallbacks == null)
                {
                    serverCallbacks = gameObject.AddComponent<ServerCallbacks>();
                    serverCallbacks.Init(gameConfig);
                }

                // Delay for a few frames
                yield return null;
                yield return null;
                yield return null;

                // MatchStarting fires before InitializeMatch, so subscribers react before the
                // match setup runs.
                MatchStarting?.Invoke();

                serverCallbacks.InitializeMatch();
            }
            else
            {
                if(MatchStarting != null) 
                    MatchStarting.Invoke();
            }
        }

        public override void SessionListUpdated(Map<Guid, UdpSession> sessionList)
        {
            // Hosts ignore session lists; only a searching client picks a session.
            if (isServer) return;
        
            Debug.Log($"Rooms available: {BoltNetwork.SessionList.Count}");

            foreach (var session in BoltNetwork.SessionList)
            {
                var item = session.Value;
                if (item.Source != UdpSessionSource.Photon) continue;
                // The Source check ahead of this cast means only Photon sessions are cast.
                var photonSession = item as PhotonSession;

                Debug.Log($"Room available: {photonSession.ConnectionsCurrent} / {MaxPlayers} - Name: {photonSession.HostName}");
                
                // With MaxPlayers 8, sessions that have 0 to 7 connections are joinable.
                if (photonSession.ConnectionsCurrent < MaxPlayers)
                {
                    // Quick play joins the first session whose name does not start with "Room",
                    // for example Quick3f9a1. Code play joins only an exact match: code 4821
                    // matches "Room4821".
                    if ((isQuick && !photonSession.HostName.StartsWith("Room")) ||
                        (!isQuick && photonSession.HostName.Equals("Room" + serverCode)))
                    {
                        Debug.Log($"Client connecting to server {photonSession.HostName}");

                        // Skins fall back to defaults when unset; the nickname is sent as stored,
                        // even if empty.
                        var selectedShark = Prefs.GetString("SelectedSharkSkin");
                        var selectedBoat = Prefs.GetString("SelectedBoatSkin");
                        var nickname = Prefs.GetString("Nickname");

                        if (string.IsNullOrEmpty(selectedShark))
                        {
                            selectedShark = "Jaws";
                        }

                        if (string.IsNullOrEmpty(selectedBoat))
                        {
                            selectedBoat = "RedFishingBoat";
                        }

                        BoltNetwork.Connect(
                            photonSession,
                            new SkinToken
                            {
                                sharkSkin = selectedShark, 
                                boatSkin = selectedBoat,
                                pName = nickname
                            }
                        );
                        // Returning after the first Connect means at most one connection attempt
                        // is made per list update.
                        return;
                    }
                }
                else if (!isQuick && photonSession.HostName.Equals("Room" + serverCode) && photonSession.ConnectionsCurrent >= MaxPlayers)
                {
                    StatusUpdated?.Invoke(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_LobbyFull + ": " + serverCode, true);
                    return;
                }
            }
 
            // Reached when no session was joined. In code mode it only reports, so a later list
            // update can still find the room.
            if(!isQuick)
                StatusUpdated?.Invoke(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_ServerNotFound + ": " + serverCode, true);
                
            if (quickCount < 0 && isQuick)
            {
                quickCount++;
                return;
            }

            // A quick-play client with no suitable session falls back to single-player.
            if (isQuick)
            {
                SinglePlayer();
            }
        }

        private int quickCount;

        /// <summary>
        /// Token classes are registered while Bolt starts, so RoomProtocolToken and SkinToken can
        /// be used once it is running.
        /// </summary>
        public override void BoltStartBegin()
        {
            BoltNetwork.RegisterTokenClass<RoomProtocolToken>();
            BoltNetwork.RegisterTokenClass<SkinToken>();
        }

        /// <summary>
        /// Runs once Bolt has started. A host branches into the local, quick or code-room routine;
        /// a local client connects to the fixed port, and other clients wait for
        /// SessionListUpdated.
        /// </summary>
        public override void BoltStartDone()
        {
            didStart = true;
            if (BoltNetwork.isServer)
            {
                if (isLocal)
                {
                    StartCoroutine(WaitForClients());
                }
                else if (isQuick && !isSinglePlayer)
                {
                    StartCoroutine(QuickServerRoutine());
                }
                else
                {
                        // The room name joins "Room" and the code from StartAsServer, which is
                        // what code-mode clients match against.
                        BoltNetwork.SetServerInfo("Room" + serverCode,
                            new RoomProtocolToken {status = "blah"});
                        StatusUpdated?.Invoke(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_ServerCreated, false);
                }
            }
            else if (BoltNetwork.isClient)
            {
                if (isLocal)
                {
                    BoltNetwork.Connect(localHostPort);
                }
            }
            
            Debug.Log("BOLT STARTED!!!");
        }
        
        private IEnumerator WaitForClients()
        {
            Debug.Log("Waiting for Local clients");
            
            // Unlike WaitForPlayers, this polls BoltNetwork.clients.
            while (!BoltNetwork.clients.Any())
            {
                yield return null;
            }

            Debug.Log("Found clients, starting in 3 seconds");

            yield return new WaitForSeconds(3);
            StartCoroutine(StartMatch());
        }

        public override void Connected(BoltConnection connection)
        {
            if (BoltNetwork.isServer)
            {
                // Outside quick play, each join restarts the countdown, if one exists; in quick
                // play it keeps running down.
                if(!isQuick)
                    countdown?.Restart();
                
                PlayerConnected?.Invoke(connection);
                numConnections++;
            }
            else if (BoltNetwork.isClient)
            {
                // On a client, a completed connection alone starts the match flow.
                StartCoroutine(StartMatch());
                ConnectedToServer?.Invoke();
            }
        }

        public override void ConnectRequest(UdpEndPoint endpoint, IProtocolToken token)
        {
            // Requests are accepted until StartMatch sets isPlaying; the token is not inspected.
            if (isPlaying)
            {
                BoltNetwork.Refuse(endpoint);
            }
            else
            {
                BoltNetwork.Accept(endpoint);
            }
        }

        public override void Disconnected(BoltConnection connection)
        {
            if (BoltNetwork.isServer)
            {
                // ServerCallbacks exists only after StartMatch has run, so lobby-phase leavers go
                // to the PlayerDisconnected event instead.
                if (serverCallbacks != null)
                {
                    serverCallbacks.PlayerDisconnected(connection);
                    numConnections--;
                }
                else
                {
                    PlayerDisconnected?.Invoke(connection);
                }
            }
            else
            {
                PlayerDisconnectedFromServer?.Invoke();
                // A client that loses its server returns to the Menu scene after a delay.
                StartCoroutine(DelayRestart());
            }
        }

        IEnumerator DelayRestart()
        {
            // The realtime wait is not affected by Time.timeScale.
            yield return new WaitForSecondsRealtime(3f);
            StopAllCoroutines();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        }

        /// <summary>
        /// Falls back to single-player; SinglePlayer also shuts Bolt down again before starting.
        /// </summary>
        public override void SessionConnectFailed(UdpSession session, IProtocolToken token)
        {
            UnityEngine.Debug.LogWarning("Session Connection Failed");
            BoltLauncher.Shutdown();
            SinglePlayer();
        }

        public override void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token)
        {
            UnityEngine.Debug.LogWarning("Connection Refused");
            if(BoltNetwork.isRunning)
                BoltLauncher.Shutdown();

            // Unlike ConnectFailed, a refusal reports a status message before falling back.
            StatusUpdated?.Invoke(I2.Loc.ScriptLocalization.LocalMultiplayer.Txt_ConnectionRefused, true);

            SinglePlayer();
        }

        public override void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token)
        {
            UnityEngine.Debug.LogWarning("Connection Failed");
            if(BoltNetwork.isRunning)
                BoltLauncher.Shutdown();
            
            SinglePlayer();
        }

        public override void BoltShutdownBegin(AddCallback cb)
        {
            // Bolt calls BoltShutdownCompleted once its shutdown has finished.
            cb(BoltShutdownCompleted);
        }

        public void BoltShutdownCompleted()
        {
            // Only a host outside quick play whose lobby canvas is inactive is sent back to the
            // Menu scene.
            if (!isQuick && !lobby.activeSelf && isServer)
            {
                StopAllCoroutines();
                PlayerDisconnectedFromServer?.Invoke();
                StartCoroutine(DelayRestart());
            }
        }
        
}
