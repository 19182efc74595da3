/*
 * Fills a profile menu either with the local player's stats from the global game object or, when
 * otherUser is set, with another user's stats, online dot and friend buttons. Reset, which Open
 * calls, picks the path. The other-user path clears otherUser afterwards, so the next open shows
 * the local profile unless it is set again. Labels are filled by fixed index, and three slider
 * groups show experience, wins and losses as fractions. AddFriend and RemoveFriend call the API
 * with otherUserId and update the buttons when the reply arrives.
 */
using UnityEngine;

public class NGUIProfileBehaviour : NGUIMenuBehaviour {
	/// <summary>
	/// Indices 0 to 6 hold elo, highest elo, experience, name, money and two values always set to
	/// 0. Both load methods rely on this order.
	/// </summary>
	public GameObject [] labels;
	/// <summary>
	/// Slot 0 is the experience bar, 1 the wins and 2 the losses. Children are found by name, so
	/// each needs a Percentage child. Slot 0 also needs Level, and slots 1 and 2 need Table with
	/// Score1 and Score2.
	/// </summary>
	public GameObject [] sliders;
	public UISprite avatar;
	public UISprite online;
	public GameObject editButton;
	public GameObject editNameButton;

	/// <summary>
	/// Set together with otherUser before opening. The friend list lookups and both API calls use
	/// this id.
	/// </summary>
	public string otherUserId;
	public BeloteAPI.BeloteAPIUser otherUser;

	public GameObject addFriend;
	public GameObject removeFriend;

	private void LoadProfileSceneData(){

		online.gameObject.SetActive(false);
		editButton.SetActive(true);
		editNameButton.SetActive(true);
		// Friend buttons do not apply to your own profile.
		addFriend.SetActive(false);
		removeFriend.SetActive(false);
		
		labels[0].GetComponent<UILabel>().text=GlobalGameObject.game.elo+"";
		labels[1].GetComponent<UILabel>().text=GlobalGameObject.game.highestElo+"";
		labels[2].GetComponent<UILabel>().text=GlobalGameObject.game.experienceManager.Exp+"";
		labels[3].GetComponent<UILabel>().text=GlobalGameObject.game.userName;
		labels[4].GetComponent<UILabel>().text=GlobalGameObject.game.moneyManager.Money+"";
		labels[5].GetComponent<UILabel>().text="0";
		labels[6].GetComponent<UILabel>().text="0";
		avatar.spriteName="avatar"+GlobalGameObject.game.storeManager.AvatarIndex;

		GameExperienceManager exp=GlobalGameObject.game.experienceManager;
		GameProfileManager prof=GlobalGameObject.game.profileManager;
		Transform slider=null;

		//1.Exp System
		slider=sliders[0].transform;
		slider.Find("Level").GetComponent<UILabel>().text="Lv. "+exp.Level;
		// Exp over GetLevelExp: for example, 150 of 600 gives 0.25, which shows as 25% and fills
		// the bar a quarter.
		float percentage=GetPercentage(exp.Exp, exp.GetLevelExp());
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(percentage*100)+"%";
		slider.GetComponentInChildren<UIProgressBar>().value=percentage;

		//2. Win Loss System
		slider=sliders[1].transform;
		slider.Find("Table").Find("Score1").GetComponent<UILabel>().text=""+prof.GamesWon;
		slider.Find("Table").Find("Score2").GetComponent<UILabel>().text="/"+prof.NoGames;
		// Asks the table to lay out the two score labels again, since their widths change with the
		// numbers.
		slider.GetComponentInChildren<UITable>().repositionNow=true;
		float winPercentage=GetPercentage(prof.GamesWon, prof.NoGames);
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(winPercentage*100)+"%";
		slider.GetComponentInChildren<UIProgressBar>().value =winPercentage;

		//3. Loss System
		slider=sliders[2].transform;
		slider.Find("Table").Find("Score1").GetComponent<UILabel>().text=""+prof.GamesLost;
		slider.Find("Table").Find("Score2").GetComponent<UILabel>().text="/"+prof.NoGames;
		slider.GetComponentInChildren<UITable>().repositionNow=true;
		float lossPercentage=GetPercentage(prof.GamesLost, prof.NoGames);
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(lossPercentage*100)+"%";
		slider.GetComponentInChildren<UIProgressBar>().value =lossPercentage;
	}

	public void LoadOtherUserData(){

		online.gameObject.SetActive(true);
		editButton.SetActive(false);
		editNameButton.SetActive(false);
		if(GlobalGameObject.game.friNotiManager.friendIds.Contains(otherUserId)){
			addFriend.SetActive(false);
			removeFriend.SetActive(true);
		}
		else{
			addFriend.SetActive(true);
			removeFriend.SetActive(false);
		}

		if(GlobalGameObject.game.friNotiManager.onlineFriends.Contains(otherUserId)){
			online.color=Color.green;
		}
		else{
			online.color=Color.red;
		}


		// Builds a level calculator from the other user's raw experience, so their level and bar
		// follow the same rules as the local player's.
		GameExperienceManager exp=new GameExperienceManager(otherUser.exp);

		labels[0].GetComponent<UILabel>().text=otherUser.elo+"";
		labels[1].GetComponent<UILabel>().text=otherUser.highestElo+"";
		labels[2].GetComponent<UILabel>().text=exp.Exp+"";
		labels[3].GetComponent<UILabel>().text=otherUser.name;
		labels[4].GetComponent<UILabel>().text=otherUser.money+"";
		labels[5].GetComponent<UILabel>().text="0";
		labels[6].GetComponent<UILabel>().text="0";
		avatar.spriteName="avatar"+otherUser.activeAvatar;
		
		Transform slider=null;
		
		//1.Exp System
		slider=sliders[0].transform;
		slider.Find("Level").GetComponent<UILabel>().text="Lv. "+exp.Level;
		float percentage=GetPercentage(exp.Exp, exp.GetLevelExp());
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(percentage*100)+"%";
		slider.GetComponentInChildren<UIProgressBar>().value =percentage;
		
		//2. Win Loss System
		slider=sliders[1].transform;
		slider.Find("Table").Find("Score1").GetComponent<UILabel>().text=""+otherUser.gamesWon;
		slider.Find("Table").Find("Score2").GetComponent<UILabel>().text="/"+otherUser.noGames;
		slider.GetComponentInChildren<UITable>().repositionNow=true;
		float winPercentage=GetPercentage(otherUser.gamesWon, otherUser.noGames);
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(winPercentage*100)+"%";
		slider.GetComponentInChildren<UIProgressBar>().value =winPercentage;
		
		//3. Loss System
		slider=sliders[2].transform;
		// Losses are derived as games minus wins: 10 games and 7 wins show 3/10 and 30%.
		slider.Find("Table").Find("Score1").GetComponent<UILabel>().text=(otherUser.noGames-otherUser.gamesWon)+"";
		slider.Find("Table").Find("Score2").GetComponent<UILabel>().text="/"+otherUser.noGames;
		slider.GetComponentInChildren<UITable>().repositionNow=true;
		float lossPercentage=GetPercentage(otherUser.noGames-otherUser.gamesWon, otherUser.noGames);
		slider.Find("Percentage").GetComponent<UILabel>().text=(int)(lossPercentage*100)+"%";

		slider.GetComponentInChildren<UIProgressBar>().value=lossPercentage;

		Debug.Log("Loss % "+(otherUser.gamesLost+", "+otherUser.noGames));

		// Cleared so the next Reset falls back to the local profile.
		otherUser=null;
	}

	public void AddFriend(){
		NetworkLoadingBehaviour.Instance.StartLoading();
		// On success both buttons are hidden, because the request has only been sent. Error code
		// 10 shows a localized blocked message instead of the generic error.
		GlobalGameObject.game.api.AddFriend(otherUserId, (error)=>{
			NetworkLoadingBehaviour.Instance.EndLoading();
			if(error==null){
				addFriend.SetActive(false);
				removeFriend.SetActive(false);
				GlobalGameObject.game.ShowMessage("Friend request sent");
			}
			else if(error.code==10){
				GlobalGameObject.game.ShowMessage(ArabicSupport.ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation("User Blocked Friend Requests")));
			}
			else{
				GlobalGameObject.game.ShowMessage("Error adding friend");
			}
		});
	}
	public void RemoveFriend(){
		// Asks for confirmation first. On success the id is also dropped from the local friend
		// manager, so the buttons are right on the next open.
		GlobalGameObject.game.PromptForConfirmation((confirmed)=>{
			if(confirmed){
				NetworkLoadingBehaviour.Instance.StartLoading();
				GlobalGameObject.game.api.RemoveFriend(otherUserId, (response)=>{
					NetworkLoadingBehaviour.Instance.EndLoading();
					if(response.error==null){
						addFriend.SetActive(true);
						removeFriend.SetActive(false);
						GlobalGameObject.game.friNotiManager.RemoveFriend(otherUserId);
					}
					else{
						GlobalGameObject.game.ShowMessage("Error removing friend");
					}
				});
			}
		});	
	}

	private float GetPercentage(int a, int b){
		// Returns a over b as a fraction, with 0 of 0 games giving 0 rather than NaN.
		return  a==0 && b==0?0:(float) a/  b;
	}

	public void PressBack()
	{menuManager.OpenMainMenu();}

	public void OpenAvatarStore()
	{menuManager.OpenStoreAvatarMenu();}

	public void OpenPacksStore()
	{menuManager.OpenStorePacksMenu();}

	protected override void Reset(){
		if(otherUser!=null){
			LoadOtherUserData();
		}
		else{
			LoadProfileSceneData();
		}
	}
}
