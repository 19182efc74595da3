/*
 * Sends named game events to Unity Analytics as custom events, each with its own set of keyed
 * values. Every public method builds a dictionary of its arguments and passes it to one Send. Send
 * forwards it to Analytics.CustomEvent with the method's own name as the event name. The class
 * holds no state, so calls may come in any order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's events, each with its values, to Unity Analytics as custom events.
/// </summary>
public class UnityAnalyticsIntegration : MonoBehaviour
{
	/// <summary>
	/// The kind of store item an event is about.
	/// </summary>
	public enum ItemType
	{
		Chat,
		Cards,
		Avatar,
		Pack,
		Currency
	}

	/// <summary>
	/// The single place events leave the game. Each public method uses its own name as the event
	/// name.
	/// </summary>
	void Send(string eventName, Dictionary<string, object> values)
	{
		Analytics.CustomEvent(eventName, values);
	}

	/// <summary>
	/// Events with no values still send an empty dictionary rather than none.
	/// </summary>
	void Send(string eventName)
	{
		Send(eventName, new Dictionary<string, object>());
	}

	public void WonGame(int exp, int skillLevel, int moneyReward)
	{
		Send("WonGame", new Dictionary<string, object> { { "exp", exp }, { "skillLevel", skillLevel }, { "moneyReward", moneyReward } });
	}

	public void LostGame(int exp, int skillLevel, int bid)
	{
		Send("LostGame", new Dictionary<string, object> { { "exp", exp }, { "skillLevel", skillLevel }, { "bid", bid } });
	}

	public void WonAI(int level, int aiDifficulty)
	{
		Send("WonAI", new Dictionary<string, object> { { "level", level }, { "aiDifficulty", aiDifficulty } });
	}

	public void LostAI(int level, int aiDifficulty)
	{
		Send("LostAI", new Dictionary<string, object> { { "level", level }, { "aiDifficulty", aiDifficulty } });
	}

	public void ViewedProfileIngame()
	{
		Send("ViewedProfileIngame");
	}

	public void OpenedTable()
	{
		Send("OpenedTable");
	}

	public void RequestedFriend(int level)
	{
		Send("RequestedFriend", new Dictionary<string, object> { { "level", level } });
	}

	public void AcceptedFriend(int level)
	{
		Send("AcceptedFriend", new Dictionary<string, object> { { "level", level } });
	}

	public void ClaimedDailyBonus(int level, int amount)
	{
		Send("ClaimedDailyBonus", new Dictionary<string, object> { { "level", level }, { "amount", amount } });
	}

	public void LinkedFacebook(int friendCount)
	{
		Send("LinkedFacebook", new Dictionary<string, object> { { "friendCount", friendCount } });
	}

	public void SentGift(int amount)
	{
		Send("SentGift", new Dictionary<string, object> { { "amount", amount } });
	}

	public void BoughtIAP()
	{
		Send("BoughtIAP");
	}

	/// <summary>
	/// oldMoney is the balance before the purchase.
	/// </summary>
	public void BoughtItem(int id, int oldMoney, int price, ItemType type)
	{
		// The item type is sent as its enum name, so Chat is sent as "Chat", not as 0.
		Send("BoughtItem", new Dictionary<string, object> { { "id", id }, { "oldMoney", oldMoney }, { "price", price }, { "type", type.ToString() } });
	}

	public void PreviewItem(int id, int money, ItemType type)
	{
		// money is sent as given.
		Send("PreviewItem", new Dictionary<string, object> { { "id", id }, { "money", money }, { "type", type.ToString() } });
	}

	public void PlayedRandomGame(int level, int skillLevel)
	{
		Send("PlayedRandomGame", new Dictionary<string, object> { { "level", level }, { "skillLevel", skillLevel } });
	}

	public void InvitedFriend(int level, int skillLevel)
	{
		Send("InvitedFriend", new Dictionary<string, object> { { "level", level }, { "skillLevel", skillLevel } });
	}

	public void PlayedWithFriend(int level)
	{
		Send("PlayedWithFriend", new Dictionary<string, object> { { "level", level } });
	}
}
