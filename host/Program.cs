using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds the first scene, then runs the game a frame per typed line until the game
    /// quits or the input ends.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            GameHost.Boot(Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
            string line;
            while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                GameHost.Input(line);
            }
            return 0;
        }
    }
}
