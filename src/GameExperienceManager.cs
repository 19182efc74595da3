using System.Security.Cryptography;


/// <summary>
/// Level costs grow as 50 + level squared: level 1 needs 51, level 2 needs 54, level 3 needs 59.
/// </summary>
public class GameExperienceManager {
	private int totalExperience;
	private int exp;
	private int level = 1;
	
	public GameExperienceManager () {
		exp = 0;
		level = 1;
	}
	
	
	/// <summary>
	/// Rebuilds level and progress from a lifetime total. Example: total 120 passes level 1 (51)
	/// and level 2 (cumulative 105), giving level 3 with 15 exp into it. A total that just finishes
	/// a level starts the next one (51 gives level 2 with 0), as AddExperience does.
	/// </summary>
	public GameExperienceManager (int totalExperience)
	{
		this.totalExperience = totalExperience;

		int passedLevelsExp = 0;

		this.level = 1;

		int levelEndExp;
				
		while ((levelEndExp = GetExpFromLevel(this.level)) <= totalExperience) {
			passedLevelsExp = levelEndExp;
			this.level ++;
		}
		
		this.exp = totalExperience - passedLevelsExp;

			
	}

	/// <summary>
	/// Cumulative experience needed to finish levels 1 through lvl; 0 when lvl is 0 or less.
	/// </summary>
	public int GetExpFromLevel(int lvl)
	{
		int exp = 0;
		
		
		for (int i = lvl; i > 0; i --) {
			exp += 50 + i*i;
		}
		
		
		
		return exp;
	}
	

	/// <summary>
	/// At most one level-up per call, so a large amount can leave exp at or above the next level's
	/// cost until more is added.
	/// </summary>
	public void AddExperience(int amount) {
		totalExperience += amount;
		exp += amount;
		if (exp >= GetLevelExp()) {
			exp = exp - GetLevelExp();
			level ++;
		}
	}
	
	
	
	public int GetLevelExp() {
		return 50 + level*level;
	
	}
	
	public int Exp
	{
		get { return exp; }
	}
	
	public int TotalExp {
		get {return totalExperience; }
	}
	
	public int Level
	{
		get { return level; }
	}
}
