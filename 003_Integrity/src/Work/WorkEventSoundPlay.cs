/*
 * Plays the cue named SoundName from SoundBank when executed, then finishes through the base
 * WorkEvent.
 */
using Microsoft.Xna.Framework.Audio;

namespace Integrity.Work 
{
    public class WorkEventSoundPlay : WorkEvent
    {
        public SoundBank SoundBank;
        public string SoundName;

        public WorkEventSoundPlay()
        {
        }

        public override void Execute()
        {
            SoundBank.PlayCue(SoundName);

            base.Execute();
        }
    }
}
