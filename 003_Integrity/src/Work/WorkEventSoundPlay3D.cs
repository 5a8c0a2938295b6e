using Microsoft.Xna.Framework.Audio;

using Integrity.Component;

namespace Integrity.Work
{
    /// <summary>
    /// Event that corresponds to the playing of a sound in 3D space.
    /// </summary>
    public class WorkEventSoundPlay3D : WorkEvent
    {
        /// <summary>
        /// The name of the sound.
        /// </summary>
        public string SoundName;
        /// <summary>
        /// The position of where the sound is being played from.
        /// </summary>
        public MapComponentDescription ComponentDescription;
        /// <summary>
        /// The 3D perspective of the audio emitter (source).  The
        /// properties of the source such as distance and where the
        /// sound is coming from.
        /// </summary>
        public AudioEmitter Emitter;
        /// <summary>
        /// The listener to the sound being played.  i.e. Player.
        /// </summary>
        public AudioListener Listener;
        /// <summary>
        /// The sound cue that is to be played.
        /// </summary>
        public Cue Cue;

        public WorkEventSoundPlay3D()
        {
            // Emitter and Listener exist from construction, so callers only set their properties.
            // SoundName, ComponentDescription and Cue stay null until assigned.
            Emitter = new AudioEmitter();
            Listener = new AudioListener();
        }
    }
}
