/*
 * A singleton that the static Initialize creates and registers as IScreenManagerService. On
 * construction it starts fifteen worker threads: Highest, AboveNormal and Normal each take numbers
 * 1, 3, 4 and 5, and BelowNormal takes 3, 4 and 5. Update and Draw go to the current screen. The
 * manager also keeps the latest GameTime and the background music cue, and moves the audio engine
 * from screen to screen. Dispose first sets the exit flag of every worker, then wakes and joins
 * each worker in turn.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Integrity.Component;
using Integrity.Work;
using System.Threading;
using IntegrityLevel;
using Integrity.Level;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
  
namespace Integrity.Screen
{
    public class ScreenManager : IScreenManagerService
    {
        /// <summary>
        /// Null until Initialize runs, so Instance returns null before that.
        /// </summary>
        private static ScreenManager instance;

        /// <summary>
        /// Stays Low unless the PrimaryPlayerIndex setter finds a signed-in gamer at that index, or
        /// a caller sets it.
        /// </summary>
        private ControllerSensitivity controllerSensitivity = ControllerSensitivity.Low;

        private Screen currentScreen;

        private LevelFactory levelFactory;

        /// <summary>
        /// Holds a blank GameTime until the first Update.
        /// </summary>
        private GameTime updateTime;

        private Cue backgroundMusic;

        private PlayerIndex primaryPlayerIndex;

        private IntegrityDescription gameDescription;

        private bool yAxisInverted;

        /// <summary>
        /// Stays null when Initialize gets a null AudioEngineDescription, and the CurrentScreen
        /// setter then passes null to Screen.Add and Remove.
        /// </summary>
        private Integrity.Component.AudioEngine audioEngine;

        private Game game;

        /// <summary>
        /// Each Worker has its own Thread running its ThreadRun. The number in each name matches
        /// the second argument passed to that Worker's constructor, and the thread priority matches
        /// the WorkerPriority.
        /// </summary>
        private Thread workerHighestThread_1;

        private Worker workerHighest_1;

        private Thread workerHighestThread_3;

        private Worker workerHighest_3;

        private Thread workerHighestThread_4;

        private Worker workerHighest_4;

        private Thread workerHighestThread_5;

        private Worker workerHighest_5;

        private Thread workerAboveNormalThread_1;

        private Worker workerAboveNormal_1;

        private Thread workerAboveNormalThread_3;

        private Worker workerAboveNormal_3;

        private Thread workerAboveNormalThread_4;

        private Worker workerAboveNormal_4;

        private Thread workerAboveNormalThread_5;

        private Worker workerAboveNormal_5;

        private Thread workerNormalThread_1;

        private Worker workerNormal_1;

        private Thread workerNormalThread_3;

        private Worker workerNormal_3;

        private Thread workerNormalThread_4;

        private Worker workerNormal_4;

        private Thread workerNormalThread_5;

        private Worker workerNormal_5;

        private Thread workerBelowNormalThread_3;

        private Worker workerBelowNormal_3;

        private Thread workerBelowNormalThread_4;

        private Worker workerBelowNormal_4;

        private Thread workerBelowNormalThread_5;

        private Worker workerBelowNormal_5;

        public Screen CurrentScreen
        {
            get { return currentScreen; }
            // The audio engine moves from the old screen to the new one. A null value throws a
            // NullReferenceException on the Add call, after currentScreen has already been set to
            // null.
            set 
            {
                if (currentScreen != null)
                {
                    currentScreen.Remove(audioEngine);
                }
                this.currentScreen = value;
                currentScreen.Add(audioEngine);
            }
        }

        public LevelFactory LevelFactory
        {
            get { return levelFactory; }
        }

        public GameTime UpdateTime
        {
            get { return updateTime; }
        }

        public Cue BackgroundMusic
        {
            get { return backgroundMusic; }
            // Stops the old cue immediately but does not start the new one; callers must Play it.
            // Assigning the cue that is already playing stops it.
            set
            {
                if (backgroundMusic != null)
                {
                    backgroundMusic.Stop(AudioStopOptions.Immediate);
                }
                backgroundMusic = value;
            }
        }

        public PlayerIndex PrimaryPlayerIndex
        {
            get { return primaryPlayerIndex; }
            // The gamer's InvertYAxis and ControllerSensitivity are copied only when someone is
            // signed in at that index; otherwise the earlier values stay.
            set 
            { 
                primaryPlayerIndex = value;
                if (Gamer.SignedInGamers[primaryPlayerIndex] != null)
                {
                    YAxisInverted = Gamer.SignedInGamers[PrimaryPlayerIndex].GameDefaults.InvertYAxis;
                    ControllerSensitivity = Gamer.SignedInGamers[PrimaryPlayerIndex].GameDefaults.ControllerSensitivity;
                }
            }
        }

        public IntegrityDescription GameDescription
        {
            get { return gameDescription; }
            set { gameDescription = value; }
        }

        public bool YAxisInverted
        {
            get { return yAxisInverted; }
            set { yAxisInverted = value; }
        }

        public ControllerSensitivity ControllerSensitivity
        {
            get { return controllerSensitivity; }
            set { controllerSensitivity = value; }
        }

        /// <summary>
        /// Private, so Initialize is the only way to build one. All fifteen threads are started
        /// before the service is registered or the audio engine exists.
        /// </summary>
        private ScreenManager(Game g, AudioEngineDescription aed)
        {
            // Each block creates a worker, sets up a thread on its ThreadRun, sets the OS thread
            // priority, and starts it.
            workerHighest_1 = new Worker(WorkerPriority.HIGHEST_PRIORITY, 1);
            workerHighestThread_1 = new Thread(new ThreadStart(workerHighest_1.ThreadRun));
            workerHighestThread_1.Priority = ThreadPriority.Highest;
            workerHighestThread_1.Start();
            workerHighest_3 = new Worker(WorkerPriority.HIGHEST_PRIORITY, 3);
            workerHighestThread_3 = new Thread(new ThreadStart(workerHighest_3.ThreadRun));
            workerHighestThread_3.Priority = ThreadPriority.Highest;
            workerHighestThread_3.Start();
            workerHighest_4 = new Worker(WorkerPriority.HIGHEST_PRIORITY, 4);
            workerHighestThread_4 = new Thread(new ThreadStart(workerHighest_4.ThreadRun));
            workerHighestThread_4.Priority = ThreadPriority.Highest;
            workerHighestThread_4.Start();
            workerHighest_5 = new Worker(WorkerPriority.HIGHEST_PRIORITY, 5);
            workerHighestThread_5 = new Thread(new ThreadStart(workerHighest_5.ThreadRun));
            workerHighestThread_5.Priority = ThreadPriority.Highest;
            workerHighestThread_5.Start();
            workerAboveNormal_1 = new Worker(WorkerPriority.ABOVE_NORMAL_PRIORITY, 1);
            workerAboveNormalThread_1 = new Thread(new ThreadStart(workerAboveNormal_1.ThreadRun));
            workerAboveNormalThread_1.Priority = ThreadPriority.AboveNormal;
            workerAboveNormalThread_1.Start();
            workerAboveNormal_3 = new Worker(WorkerPriority.ABOVE_NORMAL_PRIORITY, 3);
            workerAboveNormalThread_3 = new Thread(new ThreadStart(workerAboveNormal_3.ThreadRun));
            workerAboveNormalThread_3.Priority = ThreadPriority.AboveNormal;
            workerAboveNormalThread_3.Start();
            workerAboveNormal_4 = new Worker(WorkerPriority.ABOVE_NORMAL_PRIORITY, 4);
            workerAboveNormalThread_4 = new Thread(new ThreadStart(workerAboveNormal_4.ThreadRun));
            workerAboveNormalThread_4.Priority = ThreadPriority.AboveNormal;
            workerAboveNormalThread_4.Start();
            workerAboveNormal_5 = new Worker(WorkerPriority.ABOVE_NORMAL_PRIORITY, 5);
            workerAboveNormalThread_5 = new Thread(new ThreadStart(workerAboveNormal_5.ThreadRun));
            workerAboveNormalThread_5.Priority = ThreadPriority.AboveNormal;
            workerAboveNormalThread_5.Start();
            workerNormal_1 = new Worker(WorkerPriority.NORMAL_PRIORITY, 1);
            workerNormalThread_1 = new Thread(new ThreadStart(workerNormal_1.ThreadRun));
            workerNormalThread_1.Priority = ThreadPriority.Normal;
            workerNormalThread_1.Start();
            workerNormal_3 = new Worker(WorkerPriority.NORMAL_PRIORITY, 3);
            workerNormalThread_3 = new Thread(new ThreadStart(workerNormal_3.ThreadRun));
            workerNormalThread_3.Priority = ThreadPriority.Normal;
            workerNormalThread_3.Start();
            workerNormal_4 = new Worker(WorkerPriority.NORMAL_PRIORITY, 4);
            workerNormalThread_4 = new Thread(new ThreadStart(workerNormal_4.ThreadRun));
            workerNormalThread_4.Priority = ThreadPriority.Normal;
            workerNormalThread_4.Start();
            workerNormal_5 = new Worker(WorkerPriority.NORMAL_PRIORITY, 5);
            workerNormalThread_5 = new Thread(new ThreadStart(workerNormal_5.ThreadRun));
            workerNormalThread_5.Priority = ThreadPriority.Normal;
            workerNormalThread_5.Start();
            workerBelowNormal_3 = new Worker(WorkerPriority.BELOW_NORMAL_PRIORITY, 3);
            workerBelowNormalThread_3 = new Thread(new ThreadStart(workerBelowNormal_3.ThreadRun));
            workerBelowNormalThread_3.Priority = ThreadPriority.BelowNormal;
            workerBelowNormalThread_3.Start();
            workerBelowNormal_4 = new Worker(WorkerPriority.BELOW_NORMAL_PRIORITY, 4);
            workerBelowNormalThread_4 = new Thread(new ThreadStart(workerBelowNormal_4.ThreadRun));
            workerBelowNormalThread_4.Priority = ThreadPriority.BelowNormal;
            workerBelowNormalThread_4.Start();
            workerBelowNormal_5 = new Worker(WorkerPriority.BELOW_NORMAL_PRIORITY, 5);
            workerBelowNormalThread_5 = new Thread(new ThreadStart(workerBelowNormal_5.ThreadRun));
            workerBelowNormalThread_5.Priority = ThreadPriority.BelowNormal;
            workerBelowNormalThread_5.Start();
            game = g;
            // Any code that looks up IScreenManagerService in Game.Services gets this instance
            // after this line.
            g.Services.AddService(typeof(IScreenManagerService), this);
            updateTime = new GameTime();
            levelFactory = new LevelFactory();
            // The audio engine is created and initialized from the description only when one is
            // given.
            if (aed != null)
            {
                audioEngine = new Integrity.Component.AudioEngine(g);
                audioEngine.Initialize(aed);
            }
        }

        /// <summary>
        /// Each call builds a new manager, which starts another fifteen threads and registers the
        /// service again.
        /// </summary>
        public static void Initialize(Game g, AudioEngineDescription aed)
        {
            instance = new ScreenManager(g, aed);
        }

        public static ScreenManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The time is stored before the screen updates, so code that reads UpdateTime during the
        /// update sees this frame's time. CurrentScreen must be set before the first Update or
        /// Draw.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            updateTime = gameTime;
            currentScreen.Update();
        }

        public void Draw()
        {
            currentScreen.Draw();
        }

        /// <summary>
        /// All exit flags are set before any wait, so every worker can begin stopping at once
        /// instead of one after another. Neither the service registration nor the audio engine is
        /// touched here.
        /// </summary>
        public void Dispose()
        {
            workerHighest_1.ExitFlag = true;
            workerHighest_3.ExitFlag = true;
            workerHighest_4.ExitFlag = true;
            workerHighest_5.ExitFlag = true;
            workerAboveNormal_1.ExitFlag = true;
            workerAboveNormal_3.ExitFlag = true;
            workerAboveNormal_4.ExitFlag = true;
            workerAboveNormal_5.ExitFlag = true;
            workerNormal_1.ExitFlag = true;
            workerNormal_3.ExitFlag = true;
            workerNormal_5.ExitFlag = true;
            workerNormal_4.ExitFlag = true;
            workerBelowNormal_3.ExitFlag = true;
            workerBelowNormal_4.ExitFlag = true;
            workerBelowNormal_5.ExitFlag = true;
            // Waits in the same order the threads were started; a worker that never sets DoneFlag
            // keeps this call from returning.
            WaitUntilDone(workerHighest_1, workerHighestThread_1);
            WaitUntilDone(workerHighest_3, workerHighestThread_3);
            WaitUntilDone(workerHighest_4, workerHighestThread_4);
            WaitUntilDone(workerHighest_5, workerHighestThread_5);
            WaitUntilDone(workerAboveNormal_1, workerAboveNormalThread_1);
            WaitUntilDone(workerAboveNormal_3, workerAboveNormalThread_3);
            WaitUntilDone(workerAboveNormal_4, workerAboveNormalThread_4);
            WaitUntilDone(workerAboveNormal_5, workerAboveNormalThread_5);
            WaitUntilDone(workerNormal_1, workerNormalThread_1);
            WaitUntilDone(workerNormal_3, workerNormalThread_3);
            WaitUntilDone(workerNormal_4, workerNormalThread_4);
            WaitUntilDone(workerNormal_5, workerNormalThread_5);
            WaitUntilDone(workerBelowNormal_3, workerBelowNormalThread_3);
            WaitUntilDone(workerBelowNormal_4, workerBelowNormalThread_4);
            WaitUntilDone(workerBelowNormal_5, workerBelowNormalThread_5);
        }

        /// <summary>
        /// Calls Wakeup over and over, with no sleep, until the worker reports DoneFlag. Join then
        /// blocks until the thread's ThreadRun has returned.
        /// </summary>
        private void WaitUntilDone(Worker worker, Thread thread)
        {
            while (!worker.DoneFlag)
            {
                worker.Wakeup();
            }
            thread.Join();
        }
    }
}
