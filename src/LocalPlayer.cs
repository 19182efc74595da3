using System.Collections.Generic;

/// <summary>
/// The player on this device in the other table game: where its match stands and the codes of the
/// cards in its hand (such as "11C").
/// </summary>
public class LocalPlayer
{
	public GameStatus gameStatus = GameStatus.NotInGame;

	List<string> cards = new List<string>();

	/// <summary>
	/// Card codes of the hand; empty until a match deals.
	/// </summary>
	public List<string> Cards {
		get { return cards; }
	}
}
