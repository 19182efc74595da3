/*
 * Switches a store item among Free, Owned and Active by showing only the matching button under
 * Buttons and renaming the item "2Free n", "1Owned n" or "0Active n" while keeping its number. The
 * instance methods are button handlers. MakeOwned and MakeActive dispatch on the grid name.
 * Purchases other than the rewarded video ask for confirmation, call the server API, copy the
 * returned user fields into the store and money managers, save, and report analytics. A loading
 * overlay is started before each request and ended in its callback.
 */
using UnityEngine;

public class NGUIStorePurchaseBehaviour : MonoBehaviour
{
    public static void MakeItemFree(Transform item)
    {
        MakeItem(item, "Free", "2Free");
    }

    public static void MakeItemOwned(Transform item)
    {
        MakeItem(item, "Owned", "1Owned");
    }

    public static void MakeItemActive(Transform item)
    {
        MakeItem(item, "Active", "0Active");
    }

    private static void DisableAllItemButtons(Transform item)
    {
        Transform bts = item.Find("Buttons");
        foreach(Transform child in bts) {
            child.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every button, then renames the item while keeping its index. For example, "2Free 3"
    /// passed to MakeItemOwned becomes "1Owned 3" with only the Owned button visible; the grid
    /// screen finds items again through these names.
    /// </summary>
    private static void MakeItem(Transform item, string type, string name)
    {
        DisableAllItemButtons(item);

        item.gameObject.name = name + ' ' + GetIndex(item);
        Transform bts = item.Find("Buttons");
        bts.Find(type).gameObject.SetActive(true);
    }

    private static int GetIndex(Transform item)
    {
        // The name must contain a space followed by an integer, or the parse throws.
        return int.Parse(item.gameObject.name.Split(' ')[1]);
    }

    private static int GetPrice(Transform item)
    {
        // Reads the first child of the first descendant named Free. A label showing "Free" counts
        // as price 0, so free items reach analytics at 0; any other text must be an integer.
        string priceStr = item.FindDeepChild("Free").GetChild(0).GetComponent<UILabel>().text;
        return priceStr == "Free" ? 0 : int.Parse(priceStr);
    }

    public void MakeFree(Transform item, string type)
    {

    }

    /// <summary>
    /// The type is the item's grid name; packs and unknown grids do nothing here, and each purchase
    /// runs only after the player confirms.
    /// </summary>
    public void MakeOwned(Transform item, string type)
    {
        Debug.Log("awdawdaw " + type);
        switch (type) {
            case "ChatGrid":
                GlobalGameObject.game.PromptForConfirmation((bool confirmed) => {
                    if (confirmed) {MakeChatOwned(item); }
                });
                break;
            case "CardsGrid":
                GlobalGameObject.game.PromptForConfirmation((bool confirmed) => {
                    if (confirmed) { MakeCardsOwned(item); }
                });
                break;
            case "AvatarsGrid":
                GlobalGameObject.game.PromptForConfirmation((bool confirmed) => {
                    if (confirmed) { MakeAvatarsOwned(item); }
                });
                break;
        }
    }

    public void MakeActive(Transform item, string type)
    {
        // Chat has no active state. Cards switch locally with no request, avatars are set on the
        // server, and packs are bought after confirmation.
        switch (type) {
            case "ChatGrid":
                break;
            case "CardsGrid":
                MakeCardsActive(item);
                break;
            case "AvatarsGrid":
                MakeAvatarsActive(item);
                break;
            case "PacksGrid":
                GlobalGameObject.game.PromptForConfirmation((bool confirmed) => {
                    if (confirmed) { MakePacksActive(item); }
                });
                break;
        }
    }

    public void BuyIAP(string id)
    {
        // An id of "0" plays a rewarded ad; the loading overlay is ended on every path, whether
        // the ad, claim or error message came first.
        if (id == "0") { // Free Video
            NetworkLoadingBehaviour.Instance.StartLoading();
            GlobalGameObject.game.adColonyManager.ShowRewardedAd((bool success) => {
                if (success) {
                    GlobalGameObject.game.api.ClaimVideoBonus((response) => {
                        NetworkLoadingBehaviour.Instance.EndLoading();
                        if (response.error == null) {
                            GlobalGameObject.game.moneyManager.Money = response.user.money;                            
                            // Shown once the server has credited the claim. The amount shown is
                            // fixed at 200.
                            GlobalGameObject.game.ShowMessage(ArabicSupport.ArabicFixer.Fix(string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Congrats, You've been rewarded {0} coins"), 200)));
                        } else {
                            GlobalGameObject.game.ShowMessage(ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("Error loading reward video")));
                        }
                    });
                } else {
                    GlobalGameObject.game.ShowMessage(ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("Error loading reward video")));
                    NetworkLoadingBehaviour.Instance.EndLoading();
                }
            });
        } else {
            GlobalGameObject.game.PromptForConfirmation((confirmed) => {
                if (confirmed) {
                    NetworkLoadingBehaviour.Instance.StartLoading();
                    // Coin ids are offset by one, so "1" buys product 0; a non-numeric id throws
                    // here. BoughtIAP is recorded as soon as the purchase starts, without waiting
                    // for its result.
                    IAPManager.Instance.BuyCoins(int.Parse(id) - 1, (success) => {
                        if (!success) {
                            GlobalGameObject.game.ShowMessage("Error while processing purchase");
                        }
                        NetworkLoadingBehaviour.Instance.EndLoading();
                    });
                    GlobalGameObject.game.analyticsManager.BoughtIAP();
                }
            });
        }
    }

    public void ChangeName(string newName)
    {
        // Trims and shapes the text before the emptiness check, so an all-space name is rejected
        // before any request.
        newName = ArabicSupport.ArabicFixer.Fix(newName.Trim());
        if (newName.Length == 0) {
            GlobalGameObject.game.ShowMessage("Name can't be blank");
            return;
        }

        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.ChangeName(newName, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null) {
                GlobalGameObject.game.ShowMessage("Error updating name, please check you internet connection");
                Debug.Log("ERROR: " + response.error.message);
            } else {
                // A successful rename also copies the server's active packs and saves everything
                // locally.
                GlobalGameObject.game.storeManager.PacksActive = response.user.packsActive;
                GlobalGameObject.game.userName = response.user.name;
                GlobalGameObject.game.Save();
            }
        });
    }

    private void MakeChatOwned(Transform item)
    {
        int id = GetIndex(item);
        // The price is read before the request, and the old balance before it is overwritten, so
        // analytics gets the balance and price as they were before the purchase; server errors are
        // only logged.
        var price = GetPrice(item);
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.BuyChat(id, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null) {
                Debug.Log("ERROR: " + response.error.message);
            } else {
                GlobalGameObject.game.storeManager.ChatOwned = response.user.chatOwned;
                int oldMoney = GlobalGameObject.game.moneyManager.Money;
                GlobalGameObject.game.moneyManager.Money = response.user.money;
                GlobalGameObject.game.analyticsManager.BoughtItem(id, oldMoney, price, UnityAnalyticsIntegration.ItemType.Chat);
                GlobalGameObject.game.Save();
                SoundManager.PlaySFX("BuyItem");
            }
        });
    }

    private void MakeCardsOwned(Transform item)
    {
        int id = GetIndex(item);
        var price = GetPrice(item);
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.BuyCards(id, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null) {
                Debug.Log("ERROR: " + response.error.message);
            } else {
                // A bought card becomes the active card, and the server's free-card count replaces
                // the local one.
                GlobalGameObject.game.storeManager.CardsOwned = response.user.cardsOwned;
                GlobalGameObject.game.storeManager.CardIndex = id;
                int oldMoney = GlobalGameObject.game.moneyManager.Money;
                GlobalGameObject.game.moneyManager.Money = response.user.money;
                GlobalGameObject.game.storeManager.FreeCards = response.user.freeCards;
                GlobalGameObject.game.Save();
                GlobalGameObject.game.analyticsManager.BoughtItem(id, oldMoney, price, UnityAnalyticsIntegration.ItemType.Cards);
                SoundManager.PlaySFX("BuyItem");
            }
        });
    }

    private void MakeAvatarsOwned(Transform item)
    {
        int id = GetIndex(item);
        var price = GetPrice(item);
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.BuyAvatar(id, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null) {
                Debug.Log("ERROR: " + response.error.message);
            } else {
                // As with cards, the bought avatar becomes active, and the server's free-avatar
                // count replaces the local one.
                GlobalGameObject.game.storeManager.AvatarsOwned = response.user.avatarsOwned;
                GlobalGameObject.game.storeManager.FreeAvatar = response.user.freeAvatar;
                GlobalGameObject.game.storeManager.AvatarIndex = id;
                int oldMoney = GlobalGameObject.game.moneyManager.Money;
                GlobalGameObject.game.moneyManager.Money = response.user.money;
                GlobalGameObject.game.Save();
                GlobalGameObject.game.analyticsManager.BoughtItem(id, oldMoney, price, UnityAnalyticsIntegration.ItemType.Avatar);
                SoundManager.PlaySFX("BuyItem");
            }
        });
    }

    private void MakeCardsActive(Transform item)
    {
        int id = GetIndex(item);
        // Only local state changes and is saved; no server call is made for the card choice.
        GlobalGameObject.game.storeManager.CardIndex = id;
        GlobalGameObject.game.Save();
    }

    private void MakeAvatarsActive(Transform item)
    {
        int id = GetIndex(item);
        NetworkLoadingBehaviour.Instance.StartLoading();
        // The active avatar comes from the server's reply, not from the clicked index. Error code
        // 0 gets its own ownership message.
        GlobalGameObject.game.api.SetActiveAvatar(id, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error == null) {
                GlobalGameObject.game.storeManager.AvatarIndex = response.user.activeAvatar;
                GlobalGameObject.game.Save();
            } else if (response.error.code == 0) {
                GlobalGameObject.game.ShowMessage("You don't own this avatar");
            } else {
                GlobalGameObject.game.ShowMessage("Failed to set avatar");
            }
        });
    }

    private void MakePacksActive(Transform item)
    {
        int id = GetIndex(item);
        var price = GetPrice(item);
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.BuyPack(id, (response) => {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error != null) {
                Debug.Log("ERROR: " + response.error.message);
            } else {
                // The item is switched to Active as soon as the server confirms. The reply then
                // refreshes packs, free offers, both booster dates and the balance.
                MakeItemActive(item);
                GlobalGameObject.game.storeManager.PacksActive = response.user.packsActive;
                GlobalGameObject.game.storeManager.FreeAvatar = response.user.freeAvatar;
                GlobalGameObject.game.storeManager.FreeCards = response.user.freeCards;
                GlobalGameObject.game.storeManager.BoosterDate = response.user.boosterDate;
                GlobalGameObject.game.storeManager.MoneyBoosterDate = response.user.moneyBoosterDate;
                int oldMoney = GlobalGameObject.game.moneyManager.Money;
                GlobalGameObject.game.moneyManager.Money = response.user.money;
                GlobalGameObject.game.Save();

                // Packs 4 to 6 register their notification with MoneyBoosterDate and all others
                // with BoosterDate; for example, pack 5 uses the money booster date.
                GlobalGameObject.game.localNotiManager.RegisterPack(id, id > 3 && id <= 6 ? GlobalGameObject.game.storeManager.MoneyBoosterDate : GlobalGameObject.game.storeManager.BoosterDate);
                GlobalGameObject.game.analyticsManager.BoughtItem(id, oldMoney, price, UnityAnalyticsIntegration.ItemType.Pack);
                SoundManager.PlaySFX("OpenPack");
            }
        });
    }
}
