/*
 * xUnit tests for two sets of game rules: how scores and progress are saved and read back, and how
 * the menus limit level choice and lobby size. SaveRuleTests points HOME at a fresh folder for
 * each test and restores it afterwards. Its Restart helper clears static state by reflection,
 * reloads, and waits for the load to fill the last endless slot. MenuRuleTests marks the game as
 * bought for each test and clears the lobby afterwards. Both classes change static state in
 * GlobalVariables and StateManager, so each test puts back what it changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Cylinder.Tests
{
    public class SaveRuleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty home folder.
        /// </summary>
        readonly string home = Driver.NewHome();
        /// <summary>
        /// Field initializers run before the constructor, so this holds the value that Dispose puts
        /// back.
        /// </summary>
        readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

        public SaveRuleTests()
        {
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            GlobalVariables.SetSound(false);        // no sounds are loaded outside the game
            typeof(GlobalVariables).GetField("playerDevice", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Starts as the game does after a restart: no device, then the selector's load.</summary>
        static void Restart()
        {
            typeof(GlobalVariables).GetField("playerDevice", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // A fresh ten-slot array is all null, so the wait loop below can tell when the last
            // slot has been filled.
            typeof(GlobalVariables).GetField("EndlessPlayers", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new string[10]);
            GlobalVariables.InitializeValues(Microsoft.Xna.Framework.PlayerIndex.One);
            // Polls at most 200 times at 10 ms, about two seconds, then sleeps 50 ms more whether
            // or not the slot was filled.
            for (int i = 0; i < 200 && GlobalVariables.GetEndlessPlayer(9) == null; i++)
                Thread.Sleep(10);
            Thread.Sleep(50);
        }

        [Fact]
        public void HighScoresGoInOrderAndReadBackAfterARestart()
        {
            Restart();
            GlobalVariables.AddEndlessScore(9000, 4);           // a tie goes above
            GlobalVariables.AddEndlessScore(999, 9);            // below all ten: dropped
            GlobalVariables.AddRelaxScore(20000);
            GlobalVariables.SetLastEndlessLevelReached(7);
            GlobalVariables.SetLastEndlessLevelReached(5);      // only ever rises
            GlobalVariables.SetLastPuzzleReached(3);
            Achievements.achieved[2] = true;
            GlobalVariables.SaveAchievements();

            string folder = Driver.SaveFolder(home);
            // Each entry is name, level and score. Inserting 9000 at index 1 pushes the lowest
            // default off the end, so the list now ends at 2000.
            Assert.Equal("Anonymous_1_10000_Anonymous_4_9000_Anonymous_1_9000_Anonymous_1_8000_Anonymous_1_7000_"
                + "Anonymous_1_6000_Anonymous_1_5000_Anonymous_1_4000_Anonymous_1_3000_Anonymous_1_2000",
                File.ReadAllText(Path.Combine(folder, "endlessScores.txt")).Trim());
            Assert.StartsWith("Anonymous_20000_Anonymous_10000_", File.ReadAllText(Path.Combine(folder, "relaxScores.txt")));
            // Only 7 is stored, because the later call with 5 did not lower the value.
            Assert.Equal("7", File.ReadAllText(Path.Combine(folder, "endlessData.txt")).Trim());

            // Clearing the flag in memory means the check after Restart can only pass if it was
            // read back from disk.
            Achievements.achieved[2] = false;
            Restart();
            // Index 1 is the tied entry added with level 4. Index 9 is the last kept score, 2000.
            Assert.Equal(4, GlobalVariables.GetEndlessLevel(1));
            Assert.Equal(2000, GlobalVariables.GetEndlessScore(9));
            Assert.Equal(20000, GlobalVariables.GetRelaxScoreAt(0));
            Assert.Equal(7, GlobalVariables.GetLastEndlessLevelReached());
            Assert.Equal(3, GlobalVariables.GetLastPuzzleReached());
            Assert.True(Achievements.achieved[2]);
            Achievements.achieved[2] = false;
        }

        [Fact]
        public void CorruptSaveDropsTheDeviceAndGoesToTheMessageState()
        {
            // Writing this content makes the options file unreadable as a save.
            File.WriteAllText(Path.Combine(Driver.SaveFolder(home), "options.txt"), "yes_no\n");
            // Starting in mode 4 makes the switch to MESSAGE observable.
            StateManager.SetMode(4);
            Restart();
            Assert.Equal(StateManager.States.MESSAGE, StateManager.GetMode());
            Assert.Null(typeof(GlobalVariables).GetField("playerDevice", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
            StateManager.SetMode(0);
        }
    }

    public class MenuRuleTests : IDisposable
    {
        public MenuRuleTests()
        {
            Guide.MarkBoughtForTests(true);
        }

        public void Dispose()
        {
            Guide.MarkBoughtForTests(false);
            Array.Clear(StateManager.willPlay);
        }

        [Fact]
        public void LevelChoiceStaysWithinTheLevelsReached()
        {
            // With level 2 reached, two steps up with action 33 stop at 2, and two steps down with
            // action 35 stop at 1.
            typeof(GlobalVariables).GetField("LastEndlessLevelReached", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 2);
            GameMenu menu = new GameMenu();
            menu.SetupEndlessMenu();
            menu.doAction(33, 0);
            menu.doAction(33, 0);
            Assert.Equal(2, menu.levelToPlay);
            menu.doAction(35, 0);
            menu.doAction(35, 0);
            Assert.Equal(1, menu.levelToPlay);

            typeof(GlobalVariables).GetField("LastPuzzleReached", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1);
            menu.SetupPuzzleMenu();
            // With only puzzle 1 reached, element 4 of the puzzle menu must be disabled, and
            // stepping up stays at 1.
            Assert.True(menu.GetType().GetField("menuElements", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu) is System.Collections.Generic.List<UIelement> b && b[4].bIsDisabled);
            menu.doAction(33, 0);
            Assert.Equal(1, menu.levelToPlay);

            menu.SetupMultiplayerMenu();
            // Twelve steps up in the multiplayer menu stop at 10.
            for (int i = 0; i < 12; i++)
                menu.doAction(33, 0);
            Assert.Equal(10, menu.levelToPlay);
        }

        [Fact]
        public void LobbyTakesTwoPlayersInTheTrialAndFourInTheFullGame()
        {
            GameMenu menu = new GameMenu();
            // Action 46 joins the given player. In the full game all four join, and action 47
            // takes player 0 back out.
            for (int p = 0; p < 4; p++)
                menu.doAction(46, p);
            Assert.Equal(4, StateManager.willPlay.Count(w => w));
            menu.doAction(47, 0);
            Assert.False(StateManager.willPlay[0]);

            // In the trial only the first two joins are kept. Action 24 then starts multiplayer.
            Guide.MarkBoughtForTests(false);
            Array.Clear(StateManager.willPlay);
            for (int p = 0; p < 4; p++)
                menu.doAction(46, p);
            Assert.Equal(new[] { true, true, false, false }, StateManager.willPlay);
            menu.doAction(24, 0);
            Assert.Equal((int)Definitions.States.kStartMultiplayer, StateManager.GetMode());
            StateManager.SetMode(0);
        }
    }
}
