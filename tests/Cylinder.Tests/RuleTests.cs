/*
 * Exercises the match, scoring, turning and game-mode rules of a GameBoard through a small
 * Harness. Harness lays pieces from strings and drives the board with the same sequence of calls
 * that GameState.update makes. It reaches private board state, the gameArray grid and the cursor,
 * through Driver.Field and reflection. Cleared pieces show up as negative gem types, and Removed
 * counts them. Test parallelization is turned off for the assembly, so static state such as
 * Achievements.achieved is not touched by two tests at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cylinder.Tests
{
    /// <summary>A board with the lists GameState hands it, stepped as GameState.update steps it.</summary>
    class Harness
    {
        public readonly GameBoard Board = new GameBoard(0);
        /// <summary>
        /// Preallocated effect pools that are handed to CheckMatches on every Match call, so the
        /// board always has entries to draw from.
        /// </summary>
        readonly List<BeamSFX> beams = Enumerable.Range(0, 128).Select(i => new BeamSFX()).ToList();
        readonly List<ExplodeSFX> explosions = Enumerable.Range(0, 64).Select(i => new ExplodeSFX()).ToList();
        readonly List<FloatingText> floating = Enumerable.Range(0, 64).Select(i => new FloatingText()).ToList();

        /// <summary>
        /// Every test reads and writes cells through this grid, which is indexed [x, y] with y
        /// growing toward the bottom row.
        /// </summary>
        public GameCell[,] Cells { get { return Driver.Field<GameCell[,]>(Board, "gameArray"); } }

        /// <summary>Rows of colour digits, the bottom row last; '.' empty, 7 silver, letters a-f specials.</summary>
        public Harness Lay(params string[] rows)
        {
            // Only gemType and isSpecial are cleared here, while isFalling, isAnimating and
            // TotalScore keep their values, so a test can Lay again and still check the score from
            // earlier matches.
            foreach (GameCell cell in Cells)
            {
                cell.gemType = 0;
                cell.isSpecial = false;
            }
            for (int r = 0; r < rows.Length; r++)
                for (int i = 0; i < rows[r].Length; i++)
                {
                    char c = rows[r][i];
                    // Rows are aligned to the bottom of an 8-high grid, so there can be at most
                    // eight rows. Lay("12", "43") puts row 0 at y = 6 and row 1 at y = 7, so
                    // Cells[0,7] holds 4.
                    GameCell cell = Cells[i, 8 - rows.Length + r];
                    if (c >= 'a' && c <= 'f')
                    {
                        // Letters give colours 1 to 6 with the special flag set, so 'a' is colour
                        // 1 and 'f' is colour 6.
                        cell.gemType = (short)(c - 'a' + 1);
                        cell.isSpecial = true;
                    }
                    else if (c != '.')
                        cell.gemType = (short)(c - '0');
                }
            return this;
        }

        public void Match(int gameType)
        {
            // Each call checks the board as it stands, using one 1/60 s step.
            Board.CheckMatches(gameType, beams, explosions, floating, 1 / 60f);
        }

        /// <summary>One frame of GameState.update for a board without a pad.</summary>
        public void Frame(int gameType)
        {
            // The order follows a game frame: drop or possible-match checks, then gem drops, then
            // matching, and only then the array update.
            if (!Board.m_GameOver)
            {
                if (gameType == Mode.GAME_ENDLESS || gameType == Mode.GAME_MULTIPLAYER)
                    Board.DropModeUpdate(1 / 60f);
                else
                    Board.CheckForPossibleMatches(gameType);
            }
            Board.checkForGemDrops(gameType);
            Match(gameType);
            Board.UpdateGameArray(1 / 60f);
        }

        public void Turn(int x, int y, bool clockwise)
        {
            // The block turned is the 2x2 block whose top-left cell is (x, y), as
            // TurnsMoveTheFourPiecesRoundTheBlock checks.
            typeof(GameBoard).GetField("cursorX", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Board, x);
            typeof(GameBoard).GetField("cursorY", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Board, y);
            if (clockwise)
                Board.TurnPiecesClockwise();
            else
                Board.TurnPiecesCounterClockwise();
        }

        /// <summary>
        /// A piece counts as removed while its gemType is below zero, and that holds until Lay
        /// resets it.
        /// </summary>
        public int Removed { get { return Cells.Cast<GameCell>().Count(c => c.gemType < 0); } }
    }

    public class MatchRuleTests
    {
        /// <summary>
        /// Each entry holds three (dx, dy) offsets that, with the origin cell, make one of the 19
        /// fixed tetromino orientations: 2 I, 1 O, 4 T, 2 S, 2 Z, 4 L and 4 J.
        /// </summary>
        static readonly int[][][] Shapes =
        {
            new[] { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 3, 0 } }, new[] { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 0, 3 } },
            new[] { new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 } }, new[] { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 1, 1 } },
            new[] { new[] { -1, 1 }, new[] { 0, 1 }, new[] { 1, 1 } }, new[] { new[] { 0, 1 }, new[] { 1, 1 }, new[] { 0, 2 } },
            new[] { new[] { -1, 1 }, new[] { 0, 1 }, new[] { 0, 2 } }, new[] { new[] { 1, 0 }, new[] { -1, 1 }, new[] { 0, 1 } },
            new[] { new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, 2 } }, new[] { new[] { 1, 0 }, new[] { 1, 1 }, new[] { 2, 1 } },
            new[] { new[] { -1, 1 }, new[] { 0, 1 }, new[] { -1, 2 } }, new[] { new[] { 0, 1 }, new[] { 0, 2 }, new[] { 1, 2 } },
            new[] { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 0, 1 } }, new[] { new[] { 1, 0 }, new[] { 1, 1 }, new[] { 1, 2 } },
            new[] { new[] { -2, 1 }, new[] { -1, 1 }, new[] { 0, 1 } }, new[] { new[] { 0, 1 }, new[] { -1, 2 }, new[] { 0, 2 } },
            new[] { new[] { 0, 1 }, new[] { 1, 1 }, new[] { 2, 1 } }, new[] { new[] { 1, 0 }, new[] { 0, 1 }, new[] { 0, 2 } },
            new[] { new[] { 1, 0 }, new[] { 2, 0 }, new[] { 2, 1 } },
        };

        [Fact]
        public void EveryTetrominoMatchesAndScoresTenTimesItsPieces()
        {
            // Guards the table itself, so that a duplicated orientation can't hide a missing one.
            Assert.Equal(19, Shapes.Select(s => string.Join(";", s.Select(c => c[0] + "," + c[1]))).Distinct().Count());
            foreach (int[][] shape in Shapes)
                foreach (int x in new[] { 6, 15 })     // 15: the shape goes round the back of the cylinder
                {
                    Harness h = new Harness().Lay();
                    h.Cells[x, 3].gemType = 2;
                    foreach (int[] c in shape)
                        h.Cells[(x + c[0] + 16) % 16, 3 + c[1]].gemType = 2;
                    h.Match(Mode.GAME_RELAX);
                    Assert.Equal(4, h.Removed);
                    // One tetromino scores 10 per piece: 4 × 10 = 40.
                    Assert.Equal(40, h.Board.TotalScore);
                }
        }

        [Fact]
        public void ThreeInARowOrFourApartDoNotMatch()
        {
            // "111.1" is three in a row broken by a gap, and "2.2.2.2." has same-colour pieces
            // that never touch.
            Harness h = new Harness().Lay("111.1...", "2.2.2.2.");
            h.Match(Mode.GAME_RELAX);
            // Two pairs that meet only at a corner, (1,6) and (2,7), don't form a tetromino.
            h.Lay("11......", "..11....");
            h.Match(Mode.GAME_RELAX);
            // Lay reset the first board's gem types, so Removed only reflects the second board.
            // TotalScore carries over and covers both boards.
            Assert.Equal(0, h.Removed);
            Assert.Equal(0, h.Board.TotalScore);
        }

        [Fact]
        public void SilverCompletesAnyColour()
        {
            // Silver (7) is tried at the start, middle and end of a row of three of one colour.
            foreach (string row in new[] { "1171", "7333", "4447" })
            {
                Harness h = new Harness().Lay(row);
                h.Match(Mode.GAME_RELAX);
                Assert.Equal(4, h.Removed);
            }
        }

        [Fact]
        public void FallingOrTurningPiecesDoNotCount()
        {
            Harness h = new Harness().Lay("5555");
            // A falling piece and, in the second check, a turning piece each break the row of
            // four. No Lay runs in between, so any removal from the first Match would still show
            // at the end.
            h.Cells[2, 7].isFalling = true;
            h.Match(Mode.GAME_RELAX);
            h.Cells[2, 7].isFalling = false;
            h.Cells[0, 7].isAnimating = true;
            h.Match(Mode.GAME_RELAX);
            Assert.Equal(0, h.Removed);
        }

        [Fact]
        public void OverlappingShapesScoreEachShapeTimesEveryPieceCleared()
        {
            Harness h = new Harness().Lay("33333");
            h.Match(Mode.GAME_RELAX);
            Assert.Equal(5, h.Removed);
            Assert.Equal(20 * 5, h.Board.TotalScore);
        }

        [Fact]
        public void SpecialPieceClearsThePieceAcrossTheCylinder()
        {
            // On the 16-wide cylinder the piece across from x = 0 is x = 8. The four 1s plus the
            // colour-4 piece make 5 removed, scoring 40 for the match and 10 for the swept piece.
            Harness h = new Harness().Lay("a111....4.......");
            h.Match(Mode.GAME_RELAX);
            Assert.True(h.Cells[8, 7].gemType < 0);
            Assert.Equal(5, h.Removed);
            Assert.Equal(10 * 4 + 10, h.Board.TotalScore);

            // the piece across is in a match of its own beside a silver: its colour is still swept
            h = new Harness().Lay("..............4.", "a111...74444....");
            h.Match(Mode.GAME_RELAX);
            // (14,6) touches no other 4, so it is cleared only by its colour being swept.
            Assert.True(h.Cells[14, 6].gemType < 0);
        }

        [Fact]
        public void NineAtOnceLeaveASilver()
        {
            Harness h = new Harness().Lay("222222222");
            h.Match(Mode.GAME_RELAX);
            // Clearing nine pieces in one match leaves exactly one silver on the board and sets
            // the THAT_WAS_BIG achievement.
            Assert.Equal(1, h.Cells.Cast<GameCell>().Count(c => c.gemType == 7));
            Assert.True(Achievements.achieved[(int)Achievements.AchievementNames.THAT_WAS_BIG]);
        }

        [Fact]
        public void TurnsMoveTheFourPiecesRoundTheBlock()
        {
            Harness h = new Harness().Lay("12", "43");
            h.Turn(0, 6, true);
            // The cells are listed as top-left, top-right, bottom-left, bottom-right. A clockwise
            // turn of 1,2 over 4,3 gives 2,3 over 1,4.
            Assert.Equal(new short[] { 2, 3, 1, 4 }, new[] { h.Cells[0, 6], h.Cells[1, 6], h.Cells[0, 7], h.Cells[1, 7] }.Select(c => c.gemType));
            h.Lay("12", "43");
            h.Turn(0, 6, false);
            Assert.Equal(new short[] { 4, 1, 3, 2 }, new[] { h.Cells[0, 6], h.Cells[1, 6], h.Cells[0, 7], h.Cells[1, 7] }.Select(c => c.gemType));
        }
    }

    public class GameRuleTests
    {
        [Fact]
        public void EndlessFillLeavesFourFullRows()
        {
            for (int i = 0; i < 20; i++)
            {
                Harness h = new Harness();
                h.Board.FillGameArray(4);
                // Four filled rows of 16 make 64 pieces, with colours 0 to 6 and no silver or
                // cleared cells. The check runs on twenty fresh boards.
                Assert.Equal(64, h.Board.GetActiveGems());
                Assert.All(h.Cells.Cast<GameCell>(), c => Assert.InRange(c.gemType, 0, 6));
            }
        }

        [Fact]
        public void EndlessRowAtTheTopEndsTheGameAndGoalAdvancesTheLevel()
        {
            // Column 0 is full to the top, so when the timer expires with DropTime at 0 no new row
            // fits and the game ends.
            Harness h = new Harness().Lay("1..", "1..", "1..", "1..", "1..", "1..", "1..", "2..");
            h.Board.CurrentLevel = 3;
            h.Board.DropTime = 0;
            h.Board.DropModeUpdate(0.1f);
            Assert.True(h.Board.m_GameOver);

            h = new Harness().Lay("4444");
            h.Board.CurrentLevel = 3;
            h.Board.GoalToReach = 5;
            h.Board.CurrentGoal = 4;
            h.Match(Mode.GAME_ENDLESS);
            // Four pieces score 40, and reaching the goal at level 3 adds 3 × 3 × 100 = 900, so
            // the total is 940.
            Assert.Equal(40 + 3 * 3 * 100, h.Board.TotalScore);
            Assert.True(h.Board.m_bBetweenLevels);
        }

        [Fact]
        public void EndlessDropAddsARowAndRestartsTheTimer()
        {
            Harness h = new Harness().Lay("1");
            h.Board.CurrentLevel = 100;
            h.Board.DropTime = 0;
            h.Board.DropModeUpdate(0.1f);
            Assert.False(h.Board.m_GameOver);
            // The one laid piece plus a new row of 16 makes 17. At level 100 the timer restarts at
            // MIN_DROP_TIME.
            Assert.Equal(17, h.Board.GetActiveGems());
            Assert.Equal(Definitions.MIN_DROP_TIME, h.Board.DropTime);
        }

        [Fact]
        public void MultiplayerComboOverFourChargesAnAttack()
        {
            Harness h = new Harness().Lay("5555");
            h.Board.CurrentLevel = 2;
            h.Match(Mode.GAME_MULTIPLAYER);
            // A combo of four charges nothing, while five charges CURRENT_DROP_TIME(2) / 25,
            // compared to four decimal places.
            Assert.Equal(0, h.Board.attackTime);
            h = new Harness().Lay("55555");
            h.Board.CurrentLevel = 2;
            h.Match(Mode.GAME_MULTIPLAYER);
            Assert.Equal(1 / 25f * Definitions.CURRENT_DROP_TIME(2), h.Board.attackTime, 4);
        }

        [Fact]
        public void PuzzleFailsWhenTurnsRunOutOrTooFewPiecesRemain()
        {
            Harness h = new Harness().Lay("1212", "2121");
            h.Board.m_bExtraTest = false;
            // CurrentGoal holds the turns left, so zero turns on a board with no match fails the
            // puzzle.
            h.Board.CurrentGoal = 0;
            h.Frame(Mode.GAME_PUZZLE);
            Assert.True(h.Board.m_GameOver && h.Board.m_bFailed);

            // Six pieces of six different colours can never make four of a kind, so the puzzle
            // fails at once.
            h = new Harness().Lay("123", "456");
            h.Board.CurrentGoal = 3;
            h.Frame(Mode.GAME_PUZZLE);
            Assert.True(h.Board.m_GameOver && h.Board.m_bFailed);
        }

        [Fact]
        public void RelaxEndsWhenNoMatchIsLeft()
        {
            Harness h = new Harness().Lay("123", "456");
            // The score is set first to check that ending a relax game leaves it unchanged.
            h.Board.TotalScore = 500;
            h.Frame(Mode.GAME_RELAX);
            Assert.True(h.Board.m_GameOver);
            Assert.Equal(500, h.Board.TotalScore);
        }

        [Fact]
        public void EveryPuzzleIsSolvedWithinItsTurns()
        {
            // Line n - 1 reads "n x,y,Direction ...", and any direction other than "Clockwise"
            // turns counterclockwise.
            string[] solutions = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "PuzzleSolutions.txt"));
            HashSet<string> boards = new HashSet<string>();
            for (int n = 1; n <= Definitions.MAX_PUZZLE_LEVEL; n++)
            {
                Harness h = new Harness();
                h.Board.m_bExtraTest = true;
                // The turn budget returned by the fill becomes the turns left, and each laid-out
                // board must differ from every earlier one.
                h.Board.CurrentGoal = h.Board.FillPuzzleGameArray(n);
                Assert.True(boards.Add(string.Join(",", h.Cells.Cast<GameCell>().Select(c => c.gemType))), "puzzle " + n + " repeats another");
                string[] steps = solutions[n - 1].Split(' ');
                Assert.Equal(n.ToString(), steps[0]);
                Assert.True(steps.Length - 1 <= h.Board.CurrentGoal);
                foreach (string step in steps.Skip(1))
                {
                    string[] turn = step.Split(',');
                    Assert.False(h.Board.m_GameOver, "puzzle " + n + " ended early");
                    h.Turn(int.Parse(turn[0]), int.Parse(turn[1]), turn[2] == "Clockwise");
                    // The turns-left count is lowered by hand before the frames run.
                    h.Board.CurrentGoal--;
                    // Sixty 1/60 s frames let the matches, drops and array updates from each turn
                    // settle.
                    for (int f = 0; f < 60; f++)
                        h.Frame(Mode.GAME_PUZZLE);
                }
                for (int f = 0; f < 60 && !h.Board.m_GameOver; f++)
                    h.Frame(Mode.GAME_PUZZLE);
                Assert.True(h.Board.m_GameOver && !h.Board.m_bFailed, "puzzle " + n + " not solved");
                // A solved puzzle must end without failure and with every piece cleared.
                Assert.Equal(0, h.Board.GetActiveGems());
            }
        }
    }
}
