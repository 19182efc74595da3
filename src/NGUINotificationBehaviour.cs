/*
 * Turns incoming push messages into timed popups and draws the list of stored notifications. Start
 * subscribes handlers to the api events, and each handler decodes the message's stringifiedData
 * and puts the result in one of two queues. Update serves the queued items one at a time, gives
 * invites priority, and keeps each popup up for notificationTime or inviteTime seconds.
 * currentServedInvite is shared with Accept and Reject, which answer the invite on screen.
 * Separately, ShowHideNotificationMenu toggles a blurred panel whose rows RedrawNotifications
 * rebuilds from friNotiManager, each row with buttons that act on its notification.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using JsonOrg;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class NGUINotificationBehaviour : MonoBehaviour
{
    public UIPanel notificationMenu;
    public NGUIFriendBehaviour friendBehaviour;
    public UIPanel notificationPopup;
    public UIPanel invitePopup;

    public MenuManager menuManager;

    public GameObject notificationItem;

    public float notificationTime = 10;
    public float inviteTime = 30;
    public float fadeTime = 0.15f;

    private Queue<NGuiNotification> notificationQueue = new Queue<NGuiNotification>();
    private Queue<NGuiNotification> inviteQueue = new Queue<NGuiNotification>();

    /// <summary>
    /// Time the current popup was served; Update and SkipPopup measure the display timeout from it.
    /// </summary>
    private System.DateTime lastPopupTime = System.DateTime.Now;
    /// <summary>
    /// The invite now on screen, or null when a plain notification or nothing is shown; Accept and
    /// Reject do nothing while it is null.
    /// </summary>
    private NGuiNotification currentServedInvite;

    void Awake()
    {
        notificationItem.SetActive(false);
    }

    void Start()
    {
        GlobalGameObject.game.api.OnFriendAccept += HandleNotification;
        GlobalGameObject.game.api.OnReceivedGift += HandleNotification;
        GlobalGameObject.game.api.OnFriendRequest += HandleNotification;
        GlobalGameObject.game.api.OnAskedForHelp += HandleNotification;
        GlobalGameObject.game.api.OnGameInvite += HandleInvite;
        GlobalGameObject.game.api.OnGameRefuse += HandleInvite;
    }

    void HandleNotification(PushToUserMessage message)
    {
        SoundManager.PlaySFX("Notification", false, 0);
        // The payload arrives as a JSON string under stringifiedData, the same wrapping Reject
        // uses when it sends a refusal.
        JsonObject jsonObject = new JsonObject(message.ToJson().GetString("stringifiedData"));
        NGuiNotification notification = UnityConstants.ConvertJsonObjectToNGuiNotification(jsonObject);
        notificationQueue.Enqueue(notification);
    }

    void HandleInvite(PushToUserMessage message)
    {
        SoundManager.PlaySFX("Invitation", false, 0);
        JsonObject jsonObject = new JsonObject(message.ToJson().GetString("stringifiedData"));
        NGuiNotification notification = UnityConstants.ConvertJsonObjectToNGuiNotification(jsonObject);
        inviteQueue.Enqueue(notification);
    }

    void Update()
    {
        // A pending invite replaces a plain notification at once, but never the invite already
        // being served.
        bool showNextPopup = inviteQueue.Count > 0 && currentServedInvite == null;
        // Otherwise the next item waits for the timeout: inviteTime (30 s by default) while an
        // invite is served, notificationTime (10 s) otherwise. For example, a notification served
        // at 0 s with two more queued shows the second just after 10 s and the third just after 20
        // s.
        if (showNextPopup || System.DateTime.Now - lastPopupTime > System.TimeSpan.FromSeconds(currentServedInvite != null ? inviteTime : notificationTime))
        {
            NGuiNotification notification = null;
            // Invites are dequeued before notifications, so queued notifications wait until the
            // invite queue is empty.
            if (inviteQueue.Count > 0)
            {
                currentServedInvite = notification = inviteQueue.Dequeue();
            }
            else if (notificationQueue.Count > 0)
            {
                notification = notificationQueue.Dequeue();
                // Marks that no invite is on screen, which switches the timeout back to
                // notificationTime and makes Accept and Reject return early.
                currentServedInvite = null;
            }

            if (notification != null)
            {
                lastPopupTime = System.DateTime.Now;
                Debug.Log("!!!!!!!!!serving popup for" + notification.type);
                switch (notification.type)
                {
                    case NGuiNotification.NotiType.Gift:
                        // A received gift changes this player's balance, so the profile is fetched
                        // again and its money is copied into the money manager.
                        ShowNotificationPopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("GiftNotification"), notification.data.GetString("senderName"), notification.data.GetString("amount"))));
                        GlobalGameObject.game.api.GetUserProfile(KiiUser.CurrentUser.ID, response =>
                        {
                            if (response.error == null)
                            {
                                GlobalGameObject.game.moneyManager.Money = response.user.money;
                            }
                        });
                        break;
                    case NGuiNotification.NotiType.FriendRequest:
                        ShowNotificationPopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("FriendRequestNotification"), notification.data.GetString("senderName"))));
                        break;
                    case NGuiNotification.NotiType.FriendAccept:
                        ShowNotificationPopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("FriendAcceptNotification"), notification.data.GetString("senderName"))));
                        break;
                    case NGuiNotification.NotiType.GameInvite:
                        // The stored level is shown one higher than the value Accept copies into
                        // skillLevel, so level 0 is displayed as 1.
                        ShowInvitePopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("GameInviteNotification"), notification.data.GetString("senderName"), notification.data.GetInt("level") + 1, notification.data.GetInt("bid"))));
                        break;
                    case NGuiNotification.NotiType.GameRefuse:
                        // A refusal comes through the invite queue but is a plain notification: it
                        // is not an invite to accept, and it holds back no later invite.
                        currentServedInvite = null;
                        ShowNotificationPopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("GameRefuseNotification"), notification.data.GetString("senderName"))));
                        break;
                    case NGuiNotification.NotiType.AskedForHelp:
                        ShowNotificationPopup(UnityConstants.ConvertToNGUIArabicText(string.Format(LocalizationManager.GetTermTranslation("AskedForHelpNotification"), notification.data.GetString("senderName"))));
                        break;
                }
            }
            else
            {
                // Nothing is queued once the timeout passes, so whatever popup is visible fades
                // out.
                HidePopups();
            }
        }
    }

    /// <summary>
    /// Only panels with some alpha left are faded, so hidden ones are not tweened.
    /// </summary>
    private void HidePopups()
    {
        if (notificationPopup.alpha > 0)
        {
            TweenAlpha.Begin(notificationPopup.gameObject, fadeTime, 0);
        }

        if (invitePopup.alpha > 0)
        {
            TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 0);
        }
    }

    public void SkipPopup()
    {
        // Back-dates lastPopupTime so the timeout expires about one second from now rather than
        // immediately; with notificationTime 10 it becomes now minus 9 s, leaving that second for
        // the fade started by HidePopups.
        lastPopupTime = System.DateTime.Now - System.TimeSpan.FromSeconds((currentServedInvite != null ? inviteTime : notificationTime)-1);
        HidePopups();
    }

    private void ShowInvitePopup(string notiMessage)
    {
        // tweener is declared before the handler so the handler can detach itself.
        // TweenAlpha.Begin reuses the object's tween component, and without the removal the
        // message would be set again whenever a later fade on that object finished.
        TweenAlpha tweener = null;
        EventDelegate handler = null;
        handler = new EventDelegate(() =>
        {
            if (tweener != null)
            {
                tweener.RemoveOnFinished(handler);
            }
            invitePopup.transform.Find("content").GetComponent<UILabel>().text = notiMessage;
            TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 1);
        });
        // A visible popup, with the invite panel checked first, fades out before the new text
        // appears; when neither is visible the handler runs at once.
        if (invitePopup.alpha > 0) //HIDING
        {
            tweener = TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 0);
        }
        else if (notificationPopup.alpha > 0)
        {
            tweener = TweenAlpha.Begin(notificationPopup.gameObject, fadeTime, 0);
        }

        if (tweener != null)
        {
            tweener.AddOnFinished(handler);
        }
        else
        {
            handler.Execute();
        }
    }

    /// <summary>
    /// Follows the same fade-out-then-show sequence as ShowInvitePopup, but fills and fades in the
    /// notification panel.
    /// </summary>
    private void ShowNotificationPopup(string notiMessage)
    {
        TweenAlpha tweener = null;
        EventDelegate handler = null;
        handler = new EventDelegate(() =>
        {
            if (tweener != null)
            {
                tweener.RemoveOnFinished(handler);
            }
            notificationPopup.transform.Find("content").GetComponent<UILabel>().text = notiMessage;
            TweenAlpha.Begin(notificationPopup.gameObject, fadeTime, 1);
        });
        if (invitePopup.alpha > 0) //HIDING
        {
            tweener = TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 0);
        }
        else if (notificationPopup.alpha > 0)
        {
            tweener = TweenAlpha.Begin(notificationPopup.gameObject, fadeTime, 0);
        }

        if (tweener != null)
        {
            tweener.AddOnFinished(handler);
        }
        else
        {
            handler.Execute();
        }
    }

    public void Accept()
    {
        if (currentServedInvite == null)
        {
            return;
        }

        // The popup fades before the money check, so it closes whether the invite is joined or
        // declined.
        if (invitePopup.alpha > 0) //HIDING
        {
            TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 0);
        }

        // If player doesn't have enough money, decline
        if (currentServedInvite.data.GetInt("bid") > GlobalGameObject.game.moneyManager.Money)
        {
            GlobalGameObject.game.ShowMessage("You don't have enough money to bid on this game", null);
            // Reject sends the refusal to the inviter, so an unaffordable invite is declined
            // rather than left unanswered.
            Reject();
            return;
        }

        // Accept logic
        GlobalGameObject.game.analyticsManager.PlayedWithFriend(GlobalGameObject.game.experienceManager.Level);

        // The invite's level is stored before joining the room named by roomId.
        GlobalGameObject.game.skillLevel = currentServedInvite.data.GetInt("level");
        
        // Join room
        GlobalGameObject.game.photonManager.AcceptInvite(currentServedInvite.data.GetString("roomId"), (roomId) =>
        {
            // A null roomId from the callback means the join failed; on success nothing further
            // happens here.
            if (roomId == null)
            {
                GlobalGameObject.game.ShowMessage("Failed to join friend", null);
            }
        });
    }

    public void Reject()
    {
        if (currentServedInvite == null)
        {
            return;
        }

        if (invitePopup.alpha > 0) //HIDING
        {
            TweenAlpha.Begin(invitePopup.gameObject, fadeTime, 0);
        }

        // The refusal has the same layout as incoming notifications: type GameRefuse, this user as
        // related user, and the invite's roomId in its data.
        NGuiNotification refuseNotification = new NGuiNotification(
            "-1",
            NGuiNotification.NotiType.GameRefuse,
            KiiUser.CurrentUser.ID,
            System.DateTime.Now,
            new JsonObject().Put("senderName", GlobalGameObject.game.userName).Put("show", "false").Put("roomId", currentServedInvite.data.GetString("roomId")));
        // It is serialised to a string under stringifiedData, matching how HandleNotification and
        // HandleInvite unpack messages.
        KiiPushMessageData data = new KiiPushMessageData().Put("stringifiedData", UnityConstants.ConvertNGuiNotificationToJsonObject(refuseNotification).ToString());
        GlobalGameObject.game.api.SendNotificationToUser(currentServedInvite.relatedUser, "GameRefuse", data, (success) => { });
    }

    public void ShowHideNotificationMenu()
    {
        friendBehaviour.Hide();
        // An outdated version and a failed data refresh both block the menu, checked in that
        // order, before the open/close toggle.
        if (GlobalGameObject.game.outdatedVersion)
        {
            GlobalGameObject.game.PromptForUpdate();
        }
        else if(!GlobalGameObject.game.dataRefreshed)
        {
            GlobalGameObject.game.ShowMessage("Couldn't sync notifications from server, Make sure you have an internet connection", null);
        }
        else if (notificationMenu.alpha < 0.3f)
        {
            RedrawNotifications();
        }
        else
        {
            TweenAlpha.Begin(notificationMenu.gameObject, 0.15f, 0);
        }
    }

    IEnumerator ChangeBlurTex()
    {
        // The capture waits for three end-of-frame points, and the menu fades in only once the
        // blurred texture is ready.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        GlobalGameObject.game.GetComponent<GenerateBlur>().Capture((tex) =>
        {
            notificationMenu.transform.FindDeepChild("Blur").GetComponent<UITexture>().mainTexture = tex;
            TweenAlpha.Begin(notificationMenu.gameObject, 0.15f, 1);
        });
    }

    private void RedrawNotifications()
    {
        // Opening the list marks notifications seen, and the blur coroutine starts before the rows
        // are rebuilt, so its capture runs frames later.
        GlobalGameObject.game.friNotiManager.SeenNotifications();
        StartCoroutine(ChangeBlurTex());

        //delete notification items
        UIGrid grid = notificationMenu.transform.Find("Scroller/Scroll View/Notifications").GetComponent<UIGrid>();
        // Only active children are destroyed; each row added below is activated, while inactive
        // children stay. Destroy takes effect at the end of the frame.
        foreach (Transform child in grid.transform)
        {
            if (child.gameObject.activeSelf)
            {
                Destroy(child.gameObject);
            }
        }

        LinkedList<NGuiNotification> notifications = GlobalGameObject.game.friNotiManager.Notifications;
        foreach (NGuiNotification notification in notifications)
        {
            Transform newItem = NGUITools.AddChild(grid.gameObject, this.notificationItem).transform;
            newItem.gameObject.SetActive(true);

            // A missing data object or sender field falls back to Unknown User and sprite avatar0;
            // otherwise the sprite name is avatar plus the senderAvatar number, so 3 gives
            // avatar3.
            newItem.Find("labels").Find("Name").GetComponent<UILabel>().text = notification.data != null && notification.data.Has("senderName") ? notification.data.GetString("senderName") : "Unknown User";
            Transform avatar = newItem.FindDeepChild("avatar");
            avatar.GetComponent<UISprite>().spriteName = notification.data != null && notification.data.Has("senderAvatar") ? "avatar" + notification.data.GetInt("senderAvatar") : "avatar0";
            AddProfileListener(avatar.GetComponent<UIButton>(), notification.relatedUser);

            UITable table = newItem.Find("Buttons").GetComponent<UITable>();

            UILabel description = newItem.Find("labels").Find("Description").GetComponent<UILabel>();

            if (GlobalGameObject.game.friNotiManager.onlineFriends.Contains(notification.relatedUser))
            {
                newItem.FindDeepChild("online").GetComponent<UISprite>().color = Color.green;
            }

            NotificationButton btn;
            // Gift and AskedForHelp rows get a gift button, and FriendRequest rows get accept and
            // refuse buttons; other types get no buttons and no description set here. Every button
            // holds the row's notification.
            switch (notification.type)
            {
                case NGuiNotification.NotiType.Gift:
                    btn = NGUITools.AddChild(table.gameObject, Resources.Load("NotificationButtons/gift") as GameObject).GetComponent<NotificationButton>();
                    btn.noti = notification;
                    description.text = string.Format(LocalizationManager.GetTermTranslation("GiftNotification2"), notification.data.GetString("amount"));
                    break;
                case NGuiNotification.NotiType.FriendRequest:
                    btn = NGUITools.AddChild(table.gameObject, Resources.Load("NotificationButtons/accept") as GameObject).GetComponent<NotificationButton>();
                    btn.noti = notification;
                    btn = NGUITools.AddChild(table.gameObject, Resources.Load("NotificationButtons/refuse") as GameObject).GetComponent<NotificationButton>();
                    btn.noti = notification;
                    description.text = LocalizationManager.GetTermTranslation("Sent you a friend request");
                    break;
                case NGuiNotification.NotiType.FriendAccept:
                    description.text = LocalizationManager.GetTermTranslation("Accepted your friend request");
                    break;
                case NGuiNotification.NotiType.AskedForHelp:
                    description.text = LocalizationManager.GetTermTranslation("Needs your help, send him a gift");
                    btn = NGUITools.AddChild(table.gameObject, Resources.Load("NotificationButtons/gift") as GameObject).GetComponent<NotificationButton>();
                    btn.noti = notification;
                    break;
            }
            description.text = UnityConstants.ConvertToNGUIArabicText(description.text);
            // Every row, whatever its type, ends with a delete button.
            btn = NGUITools.AddChild(table.gameObject, Resources.Load("NotificationButtons/delete") as GameObject).GetComponent<NotificationButton>();
            btn.noti = notification;

            // Enabling the UITable here, and the UIGrid after the loop, lets them lay out the
            // newly added children.
            table.enabled = true;
        }

        grid.GetComponent<UIGrid>().enabled = true;
    }

    private void AddProfileListener(UIButton btn, string id)
    {
        // The id is captured per row. Clicking the avatar runs the menu toggle to close the open
        // list, then loads that user's profile.
        btn.onClick.Add(new EventDelegate(() => {
            ShowHideNotificationMenu();
            menuManager.OpenUserProfile(id);
        }));
    }

    public void ClearNotifications()
    {
        // Rows and the local list are cleared only after the user confirms and the server call
        // succeeds; a failed call leaves both untouched.
        GlobalGameObject.game.PromptForConfirmation((conf) =>
        {
            if (conf)
            {
                NetworkLoadingBehaviour.Instance.StartLoading();
                GlobalGameObject.game.api.ClearNotifications(error =>
                {
                    NetworkLoadingBehaviour.Instance.EndLoading();

                    if (error != null)
                    {
                        GlobalGameObject.game.ShowMessage("Failed to clear notifications", null);
                    }
                    else
                    {
                        Transform grid = notificationMenu.transform.Find("Scroller/Scroll View/Notifications");
                        foreach (Transform child in grid)
                        {
                            if (child.gameObject.activeSelf)
                            {
                                Destroy(child.gameObject);
                            }
                        }

                        GlobalGameObject.game.friNotiManager.Notifications.Clear();
                    }
                });
            }
        }, null);
    }
}
