/*
 * Drives a level picker whose grid children are named Level_<n>. Update watches the centered
 * child, parses n, shows that level's bid and reward from GameConstants.levels, and moves the Dots
 * marker. Reset caches the center and grid components and locks levels above the player's
 * experience level. SelectLevel centers a level on the first tap, then checks the player's level
 * and coins. It then starts a random match through choosingOpponent, or, if invitedFriendId is
 * set, creates a Photon room and pushes an invite to that friend. A failed invite always resets
 * the UI and returns to the main menu; a timeout, refusal or cancel does so only while
 * photonManager still reports a pending invite.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using JsonOrg;
using ArabicSupport;
using KiiCorp;



public class NGUILevelSelectionBehaviour : NGUIMenuBehaviour {

	public ChoosingOpponent choosingOpponent;
	public UILabel bidLbl;
	public UILabel rewardLbl;
	public UILabel moneyLbl;

	public UIPanel cancelPanel;


	/// <summary>
	/// Null means a random opponent; any other value makes SelectLevel invite that friend instead.
	/// </summary>
	[HideInInspector]
	public string invitedFriendId = null;


	
	UICenterOnChild centerOnChildComp;
	UIGrid grid;
	int centeredLevel;
	GameObject lastCenteredObject = null;
	
	void Awake(){
		// Game-refusal events from the API go to RejectionHandler.
		GlobalGameObject.game.api.OnGameRefuse += RejectionHandler;
	}

	void Update(){
		// centerOnChildComp is assigned in Reset, so Update depends on Reset having run first.
		if(lastCenteredObject != centerOnChildComp.centeredObject){
			// A name like Level_3 is split at the underscore to give 3; a name without a number
			// after the underscore makes int.Parse throw.
			centeredLevel = int.Parse(centerOnChildComp.centeredObject.name.Split('_')[1]);

			bidLbl.text = GameConstants.levels[centeredLevel].bid + "";
			rewardLbl.text = GameConstants.levels[centeredLevel].reward + "";
			
			if(lastCenteredObject != null){
				lastCenteredObject.transform.FindChild("Dots").gameObject.SetActive(false);
			}
			
			centerOnChildComp.centeredObject.transform.FindChild("Dots").gameObject.SetActive(true);
			lastCenteredObject = centerOnChildComp.centeredObject;
		}
	}

	protected override void Reset(){
		centerOnChildComp = GetComponentInChildren<UICenterOnChild>();
		grid = GetComponentInChildren<UIGrid>();

		moneyLbl.text = GlobalGameObject.game.moneyManager.Money + "";

		// Exactly six levels are checked, so GameConstants.levels and the children Level_0 to
		// Level_5 must have at least six entries. A level is dimmed and shows its Lock when the
		// player is below requiredLevel; for example, a level needing 10 is locked for a player at
		// 7.
		for (int i = 0; i < 6; i++) {
			if(GlobalGameObject.game.experienceManager.Level < GameConstants.levels[i].requiredLevel){
				grid.transform.Find("Level_" + i + "/LevelPic").GetComponent<UISprite>().color = new Color(0.2f, 0.2f, 0.2f);
				grid.transform.Find("Level_" + i + "/Lock").gameObject.SetActive(true);
			}else{
				grid.transform.Find("Level_" + i + "/LevelPic").GetComponent<UISprite>().color = Color.white;
				grid.transform.Find("Level_" + i + "/Lock").gameObject.SetActive(false);
			}
		}

	}

    #region Next/Prev Pressed
    public void PressNext()
    {
        int index = grid.GetIndex(centerOnChildComp.centeredObject.transform);

        // Indices follow grid order, so pressing Next on the last child does nothing.
        if (index >= grid.GetChildList().Count - 1)
            return;

        index++;

        centerOnChildComp.Recenter();
        centerOnChildComp.CenterOn(grid.GetChild(index));
    }

    // Users pressed "<" for previous
    public void PressPrev()
    {
        int index = grid.GetIndex(centerOnChildComp.centeredObject.transform);

        // Pressing Prev on the first child does nothing.
        if (index <= 0)
            return;
     

        index--;

        centerOnChildComp.Recenter();
        centerOnChildComp.CenterOn(grid.GetChild(index));
    }
    #endregion Next/Prev Pressed

    public void SelectLevel () {
		
		int level = int.Parse(UIButton.current.name.Split('_')[1]);
		// The first tap on an off-center level only scrolls it to the center; a tap on the already
		// centered level goes on to start it.
		if (level != centeredLevel) {
            centerOnChildComp.CenterOn(transform.Find("Scroll View/Level_" + level));
			return;
		} 

        if (GlobalGameObject.game.experienceManager.Level < GameConstants.levels[level].requiredLevel) {
            GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Reach level {0} to unlock"), GameConstants.levels[level].requiredLevel)));
            return;
        }

        // Start the match with this skill
        GlobalGameObject.game.skillLevel = level;
        GlobalGameObject.game.networkGame = true;


        if (GlobalGameObject.game.moneyManager.Money < GameConstants.levels[level].bid) {
            NGUIOutOfCoinsBehaviour.Instance.Show();
        }else{
            if (invitedFriendId == null)
            {
                // The Photon room is left and GameScene loaded only when choosingOpponent invokes
                // this delegate.
                choosingOpponent.Show(new EventDelegate(() =>
                {
                    Debug.Log("Starting level " + level);
                    GlobalGameObject.game.analyticsManager.PlayedRandomGame(GlobalGameObject.game.experienceManager.Level, level);

                    PhotonNetwork.LeaveRoom();
                    GlobalGameObject.game.LoadScene("GameScene");
                }));
            }
            else
            {
                GlobalGameObject.game.analyticsManager.InvitedFriend(GlobalGameObject.game.experienceManager.Level, level);
                InviteFriend();
            }
        }
    }

    void InviteFriend()
    {   
        Debug.Log("Inviting friend");
        NetworkLoadingBehaviour.Instance.StartLoading();
        TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 1f);

        // A null roomId means no room was made, so the loading overlay, cancel panel and menu are
        // reverted at once.
        GlobalGameObject.game.photonManager.InviteFriendToRoom(invitedFriendId, (roomId) => {
            if (roomId == null)
            {
                NetworkLoadingBehaviour.Instance.EndLoading();
                TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 0f);
                GlobalGameObject.game.ShowMessage("Failed to invite friend");
                menuManager.OpenMainMenu();
            }
            else
            {
                // Started by name so that StopCoroutine with the same string, here and in the
                // other handlers, can end it.
                StartCoroutine("FriendInviteTimeout");
                // notification params
                NGuiNotification noti = new NGuiNotification(
                    "-1",
                    NGuiNotification.NotiType.GameInvite,
                    KiiUser.CurrentUser.ID,
                    DateTime.Now,
                    new JsonObject().Put("show", true).Put("senderName", GlobalGameObject.game.userName).Put("level", GlobalGameObject.game.skillLevel).Put("bid", GameConstants.levels[GlobalGameObject.game.skillLevel].bid).Put("roomId", roomId)
                );

                // The notification is serialized to a JSON string and sent under the single key
                // stringifiedData.
                KiiPushMessageData sendData = new KiiPushMessageData().Put("stringifiedData", UnityConstants.ConvertNGuiNotificationToJsonObject(noti).ToString());

                GlobalGameObject.game.api.SendNotificationToUser(invitedFriendId, "GameInvite", sendData, (success) =>
                {
                    // Only a failed send is handled here; on success the invite waits for a join,
                    // a refusal, the timeout or a cancel.
                    if (!success)
                    {
                        NetworkLoadingBehaviour.Instance.EndLoading();
                        TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 0f);
                        GlobalGameObject.game.ShowMessage("Failed to invite friend");
                        GlobalGameObject.game.photonManager.CancelInvite();
                        menuManager.OpenMainMenu();
                        StopCoroutine("FriendInviteTimeout");
                    }
                });
            }
        });
    }

    IEnumerator FriendInviteTimeout()
    {
        yield return new WaitForSeconds(30f);

        // After 30 seconds the invite is cancelled only if photonManager still reports it as
        // pending.
        if (GlobalGameObject.game.photonManager.invitingFriend == true)
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            GlobalGameObject.game.ShowMessage("Friend invitiation cancelled because there was no response from the user");
            GlobalGameObject.game.photonManager.CancelInvite();
            TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 0f);
            menuManager.OpenMainMenu();
        }
    }

    void RejectionHandler(PushToUserMessage message)
    {
        // The timeout is always stopped, but the UI is reset only while an invite is pending.
        StopCoroutine("FriendInviteTimeout");

        if (GlobalGameObject.game.photonManager.invitingFriend == true)
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            GlobalGameObject.game.ShowMessage("Friend rejected the game");
            GlobalGameObject.game.photonManager.CancelInvite();
            TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 0f);
            menuManager.OpenMainMenu();
        }
    }

    public void CancelInvite()
    {
        // Stops the timeout, and while an invite is pending undoes the overlay, the cancel panel
        // and the Photon invite, then returns to the main menu.
        StopCoroutine("FriendInviteTimeout");

        if (GlobalGameObject.game.photonManager.invitingFriend == true) 
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            TweenAlpha.Begin(cancelPanel.gameObject, 0.15f, 0f);
            GlobalGameObject.game.photonManager.CancelInvite();
            menuManager.OpenMainMenu();
        }
    }
}
