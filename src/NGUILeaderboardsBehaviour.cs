/*
 * Toggles a leaderboard panel and fills it from one of two server queries chosen by myRank. One
 * query returns the players around the current user, with the user's own highlighted row inserted
 * between them; the other returns the top players. Opening starts a coroutine that waits three
 * frame ends, captures a blurred texture for the background, and fades the panel in only when the
 * capture callback runs. Each redraw destroys the active rows and clones an inactive template for
 * every entry. When more than three players rank above the user, a second coroutine scrolls the
 * clipped panel toward the user's row.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using KiiCorp.Cloud.Storage;

public class NGUILeaderboardsBehaviour : MonoBehaviour {

	public MenuManager menuManager;
	public UIPanel leaderboardMenu;
	public UIGrid grid;
	public GameObject leaderboardItem;

	/// <summary>
	/// True shows the players around the user and false shows the top players; only MyRankChanged
	/// changes it.
	/// </summary>
	bool myRank = true;
	
	void Awake(){
		leaderboardItem.SetActive(false);
	}
	
	public void ToggleShow(){

        if (GlobalGameObject.game.outdatedVersion)
        {
            GlobalGameObject.game.PromptForUpdate();
            return;
        }

        if (!GlobalGameObject.game.dataRefreshed)
        {
            GlobalGameObject.game.ShowMessage("Couldn't sync your rank, Make sure you have an internet connection");
            return;
        }

		// Alpha below 0.3 counts as closed, so a panel that is still fading out gets reopened and
		// redrawn.
		if(leaderboardMenu.alpha < 0.3f){
            RedrawLeaderboards();
		}else{
			TweenAlpha.Begin(leaderboardMenu.gameObject, 0.15f, 0f);
		}
	}
	
	IEnumerator ChangeBlurTex(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		GlobalGameObject.game.GetComponent<GenerateBlur>().Capture(delegate (Texture tex){
			leaderboardMenu.transform.FindDeepChild("Blur").GetComponent<UITexture>().mainTexture = tex;
			TweenAlpha.Begin(leaderboardMenu.gameObject, 0.15f, 1f);
		});
		
	}

	IEnumerator CenterOnMe(Transform target){
		
		yield return new WaitForEndOfFrame();

		UIPanel panel = grid.transform.parent.GetComponent<UIPanel>();
		// Reposition, then wait a frame, so the target's position is final before the offset is
		// read.
		grid.Reposition();
		yield return new WaitForEndOfFrame();
		
		// The row's position in the grid plus the grid's position in the panel, raised by 50. For
		// example, a row at y -400 in a grid at 0 gives y -350, so the panel moves to y 350.
		Vector3 localOffset = target.localPosition + target.parent.localPosition;
		localOffset.y += 50;
		
		// The clip offset moves the other way, so the clipped area stays in place on screen and the
		// list scrolls inside it.
		panel.clipOffset = (Vector3)panel.clipOffset + panel.transform.localPosition + localOffset;
		panel.transform.localPosition = -localOffset;
		Debug.Log(panel.clipOffset);
	}

    void RedrawLeaderboards()
    {
		StartCoroutine(ChangeBlurTex());
		
		// Remove old list
		foreach (Transform child in grid.transform) {
			if(child.gameObject.activeSelf)
				Destroy(child.gameObject);
		}
		
		if(myRank){
			NetworkLoadingBehaviour.Instance.StartLoading();
			GlobalGameObject.game.api.GetSurroundingLeaderbords((response) => {
				NetworkLoadingBehaviour.Instance.EndLoading();
				
				if(response.error != null){
					// There was an error
                    GlobalGameObject.game.ShowMessage("Error loading leaderboards");
				}else{
					
					// Add surronding users
					for(int i = 0; i < response.beforeMe.Count; i++){
						AddLeaderboardItem(response.beforeMe[i].id,response.beforeMe[i].name,response.beforeMe[i].activeAvatar,response.beforeMe[i].elo);
					}
					
					// Add ourselves
					Transform meObj = AddLeaderboardItem(string.Empty, GlobalGameObject.game.userName, GlobalGameObject.game.storeManager.AvatarIndex, GlobalGameObject.game.elo, true);
					
					// Add other users
					for(int i = 0; i < response.afterMe.Count; i++){
						AddLeaderboardItem(response.afterMe[i].id,response.afterMe[i].name,response.afterMe[i].activeAvatar,response.afterMe[i].elo);
					}
					grid.enabled = true;
					// Center on me
					if(response.beforeMe.Count > 3){
						StartCoroutine(CenterOnMe(meObj));
					}
				}
				
			});
		}else{
			NetworkLoadingBehaviour.Instance.StartLoading();
			GlobalGameObject.game.api.GetTopLeaderbords((response) => {
				NetworkLoadingBehaviour.Instance.EndLoading();
				if(response.error != null){
					// There was an error
					GlobalGameObject.game.ShowMessage("Error loading leaderboards");
				}else{
					// Add top players
					for(int i = 0; i < response.topPlayers.Count; i++){
						// A top-list row is highlighted when its id equals the signed-in user's
						// id.
						AddLeaderboardItem(response.topPlayers[i].id, response.topPlayers[i].name, response.topPlayers[i].activeAvatar, response.topPlayers[i].elo, response.topPlayers[i].id == KiiUser.CurrentUser.ID);
					}
					
					grid.enabled = true;
					grid.Reposition();
					// The scroll view goes back to the top of the freshly filled list.
					grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
				}
			});
		}
    }
	
	/// <summary>
	/// Returns the new row so the caller can scroll to it. The rank label shows the elo value.
	/// </summary>
	Transform AddLeaderboardItem(string id, string name, int avatarIndex, int elo, bool isMyProfile = false){
		Transform childObj = NGUITools.AddChild(grid.gameObject, leaderboardItem).transform;
		childObj.gameObject.SetActive(true);
		
		UILabel nameLbl = childObj.Find("labels/Name").GetComponent<UILabel>();
		nameLbl.text = name;
		
		Transform avatar = childObj.FindDeepChild("avatar");
		avatar.GetComponent<UISprite>().spriteName = "avatar" + avatarIndex;
		
		
		
		if(!isMyProfile){
			AddProfileListener(avatar.GetComponent<UIButton>(), id);
		}else{
			nameLbl.color = Color.yellow; // set name color to yeloow
		}
		
		UILabel rankLbl = childObj.Find("labels/Rank").GetComponent<UILabel>();
		rankLbl.text = elo + "";
		if(isMyProfile){
			rankLbl.color = Color.yellow; // set rank label to yellow
		}
		
		return childObj;
	}

	void AddProfileListener(UIButton btn, string id){
		btn.onClick.Add(new EventDelegate(() =>{
			// The click happens on an open panel, so ToggleShow normally fades it out before the
			// profile opens.
			ToggleShow();
			
			menuManager.OpenUserProfile(id);
			
		}));
	}
	
	public void MyRankChanged(bool value){

		myRank = value;
		// A closed panel is not redrawn here; the next ToggleShow that opens it uses the new
		// value.
		if(leaderboardMenu.alpha > 0.3){
			RedrawLeaderboards();
		}
	}
	
}
