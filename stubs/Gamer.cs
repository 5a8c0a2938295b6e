// Stand-in for the console's signed-in gamer profiles (Microsoft.Xna.Framework.GamerServices).
// Nobody is ever signed in: every pad's entry is null, so the game takes its own defaults.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum ControllerSensitivity
    {
        Low,
        Medium,
        High
    }

    public class GameDefaults
    {
        public bool InvertYAxis { get; set; }
        public ControllerSensitivity ControllerSensitivity { get; set; }
    }

    public class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public AvatarDescription Avatar { get; set; }
        public GameDefaults GameDefaults { get; set; }
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }
}
