using System.Collections.Generic;
using ArabicSupport;

/// <summary>
/// Fixed game data: stake levels, chat phrases, store rules and store ids.
/// </summary>
public static class GameConstants
{
    /// <summary>
    /// One stake level of online play.
    /// </summary>
    public class Level
    {
        /// <summary>Coins staked, and lost on a defeat.</summary>
        public int bid;
        /// <summary>Coins won.</summary>
        public int reward;
        /// <summary>Player level that unlocks it.</summary>
        public int requiredLevel;

        public Level(int bid, int reward, int requiredLevel)
        {
            this.bid = bid;
            this.reward = reward;
            this.requiredLevel = requiredLevel;
        }
    }

    /// <summary>
    /// The six stake levels, Level_0 to Level_5 of the level selection.
    /// </summary>
    public static readonly Level[] levels =
    {
        new Level(100, 180, 1),
        new Level(500, 900, 3),
        new Level(1000, 1800, 6),
        new Level(5000, 9000, 10),
        new Level(10000, 18000, 15),
        new Level(50000, 90000, 20)
    };

    /// <summary>
    /// Eight phrases a pack. Pack 0 is owned from the start; pack 6 holds the game's own calls:
    /// 0 Baloot, 1 Sun, 2 the first bidder's turn, 3 take, 4 pass, 6 Ashkel.
    /// </summary>
    private static readonly string[][] chatValues =
    {
        new string[] { "السلام عليكم", "هلا والله", "يعطيك العافية", "شكرا", "يلا بسرعة", "ما عليه", "ههههه", "مع السلامة" },
        new string[] { "لعب حلو", "أحسنت", "صح لسانك", "كفو", "ما قصرت", "والله إنك ذيب", "مبروك", "تستاهل" },
        new string[] { "ركز معي", "انتبه", "لا تخاف", "خلها علي", "أنا معك", "وش هذا", "تأخرت", "فكر زين" },
        new string[] { "حظ أوفر", "قربت", "مرة ثانية", "ما يصير", "صبر", "لا تزعل", "بنرجع", "الجاية لنا" },
        new string[] { "يا ساتر", "والله ما توقعت", "هذي قوية", "ليش كذا", "مو معقول", "شفت", "خطير", "ولا يهمك" },
        new string[] { "صباح الخير", "مساء الخير", "كيف الحال", "الحمد لله", "تشرفنا", "حياك", "الله يحييك", "تصبح على خير" },
        new string[] { "بلوت", "صن", "بسم الله", "حكم", "بس", "دبل", "أشكل", "قهوة" }
    };

    /// <summary>
    /// Phrase index (0 to 7) of chat pack pack, shaped for display; empty when there is none.
    /// </summary>
    public static string ChatValues(int pack, int index)
    {
        if (pack < 0 || pack >= chatValues.Length || index < 0 || index >= chatValues[pack].Length)
            return string.Empty;
        return ArabicFixer.Fix(chatValues[pack][index]);
    }

    /// <summary>
    /// Booster packs that cannot be active together: packs of one group share one timer (see
    /// GameStoreManager.GetPackTimer).
    /// </summary>
    public static readonly List<List<int>> packCollisions = new List<List<int>>
    {
        new List<int> { 1, 2, 3 },
        new List<int> { 4, 5, 6 },
        new List<int> { 7, 8, 9 }
    };

    /// <summary>
    /// Highest price that one free avatar (index 0) or two free avatars (index 1) may take.
    /// </summary>
    public static readonly int[] avatarTiers = { 500, 1000 };

    /// <summary>
    /// Same as avatarTiers for card designs.
    /// </summary>
    public static readonly int[] cardsTiers = { 500, 1000 };

    /// <summary>
    /// App Store id for the rating dialog; the game has no store entry here, so it is a
    /// placeholder.
    /// </summary>
    public static readonly string appleId = "000000000";
}
