using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player entity: a boat that can become the shark. It moves by the joystick while this peer
/// controls it, collects pickups, takes bullets as the shark, and sets up its radar and UI.
/// ClientCallbacks fills the skin parts when the entity arrives.
/// </summary>
public class PlayerBehavior : Bolt.EntityBehaviour<IPlayerState>
{
    // Skin parts, filled by ClientCallbacks.EntityReceived //
    public GameObject shark;
    public ObservableCollider sharkBody;
    public ObservableCollider sharkMouth;
    public GameObject sharkArrowBase;
    public TrailRenderer sharkFoamTrail;
    public Animator sharkAnims;
    public ParticleSystem biteVFX;
    public GameObject ships;
    public ObservableCollider boatBody;
    public GameObject baseBoat, secondBoat, thirdBoat;
    public TrailRenderer boatFoamTrail;
    public GameObject shipWreck;

    // Prefab parts //
    public GameObject transformvfx;
    public GameObject fisherman, infoDisplay, paddleBoat;
    public GameObject arrowBase, arrow;
    public Vector3 arrowBoatPos;
    public GameObject currentBoat;
    public Slider healthBar;
    public Radar radar;
    public PickupDropper pickupDropper;
    public GrowingThresholds growingData;
    public RandomizePitch fireSFX, heavyBulletSFX;
    public GameConfig gameConfig;
    public MovementControlSettings movement = new MovementControlSettings();

    [SerializeField] private float boostMultiplier = 1.5f;
    [SerializeField] private float boostSeconds = 3f;

    // Set when this peer gains control //
    [HideInInspector] public ActionSliderPanel actionSlider;
    [HideInInspector] public MatchUI playerCanvas;
    [HideInInspector] public Transform CurrentJaws;

    private Vector2 joystickDirection;
    private float joystickMagnitude;
    private float boost = 1f;

    public override void Attached()
    {
        radar.owner = entity;
    }

    public override void ControlGained()
    {
        playerCanvas = FindObjectOfType<MatchUI>();
        playerCanvas.ActionButton.owner = entity;
        playerCanvas.ActionButton.shootRadar = radar;
        actionSlider = GameObject.FindGameObjectWithTag("ActionSlider").GetComponent<ActionSliderPanel>();
        actionSlider.SetTarget(transform);

        // ClientCallbacks wires a client's own player; on the server (and in single player) it does
        // not run, so the host's player takes the joystick and the camera here.
        if (BoltNetwork.isServer)
        {
            GameObject.FindWithTag("Joystick").GetComponent<OnscreenJoyStick>().JoyStickMoved += OnJoystickMoved;
            Camera.main.GetComponent<FollowCam>().TargettoFollow(transform);
        }
    }

    public void OnJoystickMoved(Vector2 direction, float magnitude)
    {
        joystickDirection = direction;
        joystickMagnitude = magnitude;
    }

    private void Update()
    {
        radar.evo = Evolution();

        if (!entity.hasControl || state.PlayerInfo.IsDisabled)
        {
            return;
        }

        var match = gameConfig.gameData.Match;
        movement.baseSpeed = state.PlayerInfo.IsShark
            ? match.shark.baseSpeed
            : match.boat.baseSpeed + state.PlayerInfo.BoatLevel * match.boat.speedIncreasePerLevel;
        movement.oldMovDir = movement.newMovDir;
        movement.newMovDir = new Vector3(joystickDirection.x, 0, joystickDirection.y);
        movement._speedPerc = joystickMagnitude;
        movement.finalSpeed = movement.baseSpeed * joystickMagnitude * boost;
        movement.desiredVelocity = movement.newMovDir * movement.finalSpeed;
        movement.currSpeed = movement.finalSpeed;
        transform.position += movement.desiredVelocity * Time.deltaTime;
    }

    /// <summary>1 for the base boat, 2 past the first evolution, 3 past the second, as the boat models change.</summary>
    private int Evolution()
    {
        var level = state.PlayerInfo.BoatLevel;
        if (level > growingData.SecondBoatEvolution) return 3;
        return level > growingData.FirstBoatEvolution ? 2 : 1;
    }

    /// <summary>The boat meter resets only when the shot was fired.</summary>
    public void HeavyShot()
    {
        if (radar.HeavyShot())
        {
            playerCanvas.ActionButton.ResetBoatActionPoints();
        }
    }

    public void StartBoostJaws()
    {
        StartCoroutine(BoostJaws());
    }

    private IEnumerator BoostJaws()
    {
        boost = boostMultiplier;
        yield return new WaitForSeconds(boostSeconds);
        boost = 1f;
    }

    /// <summary>
    /// A pickup's score goes to the player and, for the controlling peer, to the action meter of its
    /// form. The server removes the pickup and tells every peer to remove it too.
    /// </summary>
    public void PickedUp(Collider other)
    {
        var pickUp = other.GetComponent<PickUpID>();
        if (pickUp == null)
            pickUp = other.GetComponentInParent<PickUpID>();
        if (pickUp == null)
            return;

        state.PlayerInfo.Score += pickUp.score;

        if (entity.hasControl)
        {
            if (state.PlayerInfo.IsShark)
                playerCanvas.ActionButton.AddSharkActionPoints(pickUp.score);
            else
                playerCanvas.ActionButton.AddBoatActionPoints(pickUp.score);
        }

        if (BoltNetwork.isServer)
        {
            var picked = ServerPickedUpEvent.Create();
            picked.InstanceId = pickUp.Id;
            picked.Send();
            Destroy(pickUp.gameObject);
        }
    }

    /// <summary>Another player's bullet in the shark's body: its hit effect, its damage to the shooter's score.</summary>
    public void OnSharkBodyEnter(Collider other)
    {
        var bullet = other.GetComponentInParent<Projectile>();
        if (bullet == null || bullet.owner == entity)
            return;

        if (bullet.onHitVFX != null)
            Instantiate(bullet.onHitVFX, bullet.transform.position, bullet.transform.rotation);

        bullet.owner.GetComponent<PlayerBehavior>().state.PlayerInfo.Score += bullet.damage;
        Destroy(bullet.gameObject);
    }
}
