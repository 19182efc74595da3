using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The program started by the host, driven with the host's commands.</summary>
    public class Play
    {
        readonly StringWriter output = new StringWriter();
        readonly Commands commands;

        public Play(float settle = 3)
        {
            Scenes.Start();
            commands = new Commands(output);
            Engine.Run(settle);
        }

        /// <summary>Runs host command lines; fails on a command error or an exception the engine caught.</summary>
        public string Run(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string line in lines) commands.Run(line);
            string printed = output.ToString().Substring(start);
            Assert.DoesNotContain("error:", printed);
            Assert.Empty(Engine.Errors.Select(e => e.ToString()));
            return printed;
        }

        /// <summary>The active object at a host path, or null.</summary>
        public GameObject Find(string path)
        {
            GameObject go = Kit.Find("UI Root/" + path) ?? Kit.Find(path);
            return go != null && go.activeInHierarchy ? go : null;
        }

        public T Get<T>(string path) where T : Component
        {
            GameObject go = Find(path);
            Assert.True(go != null, "nothing active at " + path);
            return go.GetComponent<T>();
        }

        public string Text(string path) => Get<UILabel>(path).text;

        /// <summary>Whether the panel or widget at path is there and faded in.</summary>
        public bool Shown(string path)
        {
            GameObject go = Find(path);
            return go != null && go.GetComponent<UIRect>().alpha > 0.5f;
        }

        /// <summary>From the main menu to a game against bot 0.</summary>
        public void StartBotGame()
        {
            Run("click UI Root/Main Menu/Play", "click UI Root/Bot Menu/Bots/Bot_0", "wait 3");
            Assert.Equal("GameScene", Engine.SceneName);
        }

        /// <summary>
        /// Plays the local seat until an end screen shows: takes the bid card when offered, passes
        /// the rest of the bidding and doubling, and taps the hand's cards (a card it may not play
        /// ignores the tap).
        /// </summary>
        public void PlayToTheEnd(int seconds = 7200)
        {
            for (int t = 0; t < seconds && !Shown("WinScreen") && !Shown("LossScreen"); t++)
            {
                if (Find("GameNGUI/TakeBidCard") != null) Run("click UI Root/GameNGUI/TakeBidCard/Take");
                else if (Find("GameNGUI/TakeBidColor") != null) Run("click UI Root/GameNGUI/TakeBidColor/Pass");
                else if (Find("GameNGUI/TakeBidSuns") != null) Run("click UI Root/GameNGUI/TakeBidSuns/Pass");
                else if (Find("GameNGUI/TakeBidDouble") != null) Run("click UI Root/GameNGUI/TakeBidDouble/Pass");
                else
                {
                    Transform hand = Find("GameNGUI/Hands/South").transform;
                    if (hand.childCount > 0) Run("click UI Root/GameNGUI/Hands/South/" + hand.GetChild(t % hand.childCount).name);
                    else Run("wait 0.5");
                }
            }
        }
    }
}
