/*
 * Fills a profile panel from player statistics and fades it in; Hide fades it out. Labels 0 to 6
 * receive, in order, last rank, highest rank, experience, name, money and two fields always shown
 * as 0. Sliders 0, 1 and 2 show experience, games won and games lost. Each slider's percentage
 * text is a ratio truncated to a whole percent.
 */
using UnityEngine;

public class InGameProfile : MonoBehaviour {

    public GameObject[] labels;
    public GameObject[] sliders;
    public UISprite avatar;

    public float fadeDuration = 0.15f;

    public void Show(int lastRank, int highestRank, string name, int money, int avatarIndex, int totalExp, int noGames, int gamesWon)
    {
        GameExperienceManager expManager = new GameExperienceManager(totalExp);

        labels[0].GetComponent<UILabel>().text = lastRank + "";
        labels[1].GetComponent<UILabel>().text = highestRank + "";
        labels[2].GetComponent<UILabel>().text = "" + expManager.Exp;
        labels[3].GetComponent<UILabel>().text = name;
        labels[4].GetComponent<UILabel>().text = "" + money;
        labels[5].GetComponent<UILabel>().text = "" + 0;
        labels[6].GetComponent<UILabel>().text = "" + 0;

        avatar.spriteName = "avatar" + avatarIndex;

        Transform sliderParent = null;
        #region EXPERIENCE
        sliderParent = sliders[0].transform;
        sliderParent.Find("Level").GetComponent<UILabel>().text = "Lv. " + expManager.Level;
        // The ratio of Exp to GetLevelExp sets both the bar and its text.
        float expPercentage = GetPercentage(expManager.Exp, expManager.GetLevelExp());
        // The cast truncates rather than rounds: 0.666 becomes "66%".
        sliderParent.Find("Percentage").GetComponent<UILabel>().text = (int)(expPercentage * 100f) + "%";
        sliders[0].GetComponentInChildren<UIProgressBar>().value = expPercentage;
        #endregion

        #region GAMES WON
        sliderParent = sliders[1].transform;
        sliderParent.Find("Table").Find("Score1").GetComponent<UILabel>().text = "" + gamesWon;
        sliderParent.Find("Table").Find("Score2").GetComponent<UILabel>().text = "/" + noGames + "  ";
        // Asks the table to lay out again, because the score labels' widths have changed.
        sliders[1].GetComponentInChildren<UITable>().repositionNow = true;
        float gamesWonPercentage = GetPercentage(gamesWon, noGames);
        sliderParent.Find("Percentage").GetComponent<UILabel>().text = (int)(gamesWonPercentage * 100f) + "%";
        sliders[1].GetComponentInChildren<UIProgressBar>().value = gamesWonPercentage;
        #endregion

        #region GAMES LOST
        sliderParent = sliders[2].transform;
        // Games lost are counted as noGames minus gamesWon.
        sliderParent.Find("Table").Find("Score1").GetComponent<UILabel>().text = "" + (noGames - gamesWon);
        sliderParent.Find("Table").Find("Score2").GetComponent<UILabel>().text = "/" + noGames + "  ";
        sliders[2].GetComponentInChildren<UITable>().repositionNow = true;
        float gamesLostPercentage = GetPercentage(noGames - gamesWon, noGames);
        sliderParent.Find("Percentage").GetComponent<UILabel>().text = (int)(gamesLostPercentage * 100f) + "%";
        sliders[2].GetComponentInChildren<UIProgressBar>().value = gamesLostPercentage;
        #endregion
        TweenAlpha.Begin(gameObject, fadeDuration, 1f);
    }

    public void Hide()
    {
        TweenAlpha.Begin(gameObject, fadeDuration, 0f);
    }

    float GetPercentage(int a, int b)
    {
        // A player with no games gets 0 instead of 0/0. For example, 3 won of 4 gives 0.75.
        if(a == 0 && b == 0)
        {
            return 0;
        }
        return (float)a / (float)b;
    }
}
