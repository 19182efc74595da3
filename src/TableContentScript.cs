using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Builds one row per played round plus a sum row, reusing existing rows between calls.
/// </summary>
public class TableContentScript : MonoBehaviour{
	public GameObject rowTemplate;
	public GameObject sum;
	public GameObject chatBlocker;
	private UIGrid roundsGrid;
	
	private List<GameObject> rows = new List<GameObject>();
	
	private void Awake() {
		roundsGrid = gameObject.GetComponent<UIGrid>();
	}
	
	public void ReloadRows() {
		TableRoundScore tableRoundScore = GameNetworkController.networkInstance.tableRoundScore;
		
		int roundsPlayed = tableRoundScore.roundsPlayed;
		
		int team1Sum = 0;
		int team2Sum = 0;
		
		// More rows than rounds means a previous game's table, so everything is rebuilt.
		if(rows.Count > roundsPlayed) {
			// need to start over
			// the only reason why rows would be larger is when user played a game before and
			// is queing for a new one
			foreach(GameObject row in rows) {
				Destroy(row);
			}
			rows = new List<GameObject>();
		}
		
		for(int i = 0; i < roundsPlayed; i++) {
			// makes the table look normal, by dabbling the score by the rounds played
			int team1Points = ((i == 0) ? tableRoundScore.team1[i] : tableRoundScore.team1[i] - tableRoundScore.team1[i - 1]);
			int team2Points = ((i == 0) ? tableRoundScore.team2[i] : tableRoundScore.team2[i] - tableRoundScore.team2[i - 1]);
			
			// Existing rows are left as they are; only new rounds get a row.
			if(rows.Count <= i) {
				GameObject newObject = NGUITools.AddChild(roundsGrid.gameObject, rowTemplate);
				rows.Add(newObject);
				newObject.SetActive(true);
				
				Transform trans = newObject.transform.Find("Grid");
				trans.Find("team1").GetComponent<UILabel>().text = team1Points + "";
				trans.Find("team2").GetComponent<UILabel>().text = team2Points + "";
				newObject.transform.Find("Round Grid/1").GetComponent<UILabel>().text = "  " + (i + 1);
			}
			team1Sum += team1Points;
			team2Sum += team2Points;
		}
		
		// The sum row is shown only with two or more rounds and is moved last so the grid places
		// it below them.
		if(roundsPlayed > 1) {
			sum.SetActive(true);
			Transform trans = sum.transform.Find("Grid");
			trans.Find("team1").GetComponent<UILabel>().text = team1Sum + "";
			trans.Find("team2").GetComponent<UILabel>().text = team2Sum + "";
			sum.transform.SetSiblingIndex(roundsGrid.transform.childCount - 1);
			roundsGrid.Reposition();
		}
		else {
			sum.SetActive(false);
		}
	}
	
	public void ChangeChatBlocker()
	{
		// 0.7 is visible
		if(transform.parent.parent.GetComponent<UIPanel>().alpha > 0.5f) {
			chatBlocker.SetActive(true);

			// so that it can display more 
			if(rows.Count > 7) {
				// Past seven rows, scrolls 75 units per extra row so the latest rounds are
				// visible.
				SpringPanel.Begin(gameObject, new Vector3(0, 127 + ((rows.Count - 7) * 75), 0), 8);
			}
		}
		else {
			chatBlocker.SetActive(false);
		}
	}
}
