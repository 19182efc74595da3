using ArabicSupport;
using UnityEngine;

public class NGUILanguageBehaviour : NGUIMenuBehaviour
{
	public UIToggle enToggle;
	public UIToggle frToggle;
	
	// this doesn't get called by NGUI
	public void Save()
	{
		PlayerPrefs.SetString("openedOnce", "true");
	}
	
	protected override void Reset()
	{
		
	}
}
