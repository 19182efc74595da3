/*
 * Tracks which bot opponents the player has beaten and unlocks them in sequence: bot 0 is always
 * open, and each later bot opens once the one before it is beaten. Reading or replacing the list
 * stamps lastUpdate.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GamePlayObjects;
using Assets.Scripts.GamePlay.Managers;
using UnityEngine;
using System.Security.Cryptography;



public class GameAIManager
{

	public DateTime lastUpdate = DateTime.Now;
	private List<int> defeatedBots = new List<int>();
		

	public GameAIManager ()
	{
		this.lastUpdate = DateTime.Now;

	}
	
	public GameAIManager(List<int> defeatedBots): this() {
		this.defeatedBots = defeatedBots;
	}
	
	
		
	/// <summary>
	/// The getter also stamps lastUpdate, because callers get the live list and may change it in
	/// place.
	/// </summary>
	public List<int> DefeatedBots {
		get { this.lastUpdate = DateTime.Now;
			return defeatedBots; }
		set { defeatedBots = value; this.lastUpdate = DateTime.Now;}
	}
	
	public bool IsBotAvailable(int id) {
		switch(id) {
		case 0:
			return true;
		}
		
		// Bot n needs bot n-1 in the defeated list, so bot 3 opens only after bot 2 is beaten.
		return defeatedBots.Contains(id - 1);
	}
	
		
	
	
	
}
