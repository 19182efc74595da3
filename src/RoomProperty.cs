/// <summary>
/// Short keys that name room properties: game id, Elo and skill level.
/// </summary>
public class RoomProperty
{

    public const string GameId = "C0";
    public const string Elo = "C1";
    public const string SkillLevel = "C2";
}
