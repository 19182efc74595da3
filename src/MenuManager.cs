/*
 * Switches the visible menu among a set of NGUIMenuBehaviour panels under this object. Awake
 * initialises every menu child, and Start opens the language menu on first launch or the main menu
 * otherwise. Every Open* method goes through ChangeMenu, which closes CurrentMenu and, when the
 * close finishes, opens whichever menu CurrentMenu then names. Some Open* methods first write
 * state into the target menu, such as a store grid index, a profile or an invited friend, and the
 * connection-gated ones refuse to switch while offline. Escape returns to the main menu unless a
 * network load is running.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    private NGUIMenuBehaviour[] menus;

    public NGUIMenuBehaviour CurrentMenu;
    public NGUIMenuBehaviour LanguageMenu;
    public NGUIMenuBehaviour MainMenu;
    public NGUIMenuBehaviour StoreMenu;
    public NGUIMenuBehaviour ProfileMenu;

    public NGUIMenuBehaviour AISelectionMenu;
    public NGUILevelSelectionBehaviour LevelSelectionMenu;

    public NGUIMenuBehaviour SettingsMenu;

    private NetworkLoadingBehaviour loadingBehaviour;

    void Awake()
    {
        // Passing true includes inactive children, so menus hidden at startup are initialised too,
        // before Start opens one.
        menus = GetComponentsInChildren<NGUIMenuBehaviour>(true);
        foreach(NGUIMenuBehaviour menu in menus)
        {
            menu.Init();
        }
    }

    void Start()
    {
        loadingBehaviour = NetworkLoadingBehaviour.Instance;
        // Without the key the language menu opens first; this class only reads the key and never
        // writes it.
        if (PlayerPrefs.HasKey("openedOnce"))
        {
            CurrentMenu = MainMenu;
        }
        else
        {
            CurrentMenu = LanguageMenu;
        }
        CurrentMenu.Open(null);
    }

    public void ChangeMenu(NGUIMenuBehaviour menu)
    {
        // The callback reads CurrentMenu when it runs, so it opens the new menu assigned below
        // only if Close calls it after this method returns.
        CurrentMenu.Close(() => {
            CurrentMenu.Open(null);
        });
        CurrentMenu = menu;
    }

    public void OpenMainMenu()
    {
        ChangeMenu(MainMenu);
    }

    public void OpenStoreMenu()
    {
        ChangeMenu(StoreMenu);
    }

    public void OpenStoreAvatarMenu()
    {
        ((NGUIStoreBehaviour)StoreMenu).customGridIndex = 3;
        ChangeMenu(StoreMenu);
    }

    public void OpenStorePacksMenu()
    {
        ((NGUIStoreBehaviour)StoreMenu).customGridIndex = 4;
        ChangeMenu(StoreMenu);
    }

    public void OpenProfileMenu()
    {
        ChangeMenu(ProfileMenu);
    }

    public void OpenUserProfile(string userId)
    {
        NetworkLoadingBehaviour.Instance.StartLoading();
        GlobalGameObject.game.api.GetUserProfile(userId, response =>
        {
            NetworkLoadingBehaviour.Instance.EndLoading();
            if (response.error == null)
            {
                ((NGUIProfileBehaviour) ProfileMenu).otherUserId = userId;
                ((NGUIProfileBehaviour) ProfileMenu).otherUser = response.user;
                ChangeMenu(ProfileMenu);
            }
            else
            {
                GlobalGameObject.game.ShowMessage("Error retreiving user info", null);
            }
        });
    }

    public void OpenLevelSelectionMenu()
    {
        if (GlobalGameObject.game.photonManager.connected)
        {
            // Clears any friend id left over from OpenFriendMatchingMenu, so this opens a plain
            // match.
            LevelSelectionMenu.invitedFriendId = null;
            ChangeMenu(LevelSelectionMenu);
        }
        else
        {
            GlobalGameObject.game.ShowMessage("Can't connect, please check your connection", null);
        }
    }

    public void OpenAISelectionMenu()
    {
        ChangeMenu(AISelectionMenu);
    }

    public void OpenTournamentMenu()
    {
        GlobalGameObject.game.ShowMessage("Coming Soon", null);
    }

    public void OpenFriendMatchingMenu(string friendId)
    {
        if (GlobalGameObject.game.photonManager.connected)
        {
            LevelSelectionMenu.invitedFriendId = friendId;
            ChangeMenu(LevelSelectionMenu);
        }
        else
        {
            GlobalGameObject.game.ShowMessage("Can't connect, please check your connection", null);
        }
    }

    public void OpenSettingsMenu(bool showContact = false)
    {
        NGUISettingsBehaviour.openContact = showContact;
        ChangeMenu(SettingsMenu);
    }

    void Update()
    {
        // Esc keyboard button
        if (Input.GetKeyDown(KeyCode.Escape) && !loadingBehaviour.IsLoading && CurrentMenu != MainMenu)
        {
            ChangeMenu(MainMenu);
        }
    }
}
