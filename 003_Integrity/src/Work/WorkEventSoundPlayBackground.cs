/*
 * Stops any current background cue at once, takes a new cue by name from the sound bank, stores it
 * on the screen manager service, and plays it. ScreenManagerService, SoundBank and SoundName must
 * all be set before Execute.
 */
using Microsoft.Xna.Framework.Audio;
using Integrity.Component;
using Integrity.Screen;
  
namespace Integrity.Work
{
    public class WorkEventSoundPlayBackground : WorkEvent
    {
        public IScreenManagerService ScreenManagerService;
        public SoundBank SoundBank;
        public string SoundName;

        public WorkEventSoundPlayBackground()
            : base()
        {
        }

        public override void Execute()
        {
            base.Execute();

            if (ScreenManagerService.BackgroundMusic != null)
            {
                ScreenManagerService.BackgroundMusic.Stop(AudioStopOptions.Immediate);
            }

            ScreenManagerService.BackgroundMusic = SoundBank.GetCue(SoundName);
            ScreenManagerService.BackgroundMusic.Play();
        }
    }
}
