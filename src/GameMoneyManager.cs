/*
 * Holds the player's coin balance. Each addition or subtraction changes the balance and then saves
 * the whole game through the global object.
 */
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using Assets.Scripts.GamePlayObjects.AI;



public class GameMoneyManager
{
	
	private int money;
			
	public GameMoneyManager ()
	{
		this.money = 0;		
	}
	
	public GameMoneyManager (int m)
	{
		this.money = m;
	}
	
	public int Money {
		get { return money; }
		set { money = value; }
	}
	
	/// <summary>
	/// Adds a fixed reward of 15 coins.
	/// </summary>
	public void AddMoney() {

		money = money + 15;
		GlobalGameObject.game.Save ();
	}

	/// <summary>
	/// Subtracts by adding the negated amount, so subtracting 20 from 15 leaves -5.
	/// </summary>
	public void SubtractMoneyAmount(int amount) {
		AddMoneyAmount(amount * -1);
	}

	public void AddMoneyAmount(int amount) {
		
		money = money + amount;
		GlobalGameObject.game.Save ();
	}
}
