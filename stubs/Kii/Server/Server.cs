// Stand-in for the game's Kii backend: the app's server code and data behind the Kii SDK
// stand-in. Users (with an access token), their "mydata" objects, friends and friend requests,
// notifications, pushes waiting for their recipient, the store, rewards, leaderboards and
// contact messages, all kept in one JSON file (server.json) in the folder named by the
// environment variable GAME_SERVER (default data/server under the working directory). The file
// is re-read before each request and written after it, under a lock file (server.lock), so hosts
// sharing GAME_SERVER are devices of one backend. GAME_SERVER is read at each request.
//
// Rules:
// - A new account starts with PriceTable.StartingMoney coins, chat pack 0, card set 6, avatar 0,
//   elo 1000 and a unique six-character lower-case short code (its friend code).
// - WinGame / LoseGame (arguments: ourScore, theirScore, theirRank, myRank, roundsPlayed and the
//   stake: level, bid, reward). With E = 1 / (1 + 10^((theirRank - myRank) / 400)):
//     win:  coins + reward x the money booster's multiplier;
//           exp + (20 + 5 level + roundsPlayed + max(0, ourScore - theirScore) / 10) x the exp multiplier;
//           elo + max(1, round(32 (1 - E))); games + 1, wins + 1.
//     loss: coins - bid (not below 0); exp + (5 + level + roundsPlayed) x the exp multiplier;
//           elo - max(1, round(32 E)) (not below 0); games + 1.
//   highestElo keeps the highest elo; lastRank is the elo after the game, highestRank the highest.
//   The multipliers are the highest of the active packs' (see PriceTable), 1 without a pack.
// - Daily bonus: claimable once per calendar day (local date); claiming on the day after the last
//   claim continues the run of days, otherwise the run starts again at day 1; the amount is
//   PriceTable.DailyBonus(day).
// - Reward video: PriceTable.VideoBonus coins per claim.
// - A purchase checks the price (PriceTable) against the coins and takes it; an owned item or an
//   active pack is refused; while the user has free avatars / card sets (freeAvatar / freeCards),
//   one within the tier of that count is free and takes one from the count (see PriceTable). A
//   bought avatar becomes the active one.
// - Friends: a request waits until the other user accepts it (or asks back: then both are
//   friends at once, and both are told); accepting makes both friends and tells the requester.
//   Asking a friend for help needs the friendship; a gift moves coins to any user. Each of these
//   leaves a notification (id, type, relatedUser, time, data: senderName, senderAvatar, amount)
//   in the recipient's list and queues a push of it for the recipient; loading the data
//   (GetMyData) drops the queued pushes of notifications it brings. SendNotificationToUser
//   queues the sender's data as a push under the type given (invites, refusals), nothing kept.
// - LinkFacebook (accessToken, fbid, friendIds): the server has no Facebook to ask, so it takes
//   the fbid the app sends and remembers which Facebook id the token belongs to (for
//   LoginWithFacebookToken); it befriends the users linked to the friend ids (they are told).
// - The app version the server expects is "version" at the top of the file (1.0 at first).
// - Leaderboards rank users by elo (then name, then id): the five above and the five below the
//   caller, and the top twenty.
// Error codes (as the game tests them): 0 avatar not owned, 1 not enough coins, 2 bad arguments,
// 3 unknown item, 4 already owned or active, 5 not friends, 6 that is you, 7 already a friend,
// 8 user not found, 9 the user blocks gift requests, 10 the user blocks friend requests,
// 11 the Facebook account is linked to another account, 12 no such friend request,
// 13 no such notification, 14 daily bonus already claimed today, 15 invalid amount,
// 16 empty text, 17 this account is linked to another Facebook account, 18 invalid game report.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using JsonOrg;
using KiiCorp.Cloud.Storage;

namespace KiiServer
{
    /// <summary>The backend's requests (used by the Kii SDK stand-in) and its file.</summary>
    public static class Server
    {
        public const string FileName = "server.json";
        const string LockName = "server.lock";

        /// <summary>The version of the app the server expects; an older app is outdated.</summary>
        public const string DefaultVersion = "1.0";

        /// <summary>The backend's folder: GAME_SERVER, or data/server under the working directory.</summary>
        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_SERVER");
                return Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine("data", "server") : dir);
            }
        }

        // ------------------------------------------------------------------ accounts

        /// <summary>A new account with its mydata object: { id, access token }.</summary>
        internal static string[] Register()
        {
            return Transaction(state =>
            {
                var account = new Account { id = NewId(state), token = RandomHex(32) };
                account.mydata = MyData.New(account.id, NewShortCode(state), "Player" + (state.users.Count + 1));
                state.users.Add(account);
                return new[] { account.id, account.token };
            });
        }

        /// <summary>The account of an access token: { id, access token }.</summary>
        internal static string[] Login(string token)
        {
            return Read(state =>
            {
                var account = state.ByToken(token);
                if (account == null) throw new UnauthorizedAccessException("Unknown access token.");
                return new[] { account.id, account.token };
            });
        }

        /// <summary>The account linked to the Facebook account of a token: { id, access token }.</summary>
        internal static string[] LoginWithFacebook(string facebookToken)
        {
            return Read(state =>
            {
                string fbid;
                if (!state.facebookTokens.TryGetValue(facebookToken, out fbid))
                    throw new UnauthorizedAccessException("Unknown Facebook access token.");
                var account = state.users.FirstOrDefault(u => u.mydata.fbid == fbid);
                if (account == null) throw new UnauthorizedAccessException("No account is linked to this Facebook account.");
                return new[] { account.id, account.token };
            });
        }

        // ------------------------------------------------------------------ buckets and pushes

        /// <summary>The objects of an app bucket whose field (as text) is one of the values.</summary>
        internal static List<JsonObject> QueryBucket(string token, string bucket, string field, string[] values)
        {
            return Read(state =>
            {
                if (state.ByToken(token) == null) throw new UnauthorizedAccessException("Unknown access token.");
                var found = new List<JsonObject>();
                if (bucket != "mydata") return found;
                foreach (var account in state.users)
                {
                    var o = new JsonObject(JsonSerializer.Serialize(account.mydata, Options));
                    if (o.Has(field) && values.Contains(o.GetString(field))) found.Add(o);
                }
                return found;
            });
        }

        static string lastEmptyStamp;

        /// <summary>Takes the pushes waiting for the user of the token (none for an unknown token).</summary>
        internal static List<PushToUserMessage> TakePushes(string token)
        {
            var messages = new List<PushToUserMessage>();
            string path = Path.Combine(Folder, FileName);
            if (!File.Exists(path)) return messages;
            // Unchanged since a look that found nothing: still nothing.
            var info = new FileInfo(path);
            string stamp = path + "|" + token + "|" + info.LastWriteTimeUtc.Ticks + "|" + info.Length;
            if (stamp == lastEmptyStamp) return messages;
            Transaction(state =>
            {
                var account = state.ByToken(token);
                if (account == null || account.pushes.Count == 0) throw new NothingToWrite();
                foreach (var push in account.pushes)
                    messages.Add(new PushToUserMessage(push.topic, new JsonObject(push.data.ToJsonString())));
                account.pushes.Clear();
                return 0;
            }, tolerateNothing: true);
            if (messages.Count == 0)
            {
                info.Refresh();
                lastEmptyStamp = path + "|" + token + "|" + info.LastWriteTimeUtc.Ticks + "|" + info.Length;
            }
            return messages;
        }

        // ------------------------------------------------------------------ server code

        delegate JsonObject Entry(Call call);

        static readonly Dictionary<string, Entry> Entries = new Dictionary<string, Entry>
        {
            { "GetMyData", GetMyData },
            { "GetUserProfile", GetUserProfile },
            { "WinGame", c => GameOver(c, true) },
            { "LoseGame", c => GameOver(c, false) },
            { "AddFriend", c => AddFriend(c, c.Other(c.Text("userId"))) },
            { "AddFriendByCode", AddFriendByCode },
            { "AcceptFriend", AcceptFriend },
            { "RemoveFriend", RemoveFriend },
            { "AskForHelp", AskForHelp },
            { "SendGift", SendGift },
            { "ChangeName", ChangeName },
            { "BuyChat", c => Buy(c, PriceTable.Chats, c.Me.mydata.chatOwned, "chat pack") },
            { "BuyCards", c => Buy(c, PriceTable.Cards, c.Me.mydata.cardsOwned, "card set") },
            { "BuyAvatar", c => Buy(c, PriceTable.Avatars, c.Me.mydata.avatarsOwned, "avatar") },
            { "BuyPack", BuyPack },
            { "SetActiveAvatar", SetActiveAvatar },
            { "ClaimVideoBonus", ClaimVideoBonus },
            { "CheckDailyBonus", CheckDailyBonus },
            { "ClaimDailyBonus", ClaimDailyBonus },
            { "GetLongCode", c => new JsonObject().Put("code", c.Me.id) },
            { "LinkFacebook", LinkFacebook },
            { "GetSurroundingLeaderbords", GetSurroundingLeaderboards },
            { "GetTopLeaderbords", GetTopLeaderboards },
            { "SendNotificationToUser", SendNotificationToUser },
            { "DeleteNotification", DeleteNotification },
            { "ClearNotifications", c => { c.Me.mydata.notifications.Clear(); return new JsonObject(); } },
            { "SubmitContact", SubmitContact },
            { "SetBlockFriendRequests", c => { c.Me.mydata.friendRequestsBlocked = c.Flag("blocked"); return UserReply(c.Me); } },
            { "SetBlockGiftRequests", c => { c.Me.mydata.giftRequestsBlocked = c.Flag("blocked"); return UserReply(c.Me); } },
        };

        /// <summary>
        /// Runs a server code entry as the user of the token. Its reply is JSON; a failure of the
        /// request itself is { "error": { "code", "message" } } and changes nothing.
        /// </summary>
        internal static JsonObject Execute(string token, string entryName, JsonObject args)
        {
            Entry entry;
            if (!Entries.TryGetValue(entryName, out entry))
                throw new InvalidOperationException("The server code has no entry named " + entryName + ".");
            JsonObject reply = null;
            try
            {
                Transaction(state =>
                {
                    var me = state.ByToken(token);
                    if (me == null) throw new UnauthorizedAccessException("Unknown access token.");
                    reply = entry(new Call(state, me, args));
                    return 0;
                });
            }
            catch (Failure f)
            {
                reply = ErrorReply(f.Code, f.Message);
            }
            return reply;
        }

        static JsonObject ErrorReply(int code, string message) =>
            new JsonObject().Put("error", new JsonObject().Put("code", code).Put("message", message));

        // ---- entries

        static JsonObject GetMyData(Call c)
        {
            // The notifications go with the data: their waiting pushes are no longer news.
            c.Me.pushes.RemoveAll(p => p.data != null && p.data.ContainsKey("notification"));
            var notifications = new JsonArray();
            foreach (var n in c.Me.mydata.notifications.OrderByDescending(n => n.time)) notifications.Put(n.ToJson());
            return UserReply(c.Me)
                .Put("notifications", notifications)
                .Put("version", c.State.version ?? DefaultVersion);
        }

        static JsonObject GetUserProfile(Call c)
        {
            var other = c.Other(c.Text("userId"));
            return new JsonObject().Put("user", other == c.Me ? FullUser(other) : PublicUser(other));
        }

        static JsonObject GameOver(Call c, bool won)
        {
            int ourScore = c.Int("ourScore"), theirScore = c.Int("theirScore");
            int theirRank = c.Int("theirRank"), myRank = c.Int("myRank"), rounds = c.Int("roundsPlayed");
            int level = c.Int("level"), bid = c.Int("bid"), reward = c.Int("reward");
            if (ourScore < 0 || theirScore < 0 || rounds < 0 || level < 0 || bid < 0 || reward < 0 || theirRank < 0 || myRank < 0)
                throw new Failure(18, "Invalid game report.");
            var d = c.Me.mydata;
            double expected = 1.0 / (1.0 + Math.Pow(10, (theirRank - myRank) / 400.0));
            int expMultiplier = Multiplier(d, p => p.ExpMultiplier);
            int moneyReward, expReward, eloReward;
            if (won)
            {
                moneyReward = reward * Multiplier(d, p => p.MoneyMultiplier);
                expReward = (20 + 5 * level + rounds + Math.Max(0, ourScore - theirScore) / 10) * expMultiplier;
                eloReward = Math.Max(1, (int)Math.Round(32 * (1 - expected)));
                d.gamesWon++;
            }
            else
            {
                moneyReward = -Math.Min(bid, d.money);
                expReward = (5 + level + rounds) * expMultiplier;
                eloReward = -Math.Min(d.elo, Math.Max(1, (int)Math.Round(32 * expected)));
            }
            d.noGames++;
            d.money += moneyReward;
            d.exp += expReward;
            d.elo += eloReward;
            d.highestElo = Math.Max(d.highestElo, d.elo);
            d.lastRank = d.elo;
            d.highestRank = Math.Max(d.highestRank, d.elo);
            // A loss's eloReward is the elo lost (the loss screen shows it after a minus sign).
            return UserReply(c.Me).Put("moneyReward", moneyReward).Put("expReward", expReward).Put("eloReward", won ? eloReward : -eloReward);
        }

        static JsonObject AddFriendByCode(Call c)
        {
            string code = c.Text("code").Trim().ToLowerInvariant();
            var other = c.State.users.FirstOrDefault(u => u.mydata.shortCode == code);
            if (other == null) throw new Failure(8, "No user has the code " + code + ".");
            return AddFriend(c, other);
        }

        static JsonObject AddFriend(Call c, Account other)
        {
            var me = c.Me;
            if (other == me) throw new Failure(6, "You can't add yourself as a friend.");
            if (me.mydata.friendIds.Contains(other.id)) throw new Failure(7, "Already a friend.");
            if (me.mydata.friendRequests.Contains(other.id))
            {
                // They asked first: asking back accepts (and both hear of it).
                MakeFriends(c, me, other);
                Notify(c.State, me, NotiType.FriendAccept, other, null);
                return new JsonObject();
            }
            if (other.mydata.friendRequestsBlocked) throw new Failure(10, "The user blocks friend requests.");
            if (!other.mydata.friendRequests.Contains(me.id))
            {
                other.mydata.friendRequests.Add(me.id);
                Notify(c.State, other, NotiType.FriendRequest, me, null);
            }
            return new JsonObject();
        }

        static JsonObject AcceptFriend(Call c)
        {
            var other = c.Other(c.Text("userId"));
            if (c.Me.mydata.friendIds.Contains(other.id)) throw new Failure(7, "Already a friend.");
            if (!c.Me.mydata.friendRequests.Contains(other.id)) throw new Failure(12, "This user has not asked to be your friend.");
            MakeFriends(c, c.Me, other);
            return UserReply(c.Me);
        }

        /// <summary>me accepts other's request: both friends, the requests and their notifications gone, other told.</summary>
        static void MakeFriends(Call c, Account me, Account other)
        {
            foreach (var pair in new[] { new[] { me, other }, new[] { other, me } })
            {
                var d = pair[0].mydata;
                if (!d.friendIds.Contains(pair[1].id)) d.friendIds.Add(pair[1].id);
                d.friendRequests.Remove(pair[1].id);
                d.notifications.RemoveAll(n => n.type == (int)NotiType.FriendRequest && n.relatedUser == pair[1].id);
            }
            Notify(c.State, other, NotiType.FriendAccept, me, null);
        }

        static JsonObject RemoveFriend(Call c)
        {
            var other = c.Other(c.Text("friendId"));
            if (!c.Me.mydata.friendIds.Contains(other.id)) throw new Failure(5, "Not a friend.");
            c.Me.mydata.friendIds.Remove(other.id);
            other.mydata.friendIds.Remove(c.Me.id);
            return UserReply(c.Me);
        }

        static JsonObject AskForHelp(Call c)
        {
            var other = c.Other(c.Text("friendId"));
            if (!c.Me.mydata.friendIds.Contains(other.id)) throw new Failure(5, "Not a friend.");
            if (other.mydata.giftRequestsBlocked) throw new Failure(9, "The user blocks gift requests.");
            Notify(c.State, other, NotiType.AskedForHelp, c.Me, null);
            return new JsonObject();
        }

        static JsonObject SendGift(Call c)
        {
            var other = c.Other(c.Text("receiverId"));
            int amount = c.Int("amount");
            if (other == c.Me) throw new Failure(6, "You can't send a gift to yourself.");
            if (amount <= 0) throw new Failure(15, "The amount must be positive.");
            if (amount > c.Me.mydata.money) throw new Failure(1, "Not enough coins.");
            c.Me.mydata.money -= amount;
            other.mydata.money += amount;
            var data = new System.Text.Json.Nodes.JsonObject { ["amount"] = amount };
            Notify(c.State, other, NotiType.Gift, c.Me, data);
            return UserReply(c.Me);
        }

        static JsonObject ChangeName(Call c)
        {
            string name = c.Text("name").Trim();
            if (name.Length == 0) throw new Failure(16, "The name can't be blank.");
            c.Me.mydata.name = name;
            return UserReply(c.Me);
        }

        static JsonObject Buy(Call c, int[] prices, List<int> owned, string what)
        {
            int id = c.Int("id");
            if (id < 0 || id >= prices.Length) throw new Failure(3, "No " + what + " " + id + ".");
            if (owned.Contains(id)) throw new Failure(4, "You already own this " + what + ".");
            var d = c.Me.mydata;
            int price = prices[id];
            if (prices == PriceTable.Avatars && d.freeAvatar > 0 && price <= PriceTable.AvatarTiers[Math.Min(d.freeAvatar, 2) - 1])
            {
                price = 0;
                d.freeAvatar--;
            }
            else if (prices == PriceTable.Cards && d.freeCards > 0 && price <= PriceTable.CardsTiers[Math.Min(d.freeCards, 2) - 1])
            {
                price = 0;
                d.freeCards--;
            }
            if (price > d.money) throw new Failure(1, "Not enough coins.");
            d.money -= price;
            owned.Add(id);
            if (prices == PriceTable.Avatars) d.activeAvatar = id;
            return UserReply(c.Me);
        }

        static JsonObject BuyPack(Call c)
        {
            int id = c.Int("id");
            if (id < 0 || id >= PriceTable.Packs.Length) throw new Failure(3, "No pack " + id + ".");
            var pack = PriceTable.Packs[id];
            var d = c.Me.mydata;
            if (d.packsActive.Contains(id)) throw new Failure(4, "This pack is already active.");
            if (pack.Price > d.money) throw new Failure(1, "Not enough coins.");
            d.money -= pack.Price;
            d.packsActive.Add(id);
            DateTime end = DateTime.Now.AddDays(pack.Days);
            if (pack.Timer == PackTimer.BoosterDate)
                d.boosterDate = AnyActive(d, PackTimer.BoosterDate, id) && d.boosterDate > end ? d.boosterDate : end;
            else if (pack.Timer == PackTimer.MoneyBoosterDate)
                d.moneyBoosterDate = AnyActive(d, PackTimer.MoneyBoosterDate, id) && d.moneyBoosterDate > end ? d.moneyBoosterDate : end;
            d.freeAvatar = Math.Min(2, d.freeAvatar + pack.FreeAvatar);
            d.freeCards = Math.Min(2, d.freeCards + pack.FreeCards);
            return UserReply(c.Me);
        }

        static bool AnyActive(MyData d, PackTimer timer, int except) =>
            d.packsActive.Any(p => p != except && p < PriceTable.Packs.Length && PriceTable.Packs[p].Timer == timer);

        static JsonObject SetActiveAvatar(Call c)
        {
            int id = c.Int("id");
            if (!c.Me.mydata.avatarsOwned.Contains(id)) throw new Failure(0, "You don't own this avatar.");
            c.Me.mydata.activeAvatar = id;
            return UserReply(c.Me);
        }

        static JsonObject ClaimVideoBonus(Call c)
        {
            c.Me.mydata.money += PriceTable.VideoBonus;
            return UserReply(c.Me).Put("amount", PriceTable.VideoBonus);
        }

        /// <summary>The day of the run a claim today is (or was, if already claimed today).</summary>
        static int DailyBonusDay(MyData d, out bool canClaim)
        {
            DateTime today = DateTime.Now.Date;
            DateTime last;
            bool claimedBefore = DateTime.TryParseExact(d.lastDailyBonus, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out last);
            if (claimedBefore && last == today)
            {
                canClaim = false;
                return Math.Max(1, d.dailyBonusDay);
            }
            canClaim = true;
            return claimedBefore && last == today.AddDays(-1) ? d.dailyBonusDay + 1 : 1;
        }

        static JsonObject CheckDailyBonus(Call c)
        {
            bool canClaim;
            int day = DailyBonusDay(c.Me.mydata, out canClaim);
            return new JsonObject()
                .Put("canClaim", canClaim)
                .Put("day", day)
                .Put("previousBonus", PriceTable.DailyBonus(day - 1))
                .Put("currentBonus", PriceTable.DailyBonus(day))
                .Put("nextBonus", PriceTable.DailyBonus(day + 1));
        }

        static JsonObject ClaimDailyBonus(Call c)
        {
            var d = c.Me.mydata;
            bool canClaim;
            int day = DailyBonusDay(d, out canClaim);
            if (!canClaim) throw new Failure(14, "The daily bonus was already claimed today.");
            int amount = PriceTable.DailyBonus(day);
            d.money += amount;
            d.dailyBonusDay = day;
            d.lastDailyBonus = DateTime.Now.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return UserReply(c.Me).Put("money", d.money).Put("amount", amount);
        }

        static JsonObject LinkFacebook(Call c)
        {
            string token = c.Text("accessToken"), fbid = c.Text("fbid");
            if (token.Length == 0 || fbid.Length == 0) throw new Failure(2, "A Facebook access token and id are needed.");
            var me = c.Me;
            if (!string.IsNullOrEmpty(me.mydata.fbid) && me.mydata.fbid != fbid)
                throw new Failure(17, "This account is already linked to another Facebook account.");
            // The token now names this Facebook account (for LoginWithFacebookToken).
            c.State.facebookTokens[token] = fbid;
            if (c.State.users.Any(u => u != me && u.mydata.fbid == fbid))
                return ErrorReply(11, "This Facebook account is already linked to another account.");
            me.mydata.fbid = fbid;
            var added = new JsonArray();
            var friendFbids = c.Args.Has("friendIds") ? c.Args.GetJsonArray("friendIds") : new JsonArray();
            for (int i = 0; i < friendFbids.Length; i++)
            {
                string friendFbid = friendFbids.GetString(i);
                var friend = c.State.users.FirstOrDefault(u => u != me && !string.IsNullOrEmpty(u.mydata.fbid) && u.mydata.fbid == friendFbid);
                if (friend == null || me.mydata.friendIds.Contains(friend.id)) continue;
                MakeFriends(c, me, friend);
                added.Put(friend.id);
            }
            return UserReply(me).Put("newFriendIds", added);
        }

        static List<Account> Ranking(State state) =>
            state.users.OrderByDescending(u => u.mydata.elo).ThenBy(u => u.mydata.name, StringComparer.Ordinal)
                .ThenBy(u => u.id, StringComparer.Ordinal).ToList();

        static JsonArray Rows(IEnumerable<Account> accounts)
        {
            var rows = new JsonArray();
            foreach (var a in accounts)
                rows.Put(new JsonObject().Put("id", a.id).Put("name", a.mydata.name)
                    .Put("activeAvatar", a.mydata.activeAvatar).Put("elo", a.mydata.elo));
            return rows;
        }

        static JsonObject GetSurroundingLeaderboards(Call c)
        {
            var ranking = Ranking(c.State);
            int me = ranking.IndexOf(c.Me);
            int first = Math.Max(0, me - 5);
            return new JsonObject()
                .Put("rank", me + 1)
                .Put("beforeMe", Rows(ranking.Skip(first).Take(me - first)))
                .Put("afterMe", Rows(ranking.Skip(me + 1).Take(5)));
        }

        static JsonObject GetTopLeaderboards(Call c) =>
            new JsonObject().Put("topPlayers", Rows(Ranking(c.State).Take(20)));

        static JsonObject SendNotificationToUser(Call c)
        {
            var other = c.Other(c.Text("userId"));
            string type = c.Text("type");
            if (type.Length == 0) throw new Failure(2, "A push type is needed.");
            var data = c.Args.Has("data") ? c.Args.GetJsonObject("data") : new JsonObject();
            other.pushes.Add(new Push { topic = type, data = Node(data) });
            return new JsonObject();
        }

        static JsonObject DeleteNotification(Call c)
        {
            string id = c.Text("notificationId");
            if (c.Me.mydata.notifications.RemoveAll(n => n.id == id) == 0) throw new Failure(13, "No notification " + id + ".");
            return new JsonObject();
        }

        static JsonObject SubmitContact(Call c)
        {
            string subject = c.Text("subject").Trim(), body = c.Text("body").Trim();
            if (subject.Length == 0 || body.Length == 0) throw new Failure(16, "A subject and a message are needed.");
            c.State.contacts.Add(new Contact { userId = c.Me.id, subject = subject, body = body, time = DateTime.Now });
            return new JsonObject();
        }

        // ---- helpers of the entries

        enum NotiType { Gift = 0, FriendRequest = 1, FriendAccept = 2, AskedForHelp = 3 }

        /// <summary>Leaves a notification from sender in the recipient's list and pushes it to the recipient.</summary>
        static void Notify(State state, Account recipient, NotiType type, Account sender, System.Text.Json.Nodes.JsonObject extra)
        {
            var data = extra ?? new System.Text.Json.Nodes.JsonObject();
            data["senderName"] = sender.mydata.name;
            data["senderAvatar"] = sender.mydata.activeAvatar;
            var n = new Notification
            {
                id = "n" + state.nextNotification++,
                type = (int)type,
                relatedUser = sender.id,
                time = DateTime.Now,
                data = data,
            };
            recipient.mydata.notifications.Add(n);
            var push = new JsonObject().Put("notification", n.ToJson());
            recipient.pushes.Add(new Push { topic = type.ToString(), data = Node(push) });
        }

        static System.Text.Json.Nodes.JsonObject Node(JsonObject o) =>
            (System.Text.Json.Nodes.JsonObject)System.Text.Json.Nodes.JsonNode.Parse(o.ToString());

        /// <summary>The highest multiplier among the active packs (1 without one).</summary>
        static int Multiplier(MyData d, Func<PackPrice, int> of)
        {
            int m = 1;
            foreach (int id in d.packsActive)
                if (id >= 0 && id < PriceTable.Packs.Length) m = Math.Max(m, of(PriceTable.Packs[id]));
            return m;
        }

        static JsonObject UserReply(Account a) => new JsonObject().Put("user", FullUser(a));

        static JsonObject PublicUser(Account a)
        {
            var d = a.mydata;
            return new JsonObject()
                .Put("id", a.id).Put("name", d.name).Put("money", d.money).Put("exp", d.exp)
                .Put("elo", d.elo).Put("highestElo", d.highestElo).Put("lastRank", d.lastRank).Put("highestRank", d.highestRank)
                .Put("activeAvatar", d.activeAvatar).Put("noGames", d.noGames).Put("gamesWon", d.gamesWon)
                .Put("gamesLost", d.noGames - d.gamesWon);
        }

        static JsonObject FullUser(Account a)
        {
            var d = a.mydata;
            return PublicUser(a)
                .Put("shortCode", d.shortCode).Put("fbid", d.fbid ?? "").Put("note", d.note ?? "")
                .Put("friendIds", Strings(d.friendIds))
                .Put("chatOwned", Ints(d.chatOwned)).Put("cardsOwned", Ints(d.cardsOwned))
                .Put("avatarsOwned", Ints(d.avatarsOwned)).Put("packsActive", Ints(d.packsActive))
                .Put("freeCards", d.freeCards).Put("freeAvatar", d.freeAvatar)
                .Put("boosterDate", Date(d.boosterDate)).Put("moneyBoosterDate", Date(d.moneyBoosterDate))
                .Put("friendRequestsBlocked", d.friendRequestsBlocked).Put("giftRequestsBlocked", d.giftRequestsBlocked);
        }

        static JsonArray Strings(IEnumerable<string> values)
        {
            var a = new JsonArray();
            foreach (var v in values) a.Put(v);
            return a;
        }

        static JsonArray Ints(IEnumerable<int> values)
        {
            var a = new JsonArray();
            foreach (var v in values) a.Put(v);
            return a;
        }

        internal static string Date(DateTime t) => t.ToLocalTime().ToString("o", CultureInfo.InvariantCulture);

        /// <summary>Drops the packs whose time is over.</summary>
        static void ExpirePacks(MyData d)
        {
            DateTime now = DateTime.Now;
            d.packsActive.RemoveAll(id =>
            {
                if (id < 0 || id >= PriceTable.Packs.Length) return false;
                var timer = PriceTable.Packs[id].Timer;
                return (timer == PackTimer.BoosterDate && now > d.boosterDate)
                    || (timer == PackTimer.MoneyBoosterDate && now > d.moneyBoosterDate);
            });
        }

        /// <summary>A request's context: the state, the caller, its arguments.</summary>
        sealed class Call
        {
            public readonly State State;
            public readonly Account Me;
            public readonly JsonObject Args;

            public Call(State state, Account me, JsonObject args)
            {
                State = state;
                Me = me;
                Args = args ?? new JsonObject();
                foreach (var a in state.users) ExpirePacks(a.mydata);
            }

            public string Text(string key)
            {
                if (!Args.Has(key) || Args.IsNull(key)) throw new Failure(2, "Missing argument " + key + ".");
                return Args.GetString(key);
            }

            public int Int(string key)
            {
                try { return Args.GetInt(key); }
                catch (Exception e) when (e is KeyNotFoundException || e is FormatException || e is OverflowException)
                { throw new Failure(2, "Argument " + key + " must be a whole number."); }
            }

            public bool Flag(string key)
            {
                try { return Args.GetBool(key); }
                catch (Exception e) when (e is KeyNotFoundException || e is FormatException)
                { throw new Failure(2, "Argument " + key + " must be true or false."); }
            }

            /// <summary>The account of that id, or failure 8.</summary>
            public Account Other(string id)
            {
                var a = State.users.FirstOrDefault(u => u.id == id);
                if (a == null) throw new Failure(8, "User not found.");
                return a;
            }
        }

        /// <summary>A request the server refuses: its reply is the error, and nothing is written.</summary>
        sealed class Failure : Exception
        {
            public readonly int Code;
            public Failure(int code, string message) : base(message) { Code = code; }
        }

        sealed class NothingToWrite : Exception { }

        // ------------------------------------------------------------------ the file

        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        static T Read<T>(Func<State, T> work)
        {
            using (Lock())
                return work(Load());
        }

        /// <summary>Reads the state, runs the work and writes the state, under the lock; a work that throws writes nothing.</summary>
        static T Transaction<T>(Func<State, T> work, bool tolerateNothing = false)
        {
            using (Lock())
            {
                var state = Load();
                T result;
                try
                {
                    result = work(state);
                }
                catch (NothingToWrite) when (tolerateNothing)
                {
                    return default(T);
                }
                Save(state);
                return result;
            }
        }

        static State Load()
        {
            string path = Path.Combine(Folder, FileName);
            if (!File.Exists(path)) return new State();
            var state = JsonSerializer.Deserialize<State>(File.ReadAllText(path), Options) ?? new State();
            state.Repair();
            return state;
        }

        static void Save(State state)
        {
            string path = Path.Combine(Folder, FileName);
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(state, Options));
            File.Move(temp, path, true);
        }

        /// <summary>The lock file, held exclusively (waits up to ten seconds for another process).</summary>
        static FileStream Lock()
        {
            string dir = Folder;
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, LockName);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 1000)
                {
                    Thread.Sleep(10);
                }
            }
        }

        static string NewId(State state)
        {
            string id;
            do id = RandomHex(16); while (state.users.Any(u => u.id == id));
            return id;
        }

        const string CodeLetters = "abcdefghjkmnpqrstuvwxyz23456789";

        static string NewShortCode(State state)
        {
            string code;
            do
            {
                var chars = new char[6];
                for (int i = 0; i < chars.Length; i++) chars[i] = CodeLetters[RandomNumberGenerator.GetInt32(CodeLetters.Length)];
                code = new string(chars);
            } while (state.users.Any(u => u.mydata.shortCode == code));
            return code;
        }

        static string RandomHex(int length) =>
            Convert.ToHexString(RandomNumberGenerator.GetBytes(length / 2)).ToLowerInvariant();

        // ------------------------------------------------------------------ records of the file

        sealed class State
        {
            public string version = DefaultVersion;
            public int nextNotification = 1;
            public List<Account> users = new List<Account>();
            /// <summary>Facebook access tokens seen by LinkFacebook, and the Facebook id each belongs to.</summary>
            public Dictionary<string, string> facebookTokens = new Dictionary<string, string>();
            public List<Contact> contacts = new List<Contact>();

            public Account ByToken(string token) => token == null ? null : users.FirstOrDefault(u => u.token == token);

            /// <summary>Fills what a hand-edited file may lack.</summary>
            public void Repair()
            {
                if (users == null) users = new List<Account>();
                if (facebookTokens == null) facebookTokens = new Dictionary<string, string>();
                if (contacts == null) contacts = new List<Contact>();
                users.RemoveAll(u => u == null || u.id == null);
                foreach (var u in users)
                {
                    if (u.pushes == null) u.pushes = new List<Push>();
                    if (u.mydata == null) u.mydata = MyData.New(u.id, u.id, "Player");
                    u.mydata.Repair(u.id);
                }
            }
        }

        sealed class Account
        {
            public string id;
            public string token;
            public MyData mydata;
            /// <summary>Pushes not yet taken by the user's device.</summary>
            public List<Push> pushes = new List<Push>();
        }

        /// <summary>The user's object in the "mydata" bucket.</summary>
        sealed class MyData
        {
            [JsonPropertyName("_id")] public string id;
            public string name;
            public int money, exp, elo, highestElo, lastRank, highestRank, activeAvatar, noGames, gamesWon;
            public string shortCode, fbid, note;
            public List<int> chatOwned, cardsOwned, avatarsOwned, packsActive;
            public int freeCards, freeAvatar;
            public DateTime boosterDate, moneyBoosterDate;
            public bool friendRequestsBlocked, giftRequestsBlocked;
            public List<string> friendIds;
            /// <summary>Users whose friend request waits for this user's answer.</summary>
            public List<string> friendRequests;
            public List<Notification> notifications;
            /// <summary>The date (yyyy-MM-dd) of the last daily bonus claim, and its day in the run.</summary>
            public string lastDailyBonus;
            public int dailyBonusDay;

            public static MyData New(string id, string shortCode, string name)
            {
                var d = new MyData
                {
                    id = id, name = name, shortCode = shortCode, note = "", money = PriceTable.StartingMoney,
                    elo = 1000, highestElo = 1000, lastRank = 1000, highestRank = 1000,
                    boosterDate = DateTime.Now, moneyBoosterDate = DateTime.Now,
                };
                d.Repair(id);
                return d;
            }

            public void Repair(string accountId)
            {
                id = accountId;
                if (name == null) name = "Player";
                if (chatOwned == null) chatOwned = new List<int> { 0 };
                if (cardsOwned == null) cardsOwned = new List<int> { 6 };
                if (avatarsOwned == null) avatarsOwned = new List<int> { 0 };
                if (packsActive == null) packsActive = new List<int>();
                if (friendIds == null) friendIds = new List<string>();
                if (friendRequests == null) friendRequests = new List<string>();
                if (notifications == null) notifications = new List<Notification>();
                notifications.RemoveAll(n => n == null);
            }
        }

        sealed class Notification
        {
            public string id;
            /// <summary>0 gift, 1 friend request, 2 friend accept, 3 asked for help (the game's NotiType).</summary>
            public int type;
            public string relatedUser;
            public DateTime time;
            public System.Text.Json.Nodes.JsonObject data;

            public JsonObject ToJson() => new JsonObject()
                .Put("id", id).Put("type", type).Put("relatedUser", relatedUser ?? "")
                .Put("time", Date(time))
                .Put("data", new JsonObject(data == null ? "{}" : data.ToJsonString()));
        }

        sealed class Push
        {
            public string topic;
            public System.Text.Json.Nodes.JsonObject data;
        }

        sealed class Contact
        {
            public string userId, subject, body;
            public DateTime time;
        }
    }
}
