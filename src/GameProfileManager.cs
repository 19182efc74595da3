/*
 * Counts the games the player has played and won, and holds the last and highest rank. A win and a
 * loss both go through FinishedGame, which adds one to the total and saves. Losses are never
 * stored; they are derived from the two counts. Ranks are set from outside through their
 * properties.
 */
using System.Security.Cryptography;


public class GameProfileManager
{



	private int noGames;
	private int gamesWon;
	
	private int noFriendsPlayed;
	
	private int multiplayerGames;
	private int dualMultiplayerGames;

	private int lastRank;
	private int highestRank;


	
	public GameProfileManager(int noGames, int gamesWon, int lastRank, int highestRank)
	{
		this.noGames = noGames;
		this.gamesWon = gamesWon;

	}	

	public GameProfileManager() {
	
	}

	/// <summary>
	/// The won count goes up before FinishedGame saves, so the saved won and total counts agree.
	/// </summary>
	public void wonGame() {
		this.gamesWon ++;
		FinishedGame();
	
	}

	public void lostGame() {
		FinishedGame();
	}

	/// <summary>
	/// Every finished game triggers a full save through the global object, so Load must already
	/// have created all the managers.
	/// </summary>
	private void FinishedGame() {
		this.noGames ++;
		GlobalGameObject.game.Save();
	}

	public int NoGames
	{
		get {return noGames; }
	}
	
	public int GamesWon 
	{
		get {return gamesWon;}
	}
	
	public int GamesLost 
	{
		// Derived rather than stored: 10 games with 4 won gives 6 lost.
		get {return noGames - gamesWon;}
	}

	public int NoFriendsPlayed
	{
		get {return noFriendsPlayed; }
	}
	
	public int MultiplayerGames
	{
		get {return multiplayerGames; }
	}
	
	public int DualMultiplayerGames
	{
		get{return dualMultiplayerGames;}
	}

	public int HighestRank {
		get {return highestRank; }
		set {highestRank = value; }
	}

	public int LastRank {
		get {return lastRank; }
		set {lastRank = value; }
	}
	
}
