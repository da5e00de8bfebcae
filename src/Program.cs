#region Using statements
using System;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The start of the program, and the match settings that the screens share.
    /// </summary>
    public static class Program
    {
        #region Match settings

        /// <summary>0 Assault, 1 Deathmatch.</summary>
        public static byte gameMode = 0;

        /// <summary>0 Valley, 1 Hills, 2 Fortrest.</summary>
        public static byte currentMap = 0;

        public static int totalGameTimeMilliseconds = 5 * 60000;

        public static int maxKills = 15;

        /// <summary>Whether the first gamer attacks in the next match; flipped from match to match.</summary>
        public static bool isAttackingTeam = true;

        /// <summary>Per player index.</summary>
        public static bool[] invertedAxisX = new bool[4];
        public static bool[] invertedAxisY = new bool[4];

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
