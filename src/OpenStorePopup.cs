/*
 * Clicking this store item opens a preview popup with its title and description, each optionally
 * translated and shaped for Arabic, and passes chat bubbles only for chat items. It then reports
 * the preview to analytics, picking the item category from the parent object's name read in Awake.
 */
using UnityEngine;
using System.Xml.Serialization;
using Photon;
using ArabicSupport;

public class OpenStorePopup : MonoBehaviour 
{

	public NGUIStoreBehaviour storeBehaviour;

	public string title;
	public string description;
    public string[] chatBubbles = new string[8];

	public bool localize = false;
	public bool localizeDesc = false;

	private string type;
	private int id;

	// Use this for initialization
	void Awake () 
	{
		type = transform.parent.name;
		// The item id is the second space-separated part of the object's name, so "Item 7" gives
		// 7; a name with no space or no number throws here.
		id = int.Parse(name.Split(new char[] {' '})[1]);
	}
	
	void OnClick()
	{
		if(type == "ChatGrid"){
			storeBehaviour.OpenPopup(transform, localize ? ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(title)) : title, localizeDesc ? ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(description)) : description, chatBubbles);
		}else{
			storeBehaviour.OpenPopup(transform, localize ? ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(title)) : title, localizeDesc ? ArabicFixer.Fix(I2.Loc.LocalizationManager.GetTermTranslation(description)) : description);

		}
		
		// Pack is the fallback, so any parent name not matched below is reported as a pack.
		UnityAnalyticsIntegration.ItemType itemType = UnityAnalyticsIntegration.ItemType.Pack;
		
		switch (type)
		{
		case "ChatGrid":
			itemType = UnityAnalyticsIntegration.ItemType.Chat;
			break;
		case "CardsGrid":
			itemType = UnityAnalyticsIntegration.ItemType.Cards;
			break;
		case "AvatarsGrid":
			itemType = UnityAnalyticsIntegration.ItemType.Avatar;
			break;
		case "PacksGrid":
			itemType = UnityAnalyticsIntegration.ItemType.Pack;
			break;
		case "CurrencyGrid":
			itemType = UnityAnalyticsIntegration.ItemType.Currency;
			break;
		default:
			break;
		}
		
		// The player's current money is sent with each preview.
		GlobalGameObject.game.analyticsManager.PreviewItem(id, GlobalGameObject.game.moneyManager.Money, itemType);
	}
}
