/*
 * Starts the built game as a process of its own and focuses its window with xdotool. It then
 * presses Return, S three times and Return again, a sequence the test expects to pick Exit on the
 * main menu. The game must then end by itself, with code 0, within a minute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace EldaNor.Tests
{
    /// <summary>
    /// Exit ends the program, so it is run in a program of its own, driven by xdotool's keys.
    /// </summary>
    public class ExitTests
    {
        private static void Xdotool(string arguments)
        {
            using (Process process = Process.Start("xdotool", arguments))
                process.WaitForExit();
        }

        private static void Press(string key)
        {
            Xdotool("keydown " + key);
            // Each key is held and released for a second so the game's frames see both the press
            // and the release.
            Thread.Sleep(1000);
            Xdotool("keyup " + key);
            Thread.Sleep(1000);
        }

        [Fact]
        public void ExitOnTheMainMenuEndsTheProgramWithNoThreadLeft()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "EldaNor.dll");
            start.WorkingDirectory = AppContext.BaseDirectory;
            using (Process game = Process.Start(start))
            {
                Xdotool("search --sync --pid " + game.Id + " windowfocus --sync");
                Thread.Sleep(5000);
                Press("Return");
                Thread.Sleep(5000);
                Press("s");
                Press("s");
                Press("s");
                Press("Return");

                bool ended = game.WaitForExit(60000);
                // On a timeout the game is killed, so no process is left running when the
                // assertion fails.
                if (!ended)
                    game.Kill();
                Assert.True(ended);
                Assert.Equal(0, game.ExitCode);
            }
        }
    }
}
