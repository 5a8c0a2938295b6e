/*
 * Audio operations offered to other components: the sound bank, queued 3D sound playback and a
 * write-only camera setting.
 */
using Integrity.Screen;

using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Integrity.Work;

namespace Integrity.Component
{
    public interface IAudioEngineService
    {
        SoundBank SoundBank { get; }
        void PlaySound3D(WorkEventSoundPlay3D workEvent);
        CameraDescription CameraDescription {set;}
    }
}
