/*
 * Builds single scene-effect components in an empty scene, then runs frames and checks their
 * visible results. These cover the mood changer's sky, light and water colours, texture scrolling,
 * spinning and swinging transforms, level placement, random sound and pitch, the follow camera,
 * and death effects on trigger. The expected numbers assume that one second is sixty frames, as
 * the spinner's 0.1 degrees a frame giving 6 degrees shows.
 */
using CALDEZO.Tests;
using NUnit.Framework;
using UnityEngine;

public class EffectsTests : EngineTest
{
    [Test]
    public void J23_SceneEffectsRunOnTheFrames()
    {
        var water = new Material();
        MoodChanger mood = null;
        TextureUVScroller scroller = null;
        Transform spinner = null, swinger = null;
        AudioSource pitched = null, picked = null;
        var clip = new AudioClip();
        Engine.Build(() =>
        {
            mood = Make<MoodChanger>();
            mood.water = water;
            mood.lightsource = Make<Light>();
            mood.boat = new MoodChanger.MoodSettings { skyColor = Color.blue, lightColor = Color.white, shallowColorWaterTint = Color.green };
            mood.jaws = new MoodChanger.MoodSettings { skyColor = Color.red, lightColor = Color.red, shallowColorWaterTint = Color.black };

            scroller = Make<TextureUVScroller>();
            scroller.gameObject.AddComponent<Renderer>();
            spinner = Make<jalteren.WaterShaderPack.Rotate>().transform;
            var swing = Make<PingPongRotate>();
            swing.SetPrivateField(45f, "rotAmount");
            swing.SetPrivateField(45f, "speed");
            swinger = swing.transform;

            var level = Make<InstantiateLevel>();
            level.levelPrefab = Engine.Prefab(() => new GameObject("Level"));

            var pitch = Make<RandomPitch>();
            pitch.goAudio = pitched = pitch.gameObject.AddComponent<AudioSource>();
            pitch.minPitch = 0.8f;
            pitch.maxPitch = 1.2f;
            var sound = Make<PlayRandomSound>();
            sound.source = picked = sound.gameObject.AddComponent<AudioSource>();
            sound.sounds = new[] { clip };
        });

        // These hold right after building, before any frame has run: the level is placed 100 below
        // the origin and the fog density is set.
        Assert.That(GameObject.Find("Level(Clone)").transform.position, Is.EqualTo(new Vector3(0, -100, 0)));
        Assert.That(RenderSettings.fogDensity, Is.EqualTo(0.005f));

        Engine.Seconds(1);
        // The boat mood applies at start, and ChangeToJawsMood then swaps the sky, the light and
        // the water's shallow tint to the jaws settings.
        Assert.That(RenderSettings.ambientSkyColor, Is.EqualTo(Color.blue), "boat mood at start");
        mood.ChangeToJawsMood();
        Assert.That(RenderSettings.ambientSkyColor, Is.EqualTo(Color.red));
        Assert.That(mood.lightsource.color, Is.EqualTo(Color.red));
        Assert.That(water.GetColor("_ShallowColor"), Is.EqualTo(Color.black));

        // After one second the texture offset has moved 0.5 along x.
        Assert.That(scroller.targetMaterial.GetTextureOffset("_MainTex").x, Is.EqualTo(0.5f).Within(1e-3));
        Assert.That(spinner.localEulerAngles.y, Is.EqualTo(6f).Within(1e-2), "0.1 degree a frame for 60 frames");
        // An amount and speed of 45 take the swing to -45 degrees in one second, which local Euler
        // angles report as 315.
        Assert.That(swinger.localEulerAngles.y, Is.EqualTo(315f).Within(1e-2), "swung to -45 degrees after one second");
        // The pitch lands within the 0.8 to 1.2 range, and the single clip is the one picked and
        // played.
        Assert.That(pitched.isPlaying && pitched.pitch >= 0.8f && pitched.pitch <= 1.2f);
        Assert.That(picked.isPlaying && picked.clip == clip);
    }

    [Test]
    public void ScrollerUsesItsOwnMaterialCopy()
    {
        var shared = new Material();
        TextureUVScroller scroller = null;
        Engine.Build(() =>
        {
            scroller = Make<TextureUVScroller>();
            scroller.gameObject.AddComponent<Renderer>().sharedMaterial = shared;
            scroller.targetMaterial = shared;
        });
        Engine.Seconds(1);
        // The scroller replaces its target with its own material, so the shared material's offset
        // stays at zero.
        Assert.That(scroller.targetMaterial, Is.Not.SameAs(shared));
        Assert.That(shared.GetTextureOffset("_MainTex"), Is.EqualTo(Vector2.zero));
    }

    [Test]
    public void TheCameraFollowsAndZoomsAndDeathsSpawnEffects()
    {
        var target = new GameObject("Target").transform;
        target.position = new Vector3(100, 0, 0);
        FollowCam cam = null;
        Engine.Build(() =>
        {
            cam = Make<FollowCam>();
            cam.gameObject.AddComponent<Animator>();
        });
        // One frame runs before the target is set, so the camera has started by then.
        Engine.Frames(1);
        cam.TargettoFollow(target);
        Engine.Seconds(1);
        // After one second the camera sits exactly at the target plus its initial offset.
        Assert.That(cam.transform.position, Is.EqualTo(target.position + cam.initCamOffset));
        // AddSetOffset pulls the parent arm back to -20 on z, while the camera itself stays at the
        // arm's end.
        cam.AddSetOffset();
        Engine.Seconds(1.1f);
        Assert.That(cam.transform.localPosition.z, Is.EqualTo(0), "the camera sits at the end of the arm");
        Assert.That(cam.transform.parent.localPosition.z, Is.EqualTo(-20).Within(1e-3), "the arm pulled back");

        var configs = new Configs();
        Scenes.Register(configs);
        // A server is started so that a player entity with a radar and a health bar can be made.
        BoltLauncher.StartServer(-1);
        var player = BoltNetwork.Instantiate(BoltPrefabs.Player, null, Vector3.zero, Quaternion.identity).GetComponent<PlayerBehavior>();
        OnDeathEvent death = null;
        Engine.Build(() =>
        {
            death = Make<OnDeathEvent>();
            death.sharkDeathVFX = Engine.Prefab(() => new GameObject("SharkDeath"));
            death.boatDeathVFX = Engine.Prefab(() => new GameObject("BoatDeath"));
        });
        // OnTriggerEnter is sent by message. A radar collider makes no death effect, while a
        // health-bar collider makes the boat effect, and the shark effect once the player is a
        // shark.
        death.SendMessage("OnTriggerEnter", player.radar.GetComponent<Collider>());
        Assert.That(GameObject.Find("BoatDeath(Clone)") ?? GameObject.Find("SharkDeath(Clone)"), Is.Null, "a radar entering is no death");
        death.SendMessage("OnTriggerEnter", player.healthBar.gameObject.AddComponent<SphereCollider>());
        player.state.PlayerInfo.IsShark = true;
        death.SendMessage("OnTriggerEnter", player.healthBar.GetComponent<Collider>());
        Assert.That(GameObject.Find("BoatDeath(Clone)") != null && GameObject.Find("SharkDeath(Clone)") != null);
    }
}
