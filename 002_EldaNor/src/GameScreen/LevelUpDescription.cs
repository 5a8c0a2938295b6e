/*
 * Holds one team's level-up progress (three track indices and unspent points), plus a shared
 * instance that Instance() creates on its first call.
 */
namespace EldaNor.GameScreen
{
    public class LevelUpDescription
    {
        public int HealthIndex;
        
        public int RunSpeedIndex;
        
        public int DamageIndex;

        public int PointsRemaining;

        private static LevelUpDescription instance;

        public static LevelUpDescription Instance()
        {
            if (instance == null)
            {
                instance = new LevelUpDescription();
            }

            return instance;
        }
    }
}
