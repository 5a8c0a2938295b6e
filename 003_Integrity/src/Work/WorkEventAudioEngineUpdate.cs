using System.Collections.Generic;

using Integrity.Utils;
using Integrity.Component;
using Integrity.Screen;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Integrity.Work
{
    public class WorkEventAudioEngineUpdate : WorkEvent
    {
        public Microsoft.Xna.Framework.Audio.AudioEngine Engine;
        public List<WorkEventSoundPlay3D> NewSounds;
        public CameraDescription CameraDescription;
        public SoundBank SoundBank;

        private List<WorkEventSoundPlay3D> workingSounds;
        private List<WorkEventSoundPlay3D> expiredSounds;

        public WorkEventAudioEngineUpdate()
        {
            expiredSounds = new List<WorkEventSoundPlay3D>();
            workingSounds = new List<WorkEventSoundPlay3D>();
        }
        public override void Execute()
        {
            WorkEventSoundPlay3D wesp;

            // Move all the working sounds forward with the listener
            // 3D move
            // Any expired sounds, call Complete and then remove them

            for (int i = 0; i < workingSounds.Count; i++)
            {
                // Only cues still playing get their 3D position updated. Stopped cues are
                // collected so that the list is not changed while it is being iterated.
                if (!workingSounds[i].Cue.IsStopped)
                {
                    wesp = workingSounds[i];
                    wesp.Emitter.Position = wesp.ComponentDescription.World.Translation;
                    wesp.Listener.Position = CameraDescription.Position;
                    wesp.Listener.Up = CameraDescription.UpVector;
                    // Forward is normalized: the cue's pan is Up x Forward dotted with the
                    // direction, and must stay within -1..1.
                    wesp.Listener.Forward = Vector3.Normalize(CameraDescription.Target - CameraDescription.Position);
                    wesp.Cue.Apply3D(wesp.Listener, wesp.Emitter);
                }
                else
                {
                    expiredSounds.Add(workingSounds[i]);
                }
            }

            for (int i = 0; i < expiredSounds.Count; i++)
            {
                wesp = expiredSounds[i];
                // Completing a sound raises its COMPLETE_STATE only after its cue has stopped, so
                // completion means playback has ended.
                workingSounds.Remove(wesp);
                wesp.Complete();
            }
            expiredSounds.Clear();

            // NewSounds is not cleared here, so the caller must clear it after each pass or the
            // same sounds play again.
            for (int i = 0; i < NewSounds.Count; i++)
            {
                wesp = NewSounds[i];

                // Get the cue and put it into the working list
                wesp.Cue = SoundBank.GetCue(wesp.SoundName);

                // Handle 3D effects before playing, then play, then add to working, it will get updated on the next pass
                wesp.Emitter.Position = wesp.ComponentDescription.World.Translation;
                wesp.Listener.Position = CameraDescription.Position;
                wesp.Listener.Up = CameraDescription.UpVector;
                wesp.Listener.Forward = Vector3.Normalize(CameraDescription.Target - CameraDescription.Position);
                // Positioning is applied before Play so the sound starts at the correct spot.
                wesp.Cue.Apply3D(wesp.Listener, wesp.Emitter);
                wesp.Cue.Play();
                workingSounds.Add(wesp);
            }

            // Update the engine
            Engine.Update();

            base.Execute();
        }
    }
}
