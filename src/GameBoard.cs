/*
 * Runs one player's cylinder of gems: a 16-column by 8-row grid whose columns wrap around, filled
 * at random, from a puzzle file, or by whole rows dropped in at the top. The public methods cover
 * controller input that turns a 2x2 block, gravity, match detection with scoring and effects,
 * end-of-game checks, and per-frame animation that rebuilds each gem's world matrix for instanced
 * drawing. Removal happens in two phases: a gem's type is negated while it animates away, and
 * UpdateGameArray sets it to zero when its timer runs out, so every method reads negative types as
 * gems that are leaving. Sounds, screen sizes, view rotation, effects and instance buffers live in
 * the shared AssetManager.
 */
using System;
using System.IO;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cylinder {
	/// <summary>
	/// Holds one player's board plus the score, timers and flags that the game loop reads and sets
	/// through the public fields.
	/// </summary>
	class GameBoard {
		/// <summary>
		/// Indexed [column, row]: column 0..15 wraps around the cylinder, row 0 is the top where
		/// new rows drop in, and row 7 is the bottom. The cell objects are created once and reused;
		/// only their contents change.
		/// </summary>
		private GameCell[,] gameArray = new GameCell[16, 8];

		/// <summary>
		/// Index into per-player arrays such as AssetManager.ScreenWidth and
		/// StateManager.controllingPlayers.
		/// </summary>
		private int player;

		/// <summary>
		/// In one-player games this counts combos up toward GoalToReach. In strategy games it holds
		/// the turns left, and each turn spends one.
		/// </summary>
		public int CurrentGoal;
		public int GoalToReach;
		public int StartingLevel;
		public int CurrentLevel;
		private int TotalComboScore;
		/// <summary>
		/// Number of comboed gems removed in the current CheckMatches pass. It multiplies
		/// ComboScore and is zeroed at the end of that pass, together with ComboScore.
		/// </summary>
		private int ComboMulti;
		private int ComboScore;

		public int TotalScore;

		/// <summary>
		/// Per-colour counts of live gems (positive types), recomputed from scratch by
		/// GetActiveGems. Cells that are being removed are not counted.
		/// </summary>
		public int ActiveRedGems;
		public int ActivePurpleGems;
		public int ActiveBlueGems;
		public int ActiveGreenGems;
		public int ActiveYellowGems;
		public int ActiveOrangeGems;
		public int ActiveSilverGems;

		/// <summary>
		/// The cursor marks the top-left cell of the 2x2 block that turns. X wraps over 0..15 and Y
		/// stays within 0..6, so the block's second row always exists.
		/// </summary>
		private int cursorX, cursorY;				// column and row of the cursor

		public int selectedX, selectedY;			// column and row of the selection
		public bool bSelected;						// True if a piece is selected

		public bool bTurnClockwise, bTurnCounterClockwise;					// Flags that Artificial Intelligent wants the pieces turned
		/// <summary>
		/// Countdown timers in seconds that limit repeats while a button or stick is held: 0.3 s
		/// between turns and 0.15 s between cursor steps.
		/// </summary>
		public float CWBrepeat, CCWBrepeat, leftRepeat, rightRepeat, upRepeat, downRepeat;

		public float hiLiteOffset;

		public float TimePlayed;

		/// <summary>
		/// DropTime counts down to the next row dropped at the top. DropDelayTime is a short pause
		/// after each drop, and DropTime does not move while it runs.
		/// </summary>
		public float DropTime;
		public float DropDelayTime;

		public bool m_GameOver;
		public bool m_MultiplayerWinner;
		public bool m_bFailed;
		public bool m_bMovingBG;
		public bool m_bBetweenLevels;
		/// <summary>
		/// Set by a combo or a falling gem in a strategy game. It grants one more
		/// CheckForPossibleMatches pass before running out of turns ends the game.
		/// </summary>
		public bool m_bExtraTest;
		public bool m_bDrawWarning;
		public float warningOffset;

		private Color selectorColor;
		public float scoreScale;
		/// <summary>
		/// Set after every combo. In speed games it is a share of the level's drop time that grows
		/// with the square of the gems beyond four; in all other modes it is zero.
		/// </summary>
		public float attackTime;

		public bool lookingAround;
		/// <summary>
		/// Seconds left on the current rumble; UpdateVibration stops the motors once it drops below
		/// zero.
		/// </summary>
		private float vibrationTime;

		/// <summary>
		/// Creates all 128 cells and starts the cursor at column 0, row 3. Gem contents are filled
		/// in later by FillGameArray or FillPuzzleGameArray.
		/// </summary>
		public GameBoard(int _player) {
			player = _player;

			for (int i = 0; i < 16; i++)
				for (int j = 0; j < 8; j++) {
					gameArray[i, j] = new GameCell();
				}

			selectorColor = new Color(0.9f, 0.95f, 1);

			TotalComboScore = 0;
			ComboMulti = 0;
			ComboScore = 0;

			TotalScore = 0;

			cursorY = 3;			// row
			cursorX = 0;			// column

			CWBrepeat = 0;
			CCWBrepeat = 0;

			bTurnClockwise = false;
			bTurnCounterClockwise = false;

			hiLiteOffset = 0;

			ActiveRedGems = 0;
			ActivePurpleGems = 0;
			ActiveBlueGems = 0;
			ActiveGreenGems = 0;
			ActiveYellowGems = 0;
			ActiveOrangeGems = 0;
			ActiveSilverGems = 0;

			TimePlayed = 0;

			m_MultiplayerWinner = false;

			m_bExtraTest = false;
			m_bFailed = false;
			m_bBetweenLevels = false;

			m_bDrawWarning = false;
			warningOffset = 0;

			scoreScale = 1;

			StartingLevel = 0;
		}

		/// <summary>
		/// Clears the board, the score and the cursor for a new game. Between levels
		/// (m_bBetweenLevels) it keeps the board, TotalScore and the cursor, and resets only the
		/// combo counters, timers, turn flags and display values.
		/// </summary>
		public void ResetCylinder() {
			if (!m_bBetweenLevels) {
				for (int i = 0; i < 16; i++)
					for (int j = 0; j < 8; j++) {
						gameArray[i, j].time = 0;
						gameArray[i, j].gemType = 0;
						gameArray[i, j].isSpecial = false;

						gameArray[i, j].screenPos[0] = 0;
						gameArray[i, j].screenPos[1] = 0;

						gameArray[i, j].SetXPos(0);
						gameArray[i, j].SetYPos(0);
						gameArray[i, j].SetZPos(0);
						gameArray[i, j].SetXAng(0);
						gameArray[i, j].SetYAng(0);
						gameArray[i, j].SetZAng(0);
						gameArray[i, j].SetRotation(0, 0, 0);
						gameArray[i, j].SetDirection(0, 0, 0);
						gameArray[i, j].SetAnimTime(0);

						gameArray[i, j].isComboed = false;
						gameArray[i, j].isFalling = false;
						gameArray[i, j].isSelected = false;
						gameArray[i, j].isAnimating = false;
						gameArray[i, j].hasParticles = false;
					}

				TotalScore = 0;
			}
			TotalComboScore = 0;
			ComboMulti = 0;
			ComboScore = 0;

			if (!m_bBetweenLevels) {
				cursorX = 0;			// column
				cursorY = 3;			// row
			}

			TimePlayed = 0;

			CWBrepeat = 0;
			CCWBrepeat = 0;
			bTurnClockwise = false;
			bTurnCounterClockwise = false;

			hiLiteOffset = 0;

			m_bDrawWarning = false;
			warningOffset = 0;

			scoreScale = 1f;
		}

		public void FillGameArray(int lines) {
			// The gems are numbers from 0 to 7:
			// 0 - no gem
			// 1 to 6 - red, purple, blue, green, yellow, orange
			// 7 - silver, which clears any 4 and matches with everything
			// The horizontal row is X and the vertical row is Y

			int i, j;
			Random seed = new Random();

			for (i = 0; i < 16; i++)
				for (j = 0; j < 8; j++) {
					gameArray[i, j].gemType = 0;
					gameArray[i, j].isSpecial = false;
				}

			// Only the bottom `lines` rows are filled: for lines = 3 the loop covers rows 5, 6 and
			// 7, and the rows above stay empty.
			for (i = 0; i < 16; i++)
				for (j = 8 - lines; j < 8; j++) {
					gameArray[i, j].gemType = 0;
					// Rolls a colour from 1 to 6. If it equals the left neighbour it steps down by
					// one, with 0 wrapping to 6, so a roll of 1 next to a 1 becomes 6. The same
					// step then runs against the cell above.
					gameArray[i, j].gemType = (short) (seed.Next() % 6 + 1);
					if (i > 0 && gameArray[i, j].gemType == gameArray[i - 1, j].gemType)
						gameArray[i, j].gemType--;

					if (gameArray[i, j].gemType == 0)
						gameArray[i, j].gemType = 6;

					if (j > 0 && gameArray[i, j].gemType == gameArray[i, j - 1].gemType)
						gameArray[i, j].gemType--;

					if (gameArray[i, j].gemType == 0)
						gameArray[i, j].gemType = 6;

					// The logical position equals the grid cell, so the gem starts at rest.
					gameArray[i, j].SetXPos(i);
					gameArray[i, j].SetYPos(j);
					gameArray[i, j].SetZPos(0);

					// About one gem in ten becomes special.
					if (seed.Next() % 10 == 0) {
						gameArray[i, j].isSpecial = true;
					}
				}
		}

		/// <summary>
		/// Loads a puzzle layout: eight tab-separated lines, one per row from the top, each holding
		/// at least 16 numbers, then a ninth line with an integer that is returned to the caller. A
		/// short file or a non-numeric entry makes the parsing throw.
		/// </summary>
		public int FillPuzzleGameArray(int puzzle) {
			int i, j;
			int extra = 0;

			Stream file = TitleContainer.OpenStream("Content/Puzzles/puzzle" + puzzle + ".txt");
			StreamReader reader = new StreamReader(file);

			string string_from_file;

			for (j = 0; j < 8; j++) {
				string_from_file = reader.ReadLine();

				string[] numbers = string_from_file.Split(new char[] { '\t' });

				for (i = 0; i < 16; i++) {
					short num = Convert.ToInt16(numbers[i]);
					// Values above 10 mark a special gem of type value minus 10, so 13 loads as a
					// special type 3. Every other value is stored as it is.
					if (num > 10) {
						gameArray[i, j].gemType = (short) (num - 10);
						gameArray[i, j].isSpecial = true;
					}
					else gameArray[i, j].gemType = num;
				}
			}

			string_from_file = reader.ReadLine();
			extra = Convert.ToInt32 (string_from_file);
			reader.Close();

			return extra;
		}

		/// <summary>
		/// Recounts live gems by colour and returns their total. Only types 1..7 are counted; empty
		/// cells and the negative types of gems being removed fall through the switch.
		/// </summary>
		public int GetActiveGems() {
			ActiveRedGems = 0;
			ActivePurpleGems = 0;
			ActiveBlueGems = 0;
			ActiveGreenGems = 0;
			ActiveYellowGems = 0;
			ActiveOrangeGems = 0;
			ActiveSilverGems = 0;

			for (int i = 0; i < 16; i++)
				for (int j = 0; j < 8; j++)
					switch (gameArray[i, j].gemType) {
						case 0:
							break;
						case 1:
							ActiveRedGems++;
							break;
						case 2:
							ActivePurpleGems++;
							break;
						case 3:
							ActiveBlueGems++;
							break;
						case 4:
							ActiveGreenGems++;
							break;
						case 5:
							ActiveYellowGems++;
							break;
						case 6:
							ActiveOrangeGems++;
							break;
						case 7:
							ActiveSilverGems++;
							break;
					}

			return ActiveRedGems + ActivePurpleGems + ActiveBlueGems + ActiveGreenGems +
				ActiveYellowGems + ActiveOrangeGems + ActiveSilverGems;
		}

		/// <summary>
		/// If the top row is empty and fewer than 64 live gems remain (half of the 128 cells),
		/// DropTime is zeroed, so DropModeUpdate drops a row as soon as DropDelayTime has run out.
		/// The warning flag only carries the top-row result here and is cleared before returning;
		/// DrawWarning computes it again on its own.
		/// </summary>
		public void DrawWarningUpdate() {
			for (int i = 0; i < 16; i ++ ) {
				if (gameArray[i, 0].gemType > 0) {
					m_bDrawWarning = true;
					break;
				}
			}
			if (GetActiveGems() < 64 && !m_bDrawWarning)
				DropTime = 0;

			m_bDrawWarning = false;
		}


		/// <summary>
		/// Counts down to the next dropped row and then drops it. A drop writes a random colour
		/// from 1 to 6 into each cell of row 0, with a one-in-ten chance of making it special. It
		/// then adds the level's drop time to DropTime and pauses for 0.13 s.
		/// </summary>
		public void DropModeUpdate(float fAnimRate) {
			Random seed = new Random();

			if (DropTime <= 0 && DropDelayTime <= 0) {
				for (int i = 0; i < 16; i++) {
					// A gem still in the top row when a drop is due ends the game. The endless
					// score is recorded only when it is positive.
					if (gameArray[i, 0].gemType > 0 && !m_GameOver) {
						if (TotalScore > 0)
							GlobalVariables.AddEndlessScore(TotalScore, CurrentLevel);
						AssetManager.playSound((int) AssetManager.SFX.GAMEOVER);
						m_GameOver = true;
						return;
					}
					gameArray[i, 0].gemType = (short) (seed.Next() % 6 + 1);

					if (seed.Next() % 10 == 0) {
						gameArray[i, 0].isSpecial = true;
					}
				}

				// Adding instead of assigning carries any overshoot. If DropTime had reached -0.05
				// and the level's drop time is 2, the next drop comes after 1.95 s.
				DropTime += Definitions.CURRENT_DROP_TIME(CurrentLevel);
				DropDelayTime = 0.13f;
			}
			else {
				// The countdown pauses between levels and after game over, and the delay drains
				// before DropTime does.
				if (!m_bBetweenLevels) {
					if (!m_GameOver) {
						if (DropDelayTime > 0) {
							DropDelayTime -= fAnimRate;
						}
						else DropTime -= fAnimRate;
					}
				}
			}
		}

		public void CheckForPossibleMatches(int GameType) {
			//  A player game is over if all the gems land somewhere that doesn't have
			//  4 or more in a row
			//  The Relax game is over when there are no matches left at all
			int i;

			GetActiveGems();
			// Each silver gem lowers the number of gems a colour needs: with one silver, three of
			// a colour are enough. With four or more silvers the threshold is zero or less, so the
			// branches that test for "no colour has enough" can never fire.
			int num_to_check = 4 - ActiveSilverGems;

			switch (GameType) {
				case (int) AssetManager.StateOfGame.STRATEGY:
					// Gems still animating mean a turn or a fall is still settling, so running out
					// of turns is judged only once the board is still.
					int num_in_animation = 0;

					for (i = 0; i < 16; i++)
						for (int j = 0; j < 8; j++)
							if (gameArray[i, j].isAnimating)
								num_in_animation++;
							
					// An empty board wins the strategy level and clears m_bFailed.
					if (ActiveRedGems == 0 && ActivePurpleGems == 0 && ActiveBlueGems == 0
						&& ActiveGreenGems == 0 && ActiveYellowGems == 0 && ActiveOrangeGems == 0
						&& ActiveSilverGems == 0) {
						AssetManager.playSound((int) AssetManager.SFX.LEVELCLEARED);
						m_GameOver = true;
						m_bFailed = false;
					}
					else if (ActiveRedGems < num_to_check && ActivePurpleGems < num_to_check && ActiveBlueGems < num_to_check
						&& ActiveGreenGems < num_to_check && ActiveYellowGems < num_to_check && ActiveOrangeGems < num_to_check) {
						// No colour has enough gems left to make a match, so the strategy level is
						// lost.
						AssetManager.playSound((int) AssetManager.SFX.GAMEOVER);
						m_GameOver = true;
						m_bFailed = true;
					}
					else if (CurrentGoal == 0 && num_in_animation == 0) {
						// With no turns left, one pass is let through while m_bExtraTest is set by
						// a recent combo or fall. This gives matches made by the last turn a
						// chance to clear the board before the loss.
						if (!m_bExtraTest) {
							AssetManager.playSound((int) AssetManager.SFX.GAMEOVER);
							m_GameOver = true;
							m_bFailed = true;
						}
						else m_bExtraTest = false;
					}
					break;
				case (int) AssetManager.StateOfGame.RELAX:
					if (ActiveRedGems == 0 && ActivePurpleGems == 0 && ActiveBlueGems == 0
						&& ActiveGreenGems == 0 && ActiveYellowGems == 0 && ActiveOrangeGems == 0
						&& ActiveSilverGems == 0) {
						// Clearing the whole board in relax mode adds a 25000 bonus and bumps the
						// score display scale before the score is recorded.
						TotalScore += 25000;
						scoreScale++;
						Achievements.SetAchieved(Achievements.AchievementNames.GET_YOUR_REST);
						Achievements.SetAchieved(Achievements.AchievementNames.FRANKIE_SAYS);
						GlobalVariables.AddRelaxScore(TotalScore);
						AssetManager.playSound((int) AssetManager.SFX.LEVELCLEARED);
						m_GameOver = true;
					}
					else if (ActiveRedGems < num_to_check && ActivePurpleGems < num_to_check && ActiveBlueGems < num_to_check
						&& ActiveGreenGems < num_to_check && ActiveYellowGems < num_to_check && ActiveOrangeGems < num_to_check) {
						// A stuck relax board also ends the game, and the score is recorded either
						// way.
						if (TotalScore >= 15000)
							Achievements.SetAchieved(Achievements.AchievementNames.FRANKIE_SAYS);
						GlobalVariables.AddRelaxScore(TotalScore);
						AssetManager.playSound((int) AssetManager.SFX.LEVELCLEARED);
						m_GameOver = true;
					}
					break;
			}
		}

		/// <summary>
		/// Scans every settled gem for matches through GameCell.CheckForCombos and adds what it
		/// returns to ComboScore. If anything scored, it removes the flagged gems and applies
		/// specials and silver clears, then scores, awards achievements and starts effects. Big
		/// combos can leave a silver gem, speed mode gets an attack time, and one-player mode
		/// advances the level goal. The beam, explosion and floating-text lists are pools: the
		/// first inactive entry is used, and indexing assumes they hold at least 128, 64 and 64
		/// entries.
		/// </summary>
		public void CheckMatches(int GameType, List<BeamSFX> beams, List<ExplodeSFX> explosions, List<FloatingText> floatingScores, float fAnimRate) {
			// This function checks the game grid for matches; if the game grid
			// contains any matches, then three or more of the entries in the gameArray
			// will be flagged as isComboed
			int i, j;

			for (i = 0; i < 16; i++) {
				for (j = 0; j < 8; j++) {
					// look at any gem except blankspaces and any gem that's
					// falling. we wanna clear a gem in its spot before we
					// check its matches
					if (gameArray[i, j].gemType > 0 && !gameArray[i, j].isFalling && !gameArray[i, j].isAnimating) {
						// if it's a silver gem, check every possibility
						if (gameArray[i, j].gemType == 7) {
							// A silver cell is tried as each colour 1..6 in turn and then restored
							// to 7, so the code after this loop still sees it as silver.
							for (int z = 1; z < 7; z++) {
								gameArray[i, j].gemType = (short) z;
								// The twelve cells passed form a diamond: three to the right, five
								// in the row below (two either side), three two rows down, and one
								// three rows down. Columns wrap with % 16, so for i = 0 the left
								// neighbours are columns 14 and 15. Rows also wrap with % 8, so
								// row 7's lower neighbours are rows 0..2.
								ComboScore += gameArray[i, j].CheckForCombos(gameArray[(i + 1) % 16, j], gameArray[(i + 2) % 16, j],
									gameArray[(i + 3) % 16, j], gameArray[(i - 2 + 16) % 16, (j + 1) % 8], gameArray[(i - 1 + 16) % 16, (j + 1) % 8],
									gameArray[i, (j + 1) % 8], gameArray[(i + 1) % 16, (j + 1) % 8],
									gameArray[(i + 2) % 16, (j + 1) % 8], gameArray[(i - 1 + 16) % 16, (j + 2) % 8],
									gameArray[i, (j + 2) % 8], gameArray[(i + 1) % 16, (j + 2) % 8], gameArray[i, (j + 3) % 8]);
							}
							gameArray[i, j].gemType = 7;
						}
						else {
							ComboScore += gameArray[i, j].CheckForCombos(gameArray[(i + 1) % 16, j], gameArray[(i + 2) % 16, j],
									gameArray[(i + 3) % 16, j], gameArray[(i - 2 + 16) % 16, (j + 1) % 8], gameArray[(i - 1 + 16) % 16, (j + 1) % 8],
									gameArray[i, (j + 1) % 8], gameArray[(i + 1) % 16, (j + 1) % 8],
									gameArray[(i + 2) % 16, (j + 1) % 8], gameArray[(i - 1 + 16) % 16, (j + 2) % 8],
									gameArray[i, (j + 2) % 8], gameArray[(i + 1) % 16, (j + 2) % 8], gameArray[i, (j + 3) % 8]);
						}
					}
				}
			}

			// Nothing below this point runs unless a match scored, which leaves ComboScore and
			// ComboMulti untouched between quiet passes.
			if (ComboScore > 0) {
				if (GameType == (int) AssetManager.StateOfGame.STRATEGY)
					m_bExtraTest = true;
				// The screen bounding box starts inverted (west at full width, east at 0), so the
				// first removed gem sets both edges.
				float SW = AssetManager.ScreenWidth[player];
				float SE = 0;
				float SN = AssetManager.ScreenHeight[player];
				float SS = 0;
				// N and S start far outside any gem's height and end up as the lowest and highest
				// yWorldPos among the removed gems.
				float N = 1024;
				float S = -1024;
				float zpos = gameArray[0, 0].zWorldPos;
				// IsWorking marks columns that lost a gem. IsType marks, by colour index 0..7, the
				// colours that took part in a silver match; index 7 is silver itself.
				bool[] IsWorking = new bool[16];
				bool[] IsType = new bool[8];				// how many varieties of gems got hit

				int silverPoints = 0;

				for (i = 0; i < 16; i++)
					IsWorking[i] = false;

				for (i = 0; i < 8; i++)
					IsType[i] = false;

				for (i = 0; i < 16; i++)
					for (j = 0; j < 8; j++) {
						// if the gem is marked as one to remove...
						if (gameArray[i, j].isComboed) {
							// Silver gems don't trigger specials
							if (gameArray[i, j].isSpecial && gameArray[i, j].gemType < 7) {
								// ...and it's special, then the gem on the opposite
								// side of the cylinder also vanishes
								if (gameArray[(i + 8) % 16, j].gemType != 0) {
									RemoveGem(gameArray[(i + 8) % 16, j], j, fAnimRate);
									silverPoints += 10;
								}
								AssetManager.playSound ((int) AssetManager.SFX.COMBOBEAM);
								// Look for open space to trigger beam
								for (int k = 0; k < 128; k++) {
									if (beams.ElementAt(k).m_bActive == false) {
										Color _color = new Color(0.5f, 1.0f, 0.667f);
										beams.ElementAt(k).Activate(player,
												gameArray[i, j].yWorldPos, gameArray[i, j].xWorldPos,
												_color, 0.5f);
										break;
									}
								}
							}
							// A comboed gem that is silver, or that touches a silver gem (live 7
							// or removing -7) on the left, right, above or below, marks its colour
							// in IsType. The board wraps left and right but not vertically, so the
							// row above is checked only when j > 0 and the row below when j < 7.
							if (gameArray[i, j].gemType == 7 ||
								gameArray[(i + 1) % 16, j].gemType == 7 ||
								gameArray[(i - 1 + 16) % 16, j].gemType == 7 ||
								((j > 0) &&
								gameArray[i, j - 1].gemType == 7) ||
								((j < 7) &&
								gameArray[i, j + 1].gemType == 7) ||
								gameArray[(i + 1) % 16, j].gemType == -7 ||
								gameArray[(i - 1 + 16) % 16, j].gemType == -7 ||
								((j > 0) &&
								gameArray[i, j - 1].gemType == -7) ||
								((j < 7) &&
								gameArray[i, j + 1].gemType == -7)) {
								// IsType is indexed by colour. A special gem across the cylinder may
								// already have removed this cell and negated its type.
								IsType[Math.Abs(gameArray[i, j].gemType)] = true;
							}
							// The removal comes after the IsType test because RemoveGem negates
							// the type. The Math.Abs above handles a cell that was already removed
							// by a special gem on the other side.
							RemoveGem(gameArray[i, j], j, fAnimRate);
							gameArray[i, j].isComboed = false;
							ComboMulti++;

							if (gameArray[i, j].screenPos[0] > SE)
								SE = gameArray[i, j].screenPos[0];
							if (gameArray[i, j].screenPos[0] < SW)
								SW = gameArray[i, j].screenPos[0];
							if (gameArray[i, j].screenPos[1] > SS)
								SS = gameArray[i, j].screenPos[1];
							if (gameArray[i, j].screenPos[1] < SN)
								SN = gameArray[i, j].screenPos[1];

							if (gameArray[i, j].yWorldPos > S)
								S = gameArray[i, j].yWorldPos;
							if (gameArray[i, j].yWorldPos < N)
								N = gameArray[i, j].yWorldPos;

							// Column flags feed the choice of explosion position and of the column
							// where a big combo leaves a silver gem.
							IsWorking[i] = true;
						}
					}

				int totalMatches = 0;

				// totalMatches counts the flagged indexes, so silver counts as one of the colours.
				for (i = 0; i < 8; i++)
					if (IsType[i])
						totalMatches++;

				if (totalMatches >= 3)
					Achievements.SetAchieved(Achievements.AchievementNames.ITS_BETTER_IN_COLOR);

				// new Silver piece...wipe out pieces that match
				if (IsType[7]) {
					if (totalMatches >= 3)
						Achievements.SetAchieved(Achievements.AchievementNames.WHERED_THEY_GO);

					// When silver took part, every live gem of a flagged colour anywhere on the
					// board is removed for 10 points each. The silver cells are skipped by the
					// type test.
					int totalClears = 0;

					for (i = 0; i < 16; i++)
						for (j = 0; j < 8; j++)
							if (gameArray[i, j].gemType > 0 && IsType[gameArray[i, j].gemType]
								&& gameArray[i, j].gemType != 7) {
								RemoveGem(gameArray[i, j], j, fAnimRate);
								totalClears++;
							}
					silverPoints += (totalClears * 10);
					AssetManager.playSound((int) AssetManager.SFX.SILVERMATCH);
					for (i = 0; i < 64; i++)
						if (explosions.ElementAt(i).m_bActive == false) {
							Vector3 pos = AssetManager.GetBackgroundPosition(player);
							Color clr = new Color(255f / 255f, 0.0f, 255f / 255f);
							// The purple burst grows with the gems involved: 6 comboed plus 10
							// cleared gives scales of 8 and 32.
							float[] scl = new float[2] {(
								(float)ComboMulti + totalClears) * 0.5f, (float)(ComboMulti + totalClears) * 2f};
							explosions.ElementAt(i).Activate(pos, clr, scl);
							break;
						}
				}

				// The score is the summed combo value times the number of comboed gems removed,
				// plus silver points: a ComboScore of 40 over 5 gems with 30 silver points adds
				// 230.
				TotalScore += ComboScore * ComboMulti;
				TotalScore += silverPoints;

				if (ComboMulti >= 9) {
					Achievements.SetAchieved(Achievements.AchievementNames.THAT_WAS_BIG);
				}
				if (ComboMulti >= 12) {
					Achievements.SetAchieved(Achievements.AchievementNames.THAT_WAS_HUGE);
				}
				if (GameType == (int) AssetManager.StateOfGame.ONE_PLAYER) {
					if (TotalScore >= 100000 && CurrentLevel <= 5) {
						Achievements.SetAchieved(Achievements.AchievementNames.GET_RICH_QUICK);
					}
					if (TotalScore >= 500000) {
						Achievements.SetAchieved(Achievements.AchievementNames.WOW_YOURE_GOOD);
					}
					if (TotalScore >= 1000000) {
						Achievements.SetAchieved(Achievements.AchievementNames.YES_ITS_POSSIBLE);
					}
				}

				// Each comboed gem adds 0.1 to the score display scale, so 5 gems add 0.5.
				scoreScale += ComboMulti / 10f;
				string scoreText;

				// The floating text reads like "40 x 5", or "40 x 5 + 30" when silver points were
				// earned, and is centred on the removed gems' screen bounding box.
				if (silverPoints == 0)
					scoreText = "" + ComboScore + " x " + ComboMulti;
				else scoreText = "" + ComboScore + " x " + ComboMulti + " + " + silverPoints;

				for (i = 0; i < 64; i++)
					if (floatingScores.ElementAt(i).m_bActive == false) {
						floatingScores.ElementAt(i).Activate(player, scoreText, (SE + SW) / 2f, (SS + SN) / 2f);
						break;
					}

				float N_avg = 0;
				float S_avg = 0;

				int count = 0;
				int avgStart = 0;

				// avgStart ends as the first column of the last run of affected columns found
				// going left to right (an affected column whose left neighbour, with wrapping, was
				// not affected). count is the number of affected columns.
				for (i = 0; i < 16; i++) {
					if (IsWorking[i]) {
						N_avg += gameArray[1, 0].xWorldPos;
						if (!IsWorking[(i + 16 - 1) % 16]) {
							S_avg = gameArray[i, 0].xWorldPos;
							avgStart = i;
						}
						count++;
					}
				}
				N_avg -= gameArray[1, 0].xWorldPos;
				float S_mid = S_avg + N_avg / 2f;

				AssetManager.playSound((int) AssetManager.SFX.COMBO);

				for (i = 0; i < 64; i++)
					if (explosions.ElementAt(i).m_bActive == false) {
						// The orange burst sits at the vertical middle of the removed gems and is
						// turned about Y by S_mid degrees onto the cylinder's surface.
						Vector3 pos = new Vector3(0, (N + S) / 2f, zpos);
						pos = Vector3.Transform(pos, Matrix.CreateRotationY(MathHelper.ToRadians(S_mid)));
						Color clr = new Color(1.0f, 0.5f, 0.0f);
						float[] scls = new float[2] {ComboMulti * 0.5f, ComboMulti * 2};
						explosions.ElementAt(i).Activate(pos + AssetManager.GetBackgroundPosition(player), clr, scls);
						break;
					}

				TotalComboScore += ComboScore;
				// This must run before ComboMulti is zeroed. With 9 or more gems it picks the
				// middle of the affected columns, for example columns 14, 15 and 0 give (14 + 1) %
				// 16 = 15, then turns the lowest cell there that is still being removed into
				// silver.
				if (ComboMulti >= 9) {
					int silverColumn = (avgStart + count / 2) % 16;
					for (j = 7; j >= 0; j--)
						if (gameArray[silverColumn, j].gemType < 0) {
							// turn a gem that's being removed into a Silver gem
							MakeGemSilverAt(gameArray[silverColumn, j], explosions);
							break;
						}
				}

				// Speed-mode attack time is (ComboMulti - 4)² / 25 of the level's drop time, so a
				// 7-gem combo gives 9 / 25 = 0.36 of it.
				if (GameType == (int) AssetManager.StateOfGame.SPEED && ComboMulti > 4) {
					attackTime = (float) Math.Pow(ComboMulti - 4, 2) / 25f * Definitions.CURRENT_DROP_TIME(CurrentLevel);
				} else {
					attackTime = 0;
				}
				ComboMulti = 0;
				ComboScore = 0;

				// Each combo counts toward the level goal. Reaching it awards CurrentLevel² × 100,
				// which is 1600 at level 4, selects the block under the cursor, clears the turn
				// flags and enters the between-levels state, which stops further bonuses.
				if (GameType == (int) AssetManager.StateOfGame.ONE_PLAYER) {
					CurrentGoal++;
					if (CurrentGoal >= GoalToReach && !m_bBetweenLevels) {
						AssetManager.playSound((int) AssetManager.SFX.LEVELCLEARED);
						int bonus = (int) (Math.Pow(CurrentLevel, 2) * 100);
						for (i = 0; i < 64; i++)
							if (floatingScores.ElementAt(i).m_bActive == false) {
								floatingScores.ElementAt(i).Activate(player,
									"BONUS: " + bonus, AssetManager.ScreenWidth[player] / 2, AssetManager.ScreenHeight[player] - 64);
								break;
							}
						TotalScore += bonus;
						scoreScale++;
						bSelected = true;
						selectedX = cursorX;
						selectedY = cursorY;
						bTurnCounterClockwise = false;
						bTurnClockwise = false;
						m_bBetweenLevels = true;
					}
				}
			}
		}

		/// <summary>
		/// Moves each settled gem down one row into an empty cell below it and starts its fall
		/// animation. The first pass ends falling on the bottom row, and the last pass ends it once
		/// the cell below is occupied.
		/// </summary>
		public void checkForGemDrops(int GameType) {
			for (int i = 0; i < 16; i++)
				for (int j = 0; j < 8; j++)
					if (gameArray[i, j].isFalling && j == 7)
						gameArray[i, j].isFalling = false;

			// Scanning from row 6 upward lets a whole stack shift down one row per call: the gem
			// at 6 moves to 7, then the one at 5 moves into the freed 6, and so on. No gem moves
			// more than one row in a call.
			for (int i = 0; i < 16; i++)
				for (int j = 6; j > -1; j--) {
					if ((!gameArray[i, j].isAnimating) && gameArray[i, j].gemType > 0
						&& gameArray[i, j + 1].gemType == 0) {
						gameArray[i, j + 1].gemType = gameArray[i, j].gemType;
						gameArray[i, j + 1].isSpecial = gameArray[i, j].isSpecial;
						// The moved gem keeps its old row as its logical position so that it can
						// animate down to its new cell.
						gameArray[i, j + 1].SetYPos(j);
						gameArray[i, j + 1].SetXPos(i);
						gameArray[i, j].gemType = 0;
						gameArray[i, j].isSpecial = false;
						gameArray[i, j].isFalling = false;
						gameArray[i, j + 1].isFalling = true;
						gameArray[i, j + 1].isAnimating = true;
						if (GameType == (int) AssetManager.StateOfGame.STRATEGY)
							m_bExtraTest = true;
						gameArray[i, j + 1].SetAnimTime(0.125f);
						// Speed 8 rows per second over 0.125 s is exactly one row, which brings
						// the gem back onto its cell just as the timer expires.
						gameArray[i, j + 1].SetDirection(0, 8, 0f);
					}
				}

			for (int i = 0; i < 16; i++)
				for (int j = 6; j > -1; j--) {
					if (gameArray[i, j].isFalling && gameArray[i, j + 1].gemType > 0)
						gameArray[i, j].isFalling = false;
				}
		}

		//-----------------------------------------------------------------------------
		// Name: RemoveGem
		// Type: Private Function
		// Description:
		//		This function causes a gem to be removed
		//-----------------------------------------------------------------------------
		private void RemoveGem(GameCell gemToRemove, int indexJ, float fAnimRate) {
			// An empty or already-leaving cell is left alone, so repeat calls on one cell in the
			// same pass do nothing.
			if (gemToRemove.gemType <= 0)
				return;

			Random seed = new Random();
			// The negated type marks the cell as leaving. UpdateGameArray sets it to zero when the
			// 0.25 s timer runs out.
			gemToRemove.gemType = (short) (-gemToRemove.gemType);
			gemToRemove.isAnimating = true;
			gemToRemove.SetAnimTime(0.25f);

			gemToRemove.time += fAnimRate;
			// The fly-off speed and spin rates grow with the square of the cell's accumulated time
			// and with the number of rows from the gem to the bottom (8 - indexJ). The z speed of
			// indexJ × 2 is larger lower down, and the z spin is random in ±540 degrees per
			// second.
			gemToRemove.SetDirection(0, (gemToRemove.time * gemToRemove.time *
				(8 - indexJ) - 1.0f / 16) * 32, indexJ * 2);
			gemToRemove.SetRotation(gemToRemove.time * gemToRemove.time * (8 - indexJ) * 360, 0, ((float) seed.NextDouble() - .5f) * 1080);
		}

		/// <summary>
		/// Turns a cell, here one that is being removed, into a resting silver gem. Clearing its
		/// animation and giving it a positive type keeps UpdateGameArray from emptying it.
		/// </summary>
		private void MakeGemSilverAt(GameCell gemToSilver, List<ExplodeSFX> explosions) {
			gemToSilver.gemType = 7;
			gemToSilver.isSpecial = false;
			gemToSilver.isAnimating = false;
			gemToSilver.SetAnimTime(0);
			gemToSilver.time = 0;
			gemToSilver.SetDirection(0, 0, 0);
			gemToSilver.SetRotation(0, 0, 0);

			AssetManager.playSound((int) AssetManager.SFX.SILVERAPPEAR);

			for (int i = 0; i < 64; i++)
				if (explosions.ElementAt(i).m_bActive == false) {
					Vector3 pos = new Vector3(0, gemToSilver.yWorldPos, gemToSilver.zWorldPos);
					pos = Vector3.Transform(pos, Matrix.CreateRotationY(MathHelper.ToRadians(gemToSilver.xWorldPos)));
					Color clr = new Color(0.95f, 0.95f, 1.0f);
					float[] scl = new float[2] { 12f, 0.5f };

					explosions.ElementAt(i).Activate(pos + AssetManager.GetBackgroundPosition(player), clr, scl);
					break;
				}
		}

		//-----------------------------------------------------------------------------
		// Name: CheckInput()
		// Type: Function
		// Description: identifies player input for the cylinder.
		//-----------------------------------------------------------------------------
		public void CheckInput(int GameType, float fAnimRate) {
			// Reads the controller assigned to this player, turns held buttons into turn flags and
			// throttled cursor moves, and turns the 2x2 block when all four of its cells are idle.
			GamePadState _GamePadState = GamePad.GetState(StateManager.controllingPlayers[player]);

			// The repeat timers drain every frame, so a move is allowed again once its own timer
			// reaches zero.
			leftRepeat -= fAnimRate;
			rightRepeat -= fAnimRate;
			upRepeat -= fAnimRate;
			downRepeat -= fAnimRate;

			// A, Y, the right shoulder or the right trigger past 0.25 sets bTurnClockwise. The
			// flag is cleared below only when all four are released.
			if (_GamePadState.Buttons.A == ButtonState.Pressed
				|| _GamePadState.Buttons.Y == ButtonState.Pressed
				|| _GamePadState.Buttons.RightShoulder == ButtonState.Pressed
				|| _GamePadState.Triggers.Right > 0.25f) {
				if (CWBrepeat <= 0) {
					bTurnClockwise = true;
				}
			}
			if (_GamePadState.Buttons.B == ButtonState.Pressed
				|| _GamePadState.Buttons.X == ButtonState.Pressed
				|| _GamePadState.Buttons.LeftShoulder == ButtonState.Pressed
				|| _GamePadState.Triggers.Left > 0.25f) {
				if (CCWBrepeat <= 0) {
					bTurnCounterClockwise = true;
				}
			}

			if (_GamePadState.Buttons.A == ButtonState.Released
				&& _GamePadState.Buttons.Y == ButtonState.Released
				&& _GamePadState.Buttons.RightShoulder == ButtonState.Released
				&& _GamePadState.Triggers.Right <= 0.25f) {
				bTurnClockwise = false;
			}
			if (_GamePadState.Buttons.B == ButtonState.Released
				&& _GamePadState.Buttons.X == ButtonState.Released
				&& _GamePadState.Buttons.LeftShoulder == ButtonState.Released
				&& _GamePadState.Triggers.Left <= 0.25f) {
				bTurnCounterClockwise = false;
			}

			// Down stops at row 6 because the block also covers the row below the cursor.
			if (_GamePadState.DPad.Down == ButtonState.Pressed || _GamePadState.ThumbSticks.Left.Y < -0.25f) {
				if (downRepeat <= 0) {
					cursorY += 1;
					if (cursorY >= 7) {
						cursorY = 6;
					}
					downRepeat = 0.15f;
				}
			}
			// Left wraps from column 0 to 15, matching the cylinder; right wraps from 15 back to
			// 0.
			if (_GamePadState.DPad.Left == ButtonState.Pressed || _GamePadState.ThumbSticks.Left.X < -0.25f) {
				if (leftRepeat <= 0) {
					cursorX -= 1;
					if (cursorX < 0)
						cursorX += 16;
					leftRepeat = 0.15f;
				}
			}
			if (_GamePadState.DPad.Right == ButtonState.Pressed|| _GamePadState.ThumbSticks.Left.X > 0.25f) {
				if (rightRepeat <= 0) {
					cursorX = (cursorX + 1) % 16;
					rightRepeat = 0.15f;
				}
			}
			if (_GamePadState.DPad.Up == ButtonState.Pressed || _GamePadState.ThumbSticks.Left.Y > 0.25f) {
				if (upRepeat <= 0) {
					cursorY -= 1;
					if (cursorY < 0) {
						cursorY = 0;
					}
					upRepeat = 0.15f;
				}
			}

			// The right stick spins the view by 4 times the stick value per second, except while
			// m_bMovingBG is set.
			if (_GamePadState.ThumbSticks.Right.X < -0.25f || _GamePadState.ThumbSticks.Right.X > 0.25f) {
				if (!m_bMovingBG)
					AssetManager.SetRotateY(player, AssetManager.GetRotateY(player)
						+ _GamePadState.ThumbSticks.Right.X * fAnimRate * 4);
			}

			// bTurnCounterClockwise runs TurnPiecesClockwise and is throttled by CWBrepeat, and
			// bTurnClockwise runs the opposite pair. In strategy games a turn needs CurrentGoal >
			// 0 and spends one. While the flag stays held, the timer only drains in the branch
			// that does not turn, so a held button turns once every 0.3 s.
			if (bTurnCounterClockwise) {
				if (CWBrepeat <= 0
					&& gameArray[cursorX, cursorY].isAnimating == false
					&& gameArray[(cursorX + 1) % 16, cursorY].isAnimating == false
					&& gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isAnimating == false
					&& gameArray[cursorX, (cursorY + 1) % 8].isAnimating == false) {
					if (GameType == (int) AssetManager.StateOfGame.STRATEGY) {
						if (CurrentGoal > 0) {
							TurnPiecesClockwise();
							CurrentGoal--;
							CWBrepeat = 0.3f;
						}
					}
					else {
						TurnPiecesClockwise();
						CWBrepeat = 0.3f;
					}
				}
				else
					CWBrepeat -= fAnimRate;
			}
			else if (bTurnClockwise) {
				if (CCWBrepeat <= 0
					&& gameArray[cursorX, cursorY].isAnimating == false
					&& gameArray[(cursorX + 1) % 16, cursorY].isAnimating == false
					&& gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isAnimating == false
					&& gameArray[cursorX, (cursorY + 1) % 8].isAnimating == false) {
					if (GameType == (int) AssetManager.StateOfGame.STRATEGY) {
						if (CurrentGoal > 0) {
							TurnPiecesCounterClockwise();
							CurrentGoal--;
							CCWBrepeat = 0.3f;
						}
					}
					else {
						TurnPiecesCounterClockwise();
						CCWBrepeat = 0.3f;
					}
				}
				else
					CCWBrepeat -= fAnimRate;
			}
			else {
				// With neither flag set the timers are zeroed, so the next press turns at once.
				CWBrepeat = 0;
				CCWBrepeat = 0;
			}
		}

		//-----------------------------------------------------------------------------
		// Name: TurnPiecesClockwise()
		// Type: Function
		// Description: turns the selected blocks 90 degrees clockwise.
		//-----------------------------------------------------------------------------
		public void TurnPiecesClockwise() {
			// Cycles the four cells of the block: top-left takes top-right, top-right takes
			// bottom-right, bottom-right takes bottom-left, and bottom-left takes the saved
			// top-left. Types and special flags move; the cell objects stay in place.
			GameCell tempGemCell = new GameCell();

			AssetManager.playSound((int) AssetManager.SFX.SWAP);

			tempGemCell.gemType = gameArray[cursorX, cursorY].gemType;
			tempGemCell.isSpecial = gameArray[cursorX, cursorY].isSpecial;

			gameArray[cursorX, cursorY].gemType =
					gameArray[(cursorX + 1) % 16, cursorY].gemType;
			gameArray[cursorX, cursorY].isSpecial =
					gameArray[(cursorX + 1) % 16, cursorY].isSpecial;

			// Each cell's logical position is set to where its new gem came from, so the animation
			// below carries it home.
			gameArray[cursorX, cursorY].SetXPos((cursorX + 1) % 16);

			gameArray[(cursorX + 1) % 16, cursorY].gemType =
					gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].gemType;
			gameArray[(cursorX + 1) % 16, cursorY].isSpecial =
					gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isSpecial;

			gameArray[(cursorX + 1) % 16, cursorY].SetYPos((cursorY + 1) % 8);

			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].gemType =
					gameArray[cursorX, (cursorY + 1) % 8].gemType;
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isSpecial =
					gameArray[cursorX, (cursorY + 1) % 8].isSpecial;

			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetXPos(cursorX);

			gameArray[cursorX, (cursorY + 1) % 8].gemType =
					tempGemCell.gemType;
			gameArray[cursorX, (cursorY + 1) % 8].isSpecial =
					tempGemCell.isSpecial;

			gameArray[cursorX, (cursorY + 1) % 8].SetYPos(cursorY);


			// Speed 4 over 0.25 s is one cell, so each gem slides exactly one step. The busy flags
			// also block another turn on these cells and stop the gravity pass from moving them
			// until the timers expire.
			gameArray[cursorX, cursorY].isAnimating = true;
			gameArray[(cursorX + 1) % 16, cursorY].isAnimating = true;
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isAnimating = true;
			gameArray[cursorX, (cursorY + 1) % 8].isAnimating = true;

			gameArray[cursorX, cursorY].SetAnimTime(0.25f);
			gameArray[(cursorX + 1) % 16, cursorY].SetAnimTime(0.25f);
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetAnimTime(0.25f);
			gameArray[cursorX, (cursorY + 1) % 8].SetAnimTime(0.25f);

			gameArray[cursorX, cursorY].SetDirection(-4, 0, 0);
			gameArray[(cursorX + 1) % 16, cursorY].SetDirection(0, -4, 0);
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetDirection(4, 0, 0);
			gameArray[cursorX, (cursorY + 1) % 8].SetDirection(0, 4, 0);
		}

		//-----------------------------------------------------------------------------
		// Name: TurnPiecesCounterClockwise()
		// Type: Function
		// Description: turns the selected blocks 90 degrees counterclockwise.
		//-----------------------------------------------------------------------------
		public void TurnPiecesCounterClockwise() {
			// Cycles the block the other way: top-left takes bottom-left, bottom-left takes
			// bottom-right, bottom-right takes top-right, and top-right takes the saved top-left.
			// Each gem then slides one cell home at speed 4 for 0.25 s.
			GameCell tempGemCell = new GameCell();

			AssetManager.playSound((int) AssetManager.SFX.SWAP);

			tempGemCell.gemType = gameArray[cursorX, cursorY].gemType;
			tempGemCell.isSpecial = gameArray[cursorX, cursorY].isSpecial;

			gameArray[cursorX, cursorY].gemType =
					gameArray[cursorX, (cursorY + 1) % 8].gemType;
			gameArray[cursorX, cursorY].isSpecial =
					gameArray[cursorX, (cursorY + 1) % 8].isSpecial;

			gameArray[cursorX, cursorY].SetYPos((cursorY + 1) % 8);

			gameArray[cursorX, (cursorY + 1) % 8].gemType =
					gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].gemType;
			gameArray[cursorX, (cursorY + 1) % 8].isSpecial =
					gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isSpecial;

			gameArray[cursorX, (cursorY + 1) % 8].SetXPos((cursorX + 1) % 16);

			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].gemType =
					gameArray[(cursorX + 1) % 16, cursorY].gemType;
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isSpecial =
					gameArray[(cursorX + 1) % 16, cursorY].isSpecial;

			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetYPos(cursorY);

			gameArray[(cursorX + 1) % 16, cursorY].gemType =
					tempGemCell.gemType;
			gameArray[(cursorX + 1) % 16, cursorY].isSpecial =
					tempGemCell.isSpecial;

			gameArray[(cursorX + 1) % 16, cursorY].SetXPos(cursorX);

			gameArray[cursorX, cursorY].isAnimating = true;
			gameArray[(cursorX + 1) % 16, cursorY].isAnimating = true;
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].isAnimating = true;
			gameArray[cursorX, (cursorY + 1) % 8].isAnimating = true;

			gameArray[cursorX, cursorY].SetAnimTime(0.25f);
			gameArray[(cursorX + 1) % 16, cursorY].SetAnimTime(0.25f);
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetAnimTime(0.25f);
			gameArray[cursorX, (cursorY + 1) % 8].SetAnimTime(0.25f);

			gameArray[cursorX, cursorY].SetDirection(0, -4, 0);
			gameArray[(cursorX + 1) % 16, cursorY].SetDirection(4, 0, 0);
			gameArray[(cursorX + 1) % 16, (cursorY + 1) % 8].SetDirection(0, 4, 0);
			gameArray[cursorX, (cursorY + 1) % 8].SetDirection(-4, 0, 0);
		}

		/// <summary>
		/// Counts the rumble down and stops both motors once the time runs out.
		/// </summary>
		public void UpdateVibration(float fTime) {
			vibrationTime -= fTime;
			if (vibrationTime < 0) {
				vibrationTime = 0;
				GamePad.SetVibration(StateManager.controllingPlayers[player], 0.0f, 0.0f);
			}
		}

		/// <summary>
		/// The amount is clamped to 0..1 and split between the motors: 0.7 drives the left motor at
		/// 0.7 and the right at 0.3.
		/// </summary>
		public void TriggerVibration(float vibTime, float vibAmount) {
			vibAmount = MathHelper.Clamp(vibAmount, 0, 1);
			vibrationTime = vibTime;

			GamePad.SetVibration(StateManager.controllingPlayers[player], vibAmount, 1.0f - vibAmount);
		}

		//-----------------------------------------------------------------------------
		// Name: UpdateGameArray()
		// Type: Function
		// Description: updates the game grid every frame.
		//-----------------------------------------------------------------------------
		public void UpdateGameArray(float fAnimRate) {
			// Advances every cell's animation by fAnimRate seconds and then recomputes its world
			// position and matrix.
			if (!m_GameOver)
				TimePlayed += fAnimRate;

			for (int j = 0; j < 8; j++) {
				for (int i = 0; i < 16; i++) {
					// Direction and rotation are rates per second, so position and angle move by
					// rate times fAnimRate.
					if ((gameArray[i, j].isAnimating)) {
						// calculate the DirX, Y, Z * fAnimRate
						float AnimX = gameArray[i, j].GetXDir() * fAnimRate;
						float AnimY = gameArray[i, j].GetYDir() * fAnimRate;
						float AnimZ = gameArray[i, j].GetZDir() * fAnimRate;

						// Calculate new translation
						gameArray[i, j].SetXPos(gameArray[i, j].GetXPos() + AnimX);
						gameArray[i, j].SetYPos(gameArray[i, j].GetYPos() + AnimY);
						gameArray[i, j].SetZPos(gameArray[i, j].GetZPos() + AnimZ);

						// Calculate the RotX, Y, X * fAnimRate
						AnimX = gameArray[i, j].GetXRot() * fAnimRate;
						AnimY = gameArray[i, j].GetYRot() * fAnimRate;
						AnimZ = gameArray[i, j].GetZRot() * fAnimRate;

						// Calculate the new angle
						gameArray[i, j].SetXAng(gameArray[i, j].GetXAng() + AnimX);
						gameArray[i, j].SetYAng(gameArray[i, j].GetYAng() + AnimY);
						gameArray[i, j].SetZAng(gameArray[i, j].GetZAng() + AnimZ);

						// Decrement the time
						gameArray[i, j].SetAnimTime(gameArray[i, j].GetAnimTime() - fAnimRate);
					}

					// An expired timer, or a cell that was never animating, snaps back to rest on
					// its own grid cell. A leaving gem (negative type) becomes empty at this
					// point.
					if (gameArray[i, j].GetAnimTime() <= 0) {
						if (gameArray[i, j].gemType < 0) {
							gameArray[i, j].gemType = 0;
							gameArray[i, j].isSpecial = false;
							gameArray[i, j].hasParticles = false;
						}
						gameArray[i, j].time = 0;
						gameArray[i, j].SetAnimTime(0);
						gameArray[i, j].SetXPos(i);
						gameArray[i, j].SetYPos(j);
						gameArray[i, j].SetZPos(0);
						gameArray[i, j].SetXAng(0);
						gameArray[i, j].SetYAng(0);
						gameArray[i, j].SetZAng(0);
						gameArray[i, j].SetDirection(0, 0, 0);
						gameArray[i, j].SetRotation(0, 0, 0);
						gameArray[i, j].isAnimating = false;
					}

					// Rows are stacked downward from the centre: row 0 sits at 3.5 gem heights and
					// row 7 at -3.5. The depth is the radius whose circumference is 16 gem widths,
					// and the X position in columns becomes degrees at 22.5 per column, so 16
					// columns make 360.
					gameArray[i, j].yWorldPos = AssetManager.GetGemHeight() * 4
						- AssetManager.GetHalfGemHeight() - gameArray[i, j].GetYPos() * AssetManager.GetGemHeight();
					gameArray[i, j].zWorldPos = AssetManager.GetGemWidth() * 16 / MathHelper.TwoPi
						+ gameArray[i, j].GetZPos();
					gameArray[i, j].xWorldPos = gameArray[i, j].GetXPos() * 22.5f;

					gameArray[i, j].SetWorldMatrix(AssetManager.GetBackgroundPosition(player));
				}
			}
		}

		/// <summary>
		/// Maps a gem to its instance buffer: plain types 1..7 give 0..6, and special types give
		/// type + 6, so a special 3 gives 9. Leaving gems use the colour of their negated type.
		/// </summary>
		private int GemColorIndex(GameCell gameCell) {
			int gemType = gameCell.gemType;

			if (gemType < 0)
				gemType = -gemType;

			if (gameCell.isSpecial)
				return gemType + 6;
			else return gemType - 1;
		}

		/// <summary>
		/// Adds this board's drawable gems, leaving ones included, to the per-buffer counts in
		/// AssetManager.drawableCount.
		/// </summary>
		public void CountDrawableGems() {
			for (int x = 0; x < 16; x++)
				for (int y = 0; y < 8; y++)
					if (gameArray[x, y].gemType != 0)
						AssetManager.drawableCount[GemColorIndex(gameArray[x, y])]++;
		}

		/// <summary>
		/// Writes each drawable gem's world and reflected matrices into its colour's instance
		/// buffer. The slot used is the current drawableCount for that buffer, which is then
		/// advanced, so each gem gets the next free slot.
		/// </summary>
		public void SetMatricesToInstance() {
			for (int x = 0; x < 16; x++)
				for (int y = 0; y < 8; y++)
					if (gameArray[x, y].gemType != 0) {
						ref Matrix instance = ref AssetManager.gemInstances[GemColorIndex(gameArray[x, y])].instances[AssetManager.drawableCount[GemColorIndex(gameArray[x, y])]];
						instance = gameArray[x, y].worldMatrix;
						ref Matrix reflectedInstance = ref AssetManager.gemReflectedInstances[GemColorIndex(gameArray[x, y])].instances[AssetManager.drawableCount[GemColorIndex(gameArray[x, y])]];
						reflectedInstance = gameArray[x, y].reflectedWorldMatrix;
						AssetManager.drawableCount[GemColorIndex(gameArray[x, y])]++;
					}
		}

		public void DrawSelector(GraphicsDevice GraphicsDevice, bool drawReflection, int playerView) {
			Vector3 worldPos;
			Vector2 hiLite;

			// Screen positions are refreshed only on this player's reflection pass. CheckMatches
			// reads them to place floating scores.
			if (drawReflection && playerView == player) {
				for (int j = 0; j < 8; j++)
					for (int i = 0; i < 16; i++) {
						SetGemScreenPos(gameArray[i, j]);
					}
			}

			if (!m_GameOver) {
				GraphicsDevice.BlendState = BlendState.Additive;
				GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

				// The highlight sits between the cursor row and the row below: the height is (3 -
				// cursorY) gem heights, which is 3 for row 0, halfway between row centres 3.5 and
				// 2.5. It is pushed 1.4 gem depths out from the surface.
				worldPos = new Vector3(0, (8 - cursorY - 1) * AssetManager.GetGemHeight()
					- 4 * AssetManager.GetGemHeight(),
					gameArray[cursorX, cursorY].zWorldPos + AssetManager.GetGemDepth() * 1.4f);
				hiLite = new Vector2(hiLiteOffset, hiLiteOffset * 2);

				// The angle cursorX × π/8 is the column's own angle, and the extra π/16 (half a
				// column) centres the highlight between the block's two columns.
				UIimage.drawHighLight(GraphicsDevice, drawReflection, player,
					worldPos, cursorX * MathHelper.Pi / 8 + MathHelper.Pi / 16,
					2.2f, selectorColor, hiLite);

				AssetManager.specialEffect.World = Matrix.Identity;
			}
		}

		// positions the selection so that any gem at this spot can be called accurately
		public void SetGemScreenPos(GameCell gameGem) {
			// Only the translation row of the combined matrix is used, so the gem's origin is
			// projected: M41 / M44 and M42 / M44 are its normalised device x and y in -1..1. These
			// are mapped to pixels, with y flipped because screen y grows downward. An origin in
			// the centre of the view lands at (width / 2, height / 2).
			Matrix final = gameGem.worldMatrix * AssetManager.worldEffect.View * AssetManager.worldEffect.Projection;

			float D = 1.0f / final.M44;
			gameGem.screenPos[0] = (short)((1f + final.M41 * D) * AssetManager.ScreenWidth[player] / 2f);
			gameGem.screenPos[1] = (short)((1f + final.M42 * D) * AssetManager.ScreenHeight[player] / 2f);
			gameGem.screenPos[1] = (short)(AssetManager.ScreenHeight[player] - gameGem.screenPos[1]);
		}

		// gets the true angle of the current selection
		public float GetAbsoluteAngleOfSelection() {
			float angle = cursorX * MathHelper.Pi / 8 + MathHelper.Pi / 16;

			// Subtracts the view rotation and wraps by 2π. Adding 2π first keeps the result
			// non-negative while the rotation is at most 2π above the selection angle.
			return (angle - AssetManager.GetRotateY(player) + 2 * MathHelper.Pi) % (2 * MathHelper.Pi);
		}

		// returns True if the current selection is positioned on the front of the cylinder
		public bool SelectionOnFront() {
			Vector3 worldPos = new Vector3(0, (8 - cursorY - 1) * AssetManager.GetGemHeight()
				- 4 * AssetManager.GetGemHeight(),
				gameArray[cursorX, cursorY].zWorldPos + AssetManager.GetGemDepth() * 1.4f);

			float angle = cursorX * MathHelper.Pi / 8 + MathHelper.Pi / 16;

			Matrix adjustedWM = Matrix.CreateRotationY(angle + AssetManager.GetRotateY(player));

			Vector3 collectScreenPosition = Vector3.Transform(worldPos, adjustedWM);

			// Turning the highlight's position by its column angle plus the view rotation tells
			// which side faces the viewer: a positive Z counts as the front.
			if (collectScreenPosition.Z > 0)
				return true;

			return false;
		}

		//gets the current selection's screen coordinates
		public Point GetScreenCoordinatesForSelection() {
			Point screenPos = new Point();

			Vector3 worldPos = new Vector3(0, (8 - cursorY - 1) * AssetManager.GetGemHeight()
				- 4 * AssetManager.GetGemHeight(),
				gameArray[cursorX, cursorY].zWorldPos + AssetManager.GetGemDepth() * 1.4f);

			float angle = cursorX * MathHelper.Pi / 8 + MathHelper.Pi / 16;

			// This borrows the shared worldEffect.World to build the highlight's transform and
			// resets it to Identity before returning.
			AssetManager.worldEffect.World = Matrix.CreateTranslation(worldPos) * Matrix.CreateRotationY(angle);
			AssetManager.worldEffect.World *= Matrix.CreateTranslation(AssetManager.GetBackgroundPosition(player));

			Matrix final = AssetManager.worldEffect.World * AssetManager.worldEffect.View *
				AssetManager.worldEffect.Projection;
			float D = 1.0f / final.M44;

			screenPos.X = (short)((1f + final.M41 * D) * AssetManager.ScreenWidth[player] / 2f);
			screenPos.Y = (short)((1f + final.M42 * D) * AssetManager.ScreenHeight[player] / 2f);
			screenPos.Y = (short)(AssetManager.ScreenHeight[player] - screenPos.Y);

			AssetManager.worldEffect.World = Matrix.Identity;

			return screenPos;
		}

		/// <summary>
		/// Highlights the top row in one-player and speed games whenever it holds a live gem, since
		/// the next drop ends the game in that case. The flag is recomputed on every call.
		/// </summary>
		public void DrawWarning(GraphicsDevice GraphicsDevice, bool drawReflection, int GameType) {
			if (GameType == (int) AssetManager.StateOfGame.ONE_PLAYER ||
				GameType == (int) AssetManager.StateOfGame.SPEED) {
				m_bDrawWarning = false;
				for (int i = 0; i < 16; i++) {
					if (gameArray[i, 0].gemType > 0) {
						m_bDrawWarning = true;
						break;
					}
				}
				if (m_bDrawWarning)
					UIimage.drawRowHighLight(GraphicsDevice, drawReflection, player, 8, warningOffset, warningOffset * 15);
			}


		}
	}
}
