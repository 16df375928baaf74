/*
 * Each test launches the real game through Driver.Play in a child process, with its own home
 * folder and, if asked, a bought licence, and then runs the named static script there, between
 * frames. A test's Fact method can first write save files into a fresh home, and once the child
 * has exited it can check the files the game wrote back. Scripts reach the main menu with
 * ToMainMenu, move through menus with Choose and Press, wait with Until, read private game state
 * by reflection through Board and Cells, and rewrite boards directly with Lay. Shot saves a
 * picture only when CYLINDER_SHOTS is set, so a run without it takes no pictures.
 */
using System;
using System.IO;
using System.Linq;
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
            // The && short-circuits, so d.Menu is read by reflection only once the mode is 4;
            // Until polls once per frame and throws after 20 seconds on both the game's clock and
            // the wall's.
            d.Until(() => d.Mode == 4 && d.Menu.Type == Mode.attract, "the attract screen");
        }

        /// <summary>Attract screen, any button, main menu.</summary>
        static void ToMainMenu(Driver d)
        {
            // The pad must be attached first: it becomes pads[0], which every Press(0, ...) here
            // uses, and AttachPad runs five frames so the game sees it.
            d.AttachPad();
            WaitForAttract(d);
            // With the defaults, the button is held for Seconds(0.1), which is ceil(0.1 * 30 -
            // 1e-6) = 3 frames, and released for 0.3 s, which is 9 frames.
            d.Press(0, Driver.A);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        /// <summary>
        /// The Fact runs in the test process; Play fails it unless the child exits with 0 and
        /// prints SCRIPT OK.
        /// </summary>
        [Fact]
        public void Start_PlaysIntroThenFadesToTheAttractScreen() { Driver.Play(GetType(), nameof(StartScript)); }
        public static void StartScript(Driver d)
        {
            // the intro placeholder lasts three seconds
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            // The script thread first runs after the game's first Update, so this is the mode at
            // the very start.
            Assert.Equal(0, d.Mode);
            d.Until(() => d.Mode != 0, "the end of the intro");
            // The lower bound shows the intro was not cut short; the upper bound leaves room for
            // loading.
            Assert.InRange(clock.Elapsed.TotalSeconds, 2.5, 10);
            // One frame passes after the mode change before the menu's type is read.
            d.Frames(1);
            Assert.Equal(0, d.Menu.Type);
            WaitForAttract(d);
            d.Shot("attract");
            Assert.Equal(1, d.Buttons(d.Menu)[0].m_action);
        }

        /// <summary>
        /// The titles keep the list's order, so the array comparisons below also check the order of
        /// the buttons.
        /// </summary>
        static string[] Names(Driver d, object mode)
        {
            return d.Buttons(mode).ConvertAll(e => e.name).ToArray();
        }

        static GameBoard Board(Driver d, int player = 0)
        {
            // Field walks up the base types to find the private field; playerBoards is indexed by
            // player.
            return Driver.Field<GameBoard[]>(d.Arcade, "playerBoards")[player];
        }

        static GameCell[,] Cells(Driver d, int player = 0)
        {
            // The grid is indexed [column, row], 16 columns by 8 rows, as Dump and Lay use it.
            return Driver.Field<GameCell[,]>(Board(d, player), "gameArray");
        }

        static string Dump(Driver d)
        {
            // Each row becomes one line, and each cell shows its gemType, followed by "a" while it
            // animates; the text serves as an assertion message and as a before-and-after copy of
            // the board.
            string dump = "";
            for (int j = 0; j < 8; j++, dump += "\n")
                for (int i = 0; i < 16; i++)
                    dump += Cells(d)[i, j].gemType + (Cells(d)[i, j].isAnimating ? "a " : "  ");
            return dump;
        }

        static int Pieces(Driver d, int player = 0)
        {
            int count = 0;
            // Any nonzero gemType counts, negative ones included.
            foreach (GameCell cell in Cells(d, player))
                if (cell.gemType != 0)
                    count++;
            return count;
        }

        [Fact]
        public void LeaveAttract_LoadsDefaultsThenShowsTheMainMenu() { Driver.Play(GetType(), nameof(LeaveAttractScript)); }
        public static void LeaveAttractScript(Driver d)
        {
            ToMainMenu(d);
            // The saved values arrive later than the menu, since the storage selector completes on
            // a Task after a 50 ms wall-clock delay, so the script waits for slot 9 to be filled.
            d.Until(() => GlobalVariables.GetEndlessPlayer(9) != null, "the saved values");
            d.Shot("mainmenu");
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal("Anonymous", GlobalVariables.GetEndlessPlayer(i));
                // The defaults fall by 1000 per slot: slot 3, for example, holds 10000 - 3000 =
                // 7000.
                Assert.Equal(10000 - 1000 * i, GlobalVariables.GetEndlessScore(i));
                Assert.Equal(1, GlobalVariables.GetEndlessLevel(i));
                Assert.Equal(10000 - 1000 * i, GlobalVariables.GetRelaxScoreAt(i));
            }
            Assert.Equal(1, GlobalVariables.GetLastEndlessLevelReached());
            Assert.Equal(1, GlobalVariables.GetLastPuzzleReached());
        }

        [Fact]
        public void LeaveAttract_CorruptSaveGoesBackToAskAgain()
        {
            string home = Driver.NewHome();
            // The scores file is given content that is not a valid score table.
            File.WriteAllText(Path.Combine(Driver.SaveFolder(home), "endlessScores.txt"), "not_a_board\n");
            Driver.Play(GetType(), nameof(CorruptSaveScript), home);
        }
        public static void CorruptSaveScript(Driver d)
        {
            // The pad is attached only in the first round; the second round repeats the entry with
            // the same pad.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                if (attempt == 0)
                    d.AttachPad();
                WaitForAttract(d);
                // A release time of 0 lets the script begin waiting at once, right after the
                // button goes up.
                d.Press(0, Driver.A, 0.1, 0);
                d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
                // Either outcome is accepted: the message state, or straight back to the attract
                // screen.
                d.Until(() => d.Mode == StateManager.States.MESSAGE || d.Menu.Type == Mode.attract, "the message state");
                // Given a Type, Field reads the static field and passes null as the owner.
                Assert.Null(Driver.Field<object>(typeof(GlobalVariables), "playerDevice"));
                // 0.3 s is 9 frames before the next round.
                d.Seconds(0.3);
            }
        }

        [Fact]
        public void MainMenu_TrialListAndHighlightMoves() { Driver.Play(GetType(), nameof(MainMenuTrialScript)); }
        public static void MainMenuTrialScript(Driver d)
        {
            ToMainMenu(d);
            // The trial list puts Buy Full Version first.
            Assert.Equal(new[] { "Buy Full Version", "Endless", "Puzzle", "Relax", "Multiplayer", "How To Play", "Accolades", "Credits", "Quit" }, Names(d, d.Menu));
            // Two frames pass before the highlight is read.
            d.Frames(2);
            Assert.Equal("Buy Full Version", d.Selected(d.Menu));
            d.Press(0, Driver.Down);
            Assert.Equal("Endless", d.Selected(d.Menu));
            d.Press(0, Driver.Down);
            // Down and then Up must land back on the same button.
            d.Press(0, Driver.Up);
            Assert.Equal("Endless", d.Selected(d.Menu));
        }

        [Fact]
        public void MainMenu_FullList() { Driver.Play(GetType(), nameof(MainMenuFullScript), bought: true); }
        public static void MainMenuFullScript(Driver d)
        {
            ToMainMenu(d);
            Assert.Equal(new[] { "Endless", "Puzzle", "Relax", "Multiplayer", "How To Play", "Local Scores", "Accolades", "Credits", "Quit" }, Names(d, d.Menu));
        }

        [Fact]
        public void BuyFullVersion_AsksToSignInAndStaysTrial() { Driver.Play(GetType(), nameof(BuyScript)); }
        public static void BuyScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Buy Full Version");
            Assert.Equal("Please sign in to xbox live to purchase.", Driver.Field<string>(d.Menu, "popupText"));
            Assert.True(Driver.Field<float>(d.Menu, "popupShowTime") > 0);
            d.Shot("buy");
            // ShowMarketplace does nothing here, so the licence stays a trial.
            Assert.True(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode);
            Assert.Equal(2, d.Menu.Type);
        }

        [Fact]
        public void EndlessMenu_TrialOffersThePurchase() { Driver.Play(GetType(), nameof(EndlessMenuTrialScript)); }
        public static void EndlessMenuTrialScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Endless");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 3, "the endless menu");
            Assert.Equal(new[] { "Buy Full Version", "Back" }, Names(d, d.Menu));
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void EndlessMenu_PositionLevelAndMusic()
        {
            string home = Driver.NewHome();
            // With a saved level of 3, "Last" below lands on level 3.
            File.WriteAllText(Path.Combine(Driver.SaveFolder(home), "endlessData.txt"), "3\n");
            Driver.Play(GetType(), nameof(EndlessMenuScript), home, true);
        }
        public static void EndlessMenuScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Endless");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 3, "the endless menu");
            d.Shot("endlessmenu");
            var buttons = d.Buttons(d.Menu);
            // Buttons 5 and 7 start out disabled; after Last, buttons 4 and 6 are the disabled
            // ones.
            Assert.True(buttons[5].bIsDisabled && buttons[7].bIsDisabled);
            int point = AssetManager.GetCurrentBackgroundPoint(0);
            // The menu has several buttons named Next; index 0 picks the first of them, the one
            // that moves the background point.
            d.Choose(d.Menu, "Next", 0, 0);
            // The point wraps modulo 6: from 5, Next gives 0.
            Assert.Equal((point + 1) % 6, AssetManager.GetCurrentBackgroundPoint(0));
            // The script waits for the camera to stop before pressing the next button.
            d.Until(() => AssetManager.GetSpeed(0) == 0, "the camera");
            d.Choose(d.Menu, "Next", 0, 1);
            Assert.Equal(2, d.Menu.levelToPlay);
            d.Choose(d.Menu, "Last");
            Assert.Equal(3, d.Menu.levelToPlay);
            Assert.True(buttons[4].bIsDisabled && buttons[6].bIsDisabled);
            // At the saved maximum of 3, Next leaves the level unchanged.
            d.Choose(d.Menu, "Next", 0, 1);
            Assert.Equal(3, d.Menu.levelToPlay);
            d.Choose(d.Menu, "First");
            Assert.Equal(1, d.Menu.levelToPlay);
            int song = AssetManager.currentSongNumber;
            d.Choose(d.Menu, "Next", 0, 2);
            // Songs wrap modulo 4: from 3, Next gives 0, and Prev then returns to 3.
            Assert.Equal((song + 1) % 4, AssetManager.currentSongNumber);
            d.Choose(d.Menu, "Prev", 0, 2);
            Assert.Equal(song, AssetManager.currentSongNumber);
        }

        /// <summary>Lays out a board: rows of colour digits, bottom row last, '.' empty.</summary>
        static void Lay(Driver d, params string[] rows)
        {
            Lay(d, 0, rows);
        }

        static void Lay(Driver d, int player, params string[] rows)
        {
            // Every cell is cleared first, special flags included, so Lay(d) with no rows empties
            // the board.
            GameCell[,] cells = Cells(d, player);
            foreach (GameCell cell in cells)
            {
                cell.gemType = 0;
                cell.isSpecial = false;
            }
            // The last string lands on the bottom row, row 7, through the row index 8 -
            // rows.Length + r: with two rows, r = 0 goes to row 6 and r = 1 to row 7. A digit
            // becomes its gemType; '.' and any columns past the string's end stay empty.
            for (int r = 0; r < rows.Length; r++)
                for (int i = 0; i < rows[r].Length; i++)
                    if (rows[r][i] != '.')
                        cells[i, 8 - rows.Length + r].gemType = (short)(rows[r][i] - '0');
        }

        // Rows 1..7 with no two touching pieces of one colour, so nothing matches.
        static readonly string[] FullBoard = Enumerable.Range(0, 8).Select(j =>
            new string(Enumerable.Range(0, 16).Select(i => (char)('1' + (i + 2 * j) % 6)).ToArray())).ToArray();

        [Fact]
        public void EndlessGame_MatchScoresThenTheTopRowEndsIt()
        {
            string home = Driver.NewHome();
            string folder = Driver.SaveFolder(home);
            // A saved level of 100 lets Last reach level 100.
            File.WriteAllText(Path.Combine(folder, "endlessData.txt"), "100\n");
            // There are ten entries of name_level_score with scores 90 down to 0; for i = 5 the
            // entry is Someone_1_40.
            File.WriteAllText(Path.Combine(folder, "endlessScores.txt"), string.Join("_",
                Enumerable.Range(0, 10).Select(i => "Someone_1_" + (90 - 10 * i))) + "\n");
            Driver.Play(GetType(), nameof(EndlessGameScript), home, true);
            string saved = File.ReadAllText(Path.Combine(folder, "endlessScores.txt"));
            // The new score of 40 at level 100 goes into slot 5, ahead of the existing 40, so on
            // equal scores the new entry sorts first.
            Assert.StartsWith("Someone_1_90_Someone_1_80_Someone_1_70_Someone_1_60_Someone_1_50_Anonymous_100_40_Someone_1_40_", saved);
        }
        public static void EndlessGameScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Endless");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 3, "the endless menu");
            d.Choose(d.Menu, "Last");
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the endless game");
            Assert.Equal(Mode.GAME_ENDLESS, d.Arcade.Type);
            // A new endless game starts with 64 pieces.
            Assert.Equal(64, Pieces(d));
            Assert.Equal(100, Board(d).CurrentLevel);
            d.Shot("endless");
            // a turn of the block at the cursor, moved down to the two bottom rows, lines up four
            Lay(d, "1.......", "1011....");
            // The 3 and the 2 in column 1 break the lines, so the bottom row reads 1 1 1 1 only
            // after the turn puts both 1s of column 0 in the bottom row.
            Cells(d)[1, 6].gemType = 3;
            Cells(d)[1, 7].gemType = 2;
            for (int i = 0; i < 3; i++)
                d.Press(0, Driver.Down);
            d.Press(0, Driver.B);
            // Until runs frames until the turn has scored.
            d.Until(() => Board(d).TotalScore > 0, "the match");
            Assert.Equal(40, Board(d).TotalScore);
            Assert.Equal(1, Board(d).CurrentGoal);
            d.Seconds(0.5);
            // the rows reach the top
            Lay(d, FullBoard);
            // The game's end shows as exactly two buttons on the arcade state.
            d.Until(() => d.Buttons(d.Arcade).Count == 2, "the end of the game");
            Assert.True(Board(d).m_GameOver);
            Assert.Equal(new[] { "Retry", "Menu" }, Names(d, d.Arcade));
            // Slot 5 is the same slot that the file check after the run expects to hold the new
            // score.
            Assert.Equal(40, GlobalVariables.GetEndlessScore(5));
            Assert.Equal(100, GlobalVariables.GetEndlessLevel(5));
            d.Shot("endless-over");
            d.Choose(d.Arcade, "Retry");
            d.Until(() => d.Mode == 5 && !Board(d).m_GameOver, "a new game");
            // Retry deals a fresh board of 64 pieces; the dump shows up if the count is wrong.
            Assert.True(Pieces(d) == 64, Dump(d));

            // a full top row lights the red warning round the top of the cylinder
            Board(d).DropTime = 1000;
            // Colours 2 and 3 alternate with (i + j) % 2, a checkerboard with no two touching
            // pieces of one colour, filling every row up to the top.
            Lay(d, Enumerable.Range(0, 8).Select(j => new string(Enumerable.Range(0, 16).Select(i => (char)('2' + (i + j) % 2)).ToArray())).ToArray());
            d.Seconds(0.5);
            // Only rows 90 to 239 of the back buffer are tested: Skip(90 * width) and then
            // Take(150 * width).
            Assert.True(d.CountPixels(90, 240, c => c.R > 200 && c.G < 80 && c.B < 80) > 500, "the warning glows red");
            // a special piece fires its green beam
            Lay(d, "1111....3333....");
            // The bottom-left piece of the new row becomes the special one.
            Cells(d)[0, 7].isSpecial = true;
            d.Frames(3);
            // All 720 rows are counted, looking for pixels whose green is well above both red and
            // blue.
            Assert.True(d.CountPixels(0, 720, c => c.G > c.R + 60 && c.G > c.B + 30) > 500, "the beam is green");
        }

        static void MoveCursor(Driver d, int x, int y)
        {
            // Columns wrap round the 16-wide cylinder, so the shorter way is taken: from 14 to 2,
            // (2 - 14 + 16) % 16 = 4 <= 8 gives four presses Right; from 2 to 14 the result is 12,
            // which goes Left.
            while (Driver.Field<int>(Board(d), "cursorX") != x)
                d.Press(0, (x - Driver.Field<int>(Board(d), "cursorX") + 16) % 16 <= 8 ? Driver.Right : Driver.Left, 0.05, 0.2);
            // Rows do not wrap, so they are simply stepped toward the target.
            while (Driver.Field<int>(Board(d), "cursorY") != y)
                d.Press(0, Driver.Field<int>(Board(d), "cursorY") < y ? Driver.Down : Driver.Up, 0.05, 0.2);
        }

        [Fact]
        public void PuzzleGame_SolvedPuzzleUnlocksTheNext()
        {
            string home = Driver.NewHome();
            Driver.Play(GetType(), nameof(PuzzleGameScript), home, true);
            // After the first puzzle is solved, the saved progress reads 2.
            Assert.Equal("2", File.ReadAllText(Path.Combine(Driver.SaveFolder(home), "puzzleData.txt")).Trim());
        }
        public static void PuzzleGameScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Puzzle");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 5, "the puzzle menu");
            // At the first puzzle, button 4 is disabled.
            Assert.True(d.Buttons(d.Menu)[4].bIsDisabled);
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the puzzle");
            Assert.Equal(Mode.GAME_PUZZLE, d.Arcade.Type);
            string[] solution = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "PuzzleSolutions.txt"))[0].Split(' ');
            Assert.Equal(solution.Length - 1, Board(d).CurrentGoal);
            d.Shot("puzzle");
            foreach (string step in solution.Skip(1))
            {
                string[] turn = step.Split(',');
                MoveCursor(d, int.Parse(turn[0]), int.Parse(turn[1]));
                // Clockwise maps to B and any other direction to A.
                d.Press(0, turn[2] == "Clockwise" ? Driver.B : Driver.A);
            }
            d.Until(() => d.Buttons(d.Arcade).Count == 2, "the end of the puzzle");
            // The dump is the message if the board counts as failed.
            Assert.False(Board(d).m_bFailed, Dump(d));
            Assert.Equal(0, Pieces(d));
            Assert.Equal(new[] { "Next", "Menu" }, Names(d, d.Arcade));
            d.Shot("puzzle-solved");
            d.Choose(d.Arcade, "Next");
            // The script waits until puzzle 2 is the goal and its pieces have been laid.
            d.Until(() => Board(d).GoalToReach == 2 && Pieces(d) > 0, "puzzle 2");
            Assert.Equal(2, GlobalVariables.GetLastPuzzleReached());
        }

        [Fact]
        public void PuzzleGame_LastPuzzleAwardsAnAccoladeAndOffersTheMenuOnly()
        {
            string home = Driver.NewHome();
            // A saved 30 lets Last reach puzzle 30.
            File.WriteAllText(Path.Combine(Driver.SaveFolder(home), "puzzleData.txt"), "30\n");
            Driver.Play(GetType(), nameof(LastPuzzleScript), home, true);
            Assert.Contains("_True_", File.ReadAllText(Path.Combine(Driver.SaveFolder(home), "achievements.txt")));
        }
        public static void LastPuzzleScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Puzzle");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 5, "the puzzle menu");
            d.Choose(d.Menu, "Last");
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the puzzle");
            Assert.Equal(30, Board(d).GoalToReach);
            // Emptying the board clears the puzzle without a single move.
            Lay(d);
            d.Until(() => d.Buttons(d.Arcade).Count == 1, "the end of the puzzle");
            Assert.Equal(new[] { "Menu" }, Names(d, d.Arcade));
            // Two frames pass before the achievement flag is read.
            d.Frames(2);
            Assert.True(Achievements.achieved[(int)Achievements.AchievementNames.IM_PUZZLED]);
        }

        [Fact]
        public void RelaxGame_ClearedBoardScoresAndOffersThePurchase()
        {
            string home = Driver.NewHome();
            Driver.Play(GetType(), nameof(RelaxGameScript), home);
            string folder = Driver.SaveFolder(home);
            // The new 25000 goes ahead of the default top score of 10000; in the achievements list
            // the first and the tenth entries are True.
            Assert.StartsWith("Anonymous_25000_Anonymous_10000_", File.ReadAllText(Path.Combine(folder, "relaxScores.txt")));
            Assert.StartsWith("True_False_False_False_False_False_False_False_False_True", File.ReadAllText(Path.Combine(folder, "achievements.txt")));
        }
        public static void RelaxGameScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Relax");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 6, "the relax menu");
            Assert.Equal(new[] { "Start", "Back", "Next", "Prev", "Next", "Prev" }, Names(d, d.Menu));
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the relax game");
            Assert.Equal(Mode.GAME_RELAX, d.Arcade.Type);
            // 128 pieces means all 16 x 8 cells are full.
            Assert.Equal(128, Pieces(d));
            d.Shot("relax");
            // Only gemType is copied into new cells, because Cells returns the game's own live
            // objects.
            GameCell[] before = Cells(d).Cast<GameCell>().Select(c => new GameCell { gemType = c.gemType }).ToArray();
            d.Press(0, Driver.A);
            d.Seconds(0.5);
            // The A press must change some cell's colour.
            Assert.NotEqual(before.Select(c => c.gemType), Cells(d).Cast<GameCell>().Select(c => c.gemType));
            Lay(d);
            d.Until(() => d.Buttons(d.Arcade).Count == 2, "the end of the game");
            Assert.Equal(25000, Board(d).TotalScore);
            // A positive showTime means an accolade popup has started.
            Assert.True(Driver.Field<float>(typeof(Achievements), "showTime") > 0);
            // The game is a trial, so the end offers Buy Now! instead of Retry.
            Assert.Equal(new[] { "Buy Now!", "Menu" }, Names(d, d.Arcade));
            d.Shot("relax-over");
            d.Choose(d.Arcade, "Buy Now!");
            Assert.Equal("Please sign in to xbox live to purchase.", Driver.Field<string>(d.Arcade, "popupText"));
            d.Choose(d.Arcade, "Menu");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void Multiplayer_LobbyThenSplitScreenUntilOneBoardStands() { Driver.Play(GetType(), nameof(MultiplayerScript)); }
        public static void MultiplayerScript(Driver d)
        {
            ToMainMenu(d);
            d.AttachPad();
            d.AttachPad();
            d.Choose(d.Menu, "Multiplayer");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 4, "the multiplayer menu");
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 4 && d.Menu.Type == Mode.multi_intro, "the lobby");
            // Only the first entry of willPlay is set until the other pads join.
            Assert.Equal(new[] { true, false, false }, StateManager.willPlay.Take(3));
            d.Press(0, Driver.Start);
            // Start with a single player only raises this popup.
            Assert.Equal("Please add a another player to play.", Driver.Field<string>(d.Menu, "popupText"));
            d.Press(1, Driver.A);
            d.Press(2, Driver.A);
            Assert.Equal(new[] { true, true, false }, StateManager.willPlay.Take(3));
            d.Shot("lobby");
            // Index 1 picks the second Remove button, which takes the willPlay entry set by pad
            // 1's join back out.
            d.Choose(d.Menu, "Remove", 0, 1);
            Assert.Equal(new[] { true, false, false }, StateManager.willPlay.Take(3));
            d.Press(1, Driver.A);
            d.Press(0, Driver.Start);
            d.Until(() => d.Mode == 5, "the match");
            Assert.Equal(Mode.GAME_MULTIPLAYER, d.Arcade.Type);
            Assert.Equal(2, AssetManager.activePlayers);
            // The second board's viewport starts 640 pixels across, beside the first.
            Assert.Equal(640, AssetManager.playerViewports[1].X);
            d.Shot("match");
            // eight at once shortens the other board's drop timer by (8-4)^2/25 of a drop;
            // a full drop ahead, so no row falls in between however slow the machine is
            Board(d, 1).DropTime = Definitions.CURRENT_DROP_TIME(2);
            float before = Board(d, 1).DropTime;
            Lay(d, 0, "55555555");
            d.Until(() => Board(d).TotalScore > 0, "the combo");
            d.Frames(2);
            // 16/25 is (8 - 4)^2 / 25 of a drop; the - 1 leaves room for float rounding. With a
            // drop of 1000, the cut must exceed 639.
            Assert.True(before - Board(d, 1).DropTime > 16 / 25f * Definitions.CURRENT_DROP_TIME(2) - 1);
            // Filling board 1 to the top ends its game, so board 0 stands.
            Lay(d, 1, FullBoard);
            // the next row is due at once, so the wait does not hang on the machine's speed
            Board(d, 1).DropTime = 0;
            d.Until(() => d.Buttons(d.Arcade).Count == 2, "the end of the match");
            Assert.True(Board(d, 0).m_MultiplayerWinner);
            Assert.False(Board(d, 1).m_MultiplayerWinner);
            Assert.Equal(new[] { "Retry", "Menu" }, Names(d, d.Arcade));
        }

        [Fact]
        public void PauseAndResume_ReturnsToTheSameBoard() { Driver.Play(GetType(), nameof(PauseScript)); }
        public static void PauseScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Relax");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 6, "the relax menu");
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the relax game");
            // A copy of the board is kept to compare after the pause and after the unplugged pad.
            string board = Dump(d);
            d.Press(0, Driver.Start);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the pause menu");
            Assert.Equal(new[] { "Resume Game", "Buy Full Version", "Main Menu" }, Names(d, d.Menu));
            d.Shot("pause");
            d.Press(0, Driver.Start);
            d.Until(() => d.Mode == 5, "the game again");
            Assert.Equal(board, Dump(d));
            // an unplugged pad pauses too, and asks for the pad back
            d.DetachPad();
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the pause menu");
            Assert.Equal("Please reconnect controller to resume play", Driver.Field<string>(d.Menu, "popupText"));
            d.AttachPad();
            // Nine frames let the game see the pad again before Start is pressed.
            d.Seconds(0.3);
            d.Press(0, Driver.Start);
            d.Until(() => d.Mode == 5, "the game again");
            Assert.Equal(board, Dump(d));
            d.Press(0, Driver.Start);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the pause menu");
            d.Choose(d.Menu, "Main Menu");
            Assert.False(StateManager.IsGameInProgress());
            // After leaving the game, the main menu is rebuilt with the nine-item trial list.
            Assert.Equal("Buy Full Version", Names(d, d.Menu)[0]);
            Assert.Equal(9, Names(d, d.Menu).Length);
        }

        [Fact]
        public void HowToPlay_FourPages() { Driver.Play(GetType(), nameof(HowToPlayScript)); }
        public static void HowToPlayScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "How To Play");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 7, "the help");
            var buttons = d.Buttons(d.Menu);
            Assert.Equal(1, d.Menu.howToPlayPage);
            // On page 1, button 1 (Prev) is disabled; on page 4, button 2 (Next) is.
            Assert.True(buttons[1].bIsDisabled);
            for (int page = 2; page <= 4; page++)
            {
                d.Choose(d.Menu, "Next");
                Assert.Equal(page, d.Menu.howToPlayPage);
            }
            Assert.True(buttons[2].bIsDisabled);
            d.Shot("help");
            d.Choose(d.Menu, "Prev");
            Assert.Equal(3, d.Menu.howToPlayPage);
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void LocalScores_EndlessThenRelaxTable() { Driver.Play(GetType(), nameof(LocalScoresScript), bought: true); }
        public static void LocalScoresScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Local Scores");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 9, "the scores");
            Assert.Equal(new[] { "Back", "Relax Scores" }, Names(d, d.Menu));
            d.Shot("scores");
            d.Choose(d.Menu, "Relax Scores");
            // The one button toggles between the two tables, and its title names the table it
            // leads to.
            Assert.Equal(new[] { "Back", "Endless Scores" }, Names(d, d.Menu));
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void Accolades_ShowsTheSavedOnes()
        {
            string home = Driver.NewHome();
            // Only the fourth of ten flags is True, so achieved[3] is the one set.
            File.WriteAllText(Path.Combine(Driver.SaveFolder(home), "achievements.txt"),
                "False_False_False_True_False_False_False_False_False_False\n");
            Driver.Play(GetType(), nameof(AccoladesScript), home);
        }
        public static void AccoladesScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Accolades");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 8, "the accolades");
            Assert.Equal(new[] { false, false, false, true, false }, Achievements.achieved.Take(5));
            d.Shot("accolades");
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void Credits_ShowsTheWindowAndGoesBack() { Driver.Play(GetType(), nameof(CreditsScript)); }
        public static void CreditsScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Credits");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 10, "the credits");
            Assert.Equal(new[] { "Back" }, Names(d, d.Menu));
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
        }

        [Fact]
        public void Quit_EndsTheProgram() { Driver.Play(GetType(), nameof(QuitScript)); }
        public static void QuitScript(Driver d)
        {
            ToMainMenu(d);
            // ExpectExit must be set before Quit, so that Main does not report the game ending
            // first; the throw is reached only if the game still runs after 100 frames.
            d.ExpectExit = true;
            d.Choose(d.Menu, "Quit");
            d.Frames(100);
            throw new Exception("the game is still running");
        }

        [Fact]
        public void Music_PlaysInAModeMenuPausesInTheMainMenuAndSteps() { Driver.Play(GetType(), nameof(MusicScript)); }
        public static void MusicScript(Driver d)
        {
            ToMainMenu(d);
            // The wait ends once the loaded options turn sound on.
            d.Until(() => GlobalVariables.GetSound(), "the options");
            d.Choose(d.Menu, "Relax");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 6, "the relax menu");
            Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, Microsoft.Xna.Framework.Media.MediaPlayer.State);
            Assert.NotNull(AssetManager.soundInstances[0]);
            int song = AssetManager.currentSongNumber;
            d.Choose(d.Menu, "Next", 0, 1);
            Assert.Equal((song + 1) % 4, AssetManager.currentSongNumber);
            Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, Microsoft.Xna.Framework.Media.MediaPlayer.State);
            d.Press(0, Driver.B);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
            // Going back to the main menu pauses the song.
            Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Paused, Microsoft.Xna.Framework.Media.MediaPlayer.State);
            // the song goes on through the game that follows a mode's menu
            d.Choose(d.Menu, "Relax");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 6, "the relax menu");
            d.Choose(d.Menu, "Start");
            d.Until(() => d.Mode == 5, "the relax game");
            // Two seconds of game time is 60 frames.
            d.Seconds(2);
            Assert.Equal(Microsoft.Xna.Framework.Media.MediaState.Playing, Microsoft.Xna.Framework.Media.MediaPlayer.State);
        }

        [Fact]
        public void LicenceChange_RebuildsTheMainMenu() { Driver.Play(GetType(), nameof(LicenceScript)); }
        public static void LicenceScript(Driver d)
        {
            ToMainMenu(d);
            d.Choose(d.Menu, "Credits");
            d.Until(() => d.Mode == 4 && d.Menu.Type == 10, "the credits");
            // The call runs on the script thread between frames, and the game returns to the main
            // menu without any input.
            Microsoft.Xna.Framework.GamerServices.Guide.MarkBoughtForTests(true);
            d.Until(() => d.Mode == 4 && d.Menu.Type == 2, "the main menu");
            // Index 5 holds Local Scores only in the full list.
            Assert.Equal("Local Scores", Names(d, d.Menu)[5]);
        }
    }

    /// <summary>
    /// Every JobTests test joins this collection, and with parallelization off their child
    /// processes run one at a time.
    /// </summary>
    [CollectionDefinition("game", DisableParallelization = true)]
    public class GameCollection
    {
    }
}
