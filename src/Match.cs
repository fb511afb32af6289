/*
 * Drives the match scene's start-up and exit around matchmaking. Awake sets up haptics,
 * purchasing, the PlayFab login, settings and saved prefs, hooks the ad, title-data and
 * matchmaking events, and shows a pending interstitial. The PlayFab login callback then handles
 * analytics, Helpshift, first-login data merging and Adjust. Static fields such as nickname,
 * showAd and hasCompletedMatch carry state across scene loads, and ContinueButtonClicked sets them
 * before returning to the Menu scene. OnDestroy tears down Bolt entities and the player registry
 * and unhooks the handlers Awake added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Helpshift;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using CALDEZO;
using CALDEZO.IO;
using UnityEngine;


/// <summary>
/// Manages the state, logic and UI for all match scenes, Handling matchmaking steps
/// </summary>
public class Match : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Static so the nickname survives scene reloads. Awake fills it from the "Nickname" pref, and
	/// SavePlayerNickname updates it when the input field finishes editing.
	/// </summary>
	public static string nickname = string.Empty;

	[SerializeField] private TMP_InputField inputField;
	
	[SerializeField] private SkinsConfig skinsConfig;

	[SerializeField] private MatchmakingUI ui;
	
	[SerializeField] private Camera main;

	[SerializeField] private GameObject initialGeometry;

	[SerializeField] private AudioSource lobbyMusic;

	[SerializeField] private AudioManager musicManager;

	[SerializeField] private GameObject jawsProp;

	[SerializeField] private SettingsPanel settings;

	Matchmaking matchmaking;

	public static bool firstSessionMatch = true;

	/// <summary>
	/// ContinueButtonClicked sets this when no-ads was not bought. The next Awake consumes it and
	/// resets it before showing an interstitial.
	/// </summary>
	public static bool showAd;

	public static bool hasCompletedMatch;

	private GameDataEventListener gameDataListener;

	public static string nameListString;

	/// <summary>
	/// Counts opening matches and is saved under "First5". The MatchStarting handler stops raising
	/// it once it passes 5.
	/// </summary>
	public int firstFive;

	public GameConfig gameConfig;

	public SharkScenario scenario;

	/// <summary>
	/// Guards ClientStarted so its coroutine and UI switch run at most once per instance.
	/// </summary>
	bool called;
	#endregion

	#region Properties

	public string SharkSkinType { get; set;}

	public string BoatSkinType {get; set;}

	public Camera CameraMain => main;
	#endregion

	private void Awake()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			MoreMountains.NiceVibrations.MMVibrationManager.iOSInitializeHaptics();
		}

		if (!Service.Purchasing.IsInitialized())
		{
			Service.Purchasing.InitializePurchasing();
		}

		if (!Account.isLoggedIn)
		{
			Account.LoginWithDeviceId(PlayFabLoginSuccess, PlayFabLoginError);
		}

		settings.Init();
		if (Prefs.HasKey("Nickname"))
		{
			nickname = Prefs.GetString("Nickname");
		}

		// A saved count replaces the inspector value. On the first run, the inspector value is
		// written out as the starting count.
		if (Prefs.HasKey("First5"))
		{
			firstFive = Prefs.GetInt("First5");
		} else
		{
			Prefs.SetInt("First5", firstFive);
		}

		// Matchmaking must sit on the same GameObject. The UI is initialised with it before any of
		// its events are hooked.
		matchmaking = gameObject.GetComponent<Matchmaking>();
		ui.Init(matchmaking);

		//Music for ads
		Service.Ads.RewardedVideoAdWatchedSuccessfully += musicManager.UnmuteEverything;
		Service.Ads.InterstitialAdClosed += musicManager.UnmuteEverything;
		Service.Ads.RewardedVideoAdClosed += musicManager.UnmuteEverything;
		Service.Ads.RewardedVideoAdShowFailed += musicManager.UnmuteEverything;

		Account.TitleDataRecieved += OnTitleDataRecieved;
		
		
		Debug.Log("ShowAd: " + showAd);
		// A pending ad from the previous match is shown here and the music is muted. The ad events
		// hooked above unmute it when the ad closes, finishes or fails.
		if(showAd && !Progress.PurchasedNoAds) 
		{ 
			showAd = false;	
			Service.Ads.ShowInterstitialAd();
			musicManager.MuteEverything();
		}
		inputField.onEndEdit.AddListener(SavePlayerNickname);

		matchmaking.MatchStarting += () =>
		{
			Destroy(initialGeometry);
		};

		// unity editor re-entered PlayMode with Bolt running from a previous run in EditMode - shutdown Bolt in this case
		if (BoltNetwork.isRunning && BoltNetwork.isServer)
		{
			BoltLauncher.Shutdown();
		}

		matchmaking.MatchStarting += () => { 
			// Example: with firstFive at 5, a solo match raises it to 6 and saves it. After that
			// the condition fails and the count stays at 6. Party matches never count.
			if(firstFive <= 5 && !Matchmaking.IsPartyMode)
			{
				firstFive++;
				Prefs.SetInt("First5", firstFive);
			}
			lobbyMusic.Stop();
			jawsProp.SetActive(false);
		};

		Service.Progress.InitializeGameData();

		StartCoroutine(WaitForPlayFabLogin());
	}

	IEnumerator WaitForPlayFabLogin()
	{
		// Login completes asynchronously, so consecutive days are requested only after this wait
		// ends.
		yield return new WaitUntilWithTimeout(() => Account.isLoggedIn, 3);

		Service.Progress.GetConsecutiveDays();
	}

	void PlayFabLoginSuccess(PlayFab.ClientModels.LoginResult result)
	{
		Debug.Log("<color=yellow> logged in to playfab</color>");

		var playerData = result.InfoResultPayload.UserData;

		// An account with no user data starts retention logging as new. Otherwise its stored data
		// lets retention continue.
		bool hasPlayerData = (playerData.Count > 0);
		if (!hasPlayerData)
		{
			Debug.LogWarning("COMMENGING INITIAL RETENTION LOGS!!!!!!!!!!!!!!!!!!!!");
			Service.Analytics.CommenceInitialRetentionLogs();
		} else
		{
			Service.Analytics.InitialRetentionContinue(playerData);
		}

		if (GDPRAcceptance.Accepted)
		{
			// The acceptance is reported once and then cleared, so later logins do not report it
			// again.
			Analytics.EULA.Accepted(GDPRAcceptance.Accepted);
			GDPRAcceptance.Accepted = false;
		}

		//Helpshift init
		var deviceId = SystemInfo.deviceUniqueIdentifier;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			deviceId = DeviceIDManager.GetDeviceID();
        } else if (Application.platform == RuntimePlatform.Android) {
			deviceId = SystemInfo.deviceUniqueIdentifier;
        }

		//Helpshift
		HelpshiftSdk instance = HelpshiftSdk.getInstance();
		HelpshiftUser user = new HelpshiftUser.Builder(deviceId, string.Empty).build();
		instance.login(user);

		//Needs to run only once
		//Playfab is first to initialize on first install of the game
		if(result.NewlyCreated)
		{
			Analytics.AccountInfo.Created();
			Analytics.AccountInfo.FreshInstall();
		}

		// On this device's first PlayFab login, any data already on the account is merged into
		// local prefs. The flag is then set and the merged state is pushed back to PlayFab.
		if (!Prefs.GetBool("HasFirstPlayFabLogin"))
		{
			if (hasPlayerData)
			{
				Service.Progress.MergePrefsAndPlayFab(playerData);
			}
			Prefs.SetBool("HasFirstPlayFabLogin", true);
			
			Service.Progress.UpdatePlayfabUserData(null, null);
		}

		Service.Progress.MergePlayFabInventory(result.InfoResultPayload.UserInventory);

		//Adjust Round Analytics
		InitAdjust();
		
		if (Prefs.HasKey("TotalMatches"))
		{
			int matchesPlayed = Prefs.GetInt("TotalMatches");
			// The higher threshold is checked first, so at most one round is logged per login.
			// Example: 30 matches with neither flag logs round two only, and 10 matches without
			// RoundOneComplete logs round one. Until EventSuccessCallback records the flag, each
			// login can log the same round again.
			if (matchesPlayed >= 30 && !Prefs.HasKey("RoundTwoComplete"))
			{
				Analytics.LogAdjustRoundTwo();
			} else if (matchesPlayed >= 6 && !Prefs.HasKey("RoundOneComplete"))
			{
				Analytics.LogAdjustRoundOne();
			}
		}
	}

	private void InitAdjust()
	{
		var adjustConfig = new AdjustConfig("YOUR_ADJUST_APP_TOKEN", AdjustEnvironment.Production);
		adjustConfig.setLogLevel(AdjustLogLevel.Verbose);
		adjustConfig.setEventSuccessDelegate(EventSuccessCallback, "Adjust");
		Adjust.start(adjustConfig);
	}

	/// <summary>
	/// Adjust calls this for each successful event. A matching callback id records that round as
	/// done, so the login check skips it afterwards.
	/// </summary>
	public void EventSuccessCallback(AdjustEventSuccess eventSuccessData)
	{
        if (eventSuccessData.CallbackId == "RoundOneComplete")
        {
			Prefs.SetBool("RoundOneComplete", true);
		}
		if (eventSuccessData.CallbackId == "RoundTwoComplete")
		{
			Prefs.SetBool("RoundTwoComplete", true);
		}
	}

	void PlayFabLoginError(PlayFab.PlayFabError error)
	{
		Debug.Log("<color=yellow> WHat is happening</color>");
		Debug.LogWarning($"Playfab error: {error.GetFormattedError()}");
	}

	void OnDestroy()
	{
		// Without this, networked entities and the static player list would carry over into the
		// next scene.
		foreach (BoltEntity entity in FindObjectsOfType<BoltEntity>())
		{
			Destroy(entity.gameObject);
		}

		PlayerObjectRegistry.players.Clear();
		PlayerObjectRegistry.players = new List<PlayerObject>();

		// The service events outlive this scene, so the handlers added in Awake are removed here.
		Service.Ads.RewardedVideoAdWatchedSuccessfully -= musicManager.UnmuteEverything;
		Service.Ads.InterstitialAdClosed -= musicManager.UnmuteEverything;
		Service.Ads.RewardedVideoAdClosed -= musicManager.UnmuteEverything;
		Service.Ads.RewardedVideoAdShowFailed -= musicManager.UnmuteEverything;
		Account.TitleDataRecieved -= OnTitleDataRecieved;

		// Asks IronSource to load an interstitial as the scene closes.
		IronSource.Agent.loadInterstitial();
	}

	#region Public methods

	public void GetBotNameList()
	{
		List<string> keyDataArray = new List<string>(); 
		keyDataArray.Add("NameList");
		var request = new PlayFab.ClientModels.GetTitleDataRequest();
		request.Keys = keyDataArray;

		// The request is asynchronous. nameListString stays unchanged until the success callback
		// runs, and an error only logs a report.
		PlayFab.PlayFabClientAPI.GetTitleData(request, (result) =>
		{
			nameListString = result.Data["NameList"];
		}, (error) => 
		{
			Debug.Log(error.GenerateErrorReport());
		});
	}

	public void ContinueButtonClicked()
    {
        GameObject[] popupMessages = GameObject.FindGameObjectsWithTag("InfoDisplay");

        if (popupMessages.Length > 0)
        {
            foreach (GameObject message in popupMessages)
            {
                Destroy(message);
            }
        }

        hasCompletedMatch = true;
		// Arms the interstitial that the next Awake shows.
		if (!Progress.PurchasedNoAds) { showAd = true; }

		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			MoreMountains.NiceVibrations.MMVibrationManager.iOSReleaseHaptics();
		}

		// On the Bolt server the load goes through Bolt, so connected clients switch scenes too.
		// Otherwise only the local scene changes.
		if (BoltNetwork.isServer)
		{
			BoltNetwork.LoadScene("Menu");
		}
		else
		{
            SceneManager.LoadScene("Menu");
        }
	}

	public void ClientStarted()
	{
		if (!called)
		{
			StartCoroutine(Load());
			called = true;
			ui.EnableMatch();
		}
	}
	#endregion

	#region Private methods

	IEnumerator Load()
	{
		yield return new WaitForSeconds(0.8f);
		
		// Not required to load the scene manually, Bolt does it on accept
	}

	#endregion

	public void SavePlayerNickname(string name)
	{
		nickname = name;
		Prefs.SetString("Nickname", nickname);
	}

    public void SavePlayerSkins()
    {
		// Loads the selected shark and boat skin names from prefs into the two properties.
		SharkSkinType = Prefs.GetString("SelectedSharkSkin");
		BoatSkinType = Prefs.GetString("SelectedBoatSkin");
    }

	public List<string> GetBotNamesLocal()
	{
		return gameConfig.gameData.Match.botNameList;
    }

    public SkinsConfig GetSkinsConfig()
    {
		return skinsConfig;
    }

    /// <summary>
    /// Hooked to Account.TitleDataRecieved in Awake. It replaces the whole gameData from the
    /// "GameData" JSON, which GetBotNamesLocal then reads. If the key is missing, the current data
    /// is kept.
    /// </summary>
    public void OnTitleDataRecieved(Dictionary<string, string> data)
    {
		if (data == null)
		{
			Debug.LogError("Error: Title data was not recieved");
			return;
		}

		if (data.ContainsKey("GameData"))
		{
			gameConfig.gameData = JsonUtility.FromJson<GameData>(data["GameData"]);

			Debug.Log($"<<<<<<<<<<<<<<<Set Game Data Locally>>>>>>>>>>>>>>>>>>>");
		}
	}
}
