using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using EldaNor.Explosion;
using EldaNor.GameScreen;
using EldaNor.Player;
using EldaNor.Stage;
using Integrity.Component;
using Integrity.Screen;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace EldaNor.Tests
{
    /// <summary>
    /// One Game1 for the whole run, built as Program builds it, on a thread of its own: its window
    /// and graphics context belong to that thread, so every test's game code runs there too.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        public Game1 Game { get; private set; }

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.Start();
            Run(() => Game = new Game1());
            Frames(1);
        }

        /// <summary>
        /// Runs the action on the game's thread and rethrows what it throws.
        /// </summary>
        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        /// <summary>
        /// MonoGame's queue of graphics work that other threads hand to the window's thread; the
        /// platform's run loop empties it after every frame.
        /// </summary>
        private static readonly MethodInfo threadingRun =
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        /// <summary>
        /// Runs count frames as the platform's run loop does: an Update and a Draw with the time
        /// that really passed, then the graphics work that worker threads are waiting on.
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Game.RunOneFrame();
                    threadingRun.Invoke(null, null);
                    Thread.Sleep(5);
                }
            });
        }

        /// <summary>
        /// Holds the key down for a few frames and lets it go, as a player does: the key goes into
        /// the list of pressed keys that the window's key events fill.
        /// </summary>
        public void Press(Keys key)
        {
            Hold(key, 4);
        }

        /// <summary>
        /// Holds the key for at least the given number of frames and a fifth of a second, then
        /// lets it go for as long: on a slow machine a press stays as short as a player's.
        /// </summary>
        public void Hold(Keys key, int frames)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Run(() => keys.Add(key));
            FramesFor(frames);
            Run(() => keys.Remove(key));
            FramesFor(4);
        }

        private void FramesFor(int frames)
        {
            Stopwatch time = Stopwatch.StartNew();
            for (int i = 0; i < frames || time.ElapsedMilliseconds < 200; i++)
                Frames(1);
        }

        /// <summary>
        /// Runs frames until the current screen is a T (a transition takes a second), then a few
        /// more, as a player looks at a screen before pressing a key: a screen's input takes a
        /// key already held when it first reads the keyboard for no press.
        /// </summary>
        public T WaitFor<T>() where T : Screen
        {
            for (int i = 0; i < 600 && !(ScreenManager.Instance.CurrentScreen is T); i++)
                Frames(1);
            T screen = Assert.IsType<T>(ScreenManager.Instance.CurrentScreen);
            Frames(5);
            return screen;
        }

        /// <summary>
        /// Moves to a new title screen the way the menus move between screens.
        /// </summary>
        public TitleScreen ToTitle()
        {
            Run(() => ScreenManager.Instance.CurrentScreen =
                new TransitionScreen(Game, (GameScreen.GameScreen)ScreenManager.Instance.CurrentScreen, new TitleScreen(Game)));
            return WaitFor<TitleScreen>();
        }

        /// <summary>
        /// Loads the stage that the description names, the way the exit and the level-up screen
        /// move on to a stage, and waits for play.
        /// </summary>
        public GamePlayScreen Play(StageDescription stage)
        {
            Run(() =>
            {
                // A lost stage keeps its play screen for Re-play, which disposes it first.
                if (ScreenManager.Instance.CurrentScreen is StageLostScreen lost)
                {
                    lost.GamePlayScreen.RemoveServices();
                    lost.GamePlayScreen.Dispose();
                }
                ScreenManager.Instance.GameDescription = stage;
                ScreenManager.Instance.CurrentScreen = new TransitionScreen(Game,
                    (GameScreen.GameScreen)ScreenManager.Instance.CurrentScreen, new StageScreen(Game));
            });
            return InPlay();
        }

        /// <summary>
        /// Waits for play and for the player to leave its barracks.
        /// </summary>
        public GamePlayScreen InPlay()
        {
            GamePlayScreen play = WaitFor<GamePlayScreen>();
            for (int i = 0; i < 600 && Service<IPlayerService>() == null; i++)
                Frames(1);
            Assert.NotNull(Service<IPlayerService>());
            return play;
        }

        /// <summary>
        /// The description of the Matterhorn stage with that number, reached the way the exits
        /// reach it from the first stage.
        /// </summary>
        public static StageDescription Matterhorn(int number)
        {
            StageDescription stage = new StageDescription();
            stage.InitToFirstStage(true);
            for (int i = 1; i < number; i++)
                stage.UpdateNextStage("Matterhorn");
            return stage;
        }

        /// <summary>
        /// Moves to a new title screen and on to the main menu with Start.
        /// </summary>
        public MainMenuScreen ToMainMenu()
        {
            ToTitle();
            Press(Keys.Enter);
            return WaitFor<MainMenuScreen>();
        }

        public PlayerComponent Player
        {
            get { return (PlayerComponent)Service<IPlayerService>(); }
        }

        /// <summary>
        /// Sets off a blast of that team at the position, as a projectile does when it lands, and
        /// runs the frames it takes to reach what stands within its radius.
        /// </summary>
        public void Explode(int team, Vector3 position, float power)
        {
            Run(() =>
            {
                ExplosionDescription blast = new ExplosionDescription();
                blast.InitFirstStage(team);
                blast.Power = power;
                blast.World.Translation = position;
                Service<IScreenService>().Add((ExplosionComponent)ExplosionFactory.Instance(Game).New(blast));
            });
            Frames(15);
        }

        public T Service<T>()
        {
            return (T)Game.Services.GetService(typeof(T));
        }

        /// <summary>
        /// The components of type T that the current screen holds.
        /// </summary>
        public List<T> Components<T>()
        {
            List<T> found = null;
            Run(() =>
            {
                found = new[] { "components", "updateComponents", "drawComponents" }
                    .SelectMany(name => ((System.Collections.IEnumerable)typeof(Screen).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ScreenManager.Instance.CurrentScreen)).Cast<object>())
                    .OfType<T>().Distinct().ToList();
            });
            return found;
        }

        /// <summary>
        /// Runs frames until the condition holds, for at most the given number of frames.
        /// </summary>
        public bool Until(Func<bool> condition, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition())
                    return true;
                Frames(1);
            }
            return false;
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
