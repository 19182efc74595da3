/*
 * Holds unit tests of the experience curve and of the store's pack rules, plus an isolated
 * three-start run of the save file. Experience is checked both by adding in steps and by building
 * from a total, and the two must agree. Packs are checked for group blocking and for expiry by
 * date. The save test writes state, restarts to load it before any frame runs, then overwrites the
 * file with a list of another type and starts again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using UnityEngine;
using Xunit;

#pragma warning disable SYSLIB0011 // the save file is a BinaryFormatter file

namespace Tests
{
    /// <summary>Experience levels, the store's packs, and the save file.</summary>
    public class ProgressTests
    {
        [Fact]
        public void Levels_cost_fifty_plus_the_level_squared_whether_exp_is_added_or_rebuilt_from_a_total()
        {
            var exp = new GameExperienceManager();
            // Worked example: 50 stays at level 1 with 50 exp. Adding 1 reaches 51, the cost of
            // level 1 (50 + 1²), giving level 2 at 0 exp with 54 (50 + 2²) needed. Adding 69 then
            // leaves 69 - 54 = 15 exp in level 3, for a total of 120.
            exp.AddExperience(50);
            Assert.Equal((1, 50), (exp.Level, exp.Exp));
            exp.AddExperience(1);   // level 1 costs 51
            Assert.Equal((2, 0, 54), (exp.Level, exp.Exp, exp.GetLevelExp()));
            exp.AddExperience(69);  // level 2 costs 54
            Assert.Equal((3, 15, 120), (exp.Level, exp.Exp, exp.TotalExp));

            // Built from totals, 51 is exactly level 1's cost, which gives level 2 with 0 exp. 120
            // = 51 + 54 + 15 gives level 3 with 15 exp.
            var total = new GameExperienceManager(51);
            Assert.Equal((2, 0), (total.Level, total.Exp));
            total = new GameExperienceManager(120);
            Assert.Equal((3, 15), (total.Level, total.Exp));
        }

        [Fact]
        public void An_active_pack_blocks_its_group_and_an_expired_one_leaves_the_active_packs()
        {
            var store = new GameStoreManager();
            // With packs 2 and 8 active, packs 1, 3 and 9 are blocked and 5 is open. Activating 5
            // then blocks 4.
            store.PacksActive = new List<int> { 2, 8 };
            Assert.False(store.IsPackAvailable(1));
            Assert.False(store.IsPackAvailable(3));
            Assert.False(store.IsPackAvailable(9));
            Assert.True(store.IsPackAvailable(5));
            store.PacksActive.Add(5);
            Assert.False(store.IsPackAvailable(4));

            // Packs 1-3 and 7-9 run on the booster date, packs 4-6 on the money booster date.
            DateTime later = DateTime.Now.AddHours(1);
            store.BoosterDate = later;
            store.MoneyBoosterDate = DateTime.Now.AddMinutes(-1);
            Assert.Equal(later, store.GetPackTimer(2));
            Assert.Equal(later, store.GetPackTimer(8));
            // Pack 5's money booster date has passed, so reading its timer gives null and removes
            // 5 from PacksActive, which frees 4.
            Assert.Null(store.GetPackTimer(5));
            Assert.Equal(new[] { 2, 8 }, store.PacksActive);
            Assert.True(store.IsPackAvailable(4));

            store.BoosterDate = DateTime.Now.AddMinutes(-1);
            // Only pack 8's timer is read, so only 8 leaves the list even though 2 shares the same
            // past date.
            Assert.Null(store.GetPackTimer(8));
            Assert.Equal(new[] { 2 }, store.PacksActive);
        }

        [Fact]
        public void Progress_is_saved_and_loaded_through_a_restart_and_a_save_file_of_another_type_is_refused()
        {
            Isolated.NewWorld();
            Isolated.Run(PlayAndSave);
            Isolated.Run(RestartAndLoad);
            Isolated.Run(StartOnARefusedSave);
        }

        /// <summary>
        /// A fixed DateTime, so that the loaded value can be compared exactly.
        /// </summary>
        static readonly DateTime Booster = new DateTime(2030, 1, 2, 3, 4, 5);

        static void PlayAndSave()
        {
            // The new Play provides the global object. Its managers and fields are replaced before
            // Save writes them.
            new Play();
            GlobalGameObject game = GlobalGameObject.game;
            game.experienceManager = new GameExperienceManager(120);
            game.moneyManager = new GameMoneyManager(777);
            game.profileManager = new GameProfileManager(9, 4, 0, 0);
            game.storeManager.CardIndex = 2;
            game.storeManager.AvatarIndex = 3;
            // RestartAndLoad expects these four lists back, in order, as ChatOwned, CardsOwned,
            // AvatarsOwned and PacksActive.
            game.storeManager.setGameStoreArrays(new List<int> { 0, 1 }, new List<int> { 6, 2 }, new List<int> { 0, 3 }, new List<int> { 5 });
            game.storeManager.BoosterDate = Booster;
            game.aIManager.DefeatedBots.AddRange(new[] { 0, 1 });
            game.userName = "Saved";
            game.shortCode = "CODE7";
            game.fbid = "fb7";
            // Only gift requests are blocked here, so after loading, friendRequestsBlocked must be
            // false.
            game.giftRequestsBlocked = true;
            game.highestElo = 1234;
            game.Save();
        }

        static void RestartAndLoad()
        {
            Scenes.Start();   // the global object loads the save file as it wakes; no frame has run yet
            GlobalGameObject game = GlobalGameObject.game;
            // These values come from the manager constructors above: 120 total exp, 777 coins, 9
            // games and 4 won.
            Assert.Equal((120, 777, 9, 4), (game.experienceManager.TotalExp, game.moneyManager.Money, game.profileManager.NoGames, game.profileManager.GamesWon));
            GameStoreManager store = game.storeManager;
            Assert.Equal((2, 3, Booster), (store.CardIndex, store.AvatarIndex, store.BoosterDate));
            Assert.Equal(new[] { 0, 1, 6, 2, 0, 3, 5 }, new[] { store.ChatOwned, store.CardsOwned, store.AvatarsOwned, store.PacksActive }.SelectMany(l => l));
            Assert.Equal(new[] { 0, 1 }, game.aIManager.DefeatedBots);
            Assert.Equal(("Saved", "CODE7", "fb7", false, true, 1234),
                (game.userName, game.shortCode, game.fbid, game.friendRequestsBlocked, game.giftRequestsBlocked, game.highestElo));

            // Overwrites the save with a BinaryFormatter list of strings, which is not the save's
            // type.
            using (FileStream file = File.Create(Application.persistentDataPath + "/GameData.dat"))
                new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
        }

        /// <summary>The save file is not read: the start goes on with fresh managers.</summary>
        static void StartOnARefusedSave()
        {
            Scenes.Start();
            Engine.Run(3);
            // After three seconds no error may be logged, DefeatedBots must be empty and the
            // server data must still have been refreshed.
            Assert.Empty(Engine.Errors);
            Assert.Empty(GlobalGameObject.game.aIManager.DefeatedBots);
            Assert.True(GlobalGameObject.game.dataRefreshed);
        }
    }
}
