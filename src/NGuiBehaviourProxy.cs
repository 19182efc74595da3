/*
 * Forwards UI button events to the NGuiBehaviour held by the network controller, so buttons can
 * bind to this scene component and not that instance directly. Every forwarding method assumes
 * Start has already cached the reference.
 */
using UnityEngine;

public class NGuiBehaviourProxy : MonoBehaviour
{
	NGuiBehaviour ngui;
	
	void Start()
	{
		// The reference is captured once. If the controller's nGui is replaced later, this proxy
		// keeps forwarding to the earlier instance.
		ngui = GameNetworkController.networkInstance.nGui;
	}
	
	public void TakeCard()
	{
		ngui.TakeCard();
	}
	
	public void PassCard()
	{
		ngui.PassCard();
	}
	
	public void Sun()
	{
		ngui.Sun();
	}
	
	public void Ashkel()
	{
		ngui.Ashkel();
	}
	
	public void PassColor()
	{
		ngui.PassColor();
	}
	
	public void ChooseColor1()
	{
		ngui.ChooseColor1();
	}
	
	public void ChooseColor2()
	{
		ngui.ChooseColor2();
	}
	
	public void ChooseColor3()
	{
		ngui.ChooseColor3();
	}
	
	public void ToggleSira()
	{
		ngui.ToggleSira();
	}
	
	public void Toggle50()
	{
		ngui.Toggle50();
	}
	
	public void Toggle100()
	{
		ngui.Toggle100();
	}
	
	public void Toggle400()
	{
		ngui.Toggle400();
	}
	
	public void Double()
	{
		ngui.Double();
	}
	
	public void PassDouble()
	{
		ngui.PassDouble();
	}
	
	public void ShowDoubleOpened()
	{
	}
	public void DoubleOpened()
	{
	}
	
	public void DoubleClosed()
	{
	}
	
	public void ForcePlay()
	{
		ngui.ForcePlay();
	}
	
	public void AddFriend()
	{
		ngui.AddFriend();
	}
	
	public void ShowProfile()
	{
		ngui.ShowProfile();
	}
	
	public void SendGift()
	{
		ngui.SendGift();
	}
	
	public void GoToMainMenuWithPrompting()
	{
		ngui.GoToMainMenuWithPrompting();
	}
	
	public void GoToMainMenuWithoutPrompting()
	{
		ngui.GoToMainMenuWithoutPrompting();
	}
	
	public void ShowTableNGUI()
	{
		ngui.ShowTableNGUI();
	}

	public void Share()
	{
		ngui.Share();
	}

	public void Rematch()
	{
		ngui.Rematch();
	}
	
	public void GoToMainMenu()
	{
		// Always passes true. The prompting variants are reached through the two separate methods
		// above.
		ngui.GoToMainMenu(true);
	}

	public void ShowGameNGUI()
	{
		ngui.ShowGameNGUI();
	}
}
