// The host's start: plays the engine's part for the game's scripts and reads commands from
// standard input (a file of commands can be piped in).
using System;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Scenes.Start();
            // The loading scene hands on to the menu and the account connects before the first command.
            UnityEngine.Engine.Run(3);
            var commands = new Commands(Console.Out);
            Console.WriteLine("Type help for the commands.");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!commands.Run(line)) break;
            }
        }
    }
}
