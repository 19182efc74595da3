/*
 * Runs the match stopwatch through a poker round. After one frame it sets the status to PokerBet,
 * then checks every frame until something sets PokerShow, and then stops the stopwatch. Disabling
 * the component stops the wait and marks the player as NotInGame.
 */
using UnityEngine;
using System.Collections;

public class PokerGameMechanics : MonoBehaviour {
    LocalPlayer localPlayer;
    MatchStopwatch stopwatch;

    public GameObject pokerPlayerPrefab;
    public Transform botLeftBestCardsContainer, botContainer, botRightBestCardsContainer, leftContainer, rightContainer,
        topLeftBestCardsContainer, topContainer, topRightBestCardsContainer, middleLeftContainer, middleRightContainer;

    public AudioClip startBetAudio;


	// Use this for initialization
	void Start () {
        // init game params

        localPlayer = GlobalGameObject.game.localPlayer;
        stopwatch = GetComponent<MatchStopwatch>();

        stopwatch.active = true;

        // Starting the coroutine by name lets it be stopped by name as well.
        StartCoroutine("ActivateGame");
	}

    void OnDisable()
    {
        StopAllCoroutines();
        localPlayer.gameStatus = GameStatus.NotInGame;
    }

    IEnumerator ActivateGame() {
        yield return new WaitForEndOfFrame();

        localPlayer.gameStatus = GameStatus.PokerBet;

        while (localPlayer.gameStatus != GameStatus.PokerShow)
        {
            yield return new WaitForEndOfFrame();
        }

        stopwatch.active = false;
    }
}
