using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using EldaNor.GameScreen;
using Integrity.Screen;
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
        /// Runs count frames, each an Update and a Draw with the time that really passed.
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Game.RunOneFrame();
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
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Run(() => keys.Add(key));
            Frames(8);
            Run(() => keys.Remove(key));
            Frames(8);
        }

        /// <summary>
        /// Runs frames until the current screen is a T (a transition takes a second).
        /// </summary>
        public T WaitFor<T>() where T : Screen
        {
            for (int i = 0; i < 600 && !(ScreenManager.Instance.CurrentScreen is T); i++)
                Frames(1);
            return Assert.IsType<T>(ScreenManager.Instance.CurrentScreen);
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
