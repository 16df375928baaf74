/*
 * Builds and runs the game's front-end menus as one mode, where the integer Type picks which
 * screen is active. Each Setup method clears menuElements, adds the buttons, sliders and
 * checkboxes for one screen at fixed offsets from the viewport centre, and sets Type. Every frame,
 * update advances the fade-in, the popup timer and the background rotation, then hands the element
 * list to StateManager.CheckInput once per controller. draw renders the 3D backdrop, the
 * Type-specific text and images, each element in its current state and, last, the popup. doAction
 * takes numeric action codes and does one of three things: switches StateManager modes, edits the
 * shared willPlay and level selections, or rebuilds the current screen. Many actions reach
 * elements by list position, so the order in which a Setup method adds elements is a contract with
 * doAction and update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Cylinder
{
    // This class speaks more for itself. Manages the game menus.
    public class GameMenu : Mode
    {
        /// <summary>
        /// Elements of the screen that is currently built. Each Setup method clears and refills it,
        /// and both draw and the input checks read it every frame. Code elsewhere in this class
        /// uses fixed indices (ElementAt(1), ElementAt(4) and so on), so an element's position in
        /// this list matters, not just its presence.
        /// </summary>
        List<UIelement> menuElements;
        /// <summary>
        /// Value chosen in the current selection screen. In endless and puzzle it is a level or
        /// puzzle number from 1 up to the highest reached; in the multiplayer menu it is a drop
        /// speed from 1 to 10. The level screens' Setup methods reset it to 1.
        /// </summary>
        public int levelToPlay;
        /// <summary>
        /// Current page number, shared by the how-to-play screen (pages 1 to 4) and the local
        /// scores screen (pages 1 and 2). The constructor sets it to 0 and SetupHowToPlayMenu sets
        /// it to 1. SetupLeaderBoardsMenu only adds buttons when it is 1 or 2 on entry.
        /// </summary>
        public int howToPlayPage;
        /// <summary>
        /// Game clock in seconds, captured in update and passed to AssetManager.UpdateEffects in
        /// draw. draw has no GameTime of its own, so it relies on this copy.
        /// </summary>
        float totalTime;
        /// <summary>
        /// Opacity of the black overlay during the fade-in screen (Type 0). It runs from 1 down to
        /// 0 at one unit per second of elapsed time, so the fade lasts about one second.
        /// </summary>
        float fadeInLevel = 1.0f;

        /// <summary>
        /// Seconds the popup has left on screen. It starts at 0, so nothing is drawn until SetPopup
        /// gives it a positive value. UpdatePopup counts it down, and DrawPopup uses it for both
        /// visibility and fade.
        /// </summary>
        private float popupShowTime;
        /// <summary>
        /// Full length of the current popup in seconds. It is kept beside popupShowTime so
        /// DrawPopup can fade the popup out during the last quarter of this length.
        /// </summary>
        private float popupTime = 1.0f;
        /// <summary>
        /// Text of the popup. Because popupShowTime starts at 0 and only SetPopup raises it, this
        /// initial text is never drawn; SetPopup always replaces it before the popup first appears.
        /// </summary>
        private String popupText = "Testing...";

        /// <summary>
        /// Starts with an empty element list and the selection state at its defaults. No screen
        /// exists yet, so one of the Setup methods must run before draw, because draw's title
        /// branch and several actions index into the list.
        /// </summary>
        public GameMenu()
            : base()
        {
            menuElements = new List<UIelement>();
            levelToPlay = 1;
            howToPlayPage = 0;
            totalTime = 0;
        }

        // Setup the fade in menu.
        public void SetupFadeIn()
        {
            // Enters the fade-in screen (Type 0). There are no elements, and fadeInLevel goes back
            // to fully opaque, so update counts down again from 1 and then calls SetupAttractMode
            // by itself. While Type is 0, update skips all input handling.
            menuElements.Clear();
            fadeInLevel = 1.0f;
            Type = 0;
        }

        // Setup the attract mode.
        public void SetupAttractMode()
        {
            menuElements.Clear();
            // The attract screen holds one button placed at negative coordinates, outside the
            // visible viewport, so it is never seen. It gives the input checks an element carrying
            // action 1; doAction case 1 loads the player's saved values and changes mode.
            menuElements.Add(new UIbutton("Memory", -512, -512, 80f, 70, 1));
            Type = 1;
        }

        // Setup the multiplayer lobby.
        public void SetupMultiplayerSelect()
        {
            menuElements.Clear();
            // Centre of the default viewport. Button x positions on this screen are offsets from
            // p.X, and y positions are row-based or measured from the bottom edge.
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            int numPlayers = 0;
            int activePlayers = 0;

            // Full version: a slot gets a row when its gamepad is connected or a profile is signed
            // in on it, whether or not that player has joined. activePlayers counts those rows, so
            // a Remove button lines up with its slot's row in the lobby drawing. numPlayers counts
            // only the slots that have joined.
            if (!Guide.IsTrialMode)
            {
                // Setup the player buttons in front of each picture.
                for (int i = 0; i < 4; i++)
                {
                    // Gamer.SignedInGamers returns null for an index with no signed-in profile,
                    // which is why the result is compared with null and not dereferenced here.
                    if (GamePad.GetState((PlayerIndex)i).IsConnected ||
                        Gamer.SignedInGamers[(PlayerIndex)i] != null)
                    {
                        // Only joined slots get a Remove button. Its action number is fixed per
                        // slot: 47 for slot 0 up to 50 for slot 3, and doAction clears willPlay
                        // for that same slot.
                        if (StateManager.willPlay[i])
                        {
                            if (i == 0)
                            {
                                // Row y is 102 × (row + 1) + 35. With two connected slots before
                                // it, a slot sits in row 2 at 102 × 3 + 35 = 341, next to the
                                // lobby window drawn for that row.
                                menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 35), 110, 0, 47));
                            }
                            else if (i == 1)
                            {
                                menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 35), 110, 0, 48));
                            }
                            else if (i == 2)
                            {
                                menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 35), 110, 0, 49));
                            }
                            else if (i == 3)
                            {
                                menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 35), 110, 0, 50));
                            }
                            numPlayers++;
                        }

                        // Counted for every connected or signed-in slot, joined or not, because
                        // the full-version lobby draws a row for each of them. Skipping this would
                        // shift later Remove buttons onto the wrong rows.
                        activePlayers++;
                    }
                }
            }
            else
            {
                // If the game is in trial mode, players must be added this way since the other option isn't available.
                for (int i = 0; i < 4; i++)
                {
                    // Trial version: rows exist only for slots that have joined, so activePlayers
                    // advances only for joined slots and rows are packed with no gaps. The +125 y
                    // offset places the buttons inside the trial lobby window, which draw starts
                    // lower on screen.
                    if (StateManager.willPlay[i])
                    {
                        if (i == 0)
                        {
                            menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 125), 110, 0, 47));
                        }
                        else if (i == 1)
                        {
                            menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 125), 110, 0, 48));
                        }
                        else if (i == 2)
                        {
                            menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 125), 110, 0, 49));
                        }
                        else if (i == 3)
                        {
                            menuElements.Add(new UIbutton("Remove", (float)(p.X + 64), (float)(102 * (activePlayers + 1) + 125), 110, 0, 50));
                        }
                        activePlayers++;
                    }
                }
                // In trial every row is a joined player, so the joined count equals the row count.
                numPlayers = activePlayers;
                
            }

            // If nobody has joined, the code calls action 6 straight away. That is the same action
            // the Back button on this screen carries, so an empty lobby goes wherever Back would.
            if (numPlayers < 1)
            {
                doAction(6, 0);
            }

            // Add controls.
            if (Guide.IsTrialMode)
            {
                // Controls sit 240 px above the bottom edge in trial, leaving room for the extra
                // Buy Full Version button between Back and Start, and 150 px above it in the full
                // version. Start uses action 24, which refuses to begin with fewer than two
                // players.
                menuElements.Add(new UIbutton("Start", (float)(p.X + 132), (float)(AssetManager.defaultViewport.Height - 240), 80, 0, 24));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 212), (float)(AssetManager.defaultViewport.Height - 240), 80, 0, 6));
                menuElements.Add(new UIbutton("Buy Full Version", (float)(p.X - 120), (float)(AssetManager.defaultViewport.Height - 240), 240, 2, 43));
            }
            else
            {
                menuElements.Add(new UIbutton("Start", (float)(p.X + 132), (float)(AssetManager.defaultViewport.Height - 150), 80, 0, 24));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 212), (float)(AssetManager.defaultViewport.Height - 150), 80, 0, 6));
            }

            // Skip to the start button.
            foreach (UIelement element in menuElements)
            {
                // Puts focus on Start. Every element met before Start has its selected and pressed
                // flags cleared, and the loop stops at Start. Elements added after Start (Back,
                // Buy Full Version) keep whatever flags their constructor gave them.
                if (element.name == "Start")
                {
                    element.bIsSelected = true;
                    element.bIsDown = false;
                    break;
                }
                else
                {
                    element.bIsSelected = false;
                    element.bIsDown = false;
                }
            }
            // Type 12 is the lobby. draw redraws the player rows for this Type every frame from
            // live gamepad and sign-in state, so the rows can change while the buttons built above
            // stay put until the next rebuild.
            Type = 12;
        }

        // Setup the main menu.
        public void SetupMainMenu()
        {
            // Counts the buttons before building them, because the vertical centring below needs
            // the total. These counts must match the number of Add calls in each branch further
            // down, or the column will sit off-centre.
            int numButtons = 0;

            // Figure out how many buttons will be added.
            if (Guide.IsTrialMode)
            {
                if (StateManager.IsGameInProgress())
                {
                    numButtons = 3;
                }
                else
                {
                    numButtons = 9;
                }
            }
            else
            {
                if (StateManager.IsGameInProgress())
                {
                    numButtons = 2;
                }
                else
                {
                    numButtons = 9;
                }
            }

            // Center the buttons by taking the amount left over after they are placed, dividing it by two, and adding it to the start of the first button.
            float offset = 52;
            float elementLength = 240;
            float xCoord = AssetManager.ScreenWidth[0] / 2f - elementLength / 2;
            // Centres a column of buttons 52 px apart. With 9 buttons on a 720-px-high screen,
            // yCoord = 360 − 52 × 8 / 2 = 152, and the last button lands at 152 + 8 × 52 = 568.
            // With a 1280-px width, xCoord = 640 − 120 = 520.
            float yCoord = AssetManager.ScreenHeight[0] / 2f - (offset * (numButtons - 1)) / 2;

            // numButtons is reused as the running index of the button being placed, so each Add
            // sits one offset below the previous one.
            numButtons = 0;
            menuElements.Clear();

            // Add the buttons.
            if (Guide.IsTrialMode)
            {
                // This is the list of buttons that will be added in trial mode.
                if (StateManager.IsGameInProgress())
                {
                    // With a game in progress, the menu offers only resume, purchase and leave.
                    // Action 13 resumes and action 51 resets the game type before rebuilding this
                    // menu. The Main Menu button uses the longer constructor form, as do Quit and
                    // every Prev/Slower/Slowest/First button in this class.
                    menuElements.Add(new UIbutton("Resume Game", xCoord, yCoord + numButtons * offset, elementLength, 240, 13)); numButtons++;
                    menuElements.Add(new UIbutton("Buy Full Version", xCoord, yCoord + numButtons * offset, elementLength, 2, 43)); numButtons++;
                    menuElements.Add(new UIbutton("Main Menu", xCoord, yCoord + numButtons * offset, elementLength, 376, 51, true, false, 0.0f)); numButtons++;
                }
                else
                {
                    // The trial list replaces Local Scores with Buy Full Version at the top; the
                    // other entries match the full list. Endless and Puzzle still open their
                    // screens, and those screens show only a purchase message in trial.
                    menuElements.Add(new UIbutton("Buy Full Version", xCoord, yCoord + numButtons * offset, elementLength, 2, 43)); numButtons++;
                    menuElements.Add(new UIbutton("Endless", xCoord, yCoord + numButtons * offset, elementLength, 206, 5)); numButtons++;
                    menuElements.Add(new UIbutton("Puzzle", xCoord, yCoord + numButtons * offset, elementLength, 172, 7)); numButtons++;
                    menuElements.Add(new UIbutton("Relax", xCoord, yCoord + numButtons * offset, elementLength, 104, 8)); numButtons++;
                    menuElements.Add(new UIbutton("Multiplayer", xCoord, yCoord + numButtons * offset, elementLength, 444, 6)); numButtons++;
                    menuElements.Add(new UIbutton("How To Play", xCoord, yCoord + numButtons * offset, elementLength, 240, 39)); numButtons++;
                    menuElements.Add(new UIbutton("Accolades", xCoord, yCoord + numButtons * offset, elementLength, 36, 9)); numButtons++;
                    menuElements.Add(new UIbutton("Credits", xCoord, yCoord + numButtons * offset, elementLength, 274, 12)); numButtons++;
                    menuElements.Add(new UIbutton("Quit", xCoord, yCoord + numButtons * offset, elementLength, 376, 52, true, false, 0.0f)); numButtons++;
                    // Set to single-player when the full menu is shown without a game in progress,
                    // as in the full-version branch below.
                    AssetManager.activePlayers = 1;
                }
            }
            else
            {
                // This is the list of buttons that will be added in the full version.
                if (StateManager.IsGameInProgress())
                {
                    // Full version, game in progress: only Resume Game and Main Menu. The count of
                    // 2 above matches these two Add calls.
                    menuElements.Add(new UIbutton("Resume Game", xCoord, yCoord + numButtons * offset, elementLength, 240, 13)); numButtons++;
                    menuElements.Add(new UIbutton("Main Menu", xCoord, yCoord + numButtons * offset, elementLength, 376, 51, true, false, 0.0f)); numButtons++;
                }
                else
                {
                    // Reset to one active player before the menu list is built. Action 13 later
                    // chooses between 1 and AssetManager.currentGamePlayers again when a game
                    // resumes.
                    AssetManager.activePlayers = 1;
                    menuElements.Add(new UIbutton("Endless", xCoord, yCoord + numButtons * offset, elementLength, 206, 5)); numButtons++;
                    menuElements.Add(new UIbutton("Puzzle", xCoord, yCoord + numButtons * offset, elementLength, 172, 7)); numButtons++;
                    menuElements.Add(new UIbutton("Relax", xCoord, yCoord + numButtons * offset, elementLength, 104, 8)); numButtons++;
                    menuElements.Add(new UIbutton("Multiplayer", xCoord, yCoord + numButtons * offset, elementLength, 444, 6)); numButtons++;
                    menuElements.Add(new UIbutton("How To Play", xCoord, yCoord + numButtons * offset, elementLength, 240, 39)); numButtons++;
                    menuElements.Add(new UIbutton("Local Scores", xCoord, yCoord + numButtons * offset, elementLength, 70, 10)); numButtons++;
                    menuElements.Add(new UIbutton("Accolades", xCoord, yCoord + numButtons * offset, elementLength, 36, 9)); numButtons++;
                    menuElements.Add(new UIbutton("Credits", xCoord, yCoord + numButtons * offset, elementLength, 274, 12)); numButtons++;
                    menuElements.Add(new UIbutton("Quit", xCoord, yCoord + numButtons * offset, elementLength, 376, 52, true, false, 0.0f)); numButtons++;
                }
            }
            // Type 2 is the main menu. draw shows the title image for this Type only when no game
            // is in progress, and update limits input to joined players when one is.
            Type = 2;
        }

        // Setup the endless mode menu.
        public void SetupEndlessMenu()
        {
            menuElements.Clear();
            // The endless level screen. In trial it holds only purchase and Back. In the full
            // version it holds ten elements whose order fixes the indices that doAction and update
            // use.
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);

            if (Guide.IsTrialMode)
            {
                menuElements.Add(new UIbutton("Buy Full Version", (float)(p.X - 160), (float)(p.Y + 36), 240, 2, 43));
                menuElements.Add(new UIbutton("Back", (float)(p.X + 80), (float)(p.Y + 36), 80, 0, 42));
            }
            else
            {
                // Index layout: 0 Start (23), 1 Back (42), 2 and 3 background Next/Prev (31/32), 4
                // level up (33), 5 level down (35), 6 last level (34), 7 first level (36), 8 and 9
                // music Next/Prev (3/4). Indices 2 and 3 are the ones update locks while the drop
                // speed is above zero.
                menuElements.Add(new UIbutton("Start", (float)(p.X + 56), (float)(p.Y + 131), 80, 0, 23));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 131), 80, 0, 42));

                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 131), 120, 376, 31));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 131), 120, 376, 32, true, false, 0.0f));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 61), 120, 376, 33));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 61), 120, 376, 35, true, false, 0.0f));
                menuElements.Add(new UIbutton("Last", (float)(p.X + 8), (float)(p.Y - 9), 120, 376, 34));
                menuElements.Add(new UIbutton("First", (float)(p.X - 128), (float)(p.Y - 9), 120, 376, 36, true, false, 0.0f));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y + 61), 120, 376, 3));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y + 61), 120, 376, 4, true, false, 0.0f));

                // levelToPlay starts at 1, so both step-down buttons (down by one and first level)
                // begin disabled.
                menuElements.ElementAt(5).bIsDisabled = true;
                menuElements.ElementAt(7).bIsDisabled = true;

                // If the player hasn't reached level 2 the choice of level to play is locked.
                if (GlobalVariables.GetLastEndlessLevelReached() == 1)
                {
                    // With only level 1 reached there is nowhere to step up, so the up and
                    // last-level buttons are disabled as well. Otherwise they stay enabled until
                    // doAction reaches the maximum.
                    menuElements.ElementAt(4).bIsDisabled = true;
                    menuElements.ElementAt(6).bIsDisabled = true;
                }
            }

            // Starts every visit at level 1, matching the disabled state set above. GetLevelToPlay
            // adjusts this value when a drop speed is active.
            levelToPlay = 1;
            Type = 3;
        }

        // Setup the multiplayer menu.
        public void SetupMultiplayerMenu()
        {
            menuElements.Clear();
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);

            // Add the buttons.
            if (Guide.IsTrialMode)
            {
                // The trial multiplayer screen has seven elements. Indices 2 and 3 are still the
                // background Next/Prev pair, which is why update's trial branch can lock them for
                // Type 4 but not for the two-element trial endless and puzzle screens.
                menuElements.Add(new UIbutton("Start", (float)(p.X + 56), (float)(p.Y + 167), 80, 0, 17));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 167), 80, 0, 42));

                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 157), 120, 376, 31));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 157), 120, 376, 32, true, false, 0.0f));
                menuElements.Add(new UIbutton("Buy Full Version", (float)(p.X - 128), (float)(p.Y - 26), 256, 2, 43));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y + 105), 120, 376, 3));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y + 105), 120, 376, 4, true, false, 0.0f));
            }
            else
            {
                // The full version uses the same index layout as the endless screen, with
                // drop-speed labels: 4 Faster (33), 5 Slower (35), 6 Fastest (34), 7 Slowest (36).
                // The same level-changing actions therefore drive a speed value capped at 10.
                menuElements.Add(new UIbutton("Start", (float)(p.X + 56), (float)(p.Y + 142), 80, 0, 17));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 142), 80, 0, 42));

                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 132), 120, 376, 31));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 132), 120, 376, 32, true, false, 0.0f));
                // Faster and Fastest start at p.X, and Slower and Slowest at p.X − 136. Each is
                // 136 px wide, so each pair meets exactly at the centre line.
                menuElements.Add(new UIbutton("Faster", (float)p.X, (float)(p.Y - 62), 136, 376, 33));
                menuElements.Add(new UIbutton("Slower", (float)(p.X - 136), (float)(p.Y - 62), 136, 376, 35, true, false, 0.0f));
                menuElements.Add(new UIbutton("Fastest", (float)p.X, (float)(p.Y - 10), 136, 376, 34));
                menuElements.Add(new UIbutton("Slowest", (float)(p.X - 136), (float)(p.Y - 10), 136, 376, 36, true, false, 0.0f));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y + 60), 120, 376, 3));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y + 60), 120, 376, 4, true, false, 0.0f));

                // Speed starts at 1, so Slower (5) and Slowest (7) begin disabled. Index 9, the
                // music Prev button, is disabled here too.
                menuElements.ElementAt(5).bIsDisabled = true;
                menuElements.ElementAt(7).bIsDisabled = true;
                menuElements.ElementAt(9).bIsDisabled = true;
            }
            // Resets the chosen speed to 1 and enters Type 4, which both update and doAction test
            // when handling the level actions.
            levelToPlay = 1;
            Type = 4;
        }

        // Setup the puzzle mode menu.
        public void SetupPuzzleMenu()
        {
            menuElements.Clear();
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);

            // Add the buttons.
            if (Guide.IsTrialMode)
            {
                menuElements.Add(new UIbutton("Buy Full Version", (float)(p.X - 160), (float)(p.Y + 36), 240, 2, 43));
                menuElements.Add(new UIbutton("Back", (float)(p.X + 80), (float)(p.Y + 36), 80, 0, 42));
            }
            else
            {
                // The puzzle screen mirrors the endless layout index for index, so actions 33 to
                // 36 can work on it through the same positions 4 to 7. Start carries action 25,
                // which starts the puzzle game.
                menuElements.Add(new UIbutton("Start", (float)(p.X + 56), (float)(p.Y + 131), 80, 0, 25));
                menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 131), 80, 0, 42));

                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 131), 120, 376, 31));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 131), 120, 376, 32, true, false, 0.0f));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 61), 120, 376, 33));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 61), 120, 376, 35, true, false, 0.0f));
                menuElements.Add(new UIbutton("Last", (float)(p.X + 8), (float)(p.Y - 9), 120, 376, 34));
                menuElements.Add(new UIbutton("First", (float)(p.X - 128), (float)(p.Y - 9), 120, 376, 36, true, false, 0.0f));
                menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y + 61), 120, 376, 3));
                menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y + 61), 120, 376, 4, true, false, 0.0f));

                menuElements.ElementAt(5).bIsDisabled = true;
                menuElements.ElementAt(7).bIsDisabled = true;

                // As with endless, a player who has reached only puzzle 1 cannot step forward, so
                // the up and last buttons start disabled.
                if (GlobalVariables.GetLastPuzzleReached() == 1)
                {
                    menuElements.ElementAt(4).bIsDisabled = true;
                    menuElements.ElementAt(6).bIsDisabled = true;
                }
            }
            
            levelToPlay = 1;
            Type = 5;
        }

        // Setup the relax menu.
        public void SetupRelaxMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();
            // The relax screen has Start and Back followed by the background and music Next/Prev
            // pairs. The background pair is at indices 2 and 3, as on the other selection screens,
            // so update can disable it by position for Type 6.
            menuElements.Add(new UIbutton("Start", (float)(p.X + 56), (float)(p.Y + 61), 80, 0, 26));
            menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 61), 80, 0, 42));

            // Add the buttons to the texts that say Next.
            menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y - 61), 120, 376, 31));
            menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y - 61), 120, 376, 32, true, false, 0.0f));
            menuElements.Add(new UIbutton("Next", (float)(p.X + 8), (float)(p.Y + 9), 120, 376, 3));
            menuElements.Add(new UIbutton("Prev", (float)(p.X - 128), (float)(p.Y + 9), 120, 376, 4, true, false, 0.0f));
            Type = 6;
        }

        // Setup the how to play menu.
        public void SetupHowToPlayMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();
            // How-to-play controls: index 0 Back, index 1 Prev (action 38), index 2 Next (action
            // 37). The page actions toggle indices 1 and 2 to keep the reader within pages 1 to 4.
            menuElements.Add(new UIbutton("Back", (float)(p.X - 280), (float)(p.Y + 148), 80, 0, 42));
            menuElements.Add(new UIbutton("Prev", (float)(p.X - 144), (float)(p.Y + 148), 120, 376, 38, true, false, 0.0f));
            menuElements.Add(new UIbutton("Next", (float)(p.X + 26), (float)(p.Y + 148), 120, 376, 37));

            // Disable the prev button since the player will be on the first page.
            menuElements.ElementAt(1).bIsDisabled = true;
            // Always opens on page 1, which is why Prev is disabled just above.
            howToPlayPage = 1;
            Type = 7;
        }

        // Setup the achievements menu.
        public void SetupAchievementsMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();
            // The accolades screen has one Back button. The achievement boxes themselves are drawn
            // directly in draw's Type 8 case and are not elements.
            menuElements.Add(new UIbutton("Back", (float)(p.X - 40), (float)(p.Y + 114), 80, 0, 42));
            Type = 8;
        }

        // Setup the credits menu.
        public void SetupCreditsMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();
            // The credits screen also has only Back. Its text is split into lines and centred in
            // draw.
            menuElements.Add(new UIbutton("Back", (float)(p.X - 40), (float)(p.Y + 184), 80, 0, 42));
            Type = 10;
        }

        // Setup the local scores menu.
        public void SetupLeaderBoardsMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();

            // Buttons depend on the page. Page 1 shows the endless table and offers a page button
            // labelled for relax scores. Page 2 does the reverse, with the row shifted so both
            // buttons stay centred. Action 37 on Type 9 flips the page and calls this method
            // again.
            switch (howToPlayPage)
            {
                case 1:
                    menuElements.Add(new UIbutton("Back", (float)(p.X - 232), (float)(p.Y + 164), 80, 0, 42));
                    menuElements.Add(new UIbutton("Relax Scores", (float)(p.X - 8), (float)(p.Y + 164), 240, 104, 37));
                    break;
                case 2:
                    menuElements.Add(new UIbutton("Back", (float)(p.X - 172), (float)(p.Y + 164), 80, 0, 42));
                    menuElements.Add(new UIbutton("Endless Scores", (float)(p.X - 68), (float)(p.Y + 164), 240, 206, 37));
                    break;
            }
            
            // The page button at index 1 starts disabled. With howToPlayPage at 1 or 2 there are
            // always exactly two elements, so this index exists.
            menuElements.ElementAt(1).bIsDisabled = true;
            Type = 9;
        }

        // Setup the options menu.
        public void SetupOptionsMenu()
        {
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);
            menuElements.Clear();
            menuElements.Add(new UIbutton("Back", (float)(p.X - 136), (float)(p.Y + 70), 80, 0, 42));
            // Option indices used by actions 14, 15, 19 and 20: 0 Back, 1 sound slider, 2 music
            // slider, 3 sound checkbox, 4 music checkbox. Reordering these Add calls breaks those
            // actions.
            menuElements.Add(new UIslider("Sound Volume", p.X - 120, p.Y - 44, 240, 14));
            menuElements.Add(new UIslider("Music Volume", p.X - 120, p.Y + 8, 240, 15));
            menuElements.Add(new UIcheckbox("Sound", p.X - 120, p.Y - 96, 120, 19));
            menuElements.Add(new UIcheckbox("Music", p.X, p.Y - 96, 120, 20));

            // Show saved settings from the options menu.
            menuElements.ElementAt(1).SetSliderPos(GlobalVariables.GetSoundVolume());
            // The music slider shows twice the stored music volume, and action 15 halves the
            // slider position when saving, so the pair round-trips. For example, a stored 0.25
            // shows as 0.5 and saves back as 0.25.
            menuElements.ElementAt(2).SetSliderPos(GlobalVariables.GetMusicVolume() * 2);
            menuElements.ElementAt(3).SetChecked(GlobalVariables.GetSound());
            menuElements.ElementAt(4).SetChecked(GlobalVariables.GetMusic());

            // A slider is disabled when its matching checkbox is off, so the screen opens in the
            // same state that actions 19 and 20 maintain afterwards.
            if (!menuElements.ElementAt(3).bIsChecked)
            {
                menuElements.ElementAt(1).bIsDisabled = true;
            }

            if (!menuElements.ElementAt(4).bIsChecked)
            {
                menuElements.ElementAt(2).bIsDisabled = true;
            }

            Type = 11;
        }

        // This function makes sure that when the fast drop speed is active the play will start/stop on the correct level for the player.
        public int GetLevelToPlay()
        {
            // Returns one less than the selected value whenever the background drop speed on
            // viewport 0 is positive. With levelToPlay 3 and a speed above zero it returns 2; with
            // speed 0 it returns 3.
            if (AssetManager.GetSpeed(0) > 0)
            {
                return levelToPlay - 1;
            }
            return levelToPlay;
        }

        // Handle main update routine.
        public void update(GameTime gameTime)
        {
            // Kept for draw, which needs the total game time for effect animation but is not given
            // a GameTime.
            totalTime = (float)gameTime.TotalGameTime.TotalSeconds;

            // Update the eye point for the orbital camera.
            if (!AssetManager.updateBackground(0, gameTime))
            {
                // When updateBackground returns false, the camera's Y rotation drifts by 0.1 for
                // each elapsed second, so the menu backdrop keeps turning slowly.
                AssetManager.SetRotateY(0, AssetManager.GetRotateY(0) + 0.1f * (float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            // This is in case the game is fading in.
            if (Type == 0)
            {
                // The fade runs on real elapsed time. When the level reaches zero or below, the
                // attract screen is built and Type leaves 0, which also ends this branch on later
                // frames.
                fadeInLevel -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (fadeInLevel <= 0)
                {
                    SetupAttractMode();
                }
            }

            // Maps loop indices 0 to 3 onto controller slots for the per-player input calls below.
            PlayerIndex[] players = new PlayerIndex[4];
            players[0] = PlayerIndex.One;
            players[1] = PlayerIndex.Two;
            players[2] = PlayerIndex.Three;
            players[3] = PlayerIndex.Four;
            
            // Check buttons that restrict changing the player choice while dropping speed is more than 0.
            if (Guide.IsTrialMode)
            {
                // In trial only Types 6 and 4 are checked, because the trial endless and puzzle
                // screens have just two elements and no index 3. While the drop speed is above
                // zero the background Next/Prev pair at indices 2 and 3 is disabled; it is enabled
                // again once the speed is zero. Actions 31 and 32 apply the same speed test.
                if (Type == 6 || Type == 4)
                {
                    if (AssetManager.GetSpeed(0) > 0)
                    {
                        menuElements.ElementAt(2).bIsDisabled = true;
                        menuElements.ElementAt(3).bIsDisabled = true;
                    }
                    else
                    {
                        menuElements.ElementAt(2).bIsDisabled = false;
                        menuElements.ElementAt(3).bIsDisabled = false;
                    }
                }
            }
            else
            {
                // The full version applies the same lock to all four selection screens (relax,
                // puzzle, endless, multiplayer). Each of them has its background Next/Prev pair at
                // indices 2 and 3.
                if (Type == 6 || Type == 5 || Type == 3 || Type == 4)
                {
                    if (AssetManager.GetSpeed(0) > 0)
                    {
                        menuElements.ElementAt(2).bIsDisabled = true;
                        menuElements.ElementAt(3).bIsDisabled = true;
                    }
                    else
                    {
                        menuElements.ElementAt(2).bIsDisabled = false;
                        menuElements.ElementAt(3).bIsDisabled = false;
                    }
                }
            }

            // Can't play menu or cover it with other screen actions.
            if (Type != 0)
            {
                // Type 0 takes no input. On the main menu with a game in progress, only slots
                // marked willPlay are read, so controllers that are not in the game cannot drive
                // the pause menu.
                if (StateManager.IsGameInProgress() && Type == 2)
                {
                    // Lock out controls in menu for local players if this is a return to menu state during multiplayer.
                    for (int i = 0; i < 4; i++)
                    {
                        if (StateManager.willPlay[i])
                        {
                            StateManager.CheckInput(this, menuElements, players[i], (float)gameTime.ElapsedGameTime.TotalSeconds);
                            if (!GamePad.GetState(players[i]).IsConnected)
                            {
                                // Called every frame while a joined slot's controller is
                                // disconnected. Each call resets the timer to a full second, so
                                // the message stays fully opaque and starts its fade only after
                                // the controller is back.
                                SetPopup(1.0f, "Please reconnect controller to resume play");
                            }
                        }
                    }
                }
                else
                {
                    // For all other times, player has full control.
                    for (int i = 0; i < 4; i++)
                    {
                        // Outside that case, all four controller slots are passed the same element
                        // list, so any connected controller can use the menu.
                        StateManager.CheckInput(this, menuElements, players[i], (float)gameTime.ElapsedGameTime.TotalSeconds);
                    }
                }
            }

            // Runs on every Type, including the fade-in, so a popup set earlier keeps counting
            // down.
            UpdatePopup((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /* Method to update popup timer. */
        private void UpdatePopup(float fAnimRate)
        {
            // Counts down only while positive. Once it drops to zero or below it stops changing,
            // and DrawPopup stops drawing.
            if (popupShowTime > 0)
            {
                popupShowTime -= (float)fAnimRate;
            }
        }

        /* Method to draw popup. */
        private void DrawPopup(GraphicsDevice GraphicsDevice)
        {
            if (popupShowTime > 0)
            {
                // Draws a 480×48 black window centred horizontally and 64 px above the vertical
                // centre of the viewport, with the text centred inside it.
                AssetManager.UpdateUIToFullScreen();

                float w = 480;
                float h = 48;

                float x = GraphicsDevice.Viewport.Width / 2 - w / 2;
                float y = GraphicsDevice.Viewport.Height / 2 - h / 2 - 64;

                // Fully opaque for the first three quarters of popupTime, then fading linearly.
                // For a 2-second popup the fade starts at 0.5 s remaining, and at 0.25 s remaining
                // alpha = 0.25 / 0.5 = 0.5.
                float alpha = (popupShowTime < popupTime * 0.25f) ? popupShowTime / (popupTime * 0.25f) : 1;
                Color[] colors = new Color[4];
                colors[0] = colors[1] = colors[2] = colors[3] = new Color(alpha, alpha, alpha, alpha);

                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;

                // The same alpha sets the window background's transparency and, in the colour
                // array, the text tint, so the box and its text fade together.
                UIimage.drawWindow(GraphicsDevice, "", x, y, w, h, new Microsoft.Xna.Framework.Color(0, 0, 0, alpha));
                // Centres the text with (box width − text width) / 2. The +15 places it vertically
                // inside the 48-px box.
                text.drawString(GraphicsDevice, popupText, (int)(x + (w - text.getStringWidth(popupText, 1.0f)) / 2), (int)y + 15, colors, 1);
            }
        }

        // Activate the local popup for the menus.
        public override void SetPopup(float time, String message)
        {
            // Sets the remaining time and the full length together, so the fade in DrawPopup is
            // measured against this popup's own duration. Calling it again while a popup is
            // showing replaces the text and restarts the timer.
            popupShowTime = popupTime = time;
            popupText = message;
        }

        // Handle the overall draw.
        public void draw(GraphicsDevice GraphicsDevice)
        {
            // Renders in a fixed order: 3D backdrop, title image, controller hints, Type-specific
            // content, menu elements, popup. Later items are drawn over earlier ones.
            GraphicsDevice.Viewport = AssetManager.defaultViewport;
            AssetManager.UpdateEffects(0, totalTime);
            GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;

            // The skybox is drawn with depth off so it stays behind everything. The background is
            // then drawn in two passes around the floor: the floor uses DepthRead, which tests
            // against depth but does not write it, and depth writes are on for both background
            // passes.
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            AssetManager.drawSkyBox(0);

            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            AssetManager.drawBackground(true);
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            AssetManager.drawFloor();
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            AssetManager.drawBackground(false);
            GraphicsDevice.DepthStencilState = DepthStencilState.None;

            // Plain white tint used by the calls below that take a colour array, such as the
            // attract prompt and the larger table headings.
            Color[] colors = new Color[4];
            colors[0] = Color.White;
            colors[1] = Color.White;
            colors[2] = Color.White;
            colors[3] = Color.White;

            // Draw the title image on the main menu.
            if (Type == 2 && !StateManager.IsGameInProgress())
            {
                // The title is centred horizontally (480 px wide) and placed at half the first
                // button's y. That puts it midway between the top of the screen and the top of the
                // menu column, so it moves with the centred button layout.
                float x = AssetManager.ScreenWidth[0] / 2f - 240;
                float y = (float)menuElements.ElementAt(0).yPos / 2;

                UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 10, 358, 480, 64);
            }

            // Draw the specific details for each menu type.
            int width = GraphicsDevice.Viewport.Width;
            String buf;
            Point p = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);

            // Draw the UI elements first.
            foreach (UIelement element in menuElements)
            {
                // For each Start, Resume Game or Back element, a controller-button icon and its
                // label are drawn at the bottom-left of the title-safe area. Start sits 64 px
                // above the bottom, and Back or Resume Game 32 px above, so a screen with both
                // Start and Back shows two stacked hints.
                if (element.name == "Start")
                {
                    buf = "Start";
                    float x = GraphicsDevice.Viewport.TitleSafeArea.Left;
                    float y = GraphicsDevice.Viewport.TitleSafeArea.Bottom - 64;

                    UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 32, 32, 320, 192, 64, 64);
                    text.drawString(GraphicsDevice, buf, (int)x + 32, (int)y + 7);
                }
                else if (element.name == "Resume Game")
                {
                    buf = "Resume Game";
                    float x = GraphicsDevice.Viewport.TitleSafeArea.Left;
                    float y = GraphicsDevice.Viewport.TitleSafeArea.Bottom - 32;

                    UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 32, 32, 320, 192, 64, 64);
                    text.drawString(GraphicsDevice, buf, (int)x + 32, (int)y + 7);
                }
                else if (element.name == "Back")
                {
                    buf = "Back";
                    float x = GraphicsDevice.Viewport.TitleSafeArea.Left;
                    float y = GraphicsDevice.Viewport.TitleSafeArea.Bottom - 32;

                    UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 32, 32, 320, 0, 64, 64);
                    text.drawString(GraphicsDevice, buf, (int)x + 32, (int)y + 7);
                }
            }

            switch (Type)
            {
                // This menu creates a fade in effect from black.
                case 0:
                    // A black quad whose alpha is fadeInLevel, stretched from −32 to the full
                    // viewport plus 32 on each side so no edge shows through. It grows more
                    // transparent as update lowers fadeInLevel.
                    Color[] c = new Color[4];
                    c[0] = new Color(0, 0, 0, fadeInLevel);
                    c[1] = new Color(0, 0, 0, fadeInLevel);
                    c[2] = new Color(0, 0, 0, fadeInLevel);
                    c[3] = new Color(0, 0, 0, fadeInLevel);
                    UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, -32, -32, p.X * 2 + 64, p.Y * 2 + 64, 126, 498, 1, 1, c, false, false);
                    break;

                // This is the attract mode menu.
                case 1:
                    // The same title image as the main menu, placed just above centre, with the
                    // prompt drawn at scale 2. Its x is centred with (viewport width − scaled text
                    // width) / 2.
                    UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, AssetManager.ScreenWidth[0] / 2f - 240, p.Y - 64, 10, 358, 480, 64);
                    buf = "PRESS ANY BUTTON TO START";
                    text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 2.0f)) / 2), p.Y + 22, colors, 2.0f);
                    break;

                // This is the endless mode menu.
                case 3:
                    if (Guide.IsTrialMode)
                    {
                        // In trial the endless screen shows only a purchase message in a smaller
                        // window sized to the two buttons that SetupEndlessMenu adds for trial.
                        UIimage.drawWindow(GraphicsDevice, "Endless", (float)(p.X - 168), (float)(p.Y - 95), 336, 190, Color.Black);
                        buf = "Purchase the full version to";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 36);
                        buf = "play endless mode...";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 18);
                        buf = " Never ending fun!";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y);
                    }
                    else
                    {
                        // The full-version window sits behind the ten elements. Its labels line up
                        // with the button rows: Position with the background pair, the level line
                        // with the up/down pair, and the song line with the music pair.
                        UIimage.drawWindow(GraphicsDevice, "Endless", (float)(p.X - 144), (float)(p.Y - 190), 288, 380, Color.Black);
                        text.drawString(GraphicsDevice, "Position", (int)((width - text.getStringWidth("Position", 1.0f)) / 2), p.Y - 144);
                        // Shows the allowed range and the current pick. With the last level
                        // reached at 7 and levelToPlay at 3, it reads "Level (1-7): 3". The song
                        // number is shown one-based.
                        buf = "Level (1-" + GlobalVariables.GetLastEndlessLevelReached() + "): " + levelToPlay;
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 74);
                        buf = "Music: Song " + (AssetManager.currentSongNumber + 1);
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 47);
                    }
                    break;

                // This is the multiplayer mode menu.
                case 4:
                    if (Guide.IsTrialMode)
                    {
                        // Trial multiplayer is taller to hold the purchase text in place of the
                        // speed controls; its row positions match the trial layout in
                        // SetupMultiplayerMenu.
                        UIimage.drawWindow(GraphicsDevice, "Multiplayer", (float)(p.X - 144), (float)(p.Y - 226), 288, 452, Color.Black);
                        text.drawString(GraphicsDevice, "Position", (int)((width - text.getStringWidth("Position", 1.0f)) / 2), p.Y - 170);
                        buf = "Change the drop speed";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 82);
                        buf = "in the full version!";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 64);
                        buf = "Play with up to 4 players";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 40);
                        buf = "in the full version!";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 58);
                        buf = "Music: Song " + (AssetManager.currentSongNumber + 1);
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 92);
                    }
                    else
                    {
                        UIimage.drawWindow(GraphicsDevice, "Multiplayer", (float)(p.X - 144), (float)(p.Y - 201), 288, 402, Color.Black);
                        text.drawString(GraphicsDevice, "Position", (int)((width - text.getStringWidth("Position", 1.0f)) / 2), p.Y - 145);
                        // levelToPlay is shown here as a drop speed, capped at 10 by actions 33
                        // and 34.
                        buf = "Drop Speed (1-10): " + levelToPlay;
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 75);
                        buf = "Music: Song " + (AssetManager.currentSongNumber + 1);
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 47);
                    }
                    break;

                // This is the puzzle mode menu.
                case 5:
                    if (Guide.IsTrialMode)
                    {
                        // As with endless, the trial puzzle screen shows only a purchase message.
                        UIimage.drawWindow(GraphicsDevice, "Puzzle", (float)(p.X - 168), (float)(p.Y - 95), 336, 190, Color.Black);
                        buf = "Purchase the full version to";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 54);
                        buf = "play 30 challenging puzzles";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 36);
                        buf = "that will even help you";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 18);
                        buf = "learn the game!";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y);
                    }
                    else
                    {
                        // The puzzle counterpart of the endless display, with the top of the range
                        // taken from the last puzzle reached.
                        UIimage.drawWindow(GraphicsDevice, "Puzzle", (float)(p.X - 144), (float)(p.Y - 190), 288, 380, Color.Black);
                        text.drawString(GraphicsDevice, "Position", (int)((width - text.getStringWidth("Position", 1.0f)) / 2), p.Y - 144);
                        buf = "Puzzle (1-" + GlobalVariables.GetLastPuzzleReached() + "): " + levelToPlay;
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 74);
                        buf = "Music: Song " + (AssetManager.currentSongNumber + 1);
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 46);
                    }
                    break;

                // This is the relax mode menu.
                case 6:
                    // Relax has only the background and music selectors, so its window is shorter
                    // and its labels sit 61 px above and 9 px below centre, matching
                    // SetupRelaxMenu.
                    UIimage.drawWindow(GraphicsDevice, "Relax", (float)(p.X - 144), (float)(p.Y - 121), 288, 242, Color.Black);
                    text.drawString(GraphicsDevice, "Position", (int)((width - text.getStringWidth("Position", 1.0f)) / 2), p.Y - 79);
                    buf = "Music: Song " + (AssetManager.currentSongNumber + 1);
                    text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y - 9);
                    break;

                // This is the how to play menu.
                case 7:
                    // A 576×416 window centred on the viewport, shared by all four pages;
                    // howToPlayPage picks the contents.
                    UIimage.drawWindow(GraphicsDevice, "How To Play", (float)(p.X - 288), (float)(p.Y - 208), 576, 416, Color.Black);
                    
                    int ya;
                    float length;

                    switch (howToPlayPage)
                    {
                        // The first how to play page.
                        case 1:
                            // Page 1: an intro paragraph, a row of example shapes built from 24-px
                            // tiles, then control lines, each with images placed just after its
                            // measured text.
                            ya = p.Y - 174;

                            text.drawString(GraphicsDevice, "The object of the game is to remove pieces from\nthe cylinder by connecting four or more of the same\ncolor. Here are some examples:", p.X - 280, ya);
                            
                            // Draw the examples.
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 252, ya + 62, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 252, ya + 86, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 228, ya + 86, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 228, ya + 110, 24, 24, 2, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 168, ya + 62, 24, 24, 36, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 168, ya + 86, 24, 24, 36, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 192, ya + 86, 24, 24, 36, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 192, ya + 110, 24, 24, 36, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 132, ya + 98, 24, 24, 138, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 108, ya + 74, 24, 24, 138, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 108, ya + 98, 24, 24, 138, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 84, ya + 98, 24, 24, 138, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 48, ya + 86, 24, 24, 172, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 24, ya + 86, 24, 24, 172, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X, ya + 86, 24, 24, 172, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 24, ya + 86, 24, 24, 172, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 60, ya + 62, 24, 24, 70, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 60, ya + 86, 24, 24, 70, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 60, ya + 110, 24, 24, 70, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 84, ya + 110, 24, 24, 70, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 144, ya + 62, 24, 24, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 144, ya + 86, 24, 24, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 144, ya + 110, 24, 24, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 120, ya + 110, 24, 24, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 180, ya + 74, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 204, ya + 74, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 180, ya + 98, 24, 24, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 204, ya + 98, 24, 24, 2, 444, 32, 32);

                            // Moves the cursor below the three-line intro and the example row
                            // before the control lines.
                            ya += 152;

                            buf = "Select pieces with ";
                            // Each icon's x is the left margin plus the measured width of its text
                            // plus a few pixels, so the icon follows the text whatever the font's
                            // widths are.
                            length = text.getStringWidth(buf, 1.0f) + 12.0f;
                            text.drawString(GraphicsDevice, buf, p.X - 280, ya);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length, ya - 15, 48, 48, 320, 256, 96, 96);

                            float length2 = text.getStringWidth(" or ", 1.0f);
                            buf = " or ";
                            // The " or " text starts after the first 48-px icon, and the second
                            // icon is placed after both the icon and the measured width of " or ".
                            text.drawString(GraphicsDevice, buf, (int)(p.X - 280 + (int)((length + 48))), ya);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 48 + length2, ya - 15, 48, 48, 224, 256, 96, 96);

                            buf = "Rotate the camera with ";
                            length = text.getStringWidth(buf, 1.0f) + 16;
                            text.drawString(GraphicsDevice, buf, p.X - 280, ya + 52);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length, ya + 37, 48, 48, 416, 256, 96, 96);

                            buf = "Rotate pieces clockwise with: ";
                            length = text.getStringWidth(buf, 1.0f) + 24;
                            text.drawString(GraphicsDevice, buf, p.X - 280, ya + 96);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length, ya + 86, 32, 32, 256, 0, 64, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34, ya + 86, 32, 32, 447, 0, 64, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34 + 34, ya + 86, 64, 32, 383, 64, 128, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34 + 34 + 66, ya + 78, 32, 64, 256, 64, 64, 128);

                            // Adds 16 px of extra spacing before the counter-clockwise line, which
                            // uses the same icon layout as the clockwise line with different
                            // images.
                            ya += 16;

                            buf = "Rotate pieces counter-clockwise with: ";
                            length = text.getStringWidth(buf, 1.0f) + 28;
                            text.drawString(GraphicsDevice, buf, p.X - 280, ya + 128);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length, ya + 118, 32, 32, 320, 0, 64, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34, ya + 118, 32, 32, 384, 0, 64, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34 + 34, ya + 118, 64, 32, 383, 128, 128, 64);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 280 + length + 34 + 34 + 66, ya + 110, 32, 64, 320, 64, 64, 128);

                            break;

                        // The second page of instructions.
                        case 2:
                            ya = p.Y - 174;

                            // Page 2: two headings, each centred within its own 288-px half of the
                            // window (left half from p.X − 288, right half from p.X), each with a
                            // row of six 32-px piece images spaced 40 px apart.
                            text.drawString(GraphicsDevice, "Standard Pieces", (int)((288 - text.getStringWidth("Standard Pieces", 1.0f)) / 2) + p.X - 288, ya);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 252, ya + 21, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 212, ya + 21, 36, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 172, ya + 21, 70, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 132, ya + 21, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 92, ya + 21, 138, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 52, ya + 21, 172, 444, 32, 32);

                            text.drawString(GraphicsDevice, "Energy Pieces", (int)((288 - text.getStringWidth("Energy Pieces", 1.0f)) / 2) + p.X, ya);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 20, ya + 21, 240, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 60, ya + 21, 274, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 100, ya + 21, 308, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 140, ya + 21, 342, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 180, ya + 21, 376, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 220, ya + 21, 410, 444, 32, 32);

                            text.drawString(GraphicsDevice, "The energy pieces above may be matched with any\npiece of corresponding color. When any of the\nenergy pieces are removed, the piece across the\ncylinder gets destroyed by the energy piece.", p.X - 280, ya + 61);

                            // This heading is centred across the whole viewport, not a half, with
                            // its single piece image centred below it at p.X − 16.
                            text.drawString(GraphicsDevice, "Multi-Energized Piece",
                                (int)((width - text.getStringWidth("Multi-Energized Piece", 1.0f)) / 2), ya + 150);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 16, ya + 171, 206, 444, 32, 32);

                            text.drawString(GraphicsDevice, "Unlike the other energy pieces, the multi-energy piece\nis earned by removing 9 or more game pieces from\nthe cylinder at once. When the multi-energy piece is\nmatched with three or more pieces of any color, all\npieces of that color are removed from the cylinder!", p.X - 280, ya + 211);

                            break;

                        // The third page of instructions.
                        case 3:
                            // Page 3 is text only, with four paragraphs describing the game modes.
                            // It starts 14 px lower than the other pages.
                            ya = p.Y - 160;

                            text.drawString(GraphicsDevice, "In ENDLESS MODE, your goal is to earn as many\npoints as possible, while preventing the stacks of\npieces from reaching the top of the screen.", p.X - 280, ya);
                            text.drawString(GraphicsDevice, "When the blue bar above is empty, new pieces will\nfall into play. When a match is made, the orange\nbar grows. When full, the game will advance to the\nnext level. The number on the right represents level.", p.X - 280, ya + 62);

                            text.drawString(GraphicsDevice, "The object of PUZZLE MODE is to remove all pieces\nfrom the cylinder in a limited number of turns. Each\npuzzle is a predetermined set of pieces. New puzzles\nare unlocked by completing the previous puzzle.", p.X - 280, ya + 142);

                            text.drawString(GraphicsDevice, "RELAX MODE is designed for practice; you can learn\nhow to improve your scores and earn bonus points\nfor removing every game piece from the cylinder.", p.X - 280, ya + 222);

                            break;

                        // The fourth page of instructions.
                        case 4:
                            // Page 4: a before-and-after example of 16-px tiles left and right of
                            // a centred "to", followed by three paragraphs of tips.
                            ya = p.Y - 174;
                            text.drawString(GraphicsDevice, "Use RELAX MODE to learn how to match large groups\nof pieces. For example:", p.X - 280, ya);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 128, ya + 74, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 128, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 112, ya + 74, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 96, ya + 58, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 96, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 96, ya + 106, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 80, ya + 42, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 80, ya + 58, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 80, ya + 106, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 64, ya + 74, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 64, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 48, ya + 74, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 112, ya + 58, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 96, ya + 74, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 80, ya + 74, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X - 80, ya + 90, 16, 16, 2, 444, 32, 32);

                            // Centres "to" on the vertical centre line by subtracting half its
                            // measured width from p.X.
                            text.drawString(GraphicsDevice, "to", p.X - (int)(text.getStringWidth("to", 1.0f) / 2), ya + 72);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 32, ya + 74, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 32, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 48, ya + 74, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 64, ya + 42, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 64, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 64, ya + 106, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 80, ya + 42, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 80, ya + 58, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 80, ya + 106, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 96, ya + 74, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 96, ya + 90, 16, 16, 104, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 112, ya + 74, 16, 16, 104, 444, 32, 32);

                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 64, ya + 58, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 64, ya + 74, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 80, ya + 74, 16, 16, 2, 444, 32, 32);
                            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, p.X + 80, ya + 90, 16, 16, 2, 444, 32, 32);

                            text.drawString(GraphicsDevice, "Notice how one rotation will remove the red pieces &\nallow the green ones to fall into place to kill all 12.", p.X - 280, ya + 131);
                            text.drawString(GraphicsDevice, "Remember that you can shorten tall stacks by\nrotating on a side with no pieces. This can be\nuseful to get rid of tall stacks in endless\nmode, and save you from the red ring of death.", p.X - 280, ya + 175);
                            text.drawString(GraphicsDevice, "In multiplayer, match 5 or more pieces in a combo to\nattack opponents. The attack will increase the\nopponents danger bar, drastically with large combos.", p.X - 280, ya + 255);

                            break;

                        default:
                            // Any page number outside 1 to 4 draws a placeholder line, but the
                            // page indicator below is still drawn.
                            ya = p.Y - 174;
                            text.drawString(GraphicsDevice, "Invalid Page", p.X - 280, ya);
                            break;
                    }

                    // Current page data added on the bottom.
                    buf = "- " + howToPlayPage + " -";
                    // The page indicator, such as "- 2 -", is centred near the bottom of the
                    // window.
                    text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), p.Y + 166);
                    break;

                // This is the local leaderboards for the player.
                case 9:
                    // Draws the table for the current scores page. Page 1 is endless (player,
                    // level, score) and page 2 is relax (player, score); any other value draws
                    // only a placeholder heading.
                    switch (howToPlayPage)
                    {
                        case 1:
                            UIimage.drawWindow(GraphicsDevice, "High Scores", (float)(p.X - 240), (float)(p.Y - 224), 480, 448, Color.Black);
                            // Column headings at scale 1.5: Player left-aligned at p.X − 220,
                            // Level centred on p.X, and Score right-aligned so it ends at p.X +
                            // 220.
                            text.drawString(GraphicsDevice, "Player", p.X - 220, p.Y - 145, colors, 1.5f);
                            text.drawString(GraphicsDevice, "Level", p.X - (int)(text.getStringWidth("Level", 1.5f) / 2), p.Y - 145, colors, 1.5f);
                            text.drawString(GraphicsDevice, "Score", p.X + 220 - (int)text.getStringWidth("Score", 1.5f), p.Y - 145, colors, 1.5f);

                            // Show the endless leaders.
                            for (int i = 0; i < 10; i++)
                            {
                                // Ten rows 20 px apart starting at p.Y − 114, read by rank index 0
                                // to 9. The score is right-aligned by subtracting its measured
                                // width from the right edge, so numbers of different lengths still
                                // line up.
                                int level = GlobalVariables.GetEndlessLevel(i);
                                int score = GlobalVariables.GetEndlessScore(i);
                                buf = GlobalVariables.GetEndlessPlayer(i);
                                text.drawString(GraphicsDevice, buf, p.X - 220, p.Y - 114 + (i * (20)));
                                buf = "" + level;
                                text.drawString(GraphicsDevice, buf, p.X - (int)(text.getStringWidth(buf, 1.0f) / 2), p.Y - 114 + (i * (20)));
                                buf = "" + score;
                                text.drawString(GraphicsDevice, buf, p.X + (220) - (int)text.getStringWidth(buf, 1.0f), p.Y - 114 + (i * (20)));
                            }
                            text.drawString(GraphicsDevice, "Endless", (int)((width - text.getStringWidth("Endless", 1.0f)) / 2), p.Y - 175);
                            break;
                        case 2:
                            // The relax table has no level column, so its window is narrower (360
                            // px) and its columns sit at ±160 from centre.
                            UIimage.drawWindow(GraphicsDevice, "High Scores", (float)(p.X - 180), (float)(p.Y - 224), 360, 448, Color.Black);
                            text.drawString(GraphicsDevice, "Player", p.X - 160, p.Y - 145, colors, 1.5f);
                            text.drawString(GraphicsDevice, "Score", p.X + 160 - (int)text.getStringWidth("Score", 1.5f), p.Y - 145, colors, 1.5f);

                            // Show the relax mode scores to a player.
                            for (int i = 0; i < 10; i++)
                            {
                                int score = GlobalVariables.GetRelaxScoreAt(i);
                                buf = GlobalVariables.GetRelaxPlayer(i);
                                text.drawString(GraphicsDevice, buf, p.X - 160, p.Y - 114 + (i * (20)));
                                buf = "" + score;
                                text.drawString(GraphicsDevice, buf, p.X + (160) - (int)text.getStringWidth(buf, 1.0f), p.Y - 114 + (i * 20));
                            }
                            text.drawString(GraphicsDevice, "Relax", (int)((width - text.getStringWidth("Relax", 1.0f)) / 2), p.Y - 175);
                            break;
                        default:
                            text.drawString(GraphicsDevice, "Invalid", (int)((width - text.getStringWidth("Invalid", 1.0f)) / 2), p.Y - 175);
                            break;
                    }
                    break;

                // This is the achievements window.
                case 8:
                    // Boxes are split into two columns. Indices below half the title count go in
                    // the left column at p.X − 320 and the rest in the right column at p.X. With
                    // 12 titles each column holds 6 rows 48 px apart, starting at p.Y − 144. With
                    // an odd count, the right column gets the extra box.
                    int achievementWidth = Achievements.titles.Length / 2;
                    UIimage.drawWindow(GraphicsDevice, "Accolades", (float)(p.X - 328), (float)(p.Y - 166), 656, 332, Color.Black);

                    // Draw the achievement boxes on both sides of the menu window.
                    for (int i = 0; i < Achievements.titles.Length; i++)
                    {
                        // Both columns start at the same y, centred on achievementWidth rows. The
                        // right column restarts its row count by subtracting achievementWidth from
                        // i.
                        if (i < achievementWidth)
                        {
                            Achievements.DrawAchievementBox(GraphicsDevice, i, p.X - 320, p.Y - (achievementWidth * 48) / 2 + i * 48);
                        }
                        else
                        {
                            Achievements.DrawAchievementBox(GraphicsDevice, i, p.X, p.Y - (achievementWidth * 48) / 2 + (i - achievementWidth) * 48);
                        }
                    }
                    break;

                // This is the credits window.
                case 10:
                    UIimage.drawWindow(GraphicsDevice, "Bright Hare Games", (float)(p.X - 160), (float)(p.Y - 196), 320, 432, Color.Black);
                    buf = "Design and Programming:\nAlex Morgan\n\nAdditional Programming:\nSam Taylor\n\nModeling and Texturing:\nJordan Lee\n\nMusic and Sound:\nCasey Morgan\n\nSpecial Thanks:\nRobin Hayes\nDana Hayes\nJamie Reed\nPat Quinn";
                    // The credits are stored as one newline-separated string, split here so each
                    // line can be centred on its own; lines are 18 px apart starting at p.Y − 140.
                    String[] lines = buf.Split('\n');
                    for (int i = 0; i < lines.Length; i++)
                    {
                        text.drawString(GraphicsDevice, lines[i], (int)((width - text.getStringWidth(lines[i], 1.0f)) / 2), p.Y - 140 + (18 * i));
                    }
                    break;

                // This is the options menu.
                case 11:
                    // The options screen draws only its window here. Its sliders and checkboxes
                    // are elements and are drawn in the element pass below.
                    UIimage.drawWindow(GraphicsDevice, "Options", p.X - 144, p.Y - 130, 288, 260, Color.Black);
                    break;

                // This is the multiplayer lobby menu.
                case 12:
                    // Each lobby row is a 400×100 window, blue when the slot has joined and red
                    // otherwise. Names come from the signed-in profile or fall back to Anonymous.
                    Color c2 = new Color(0, 110, 255);
                    int vpos = 0;
                    int freePlayers = 0;
                    if (Guide.IsTrialMode)
                    {
                        UIimage.drawWindow(GraphicsDevice, "Multiplayer Lobby", (float)(p.X - 220), (float)(140), 440, 400, Color.Black);
                        vpos = 0;

                        // Add all willplay players.
                        for (int i = 0; i < 4; i++)
                        {
                            // Trial rows are packed: vpos advances only for joined slots that
                            // still have a controller or profile, so row k is at y = 101 × k + 90.
                            if (GamePad.GetState((PlayerIndex)i).IsConnected ||
                                Gamer.SignedInGamers[(PlayerIndex)i] != null)
                            {
                                if (StateManager.willPlay[i])
                                {
                                    vpos++;
                                    String str = "";
                                    if (Gamer.SignedInGamers[(PlayerIndex)i] != null)
                                    {
                                        str = Gamer.SignedInGamers[(PlayerIndex)i].Gamertag;
                                    }
                                    else
                                    {
                                        str = "Anonymous";
                                    }

                                    UIimage.drawWindow(GraphicsDevice, str, (float)(p.X - 200), (float)(101 * vpos + 90), 400, 100, c2);
                                    text.drawString(GraphicsDevice, "Ready", (int)((width - text.getStringWidth("Ready", 1.5f)) / 2) - 111, 102 * vpos + 140, colors, 1.5f);
                                }
                            }
                        }

                        // Add extra buttons for joins.
                        if (vpos < 2)
                        {
                            // If fewer than two rows were drawn, one join row is drawn at the
                            // second-row position. With no one joined, the first row position
                            // stays empty.
                            vpos = 2;
                            UIimage.drawWindow(GraphicsDevice, "", (float)(p.X - 200), (float)(101 * vpos + 90), 400, 100, Color.Red);
                            text.drawString(GraphicsDevice, "Press A to Join", (int)((width - text.getStringWidth("Press A to Join", 1.5f)) / 2), 102 * vpos + 140, colors, 1.5f);
                        }

                        buf = "Play with up to 4 players";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), AssetManager.defaultViewport.Height - 290);
                        buf = "in the full version!";
                        text.drawString(GraphicsDevice, buf, (int)((width - text.getStringWidth(buf, 1.0f)) / 2), AssetManager.defaultViewport.Height - 272);
                    }
                    else
                    {
                        // The full version draws one row per connected or signed-in slot, in slot
                        // order. These are the same slots that SetupMultiplayerSelect counts when
                        // placing Remove buttons, so the rows and buttons stay aligned.
                        UIimage.drawWindow(GraphicsDevice, "Multiplayer Lobby", (float)(p.X - 220), (float)(50), 440, 580, Color.Black);
                        vpos = 0;

                        // Add the players.
                        for (int i = 0; i < 4; i++)
                        {
                            // Background is available.
                            if(GamePad.GetState((PlayerIndex)i).IsConnected ||
                                Gamer.SignedInGamers[(PlayerIndex)i] != null)
                            {
                                String str = "";
                                if (Gamer.SignedInGamers[(PlayerIndex)i] != null)
                                {
                                    str = Gamer.SignedInGamers[(PlayerIndex)i].Gamertag;
                                }
                                else
                                {
                                    str = "Anonymous";
                                }

                                // A joined slot shows Ready. An unjoined slot shows "Press A to
                                // Join" if its pad is connected, or "Connect Controller" if only a
                                // profile is signed in.
                                if (StateManager.willPlay[i])
                                { 
                                    UIimage.drawWindow(GraphicsDevice, str, (float)(p.X - 200), (float)(101 * (vpos + 1)), 400, 100, c2);
                                    text.drawString(GraphicsDevice, "Ready", (int)((width - text.getStringWidth("Ready", 1.5f)) / 2) - 111, 102 * (vpos + 1) + 50, colors, 1.5f);
                                }
                                else
                                {
                                    UIimage.drawWindow(GraphicsDevice, str, (float)(p.X - 200), (float)(101 * (vpos + 1)), 400, 100, Color.Red);
                                    if (GamePad.GetState((PlayerIndex)i).IsConnected)
                                    {
                                        text.drawString(GraphicsDevice, "Press A to Join", (int)((width - text.getStringWidth("Press A to Join", 1.5f)) / 2), 102 * (vpos + 1) + 50, colors, 1.5f);
                                    }
                                    else
                                    {
                                        text.drawString(GraphicsDevice, "Connect Controller", (int)((width - text.getStringWidth("Connect Controller", 1.5f)) / 2), 102 * (vpos + 1) + 50, colors, 1.5f);
                                    }
                                }

                                vpos++;
                            }
                            else if (!GamePad.GetState((PlayerIndex)i).IsConnected)
                            {
                                // Counts slots with neither a connected pad nor a signed-in
                                // profile. Each adds an empty "Connect Controller" row after the
                                // occupied rows, so normally four rows are drawn in total.
                                freePlayers++;
                            }
                        }

                        // The empty rows continue the same vpos sequence, placing them directly
                        // below the occupied rows.
                        for (int i = 0; i < freePlayers; i++)
                        {
                            UIimage.drawWindow(GraphicsDevice, "", (float)(p.X - 200), (float)(101 * (vpos + 1)), 400, 100, Color.Red);
                            text.drawString(GraphicsDevice, "Connect Controller", (int)((width - text.getStringWidth("Connect Controller", 1.5f)) / 2), 102 * (vpos + 1) + 50, colors, 1.5f);
                            vpos++;
                        }
                    }
                    break;
            }

            // Draw the actual buttons on top.
            for (int i = 0; i < menuElements.Count; i++)
            {
                // Draws each element in one state only, in this order of priority: pressed,
                // selected, checked, disabled, normal. A selected or checked element is therefore
                // drawn in that state even when it is also disabled.
                if (menuElements.ElementAt(i).bIsDown)
                {
                    menuElements.ElementAt(i).drawDown(GraphicsDevice);
                }
                else if (menuElements.ElementAt(i).bIsSelected)
                {
                    // Overrides a disabled element state.
                    menuElements.ElementAt(i).drawSelected(GraphicsDevice);
                }
                else if (menuElements.ElementAt(i).bIsChecked)
                {
                    menuElements.ElementAt(i).drawChecked(GraphicsDevice);
                }
                else if (menuElements.ElementAt(i).bIsDisabled)
                {
                    menuElements.ElementAt(i).drawDisabled(GraphicsDevice);
                }
                else
                {
                    menuElements.ElementAt(i).draw(GraphicsDevice);
                }
            }

            // Draw the local popup.
            DrawPopup(GraphicsDevice);
        }

        // Swap up the main playerindex when multiple players are mixed.
        public void swapMainPlayer(int player)
        {
            // Makes the given slot the only one taking part and the first controlling player.
            // Single-player starts (actions 23, 25, 26) call this first so the player who pressed
            // Start is the one who plays.
            PlayerIndex p = (PlayerIndex)player;
            StateManager.controllingPlayers[0] = p;

            for (int i = 0; i < 4; i++)
            {
                if (i == player)
                {
                    StateManager.willPlay[i] = true;
                }
                else
                {
                    StateManager.willPlay[i] = false;
                }
            }
        }

        // handle mode actions.
        public override void doAction(int action, int player)
        {
            // Handles an action code for the given player slot. Most codes just switch
            // StateManager's mode. Others change the lobby's willPlay flags, the level or page
            // selection, or the option settings, and several of those depend on the current Type
            // and on fixed element indices.
            switch (action)
            {
                case 0:                                             // No action.
                    break;
                case 1:                                             // Leave the attract mode and load the player's saved values.
                    // The player argument is used as an index into controllingPlayers, and the
                    // saved values are loaded for the controller stored there.
                    GlobalVariables.InitializeValues(StateManager.controllingPlayers[player]);
                    StateManager.SetMode(8);
                    break;
                case 46:                                            // Add a new player in a multiplayer lobby.
                    // Trial allows at most two joined slots: the count is taken first and the join
                    // is ignored at two or more. Either way, a successful join rebuilds the lobby
                    // so Remove buttons and focus reflect the new set.
                    if (Guide.IsTrialMode)
                    {
                        int activePlayers = 0;

                        for (int i = 0; i < 4; i++)
                        {
                            if (StateManager.willPlay[i])
                            {
                                activePlayers++;
                            }
                        }

                        // Can't add more than two in trial mode.
                        if (activePlayers < 2)
                        {
                            StateManager.willPlay[player] = true;
                            SetupMultiplayerSelect();
                        }
                    }
                    else
                    {
                        StateManager.willPlay[player] = true;
                        SetupMultiplayerSelect();
                    }
                    break;
                case 47:                                            // Remove a player from the multiplayer lobby.
                    // Cases 47 to 50 each clear one fixed slot, matching the action numbers that
                    // SetupMultiplayerSelect gives each slot's Remove button. Rebuilding
                    // afterwards repositions the remaining buttons, and if no one is left, the
                    // rebuild calls action 6.
                    StateManager.willPlay[0] = false;
                    SetupMultiplayerSelect();
                    break;
                case 48:
                    StateManager.willPlay[1] = false;
                    SetupMultiplayerSelect();
                    break;
                case 49:
                    StateManager.willPlay[2] = false;
                    SetupMultiplayerSelect();
                    break;
                case 50:
                    StateManager.willPlay[3] = false;
                    SetupMultiplayerSelect();
                    break;
                case 43:                                            // Open the marketplace for purchases.
                    // If no profile is signed in on this slot, SignedInGamers returns null and
                    // reading IsSignedInToLive throws. The catch turns that, or any failure in
                    // ShowMarketplace, into the same two-second sign-in popup.
                    try
                    {
                        // The player needs to be in live to purchase.
                        if (Gamer.SignedInGamers[(PlayerIndex)player].IsSignedInToLive)
                        {
                            Guide.ShowMarketplace((PlayerIndex)player);
                        }
                        else
                        {
                            SetPopup(2, "Please sign in to xbox live to purchase.");
                        }
                    }
                    catch
                    {
                        SetPopup(2, "Please sign in to xbox live to purchase.");
                    }
                    break;

                case 51:                                            // Leave the game in progress for the main menu.
                    // The game type is reset before the main menu is rebuilt, since SetupMainMenu
                    // chooses its button list from StateManager.IsGameInProgress().
                    StateManager.SetGameType(0);
                    SetupMainMenu();
                    break;
                case 13:                                            // Resume the game in progress.
                    // Game type 3 restores the player count the game was started with; any other
                    // type resumes with one player. The viewports are reset to that count before
                    // the music resumes and the mode changes.
                    if (StateManager.GetGameType() != 3)
                    {
                        AssetManager.activePlayers = 1;
                    }
                    else
                    {
                        AssetManager.activePlayers = AssetManager.currentGamePlayers;
                    }
                    AssetManager.ResetViewports(AssetManager.activePlayers);
                    AssetManager.resumeMusic();
                    StateManager.SetMode(5);
                    break;
                // The cases below up to case 7 map one action code directly to one mode number,
                // with no other side effects.
                case 2:
                    StateManager.SetMode(20);
                    break;
                case 3:
                    StateManager.SetMode(6);
                    break;
                case 4:
                    StateManager.SetMode(7);
                    break;
                case 5:
                    StateManager.SetMode(10);
                    break;
                case 6:
                    StateManager.SetMode(11);
                    break;
                case 39:
                    StateManager.SetMode(14);
                    break;
                case 10:
                    StateManager.SetMode(16);
                    break;
                case 9:
                    StateManager.SetMode(15);
                    break;
                case 12:
                    StateManager.SetMode(19);
                    break;
                case 8:
                    StateManager.SetMode(13);
                    break;
                case 11:
                    StateManager.SetMode(18);
                    break;
                case 7:
                    StateManager.SetMode(12);
                    break;

                case 17:                                            // Start the multiplayer game.
                    // The multiplayer menu's Start leaves only the pressing slot marked to play
                    // before changing mode.
                    for (int i = 0; i < 4; i++)
                    {
                        StateManager.willPlay[i] = false;
                    }
                    StateManager.willPlay[player] = true;
                    StateManager.SetMode(3);
                    break;

                case 24:                                            // Start the multi lobby game.
                    // Makes sure to have at least 2 players.
                    int numPlaying = 0;

                    // Counts joined slots, so the lobby cannot start with fewer than two. With one
                    // joined player, the popup asks for another and the mode stays the same.
                    for (int i = 0; i < 4; i++)
                    {
                        if (StateManager.willPlay[i])
                        {
                            numPlaying++;
                        }
                    }

                    if (numPlaying > 1)
                    {
                        StateManager.SetMode(22);
                    }
                    else
                    {
                        SetPopup(2f, "Please add a another player to play.");
                    }

                    break;                    

                case 23:                                            // Start the endless game.
                    // swapMainPlayer runs before the mode change so the mode being entered sees
                    // the pressing player as the only participant and as controllingPlayers[0].
                    swapMainPlayer(player);
                    StateManager.SetMode(21);
                    break;
                case 25:                                            // Start the puzzle game.
                    swapMainPlayer(player);
                    StateManager.SetMode(23);
                    break;
                case 26:                                            // Start the relax game.
                    swapMainPlayer(player);
                    StateManager.SetMode(24);
                    break;
                case 29:
                    StateManager.SetMode(25);
                    break;
                case 30:
                    StateManager.SetMode(27);
                    break;
                case 42:                                            // Go back to the right menu.
                    StateManager.SetMode(8);
                    break;
                case 52:                                            // Close the game.
                    StateManager.SetMode(30);
                    break;
                case 14:                                            // Change the sound volume in the options menu.
                    // Reads the slider at index 1 of the options layout, stores the value, and
                    // then applies the stored value to the audio system. Any adjustment made when
                    // storing is therefore what gets heard.
                    GlobalVariables.SetSoundVolume(menuElements.ElementAt(1).sliderPos);
                    AssetManager.SetSoundVolume(GlobalVariables.GetSoundVolume());
                    break;
                case 15:                                            // Change the music volume in the options menu.
                    // The music slider runs at twice the stored scale, so its position is halved
                    // before saving, the reverse of the doubling in SetupOptionsMenu.
                    GlobalVariables.SetMusicVolume(menuElements.ElementAt(2).sliderPos / 2);
                    AssetManager.SetMusicVolume(GlobalVariables.GetMusicVolume());
                    break;
                case 19:                                            // Turn on sound at the options menu.
                    // The checkbox at index 3 has already been toggled by the time this runs; its
                    // state is stored, and the sound slider at index 1 is enabled or disabled to
                    // match.
                    GlobalVariables.SetSound(menuElements.ElementAt(3).bIsChecked);

                    // Disable the volume slider if the sounds are off.
                    if (menuElements.ElementAt(3).bIsChecked)
                    {
                        menuElements.ElementAt(1).bIsDisabled = false;
                    }
                    else
                    {
                        menuElements.ElementAt(1).bIsDisabled = true;
                    }
                    break;
                case 20:                                            // Turn on the music at the options menu.
                    GlobalVariables.SetMusic(menuElements.ElementAt(4).bIsChecked);
                    // playMusic is called after the new setting is stored, whether music was
                    // turned on or off, so playback follows the value just saved.
                    AssetManager.playMusic();

                    // Disable the volume sider if the music is off.
                    if (menuElements.ElementAt(4).bIsChecked)
                    {
                        menuElements.ElementAt(2).bIsDisabled = false;
                    }
                    else
                    {
                        menuElements.ElementAt(2).bIsDisabled = true;
                    }
                    break;
                case 31:                                            // Rotate the background right.
                    // Background rotation is ignored while the drop speed is above zero, matching
                    // the buttons update disables in that case. The background moves to its next
                    // point out of six, with 150 as the third argument.
                    if (AssetManager.GetSpeed(0) == 0)
                    {
                        AssetManager.SetDestination(0, (AssetManager.GetCurrentBackgroundPoint(0) + 1) % 6, 150.0f);
                    }
                    break;
                case 32:                                            // Rotate the background left.
                    if (AssetManager.GetSpeed(0) == 0)
                    {
                        // Adding 5 modulo 6 steps back one point without going negative: from
                        // point 0 it goes to 5, and from point 3 to 2.
                        AssetManager.SetDestination(0, (AssetManager.GetCurrentBackgroundPoint(0) + 5) % 6, 150.0f);
                    }
                    break;
                case 33:                                            // Change the level selection up by one.
                    // Index 4 (up) and index 6 (last) are the forward buttons, and 5 (down) and 7
                    // (first) the backward ones, on every screen that sends this action. Stepping
                    // forward always enables the backward pair.
                    switch (Type)
                    {
                        // This is the endless mode selection.
                        case 3:
                            // Stops at the last level reached. With a maximum of 4, levelToPlay 3
                            // becomes 4, and the forward buttons are then disabled because it
                            // equals the maximum.
                            if (levelToPlay != GlobalVariables.GetLastEndlessLevelReached())
                            {
                                levelToPlay++;
                            }

                            // Disable the forward buttons when the player hits their max level.
                            if (levelToPlay == GlobalVariables.GetLastEndlessLevelReached())
                            {
                                menuElements.ElementAt(4).bIsDisabled = true;
                                menuElements.ElementAt(6).bIsDisabled = true;
                            }

                            // Enable the back buttons.
                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;

                            break;

                        // This is the multiplayer mode selection.
                        case 4:
                            // Drop speed is capped at 10. Pressing at 9 gives 10 and disables
                            // Faster and Fastest.
                            if (levelToPlay < 10)
                            {
                                levelToPlay++;
                            }

                            if (levelToPlay == 10)
                            {
                                menuElements.ElementAt(4).bIsDisabled = true;
                                menuElements.ElementAt(6).bIsDisabled = true;
                            }

                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;

                            break;

                        // This is the puzzle mode selection.
                        case 5:
                            // The same rule as endless, bounded by the last puzzle reached.
                            if (levelToPlay != GlobalVariables.GetLastPuzzleReached())
                            {
                                levelToPlay++;
                            }

                            if (levelToPlay == GlobalVariables.GetLastPuzzleReached())
                            {
                                menuElements.ElementAt(4).bIsDisabled = true;
                                menuElements.ElementAt(6).bIsDisabled = true;
                            }

                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;

                            break;
                    }
                    break;
                case 35:                                            // Change the level selection down by one.
                    // Shared by all three selection screens with no Type check, since they all
                    // keep the backward buttons at indices 5 and 7 and the forward buttons at 4
                    // and 6. It stops at 1 and always re-enables the forward pair.
                    if (levelToPlay != 1)
                    {
                        levelToPlay--;
                    }

                    if (levelToPlay == 1)
                    {
                        menuElements.ElementAt(5).bIsDisabled = true;
                        menuElements.ElementAt(7).bIsDisabled = true;
                    }

                    menuElements.ElementAt(4).bIsDisabled = false;
                    menuElements.ElementAt(6).bIsDisabled = false;

                    break;
                case 34:                                            // Go to the last selectable level.
                    switch (Type)
                    {
                        // This is the endless mode selection.
                        case 3:
                            // Jumps straight to the maximum, so the forward pair is disabled and
                            // the backward pair enabled.
                            levelToPlay = GlobalVariables.GetLastEndlessLevelReached();

                            menuElements.ElementAt(4).bIsDisabled = true;
                            menuElements.ElementAt(6).bIsDisabled = true;

                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;
                            break;

                        // This is the multiplayer mode selection.
                        case 4:
                            // The multiplayer maximum is the fixed speed cap of 10, not a saved
                            // value.
                            levelToPlay = 10;

                            menuElements.ElementAt(4).bIsDisabled = true;
                            menuElements.ElementAt(6).bIsDisabled = true;

                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;

                            break;

                        // This is the puzzle mode selection.
                        case 5:
                            levelToPlay = GlobalVariables.GetLastPuzzleReached();

                            menuElements.ElementAt(4).bIsDisabled = true;
                            menuElements.ElementAt(6).bIsDisabled = true;

                            menuElements.ElementAt(5).bIsDisabled = false;
                            menuElements.ElementAt(7).bIsDisabled = false;

                            break;
                    }
                    break;
                case 36:                                            // Go to level 1.
                    // Jumps to the minimum for any selection screen, disabling the backward pair
                    // and enabling the forward pair.
                    levelToPlay = 1;

                    menuElements.ElementAt(5).bIsDisabled = true;
                    menuElements.ElementAt(7).bIsDisabled = true;

                    menuElements.ElementAt(4).bIsDisabled = false;
                    menuElements.ElementAt(6).bIsDisabled = false;

                    break;

                // This is the how to play screen.
                case 37:                                            // Go to the next help page.
                    // On how-to-play (Type 7), Next advances up to page 4, disables itself at page
                    // 4 and always re-enables Prev. On the scores screen (Type 9), the page cycles
                    // 1 → 2 → 1 and the buttons are rebuilt for the new page.
                    switch (Type)
                    {
                        // These are the basics on playing the game.
                        case 7:
                            if (howToPlayPage < 4)
                            {
                                howToPlayPage++;
                            }

                            if (howToPlayPage == 4)
                            {
                                menuElements.ElementAt(2).bIsDisabled = true;
                            }

                            menuElements.ElementAt(1).bIsDisabled = false;

                            break;

                        // These are the leader boards for the player.
                        case 9:
                            // Wraps from page 2 back to 1, so the single page button always
                            // alternates between the two tables.
                            if (howToPlayPage < 2)
                            {
                                howToPlayPage++;
                            }
                            else
                            {
                                howToPlayPage = 1;
                            }

                            SetupLeaderBoardsMenu();

                            break;
                    }
                    break;
                case 38:                                            // Back a page.
                    switch (Type)
                    {
                        // Type 8 accepts this action but does nothing with it.
                        case 8:
                            break;

                        case 7:
                            // Steps back to no lower than page 1, disables Prev at page 1 and
                            // always re-enables Next, keeping the pair consistent with the page.
                            if (howToPlayPage > 1)
                            {
                                howToPlayPage--;
                            }

                            if (howToPlayPage == 1)
                            {
                                menuElements.ElementAt(1).bIsDisabled = true;
                            }

                            menuElements.ElementAt(2).bIsDisabled = false;

                            break;

                        case 9:
                            // On the scores screen, going back from page 1 wraps to page 2. Only
                            // the page number changes here; the buttons are not rebuilt.
                            if (howToPlayPage > 1)
                            {
                                howToPlayPage--;
                            }
                            else
                            {
                                howToPlayPage = 2;
                            }

                            break;
                    }
                    break;
            }
        }
    }
}
