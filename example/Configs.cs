using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>The game's assets: config assets filled with plain values, and the prefabs the scenes and Bolt use.</summary>
public class Configs
{
    public GameConfig Game = ScriptableObject.CreateInstance<GameConfig>();
    public AchievementsConfig Achievements = ScriptableObject.CreateInstance<AchievementsConfig>();
    public SkinsConfig Skins = ScriptableObject.CreateInstance<SkinsConfig>();
    public GrowingThresholds Growth = ScriptableObject.CreateInstance<GrowingThresholds>();
    public RankConfig Ranks = ScriptableObject.CreateInstance<RankConfig>();
    public MatchPlacementsConfig Placements = ScriptableObject.CreateInstance<MatchPlacementsConfig>();
    public PlayerColorConfig Colors = ScriptableObject.CreateInstance<PlayerColorConfig>();
    public LoadingMessages Messages = ScriptableObject.CreateInstance<LoadingMessages>();
    public GameObject Player, GameData, Fish;

    public Configs()
    {
        Game.gameData = new GameData
        {
            MatchMaking = new MatchMakingConfig { serverSearchTime = 10, randomServerChance = 0.5f },
            Progression = new ProgressionConfig { rewardedAdSPReward = 50 },
            Match = new MatchConfig
            {
                matchTime = 60,
                pickUpSpawnRate = 2,
                respawnTimer = 3,
                boat = new BoatConfig { baseSpeed = 20, speedIncreasePerLevel = 2 },
                shark = new SharkConfig { baseHealth = 100, healthIncreasePerLevel = 20, baseSpeed = 24, speedIncreasePerLevel = 2 },
                botDifficulty = new BotDifficulty
                {
                    settings = new[]
                    {
                        new DifficultySettings { pointsNeeded = 0, pickupRatio = 4, pickupDisplacement = 2 },
                        new DifficultySettings { pointsNeeded = 500, pickupRatio = 2, pickupDisplacement = 1 }
                    }
                },
                botNameList = new List<string> { "Quint", "Hooper", "Brody", "Ellen", "Pipit", "Vaughn", "Meadows" }
            }
        };

        var skin = Prefab("RewardSkin");
        Achievements.With("achievements", new[]
        {
            Achievement(AchievementId.SharkScore, "skin_goblin", skin, 100, 500, 1000),
            Achievement(AchievementId.AdWatch, "skin_tiger", skin, 3, 10),
            Achievement(AchievementId.PlayAgain, "skin_bull", skin, 3, 7),
            Achievement(AchievementId.FinishFirst, "skin_whale", skin, 1, 5)
        });

        Growth.With("firstBoatEvolution", 2).With("secondBoatEvolution", 4).With("firstBulletSpeed", 60f).With("bulletSpeedIncrement", 5f)
            .With("boatGrowth", Enumerable.Range(0, 6).Select(level => new GrowInfo().With("damage", 5 + level).With("score", 50 * level)).ToList())
            .With("sharkGrowth", Enumerable.Range(0, 3).Select(step => new SharkGrowInfo().With("score", 100 * step).With("size", 1 + 0.5f * step)).ToList())
            .With("baseBoatScore", 50).With("baseSharkScore", 100);
        Growth.generateBulletSpeeds();
        Ranks.ranks = new List<RankConfig.rank>();
        Ranks.GenerateAllLevels();
        Ranks.ranks.ForEach(r => r.rankIcon = new Sprite());
        Placements.placementPoints = new List<int> { 100, 70, 50, 40, 30, 20, 10, 5 };
        Colors.With("playerColors", new List<Color> { Color.red, Color.blue, Color.green, Color.yellow, Color.white, Color.black, Color.clear, Color.red });
        Messages.With("messages", Enumerable.Range(1, 8).Select(i => "Txt_Message" + i).ToList());

        Skins.sharkSkins = new Dictionary<SharkSkinType, SkinsConfig.SharkSkin> { { SharkSkinType.Jaws, new SkinsConfig.SharkSkin { displayName = "Jaws", sharkPrefab = SharkSkin() } } };
        Skins.androidPrefab = Skins.macPrefab = SharkSkin();
        Skins.boatSkins = new Dictionary<BoatSkinType, SkinsConfig.BoatSkin>
        {
            { BoatSkinType.RedFishingBoat, new SkinsConfig.BoatSkin { displayName = "Red fishing boat", boatsPrefab = BoatSkin(), shipWreck = Wreck() } }
        };

        Fish = Prefab("Fish", go =>
        {
            go.tag = "PickUp";
            go.AddComponent<SphereCollider>();
            var id = go.AddComponent<PickUpID>();
            id.presetId = "";
            id.score = 10;
            id.spawnWeight = 1;
            id.spawnWindow = new Vector2(0, 600);
            id.locationWeights = new LocationWeight { inner = 4, middle = 1 };
        });
        Player = PlayerPrefab();
        GameData = Prefab("GameData", go =>
        {
            go.tag = "GameData";
            go.AddComponent<BoltEntity>();
            go.AddComponent<GameDataEventListener>().With("placements", Placements).With("colors", Colors);
        });
    }

    /// <summary>The title data the game's PlayFab title holds.</summary>
    public static void SeedTitleData()
    {
        PlayFab.PlayFabHost.SetTitleData("NameList", "Quint,Hooper,Brody,Ellen,Pipit,Vaughn,Meadows");
        PlayFab.PlayFabHost.SetTitleData("ShowBannerAds", "true");
    }

    static GameObject Prefab(string name, System.Action<GameObject> build = null) => Engine.Prefab(() =>
    {
        var go = new GameObject(name);
        build?.Invoke(go);
        return go;
    });

    static GameObject Part(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    static T Part<T>(string name, GameObject parent) where T : Component => Part(name, parent).AddComponent<T>();

    GameObject PlayerPrefab() => Prefab("Player", go =>
    {
        go.AddComponent<BoltEntity>();
        var player = go.AddComponent<PlayerBehavior>();
        var radar = Part<Radar>("Radar", go);
        radar.gameObject.AddComponent<SphereCollider>().radius = 60;
        var hitVfx = Prefab("HitVFX");
        GameObject Bullet(string name, bool skill) => Prefab(name, b =>
        {
            b.AddComponent<SphereCollider>();
            var projectile = b.AddComponent<Projectile>();
            projectile.isSkillBullet = skill;
            projectile.damage = skill ? 10 : 0;
            projectile.onHitVFX = hitVfx;
        });
        var bullet = Bullet("Bullet", false);
        radar.bullet = new[] { bullet, bullet, bullet };
        radar.shootPoints = new[] { Part("ShootPoint0", go), Part("ShootPoint1", go), Part("ShootPoint2", go) };
        radar.entitiesInsideBounds = new List<BoltEntity>();
        radar.With("heavyBullet", Bullet("HeavyBullet", true)).With("heavyMuzzleFireVFX", Prefab("MuzzleVFX")).With("botPickupRatio", 4).With("botPickupRatioDisplacement", 2);

        player.radar = radar;
        player.growingData = Growth;
        player.gameConfig = Game;
        player.transformvfx = Prefab("TransformVFX");
        player.fisherman = Part("Fisherman", go);
        player.infoDisplay = Part("InfoDisplay", go);
        player.paddleBoat = Part("PaddleBoat", go, false);
        player.arrowBase = Part("ArrowBase", go);
        player.arrow = Part("Arrow", player.arrowBase);
        player.currentBoat = Part("CurrentBoat", go);
        Part<Animator>("BoatAnimator", player.currentBoat);
        player.healthBar = Part<UnityEngine.UI.Slider>("HealthBar", go);
        player.fireSFX = Sound("FireSFX", go);
        player.heavyBulletSFX = Sound("HeavyShotSFX", go);
        player.pickupDropper = Part<PickupDropper>("PickupDropper", go).With("pickupPrefab", Fish);
    });

    static RandomizePitch Sound(string name, GameObject parent)
    {
        var sound = Part<RandomizePitch>(name, parent);
        sound.sfx = sound.gameObject.AddComponent<AudioSource>();
        sound.minPitch = 0.9f;
        sound.maxPitch = 1.1f;
        return sound;
    }

    static GameObject SharkSkin() => Prefab("SharkSkin", go =>
    {
        go.SetActive(false);
        var parts = go.AddComponent<SharkSkinReferences>();
        parts.sharkArrowBase = Part("SharkArrowBase", go);
        parts.animator = go.AddComponent<Animator>();
        parts.foamTrail = go.AddComponent<TrailRenderer>();
        parts.sharkBody = Part<ObservableCollider>("SharkBody", go);
        parts.sharkBody.gameObject.AddComponent<SphereCollider>().radius = 6;
        parts.sharkMouth = Part<ObservableCollider>("SharkMouth", go);
        parts.sharkMouth.transform.localPosition = new Vector3(0, 0, 2);
        parts.sharkMouth.gameObject.AddComponent<SphereCollider>().radius = 3;
        parts.sharkBiteVFX = Part<ParticleSystem>("BiteVFX", go);
    });

    static GameObject BoatSkin() => Prefab("BoatSkin", go =>
    {
        var parts = go.AddComponent<BoatSkinReferences>();
        parts.boatBody = Part<ObservableCollider>("Hull", go);
        parts.boatBody.gameObject.AddComponent<SphereCollider>().radius = 5;
        parts.baseBoat = Part("BaseBoat", go);
        parts.secondBoat = Part("SecondBoat", go, false);
        parts.thirdBoat = Part("ThirdBoat", go, false);
        parts.boatTrail = go.AddComponent<TrailRenderer>();
    });

    static GameObject Wreck() => Prefab("ShipWreck", go =>
    {
        var wreck = go.AddComponent<ShipWreck>();
        wreck.baseBoat = Part("BaseWreck", go);
        wreck.secondBoat = Part("SecondWreck", go);
        wreck.thirdBoat = Part("ThirdWreck", go);
    });

    static Achievement Achievement(AchievementId id, string rewardId, GameObject skin, params int[] amounts)
    {
        var reward = ScriptableObject.CreateInstance<AchievementReward>().With("itemId", rewardId).With("amountByLevel", amounts.Select(a => a * 10).ToArray());
        return ScriptableObject.CreateInstance<Achievement>().With("id", id).With("amountByLevel", amounts)
            .With("reward", reward).With("rewardSkin", skin);
    }
}
