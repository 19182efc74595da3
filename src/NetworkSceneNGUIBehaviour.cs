/*
 * Network-game version of the in-game UI. It fills the three AI seats with bot profiles and maps a
 * clicked seat to a Photon player for the profile, friend and gift actions. It shows a rematch
 * vote count out of four and animates the end-of-game experience bar. GetIdFromPosition returns a
 * negative ID for an AI seat, and that seat's bot profile is used instead. The win and loss
 * screens share one set of animated* fields: ShowWinningScreen or ShowLossScreen points them at
 * its own widgets, EndScreenCommonSetup resets them, and Update drives the animation while either
 * screen is visible.
 */
using UnityEngine;
using ArabicSupport;
using I2.Loc;

public class NetworkSceneNGUIBehaviour : NGuiBehaviour
{
	/// <summary>
	/// Cached in Start by child name from the win and loss screens, so both screens need children
	/// named Level, Percentage and ExpSlider.
	/// </summary>
	UILabel winningLevel;
	UILabel lossLevel;

	UILabel winningPercentage;
	UILabel lossPercentage;

	UIProgressBar winningSlider;
	UIProgressBar lossSlider;

	/// <summary>
	/// Replays experience from the pre-game total during the end-screen animation. The three
	/// widgets below point at whichever end screen is currently shown.
	/// </summary>
	GameExperienceManager animatedExpManager;
	UILabel animatedLevelLabel;
	UILabel animatedPercentageLabel;
	UIProgressBar animatedSlider;

	/// <summary>
	/// animatedExpValue holds the full bonus. animatedCurrentExpValue holds the part not yet added
	/// and counts down to 0.
	/// </summary>
	int animatedExpValue;
	int animatedCurrentExpValue;
	/// <summary>
	/// Milliseconds since EndScreenCommonSetup; Update advances it.
	/// </summary>
	float animationCurrentTime;

	UILabel animatedElo;
	UILabel animatedMoney;
	UILabel animatedExp;

	/// <summary>
	/// Milliseconds over which the bonus is counted in. Update keeps updating the bar until 3500
	/// ms, so the final value is held for about 1000 ms.
	/// </summary>
	float animationTime = 2500;
	
	protected override void Start()
	{
		base.Start();

		// initializations for player infos top
		GameProfileData aiProfile = GetAiProfile(GameNetworkController.networkInstance.GetAIForDifficulty(HandCardPosition.WEST));
		// Each AI seat's level comes from a new GameExperienceManager built from the profile's
		// total exp.
		SetPlayerInfo(HandCardPosition.WEST, aiProfile.avatarIndex, aiProfile.name, new GameExperienceManager(aiProfile.totalExp).Level);

		aiProfile = GetAiProfile(GameNetworkController.networkInstance.GetAIForDifficulty(HandCardPosition.NORTH));
		SetPlayerInfo(HandCardPosition.NORTH, aiProfile.avatarIndex, aiProfile.name, new GameExperienceManager(aiProfile.totalExp).Level);

		aiProfile = GetAiProfile(GameNetworkController.networkInstance.GetAIForDifficulty(HandCardPosition.EAST));
		SetPlayerInfo(HandCardPosition.EAST, aiProfile.avatarIndex, aiProfile.name, new GameExperienceManager(aiProfile.totalExp).Level);

		winningLevel = winningScreen.transform.FindDeepChild("Level").GetComponent<UILabel>();
		lossLevel = lossScreen.transform.FindDeepChild("Level").GetComponent<UILabel>();
		winningPercentage = winningScreen.transform.FindDeepChild("Percentage").GetComponent<UILabel>();
		lossPercentage = lossScreen.transform.FindDeepChild("Percentage").GetComponent<UILabel>();
		winningSlider = winningScreen.transform.FindDeepChild("ExpSlider").GetComponent<UIProgressBar>();
		lossSlider = lossScreen.transform.FindDeepChild("ExpSlider").GetComponent<UIProgressBar>();
	}

	/// <summary>
	/// Overwrites a seat's avatar, name and level with the AI profile chosen for that seat's
	/// difficulty.
	/// </summary>
	public void ReplacePlayerWithBot(HandCardPosition pos)
	{
		GameProfileData aiProfile = GetAiProfile(GameNetworkController.networkInstance.GetAIForDifficulty(pos));
		SetPlayerInfo(pos, aiProfile.avatarIndex, aiProfile.name, new GameExperienceManager(aiProfile.totalExp).Level);
	}
	

	public override void ShowProfile()
	{
		// This default is what the popup shows if the ID is non-negative but no entry in
		// PhotonNetwork.playerList matches it.
		GameProfileData data = new GameProfileData();
		HandCardPosition pos = GetClickedPlayer();
		int id = GameNetworkController.networkInstance.GetIdFromPosition(pos);
		if(id < 0) {
			int aiIndex = GameNetworkController.networkInstance.GetAIForDifficulty(pos);
			data = GetAiProfile(aiIndex);
        }
		else {
			GlobalGameObject.game.analyticsManager.ViewedProfileIngame();
			foreach(PhotonPlayer photonPlayer in PhotonNetwork.playerList)
			{
				if(photonPlayer.ID == id) {
					// Each key is unboxed by a direct cast, so it must hold a value of exactly the
					// cast type or the cast throws.
					ExitGames.Client.Photon.Hashtable p = photonPlayer.customProperties;
					data = new GameProfileData((int)p["lastRank"],
					                           (int)p["highestRank"],
					                           (string)p["name"],
					                           (int)p["money"],
					                           (int)p["avatarIndex"],
					                           (int)p["totalExp"],
					                           (int)p["noGames"],
					                           (int)p["gamesWon"],
					                           (int)p["elo"],
					                           (int)p["highestElo"]);
				}
			}
		}
		profilePopup.Show(data.elo, data.highestElo, data.name, data.money, data.avatarIndex, data.totalExp, data.noGames, data.gamesWon);
	}
	
	public override void ShowBubble(HandCardPosition pos, int selectedPack, int chatToSend) {
		// The bubble is always shown locally first.
		base.ShowBubble(pos, selectedPack, chatToSend);
		
		// not displaying to enemy players for now
		if(pos == HandCardPosition.SOUTH)
			GameNetworkController.networkInstance.SendChat(selectedPack, chatToSend);
	}

	public override void AddFriend()
	{
		HandCardPosition pos = GetClickedPlayer();
		int playerId = GameNetworkController.networkInstance.GetIdFromPosition(pos);
		if (playerId >= 0) {
			// Nothing happens until the user confirms. Only then is the player looked up and the
			// API called, behind a loading indicator that the callback closes whether or not an
			// error came back.
			GlobalGameObject.game.PromptForConfirmation((conf) =>
			{
				if (conf) {
					foreach (PhotonPlayer player in PhotonNetwork.playerList) {
						if (player.ID == playerId) {
							NetworkLoadingBehaviour.Instance.StartLoading();
							GlobalGameObject.game.api.AddFriend(player.name, delegate(BeloteAPI.BeloteAPIError error)
							{
								NetworkLoadingBehaviour.Instance.EndLoading();
								if (error != null) {
									// Code 7 prefixes the player's display name to the translated
									// "already your friend" text, and code 10 shows the
									// blocked-requests text. Any other error shows the API's own
									// message.
									if (error.code == 7)
										GlobalGameObject.game.ShowMessage(player.customProperties["name"] + " " + ArabicFixer.Fix(LocalizationManager.GetTermTranslation("is already your friend")));
									else if (error.code == 10)
										GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(LocalizationManager.GetTermTranslation("User Blocked Friend Requests")));
									else 
										GlobalGameObject.game.ShowMessage(error.message);
								} else {
									GlobalGameObject.game.ShowMessage("Friend request sent");
									GlobalGameObject.game.analyticsManager.RequestedFriend(GlobalGameObject.game.experienceManager.Level);
								}
							});
						}
					}
				}
			});
		} else {
			// A negative ID means an AI seat, so only a message is shown and no request is sent.
			int aiIndex = GameNetworkController.networkInstance.GetAIForDifficulty(pos);
			GameProfileData data = GetAiProfile(aiIndex);
			GlobalGameObject.game.ShowMessage(data.name + " " + ArabicFixer.Fix(LocalizationManager.GetTermTranslation("doesn't befriend humans")));
		}
	}
	
	public override void SendGift()
	{
		HandCardPosition pos = GetClickedPlayer();
		int playerId = GameNetworkController.networkInstance.GetIdFromPosition(pos);
		if(playerId >= 0) {
			foreach(PhotonPlayer player in PhotonNetwork.playerList) {
				if(player.ID == playerId) {
					// Passes the Photon player name together with the display name and avatar
					// index taken from custom properties.
					sendGift.ShowSendGiftMenu(player.name, (string)player.customProperties["name"], (int)player.customProperties["avatarIndex"]);
				}
			}
		}
		else {
			int aiIndex = GameNetworkController.networkInstance.GetAIForDifficulty(pos);
			GameProfileData data = GetAiProfile(aiIndex);
			GlobalGameObject.game.ShowMessage(data.name + " " + ArabicFixer.Fix(LocalizationManager.GetTermTranslation("doesn't accept gifts from humans")));
		}
	}

	public override void Rematch()
	{
		// The local vote is shown at once as the controller's rematchStatus plus one, before
		// SendRematch runs.
		UpdateRematchStatus(GameNetworkController.networkInstance.rematchStatus + 1);
		GameNetworkController.networkInstance.SendRematch();
		
		// Both Rematch buttons stay disabled until UpdateRematchStatus receives a count of 0.
		winningScreen.transform.Find("Buttons/Rematch").GetComponent<UIButton>().isEnabled = false;
		lossScreen.transform.Find("Buttons/Rematch").GetComponent<UIButton>().isEnabled = false;
	}
	
	/// <summary>
	/// Writes "count/4" on both screens. At 4 it hides the last trick, resets scores, starts a new
	/// game and fades out both screens. At 0 it re-enables the Rematch buttons, and counts from 1
	/// to 3 only update the labels.
	/// </summary>
	public void UpdateRematchStatus(int count)
	{
		winningScreen.transform.Find("Buttons/Rematch/RematchStatus").GetComponent<UILabel>().text = count + "/4";
		lossScreen.transform.Find("Buttons/Rematch/RematchStatus").GetComponent<UILabel>().text = count + "/4";
		
		if(count == 4) {
			TweenAlpha.Begin(lastTrick.gameObject, 0.15f, 0);
			GameNetworkController.networkInstance.ResetScores();
			GameNetworkController.networkInstance.startGame();
			TweenAlpha.Begin(winningScreen.gameObject, 0.15f, 0);
			TweenAlpha.Begin(lossScreen.gameObject, 0.15f, 0);
		}
		else if(count == 0) {
			winningScreen.transform.Find("Buttons/Rematch").GetComponent<UIButton>().isEnabled = true;
			lossScreen.transform.Find("Buttons/Rematch").GetComponent<UIButton>().isEnabled = true;
		}
	}

	public override void ShowTableNGUI() {
		// Keeps the score table closed until the network game has been hosted.
		if(GameNetworkController.networkInstance.gameHosted == false) {
			GlobalGameObject.game.ShowMessage("Game hasn't started yet");
			return;
		}
		
		base.ShowTableNGUI();
	}

	#region Score screen

	public void ShowWinningScreen(int ourScore, int theirScore, int moneyWon, int expBonus, int eloBonus)
	{
		// The base version gets only the score and money. The exp and elo handling happens here.
		base.ShowWinningScreen(ourScore, theirScore, moneyWon);
		
		// These must be set before EndScreenCommonSetup, which writes to animatedLevelLabel and
		// animatedElo.
		animatedLevelLabel = winningLevel;
		animatedPercentageLabel = winningPercentage;
		animatedSlider = winningSlider;
		animatedElo = winningScreen.transform.FindDeepChild("elo").GetComponent<UILabel>();
		animatedElo.text = "+" + eloBonus;
		
		EndScreenCommonSetup(winningScreen.transform, moneyWon, expBonus, eloBonus);
	}

	public void ShowLossScreen(int ourScore, int theirScore, int moneyLost, int expBonus, int eloLost)
	{
		base.ShowLossScreen(ourScore, theirScore, moneyLost);
		
		animatedLevelLabel = lossLevel;
		animatedPercentageLabel = lossPercentage;
		animatedSlider = lossSlider;
		animatedElo = lossScreen.transform.FindDeepChild("elo").GetComponent<UILabel>();
		// A loss of 0 shows as "0" and not "-0"; for example, eloLost 12 shows "-12".
		animatedElo.text = (eloLost == 0 ? string.Empty : "-") + eloLost;

		EndScreenCommonSetup(lossScreen.transform, moneyLost, expBonus, eloLost);
	}

	void EndScreenCommonSetup(Transform popup, int money, int exp, int elo)
	{
		animatedMoney = popup.FindDeepChild("money").GetComponent<UILabel>();
		animatedMoney.text = string.Empty + money;

		animatedExp = popup.FindDeepChild("exp").GetComponent<UILabel>();
		animatedExp.text = "+" + exp;

		animationCurrentTime = 0;
		animatedExpValue = animatedCurrentExpValue = exp;
		// Rewinds to the state before this game's bonus so Update can count it back in. For
		// example, a total of 1200 with exp 180 starts the manager at 1020.
		animatedExpManager = new GameExperienceManager(GlobalGameObject.game.experienceManager.TotalExp - exp);
		
		animatedLevelLabel.text = "Lv. " + animatedExpManager.Level;
		// This is progress within the current level. The int cast truncates, so 0.999 shows as
		// 99%.
		float percentage = (float)animatedExpManager.Exp / (float) animatedExpManager.GetLevelExp();
		animatedPercentageLabel.text = ((int) (percentage * 100)) + "%";
		animatedSlider.value = percentage;
		
		// Resetting the tweens lets Update's later PlayForward calls replay them each time an end
		// screen opens.
		animatedLevelLabel.parent.GetComponent<TweenAlpha>().ResetToBeginning();
		animatedLevelLabel.parent.GetComponent<TweenPosition>().ResetToBeginning();
		animatedMoney.parent.GetComponent<TweenAlpha>().ResetToBeginning();
		animatedMoney.parent.GetComponent<TweenPosition>().ResetToBeginning();
		animatedElo.parent.GetComponent<TweenAlpha>().ResetToBeginning();
		animatedElo.parent.GetComponent<TweenPosition>().ResetToBeginning();
		animatedLevelLabel.parent.transform.Find("Bg Exp/MagicDust").GetComponent<ParticleSystem>().Play();
	}

	protected override void Update()
	{
		base.Update();

		// test to display end screens
		if(Input.GetKeyDown(KeyCode.W)){
			ShowWinningScreen(550,150,500,180,30);
		}

		// Also runs while a screen is fading out, as long as its alpha is still above 0.
		if (winningScreen.alpha > 0 || lossScreen.alpha > 0) {
			// smoothDeltaTime is in seconds, so it is scaled to milliseconds to match
			// animationTime.
			animationCurrentTime += Time.smoothDeltaTime * 1000;
			
			if (animationCurrentTime < 3500) {
				// Interpolates the exp still to be added from the full bonus down to 0. For
				// example, with a bonus of 180 at 1250 ms of 2500, t is 0.5 and before is 90.
				int before = (int) Mathf.Lerp((float) animatedExpValue, 0, Mathf.Min(animationCurrentTime / animationTime, 1));
				
				// Adds only the drop since the last frame. Because before reaches exactly 0, the
				// manager ends at the real total with no double counting.
				animatedExpManager.AddExperience(animatedCurrentExpValue - before);
				animatedCurrentExpValue = before;
				
				animatedLevelLabel.text = "Lv. " + animatedExpManager.Level;
				float percentage = (float)animatedExpManager.Exp / (float) animatedExpManager.GetLevelExp();
				animatedPercentageLabel.text = ((int) (percentage * 100)) + "%";
				animatedSlider.value = percentage;
			}
			else if (animatedLevelLabel.parent.GetComponent<TweenAlpha>().value == 1) {
				animatedLevelLabel.parent.GetComponent<TweenAlpha>().PlayForward();
				animatedLevelLabel.parent.GetComponent<TweenPosition>().PlayForward();
				animatedMoney.parent.GetComponent<TweenAlpha>().PlayForward();
				animatedMoney.parent.GetComponent<TweenPosition>().PlayForward();
				animatedElo.parent.GetComponent<TweenAlpha>().PlayForward();
				animatedElo.parent.GetComponent<TweenPosition>().PlayForward();
				animatedLevelLabel.parent.transform.Find("Bg Exp/MagicDust").GetComponent<ParticleSystem>().Stop();
			}
			else if (animatedMoney.parent.GetComponent<TweenAlpha>().value > 0.5f &&
			         !animatedMoney.parent.transform.Find("MagicDust").GetComponent<ParticleSystem>().isPlaying) {
				animatedMoney.parent.transform.Find("MagicDust").GetComponent<ParticleSystem>().Play();
				animatedElo.parent.transform.Find("MagicDust").GetComponent<ParticleSystem>().Play();
			}
			else if (winningScreen.alpha < 1 && lossScreen.alpha < 1) {
				animatedMoney.parent.transform.Find("MagicDust").GetComponent<ParticleSystem>().Stop();
				animatedElo.parent.transform.Find("MagicDust").GetComponent<ParticleSystem>().Stop();
			}
		}
	}
	#endregion
}
