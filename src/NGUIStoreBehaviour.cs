/*
 * Runs a tabbed store screen whose scroll view holds one grid per tab, selected by child order 0
 * to 4. Each grid item is named "<state> <index>" and has a Buttons child whose Free, Owned or
 * Active button shows its state. Every frame, Update polls the money manager and the store
 * manager. A balance change re-checks which price buttons are affordable. A newer store-manager
 * timestamp rebuilds every item's state, reapplies free-item offers and restarts pack timers.
 * Reset must run before any tab is shown, because it caches the UIScrollView that
 * SelectCurrentGrid uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NGUIStoreBehaviour : NGUIMenuBehaviour
{
    public GameObject scrollView;
    public GameObject[] ButtonControlsSelection;
    public UILabel moneyLabel;
    public UIPanel popupContainer;
    public UILabel popupTitle;
    public UILabel popupDescription;
    public Transform popupButtons;
    public Transform popupSpecificContainers;
    public UIPanel changeNameContainer;

    public UIInput changeNameInput;

    public float popupSpeed = 0.2f;

    private GameObject currentGrid;
    private UIGrid grid;
    private UICenterOnChild centerOnChildComp;

    private UIScrollView mScrollView;

    /// <summary>
    /// Starts at a value the real balance is unlikely to equal, so the first Update fills the money
    /// label and sets the buttons.
    /// </summary>
    private int lastMoney = -1000;
    /// <summary>
    /// Starts one hour in the past, so the first Update rebuilds the grids if the store manager has
    /// a later lastUpdate.
    /// </summary>
    private DateTime lastStoreMgrUpdate = DateTime.Now.Subtract(new TimeSpan(1, 0, 0));

    /// <summary>
    /// Holds the real prices of items whose labels MakeFreeAvatars and MakeFreeCards replaced with
    /// "Free", indexed by item index; null means there is nothing to restore, and Update checks
    /// that before calling RemoveFree*.
    /// </summary>
    private int[] avatarPrices = null;
    private int[] cardsPrices = null;

    /// <summary>
    /// Shortens numeric Free prices for display by hiding the raw price label and showing displayP
    /// instead; float division keeps fractions, so 2500 shows "2.5k", 1500000 shows "1.5m" and 999
    /// stays "999".
    /// </summary>
    void Awake()
    {
        foreach(Transform grid in scrollView.transform) {
            foreach(Transform item in grid) {
                var freePrice = item.FindChild("Buttons/Free/price");
                float price = 0;
                if (freePrice != null && float.TryParse(freePrice.GetComponent<UILabel>().text, out price)) {
                    var freePriceDisplay = item.FindChild("Buttons/Free/displayP").GetComponent<UILabel>();
                    freePriceDisplay.gameObject.SetActive(true);
                    freePrice.gameObject.SetActive(false);
                    if (price >= 1000000) {
                        freePriceDisplay.text = price / 1000000 + "m";
                    } else if (price >= 1000) {
                        freePriceDisplay.text = price / 1000 + "k";
                    } else {
                        freePriceDisplay.text = price + string.Empty;
                    }
                }
            }
        }
    }

	void Update()
	{
        // Affordability and the label are recomputed only when the balance changes, not every
        // frame.
        if (GlobalGameObject.game.moneyManager.Money != lastMoney) {
            DisableUnavailableMoney();
            DisableUnavailablePacks();
            moneyLabel.text = GlobalGameObject.game.moneyManager.Money + string.Empty;
            lastMoney = GlobalGameObject.game.moneyManager.Money;
        }

        // ResetAllGrids first puts every item back into the "2Free n" state that
        // InitializeGridItems searches for. The labels still read "Free" from the last offer, so
        // RemoveFree* restores the saved prices before the offers are reapplied. Packs are checked
        // after money, so an unavailable pack stays disabled even when affordable.
        if (GlobalGameObject.game.storeManager.lastUpdate > lastStoreMgrUpdate) {
            ResetAllGrids();
            if (avatarPrices != null) { RemoveFreeAvatars(); }
            if (cardsPrices != null) { RemoveFreeCards(); }
            InitializeGridItems();
            if (GlobalGameObject.game.storeManager.FreeAvatar > 0) { MakeFreeAvatars(); }
            if (GlobalGameObject.game.storeManager.FreeCards > 0) { MakeFreeCards(); }
            DisableUnavailableMoney();
            DisableUnavailablePacks();
            ResetCountdownTimers();

            lastStoreMgrUpdate = GlobalGameObject.game.storeManager.lastUpdate;
        }
	}

    private void MakeFreeAvatars()
    {
        // The price array is sized to half the grid's UIButton count, so every item index must
        // stay below that.
        UIButton[] cells = scrollView.transform.FindChild("AvatarsGrid").GetComponentsInChildren<UIButton>(true);
        avatarPrices = new int[cells.Length / 2];
        foreach (UIButton btn in cells) {
            int price;
            // A button sits under Buttons under the item, so parent.parent is the item, and the
            // number after the space in its name is the index.
            int index = int.Parse(btn.transform.parent.parent.name.Split(' ')[1]);
            if (btn.name == "Free" && int.TryParse(btn.transform.GetComponentsInChildren<UILabel>(true)[0].text, out price)) {
                // A FreeAvatar of 1 frees items priced up to tier 0, and 2 frees items up to tier
                // 1; any other value frees nothing. Freed labels read "Free", which fails the int
                // parse in DisableUnavailableMoney, so those buttons stay enabled.
                if (((GlobalGameObject.game.storeManager.FreeAvatar == 1) && (price <= GameConstants.avatarTiers[0])) ||
                    ((GlobalGameObject.game.storeManager.FreeAvatar == 2) && (price <= GameConstants.avatarTiers[1]))) {
                         avatarPrices[index] = price;
                         btn.transform.GetComponentsInChildren<UILabel>(true)[0].text = "Free";
                         btn.isEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Same as MakeFreeAvatars, but it uses FreeCards and cardsTiers on the cards grid.
    /// </summary>
    private void MakeFreeCards()
    {
        UIButton[] cells = scrollView.transform.FindChild("CardsGrid").GetComponentsInChildren<UIButton>(true);
        cardsPrices = new int[cells.Length / 2];
        foreach (UIButton btn in cells) {
            int price;
            int index = int.Parse(btn.transform.parent.parent.name.Split(' ')[1]);
            if (btn.name == "Free" && int.TryParse(btn.transform.GetComponentsInChildren<UILabel>(true)[0].text, out price)) {
                if (((GlobalGameObject.game.storeManager.FreeCards == 1) && (price <= GameConstants.cardsTiers[0])) ||
                    ((GlobalGameObject.game.storeManager.FreeCards == 2) && (price <= GameConstants.cardsTiers[1]))) {
                         cardsPrices[index] = price;
                         btn.transform.GetComponentsInChildren<UILabel>(true)[0].text = "Free";
                         btn.isEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Only labels that still read "Free" get their saved price back; the array is then cleared, so
    /// Update won't restore twice.
    /// </summary>
    private void RemoveFreeAvatars()
    {
        UIButton[] cells = scrollView.transform.FindChild("AvatarsGrid").GetComponentsInChildren<UIButton>(true);
        foreach (UIButton btn in cells) {
            int index = int.Parse(btn.transform.parent.parent.name.Split(' ')[1]);
            if (btn.name == "Free" && btn.transform.GetComponentsInChildren<UILabel>(true)[0].text == "Free") {
                btn.transform.GetComponentsInChildren<UILabel>(true)[0].text = avatarPrices[index] + string.Empty;
            }
        }
        avatarPrices = null;
    }

    private void RemoveFreeCards()
    {
        UIButton[] cells = scrollView.transform.FindChild("CardsGrid").GetComponentsInChildren<UIButton>(true);
        foreach (UIButton btn in cells) {
            int index = int.Parse(btn.transform.parent.parent.name.Split(' ')[1]);
            if (btn.name == "Free" && btn.transform.GetComponentsInChildren<UILabel>(true)[0].text == "Free") {
                btn.transform.GetComponentsInChildren<UILabel>(true)[0].text = cardsPrices[index] + string.Empty;
            }
        }
        cardsPrices = null;
    }

    private void DisableUnavailableMoney()
    {
        // Covers every grid; only Free buttons with a numeric price are touched, enabled exactly
        // when the price is within the current balance.
        UIButton[] cells = scrollView.GetComponentsInChildren<UIButton>(true);
        foreach (UIButton btn in cells) {
            int price;
            if (btn.name == "Free" && int.TryParse(btn.transform.GetComponentsInChildren<UILabel>(true)[0].text, out price)) {
                btn.isEnabled = price <= GlobalGameObject.game.moneyManager.Money;
            }
        }
    }

    /// <summary>
    /// This method only disables buttons. Re-enabling comes from DisableUnavailableMoney, which
    /// must run first.
    /// </summary>
    private void DisableUnavailablePacks()
    {
        UIButton[] cells = scrollView.transform.Find("PacksGrid").GetComponentsInChildren<UIButton>(true);
        foreach (UIButton btn in cells) {
            int index = int.Parse(btn.transform.parent.parent.name.Split(' ')[1]);
            if (btn.name == "Free" && !GlobalGameObject.game.storeManager.IsPackAvailable(index)) {
                btn.isEnabled = false;
            }
        }
    }

    private void ResetCountdownTimers()
    {
        CountdownTimer[] timers = scrollView.transform.Find("PacksGrid").GetComponentsInChildren<CountdownTimer>(true);
        foreach (CountdownTimer timer in timers) {
            // A timer sits directly under its item, so its parent's name supplies the pack index;
            // a null date from the store manager stops the timer.
            int index = int.Parse(timer.transform.parent.name.Split(' ')[1]);
            var date = GlobalGameObject.game.storeManager.GetPackTimer(index);
            if (date != null) {
                timer.StartCountdown(date.Value);
            } else {
                timer.Stop();
            }
        }
    }

    private void DisableAllScrollViewElements()
    {
        foreach (Transform grid in scrollView.transform) {
            grid.gameObject.SetActive(false);
        }
    }

    private void DisableAllSelections()
    {
        foreach (GameObject selection in ButtonControlsSelection) {
            selection.SetActive(false);
        }
    }

    public void ShowCurrency()
    {
        SelectCurrentGrid(0);
    }

    public void ShowChat()
    {
        SelectCurrentGrid(1);
    }

    public void ShowCards()
    {
        SelectCurrentGrid(2);
    }

    public void ShowAvatars()
    {
        SelectCurrentGrid(3);
    }

    public void ShowPacks()
    {
        SelectCurrentGrid(4);
    }

    /// <summary>
    /// The index selects both the scroll-view child and the matching selection highlight, so both
    /// lists must share one order. The cached grid and centerOnChildComp are what PressNext and
    /// PressPrev work on.
    /// </summary>
    private void SelectCurrentGrid(int index)
    {
        DisableAllScrollViewElements();
        DisableAllSelections();

        currentGrid = scrollView.transform.GetChild(index).gameObject;
        currentGrid.SetActive(true);
        ButtonControlsSelection[index].SetActive(true);

        grid = currentGrid.GetComponent<UIGrid>();
        centerOnChildComp = currentGrid.GetComponent<UICenterOnChild>();

        mScrollView.ResetPosition();
        grid.Reposition();
    }

    /// <summary>
    /// Renames each item to "2Free n" with its Free button shown; the currency grid is never reset.
    /// </summary>
    private void ResetGrid(string name)
    {        
        Transform tr = scrollView.transform.Find(name);
        for (int i = 0; i < tr.childCount; i++) {
            NGUIStorePurchaseBehaviour.MakeItemFree(tr.GetChild(i));
        }
    }

    private void ResetAllGrids()
    {
        ResetGrid("ChatGrid");
        ResetGrid("CardsGrid");
        ResetGrid("AvatarsGrid");
        ResetGrid("PacksGrid");
    }

    /// <summary>
    /// Every lookup is by "2Free n", which relies on ResetAllGrids having run first. Owned items
    /// become "1Owned n", so the active card and avatar are then found under that prefix.
    /// </summary>
    private void InitializeGridItems()
    {
        GameStoreManager mgr = GlobalGameObject.game.storeManager;
        Transform tr = scrollView.transform.Find("ChatGrid");
        foreach(int chat in mgr.ChatOwned) {
            NGUIStorePurchaseBehaviour.MakeItemOwned(tr.FindChild("2Free " + chat));
        }

        tr = scrollView.transform.Find("CardsGrid");
        foreach (int card in mgr.CardsOwned) {
            Debug.Log("Wee " + card);
            NGUIStorePurchaseBehaviour.MakeItemOwned(tr.FindChild("2Free " + card));
        }
        Debug.Log("beeeee "+ mgr.CardIndex);

        // If the saved card index isn't owned, the first owned card becomes active, so CardsOwned
        // needs at least one entry; avatars have no such fallback.
        if (tr.FindChild("1Owned " + mgr.CardIndex) == null) {
            mgr.CardIndex = mgr.CardsOwned[0];
        }
        NGUIStorePurchaseBehaviour.MakeItemActive(tr.FindChild("1Owned " + mgr.CardIndex));

        tr = scrollView.transform.Find("AvatarsGrid");
        foreach(int avatar in mgr.AvatarsOwned) {
            NGUIStorePurchaseBehaviour.MakeItemOwned(tr.FindChild("2Free " + avatar));
        }
        NGUIStorePurchaseBehaviour.MakeItemActive(tr.FindChild("1Owned " + mgr.AvatarIndex));

        tr = scrollView.transform.Find("PacksGrid");
        // Pack 0 is shown as Owned, and every other active pack as Active.
        foreach(int pack in mgr.PacksActive) {
            if (pack == 0) {
                NGUIStorePurchaseBehaviour.MakeItemOwned(tr.FindChild("2Free " + pack));
            } else {
                NGUIStorePurchaseBehaviour.MakeItemActive(tr.FindChild("2Free " + pack));
            }
        }
    }

    /// <summary>
    /// The item's parent grid name picks which specific container to show, and the item's Bg sprite
    /// is copied into it. The item's Buttons subtree is cloned into the popup at 1.5 times its
    /// scale, so the same button handlers work from inside the popup.
    /// </summary>
    public void OpenPopup(Transform item, string title, string description, string[] chats = null)
    {
        string gridname = item.parent.name;
        popupContainer.alpha = 0;
        popupContainer.gameObject.SetActive(true);
        popupDescription.text = description;
        popupTitle.text = title;

        // Hide all
        for (int i = 0; i < popupSpecificContainers.childCount; i++) {
            popupSpecificContainers.GetChild(i).gameObject.SetActive(false);
        }

        // Show correct specific container
        Transform specificContainer = popupSpecificContainers.FindChild(gridname);
        specificContainer.gameObject.SetActive(true);

        var sprite = specificContainer.FindDeepChild("Sprite");
        if (sprite != null) {
            sprite.GetComponent<UISprite>().spriteName = item.FindDeepChild("Bg").GetComponent<UISprite>().spriteName;
        }

        // Set buttons (destroy old ones)
        if (popupButtons.childCount > 0) {
            // Destroy takes effect at the end of the frame, and only the first child is removed,
            // so one clone at a time is expected here.
            Destroy(popupButtons.GetChild(0).gameObject);
        }
        Transform btns = Transform.Instantiate(item.FindChild("Buttons")) as Transform;
        btns.parent = popupButtons;
        btns.localPosition = Vector3.zero;
        btns.localScale = Vector3.one * 1.5f;

        // Set close button to close the panel
        UIButton activeBtn = btns.GetComponentInChildren<UIButton>();
        EventDelegate closeDelegate = null;
        // The delegate removes itself after closing, so clicking the cloned button never leaves
        // stacked close handlers; it is attached only when the clone has a UIButton.
        closeDelegate = new EventDelegate(() => {
            ClosePopup();
            activeBtn.onClick.Remove(closeDelegate);
        });
        if (activeBtn != null) {
            activeBtn.onClick.Add(closeDelegate);
        }

        switch(gridname) {
            case "ChatGrid":
                UILabel[] popupChat = popupSpecificContainers.FindChild("ChatGrid").FindChild("chats").GetComponentsInChildren<UILabel>();
                int index = int.Parse(item.name.Split(' ')[1]);
                // Fills exactly eight labels, so the popup's chats container needs at least eight
                // UILabels.
                for (int i = 0; i < 8; i++) {
                    popupChat[i].text = GameConstants.ChatValues(index, i);
                }
                break;
            case "CardsGrid":
                // The prefix is the text before '-' in the item's sprite name; for example, Bg
                // sprite "deck-back" and a card sprite named "ace" give "deck-ace".
                string prefix = item.FindDeepChild("Bg").GetComponent<UISprite>().spriteName.Split('-')[0];
                var cards = popupSpecificContainers.FindChild("CardsGrid").FindChild("Cards").GetComponentsInChildren<UISprite>();
                foreach (UISprite card in cards) {
                    card.spriteName = prefix + "-" + card.name;
                }
                break;
        }

        // Alpha was set to 0 before the panel was activated, so the popup fades in from
        // transparent instead of flashing.
        TweenAlpha.Begin(popupContainer.gameObject, popupSpeed, 1);
    }

    public void ClosePopup()
    {
        // The panel is deactivated only when the fade-out finishes. The handler removes itself, so
        // later fade-ins on the same tween component won't hide the panel.
        TweenAlpha tweener = TweenAlpha.Begin(popupContainer.gameObject, popupSpeed, 0);
        EventDelegate d = null;
        d = new EventDelegate(() => {
            popupContainer.gameObject.SetActive(false);
            tweener.RemoveOnFinished(d);
        });
        tweener.AddOnFinished(d);
    }

    public void OpenChangeName()
    {
        changeNameContainer.alpha = 0;
        changeNameContainer.gameObject.SetActive(true);
        changeNameInput.value = string.Empty;

        TweenAlpha.Begin(changeNameContainer.gameObject, popupSpeed, 1);
    }

    public void CloseChangeName()
    {
        TweenAlpha tweener = TweenAlpha.Begin(changeNameContainer.gameObject, popupSpeed, 0);
        EventDelegate d = null;
        d = new EventDelegate(() => {
            changeNameContainer.gameObject.SetActive(false);
            tweener.RemoveOnFinished(d);
        });
        tweener.AddOnFinished(d);
    }

    public void GoToMainMenu()
    {
        menuManager.OpenMainMenu();
    }

    /// <summary>
    /// Recenter first so centeredObject reflects the current position. The move happens only while
    /// the new index is below count - 2; with 10 children, Next stops at index 7.
    /// </summary>
    public void PressNext()
    {
        centerOnChildComp.Recenter();
        int index = grid.GetIndex(centerOnChildComp.centeredObject.transform);
        index++;
        if (index < grid.GetChildList().Count - 2) {
            centerOnChildComp.CenterOn(grid.GetChild(index));
        }
    }

    public void PressPrev()
    {
        centerOnChildComp.Recenter();
        int index = grid.GetIndex(centerOnChildComp.centeredObject.transform);
        index--;
        // The mirror of PressNext: with the index required to stay above 1, children 0 and 1 are
        // never centered by this button.
        if (index > 1) {
            centerOnChildComp.CenterOn(grid.GetChild(index));
        }
    }

    /// <summary>
    /// Other code can set this before Reset to open a specific tab; Reset uses it once and sets it
    /// back to -1.
    /// </summary>
    [HideInInspector] public int customGridIndex = -1;

    protected override void Reset()
    {
        // The scroll view must be cached before any SelectCurrentGrid call, because that method
        // resets its position.
        mScrollView = scrollView.GetComponent<UIScrollView>();
        ResetAllGrids();
        InitializeGridItems();
        if (customGridIndex < 0) {
            ShowCurrency();
        } else {
            SelectCurrentGrid(customGridIndex);
            customGridIndex = -1;
        }
    }
}
