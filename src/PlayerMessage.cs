namespace Assets.Scripts.GamePlayObjects.Containers
{
	/// <summary>
	/// A message about a player of the other table game, kept in GlobalGameObject.PlayerMessageList.
	/// A message adds further messages about its player to that list.
	/// </summary>
	public class PlayerMessage
	{
		public LocalPlayer Player;

		public PlayerMessage()
		{
		}

		public PlayerMessage(LocalPlayer player)
		{
			Player = player;
		}

		/// <summary>
		/// The message becomes this message's player's and joins the list.
		/// </summary>
		public void AddMessage(PlayerMessage message)
		{
			message.Player = Player;
			GlobalGameObject.game.PlayerMessageList.Add(message);
		}
	}
}
