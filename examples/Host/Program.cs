// Starts the game as the engine's player would: the save folder from the command line, then Logo, then a
// person's commands from standard input, one per line, until quit, the end of input or Application.Quit.
using System;
using UnityEngine;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            Commands.Start(args.Length > 0 ? args[0] : "save");
            Console.WriteLine("type 'help' for the commands");
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
                if (!Commands.Run(line)) break;
            return 0;
        }
    }
}
