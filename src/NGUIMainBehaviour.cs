/*
 * Drives the main menu screen. A polling coroutine refreshes the player's avatar, level,
 * experience, coins, notification badges and online-friend count, while Update runs one-time
 * checks once the game reports refreshed data (daily bonus, unique-code message, note banner) and
 * keeps a connection indicator in step with reachability, version state and the Photon connection.
 * Button handlers open the store, profile, friends, level selection and Facebook linking, most of
 * them first diverting to an update prompt when the version is outdated. A circle bar opens and
 * closes through a scale and a rotation tween whose references are assigned only in Reset, so
 * Reset must run before ToggleCircleBar.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ArabicSupport;

public class NGUIMainBehaviour : NGUIMenuBehaviour
{
	/// <summary>
	/// Flipped by ToggleCircleBar; its value chooses whether the circle tweens play forward or in
	/// reverse.
	/// </summary>
	private bool circleOpened = false;
	private TweenScale circleScaler;
	private TweenRotation circleRotator;
	private NetworkLoadingBehaviour loadingBehaviour;

	public GameObject CircleBar;
	public NGUIFriendBehaviour friendMenu;
	public UIPanel dailyBonus;

	public UISprite avatar;
	public UILabel lvl;
	public UILabel userName;
	public UILabel money;
	public UIProgressBar exp;
	public NGUIOutOfCoinsBehaviour outOfCoins;

	public UILabel[] newNotifications;
	public GameObject facebookLoginContainer;
	public UILabel onlineFriends;
	public GameObject connectingObject;
	public GameObject note;
	private TweenAlpha connectingTweener;
	private UILabel connectingLabel;
	private GameObject connectingSprite;
	private bool longCodeShown = false;

	/// <summary>
	/// Static, so it outlives this menu instance; the first opening of the menu in a run never
	/// shows an ad.
	/// </summary>
	private static bool openedBefore = false;
	GlobalGameObject game { get { return GlobalGameObject.game; } }


	
	/// <summary>
	/// Restarted by Reset; it loops until stopped, so only the StopAllCoroutines call there keeps a
	/// second copy from running.
	/// </summary>
	IEnumerator UpdateInfo()
	{
		while(true)
		{
			avatar.spriteName = "avatar" + game.storeManager.AvatarIndex;
			lvl.text = "Lvl. " + game.experienceManager.Level;
			// The 1.0f factor makes the division floating-point; with 30 of 120 points the bar
			// shows 0.25.
			exp.value = 1.0f * game.experienceManager.Exp / game.experienceManager.GetLevelExp();
			userName.text = game.userName;
			money.text =  "" + game.moneyManager.Money;
			
			// Every badge label gets the same count; its parent fades in over 0.15 s when there
			// are new notifications and fades out otherwise.
			foreach(UILabel noti in newNotifications)
			{
				if (game.friNotiManager !=null &&game.friNotiManager.NewNotificationCount >0)
				{
					noti.text = "" + game.friNotiManager.NewNotificationCount;
					TweenAlpha.Begin(noti.transform.parent.gameObject, 0.15f, 1.0f);
				}
				else
				{
					TweenAlpha.Begin(noti.transform.parent.gameObject, 0.15f, 0.0f);
				}
			}

			if (game.friNotiManager != null && game.friNotiManager.onlineFriends.Count > 0){
				onlineFriends.text = game.friNotiManager.onlineFriends.Count +" online";
			}else{
				onlineFriends.text = string.Empty;
			}

			// The display lags game state by at most half a second.
			yield return new WaitForSeconds(0.5f);
		}
	}

	void Start()
	{
		loadingBehaviour = NetworkLoadingBehaviour.Instance;
		connectingTweener = connectingObject.GetComponent<TweenAlpha>();
		connectingLabel = connectingObject.GetComponentInChildren<UILabel>();
		connectingSprite = connectingObject.transform.Find("Canceled").gameObject;
		// Ads only appear when the menu is reopened, and then for about 90% of openings, since
		// Random.value lies between 0 and 1.
		if (openedBefore && UnityEngine.Random.value > 0.1f) {
			// Owning pack 8 or 9 suppresses the ad; openedBefore is already true on this path, so
			// returning early loses nothing.
			if (game.storeManager.PacksActive.Contains (8) || game.storeManager.PacksActive.Contains (9))
				return;
			// Splits the remaining ads roughly evenly between the two ad providers.
			if (UnityEngine.Random.value > 0.5f)
				game.unityAdsManager.ShowAd ();
			else
				game.admobManager.ShowAd ();
		}
		openedBefore = true;
	}

	/// <summary>
	/// Static, so the bonus check runs once per run rather than once per menu; the check's error
	/// callback clears it again so Update retries.
	/// </summary>
	static bool checkedForDailyBonus = false;

	/// <summary>
	/// Instance fields, so the unique-code and note checks repeat each time a new menu instance
	/// appears.
	/// </summary>
	bool checkedForLongCode = false;
	bool checkedForNote = false;

	void Update()
	{
		HideCircleOnClickedOutside();
		if (!checkedForDailyBonus && game.dataRefreshed) {
			checkedForDailyBonus = true;
			CheckForDailyBonus ();
			game.leaderboardManager.SubmitElo (game.elo); 
		}

		if (!checkedForLongCode && game.dataRefreshed) {
			checkedForLongCode = true;
			CheckForLongCode ();
		}
		if (!checkedForNote && game.dataRefreshed) {
			checkedForNote = true;
			if(!string.IsNullOrEmpty(game.note))
			{
				note.GetComponentInChildren<UILabel>().text = game.note;
				note.GetComponent<TweenPosition>().PlayForward();
			}
		}
		// Escape rebuilds the menu's state, but not while a network operation shows the loading
		// overlay.
		if (Input.GetKeyDown(KeyCode.Escape) && !loadingBehaviour.IsLoading)
		{
			Reset();
		}

		// Offline or outdated: the Canceled sprite and a steady "No Connection" label are set once
		// per transition, guarded by the sprite's active state.
		if (Application.internetReachability == NetworkReachability.NotReachable || game.outdatedVersion)
		{
			if (!connectingSprite.activeSelf){
				connectingSprite.SetActive(true);
				connectingTweener.GetComponent<UIWidget>().alpha = 1.0f;
				connectingTweener.enabled = false;
				connectingLabel.alpha = 1.0f;
				connectingLabel.text = ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("No Connection"));
			}
		}
		else
		{
			if (connectingSprite.activeSelf){
				connectingSprite.SetActive(false);
			}

			// Online and connected hides the label; online but not connected starts a pulsing
			// "Synchronizing" label, started only once because the tweener's enabled flag guards
			// it.
			if (game.photonManager.connected)
			{
				if (connectingLabel.alpha > 0) 
				{
					connectingTweener.GetComponent<UIWidget>().alpha = 0.0f;
					connectingTweener.enabled = false;
					connectingLabel.alpha = 0f;
				}
			}
			else
			{
				if (!connectingTweener.enabled)
				{
					connectingTweener.ResetToBeginning();
					connectingTweener.PlayForward();
					connectingLabel.alpha = 1f;
					connectingLabel.text = ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("Synchronizing"));
				}
			}
		}
			
	}


	public void CheckForLongCode(){
		// Shown only to players without a Facebook id, when nothing is loading, and only if the
		// PlayerPrefs flag is absent; the flag is written inside the callback, after a code
		// arrives.
		if (!NetworkLoadingBehaviour.Instance.IsLoading && string.IsNullOrEmpty (game.fbid) && !PlayerPrefs.HasKey ("shownLongCode")) {
			game.api.GetLongCode (delegate(string code) {
				PlayerPrefs.SetInt ("shownLongCode", 1);
				game.ShowMessage (ArabicFixer.Fix (I2.Loc.LocalizationManager.GetTermTranslation ("UniqueID")) +  "\n[c][66b2ff]" + code + "[-][/c]");
			});
		}
	}


	public void ShowStore()
	{
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else
			menuManager.OpenStoreMenu();
	}
	
	public void ShowProfile ()
	{
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else
			menuManager.OpenProfileMenu();
		// The circle bar toggles even when the update prompt is shown instead.
		ToggleCircleBar();
	}
	
	public void ShowSocialLeaderBoards() 
	{
		game.leaderboardManager.ShowLeaderboards();
	}
	
	public void ToggleCircleBar()
	{
		circleOpened = !circleOpened;
		
		if (circleOpened)
		{
			circleRotator.PlayForward();
			circleScaler.PlayForward();
		}
		else 
		{
			circleRotator.PlayReverse();
			circleScaler.PlayReverse();
		}
	}
	
	public void ShowFriendMenu ()
	{
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else
			friendMenu.Show (false);
		ToggleCircleBar();
	}

	/// <summary>
	/// Checks run in order: outdated version, then connectivity, then whether coins cover the first
	/// level's bid.
	/// </summary>
	public void OpenFriendInvite(){
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else if(!game.photonManager.connected  || Application.internetReachability == NetworkReachability.NotReachable)
			game.ShowMessage("Can't connect, please check your connection");
		else if (game.moneyManager.Money < GameConstants.levels[0].bid)
			outOfCoins.Show();
		else
			friendMenu.Show(true);
	}
	
	public void OpenLevelSelection()
	{
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else if(!game.photonManager.connected  || Application.internetReachability == NetworkReachability.NotReachable)
			game.ShowMessage("Can't connect, please check your connection");
		else if (game.moneyManager.Money < GameConstants.levels[0].bid)
			outOfCoins.Show();
		else
			menuManager.OpenLevelSelectionMenu();
	}

	void HideCircleOnClickedOutside()
	{
		if (circleOpened) 
		{
			if (Input.GetMouseButtonDown(0))
			{
				// Casts a 2D ray from the first camera; only a hit on CircleBar's own collider
				// keeps the bar open, so a click elsewhere closes it.
				Ray mouseRay = Camera.allCameras[0].ScreenPointToRay(Input.mousePosition);
				RaycastHit2D hit = Physics2D.GetRayIntersection(mouseRay, Mathf.Infinity);
				
				if (hit.collider == null || hit.collider.transform != CircleBar.transform) 
				{
					ToggleCircleBar();
				}
			}
		}
	}

	/// <summary>
	/// Holds the current bonus set by CheckForDailyBonus and is read by ClaimDailyBonus for
	/// analytics; it stays 0 if no check has succeeded.
	/// </summary>
	int amount;

	public void ClaimDailyBonus()
	{
		// The panel fades out at once while the loading overlay covers the request.
		TweenAlpha.Begin(dailyBonus.gameObject,0.15f,0);
		NetworkLoadingBehaviour.Instance.StartLoading ();
		game.api.ClaimDailyBonus (delegate(BeloteAPI.ClaimDailyBonusResponse response) {
			NetworkLoadingBehaviour.Instance.EndLoading ();
			if (response.error != null) {
				game.ShowMessage("Error adding daily bonus");
			} else {
				// Replaces the money manager with one built from the balance in the server's
				// response.
				game.moneyManager = new GameMoneyManager(response.money);
				game.analyticsManager.ClaimedDailyBonus(game.experienceManager.Level,amount);
				game.localNotiManager.RegisterDailyBonus();
			}
		});
	}


	void CheckForDailyBonus()
	{
		if (!game.outdatedVersion) {
			game.api.CheckDailyBonus (delegate(BeloteAPI.CheckDailyBonusResponse response) {
				Debug.Log ("Checking for daily bonus");
				if (response.error != null) {
					// Clearing the static flag makes Update call this again on a later frame while
					// data is still marked refreshed.
					checkedForDailyBonus = false;
				}
				else {
					if (response.canClaim) {
						Debug.Log ("Daily bonus: " + response.currentBonus);
						// Fills the panel with the previous, current and next bonus amounts before
						// it is shown.
						dailyBonus.transform.FindDeepChild ("previousMoney").GetComponent<UILabel> ().text = "" + response.previousBonus;
						dailyBonus.transform.FindDeepChild ("currentMoney").GetComponent<UILabel> ().text = "" + response.currentBonus;
						dailyBonus.transform.FindDeepChild ("nextMoney").GetComponent<UILabel> ().text = "" + response.nextBonus;
						this.amount = response.currentBonus;

						// The panel fades in only after the blur texture is captured and assigned
						// as its background.
						game.blurGenerator.Capture (delegate(Texture tex) {
							dailyBonus.transform.Find ("Blur").GetComponent<UITexture> ().mainTexture = tex;
							TweenAlpha.Begin (dailyBonus.gameObject, 0.15f, 1.0f);
						});
					}
				}
			});
		}
	}

	public void LinkFacebook()
	{
		if (game.outdatedVersion)
			game.PromptForUpdate();
		else if (!game.dataRefreshed)
			game.ShowMessage ("Failed to connect, please make sure you have an internet connection");
		else if (!string.IsNullOrEmpty (game.fbid))
			game.ShowMessage ("Already linked to facebook");
		else
		{
			NetworkLoadingBehaviour.Instance.StartLoading();
			// A null array means the friend list could not be fetched; the overlay is closed and
			// nothing is sent to the server.
			game.fbManager.GetFriendIds(delegate(string[] friendIds) {
				if (friendIds == null) {
					game.ShowMessage("Failed to fetch facebook data, please make sure you provided the required info");
					NetworkLoadingBehaviour.Instance.EndLoading();
					return;
				}
		
				game.api.LinkFacebook(game.fbManager.FacebookAccessToken, friendIds, delegate(BeloteAPI.UserDataResponse response) {
				
					NetworkLoadingBehaviour.Instance.EndLoading();
					if(response.error != null){
						// Error code 11 leads to a prompt to restore the account already linked to
						// this Facebook login, replacing the current one.
						if(response.error.code == 11)
						{
							game.PromptForConfirmation (delegate(bool confirmed) {
								if(confirmed)
								{
									NetworkLoadingBehaviour.Instance.StartLoading();
									KiiCorp.Cloud.Storage.KiiUser.LoginWithFacebookToken(game.fbManager.FacebookAccessToken, delegate(KiiCorp.Cloud.Storage.KiiUser user, Exception e){
										if(e != null)
										{
											NetworkLoadingBehaviour.Instance.EndLoading();
											Debug.Log("##### Failed to login with FB + " + e.ToString());
											game.ShowMessage("Failed to download account, please try again.");
										}
										else
										{
											// The Kii access token is saved under "token";
											// connectedCallback is set before LoadMyData so the
											// overlay closes and the login container hides once
											// loading finishes.
											PlayerPrefs.SetString("token", KiiCorp.Cloud.Storage.KiiUser.AccessToken);
											Debug.Log("Logged User URI : " + KiiCorp.Cloud.Storage.KiiUser.CurrentUser.ID);
											game.kiiManager.connectedCallback = () =>{
												NetworkLoadingBehaviour.Instance.EndLoading();
											 	facebookLoginContainer.SetActive(false);
											};
											game.kiiManager.LoadMyData();
										}
									});
								}
							}, "Facebook account is already linked\n"+
								"Restoring it will remove the current account\n"+
								"Restore account?");
						}
						else
						{
							game.ShowMessage(response.error.message);
						}
					}
					else
					{
						// On success the Facebook id and friends are recorded locally, tracked for
						// analytics and saved.
						game.fbid = game.fbManager.FacebookId;
						game.friNotiManager.AddFriends(response.user.friendIds);
						facebookLoginContainer.SetActive(false);
						game.fbManager.TrackUser();
						game.analyticsManager.LinkedFacebook(friendIds.Length);
						game.Save();
					}
				
				
				
				});
				}, 100);
		}
	}



	public void TestAd(){
		game.admobManager.ShowAd ();
	}

	/// <summary>
	/// Playing forward then resetting to the beginning and disabling snaps both tweens to their
	/// start; the transform is also set to the tweens' from values so the bar starts closed
	/// visually.
	/// </summary>
	protected override void Reset()
	{
		circleScaler = CircleBar.GetComponent<TweenScale>();
		circleRotator = CircleBar.GetComponent<TweenRotation>();
		
		circleScaler.PlayForward();
		circleRotator.PlayForward();
		circleScaler.ResetToBeginning();
		circleRotator.ResetToBeginning();
		
		circleRotator.enabled = false;
		circleScaler.enabled = false;
		
		CircleBar.transform.localScale = circleScaler.from;
		CircleBar.transform.localRotation = Quaternion.Euler(circleRotator.from);
		// The Facebook login container shows only while no Facebook id is stored.
		facebookLoginContainer.SetActive (string.IsNullOrEmpty (game.fbid));
		StopAllCoroutines ();
		StartCoroutine(UpdateInfo());
		friendMenu.Hide ();
		onlineFriends.text = string.Empty;
	}
}
