using UnityEngine;
using ArabicSupport;
using I2.Loc;

/// <summary>
/// Table UI of a game against the computer. The network scene's behaviour already seats the bots,
/// shows a bot's profile and refuses friends and gifts for bots; here the end screens carry no
/// experience animation, play again restarts at once, and the win screen names the bot that the
/// win opened.
/// </summary>
public class AISceneNGUIBehaviour : NetworkSceneNGUIBehaviour
{
	/// <summary>
	/// Label on the win screen naming the newly opened bot.
	/// </summary>
	public UILabel newBotLabel;

	public override void ShowWinningScreen(int ourScore, int theirScore, int newAi)
	{
		base.ShowWinningScreen(ourScore, theirScore, newAi);
		// The last bot opens nothing after it.
		if (newAi > 0 && newAi <= 9)
			newBotLabel.text = GetAiProfile(newAi).name + " " + ArabicFixer.Fix(LocalizationManager.GetTermTranslation("is now open to play"));
		else
			newBotLabel.text = string.Empty;
	}

	public override void Rematch()
	{
		TweenAlpha.Begin(lastTrick.gameObject, 0.15f, 0);
		GameNetworkController.networkInstance.ResetScores();
		GameNetworkController.networkInstance.startGame();
		TweenAlpha.Begin(winningScreen.gameObject, 0.15f, 0);
		TweenAlpha.Begin(lossScreen.gameObject, 0.15f, 0);
	}

	protected override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (tableNGui.GetComponent<UIPanel>().alpha > 0)
				ShowGameNGUI();
			else
				GoToMainMenu();
		}
	}
}
