// The other table game's match in GameScene ("UI Root/Table Game"). Its own screens, dealer and
// KananActivity are not in the project, so the host stands in for them with plain controls: the
// hand's card codes are typed (set .../Hand 11C,7H), Start activates the match object (its
// TableGameMechanics starts the match), Stopanet / Poker / Show set the status the mechanics wait
// for, Bet enables the poker round (PokerGameMechanics), and labels show what the match holds.
using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class GameScene
    {
        static void TableGame(GameObject root)
        {
            GameObject panel = Kit.Child(root, "Table Game");
            GameObject match = Hidden(panel, "Match");
            match.AddComponent<MatchStopwatch>();
            match.AddComponent<TableGameMechanics>().cardPrefab = cardPrefab;
            var poker = match.AddComponent<PokerGameMechanics>();
            poker.enabled = false;

            UIInput hand = Kit.Child<UIInput>(panel, "Hand");
            hand.label = Kit.Label(hand.gameObject, "Codes");
            hand.onChange.Add(new EventDelegate(() =>
            {
                var cards = GlobalGameObject.game.localPlayer.Cards;
                cards.Clear();
                cards.AddRange(hand.value.Split(',', ' ').Where(code => code.Length > 0));
            }));
            On(panel, "Start", () => match.SetActive(true));
            On(panel, "Stopanet", () => GlobalGameObject.game.localPlayer.gameStatus = GameStatus.Stopanet);
            On(panel, "Poker", () => GlobalGameObject.game.localPlayer.gameStatus = GameStatus.Poker);
            On(panel, "Bet", () => poker.enabled = true);
            On(panel, "Show", () => GlobalGameObject.game.localPlayer.gameStatus = GameStatus.PokerShow);

            var view = panel.AddComponent<TableGameView>();
            view.stopwatch = match.GetComponent<MatchStopwatch>();
            view.status = Kit.Label(panel, "Status");
            view.time = Kit.Label(panel, "Stopwatch");
            view.cards = Kit.Label(panel, "Cards");
            view.messages = Kit.Label(panel, "Messages");
        }
    }

    /// <summary>Shows the match's status, stopwatch, card objects (by code) and the local player's messages.</summary>
    public class TableGameView : MonoBehaviour
    {
        public MatchStopwatch stopwatch;
        public UILabel status, time, cards, messages;

        void LateUpdate()
        {
            status.text = GlobalGameObject.game.localPlayer.gameStatus.ToString();
            time.text = stopwatch.Elapsed.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + " s" + (stopwatch.active ? "" : " (stopped)");
            cards.text = string.Join(" ", Engine.Roots().Select(r => r.GetComponent<Card>()).Where(c => c != null && c.code != null).Select(c => c.code));
            messages.text = string.Join(" ", GlobalGameObject.game.PlayerMessageList.Select(m => m.GetType().Name));
        }
    }
}
