// Stand-in for the console's Microsoft.Xna.Framework.GamerServices.Guide (the marketplace and trial
// state). The game is never bought here: IsTrialMode answers true, and only a test may change it.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>
        /// There is no marketplace: nothing is bought and the game stays in trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
