/// <summary>
/// Where the local player's match of the other table game stands.
/// </summary>
public enum GameStatus
{
	NotInGame,
	Play,
	Stopanet,
	Poker,
	PokerBet,
	PokerShow
}
