// Stand-in for Photon Bolt's runtime. A game's network and relay are not rebuilt: one peer per process,
// with an in-process room list for the cloud. BoltHost is the network's own side (remote rooms and
// peers) for the example and the tests. Callbacks reach every live listener on later frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Bolt;
using BoltInternal;
using UdpKit;
using UdpKit.Platform.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Bolt
{
    public interface IProtocolToken
    {
        void Read(UdpPacket packet);
        void Write(UdpPacket packet);
    }

    public interface IPrefabPool
    {
        GameObject LoadPrefab(PrefabId prefabId);
        GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    public readonly struct PrefabId
    {
        public readonly int Value;

        public PrefabId(int value) => Value = value;
    }

    public static class PrefabDatabase
    {
        public static GameObject Find(PrefabId id) => BoltHost.prefabs.TryGetValue(id.Value, out var prefab) ? prefab : null;
    }

    public delegate void AddCallback(Action callback);

    /// <summary>Base of the game's generated events; Send raises the event on every listener's OnEvent.</summary>
    public abstract class Event
    {
        /// <summary>
        /// This stub dispatches the event in this process only, calling OnEvent by reflection on
        /// each enabled listener. Photon Bolt instead routes the event over the network to the
        /// targets chosen when it was created.
        /// </summary>
        public void Send()
        {
            BoltNetwork.Each(l =>
            {
                var handler = l.GetType().GetMethod("OnEvent", new[] { GetType() });
                handler?.Invoke(l, new object[] { this });
            });
        }
    }

    public abstract class EntityBehaviour : MonoBehaviour
    {
        public BoltEntity entity => GetComponent<BoltEntity>();

        internal abstract Type StateType { get; }

        public virtual void Attached() { }
        public virtual void ControlGained() { }
    }

    public abstract class EntityBehaviour<TState> : EntityBehaviour
    {
        public TState state => (TState)entity.State;

        internal override Type StateType => typeof(TState);
    }
}

namespace BoltInternal
{
    /// <summary>The standard callbacks; the game's generated GlobalEventListener adds its OnEvent overloads.</summary>
    public abstract class GlobalEventListenerBase : MonoBehaviour
    {
        public virtual void BoltStartBegin() { }
        public virtual void BoltStartDone() { }
        public virtual void BoltShutdownBegin(AddCallback registerDoneCallback) { }
        public virtual void SceneLoadLocalDone(string map) { }
        public virtual void SessionListUpdated(Map<Guid, UdpSession> sessionList) { }
        public virtual void ConnectRequest(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void Connected(BoltConnection connection) { }
        public virtual void Disconnected(BoltConnection connection) { }
        public virtual void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token) { }
        public virtual void SessionConnectFailed(UdpSession session, IProtocolToken token) { }
        public virtual void EntityReceived(BoltEntity entity) { }
        public virtual void ControlOfEntityGained(BoltEntity entity) { }
    }
}

namespace Bolt.Matchmaking { internal static class Placeholder { } }
namespace Bolt.Utils { internal static class Placeholder { } }

public enum BoltNetworkModes { None, Server, Client }

[AttributeUsage(AttributeTargets.Class)]
public sealed class BoltGlobalBehaviourAttribute : Attribute
{
    public BoltNetworkModes? Mode { get; }
    public string[] Scenes { get; }

    public BoltGlobalBehaviourAttribute(BoltNetworkModes mode) { Mode = mode; Scenes = new string[0]; }

    public BoltGlobalBehaviourAttribute(params string[] scenes) => Scenes = scenes;
}

public class BoltConnection
{
    internal BoltConnection(UdpEndPoint endpoint, IProtocolToken token)
    {
        RemoteEndPoint = endpoint;
        ConnectToken = token;
    }

    public UdpEndPoint RemoteEndPoint { get; }
    public IProtocolToken ConnectToken { get; }
}

public class BoltEntity : MonoBehaviour
{
    [NonSerialized] internal object State;

    public IProtocolToken attachToken { get; private set; }
    public bool hasControl { get; private set; }
    public bool isControlled { get; private set; }
    public BoltConnection controller { get; private set; }

    internal void Attach(IProtocolToken token)
    {
        attachToken = token;
        var behaviours = GetComponents<EntityBehaviour>();
        var stateType = behaviours.Select(b => b.StateType).FirstOrDefault();
        if (stateType != null)
            State = Activator.CreateInstance(stateType.Assembly.GetTypes().First(t => stateType.IsAssignableFrom(t) && t.IsClass && !t.IsAbstract));
        foreach (var b in behaviours) Engine.Guard(b.Attached);
    }

    public void TakeControl()
    {
        hasControl = isControlled = true;
        controller = null;
        foreach (var b in GetComponents<EntityBehaviour>()) Engine.Guard(b.ControlGained);
        BoltNetwork.Each(l => l.ControlOfEntityGained(this));
    }

    public void AssignControl(BoltConnection connection)
    {
        isControlled = true;
        hasControl = false;
        // This stub only records the controller and raises no callback on either side, unlike
        // Photon Bolt, where the client given control gets ControlGained and ControlOfEntityGained
        // for the entity.
        controller = connection;
    }
}

public class BoltConfig
{
    public int connectionTimeout, connectionRequestTimeout, connectionRequestAttempts;
}

public class BoltRuntimeSettings
{
    public static BoltRuntimeSettings instance { get; } = new BoltRuntimeSettings();

    /// <summary>
    /// This stub returns a new config with fixed values each time, unlike Photon Bolt, where this
    /// is a copy of the settings saved in the project's Bolt settings. Changes made in the editor
    /// therefore have no effect here.
    /// </summary>
    public BoltConfig GetConfigCopy() => new BoltConfig { connectionTimeout = 10000, connectionRequestTimeout = 500, connectionRequestAttempts = 20 };
}

public static class BoltDebugStartSettings
{
    public static bool DebugStartIsServer { get; set; }
    public static bool DebugStartIsClient { get; set; }

    /// <summary>
    /// The body is empty in this stub, unlike Photon Bolt, where this places the game window for a
    /// debug start with several windows.
    /// </summary>
    public static void PositionWindow() { }
}

public static class BoltLog
{
    public interface IWriter : IDisposable
    {
        void Info(string message);
        void Debug(string message);
        void Warn(string message);
        void Error(string message);
    }

    static readonly List<IWriter> writers = new List<IWriter>();

    public static void Add(IWriter writer) => writers.Add(writer);

    public static void RemoveAll()
    {
        foreach (var writer in writers) writer.Dispose();
        writers.Clear();
    }

    public static void Info(string message) => writers.ForEach(w => w.Info(message));
    public static void Debug(string message) => writers.ForEach(w => w.Debug(message));
    public static void Warn(string message) => writers.ForEach(w => w.Warn(message));
    public static void Error(string message) => writers.ForEach(w => w.Error(message));
}

public static class BoltUtils
{
    /// <summary>Rebuilds a room's token; it needs the token class registered first.</summary>
    public static IProtocolToken GetProtocolToken(this UdpSession session)
        => BoltNetwork.Transfer(BoltHost.rooms.FirstOrDefault(r => r.Session == session)?.Token);
}

public static class BoltLauncher
{
    /// <summary>
    /// The platform argument is ignored in this stub and nothing is set, unlike Photon Bolt, where
    /// this call chooses the UDP platform, such as Photon's relay, that later starts use.
    /// </summary>
    public static void SetUdpPlatform(UdpPlatform platform) { }

    public static void StartClient() => BoltNetwork.Start(BoltNetworkModes.Client, false, 0);
    /// <summary>
    /// The port is ignored in this stub and the client starts as if no port were given, unlike
    /// Photon Bolt, where the client binds to this local port.
    /// </summary>
    public static void StartClient(int port) => StartClient();
    public static void StartClient(UdpEndPoint endpoint, BoltConfig config) => BoltNetwork.Start(BoltNetworkModes.Client, false, endpoint.Port);
    /// <summary>
    /// The port is ignored in this stub and the server is started with port 0, unlike Photon Bolt,
    /// where the server listens on the given port. With port 0, the room that SetServerInfo adds is
    /// listed as a cloud room in SessionList rather than as a server reached on this machine by its
    /// port.
    /// </summary>
    public static void StartServer(int port) => BoltNetwork.Start(BoltNetworkModes.Server, false, 0);
    public static void StartServer(UdpEndPoint endpoint, BoltConfig config) => BoltNetwork.Start(BoltNetworkModes.Server, false, endpoint.Port);

    /// <summary>Runs as a server with no network.</summary>
    public static void StartSinglePlayer() => BoltNetwork.Start(BoltNetworkModes.Server, true, 0);

    public static void Shutdown() => BoltNetwork.Shutdown();
}

public static class BoltNetwork
{
    static BoltNetworkModes mode;
    static bool singlePlayer;
    static int generation;
    static IPrefabPool pool;
    static string sceneLoading;
    static readonly List<BoltConnection> connectionList = new List<BoltConnection>();
    static readonly List<Type> tokenClasses = new List<Type>();
    static readonly List<GameObject> globals = new List<GameObject>();
    static readonly Dictionary<ushort, IProtocolToken> requests = new Dictionary<ushort, IProtocolToken>();

    [ModuleInitializer]
    internal static void Hook()
    {
        Engine.Resetting += Reset;
        Engine.SceneHooks += SceneLoaded;
    }

    public static bool isRunning => mode != BoltNetworkModes.None;
    public static bool isServer => mode == BoltNetworkModes.Server;
    public static bool isClient => mode == BoltNetworkModes.Client;
    public static float frameDeltaTime => Time.deltaTime;
    public static IEnumerable<BoltConnection> connections => connectionList.ToArray();
    public static IEnumerable<BoltConnection> clients => isServer ? connections : Enumerable.Empty<BoltConnection>();

    /// <summary>The cloud's rooms; a server on this machine (one with a port) is reached by its port instead.</summary>
    public static Map<Guid, UdpSession> SessionList
        => new Map<Guid, UdpSession>(BoltHost.rooms.Where(r => r.Port == 0 || r.Own).Select(r => new KeyValuePair<Guid, UdpSession>(r.Session.Id, r.Session)));

    public static void SetPrefabPool(IPrefabPool prefabPool) => pool = prefabPool;

    public static void RegisterTokenClass<T>() where T : IProtocolToken, new()
    {
        if (!tokenClasses.Contains(typeof(T))) tokenClasses.Add(typeof(T));
    }

    public static void SetServerInfo(string servername, IProtocolToken token)
    {
        if (!isServer || singlePlayer) return;
        BoltHost.rooms.RemoveAll(r => r.Own);
        BoltHost.rooms.Add(new BoltHost.Room(servername, connectionList.Count, token, RoomAnswer.Accept, BoltHost.ListeningPort, true));
    }

    public static void Connect(UdpSession session, IProtocolToken token)
        => Connect(BoltHost.rooms.FirstOrDefault(r => r.Session == session), token, session);

    public static void Connect(ushort port)
        => Connect(BoltHost.rooms.FirstOrDefault(r => r.Port == port && port != 0), null, null);

    static void Connect(BoltHost.Room room, IProtocolToken token, UdpSession session)
    {
        var endpoint = new UdpEndPoint(UdpIPv4Address.Localhost, room?.Port ?? 0);
        Later(() =>
        {
            if (room == null && session != null || room?.Answer == RoomAnswer.SessionFail) Each(l => l.SessionConnectFailed(session, token));
            else if (room == null || room.Answer == RoomAnswer.Fail) Each(l => l.ConnectFailed(endpoint, token));
            else if (room.Answer == RoomAnswer.Refuse) Each(l => l.ConnectRefused(endpoint, null));
            else
            {
                room.Session.ConnectionsCurrent++;
                var server = new BoltConnection(endpoint, Transfer(token));
                connectionList.Add(server);
                Each(l => l.Connected(server));
                var scene = Engine.ActiveScene;
                Later(() => Each(l => l.SceneLoadLocalDone(scene)));
            }
        });
    }

    public static void Accept(UdpEndPoint endpoint)
    {
        if (!requests.Remove(endpoint.Port, out var token)) return;
        var connection = new BoltConnection(endpoint, token);
        connectionList.Add(connection);
        UpdateOwnRoom();
        Later(() => Each(l => l.Connected(connection)));
    }

    /// <summary>
    /// This stub only forgets the pending request and notifies no one, unlike Photon Bolt, where
    /// refusing sends a refusal back to the peer that asked.
    /// </summary>
    public static void Refuse(UdpEndPoint endpoint) => requests.Remove(endpoint.Port);

    public static BoltEntity Instantiate(PrefabId prefabId, IProtocolToken token, Vector3 position, Quaternion rotation)
    {
        var go = pool != null ? pool.Instantiate(prefabId, position, rotation) : Object.Instantiate(PrefabDatabase.Find(prefabId), position, rotation);
        var entity = go.GetComponent<BoltEntity>();
        entity.Attach(token);
        Each(l => l.EntityReceived(entity));
        return entity;
    }

    public static void Destroy(GameObject gameObject)
    {
        if (pool != null) pool.Destroy(gameObject);
        else Object.Destroy(gameObject);
    }

    /// <summary>Loads the scene for every peer; SceneLoadLocalDone follows once it is built.</summary>
    public static void LoadScene(string scene)
    {
        // This stub only loads the scene in this process, through Unity's SceneManager. Unlike
        // Photon Bolt, it sends nothing to connected clients and does not check that it is running
        // as a server. SceneLoadLocalDone comes from SceneLoaded below, on a frame after the load.
        sceneLoading = scene;
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }

    // ---- the runtime ----

    internal static void Start(BoltNetworkModes newMode, bool single, ushort port)
    {
        mode = newMode;
        singlePlayer = single;
        BoltHost.ListeningPort = newMode == BoltNetworkModes.Server ? port : (ushort)0;
        generation++;
        CreateGlobals(null);
        BoltLog.Info($"Bolt starting as {(single ? "single player" : newMode.ToString())}");
        Later(() =>
        {
            BoltLog.Info("Raising BoltStartBegin");
            Each(l => l.BoltStartBegin());
            Later(() =>
            {
                BoltLog.Info("Raising BoltStartDone");
                Each(l => l.BoltStartDone());
                SessionsChanged();
            });
        });
    }

    internal static void Shutdown()
    {
        if (!isRunning) return;
        var callbacks = new List<Action>();
        Each(l => l.BoltShutdownBegin(callbacks.Add));
        mode = BoltNetworkModes.None;
        generation++;
        connectionList.Clear();
        requests.Clear();
        BoltHost.rooms.RemoveAll(r => r.Own);
        BoltHost.ListeningPort = 0;
        foreach (var go in globals) Object.Destroy(go);
        globals.Clear();
        Engine.Later(0, () => callbacks.ForEach(Engine.Guard));
    }

    internal static void SessionsChanged()
    {
        if (isClient) Later(() => { if (connectionList.Count == 0) Each(l => l.SessionListUpdated(SessionList)); });
    }

    internal static BoltConnection Request(IProtocolToken token)
    {
        if (!isServer || singlePlayer) return null;
        var endpoint = new UdpEndPoint(UdpIPv4Address.Localhost, (ushort)(40000 + requests.Count + connectionList.Count + generation));
        requests[endpoint.Port] = Transfer(token);
        Each(l => l.ConnectRequest(endpoint, requests.GetValueOrDefault(endpoint.Port)));
        if (requests.ContainsKey(endpoint.Port)) Accept(endpoint);
        return connectionList.FirstOrDefault(c => c.RemoteEndPoint.Port == endpoint.Port);
    }

    internal static void Drop(BoltConnection connection)
    {
        if (!connectionList.Remove(connection)) return;
        UpdateOwnRoom();
        Each(l => l.Disconnected(connection));
    }

    static void UpdateOwnRoom()
    {
        foreach (var room in BoltHost.rooms.Where(r => r.Own)) room.Session.ConnectionsCurrent = connectionList.Count;
    }

    /// <summary>What arrives at the other end: a copy written and read through a packet.</summary>
    internal static IProtocolToken Transfer(IProtocolToken token)
    {
        if (token == null) return null;
        if (!tokenClasses.Contains(token.GetType()))
        {
            BoltLog.Error($"Token class {token.GetType().Name} is not registered");
            return null;
        }
        var packet = new UdpPacket();
        token.Write(packet);
        packet.Position = 0;
        var copy = (IProtocolToken)Activator.CreateInstance(token.GetType());
        copy.Read(packet);
        return copy;
    }

    internal static void Each(Action<GlobalEventListenerBase> call)
    {
        foreach (var listener in Object.FindObjectsOfType<GlobalEventListenerBase>().Where(l => l.enabled))
            Engine.Guard(() => call(listener));
    }

    static void Later(Action action)
    {
        var started = generation;
        Engine.Later(0, () => { if (started == generation) action(); });
    }

    static void CreateGlobals(string loadedScene)
    {
        var types = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "Stubs"))
            .SelectMany(a => a.GetTypes())
            .Select(t => (type: t, attribute: (BoltGlobalBehaviourAttribute)Attribute.GetCustomAttribute(t, typeof(BoltGlobalBehaviourAttribute))))
            .Where(t => t.attribute != null);
        foreach (var (type, attribute) in types)
        {
            var modeFits = attribute.Mode == null || attribute.Mode == mode && isRunning;
            var sceneFits = loadedScene == null
                ? attribute.Scenes.Length == 0 || attribute.Scenes.Contains(Engine.ActiveScene)
                : attribute.Scenes.Contains(loadedScene);
            if (!modeFits || !sceneFits || globals.Any(g => g && g.components.Any(c => c.GetType() == type))) continue;
            var go = new GameObject(type.Name);
            Object.DontDestroyOnLoad(go);
            globals.Add(go);
            go.AddComponent(type);
        }
    }

    static void SceneLoaded(string scene)
    {
        CreateGlobals(scene);
        if (sceneLoading != scene) return;
        sceneLoading = null;
        Later(() => Each(l => l.SceneLoadLocalDone(scene)));
    }

    static void Reset()
    {
        mode = BoltNetworkModes.None;
        singlePlayer = false;
        generation++;
        pool = null;
        sceneLoading = null;
        connectionList.Clear();
        tokenClasses.Clear();
        globals.Clear();
        requests.Clear();
        BoltHost.rooms.Clear();
        BoltHost.prefabs.Clear();
        BoltHost.ListeningPort = 0;
        BoltLog.RemoveAll();
    }
}

public enum RoomAnswer { Accept, Refuse, Fail, SessionFail }

/// <summary>The network's own side: other hosts' rooms, remote players and the prefabs Bolt knows.</summary>
public static class BoltHost
{
    internal sealed class Room
    {
        public Room(string name, int players, IProtocolToken token, RoomAnswer answer, ushort port, bool own)
        {
            Session = new PhotonSession { HostName = name, ConnectionsCurrent = players };
            Token = token;
            Answer = answer;
            Port = port;
            Own = own;
        }

        public PhotonSession Session { get; }
        public IProtocolToken Token { get; }
        public RoomAnswer Answer { get; }
        public ushort Port { get; }
        public bool Own { get; }
    }

    internal static readonly List<Room> rooms = new List<Room>();
    internal static readonly Dictionary<int, GameObject> prefabs = new Dictionary<int, GameObject>();

    /// <summary>The port this peer's server was started on, or 0.</summary>
    public static ushort ListeningPort { get; internal set; }

    public static IEnumerable<string> Rooms => rooms.Select(r => r.Session.HostName).ToArray();

    public static void AddPrefab(PrefabId id, GameObject prefab) => prefabs[id.Value] = prefab;

    /// <summary>Another host's room in the cloud; a port makes it a server reachable on this machine.</summary>
    public static void AddRoom(string name, int players, IProtocolToken token = null, RoomAnswer answer = RoomAnswer.Accept, ushort port = 0)
    {
        rooms.Add(new Room(name, players, token, answer, port, false));
        BoltNetwork.SessionsChanged();
    }

    /// <summary>A remote player asks this host to join; gives the connection if it was accepted.</summary>
    public static BoltConnection Connect(IProtocolToken token) => BoltNetwork.Request(token);

    /// <summary>Drops a connection: a client leaving this host, or this client's server going away.</summary>
    public static void Disconnect(BoltConnection connection) => BoltNetwork.Drop(connection);
}
