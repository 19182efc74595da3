/*
 * Shows a blurred out-of-coins panel with three ways forward: watch a rewarded video, go to the
 * store, or ask friends for help. Awake keeps the first instance as the static singleton and
 * removes this component from any later one. Each action hides the panel by fading its alpha, and
 * the two navigation actions hand off to the shared MenuManager.
 */
using ArabicSupport;
using I2.Loc;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class NGUIOutOfCoinsBehaviour : MonoBehaviour
{
    private static NGUIOutOfCoinsBehaviour instance;
    public static NGUIOutOfCoinsBehaviour Instance
    {
        get
        {
            // With no instance registered this only logs an error and still returns null.
            if (!instance)
            {
                Debug.LogError("This shouldn't be called in this scenario");
            }
            return instance;
        }
    }

    private UIPanel panel;

    public MenuManager menuManager;
    public NGUIFriendBehaviour friendBehaviour;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (this != instance)
        {
            // Destroy(this) removes only this component; the duplicate's GameObject stays.
            Destroy(this);
        }
        else
        {
            panel = GetComponent<UIPanel>();
        }
    }

    public void Show()
    {
        GlobalGameObject.game.blurGenerator.Capture((tex) =>
        {
            transform.Find("Blur").GetComponent<UITexture>().mainTexture = tex;
            TweenAlpha.Begin(panel.gameObject, 0.15f, 1);
        });
    }

    public void Hide()
    {
        TweenAlpha.Begin(panel.gameObject, 0.15f, 0);
    }

    public void WatchVideo()
    {
        NetworkLoadingBehaviour.Instance.StartLoading();

        // The loading indicator stays on through the ad and the bonus claim, and is turned off in
        // whichever callback ends the flow.
        GlobalGameObject.game.adColonyManager.ShowRewardedAd((success) =>
        {
            if (success)
            {
                GlobalGameObject.game.api.ClaimVideoBonus(response =>
                {
                    NetworkLoadingBehaviour.Instance.EndLoading();
                    if (response.error == null)
                    {
                        GlobalGameObject.game.moneyManager.Money = response.user.money;
                        // The balance comes from the server's reply, while the 200 in the message
                        // is fixed text and is not read from the reply.
                        GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(string.Format(LocalizationManager.GetTermTranslation("Congrats, You've been rewarded {0} coins"), 200)), null);
                    }
                    else
                    {
                        GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(LocalizationManager.GetTermTranslation("Error loading reward video")), null);
                    }
                });
                // The panel hides before the claim answers; the message follows the claim's answer.
                Hide();
            }
            else
            {
                GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(LocalizationManager.GetTermTranslation("Error loading reward video")), null);
                NetworkLoadingBehaviour.Instance.EndLoading();
            }
        });
    }

    public void BuyCoins()
    {
        Hide();
        menuManager.OpenStoreMenu();
    }

    public void AskForHelp()
    {
        Hide();
        // Uses the same close-then-open chain as MenuManager.ChangeMenu with the main menu as the
        // target, and also opens the friend panel once that menu opens.
        menuManager.CurrentMenu.Close(()=> {
            menuManager.CurrentMenu.Open(null);
            friendBehaviour.Show(true, true);
        });
        menuManager.CurrentMenu = menuManager.MainMenu;
    }
}
