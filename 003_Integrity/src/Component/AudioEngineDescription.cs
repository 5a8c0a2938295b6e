using System.Collections.Generic;

using Integrity.Work;

namespace Integrity.Component
{
    /// <summary>
    /// Responsible for informing the audio manager what resources
    /// are to be loaded as well as configuring the 3D environment.
    /// </summary>
    public class AudioEngineDescription : IntegrityDescription
    {
        /// <summary>
        /// The name of the audio engine xap file that contains
        /// the bulk of what resources should be loaded
        /// through the content manager.
        /// </summary>
        public string AudioEngineName;
        /// <summary>
        /// The name of the sound bank in the audio engine.
        /// </summary>
        public string SoundBankName;
        /// <summary>
        /// The name of the wave bank in the audio engine.
        /// </summary>
        public string WaveBankName;
        /// <summary>
        /// Deprecated.
        /// </summary>
        public List<string> SoundNames3D;
        /// <summary>
        /// The maximum number of 3d sounds playing in parallel.  *Variation impacts this
        /// </summary>
        public int MaxParallelSounds = 5;
        /// <summary>
        /// Simple instantiator.
        /// </summary>
        public AudioEngineDescription() : base()
        {
        }
        /// <summary>
        /// Copies the AudioEngineDescription into this object.
        /// </summary>
        /// <param name="id">The AudioEngineDescription to copy.</param>
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            // Throws InvalidCastException if id is not an AudioEngineDescription.
            AudioEngineDescription aed = (AudioEngineDescription)id;

            AudioEngineName = aed.AudioEngineName;
            SoundBankName = aed.SoundBankName;
            WaveBankName = aed.WaveBankName;
            // SoundNames3D is copied by reference, so both descriptions share one list. The other
            // fields are strings or an int.
            SoundNames3D = aed.SoundNames3D;
            MaxParallelSounds = aed.MaxParallelSounds;
        }
    }
}
