using System.Collections.Generic;

namespace Assets.Scripts.GamePlayObjects.Containers
{
	/// <summary>
	/// A message about a player of the other table game. It also holds the messages added to it, so
	/// a player's entry in GlobalGameObject.PlayerMessageList collects that player's messages.
	/// </summary>
	public class PlayerMessage
	{
		public LocalPlayer Player;

		List<PlayerMessage> messages = new List<PlayerMessage>();

		public PlayerMessage()
		{
		}

		public PlayerMessage(LocalPlayer player)
		{
			Player = player;
		}

		public List<PlayerMessage> Messages {
			get { return messages; }
		}

		/// <summary>
		/// A message added without a player becomes this holder's player's.
		/// </summary>
		public void AddMessage(PlayerMessage message)
		{
			if (message.Player == null) {
				message.Player = Player;
			}
			messages.Add(message);
		}
	}
}
