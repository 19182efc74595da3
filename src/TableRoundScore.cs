/// <summary>
/// Stores per-round scores in two parallel arrays of 100; roundsPlayed is the next free index.
/// </summary>
public class TableRoundScore {
	public int roundsPlayed;
	public int[] team1;
	public int[] team2;
	
	public TableRoundScore() {
		roundsPlayed = 0;
		team1 = new int[100];
		team2 = new int[100];
	}
	
	public void AddScore(int team1Score, int team2Score) {
		team1[roundsPlayed] = team1Score;
		team2[roundsPlayed] = team2Score;
		roundsPlayed++;
	}
}
