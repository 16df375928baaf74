using System;
using System.IO;
using Xunit;

namespace Cylinder.Tests
{
    /// <summary>
    /// One test a job of ../shared/JOBS.md, each played in the real game with virtual pads.
    /// </summary>
    [Collection("game")]
    public class JobTests
    {
        static void WaitForAttract(Driver d)
        {
            d.Until(() => d.Mode == 4 && d.Menu.Type == Mode.attract, "the attract screen");
        }

        /// <summary>Attract screen, any button, main menu.</summary>
        static void ToMainMenu(Driver d)
        {
            d.AttachPad();
            WaitForAttract(d);
            d.Press(0, Driver.A);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void Start_PlaysIntroThenFadesToTheAttractScreen() { Driver.Play(GetType(), nameof(StartScript)); }
        public static void StartScript(Driver d)
        {
            // the intro placeholder lasts three seconds
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.Equal(0, d.Mode);
            d.Until(() => d.Mode != 0, "the end of the intro");
            Assert.InRange(clock.Elapsed.TotalSeconds, 2.5, 10);
            d.Frames(1);
            Assert.Equal(0, d.Menu.Type);
            WaitForAttract(d);
            d.Shot("attract");
            Assert.Equal(1, d.Buttons(d.Menu)[0].m_action);
        }
    }

    [CollectionDefinition("game", DisableParallelization = true)]
    public class GameCollection
    {
    }
}
