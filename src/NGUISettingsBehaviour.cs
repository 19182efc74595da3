/*
 * Settings menu with six tabbed pages (settings, privacy, credits, EULA, about, contact) chosen by
 * index. It also holds volume sliders, block toggles, a contact form and a Facebook login/logout
 * button. Reset, which runs on Start and on every Open, loads the controls from the sound manager
 * and the global game state and fetches the long code into uniqueIDLbl. It then opens the contact
 * page when openContact is set, or the settings page otherwise. Changes that go to the server show
 * the loading overlay until the API answers.
 */
using UnityEngine;

public class NGUISettingsBehaviour : NGUIMenuBehaviour {
	/// <summary>
	/// Static, so other code can set it before opening the menu to land on the contact page. Reset
	/// does not clear it.
	/// </summary>
	public static bool openContact=false;
	/// <summary>
	/// This array and pages are indexed in parallel, so both need at least six entries in tab
	/// order.
	/// </summary>
	public GameObject [] ButtonControlsSelection;
	public UIWidget [] pages;

	public UIInput contactSubject;
	public UIInput contactEmail;
	public UIInput contactMessage;

	public UISlider musicSlider;
	public UISlider sfxSlider;
	public UIToggle blockFriendRequests;
	public UIToggle blockGiftRequests;
	public I2.Loc.Localize facebookLogX;

	public NGUIMainBehaviour mainBehaviour;

	public UILabel uniqueIDLbl;
	void Start () {
		Reset();
	}

	private void DisableAllSelections()
	{
		foreach (GameObject g in ButtonControlsSelection)
			g.SetActive (false);

		foreach (UIWidget w in pages){
			// Pages are faded out rather than deactivated, so SelectButton can fade the chosen one
			// back in.
			TweenAlpha.Begin(w.gameObject, 0.15f, 0);
		}
	}

	private void SelectButton(int index)
	{
		DisableAllSelections();
		ButtonControlsSelection [index].SetActive (true);
		TweenAlpha.Begin(pages[index].gameObject, 0.15f, 1);
	}

	public void ShowSettings()
	{
		SelectButton (0);
	}	

	public void ShowPrivacy()
	{
		SelectButton (1);
	}

	public void ShowCredits()
	{
		SelectButton (2);
	}

	public void ShowEula(){
		SelectButton (3);
	}

	public void ShowAbout()
	{
		SelectButton (4);
	}
	
	public void ShowContact()
	{
		SelectButton (5);
	}

	public void SubmitContact()
	{
		string subject=contactSubject.value.Trim();
		string contactEmail=this.contactEmail.value.Trim();
		string message=contactMessage.value.Trim();
		if(subject.Length==0)
			GlobalGameObject.game.ShowMessage("You must enter a subject");
		else if(message.Length==0)
			GlobalGameObject.game.ShowMessage("You must enter a message");
		else{
			NetworkLoadingBehaviour.Instance.StartLoading();
			// The email is not sent as its own field: it is put before the message body, on its
			// own line.
			GlobalGameObject.game.api.SubmitContact(subject, contactEmail+"\n"+message,(error)=>{
				NetworkLoadingBehaviour.Instance.EndLoading();
				if(error==null){
					GlobalGameObject.game.ShowMessage("Message sent successfully, we will review it as soon as possible");
					// Fields are cleared only on success, so a failed send keeps the text for
					// another try.
					this.contactSubject.value=string.Empty;
					contactMessage.value=string.Empty;
					this.contactEmail.value=string.Empty;
				}
				else {
					GlobalGameObject.game.ShowMessage("Failed to send message, check you internet connection");
				}
			});
		}
	}

	/// <summary>
	/// The slider handlers apply the volume at once. The Save methods store it separately in
	/// PlayerPrefs under soundVol and musicVol.
	/// </summary>
	public void SFXSliderChanges()
	{
		SoundManager.SetVolumeSFX (sfxSlider.value);
	}

	public void MusicSliderChanges()
	{
		SoundManager.SetVolumeMusic (musicSlider.value);
	}

	public void SaveSFX()
	{
		PlayerPrefs.SetFloat ("soundVol", sfxSlider.value);
	}

	public void SaveMusic()
	{
		PlayerPrefs.SetFloat ("musicVol", musicSlider.value);
	}

	public void ChangeFriendBlock(){
		NetworkLoadingBehaviour.Instance.StartLoading();
		GlobalGameObject.game.api.SetBlockFriendRequests(blockFriendRequests.value, (error)=>{
			NetworkLoadingBehaviour.Instance.EndLoading();
			if(error==null){
				// Local state is changed and saved only after the server accepts the change.
				GlobalGameObject.game.friendRequestsBlocked=blockFriendRequests.value;
				GlobalGameObject.game.Save();
			}
			else{
				// On failure the toggle is flipped back to its previous state, without notifying, so
				// the revert does not send the change again.
				blockFriendRequests.Set(!blockFriendRequests.value, false);
				GlobalGameObject.game.ShowMessage("Error changing block settings");
			}
		});
	}
	public void ChangeGiftBlock(){
		NetworkLoadingBehaviour.Instance.StartLoading();
		GlobalGameObject.game.api.SetBlockGiftRequests(blockGiftRequests.value, (error)=>{
			NetworkLoadingBehaviour.Instance.EndLoading();
			if(error==null){
				GlobalGameObject.game.giftRequestsBlocked=blockGiftRequests.value;
				GlobalGameObject.game.Save();
			}
			else{
				blockGiftRequests.Set(!blockGiftRequests.value, false);
				GlobalGameObject.game.ShowMessage("Error changing block settings");
			}
		});
	}
	public void ToggleFacebook(){
		// Both a live Photon connection and refreshed data are needed before any login or logout.
		if(!GlobalGameObject.game.photonManager.connected ||!GlobalGameObject.game.dataRefreshed){
			GlobalGameObject.game.ShowMessage("You must be online to logout");
			return;
		}
		if(!string.IsNullOrEmpty(GlobalGameObject.game.fbid)){
			GlobalGameObject.game.PromptForConfirmation((confirmed)=>{
				if(confirmed){
					NetworkLoadingBehaviour.Instance.StartLoading();
					// The logout runs in order: Facebook logout, stored token deleted, Kii logout,
					// then a new Kii connection. The overlay ends and the button label changes
					// only when that connection's callback fires.
					GlobalGameObject.game.fbManager.Logout(()=>{
						PlayerPrefs.DeleteKey("token");
						KiiCorp.Cloud.Storage.KiiUser.LogOut();
						GlobalGameObject.game.kiiManager.connectedCallback=()=>{
							facebookLogX.SetTerm("Login with facebook");
							NetworkLoadingBehaviour.Instance.EndLoading();
						};
						GlobalGameObject.game.kiiManager.Connect();
					});
				}
			},"Your account will be removed from this device,Restore it by logging back in.Logout?");
		}
		else{
			// No Facebook id means the account is not linked, so the button links it instead.
			mainBehaviour.LinkFacebook();
		}
	}

	protected override void Reset(){
		musicSlider.value=SoundManager.GetVolumeMusic();
		sfxSlider.value=SoundManager.GetVolumeSFX();
		blockFriendRequests.value=GlobalGameObject.game.friendRequestsBlocked;
		blockGiftRequests.value=GlobalGameObject.game.giftRequestsBlocked;
		facebookLogX.SetTerm(string.IsNullOrEmpty(GlobalGameObject.game.fbid)?"Login with facebook":"Log out from facebook");
		GlobalGameObject.game.api.GetLongCode((code)=>{
			uniqueIDLbl.text=code;
		});
		DisableAllSelections();
		if(openContact)
			ShowContact();
		else	
			ShowSettings();
	}
}
