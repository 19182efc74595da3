// Stand-in for the game's Kii backend (the server code behind the Kii SDK stand-in): its store
// price table. Public so the host can build the store's rows from it: one row per id, the row's
// price label showing the price (0 for the items every account starts with).
//
// Packs: a timed pack stays active for its Days from the purchase, until the date field it sets
// (BoosterDate: packs 1-3 and 7-9; MoneyBoosterDate: packs 4-6); pack 0 has no timer and stays.
// Packs sharing a date field share one end date: buying one sets that date to the later of its
// current value and now + Days. A pack may also give free items: FreeAvatar / FreeCards add to
// the user's count of free avatars / card sets (at most 2); while the count is n, an avatar / card
// set priced at most AvatarTiers[n-1] / CardsTiers[n-1] costs nothing and takes one from the count
// (the game's store shows the same items as free, from its GameConstants tiers, which match).
// Packs 8 and 9 are the ones the game shows no ads for. Which packs may be active together is the
// game's business (GameConstants.packCollisions, GameStoreManager); the server only refuses a pack
// that is already active.
namespace KiiServer
{
    /// <summary>Which of the user's dates a pack sets.</summary>
    public enum PackTimer { None, BoosterDate, MoneyBoosterDate }

    /// <summary>A booster pack: its price and what it does while active.</summary>
    public sealed class PackPrice
    {
        public PackPrice(int id, string name, int price, int days, PackTimer timer,
            int expMultiplier = 1, int moneyMultiplier = 1, int freeAvatar = 0, int freeCards = 0)
        {
            Id = id; Name = name; Price = price; Days = days; Timer = timer;
            ExpMultiplier = expMultiplier; MoneyMultiplier = moneyMultiplier;
            FreeAvatar = freeAvatar; FreeCards = freeCards;
        }

        public int Id { get; }
        public string Name { get; }
        public int Price { get; }
        /// <summary>How long the pack stays active (0: no timer).</summary>
        public int Days { get; }
        public PackTimer Timer { get; }
        /// <summary>Multiplies the exp of each online game while active.</summary>
        public int ExpMultiplier { get; }
        /// <summary>Multiplies the coins won by each online win while active.</summary>
        public int MoneyMultiplier { get; }
        /// <summary>Free avatars it gives.</summary>
        public int FreeAvatar { get; }
        /// <summary>Free card sets it gives.</summary>
        public int FreeCards { get; }
    }

    /// <summary>Prices in coins, by item id (the index).</summary>
    public static class PriceTable
    {
        /// <summary>Chat packs 0-6 (pack 0 is owned from the start; pack 6 holds the game's phrases).</summary>
        public static readonly int[] Chats = { 0, 500, 500, 750, 750, 1000, 1500 };

        /// <summary>Card sets 0-6 (set 6 is owned from the start).</summary>
        public static readonly int[] Cards = { 500, 750, 1000, 1500, 2500, 5000, 0 };

        /// <summary>Avatars 0-11 (avatar 0 is owned from the start).</summary>
        public static readonly int[] Avatars = { 0, 500, 500, 1000, 1000, 1500, 2000, 2500, 3000, 4000, 5000, 7500 };

        /// <summary>Highest avatar price that is free while the user has one (index 0) or two (index 1) free avatars.</summary>
        public static readonly int[] AvatarTiers = { 500, 1000 };

        /// <summary>The same for card sets.</summary>
        public static readonly int[] CardsTiers = { 500, 1000 };

        /// <summary>Packs 0-9.</summary>
        public static readonly PackPrice[] Packs =
        {
            new PackPrice(0, "Starter pack", 500, 0, PackTimer.None, freeAvatar: 1, freeCards: 1),
            new PackPrice(1, "Exp booster, 1 day", 1000, 1, PackTimer.BoosterDate, expMultiplier: 2),
            new PackPrice(2, "Exp booster, 3 days", 2500, 3, PackTimer.BoosterDate, expMultiplier: 2, freeCards: 1),
            new PackPrice(3, "Exp booster, 7 days", 5000, 7, PackTimer.BoosterDate, expMultiplier: 2, freeAvatar: 1, freeCards: 1),
            new PackPrice(4, "Coin booster, 1 day", 1000, 1, PackTimer.MoneyBoosterDate, moneyMultiplier: 2),
            new PackPrice(5, "Coin booster, 3 days", 2500, 3, PackTimer.MoneyBoosterDate, moneyMultiplier: 2, freeAvatar: 1),
            new PackPrice(6, "Coin booster, 7 days", 5000, 7, PackTimer.MoneyBoosterDate, moneyMultiplier: 2, freeAvatar: 2, freeCards: 2),
            new PackPrice(7, "Triple exp, 7 days", 10000, 7, PackTimer.BoosterDate, expMultiplier: 3),
            new PackPrice(8, "No ads, 7 days", 3000, 7, PackTimer.BoosterDate),
            new PackPrice(9, "No ads and double exp, 30 days", 10000, 30, PackTimer.BoosterDate, expMultiplier: 2, freeAvatar: 2, freeCards: 2),
        };

        /// <summary>Coins a new account starts with.</summary>
        public const int StartingMoney = 1000;

        /// <summary>Coins a watched reward video adds.</summary>
        public const int VideoBonus = 200;

        /// <summary>The daily bonus on day n of a run of daily claims: 100 + 50 (n - 1), at most 400 (day 7 on).</summary>
        public static int DailyBonus(int day)
        {
            if (day < 1) return 0;
            return 100 + 50 * (System.Math.Min(day, 7) - 1);
        }
    }
}
