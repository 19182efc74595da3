/*
 * Starts a table match. It sets the status to Play, creates one Card object per card code held by
 * the local player, and adds a BatanethMessage when the player holds "11C" and has no such message
 * yet. It then checks every frame until the status becomes Stopanet or Poker, and stops the
 * stopwatch only for Poker. Disabling the component ends the wait and marks the player as
 * NotInGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TableGameMechanics : MonoBehaviour {

    LocalPlayer localPlayer;

    MatchStopwatch stopwatch;

    public GameObject createTableLabelPrefab, otherPlayerPrefab, cardPrefab;

    public Transform[] labelPositions = new Transform[6];

    public AudioClip[] effects;
    
    // Use this for initialization
    void Start () {
        // init game params

        localPlayer = GlobalGameObject.game.localPlayer;
        stopwatch = GetComponent<MatchStopwatch>();

        StartCoroutine(ActivateGame());
	}

    void OnDisable()
    {
        StopAllCoroutines();
        localPlayer.gameStatus = GameStatus.NotInGame;
    }
	
    IEnumerator ActivateGame() {
        localPlayer.gameStatus = GameStatus.Play;

        // Instantiate cards
        foreach (var c in localPlayer.Cards) {
            GameObject newcard = Instantiate(cardPrefab) as GameObject;
            // Each card object receives its code from the player's hand.
            newcard.GetComponent<Card>().code = c;
        }
    

        // Search for bataneth
        if (localPlayer.Cards.Contains("11C") && (!GlobalGameObject.game.PlayerMessageList.Where(x => x.Player == localPlayer).Any(x => x is BatanethMessage))) {
            // The check looks only at entries whose Player is the local player, but the message is
            // added to the first entry in the list.
            GlobalGameObject.game.PlayerMessageList[0].AddMessage(new BatanethMessage());
        }

        yield return new WaitForEndOfFrame();

        // Status changes come from elsewhere, so this loop only polls once per frame.
        while(localPlayer.gameStatus != GameStatus.Stopanet && localPlayer.gameStatus != GameStatus.Poker)
        {
            yield return new WaitForEndOfFrame();
        }

        if (localPlayer.gameStatus != GameStatus.Stopanet)
        {
            // In a stopanet this component would have been disabled by the KananActivity
            stopwatch.active = false;
        }
    }
}
