/*
 * Builds and updates each client's local view of the match from server events. It attaches shark
 * and boat skins to arriving player entities, spawns and removes pickups by instance ID, and plays
 * the death, respawn, growth and shark-transformation visuals. ControlOfEntityGained caches scene
 * objects such as music sources, the pickup prefab container, the off-screen pointer, the joystick
 * and the camera, and then polls for the game data object. Handlers that use these fields
 * therefore expect the local player's entity to have been controlled first, and CreatePickUpEvent
 * is skipped while the container is still null. Coroutines sequence the delayed steps: hiding the
 * shark a second after a disable, removing the wreck after five seconds, counting down the respawn
 * and re-enabling the shark trail.
 */
using UnityEngine;
using Bolt;
using System.Collections;
using System.Linq;
using UdpKit;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine.UI;

/// <summary>
/// Registered by Bolt when this peer runs as a client; on the server ServerCallbacks adds one for the
/// host's own view. Every handler here reacts to server-sent events.
/// </summary>
[BoltGlobalBehaviour(BoltNetworkModes.Client)]
public class ClientCallbacks : GlobalEventListener
{
    /// <summary>
    /// Set in ControlOfEntityGained; until then, pickup creation events are ignored.
    /// </summary>
    private PickUpContainerConfig container;
    private OnscreenJoyStick joystick;
    private UIGuidingArrow sharkPointer;
    /// <summary>
    /// Found by polling in GetGameData; ServerSharkSelection reads myPlayer and Colors from it.
    /// </summary>
    private GameDataEventListener gameData;
    private AudioSource musicHumans;
    /// <summary>
    /// Taken from under the first child of the human music object; it starts at volume 0.
    /// </summary>
    private AudioSource musicJawsProx;
    private AudioSource musicJaws;
    private AudioSource becomeJawsSFX;

    /// <summary>
    /// Caches the human music source as soon as the scene loads; ControlOfEntityGained looks it up
    /// again along with the other audio.
    /// </summary>
    public override void SceneLoadLocalDone(string map)
    {
        Debug.Log("Scene got loaded");
        musicHumans = GameObject.FindWithTag("MusicHumans").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Spawns the prefab at index PickUpId of the container's list and stamps it with the server's
    /// instance ID, which ServerPickedUpEvent later matches to find and destroy it.
    /// </summary>
    public override void OnEvent(CreatePickUpEvent evnt)
    {
        if (container != null)
        {
            var go = Instantiate(container.PickUps[evnt.PickUpId], evnt.Position, evnt.Rotation);
            var id = go.GetComponent<PickUpID>();

            // The ID component may sit on the spawned object itself or on an object above it.
            if (id == null)
                id = go.GetComponentInParent<PickUpID>();

            id.Id = evnt.InstanceId;
        }
    }

    public override void OnEvent(SpawnPickupOnCollision evnt)
    {
        // Removing every parenthesis and splitting on commas flattens the location text into
        // single numbers, so "(1, 0, 2),(3, 0, 4)" becomes 1, 0, 2, 3, 0, 4, and each run of three
        // forms one point.
        var locations = evnt.Locations.Replace("(", string.Empty).Replace(")", string.Empty);
        var splits = locations.Split(',');
        // The comma-separated instance IDs go unchanged to the dropper together with the
        // positions.
        var ids = evnt.InstanceId.Split(',');
        PlayerBehavior player = evnt.DestroyedPlayer.GetComponent<PlayerBehavior>();
        // Only a destroyed entity that has a PlayerBehavior spawns drops, through its own dropper;
        // for any other entity the event does nothing after the strings are split.
        if (player != null)
        {
            // Exactly three drop points are parsed; fewer than nine numbers throws
            // IndexOutOfRange. The numbers are read invariantly, with a dot as decimal separator.
            Vector3 dropPosition1 = new Vector3(float.Parse(splits[0], CultureInfo.InvariantCulture), float.Parse(splits[1], CultureInfo.InvariantCulture), float.Parse(splits[2], CultureInfo.InvariantCulture));
            Vector3 dropPosition2 = new Vector3(float.Parse(splits[3], CultureInfo.InvariantCulture), float.Parse(splits[4], CultureInfo.InvariantCulture), float.Parse(splits[5], CultureInfo.InvariantCulture));
            Vector3 dropPosition3 = new Vector3(float.Parse(splits[6], CultureInfo.InvariantCulture), float.Parse(splits[7], CultureInfo.InvariantCulture), float.Parse(splits[8], CultureInfo.InvariantCulture));

            player.pickupDropper.SpawnPickups(new Vector3[] { dropPosition1, dropPosition2, dropPosition3 }, ids);
        }
    }

    /// <summary>
    /// Assembles the visual body of each arriving player entity. It reads skin names from the
    /// attach token, instantiates the matching shark and boat prefabs as children, and copies their
    /// part references onto PlayerBehavior so later handlers can toggle them.
    /// </summary>
    public override void EntityReceived(BoltEntity entity)
    {
        PlayerBehavior player = entity.GetComponent<PlayerBehavior>();

        if (player != null)
        {
            Match m = FindObjectOfType<Match>();

            SkinsConfig skins = m.GetSkinsConfig();

            var entityToken = (entity.attachToken as SkinToken);

            // Empty skin names default to the Jaws shark and the red fishing boat, so Enum.Parse
            // below never sees an empty string; a name that matches no enum member still makes it
            // throw.
            if (string.IsNullOrEmpty(entityToken.sharkSkin))
                entityToken.sharkSkin = SharkSkinType.Jaws.ToString();
            if (string.IsNullOrEmpty(entityToken.boatSkin))
                entityToken.boatSkin = BoatSkinType.RedFishingBoat.ToString();

            SharkSkinType enumSharkSkin = (SharkSkinType)Enum.Parse(typeof(SharkSkinType), entityToken.sharkSkin);
            SkinsConfig.SharkSkin sharkSkin = skins.sharkSkins[enumSharkSkin];
            BoatSkinType enumBoatSkin = (BoatSkinType)Enum.Parse(typeof(BoatSkinType), entityToken.boatSkin);
            SkinsConfig.BoatSkin boatSkin = skins.boatSkins[enumBoatSkin];

            GameObject sharkGO;
            // The DeviceJaws skin ignores its entry's prefab: iPhone players get the config's mac
            // prefab, and every other platform gets the android prefab.
            if (enumSharkSkin == SharkSkinType.DeviceJaws)
            {
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    sharkGO = skins.macPrefab;
                }
                else
                {
                    sharkGO = skins.androidPrefab;
                }
            }
            else
            {
                sharkGO = sharkSkin.sharkPrefab;
            }

            var shark = Instantiate(sharkGO);
            shark.transform.parent = player.gameObject.transform;
            // The shark keeps its prefab height but is centred on x and placed 4 units ahead along
            // the player's local z axis.
            shark.transform.localPosition = new Vector3(0, shark.transform.localPosition.y, 4);

            var skinReference = shark.GetComponent<SharkSkinReferences>();

            var boat = Instantiate(boatSkin.boatsPrefab);
            boat.transform.parent = player.gameObject.transform;
            boat.transform.localPosition = Vector3.zero;

            var boatReferences = boat.GetComponent<BoatSkinReferences>();

            player.shark = shark;
            player.sharkBody = skinReference.sharkBody;
            player.sharkMouth = skinReference.sharkMouth;
            player.sharkArrowBase = skinReference.sharkArrowBase;
            player.sharkFoamTrail = skinReference.foamTrail;
            player.sharkAnims = skinReference.animator;
           
            // Hands the shark's animator to the entity state.
            player.state.SetAnimator(player.sharkAnims);
            player.biteVFX = skinReference.sharkBiteVFX;
            
            player.ships = boat;
            player.boatBody = boatReferences.boatBody;
            player.baseBoat = boatReferences.baseBoat;
            player.secondBoat = boatReferences.secondBoat;
            player.thirdBoat = boatReferences.thirdBoat;
            player.boatFoamTrail = boatReferences.boatTrail;


            player.shipWreck = boatSkin.shipWreck;

            // Mouth and boat triggers both route to PickedUp, while the shark body trigger goes to
            // OnSharkBodyEnter.
            player.sharkMouth.OnTrigEnter += player.PickedUp;
            player.boatBody.OnTrigEnter += player.PickedUp;
            player.sharkBody.OnTrigEnter += player.OnSharkBodyEnter;
        }
    }

    /// <summary>
    /// Destroys the local copy of the pickup whose ID matches the server's, searching every object
    /// tagged PickUp.
    /// </summary>
    public override void OnEvent(ServerPickedUpEvent evnt)
    {
        GameObject[] pickUps = GameObject.FindGameObjectsWithTag("PickUp");

        if (!pickUps.Any())
            return;

        // Each tagged object resolves its ID the same way CreatePickUpEvent does, on itself or
        // upward.
        GameObject pu = pickUps.FirstOrDefault(w =>
        {
            var id = w.GetComponent<PickUpID>();

            if (id == null)
                id = w.GetComponentInParent<PickUpID>();

            return id.Id == evnt.InstanceId;
        });
        if (pu != null)
        {
            // When the tagged object carries a PickUpReference, the object holding the referenced
            // PickUpID is destroyed instead, so the whole pickup goes.
            var reference = pu.GetComponent<PickUpReference>();

            if (reference != null)
            {
                pu = reference.pickUpID.gameObject;
            }

            Destroy(pu);
        }
    }

    /// <summary>
    /// Applies the server's new shark size: Size is the uniform scale of the shark model, and the
    /// trail and bite effect are derived from it.
    /// </summary>
    public override void OnEvent(ServerGrowSharkEvent evnt)
    {
        if (evnt.EntityToGrow != null)
        {
            PlayerBehavior player = evnt.EntityToGrow.GetComponent<PlayerBehavior>();
            player.shark.transform.localScale = new Vector3(evnt.Size, evnt.Size, evnt.Size);
            Instantiate(player.transformvfx, player.transform.position, player.transform.rotation);

            if (player.entity.hasControl)
            {
                // Only the controlling client's camera pulls back, by 20 units per growth, as it
                // also does on becoming the shark.
                Camera.main.GetComponent<FollowCam>().AddToOffset(0, 0, -20);
            }
            // For example, Size 3 gives a trail width of round(4.998) = 5, a trail time of 0.105
            // seconds and a bite effect scale of 0.15.
            player.sharkFoamTrail.widthMultiplier = Mathf.Round(evnt.Size * 1.666f);
            player.sharkFoamTrail.time = evnt.Size * 0.035f;

            player.biteVFX.transform.localScale = new Vector3(evnt.Size * 0.05f, evnt.Size * 0.05f,
                evnt.Size * 0.05f);
        }
    }

    /// <summary>
    /// Plays a player's death. The boat and fisherman are hidden at once and the shark a second
    /// later through DisableDelayed; a wreck is left behind, and EnableEntity is started to bring
    /// the player back.
    /// </summary>
    public override void OnEvent(ServerDisablePlayer evnt)
    {
        PlayerBehavior player = evnt.EntityToDisable.GetComponent<PlayerBehavior>();

        // Vibration and overlay changes happen only on the client that controls the dead entity;
        // other clients only hide its info display.
        if (evnt.EntityToDisable.hasControl)
            Vibrations.FailureVibration();

        player.sharkFoamTrail.Clear();
        player.sharkFoamTrail.enabled = false;
        player.sharkMouth.gameObject.SetActive(false);
        StartCoroutine(DisableDelayed(player));
        player.ships.SetActive(false);
        player.fisherman.SetActive(false);

        if (!player.entity.hasControl)
        {
            player.infoDisplay.SetActive(false);
        }

        if (player.entity.hasControl)
        {
            player.actionSlider.HideSlider();
            player.playerCanvas.Blood.GetComponent<CanvasGroup>().alpha = 0;
            // While dead, the owner sees a paddle boat, and the direction arrow is rescaled to
            // match it.
            player.paddleBoat.SetActive(true);
            player.arrowBase.transform.localScale = player.paddleBoat.transform.localScale;
            player.arrow.transform.localPosition = player.arrowBoatPos;
            if (player.entity.hasControl && !evnt.FinalSeconds)
                player.playerCanvas.StartAnimation(evnt.Eaten ? UiEvents.EatenScreen : UiEvents.GameOverScreen, 3);
        }

        // getWreck picks the wreck model. It is 1 for the second boat when BoatLevel lies strictly
        // between the two evolution thresholds, and 2 for the third boat above the second
        // threshold. With thresholds 5 and 10, level 7 gives 1, level 12 gives 2 and level 3 gives
        // 0.
        int getWreck = 0;

        bool canEvolveFirst = player.state.PlayerInfo.BoatLevel > player.growingData.FirstBoatEvolution;

        if (canEvolveFirst && player.state.PlayerInfo.BoatLevel < player.growingData.SecondBoatEvolution)
            getWreck = 1;
        else
        if (canEvolveFirst && player.state.PlayerInfo.BoatLevel > player.growingData.SecondBoatEvolution)
            getWreck = 2;

        // The wreck is scaled uniformly to the boat's current x scale.
        StartCoroutine(SpawnShipWreck(player.shipWreck,  player.transform.position, player.transform.rotation, getWreck, player.ships.transform.localScale.x));
        player.healthBar.gameObject.SetActive(false);

        // FinalSeconds switches the owner's overlay from the respawn countdown to the last-seconds
        // screen.
        if (player.entity.hasControl && !evnt.FinalSeconds)
            player.playerCanvas.StartAnimation(UiEvents.RespawnIn, 3f);
        else if(player.entity.hasControl && evnt.FinalSeconds)
            player.playerCanvas.StartAnimation(UiEvents.LastSeconds, 3f);

        StartCoroutine(EnableEntity(player.entity));
    }

    /// <summary>
    /// After one second, hides the shark model and reactivates its mouth, which ServerDisablePlayer
    /// switched off at once, so the mouth trigger stays off during the delay.
    /// </summary>
    IEnumerator DisableDelayed(PlayerBehavior obj)
    {
        yield return new WaitForSeconds(1);
        obj.shark.SetActive(false);
        obj.sharkMouth.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows exactly one of the three wreck models for boat 0, 1 or 2, and destroys the wreck after
    /// five seconds; any other value leaves the prefab's own visibility.
    /// </summary>
    public IEnumerator SpawnShipWreck(GameObject shipWreck, Vector3 location, Quaternion rotation, int boat, float size)
    {
        var go = Instantiate(shipWreck, location, rotation);
        var wreck = go.GetComponent<ShipWreck>();
        go.transform.localScale = new Vector3(size, size, size);
        if (boat == 0)
        {
            wreck.baseBoat.SetActive(true);
            wreck.secondBoat.SetActive(false);
            wreck.thirdBoat.SetActive(false);
        }
        if (boat == 1)
        {
            wreck.baseBoat.SetActive(false);
            wreck.secondBoat.SetActive(true);
            wreck.thirdBoat.SetActive(false);
        }
        else if (boat == 2)
        {
            wreck.baseBoat.SetActive(false);
            wreck.secondBoat.SetActive(false);
            wreck.thirdBoat.SetActive(true);
        }

        yield return new WaitForSeconds(5);
        Destroy(go);
    }

    /// <summary>
    /// Waits up to three seconds, then restores the player's boat visuals for its current level and
    /// re-enables the radar collider.
    /// </summary>
    public IEnumerator EnableEntity(BoltEntity ent)
    {
        PlayerBehavior pl = ent.GetComponent<PlayerBehavior>();
        int deathTime = 3;

        if (pl.entity.hasControl)
        {
            // The countdown stops early if the player has become the shark in the meantime; the
            // boat and fisherman then stay hidden under the shark.
            while (deathTime > 0 && pl.state.PlayerInfo.IsShark == false)
            {
                // Only the owner's canvas shows the countdown, reading 3, 2 and 1 a second apart.
                pl.playerCanvas.RespawnTimer.text = deathTime.ToString();
                yield return new WaitForSeconds(1);
                deathTime--;
            }
        }
        else
        {
            // Other clients wait the same time without any UI.
            while (deathTime > 0 && pl.state.PlayerInfo.IsShark == false)
            {
                yield return new WaitForSeconds(1);
                deathTime--;
            }
        }

        pl.infoDisplay.SetActive(true);

        if (pl.entity.hasControl)
        {
            pl.actionSlider.ShowSlider();
            pl.paddleBoat.SetActive(false);
            pl.arrowBase.transform.localScale = pl.ships.transform.localScale;
            pl.arrow.transform.localPosition = pl.arrowBoatPos;
            pl.radar.CheckEntitiesInBounds();
        }
        pl.ships.SetActive(!pl.state.PlayerInfo.IsShark);
        pl.fisherman.SetActive(!pl.state.PlayerInfo.IsShark);

        // The same thresholds as the wreck choose the visible boat; both evolved boats also hide
        // the fisherman, and below the first threshold the base boat keeps its current state.
        bool canEvolveFirst = pl.state.PlayerInfo.BoatLevel > pl.growingData.FirstBoatEvolution;

        if (canEvolveFirst && pl.state.PlayerInfo.BoatLevel < pl.growingData.SecondBoatEvolution)
        {
            pl.baseBoat.SetActive(false);
            pl.fisherman.SetActive(false);
            pl.secondBoat.SetActive(true);
        }
        else if (canEvolveFirst && pl.state.PlayerInfo.BoatLevel > pl.growingData.SecondBoatEvolution)
        {
            pl.baseBoat.SetActive(false);
            pl.fisherman.SetActive(false);
            pl.secondBoat.SetActive(false);
            pl.thirdBoat.SetActive(true);
        }

        pl.radar.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Turns the chosen player into the shark on every client. Audio, lighting and CurrentJaws
    /// change depending on whether the local player is the one transformed, and the entity then
    /// shows its shark at the server's size.
    /// </summary>
    public override void OnEvent(ServerSharkSelection evnt)
    {
        PlayerBehavior player = evnt.EntityToTransform.GetComponent<PlayerBehavior>();
        float size = evnt.Size;
        Instantiate(player.transformvfx, player.transform.position, player.transform.rotation);
        // When the local player becomes the shark, jaws music replaces the human tracks and
        // CurrentJaws is cleared; otherwise CurrentJaws points at the new shark.
        if (evnt.EntityToTransform == gameData.myPlayer)
        {
            musicJaws.Play();
            musicHumans.Stop();
            musicJawsProx.Stop();
            musicJawsProx.volume = 0;
            gameData.myPlayer.GetComponent<PlayerBehavior>().CurrentJaws = null;
            GameObject.FindWithTag("LightingMoodChanger").GetComponent<MoodChanger>().ChangeToJawsMood();
        }
        else
        {
            gameData.myPlayer.GetComponent<PlayerBehavior>().CurrentJaws = evnt.EntityToTransform.transform;
            becomeJawsSFX.Play();
            // The human and proximity tracks restart only if the human music is not already
            // playing.
            if(!GameObject.FindWithTag("MusicHumans").GetComponent<AudioSource>().isPlaying)
            {
                musicJawsProx.Play();
                musicHumans.Play();
            }
            musicJaws.Stop();
            GameObject.FindWithTag("LightingMoodChanger").GetComponent<MoodChanger>().ChangeToBoatMood();
        }

        player.ships.SetActive(false);
        player.fisherman.SetActive(false);
        player.shark.SetActive(true);
        // After one second the trail turns on, with the same width rule as ServerGrowSharkEvent.
        StartCoroutine(TurnOnTrail(player, size));
        player.shark.transform.localScale = new Vector3(size, size, size);
       
        player.radar.enemyShark = null;
        player.healthBar.gameObject.SetActive(true);

        if (player.entity.hasControl)
        {
            Camera.main.GetComponent<FollowCam>().AddToOffset(0, 0, -20);
        }

        if (sharkPointer != null)
        {
            sharkPointer.SetTarget(evnt.EntityToTransform.transform);
        }

        // The announcement colour is chosen by this player's index in the array FindObjectsOfType
        // returns.
        gameData.myPlayer.GetComponent<PlayerBehavior>().playerCanvas.BecomeJaws((evnt.EntityToTransform.attachToken as SkinToken).pName,
            gameData.Colors.PlayerColors[Array.IndexOf(FindObjectsOfType<PlayerBehavior>(), player)]);

    }

    IEnumerator TurnOnTrail(PlayerBehavior player, float size)
    {
        yield return new WaitForSeconds(1);
        player.sharkFoamTrail.enabled = true;
        player.sharkFoamTrail.widthMultiplier = Mathf.Round(size * 1.666f);
    }

    /// <summary>
    /// Runs when this client gains control of its own player entity. It caches scene audio and UI
    /// objects, starts the music, points the camera at the entity and wires the joystick to it.
    /// </summary>
    public override void ControlOfEntityGained(BoltEntity entity)
    {
        musicHumans = GameObject.FindWithTag("MusicHumans").GetComponent<AudioSource>();
        // The proximity source starts silent, so only the human track is heard at first.
        musicJawsProx = musicHumans.transform.GetChild(0).GetComponentInChildren<AudioSource>();
        musicJaws = GameObject.FindWithTag("MusicJaws").GetComponent<AudioSource>();
        becomeJawsSFX = GameObject.FindWithTag("BecomeJaws").GetComponent<AudioSource>();
        if (musicJawsProx != null)
        {
            musicJawsProx.volume = 0;
        }
        musicHumans?.Play();
        musicJawsProx?.Play();
        container = GameObject.FindGameObjectWithTag("PrefabContainer").GetComponent<PickUpContainerConfig>();
        sharkPointer = GameObject.FindGameObjectWithTag("OffScreenPointer").GetComponent<UIGuidingArrow>();
        Camera.main.GetComponent<FollowCam>().TargettoFollow(entity.gameObject.transform);
        joystick = GameObject.FindWithTag("Joystick").GetComponent<OnscreenJoyStick>();
        // A joystick handler is added every time control is gained.
        joystick.JoyStickMoved += entity.GetComponent<PlayerBehavior>().OnJoystickMoved;
        StartCoroutine(GetGameData(entity));
    }
    /// <summary>
    /// Checks again each frame until an object tagged GameData exists, then records the controlled
    /// entity as myPlayer for the shark-selection handler.
    /// </summary>
    private IEnumerator GetGameData(BoltEntity entity)
    {
        while (gameData == null)
        {
            var gameDatago = GameObject.FindGameObjectWithTag("GameData");
            if (gameDatago != null)
            {
                gameData = gameDatago.GetComponent<GameDataEventListener>();
            }
            yield return new WaitForSeconds(0);
        }
        gameData.myPlayer = entity;
    }
}
