/// <summary>
/// What a card looks like: the atlas of the chosen card set, the stock it came from, its rank text
/// ("A", "7" ... "10", "J", "Q", "K") and its suit symbol ("Heart", "Spade", "Diamond", "Club").
/// The face sprite is named Symbol + "-" + Text, for example "Club-7".
/// </summary>
public class CardDef {

	public CardDef(UIAtlas atlas, CardStock stock, string text, string symbol) {
		Atlas = atlas;
		Stock = stock;
		Text = text;
		Symbol = symbol;
	}

	public UIAtlas Atlas { get; private set; }
	public CardStock Stock { get; private set; }
	public string Text { get; private set; }
	public string Symbol { get; private set; }
}
