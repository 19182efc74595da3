// The host's builder for MenuScene: the store menu. Its rows come from the server stand-in's price
// table, one per id, named as NGUIStoreBehaviour and NGUIStorePurchaseBehaviour expect:
// "2Free <id>" with Bg and Buttons/Free|Owned|Active (each a "price" label first, then "displayP"),
// and a Timer on packs. The coin rows are "Coins <n>" with Buttons/Buy (n 0 is the reward video,
// n 1-5 the coin packs of IAPManager).
using KiiServer;
using UnityEngine;

namespace Host
{
    public static partial class MenuScene
    {
        static readonly string[] Tabs = { "Coins", "Chat", "Cards", "Avatars", "Packs" };
        static readonly string[] TabMethods = { "ShowCurrency", "ShowChat", "ShowCards", "ShowAvatars", "ShowPacks" };

        static NGUIStoreBehaviour Store(GameObject root)
        {
            var store = Kit.Child<NGUIStoreBehaviour>(root, "Store Menu");
            GameObject s = store.gameObject;
            var buy = s.AddComponent<NGUIStorePurchaseBehaviour>();
            store.moneyLabel = Kit.Label(s, "Coins");
            Kit.Button(s, "Back", store, "GoToMainMenu");
            Kit.Button(s, "Prev", store, "PressPrev");
            Kit.Button(s, "Next", store, "PressNext");

            // Tabs and grids share their order (the tab index is the grid's child index).
            GameObject tabs = Kit.Child(s, "Tabs");
            store.ButtonControlsSelection = new GameObject[Tabs.Length];
            for (int i = 0; i < Tabs.Length; i++)
                store.ButtonControlsSelection[i] = Kit.Sprite(Kit.Button(tabs, Tabs[i], store, TabMethods[i]).gameObject, "Selected").gameObject;
            store.scrollView = Kit.Child(s, "Scroll View");
            store.scrollView.AddComponent<UIPanel>();
            store.scrollView.AddComponent<UIScrollView>();

            GameObject coins = Grid(store, "CurrencyGrid");
            for (int n = 0; n <= IAPManager.CoinPacks.Length; n++)
            {
                string amount = n == 0 ? "+" + PriceTable.VideoBonus : IAPManager.CoinPacks[n - 1].ToString();
                GameObject row = StoreRow(coins, store, "Coins " + n, "coins" + n, n == 0 ? "Free coins" : amount + " coins",
                    n == 0 ? "Watch a video to get coins" : "A pack of coins");
                string id = n.ToString();
                On(Kit.Button(row.transform.Find("Buttons").gameObject, "Buy", label: amount), () => buy.BuyIAP(id));
            }

            GameObject chats = Grid(store, "ChatGrid");
            for (int id = 0; id < PriceTable.Chats.Length; id++)
                StoreItem(chats, store, buy, id, PriceTable.Chats[id], "chat" + id, "Chat pack " + id, "Eight phrases for the game's chat");
            GameObject cards = Grid(store, "CardsGrid");
            for (int id = 0; id < PriceTable.Cards.Length; id++)
                StoreItem(cards, store, buy, id, PriceTable.Cards[id], "cards" + id + "-back", "Card set " + id, "A design for your cards");
            GameObject avatars = Grid(store, "AvatarsGrid");
            for (int id = 0; id < PriceTable.Avatars.Length; id++)
                StoreItem(avatars, store, buy, id, PriceTable.Avatars[id], "avatar" + id, "Avatar " + id, "A picture for your profile");
            GameObject packs = Grid(store, "PacksGrid");
            foreach (PackPrice pack in PriceTable.Packs)
            {
                GameObject row = StoreItem(packs, store, buy, pack.Id, pack.Price, "pack" + pack.Id, pack.Name, Describe(pack));
                UILabel timer = Kit.Label(row, "Timer");
                timer.gameObject.AddComponent<CountdownTimer>().lbl = timer;
            }

            StorePopup(store);
            return store;
        }

        /// <summary>A grid of the store: sorted by name (the code renames rows "0Active", "1Owned", "2Free"), centred on a child.</summary>
        static GameObject Grid(NGUIStoreBehaviour store, string name)
        {
            UIGrid grid = Kit.Child<UIGrid>(store.scrollView, name);
            grid.sorting = UIGrid.Sorting.Alphabetic;
            grid.gameObject.AddComponent<UICenterOnChild>();
            if (name != "CurrencyGrid") grid.gameObject.AddComponent<StoreButtonRenamer>();
            return grid.gameObject;
        }

        /// <summary>A row that opens the store's popup when tapped.</summary>
        static GameObject StoreRow(GameObject grid, NGUIStoreBehaviour store, string name, string sprite, string title, string description)
        {
            GameObject row = Kit.Child(grid, name);
            OpenStorePopup popup = row.AddComponent<OpenStorePopup>();
            popup.storeBehaviour = store;
            popup.title = title;
            popup.description = description;
            Kit.Child(row, "Buttons");
            Kit.Sprite(row, "Bg", sprite);
            return row;
        }

        /// <summary>An item row: Free buys it (a pack is bought by activating it), Owned makes a card set or avatar the active one.</summary>
        static GameObject StoreItem(GameObject grid, NGUIStoreBehaviour store, NGUIStorePurchaseBehaviour buy, int id, int price,
            string sprite, string title, string description)
        {
            GameObject row = StoreRow(grid, store, "2Free " + id, sprite, title, description);
            GameObject buttons = row.transform.Find("Buttons").gameObject;
            Transform item = row.transform;
            string type = grid.name;
            UIButton free = StateButton(buttons, "Free", price.ToString()), owned = StateButton(buttons, "Owned", "Owned");
            StateButton(buttons, "Active", "Active");
            if (type == "PacksGrid") On(free, () => buy.MakeActive(item, type));
            else On(free, () => buy.MakeOwned(item, type));
            if (type == "CardsGrid" || type == "AvatarsGrid") On(owned, () => buy.MakeActive(item, type));
            return row;
        }

        static UIButton StateButton(GameObject buttons, string name, string price)
        {
            UIButton button = Kit.Button(buttons, name);
            Kit.Label(button.gameObject, "price", price);
            Kit.Label(button.gameObject, "displayP").gameObject.SetActive(false);
            return button;
        }

        static string Describe(PackPrice pack)
        {
            string text = pack.Days > 0 ? "For " + pack.Days + " day(s)." : "Once.";
            if (pack.ExpMultiplier > 1) text += " Exp x" + pack.ExpMultiplier + ".";
            if (pack.MoneyMultiplier > 1) text += " Coins x" + pack.MoneyMultiplier + ".";
            if (pack.FreeAvatar > 0) text += " Free avatars: " + pack.FreeAvatar + ".";
            if (pack.FreeCards > 0) text += " Free card sets: " + pack.FreeCards + ".";
            if (pack.Id == 8 || pack.Id == 9) text += " No ads.";
            return text;
        }

        /// <summary>The item popup: a container per grid (the chat phrases, the card faces), and a copy of the item's buttons.</summary>
        static void StorePopup(NGUIStoreBehaviour store)
        {
            store.popupContainer = Kit.Child<UIPanel>(store.gameObject, "Popup");
            GameObject p = store.popupContainer.gameObject;
            store.popupTitle = Kit.Label(p, "Title");
            store.popupDescription = Kit.Label(p, "Description");
            store.popupButtons = Kit.Child(p, "Buttons").transform;
            store.popupSpecificContainers = Kit.Child(p, "Containers").transform;
            GameObject containers = store.popupSpecificContainers.gameObject;
            foreach (string grid in new[] { "CurrencyGrid", "CardsGrid", "AvatarsGrid", "PacksGrid" })
                Kit.Sprite(Kit.Child(containers, grid), "Sprite");
            GameObject faces = Kit.Child(containers.transform.Find("CardsGrid").gameObject, "Cards");
            foreach (string face in new[] { "AS", "KH", "QD", "JC" }) Kit.Sprite(faces, face);
            GameObject chats = Kit.Child(Kit.Child(containers, "ChatGrid"), "chats");
            for (int i = 0; i < 8; i++) Kit.Label(chats, "Phrase " + i);
            Kit.Button(p, "Close", store, "ClosePopup");
            p.SetActive(false);
        }
    }
}
