using UnityEngine;

namespace Assets.Scripts.SinglePlayer
{
	/// <summary>
	/// Bot picker: bots is the parent of one button per bot, named "Bot_N" with N its difficulty
	/// (0 to 9), each with a "Lock" child shown while GameAIManager keeps the bot closed. Choosing
	/// an open bot starts a game against it.
	/// </summary>
	public class NGUIAISelectionBehaviour : NGUIMenuBehaviour
	{
		public Transform bots;

		protected override void Reset()
		{
			foreach (Transform bot in bots)
			{
				bot.Find("Lock").gameObject.SetActive(!GlobalGameObject.game.aIManager.IsBotAvailable(BotIndex(bot.name)));
			}
		}

		/// <summary>
		/// Bound to the bot buttons.
		/// </summary>
		public void SelectBot()
		{
			int bot = BotIndex(UIButton.current.name);
			if (!GlobalGameObject.game.aIManager.IsBotAvailable(bot))
			{
				GlobalGameObject.game.ShowMessage("Beat the previous bot to unlock this one");
				return;
			}
			GlobalGameObject.game.aiDifficulty = bot;
			GlobalGameObject.game.networkGame = false;
			GlobalGameObject.game.LoadScene("GameScene");
		}

		int BotIndex(string name)
		{
			return int.Parse(name.Split('_')[1]);
		}
	}
}
