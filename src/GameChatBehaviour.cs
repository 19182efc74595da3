/*
 * Shows a radial chat picker while the pointer is held down on the table, and sends the chosen
 * chat when the pointer is released. A press that begins on layer 9 fades the container in at the
 * pointer, and releasing fades it out. PackSelected moves the highlight to a pack; if the pack is
 * owned, it also fills and expands the outer ring with that pack's chat texts. ChatSelected
 * highlights one label, and ChatDeSelected starts a short delay before the chat is sent. The
 * methods coordinate through pressed, startedInTable, selectedPack and selectedChat, where -1
 * means nothing is selected.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameChatBehaviour : MonoBehaviour {

    private Camera uiCam;

    private Transform chatContainer;
    private Transform center;
    private Transform middle;
    private Transform outer;
    private Transform selection;

    private NGuiBehaviour nguiBehaviour;

    private bool pressed = false;

    private bool startedInTable = false;

    TweenAlpha containerTweener;

    IEnumerator deselectChatRoutine;
    public float fadeDuration = 0.15f;

    private int selectedPack = -1;
    private int selectedChat = -1;

    /// <summary>
    /// Holds the last pointer position, so InputPos still has a value after the mouse or touch is
    /// released.
    /// </summary>
    Vector3 lastInputPos = Vector3.zero;
    /// <summary>
    /// Return the current position of the pointer, of the last position of the pointer
    /// </summary>
    Vector3 InputPos
    {
        get
        {
            // The mouse takes priority over touch, and only the first touch is read. Each read
            // also refreshes the cached position.
            if (Input.GetMouseButton(0))
            {
                return lastInputPos = Input.mousePosition;
            }
            else if (Input.touchCount > 0)
            {
                return lastInputPos = Input.touches[0].position;
            }
            return lastInputPos;
        }
    }

    bool IsDown
    {
        get
        {
            if (uiCam != null)
            {
                // True while the pointer is held over a collider on layer 9 or 10. Only a press
                // that starts on layer 9 sets startedInTable, so a press that starts on layer 10
                // reports down but never opens the picker.
                if (Input.GetMouseButton(0) ||
                    (Input.touchCount == 1 && (Input.touches[0].phase == TouchPhase.Began || Input.touches[0].phase == TouchPhase.Stationary)))
                {
                        
                    Vector3 pos = InputPos;
                    Ray ray = uiCam.ScreenPointToRay(pos);

                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, 1000f, 1 << 9 | 1 << 10))
                    {
                        if(hit.collider.gameObject.layer == 9 && !pressed)
                        {
                            if(Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began))
                            {
                                startedInTable = true;
                            }
                        }

                        return true;
                    }
                }
            }
            return false;
        }
    }

    void Awake()
    {
        // Requires the camera to be a sibling under this object's parent, and requires an object
        // named "UI Root" in the scene.
        uiCam = transform.parent.GetComponentInChildren<Camera>();
        nguiBehaviour = GameObject.Find("UI Root").GetComponentInChildren<NGuiBehaviour>();

        // The child order is fixed: the container is child 0, and inside it are center, middle,
        // outer and selection at indices 0 to 3.
        chatContainer = transform.GetChild(0);
        center = chatContainer.GetChild(0);
        middle = chatContainer.GetChild(1);
        outer = chatContainer.GetChild(2);
        selection = chatContainer.GetChild(3);

        // Starts hidden by running the same fade-out and reset as a release.
        OnPressUp();
    }

    void Start()
    {
        // Expects children of middle named "Pack_<id>". The loop stops at the first child without
        // that prefix, so pack children must come before any other children.
        int count = middle.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = middle.GetChild(i);

            // So ugly...
            if (child.name.Split('_')[0] != "Pack")
            {
                return;
            }

            int packId = int.Parse(child.name.Split('_')[1]);

            // An unowned pack is greyed and shows its BuyIt child; an owned pack hides BuyIt.
            if(!GlobalGameObject.game.storeManager.ChatOwned.Contains(packId))
            {
                child.GetComponent<UISprite>().color = Color.gray;
                child.Find("BuyIt").gameObject.SetActive(true);
            }
            else
            {
                child.Find("BuyIt").gameObject.SetActive(false);
            }


        }
    }
    void Update()
    {
        if (!pressed)
        {
            if (IsDown)
            {
                // The picker opens only when the press began on the table. Holding the pointer and
                // sliding onto the table does not open it.
                if (startedInTable)
                {
                    pressed = true;
                    OnPressDown();
                }
            }
        }
        
        if(pressed)
        {
            // Closes when no mouse button is held and the touch count is not exactly 1. For
            // example, putting down a second finger also closes the picker.
            if (!Input.GetMouseButton(0) && (Input.touchCount != 1))
            {
                pressed = false;
                startedInTable = false;
                OnPressUp();
            }
        }
    }

    void OnPressDown()
    {
        // Each opening starts with no pack or chat selected.
        selectedPack = selectedChat = -1;
        // Assigning a Vector2 to the position sets z to 0.
        chatContainer.position = (Vector2)uiCam.ScreenToWorldPoint(InputPos);
        TweenAlpha.Begin(chatContainer.gameObject, fadeDuration, 1f);
    }

    void OnPressUp()
    {
        TweenAlpha containerTweener = TweenAlpha.Begin(chatContainer.gameObject, fadeDuration, 0f);

        // Replaces the whole callback list rather than adding to it, so callbacks from earlier
        // releases do not pile up. The reset puts outer back to 0.55 scale and invisible, ready
        // for the next PackSelected.
        containerTweener.onFinished = new List<EventDelegate>(new EventDelegate[] { new EventDelegate(delegate()
        {
            outer.GetComponent<UISprite>().alpha = 0;
            selection.GetComponent<UISprite>().alpha = 0;
            outer.localScale = Vector3.one * 0.55f;
        }) });
    }

    public void PackSelected(Transform pack)
    {
        // Pack transforms must be named "Pack_<id>" for int.Parse to succeed.
        int packId = int.Parse(pack.name.Split('_')[1]);
        bool packOwned = GlobalGameObject.game.storeManager.ChatOwned.Contains(packId);

        // First time selecting or not?
        if (selectedPack == -1)
        {
            // The first selection snaps the highlight onto the pack and fades it in. Later
            // selections slide it along the circle instead.
            selection.position = pack.position;
            TweenAlpha.Begin(selection.gameObject, fadeDuration, 1);
        }
        else
        {
            TweenCirclePosition.Begin(selection.gameObject, fadeDuration, pack.localPosition);
        }

        // Reselecting the current pack only moves the highlight, and skips the ring animation.
        if(selectedPack == packId)
        {
            return;
        }
        selectedPack = packId;

        if (packOwned)
        {
            TweenColor.Begin(selection.gameObject, fadeDuration, Color.white);
        }
        else
        {
            TweenColor.Begin(selection.gameObject, fadeDuration, Color.gray);
        }

        // Shrinks outer to 0.55. When the shrink finishes, the delegate fills the labels from
        // GameConstants.ChatValues and grows outer back to full size, but only for owned packs.
        TweenScale scaleTweener = TweenScale.Begin(outer.gameObject, fadeDuration, Vector3.one * 0.55f);
        EventDelegate del = null; // Required to prevent the closure's functionality from popping up
        del = new EventDelegate(delegate()
        {
            if (!packOwned)
            {
                outer.GetComponent<UISprite>().alpha = 0;
                return;
            }

            for (int i = 0; i < outer.childCount; i++)
            {
                outer.GetChild(i).GetComponent<UILabel>().text = GameConstants.ChatValues(packId, i);
            }

            outer.GetComponent<UISprite>().alpha = 1;

            // The delegate removes itself before replaying the tween forward; otherwise the grow
            // tween's finish would run it again.
            scaleTweener.RemoveOnFinished(del);
            scaleTweener.from = outer.localScale;
            scaleTweener.to = Vector3.one;
            scaleTweener.tweenFactor = 0;
            scaleTweener.PlayForward();
        });
        scaleTweener.AddOnFinished(del);
        
    }

    public void ChatSelected(Transform chat)
    {
        // A pending deselect means the pointer moved from one chat straight to another. Cancelling
        // it prevents the earlier chat from being sent, and its label is reset to white by looking
        // up "Chat_<selectedChat>" among the siblings.
        if(deselectChatRoutine != null)
        {
            StopCoroutine(deselectChatRoutine);
            Debug.Log(chat);
            Debug.Log(chat.parent);
            Debug.Log(chat.parent.FindChild("Chat_" + selectedChat));
            Debug.Log(chat.parent.FindChild("Chat_" + selectedChat).GetComponent<UILabel>());
            chat.parent.FindChild("Chat_" + selectedChat).GetComponent<UILabel>().color = Color.white;
        }

        chat.GetComponent<UILabel>().color = Color.yellow;
        // Chat transforms must be named "Chat_<id>".
        selectedChat = int.Parse(chat.name.Split('_')[1]);
    }

    public void ChatDeSelected(Transform chat)
    {
        // The routine is stored so that a following ChatSelected can stop it.
        StartCoroutine(deselectChatRoutine = DeselectChatRoutine(chat));
    }

    IEnumerator DeselectChatRoutine(Transform chat)
    {
        // This delay is the window in which ChatSelected can cancel the routine.
        yield return new WaitForSeconds(0.15f);
        chat.GetComponent<UILabel>().color = Color.white;

        // Sends only after release: the mouse is up, a pack and a chat are both selected, and
        // there are no touches or the first touch has ended.
        if (!Input.GetMouseButton(0) && selectedPack != -1 && selectedChat != -1)
        {
            if (Input.touchCount == 0
                || Input.touches[0].phase == TouchPhase.Ended)
            {
                SendChat(selectedPack, selectedChat);
            }
        }

        // Clears the selection whether or not a chat was sent.
        selectedChat = -1;
        deselectChatRoutine = null;
    }

    void SendChat(int packToSend, int chatToSend)
    {
        Debug.Log(packToSend + " " + chatToSend);
        // Shows the chat bubble at the south hand position.
        nguiBehaviour.ShowBubble(HandCardPosition.SOUTH, selectedPack, chatToSend);
    }

}
