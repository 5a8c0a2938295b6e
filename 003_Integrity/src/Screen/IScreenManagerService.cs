/*
 * Service contract for game-wide screen state: update time, current screen, primary player, game
 * description, background music cue, Y-axis inversion and controller sensitivity, plus Dispose.
 */
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Integrity.Utils;
using Microsoft.Xna.Framework.GamerServices;

namespace Integrity.Screen
{
    public interface IScreenManagerService
    {
        GameTime UpdateTime { get; }

        Screen CurrentScreen { get; set; }

        PlayerIndex PrimaryPlayerIndex { get; set; }

        IntegrityDescription GameDescription { get; set; }

        Cue BackgroundMusic { get; set; }

        bool YAxisInverted { get; set; }

        ControllerSensitivity ControllerSensitivity { get; set; }

        void Dispose();
    }
}
