/*
 * Handles the buttons placed on each notification row: NGUI's OnClick dispatches by type to
 * opening the gift menu, accepting a friend, or deleting the notification. All buttons share one
 * static reference to the send-gift menu. Deleting and accepting call the server with the loading
 * indicator on and, on success, drop the notification from friNotiManager and destroy its row.
 */
using UnityEngine;

public class NotificationButton : MonoBehaviour {

    public enum NotificationButtonType
    {
        SendGift, FriendAccept, FriendRefuse, Delete
    }

    public NotificationButtonType type;
    public NGuiNotification noti;
    
    private static NGUISendGiftBehaviour sendBehaviour = null;

    void Awake()
    {
        // A destroyed menu compares equal to null in Unity, so it is looked up again;
        // FindGameObjectWithTag only finds active objects.
        if (sendBehaviour == null || sendBehaviour.gameObject.activeInHierarchy)
        {
            sendBehaviour = GameObject.FindGameObjectWithTag("SendGiftMenu").GetComponent<NGUISendGiftBehaviour>();
        }
    }

    void OnClick()
    {
        switch (type)
        {
            case NotificationButtonType.SendGift:
                SendGift();
                break;
            case NotificationButtonType.FriendAccept:
                FriendAccept();
                break;
            // Refusing a friend request only deletes the notification on the server.
            case NotificationButtonType.FriendRefuse:
                Delete();
                break;
            case NotificationButtonType.Delete:
                Delete();
                break;
        }
    }

    private void SendGift()
    {
        sendBehaviour.ShowSendGiftMenu(noti.relatedUser, noti.data != null && noti.data.Has("senderName") ? noti.data.GetString("senderName") : "Unknown User", noti.data != null && noti.data.Has("senderAvatar") ? noti.data.GetInt("senderAvatar") : 0);
    }

    private void FriendAccept()
    {
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.AcceptFriend(noti.relatedUser, response =>
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null)
            {
                GlobalGameObject.game.ShowMessage("Error adding friend", null);
            }
            else
            {
                // Other rows for the same user and type are removed as well, so duplicate requests
                // from that user disappear along with this one.
                RemoveSimilar();
                RemoveSelf();
                if (!GlobalGameObject.game.friNotiManager.friendIds.Contains(noti.relatedUser))
                {
                    GlobalGameObject.game.friNotiManager.AddFriends(noti.relatedUser);
                }
                GlobalGameObject.game.analyticsManager.AcceptedFriend(GlobalGameObject.game.experienceManager.Level);
            }
        });
    }

    private void FriendRefuse()
    {
        Delete();
    }

    private void Delete()
    {
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.DeleteNotification(noti.id, error =>
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (error != null)
            {
                GlobalGameObject.game.ShowMessage("Error deleting notification", null);
            }
            else
            {
                RemoveSelf();
            }
        });
    }

    public void RemoveSelf()
    {
        GlobalGameObject.game.friNotiManager.Notifications.Remove(noti);
        // Destroy is deferred to the end of the frame, so item.parent is still valid two lines
        // down, where re-enabling the grid lays out the remaining rows.
        Transform item = transform.parent.GetComponentInParents<UIDragScrollView>().transform;
        Destroy(item.gameObject);
        item.parent.GetComponent<UIGrid>().enabled = true;
    }

    private void RemoveSimilar()
    {
        NotificationButton[] buttons = transform.parent.GetComponentInParents<UIDragScrollView>().transform.parent.GetComponentsInChildren<NotificationButton>();
        foreach (NotificationButton btn in buttons)
        {
            // Buttons on this row share noti and are skipped; the caller removes this row itself.
            if(btn != null && btn.noti != noti && btn.noti.type == noti.type && btn.noti.relatedUser == noti.relatedUser)
            {
                btn.RemoveSelf();
            }
        }
    }
}
