/*
 * Holds one friend's profile values as read from the cloud bucket. The friend's level is not
 * stored; it is rebuilt from total experience using the same rule as the player's own level.
 */
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using KiiCorp.Cloud.Storage;



public class NGuiFriend {
	
	public int lastRank, highestRank, money, avatarIndex, totalExp;
	public string id, userName;
	
	public int noGames, gamesWon, level;
	
	public NGuiFriend(string id, string userName, int lastRank, int highestRank, int money, int avatarIndex, int totalExp, int noGames, int gamesWon) {
		this.id = id;
		this.userName = userName;
		this.lastRank = lastRank;
		this.highestRank = highestRank;
		this.money = money;
		this.avatarIndex = avatarIndex;
		this.totalExp = totalExp;
	
		this.noGames = noGames;
		this.gamesWon = gamesWon;
		
		// A throwaway experience manager converts the total experience into a level.
		this.level = new GameExperienceManager(totalExp).Level;
	}
	

}
