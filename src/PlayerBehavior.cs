using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player entity: a boat that can become the shark. It moves by the joystick while this peer
/// controls it (on the server a bot moves toward its radar's target), collects pickups, eats boats and
/// takes bullets as the shark, and sets up its radar and UI. ClientCallbacks fills the skin parts when
/// the entity arrives; ServerCallbacks settles scores on the server.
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
    }

    public void OnJoystickMoved(Vector2 direction, float magnitude)
    {
        joystickDirection = direction;
        joystickMagnitude = magnitude;
    }

    private void Update()
    {
        radar.evo = Evolution();

        var match = gameConfig.gameData.Match;
        if (state.PlayerInfo.IsShark)
        {
            healthBar.maxValue = match.shark.baseHealth + match.shark.healthIncreasePerLevel * state.PlayerInfo.SharkLevel;
            healthBar.value = state.PlayerInfo.Health;
        }

        // A bot, which no peer controls, steers on the server toward its radar's target at full tilt.
        if (BoltNetwork.isServer && !entity.isControlled)
        {
            var hasTarget = radar.botTarget.HasTarget();
            var toward = hasTarget ? radar.botTarget.GameObject.transform.position - transform.position : Vector3.zero;
            toward = new Vector3(toward.x, 0, toward.z).normalized;
            OnJoystickMoved(new Vector2(toward.x, toward.z), hasTarget ? 1 : 0);
        }
        else if (!entity.hasControl)
        {
            return;
        }

        if (state.PlayerInfo.IsDisabled)
        {
            return;
        }

        movement.baseSpeed = state.PlayerInfo.IsShark
            ? match.shark.baseSpeed + state.PlayerInfo.SharkLevel * match.shark.speedIncreasePerLevel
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
    /// A pickup's score goes to the player (on the server) and, for the controlling peer, to the action
    /// meter of its form and a score toast. The server removes the pickup and tells every peer to remove
    /// it too. The shark's mouth on an enabled boat's hull eats that boat, on the server.
    /// </summary>
    public void PickedUp(Collider other)
    {
        var prey = other.GetComponentInParent<PlayerBehavior>();
        if (prey != null)
        {
            if (BoltNetwork.isServer && state.PlayerInfo.IsShark && !prey.state.PlayerInfo.IsShark
                && !prey.state.PlayerInfo.IsDisabled && other.gameObject == prey.boatBody.gameObject)
                FindObjectOfType<ServerCallbacks>().Eat(this, prey);
            return;
        }

        var pickUp = other.GetComponent<PickUpID>();
        if (pickUp == null)
            pickUp = other.GetComponentInParent<PickUpID>();
        if (pickUp == null)
            return;

        if (entity.hasControl)
        {
            if (state.PlayerInfo.IsShark)
                playerCanvas.ActionButton.AddSharkActionPoints(pickUp.score);
            else
                playerCanvas.ActionButton.AddBoatActionPoints(pickUp.score);
            playerCanvas.StartScoreUp(1f, pickUp.score);
        }

        if (BoltNetwork.isServer)
        {
            FindObjectOfType<ServerCallbacks>().AddScore(this, pickUp.score);
            var picked = ServerPickedUpEvent.Create();
            picked.InstanceId = pickUp.Id;
            picked.Send();
            Destroy(pickUp.gameObject);
        }
    }

    /// <summary>
    /// Another player's bullet in the shark's body: its hit effect, and on the server its damage off the
    /// shark's health; the bullet that empties it is the shooter's kill shot.
    /// </summary>
    public void OnSharkBodyEnter(Collider other)
    {
        var bullet = other.GetComponentInParent<Projectile>();
        if (bullet == null || bullet.owner == entity)
            return;

        if (bullet.onHitVFX != null)
            Instantiate(bullet.onHitVFX, bullet.transform.position, bullet.transform.rotation);

        Destroy(bullet.gameObject);
        if (!BoltNetwork.isServer || !state.PlayerInfo.IsShark)
            return;

        state.PlayerInfo.Health -= bullet.damage;
        if (state.PlayerInfo.Health <= 0)
            FindObjectOfType<ServerCallbacks>().KillShot(bullet.owner.GetComponent<PlayerBehavior>(), this);
    }
}
