/*
 * Holds the player's store state: the selected card set and avatar, the lists of owned chat items,
 * card sets and avatars, the active booster packs and the two booster expiry dates. Every setter
 * and every list getter stamps lastUpdate. IsPackAvailable uses the pack collision groups in
 * GameConstants to block a pack while a conflicting pack is active. GetPackTimer reports when an
 * active pack ends and removes it once it has expired.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using Assets.Scripts.GamePlayObjects.AI;
using System.Security.Cryptography;


public class GameStoreManager
{

	public DateTime lastUpdate = DateTime.Now;
	private int cardIndex;
	private int avatarIndex;
	/// <summary>
	/// Starting ownership of chat 0, card set 6 and avatar 0 matches the default card and avatar
	/// indexes set in the parameterless constructor.
	/// </summary>
	private List<int> chatOwned = new List<int> { 0 };
	private List<int> cardsOwned = new List<int> { 6 };
	private List<int> avatarsOwned = new List<int> { 0 };
	private List<int> packsActive = new List<int> ();

	private DateTime boosterDate;
	private DateTime moneyBoosterDate;
	
	private int freeAvatar;
	private int freeCards;

	public GameStoreManager ()
	{
		this.cardIndex = 6;
		this.avatarIndex = 0;
	}

	public GameStoreManager(int c, int a)
	{
		this.cardIndex = c;
		this.avatarIndex = a ;

	}



	
	/// <summary>
	/// The list getters stamp lastUpdate because callers receive the live list and can change it in
	/// place.
	/// </summary>
	public List<int> ChatOwned {
		get { this.lastUpdate = DateTime.Now; 
			return chatOwned; }
		set { chatOwned = value;
			this.lastUpdate = DateTime.Now;}
	}
	
	public List<int> CardsOwned {
		get { this.lastUpdate = DateTime.Now;
			return cardsOwned; }
		set { this.lastUpdate = DateTime.Now;
		cardsOwned = value; }
	}
	
	public List<int> AvatarsOwned {
		get { this.lastUpdate = DateTime.Now; 
			return avatarsOwned; }
		set {this.lastUpdate = DateTime.Now;
		avatarsOwned = value; }
	}

	public List<int> PacksActive {
		get {this.lastUpdate = DateTime.Now; 
			return packsActive; }
		set {this.lastUpdate = DateTime.Now;packsActive = value; }
	}

	public DateTime BoosterDate
	{
		get { return boosterDate; }
		set { boosterDate = value; this.lastUpdate = DateTime.Now; }
	}

	public DateTime MoneyBoosterDate
	{
		get { return moneyBoosterDate; }
		set { moneyBoosterDate = value; this.lastUpdate = DateTime.Now; }
	}

	public int FreeAvatar {
		
		get { return this.freeAvatar; }
		set { this.freeAvatar = value; this.lastUpdate = DateTime.Now; }
	}
	
	public int FreeCards {
		
		get { return this.freeCards; }
		set { this.freeCards = value; this.lastUpdate = DateTime.Now;}
	}



	/// <summary>
	/// A pack is blocked if any collision group that contains it has an active member, including
	/// the pack itself. With group {1, 2} and pack 2 active, both 1 and 2 return false. A pack that
	/// is in no group always returns true.
	/// </summary>
	public bool IsPackAvailable(int id) {
		int i;
		
		for(i = 0; i < GameConstants.packCollisions.Count; i++) {
			
			if(GameConstants.packCollisions[i].Contains(id)) {
				
				int j;
				
				for(j = 0; j < GameConstants.packCollisions[i].Count; j++) {
					
					if(this.packsActive.Contains(GameConstants.packCollisions[i][j])) {
						return false;
					}
					
				}
			}
			
		}

		return true;
		
	}

	/// <summary>
	/// A null argument keeps the current list, so a save without a given list keeps the defaults
	/// above.
	/// </summary>
	public void setGameStoreArrays(List<int> cho, List<int> cao, List<int> avo, List<int> paa) {
		
		if (cho != null){
			chatOwned = cho;
		}
		if (cao != null) {
			cardsOwned = cao;
		}
		if (avo != null) {
			avatarsOwned = avo;
		}
		if (paa != null) {
			packsActive = paa;
		}
		this.lastUpdate = DateTime.Now;
	}

	/// <summary>
	/// Returns the expiry time of an active timed pack, or null. Ids 1 to 3 and 7 and above use
	/// boosterDate, id 0 has no timer, and the other ids use moneyBoosterDate.
	/// </summary>
	public DateTime? GetPackTimer(int id) {

		if (packsActive.Contains (id)) {
			if ((id >= 1 && id <= 3)|| id >= 7) {
				
				// Once its date has passed, the pack is removed from packsActive as a side effect
				// and null is returned.
				if (DateTime.Now > this.boosterDate) {
					this.packsActive.Remove(id);
					this.lastUpdate = DateTime.Now;
					return null;
				} else
					return boosterDate;
			} else {
				if (id == 0)
					return null;
				else {
					if (DateTime.Now > this.moneyBoosterDate) {
						this.packsActive.Remove(id);
						this.lastUpdate = DateTime.Now;
						return null;
					} else
						return moneyBoosterDate;
				}
			}
		} else
			return null;
		
		
	}

	public int CardIndex
	{
		get { return cardIndex; }
		set { cardIndex = value; this.lastUpdate = DateTime.Now;}
	}

	public int AvatarIndex
	{
		get { return avatarIndex; }
		set { avatarIndex = value; this.lastUpdate = DateTime.Now;}
	}
		
	
}
