/*
 * Builds and keeps current a scrollable friends list. Show checks that friend data has synced,
 * fills both share-code labels, fades the panel in and calls Redraw. Redraw destroys the old rows
 * and clones a hidden template row for each friend, wiring its buttons for either normal mode
 * (gift, remove, invite) or help-asking mode (ask only). Each row's online dot and invite button
 * are recorded in lists and in id-keyed dictionaries. A coroutine started in Start uses these
 * every 2.5 seconds, while the panel is visible, to colour dots and enable invite buttons for the
 * friends in onlineFriends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using KiiCorp.Cloud.Storage;
using System;
using ArabicSupport;

public class NGUIFriendBehaviour : MonoBehaviour {

	UIPanel panel;
	public NGUISendGiftBehaviour sendGift;
	public MenuManager menuManager;
	public UIPanel addFriendPanel;
	public UILabel myCode;
	public UILabel myCode2;
	public GameObject friendItem;


    /// <summary>
    /// Rebuilt by every Redraw: the lists let the poll reset every row to red and disabled, and the
    /// dictionaries map a friend id back to its row's controls so online friends can be switched on
    /// again.
    /// </summary>
    Dictionary<string, UISprite> onlineDotsDict = new Dictionary<string, UISprite>();
    Dictionary<string, UIButton> inviteBtnsDict = new Dictionary<string, UIButton>();
    List<UISprite> onlineDots = new List<UISprite>();
    List<UIButton> inviteBtns = new List<UIButton>();

    /// <summary>
    /// The last flags passed to Show, kept so that a friend-accept event redraws in the same mode.
    /// </summary>
    bool wasOnlineFirst = false;
    bool wasAskingForHelp = false;

    void Awake(){
		panel = GetComponent<UIPanel>();
		// Redraw clones this template and then activates each clone; the template itself stays
		// inactive, and the clearing loop in Redraw skips inactive children.
		friendItem.SetActive(false);
	}
	
	void Start(){
        // Redraws only while the panel is visible (alpha above zero); a hidden panel is rebuilt by
        // the next Show anyway.
        GlobalGameObject.game.api.OnFriendAccept += (message) =>
        {
            if (panel.alpha > 0)
                Redraw(wasOnlineFirst, wasAskingForHelp);
        };

        StartCoroutine(UpdateOnlineStatus());
	}

    IEnumerator UpdateOnlineStatus()
    {
        while (true)
        {
            // Runs for the life of this component and does work only while the panel is visible.
            yield return new WaitForSeconds(2.5f);
            if (panel.alpha > 0)
            {
                // set all online dots to red
                foreach (var dot in onlineDots)
                {
                    dot.color = Color.red;
                }

                // set color to green for online friends, and disable invite buttons for offline friends
                foreach (var btn in inviteBtns)
                {
                    btn.isEnabled = false;
                }

                // Online ids with no row in the list are ignored. Both dictionaries gain and lose
                // keys together, so a key found in onlineDotsDict is also in inviteBtnsDict.
                foreach (string onlineFriId in GlobalGameObject.game.friNotiManager.onlineFriends)
                {
                    if (onlineDotsDict.ContainsKey(onlineFriId))
                    {
                        onlineDotsDict[onlineFriId].color = Color.green;
                        inviteBtnsDict[onlineFriId].isEnabled = true;
                    }
                }
            }
        }
    }
	
	public void Show(bool onlineFirst = false, bool askingForHelp = false) {
        wasOnlineFirst = onlineFirst;
        wasAskingForHelp = askingForHelp;

        // Refuses to open if data has not refreshed, or if there are friend ids but the friend
        // objects never arrived (friends is null).
        if (!GlobalGameObject.game.dataRefreshed || (GlobalGameObject.game.friNotiManager.friendIds.Count != 0 && GlobalGameObject.game.friNotiManager.friends == null))
        {
            GlobalGameObject.game.ShowMessage("Couldn't sync friends from server, Make sure you have an internet connection");
            return;
        }
        myCode.text = GlobalGameObject.game.shortCode;
        myCode2.text = GlobalGameObject.game.shortCode;

        TweenAlpha.Begin(gameObject, 0.15f, 1f);
        Redraw(onlineFirst, askingForHelp);
	}

	public void Hide(){
		TweenAlpha.Begin(gameObject, 0.15f, 0f);
	}

    void Redraw(bool onlineFirst = false, bool askingForHelp = false)
    {
        // Cleared before the rows are destroyed, so the poll stops touching the old rows'
        // controls.
        onlineDots.Clear();
        onlineDotsDict.Clear();
        inviteBtns.Clear();
        inviteBtnsDict.Clear();
        UIGrid grid = transform.Find("Scroller/Scroll View/Friends").GetComponent<UIGrid>();
        // remove previous friends
        foreach (Transform child in grid.transform)
        {
            // Only active children are destroyed, so an inactive template under the grid is kept.
            if (child.gameObject.activeInHierarchy)
                Destroy(child.gameObject);
        }


        // With no friend ids the old rows are still cleared, and the list is left empty.
        if (GlobalGameObject.game.friNotiManager.friendIds.Count == 0)
        {
            return;
        }

        List<NGuiFriend> friends = GlobalGameObject.game.friNotiManager.friends;

        for (int i = 0; i < friends.Count; i++)
        {
            NGuiFriend fri = friends[i];
            Transform friendObj = NGUITools.AddChild(grid.gameObject, friendItem).transform;
            friendObj.gameObject.SetActive(true);

            friendObj.Find("labels").Find("Name").GetComponent<UILabel>().text = fri.userName;
            friendObj.Find("labels").Find("Description").GetComponent<UILabel>().text = "Lv. " + fri.level;
            Transform avatar = friendObj.FindDeepChild("avatar");
            avatar.GetComponent<UISprite>().spriteName = "avatar" + fri.avatarIndex;

            AddProfileListener(avatar.GetComponent<UIButton>(), fri.id);
            friendObj.name = fri.userName;

            // In help mode, every child of Buttons except the one named ask is hidden, and gift
            // and remove get no listeners.
            if (askingForHelp)
            {
                Transform buttons = friendObj.FindDeepChild("Buttons");
                for (int j = 0; j < buttons.childCount; j++)
                {
                    Transform child = buttons.GetChild(j);
                    if (child.name == "ask")
                    {
                        child.gameObject.SetActive(true);
                        AddAskListener(child.GetComponent<UIButton>(), fri.id);
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                AddGiftListener(friendObj.FindDeepChild("gift").GetComponent<UIButton>(), fri.id, fri.userName, fri.avatarIndex);
                AddRemoveListener(friendObj.FindDeepChild("remove").GetComponent<UIButton>(), friendObj, grid, fri);
            }
            UISprite online = friendObj.FindDeepChild("online").GetComponent<UISprite>();
            onlineDots.Add(online);
            // Dictionary.Add throws on a duplicate key, so a friend id appearing twice in friends
            // would stop the rebuild at the second copy.
            onlineDotsDict.Add(fri.id, online);

            UIButton invite = friendObj.FindDeepChild("invite").GetComponent<UIButton>();
            inviteBtns.Add(invite);
            inviteBtnsDict.Add(fri.id, invite);

            // In help mode the invite button is still tracked and toggled by the poll, but
            // clicking it does nothing.
            if (!askingForHelp)
                AddInviteListener(invite, fri.id);

            if (GlobalGameObject.game.friNotiManager.onlineFriends.Contains(fri.id))
            {
                // mark it as online; set dot to green
                online.color = Color.green;
                // When the grid sorts by name, the prefix puts online friends first: online Zed
                // becomes 0-Zed and sorts ahead of offline Amy, who becomes 1-Amy.
                if (onlineFirst)
                    friendObj.name = "0-" + friendObj.name;
            }
            else
            {
                // offline; hide invite button
                invite.isEnabled = false;
                if (onlineFirst)
                    friendObj.name = "1-" + friendObj.name;
            }
            
        }
        // Re-enabling the grid lets it lay out the rows it has just gained.
        grid.enabled = true;
	}
	
	void AddGiftListener(UIButton btn,string id, string userName, int avatar){
		btn.onClick.Add(new EventDelegate(() =>{
			sendGift.ShowSendGiftMenu(id, userName, avatar);
		}));
	}
	
	void AddRemoveListener(UIButton btn,Transform container, UIGrid grid,NGuiFriend fri){		
		btn.onClick.Add(new EventDelegate(() =>{
			// Nothing is sent to the server unless the user confirms.
			GlobalGameObject.game.PromptForConfirmation((conf) => {
				if(conf){
					NetworkLoadingBehaviour.Instance.StartLoading();
					GlobalGameObject.game.api.RemoveFriend(fri.id, (response) => {
						NetworkLoadingBehaviour.Instance.EndLoading();
						// On error the row, the local friend data and the tracked controls are all
						// left as they were.
						if(response.error != null)
						{
							GlobalGameObject.game.ShowMessage("Error removing friend");
						}else{
							GlobalGameObject.game.friNotiManager.RemoveFriend(fri.id);
							// The row's dot and invite button leave the lists that the online poll walks.
							onlineDots.Remove(container.FindDeepChild("online").GetComponent<UISprite>());
							inviteBtns.Remove(container.FindDeepChild("invite").GetComponent<UIButton>());
							onlineDotsDict.Remove(fri.id);
							inviteBtnsDict.Remove(fri.id);
							Destroy(container.gameObject);
							// Re-enabling the grid closes the gap left by the destroyed row.
							grid.enabled = true;
						}
					});
					
				}	
			});
		}));
	}
	
	void AddInviteListener(UIButton btn, string id){
		btn.onClick.Add(new EventDelegate(() =>{
			menuManager.OpenFriendMatchingMenu(id);
		}));
	}
	
	void AddAskListener(UIButton btn, string id){
		btn.onClick.Add(new EventDelegate(() =>{
			NetworkLoadingBehaviour.Instance.StartLoading();
			GlobalGameObject.game.api.AskForHelp(id, (error) => {
				NetworkLoadingBehaviour.Instance.EndLoading();
				if(error != null){
					// Error code 9 gets its own shaped message; any other error gets the generic
					// connection message.
					if(error.code == 9){
						GlobalGameObject.game.ShowMessage(ArabicFixer.Fix("User Blocked Gift Requests"));
					}else{
						GlobalGameObject.game.ShowMessage("Error: failed to ask for help, please check you internet connection");
					}
					
				}else{
					// Two levels above the ask button is taken as the row, and three levels up as
					// the grid. Prefixing 9 to the row name, for example turning 0-Sam into
					// 90-Sam, makes a name-sorted grid move that friend after the 0- and 1- rows
					// when Reposition runs.
					btn.transform.parent.parent.name = "9" + btn.transform.parent.parent.name;
					btn.transform.parent.parent.parent.GetComponent<UIGrid>().Reposition();
				}
			});
		}));
	}
	
	void AddProfileListener(UIButton btn, string id){
		btn.onClick.Add(new EventDelegate(() =>{
			// The friends panel fades out before the profile opens.
			Hide();
			menuManager.OpenUserProfile(id);
		}));
	}
	
	public void AddFriendWithCode(string code){
		NetworkLoadingBehaviour.Instance.StartLoading();
		// The code is sent in lowercase, so AbC12 and abc12 produce the same request.
		GlobalGameObject.game.api.AddFriendByCode(code.ToLower(), (error) => {
			NetworkLoadingBehaviour.Instance.EndLoading();
			
			if(error == null){
				GlobalGameObject.game.ShowMessage("Friend request sent");
			}else if(error.code == 7){
				GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("Friend already added")));
			}else if(error.code == 8){
				GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("User not found")));
			} else if (error.code == 10) {
                GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("User Blocked Friend Requests")));
            }else {
				GlobalGameObject.game.ShowMessage("Error adding friend");
			}
		});
	}
}
