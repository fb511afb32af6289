// Bolt's generated code for this game's network project: the prefab ids, the player state, the global
// events and the GlobalEventListener with an OnEvent overload for each event.
using UnityEngine;

public static class BoltPrefabs
{
    /// <summary>
    /// ServerCallbacks spawns the GameData prefab through BoltNetwork.Instantiate with this id.
    /// </summary>
    public static readonly Bolt.PrefabId Player = new Bolt.PrefabId(1);
    public static readonly Bolt.PrefabId GameData = new Bolt.PrefabId(2);
}

public class PlayerInfo
{
    /// <summary>Zero-based.</summary>
    public int BoatLevel { get; set; }
    public bool IsShark { get; set; }
    /// <summary>
    /// Set by the server when a player is eaten or loses the shark, and cleared after respawnTimer;
    /// PlayerBehavior skips movement while it is set.
    /// </summary>
    public bool IsDisabled { get; set; }
    /// <summary>
    /// AddScore derives BoatLevel and SharkLevel from this total through the growth thresholds.
    /// </summary>
    public int Score { get; set; }
    /// <summary>The shark's growth step, zero-based.</summary>
    public int SharkLevel { get; set; }
    /// <summary>
    /// Used only while IsShark: it starts at base health plus the per-level increase and drops by
    /// bullet damage.
    /// </summary>
    public int Health { get; set; }
}

public interface IPlayerState
{
    PlayerInfo PlayerInfo { get; }
    void SetAnimator(Animator animator);
}

public class PlayerState : IPlayerState
{
    /// <summary>
    /// Created once per state and never replaced, so all code writing its properties changes the
    /// same object.
    /// </summary>
    public PlayerInfo PlayerInfo { get; } = new PlayerInfo();
    public Animator Animator { get; private set; }

    public void SetAnimator(Animator animator) => Animator = animator;
}

public class CreatePickUpEvent : Bolt.Event
{
    public static CreatePickUpEvent Create() => new CreatePickUpEvent();
    public string PickUpId { get; set; }
    public Vector3 Position { get; set; }
    public Quaternion Rotation { get; set; }
    public string InstanceId { get; set; }
}

public class SpawnPickupOnCollision : Bolt.Event
{
    public static SpawnPickupOnCollision Create() => new SpawnPickupOnCollision();
    /// <summary>
    /// Comma-joined "(x,y,z)" triples written in the invariant culture, one per dropped pickup;
    /// InstanceId holds the matching comma-joined ids.
    /// </summary>
    public string Locations { get; set; }
    public string InstanceId { get; set; }
    public BoltEntity DestroyedPlayer { get; set; }
}

public class ServerPickedUpEvent : Bolt.Event
{
    public static ServerPickedUpEvent Create() => new ServerPickedUpEvent();
    /// <summary>
    /// Matches the InstanceId sent in the pickup's CreatePickUpEvent.
    /// </summary>
    public string InstanceId { get; set; }
}

public class ServerGrowSharkEvent : Bolt.Event
{
    public static ServerGrowSharkEvent Create() => new ServerGrowSharkEvent();
    public BoltEntity EntityToGrow { get; set; }
    /// <summary>
    /// The Size of the shark growth step just reached.
    /// </summary>
    public float Size { get; set; }
}

public class ServerDisablePlayer : Bolt.Event
{
    public static ServerDisablePlayer Create() => new ServerDisablePlayer();
    public BoltEntity EntityToDisable { get; set; }
    /// <summary>
    /// True when less than respawnTimer is left on the clock.
    /// </summary>
    public bool FinalSeconds { get; set; }
    public bool Eaten { get; set; }
}

public class ServerSharkSelection : Bolt.Event
{
    public static ServerSharkSelection Create() => new ServerSharkSelection();
    public BoltEntity EntityToTransform { get; set; }
    public float Size { get; set; }
}

namespace Bolt
{
    public class GlobalEventListener : BoltInternal.GlobalEventListenerBase
    {
        /// <summary>
        /// Empty defaults, so a listener overrides only the events it handles.
        /// </summary>
        public virtual void OnEvent(CreatePickUpEvent evnt) { }
        public virtual void OnEvent(SpawnPickupOnCollision evnt) { }
        public virtual void OnEvent(ServerPickedUpEvent evnt) { }
        public virtual void OnEvent(ServerGrowSharkEvent evnt) { }
        public virtual void OnEvent(ServerDisablePlayer evnt) { }
        public virtual void OnEvent(ServerSharkSelection evnt) { }
    }
}
