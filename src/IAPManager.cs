using UnityEngine.Purchasing;

/// <summary>
/// Buys coin packs from the app store and adds their coins to the balance. Not a component: the one
/// instance is made on first use.
/// </summary>
public class IAPManager
{
	static IAPManager instance;

	public static IAPManager Instance {
		get {
			if (instance == null) {
				instance = new IAPManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Coins in each pack on sale, by IAP index (the store's id "1" sells index 0).
	/// </summary>
	public static readonly int[] CoinPacks = new int[] { 1000, 3000, 7500, 20000, 50000 };

	public delegate void PurchaseCallback(bool success);

	/// <summary>
	/// The store's product id of a coin pack.
	/// </summary>
	static string ProductId(int index)
	{
		return "coins" + CoinPacks[index];
	}

	/// <summary>
	/// Buys pack index. Paid: its coins are added (and saved) and the callback hears true. Unpaid: the
	/// callback hears false.
	/// </summary>
	public void BuyCoins(int index, PurchaseCallback callback)
	{
		int coins = CoinPacks[index];
		AppStore.Purchase(ProductId(index), (PurchaseAnswer answer) => {
			bool paid = answer == PurchaseAnswer.Paid;
			if (paid) {
				GlobalGameObject.game.moneyManager.AddMoneyAmount(coins);
			}
			if (callback != null) {
				callback(paid);
			}
		});
	}
}
