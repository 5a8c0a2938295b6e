/*
 * Owns the audio engine and its sound and wave banks, and passes sound requests to a repeating
 * work event. PlaySound3D collects requests in one list while the work event reads the other. Each
 * time the event reports completion, Update swaps the two lists and queues the event again.
 * Initialize must run before Update: it builds the engine and banks, gives them to the event,
 * queues the event the first time, and only then registers IAudioEngineService.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Integrity.Work;
using Integrity.Utils;
using Integrity.Screen;

namespace Integrity.Component
{
    public class AudioEngine : UpdateComponent, IAudioEngineService
    {
        private Microsoft.Xna.Framework.Audio.AudioEngine engine;
        private SoundBank soundBank;
        private WaveBank waveBank;
        private WorkEventAudioEngineUpdate audioEngineUpdate;

        /// <summary>
        /// Write side, which PlaySound3D appends to. The second list is the one the work event
        /// reads, and the two trade places in Update.
        /// </summary>
        private List<WorkEventSoundPlay3D> newSoundList1;
        private List<WorkEventSoundPlay3D> newSoundList2;

        public SoundBank SoundBank
        {
            get {
                    return soundBank;
                }
        }

        public AudioCategory GetCategory(string c)
        {
            return engine.GetCategory(c);
        }

        public AudioEngine(Game g)
            :base(g)
        {
            audioEngineUpdate = new WorkEventAudioEngineUpdate();
            audioEngineUpdate.AddToWorkQueueMethod = Worker.AddNormal;
            audioEngineUpdate.UpdateComponent = this;
            
            newSoundList1 = new List<WorkEventSoundPlay3D>();
            newSoundList2 = new List<WorkEventSoundPlay3D>();

            audioEngineUpdate.NewSounds = newSoundList2;
            Description = new AudioEngineDescription();
        }

        public AudioEngineDescription AudioEngineDescription
        {
            get { return (AudioEngineDescription)Description; }
        }

        public void PlaySound3D(WorkEventSoundPlay3D workEvent)
        {
            // Requests beyond MaxParallelSounds since the last swap are dropped without notice;
            // with a limit of 4, the fifth call before a swap is lost.
            if (newSoundList1.Count < AudioEngineDescription.MaxParallelSounds)
            {
                newSoundList1.Add(workEvent);
            }
        }

        public CameraDescription CameraDescription
        {
            set 
            {
                audioEngineUpdate.CameraDescription = value;
            }
        }

        public override void Initialize(IntegrityDescription d)
        {
            base.Initialize(d);

            engine = new Microsoft.Xna.Framework.Audio.AudioEngine(AudioEngineDescription.AudioEngineName);
            soundBank = new SoundBank(engine, AudioEngineDescription.SoundBankName);
            waveBank = new WaveBank(engine, AudioEngineDescription.WaveBankName);

            audioEngineUpdate.SoundBank = soundBank;
            audioEngineUpdate.Engine = engine;
            audioEngineUpdate.AddToQueue();
            
            Game.Services.AddService(typeof(IAudioEngineService), this);
        }

        public override void Update()
        {
            UpdateCount = 0;
            // Swapping only after completion means the list the event reads is never cleared or
            // added to while it runs. Example: A is being filled and B was just read; after the
            // swap B is emptied and becomes the write list, and A goes to the event.
            if (audioEngineUpdate.StateEntity.State == WorkState.COMPLETE_STATE)
            {
                // we keep a copy of the latest drop cache, and write to the other
                // while updating from the previous one
                List<WorkEventSoundPlay3D> temp = newSoundList1;
                newSoundList1 = newSoundList2;

                // don't remove the new sounds
                newSoundList1.Clear();

                newSoundList2 = temp;
                audioEngineUpdate.NewSounds = newSoundList2;

                audioEngineUpdate.AddToQueue();
            }
        }
    }
}
