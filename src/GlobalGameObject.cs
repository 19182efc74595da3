/*
 * A persistent singleton that owns the game's managers. The first instance to wake is kept across
 * scenes through the static game field, and any later copy destroys itself. Awake gathers sibling
 * components, restores the stored audio volumes and calls Load to build the managers. It then
 * switches localization to right-to-left Arabic. The object also provides popup helpers that
 * create prefabs under "UI Root". Save and Load write and read all persisted manager state as one
 * PlayerData object in a binary file. The managers call Save through game, so Load must run before
 * they do.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlayObjects.Containers;
using Assets.Scripts.GamePlay.Managers;
using Assets.Scripts.SinglePlayer;
using Assets.Scripts.GamePlayObjects.AI;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Photon;
using UnityEngine;
using System.Security.Cryptography;

public class GlobalGameObject : MonoBehaviour
{

	/// <summary>
	/// Set by the first Awake; until then it is null for every class that reaches the managers
	/// through it.
	/// </summary>
	public static GlobalGameObject game;

	#region Game Managers

	/// <summary>
	/// Load does not create this manager, unlike the five below.
	/// </summary>
	public GameFriendNotificationManager friNotiManager;
	public GameExperienceManager experienceManager;
	public GameMoneyManager moneyManager;
	public GameProfileManager profileManager;
	public GameStoreManager storeManager;
	public GameAIManager aIManager;
	
	public MyKiiInitializeBehaviour kiiManager;
	public LocalNotificationManager localNotiManager;
	[HideInInspector]
	public GlobalPhotonNetworkManager photonManager;
	[HideInInspector]
	public UnityFacebookManager fbManager;
	[HideInInspector]
	public UnityAnalyticsIntegration analyticsManager;
	[HideInInspector]
	public UnityStandardAssets.ImageEffects.GenerateBlur blurGenerator;
	[HideInInspector]
	public UnityAdColonyManager adColonyManager;
	[HideInInspector]
	public UnityAdsManager unityAdsManager;
	[HideInInspector]
	public AdmobManager admobManager;
	[HideInInspector]
	public LeaderboardsManager leaderboardManager;

	#endregion


	#region Game state flags

	/// <summary>
	/// Set by PromptForConfirmation and called by Confirm. A newer prompt replaces the delegate of
	/// an earlier one.
	/// </summary>
	ConfirmationDelegate confirmTo;

	public bool dataRefreshed = false;
	public bool outdatedVersion = false;

	[HideInInspector]
	public BeloteAPI api = new BeloteAPI();
	
	public bool friendRequestsBlocked = false;
	
	public bool giftRequestsBlocked = false;
	
	public int elo = 0;
	public int highestElo = 0;

	public string fbid;
	
	public int aiDifficulty;

	public int TournamentIndex;

	public int skillLevel = 0;

	#endregion

	#region Multiplayer game info
	public string userName = "Player";
	public string shortCode = string.Empty;
	public string note = string.Empty;

	#endregion
		
	public bool networkGame = true;
	public LocalPlayer localPlayer = new LocalPlayer();
	public List<PlayerMessage> PlayerMessageList;
	
	void Awake ()
	{
		
		// A second copy, for example from a scene that also contains this object, reaches the else
		// branch and destroys its own GameObject.
		if (game == null) 
		{
			DontDestroyOnLoad (gameObject);
			game = this;
			// The message list starts with a single entry for the local player.
			PlayerMessageList = new List<PlayerMessage> { new PlayerMessage(localPlayer) };



			// These components are read from the same GameObject; GetComponent returns null for
			// any that is not attached.
			photonManager = GetComponent<GlobalPhotonNetworkManager> ();
			fbManager = GetComponent<UnityFacebookManager> ();
			analyticsManager = GetComponent<UnityAnalyticsIntegration> ();
			blurGenerator = GetComponent<UnityStandardAssets.ImageEffects.GenerateBlur> ();
			kiiManager = GetComponent<MyKiiInitializeBehaviour> ();
			adColonyManager = GetComponent<UnityAdColonyManager> ();
			admobManager = GetComponent<AdmobManager> ();
			unityAdsManager = GetComponent<UnityAdsManager> ();
			localNotiManager = GetComponent<LocalNotificationManager> ();
			// Volumes are applied only if they were stored before; otherwise SoundManager keeps
			// its own values.
			if (PlayerPrefs.HasKey ("musicVol")) {
				SoundManager.SetVolumeMusic (PlayerPrefs.GetFloat ("musicVol"));
			}
			if (PlayerPrefs.HasKey ("soundVol")) {
				SoundManager.SetVolumeSFX (PlayerPrefs.GetFloat ("soundVol"));
			}

			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			leaderboardManager = GetComponent<LeaderboardsManager>();

			//set up experienceManager, set up moneyManager, etc
			Load ();
			// The language is forced after Load, and LocalizeAll refreshes the text already on
			// screen.
			I2.Loc.LocalizationManager.CurrentLanguage = "Arabic";
			I2.Loc.LocalizationManager.IsRight2Left = true;
			I2.Loc.LocalizationManager.LocalizeAll ();
		
			Debug.Log ("Language !! " + I2.Loc.LocalizationManager.CurrentLanguage);
			List<string> languages = I2.Loc.LocalizationManager.GetAllLanguages ();
			foreach (string language in languages) {
				Debug.Log (language);
			}
			Application.targetFrameRate = 30;



		} 
		else if (game != this)
		{
			Destroy (gameObject);
		}
		




	}
	
	
	
	/// <summary>
	/// Forwards the answer to the most recent prompt's delegate, and does nothing if no prompt was
	/// made.
	/// </summary>
	public void Confirm(bool c)
	{
		if (confirmTo != null)
			confirmTo(c);
	}

	/// <summary>
	/// customMessage is treated as a localization term. If it has a translation, it is replaced by
	/// that translation passed through ArabicFixer. If not, it is shown as given. A null message
	/// stays null.
	/// </summary>
	public void PromptForConfirmation(ConfirmationDelegate d, String customMessage = null) {
		if (customMessage != null)
			if (!String.IsNullOrEmpty(I2.Loc.LocalizationManager.GetTermTranslation(customMessage)))
				customMessage = ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(customMessage));


		confirmTo = d;
		// Needs an object named "UI Root" in the current scene to parent the popup.
		GameObject confirm = NGUITools.AddChild (GameObject.Find ("UI Root"),
		                                                     (GameObject)Resources.Load ("ConfirmationPopup"));
		confirm.GetComponent<ConfirmationPopup>().customMessage = customMessage;
	}

	public void PromptForUpdate() {

		// The message is already translated and fixed here. PromptForConfirmation then looks the
		// fixed text up as a term again and, finding no translation, shows it unchanged.
		PromptForConfirmation ( (confirm) => {
			if (confirm)
				Application.OpenURL ("market://details?id="+Application.bundleIdentifier);
		}, ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("OutdatedVersion")));
	
	}	

	/// <summary>
	/// The spawned loading prefab's behaviour performs the scene change.
	/// </summary>
	public void LoadScene(string sceneName) {
		GameObject loadingScene = NGUITools.AddChild (GameObject.Find ("UI Root"), (GameObject)Resources.Load ("SceneLoading"));
		SceneLoadingBehaviour scriptloadingScene = loadingScene.GetComponent<SceneLoadingBehaviour> ();
		scriptloadingScene.Load (sceneName);
	}

	/// <summary>
	/// The message is looked up the same way as in PromptForConfirmation. d runs when the popup is
	/// clicked.
	/// </summary>
	public void ShowMessage(string message, VoidDelegate d = null) {

		if (!String.IsNullOrEmpty(I2.Loc.LocalizationManager.GetTermTranslation(message)))
			message = ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(message));

		GameObject mess = NGUITools.AddChild(GameObject.Find("UI Root"),

		                                                 (GameObject)Resources.Load("MessagePopup"));
		MessagePopup messScript = mess.GetComponent<MessagePopup>();
		messScript.message = message;
		
		
		if (d != null) {
			messScript.OnClick = new EventDelegate( () => {
				d();
			});
		}
	}
	
	
	/// <summary>
	/// Rewrites the whole save file on every call and reads every manager, so all of them must be
	/// non-null.
	/// </summary>
	public void Save() {
		
		BinaryFormatter bf = new BinaryFormatter ();
		// File.Create replaces any existing file, so the new save overwrites the previous one.
		FileStream file = File.Create (Application.persistentDataPath + "/GameData.dat");



		// The constructor arguments are positional, so their order must match the PlayerData
		// constructor exactly. A null lastSeenNotification is stored as the current time.
		PlayerData data = new PlayerData (experienceManager.TotalExp, moneyManager.Money, profileManager.NoGames, 
		                                  profileManager.GamesWon, profileManager.GamesLost, storeManager.CardIndex,
		                                  storeManager.AvatarIndex, profileManager.HighestRank, profileManager.LastRank, 
		                                  userName, GameFriendNotificationManager.lastSeenNotification, shortCode, 
		                                  friendRequestsBlocked, giftRequestsBlocked, fbid, highestElo,
										 storeManager.BoosterDate, storeManager.MoneyBoosterDate);
		
		// The store and bot lists are passed by reference, so the serialized data is the managers'
		// current lists.
		data.setPlayerDataStoreArrays (storeManager.ChatOwned, storeManager.CardsOwned, storeManager.AvatarsOwned, storeManager.PacksActive, 
		                               aIManager.DefeatedBots);
		bf.Serialize (file, data);
		file.Close ();
		




	}
	
	public void Load() {

		PlayerData data = null;
		if (File.Exists (Application.persistentDataPath + "/GameData.dat")) {
			
			BinaryFormatter bf = new BinaryFormatter ();
			// The binder limits what the file may contain to PlayerData and integer lists.
			bf.Binder = new PlayerDataBinder ();
			FileStream file = File.Open (Application.persistentDataPath + "/GameData.dat", FileMode.Open);
			try {
				// Any failure, including a type the binder rejects, is logged and leaves data
				// null.
				data = (PlayerData)bf.Deserialize (file);
			} catch (Exception e) {
				Debug.Log ("The save file could not be read: " + e.Message);
			} finally {
				file.Close ();
			}
		}

		// With no save file, or one that cannot be read, every manager starts fresh.
		if (data != null) {

			// Only the total is stored; the level and the progress within it are rebuilt from it.
			this.experienceManager = new GameExperienceManager (data.totalExp);
			this.moneyManager = new GameMoneyManager (data.money);
			this.profileManager = new GameProfileManager (data.noGames, data.gamesWon, 
			                                              data.highestRank, data.lastRank); 
			this.storeManager = new GameStoreManager (data.storeCardIndex, data.storeAvatarIndex);
			this.storeManager.BoosterDate = data.boosterDate;
			this.storeManager.MoneyBoosterDate = data.moneyBoosterDate;
			// Lists missing from an older save arrive as null and keep the store's defaults.
			this.storeManager.setGameStoreArrays (data.chatOwned, data.cardsOwned, data.avatarsOwned, data.packsActive);
			
			this.aIManager = new GameAIManager (data.defeatedBots);
			
			this.userName = data.playerName;
			
			GameFriendNotificationManager.lastSeenNotification = data.lastSeenNotification;

			this.shortCode = data.shortCode;
						
			friendRequestsBlocked = data.friendsBlocked;
			giftRequestsBlocked = data.giftsBlocked;
			fbid = data.fbid;
			highestElo = data.highestElo;

		
		} else {
			// Each manager starts with its default state.
			this.experienceManager = new GameExperienceManager ();
			this.moneyManager = new GameMoneyManager ();
			this.profileManager = new GameProfileManager ();
			this.storeManager = new GameStoreManager ();
			this.aIManager = new GameAIManager ();
		}


	}
	
	public delegate void ConfirmationDelegate(bool confirmed);

	public delegate void VoidDelegate();

	/// <summary>
	/// Any other type name in the file ends its reading with a SerializationException.
	/// </summary>
	private sealed class PlayerDataBinder : SerializationBinder
	{
		/// <summary>
		/// PlayerData is matched by its exact full name. An integer list is matched by the start of
		/// its generic type name, so the assembly version text after it does not matter.
		/// </summary>
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(PlayerData).FullName)
				return typeof(PlayerData);
			if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Int32,"))
				return typeof(List<int>);
			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}
	
	[Serializable]
	private class PlayerData
	{
		
		/// <summary>
		/// gamesLost is written by Save, but Load does not read it back.
		/// </summary>
		public int totalExp, money, noGames, gamesWon, gamesLost, storeCardIndex, storeAvatarIndex;
		
		public List<int> chatOwned, cardsOwned, avatarsOwned, packsActive, defeatedBots;
		public int highestRank, lastRank;
		public string playerName;
		public DateTime lastSeenNotification;

		/// <summary>
		/// Fields marked optional may be missing from saves written before they existed, and those
		/// saves still load.
		/// </summary>
		[OptionalField()]
		public bool friendsBlocked;

		[OptionalField()]
		public bool giftsBlocked;

		[OptionalField()]
		public string fbid;
		
		[OptionalField()]
		public string shortCode = string.Empty;

		[OptionalField()]
		public int highestElo = 1000;

		/// <summary>
		/// These initializers take effect only when the constructor builds the object, not on
		/// deserialization.
		/// </summary>
		[OptionalField()]
		public DateTime boosterDate = DateTime.Now;

		[OptionalField()]
		public DateTime moneyBoosterDate = DateTime.Now;

		/// <summary>
		/// Deserializing runs no field initializer, so an older save that lacks the optional fields
		/// gets their defaults here.
		/// </summary>
		[OnDeserializing()]
		private void SetOptionalDefaults(StreamingContext context) {
			// This runs before the stored fields are read, so any value present in the file
			// overwrites these defaults.
			shortCode = string.Empty;
			highestElo = 1000;
			boosterDate = DateTime.Now;
			moneyBoosterDate = DateTime.Now;
		}

		public PlayerData(int e, int m, int n, int w, int lost, int sci, int sai, int hr, 
		                  int lr, string pn, DateTime? ln, 
		                  string sc, bool fb, bool gb, string fbid, int highestElo,
						 DateTime boosterDate, DateTime moneyBoosterDate) {
			
			
			totalExp = e;
			money = m;
			noGames = n;
			gamesWon = w;
			gamesLost = lost;
			highestRank = hr;
			lastRank = lr;
			storeCardIndex = sci;
			storeAvatarIndex = sai;
			playerName = pn;
			//it means we never checked the notifications
			if (ln != null) {
				lastSeenNotification = ln.Value;
			} else {
				lastSeenNotification = DateTime.Now;
			}
			shortCode = sc;

			giftsBlocked = gb;
			friendsBlocked = fb;
			this.fbid = fbid;
			this.highestElo = highestElo;
			this.boosterDate = boosterDate;
			this.moneyBoosterDate = moneyBoosterDate;
		}
		
		/// <summary>
		/// Stores references to the given lists, not copies.
		/// </summary>
		public void setPlayerDataStoreArrays(List<int> cho, List<int> cao, List<int> avo, List<int> paa, List<int> db) {
			chatOwned = cho;
			cardsOwned = cao;
			avatarsOwned = avo;
			packsActive = paa;
			defeatedBots = db;
		}
		
	}
	
	
}
