/// <summary>
/// A bot's hand. The master client asks it for a card and sends the play; the card goes to the
/// table when the play arrives.
/// </summary>
public class ComputerHandCards : HandCards {

	public int difficulty;

	/// <summary>
	/// The card the bot picks at its difficulty; it is not played here. The index is not used.
	/// </summary>
	public override CardModel ChooseCardToPlay(int index) {
		return player.Hand.getCard(player.Hand.AiPlayCard(difficulty));
	}
}
