/*
 * Lets the player pick a share of their coins with a slider and send it as a gift to another user.
 * ShowSendGiftMenu stores the receiver and the balance at that moment, resets the slider and fades
 * the panel in over a blur capture. The slider's value times that stored balance gives both the
 * amount shown and the amount sent.
 */
using ArabicSupport;
using I2.Loc;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class NGUISendGiftBehaviour : MonoBehaviour
{
    public UIPanel sendMenuGift;
    public UISlider uiSlider;
    public UILabel moneyLabel;
    public UILabel totalMoneyLabel;

    private int maxMoney,value,index;
    private string receiverId;
    private bool sending;

    public void ShowSendGiftMenu(string receiverId, string receiverName, int receiverAvatar)
    {
        this.receiverId = receiverId;
        transform.FindDeepChild("avatar").GetComponent<UISprite>().spriteName = "avatar" + receiverAvatar;
        transform.FindDeepChild("name").GetComponent<UILabel>().text = receiverName;
        maxMoney = GlobalGameObject.game.moneyManager.Money;
        totalMoneyLabel.text = maxMoney + string.Empty;
        // The slider starts at one tenth, so with 500 coins the label reads 50.
        uiSlider.value = 0.1f;
        ChangeMoneyLabel();
        GlobalGameObject.game.blurGenerator.Capture((tex) =>
        {
            transform.Find("Blur").GetComponent<UITexture>().mainTexture = tex;
            TweenAlpha.Begin(gameObject, 0.15f, 1);
        });
    }

    public void HideSendGiftMenu()
    {
        TweenAlpha.Begin(gameObject, 0.15f, 0);
    }

    public void ChangeMoneyLabel()
    {
        value = (int)(uiSlider.value * maxMoney);
        moneyLabel.text = string.Empty + value;
    }

    public void SendGift()
    {
        // sending blocks repeated presses until the request answers or the amount check fails.
        if (sending)
        {
            return;
        }
        sending = true;

        // The amount is truncated toward zero, so 0.1 of 5 coins gives 0, which is refused below.
        int amount = (int) (uiSlider.value*maxMoney);
        if (amount <= 0)
        {
            GlobalGameObject.game.ShowMessage(ArabicFixer.Fix(LocalizationManager.GetTermTranslation("Invalid amount of coins")), null);
            sending = false;
            return;
        }

        NetworkLoadingBehaviour.Instance.StartLoading();

        GlobalGameObject.game.api.SendGift(receiverId, amount, response =>
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            sending = false;
            if (response.error != null)
            {
                GlobalGameObject.game.ShowMessage("An error occured while sending the gift", null);
            }
            else
            {
                // On success the balance is taken from the server reply and the panel fades out;
                // on error the panel stays open.
                GlobalGameObject.game.moneyManager.Money = response.user.money;
                HideSendGiftMenu();

                GlobalGameObject.game.analyticsManager.SentGift(amount);
            }
        });
    }
}
