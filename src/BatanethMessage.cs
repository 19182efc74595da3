using Assets.Scripts.GamePlayObjects.Containers;

/// <summary>
/// Tells that the player holds the bataneth card ("11C") in the other table game.
/// </summary>
public class BatanethMessage : PlayerMessage
{
}
