using System;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part of loading the first scene and running the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("The game's first scene is not built yet.");
            return 0;
        }
    }
}
