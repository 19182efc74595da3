/*
 * Decides at start whether to ask the player for a rating, using a PlayerPrefs string "rateUs"
 * that holds either a saved timestamp or the marker "-1". The first run only stores the current
 * time, and later runs prompt once more than two hours have passed since that time, resetting it
 * each time they prompt. Answering yes opens the native rate window, and answering no opens a
 * feedback dialog whose yes opens the settings menu. Rating or declining in the native window
 * stores "-1", which ends all later prompts.
 */
using UnityEngine;
using I2.Loc;
using System;

public class RateUsOpener : MonoBehaviour {

    public MenuManager menuManager;

    public static RateUsOpener Instance;

    private void Awake()
    {
        // Whichever instance ran Awake last is the one kept here.
        Instance = this;
    }

    // Use this for initialization
    void Start () {
        DisplayRateUs();
    }

    public void DisplayRateUs()
    {
        if (!PlayerPrefs.HasKey("rateUs"))
        {
            Debug.Log("showing rate us");
            // ToBinary yields a long, kept as text and turned back into a date by FromBinary
            // below.
            PlayerPrefs.SetString("rateUs", "" + DateTime.Now.ToBinary());
        }
        else
        {

            // "-1" is written by onRatePopUpClose once the player has rated or declined.
            if (PlayerPrefs.GetString("rateUs") != "-1")
            {
                DateTime savedDate = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("rateUs")));
                Debug.Log("total hrs " + (DateTime.Now - savedDate).TotalHours);
                // Example: saved at 10:00 and now 12:30 gives 2.5 hours, so the prompt shows; at
                // 11:59 it would not.
                if ((DateTime.Now - savedDate).TotalHours > 2)
                {
                    
                    Debug.Log("showing rate us");
                    // Message box to explain the user what this rate dialog is for
                    MobileNativeDialog dialog = new MobileNativeDialog(LocalizationManager.GetTermTranslation("Like this game?"), LocalizationManager.GetTermTranslation("Do you want to rate us?"));
                    dialog.OnComplete += onDialogClose;

                    // Saving the new time here means the next prompt waits another two hours
                    // whatever the answer.
                    PlayerPrefs.SetString("rateUs", "" + DateTime.Now.ToBinary());
                }
            }

            

        }
            
        
    }

    private void onDialogClose(MNDialogResult e)
    {
        switch (e)
        {
            case MNDialogResult.YES:

                //show native window with rating
                //MobileNativeRateUs layout depends from platform
                MobileNativeRateUs rateUs = new MobileNativeRateUs(LocalizationManager.GetTermTranslation("Thanks in advance!"), LocalizationManager.GetTermTranslation("This will help us make more great games for you!"));
                rateUs.OnComplete += onRatePopUpClose;
                //setting app id (ios only)
                rateUs.SetAppleId(GameConstants.appleId);
                //setting android app url (android only)
                rateUs.SetAndroidAppUrl("market://details?id=" + Application.bundleIdentifier);
                //Open native rate us dialog window 
                rateUs.Start();

                break;
            case MNDialogResult.NO:

                // Message box to explain the user what this rate dialog is for
                MobileNativeDialog dialog = new MobileNativeDialog(LocalizationManager.GetTermTranslation("This is unfortunate!"), LocalizationManager.GetTermTranslation("Can you mail us telling us why?"));
                dialog.OnComplete += onFeedbackDialogClose;

                break;
        }
    }

    private void onFeedbackDialogClose(MNDialogResult e)
    {
        switch (e)
        {
            case MNDialogResult.YES:

                menuManager.OpenSettingsMenu(true);

                break;
            case MNDialogResult.NO:

                

                // Nothing is stored on no, so the two-hour cycle simply continues.
                break;
        }
    }

    void onRatePopUpClose(MNDialogResult e)
    {
        if (e == MNDialogResult.RATED || e == MNDialogResult.DECLINED)
        {
            // Any other result leaves the timestamp in place, so the player is asked again later.
            PlayerPrefs.SetString("rateUs", "-1");
        }
    }
}
