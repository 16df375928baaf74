/*
 * Turns gamepad polling into menu actions for up to four controllers, and holds the mode and
 * game-type numbers the rest of the game reads. Each frame a caller passes the active Mode, its
 * UIelement list and a player to CheckInput. That either hands off to checkAttractMode or moves
 * the selected and held flags across the elements, then forwards a finished press to
 * Mode.doAction. Buttons act on release: a press arms a per-button, per-gamepad timer at 0.2, and
 * the first released frame that still sees exactly 0.2 fires the action. Each released frame then
 * lowers the timer until a new press is accepted. All timers and player tables are static arrays
 * indexed by PlayerIndex, so every mode and every call shares them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Cylinder{
    public static class StateManager
    {
        /// <summary>
        /// Sets Guide.SimulateTrialMode, so Guide.IsTrialMode reads true for the rest of this run.
        /// </summary>
        public static void SimulateTrial()
        {
            Guide.SimulateTrialMode = true;
        }

        /// <summary>
        /// Current mode number; starts at 0, changes only through SetMode and is read through
        /// GetMode.
        /// </summary>
        private static int currentMode = 0;

        /// <summary>
        /// Modes entered from outside the menus. A storage failure goes back to the attract
        /// screen, so the next press asks for storage again.
        /// </summary>
        public static class States
        {
            /// <summary>
            /// Resolves to the attract-mode state constant, so switching to MESSAGE lands in the
            /// same state as attract mode.
            /// </summary>
            public const int MESSAGE = (int)Definitions.States.kStateAttractMode;
        }
        
        /// <summary>
        /// Handles the attract screen, where each listed button and both triggers send action 1 to
        /// the mode on release. Worked case with fAnimRate 0.05: a press sets the Start timer to
        /// 0.2. The first released frame sees 0.2, fires, then lowers it to 0.15. About three more
        /// released frames take it to zero or below, after which a new press is armed.
        /// </summary>
        public static void checkAttractMode(Mode gameMode, int player, float fAnimRate)
        {
            // player is used both as the PlayerIndex and as the index into the four-entry timer
            // arrays, so it must be 0 to 3.
            GamePadState padState = GamePad.GetState((PlayerIndex)player);
            //start
            if (padState.Buttons.Start == ButtonState.Pressed && startRepeat[player] <= 0.0f)
                startRepeat[player] = 0.2f;
            // Exact float comparison holds because the timer is assigned 0.2f and is not changed
            // while the button stays pressed. The decrement below runs only on release and after
            // this test, so the action fires once per press.
            if (padState.Buttons.Start == ButtonState.Released && startRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            // Keeps draining while released, even below zero; the press test uses <= 0, so any
            // negative value still arms the next press.
            if (padState.Buttons.Start == ButtonState.Released)
                startRepeat[player] -= fAnimRate;

            //a
            if (padState.Buttons.A == ButtonState.Pressed && ARepeat[player] <= 0.0f)
                ARepeat[player] = 0.2f;
            if (padState.Buttons.A == ButtonState.Released && ARepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.A == ButtonState.Released)
                ARepeat[player] -= fAnimRate;

            //b
            if (padState.Buttons.B == ButtonState.Pressed && BRepeat[player] <= 0.0f)
                BRepeat[player] = 0.2f;
            if (padState.Buttons.B == ButtonState.Released && BRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.B == ButtonState.Released)
                BRepeat[player] -= fAnimRate;

            //x
            if (padState.Buttons.X == ButtonState.Pressed && XRepeat[player] <= 0.0f)
                XRepeat[player] = 0.2f;
            if (padState.Buttons.X == ButtonState.Released && XRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.X == ButtonState.Released)
                XRepeat[player] -= fAnimRate;

            //y
            if (padState.Buttons.Y == ButtonState.Pressed && YRepeat[player] <= 0.0f)
                YRepeat[player] = 0.2f;
            if (padState.Buttons.Y == ButtonState.Released && YRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.Y == ButtonState.Released)
                YRepeat[player] -= fAnimRate;

            //back
            if (padState.Buttons.Back == ButtonState.Pressed && backRepeat[player] <= 0.0f)
                backRepeat[player] = 0.2f;
            if (padState.Buttons.Back == ButtonState.Released && backRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.Back == ButtonState.Released)
                backRepeat[player] -= fAnimRate;

            //left shoulder
            if (padState.Buttons.LeftShoulder == ButtonState.Pressed && leftShoulderRepeat[player] <= 0.0f)
                leftShoulderRepeat[player] = 0.2f;
            if (padState.Buttons.LeftShoulder == ButtonState.Released && leftShoulderRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.LeftShoulder == ButtonState.Released)
                leftShoulderRepeat[player] -= fAnimRate;

            //right shoulder
            if (padState.Buttons.RightShoulder == ButtonState.Pressed && rightShoulderRepeat[player] <= 0.0f)
                rightShoulderRepeat[player] = 0.2f;
            if (padState.Buttons.RightShoulder == ButtonState.Released && rightShoulderRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.RightShoulder == ButtonState.Released)
                rightShoulderRepeat[player] -= fAnimRate;

            //leftStick
            if (padState.Buttons.LeftStick == ButtonState.Pressed && leftStickRepeat[player] <= 0.0f)
                leftStickRepeat[player] = 0.2f;
            if (padState.Buttons.LeftStick == ButtonState.Released && leftStickRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.LeftStick == ButtonState.Released)
                leftStickRepeat[player] -= fAnimRate;

            //rightStick
            if (padState.Buttons.RightStick == ButtonState.Pressed && rightStickRepeat[player] <= 0.0f)
                rightStickRepeat[player] = 0.2f;
            if (padState.Buttons.RightStick == ButtonState.Released && rightStickRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Buttons.RightStick == ButtonState.Released)
                rightStickRepeat[player] -= fAnimRate;

            //leftTrigger
            if (padState.Triggers.Left >= 0.2f && leftTriggerRepeat[player] <= 0.0f)
                leftTriggerRepeat[player] = 0.2f;
            // Triggers are analog, so a pull of 0.2 or more counts as pressed and anything lower
            // as released; the timer logic is otherwise the same as for buttons.
            if (padState.Triggers.Left < 0.2f && leftTriggerRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Triggers.Left < 0.2f)
                leftTriggerRepeat[player] -= fAnimRate;

            //rightTrigger
            if (padState.Triggers.Right >= 0.2f && rightTriggerRepeat[player] <= 0.0f)
                rightTriggerRepeat[player] = 0.2f;
            if (padState.Triggers.Right < 0.2f && rightTriggerRepeat[player] == 0.2f)
                gameMode.doAction(1, player);

            if (padState.Triggers.Right < 0.2f)
                rightTriggerRepeat[player] -= fAnimRate;
        }

        /// <summary>
        /// Clears both flags on every element, leaving nothing selected; CheckInput then selects
        /// the first element on its next call.
        /// </summary>
        public static void unselectUIElements(List<UIelement> menuElements)
        {
            foreach (UIelement el in menuElements)
            {
                el.bIsDown = false;
                el.bIsSelected = false;
            }
        }

        public static int GetMode()
        {
            return currentMode;
        }

        /// <summary>
        /// Stops rumble on the first activePlayers entries of controllingPlayers before switching,
        /// so those controllers are not left vibrating across a mode change.
        /// </summary>
        public static void SetMode(int mode)
        {
            for (int i = 0; i < AssetManager.activePlayers; i++)
            {
                GamePad.SetVibration(controllingPlayers[i], 0.0f, 0.0f);//disable vibration, in case something bad happens while it is on.
            }
            currentMode = mode;
        }

        /// <summary>
        /// Maps a player slot to its gamepad through controllingPlayers; the timers used afterward
        /// are indexed by that gamepad's PlayerIndex, not by the slot.
        /// </summary>
        public static void CheckInput(Mode gameMode, List<UIelement> menuElements, int player, float fAnimRate)
        {
            CheckInput(gameMode, menuElements, controllingPlayers[player], fAnimRate);
        }

        /// <summary>
        /// Menu navigation for one gamepad. Outside attract mode menuElements must be non-empty,
        /// since ElementAt(0) and ElementAt(nSelectedPos) throw on an empty list. Start, A and B
        /// arm on press and act on release like checkAttractMode, but a press is taken only while
        /// no element is held. The D-pad or left stick moves the selection to the nearest element
        /// in that direction.
        /// </summary>
        public static void CheckInput(Mode gameMode, List<UIelement> menuElements, PlayerIndex player_index, float fAnimRate)
        {
            int player = (int)player_index;

            if (gameMode.Type == Mode.attract)
                checkAttractMode(gameMode, player, fAnimRate);
            else
            {
                // nDown counts elements currently held; nSelectedPos ends at the last selected
                // element's index, or stays -1 until fixed below.
                int nSelected = 0;
                int nDown = 0;
                int nSelectedPos = -1;

                GamePadState padState = GamePad.GetState(player_index);
                for (int i = 0; i < menuElements.Count; i++)//check up and down
                {
                    if (menuElements.ElementAt(i).bIsDown)//check up and down
                        nDown++;
                    if (menuElements.ElementAt(i).bIsSelected)//check for selected
                    {
                        nSelected++;
                        // With more than one element selected, the one found earlier is cleared,
                        // so the highest index stays selected. With flags on elements 1 and 3,
                        // element 1 is cleared and nSelectedPos ends at 3.
                        if (nSelected > 1)//if we reach more than 1 selected, we only want the highest to stay selected
                            menuElements.ElementAt(nSelectedPos).bIsSelected = false;
                        nSelectedPos = i;
                    }
                }

                // After this nSelectedPos is a valid index, which every later ElementAt call
                // relies on.
                if (nSelected == 0) //if nothing is selected, we want the top-left to be selected
                {
                    menuElements.ElementAt(0).bIsSelected = true;
                    nSelectedPos = 0;
                }

                //if not down, decrease repeat action
                if (nDown == 0)
                {
                    // Directional timers drain only while nothing is held, so the selection cannot
                    // move during a press, and a held direction repeats each time its timer
                    // reaches zero again.
                    leftRepeat[player] -= fAnimRate;
                    rightRepeat[player] -= fAnimRate;
                    upRepeat[player] -= fAnimRate;
                    downRepeat[player] -= fAnimRate;
                }

                //start/pause
                if (padState.Buttons.Start == ButtonState.Pressed && startRepeat[player] <= 0.0f && nDown == 0)
                {
                    // Start jumps the selection to a resume or start element and marks it held;
                    // the action itself waits for release.
                    startRepeat[player] = 0.2f;
                    foreach (UIelement el in menuElements)
                    {
                        if (el.name == UIelement.ACTION.name(UIelement.ACTION.RESUME_GAME) || el.name == UIelement.ACTION.name(UIelement.ACTION.START))
                        {
                            // On the multiplayer intro only players marked in willPlay may use it;
                            // others get a two-second popup, set once for each matching element.
                            if (gameMode.Type != Mode.multi_intro || (willPlay[player] && gameMode.Type == Mode.multi_intro))
                            {
                                GamePadState padStateP = GamePad.GetState(player_index);
                                if (padStateP.IsConnected)
                                {
                                    // Moves the highlight from the current element to this one.
                                    menuElements.ElementAt(nSelectedPos).bIsSelected = false;
                                    el.bIsSelected = true;
                                    el.bIsDown = true;
                                    AssetManager.playSound(AssetManager.SND.SELECT);
                                    // Stops at the first qualifying element, so if a menu has both
                                    // a resume and a start element, only the earlier one in the
                                    // list is used.
                                    break;
                                }
                            }
                            else
                            {
                                gameMode.SetPopup(2.0f, "Only participating players may start.");
                            }
                        }
                    }
                }
                // Acts only on an element the press above marked held; if that press was refused,
                // nothing is held and the release does nothing.
                if (padState.Buttons.Start == ButtonState.Released && startRepeat[player] == 0.2f)
                {
                    foreach (UIelement el in menuElements)
                    {
                        if (el.name == UIelement.ACTION.name(UIelement.ACTION.RESUME_GAME) || el.name == UIelement.ACTION.name(UIelement.ACTION.START))
                        {
                            if (el.bIsDown)
                            {
                                if (gameMode.Type != Mode.multi_intro || (willPlay[player] && gameMode.Type == Mode.multi_intro))
                                {
                                    GamePadState padStateP = GamePad.GetState(player_index);
                                    if (padStateP.IsConnected)
                                    {
                                        el.bIsDown = false;
                                        doAction(gameMode, el, player_index);
                                        AssetManager.playSound(AssetManager.SND.BACK);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (padState.Buttons.Start == ButtonState.Released)
                    startRepeat[player] -= fAnimRate;

                //A
                if (padState.Buttons.A == ButtonState.Pressed && ARepeat[player] <= 0.0f && nDown == 0)
                {
                    // A marks the currently selected element held rather than jumping to a named
                    // one, with the same participant and connection checks as Start.
                    ARepeat[player] = 0.2f;
                    if (gameMode.Type != Mode.multi_intro || (willPlay[player] && gameMode.Type == Mode.multi_intro))
                    {
                        GamePadState padStateP = GamePad.GetState(player_index);
                        if (padStateP.IsConnected)
                        {
                            menuElements.ElementAt(nSelectedPos).bIsDown = true;
                            AssetManager.playSound(AssetManager.SND.SELECT);
                        }
                    }
                }
                if (padState.Buttons.A == ButtonState.Released && ARepeat[player] == 0.2f)
                {
                    // On the multiplayer intro screen a non-participant's A joins the lobby
                    // instead of acting on the highlighted element.
                    if (gameMode.Type == Mode.multi_intro && !willPlay[player])
                    {
                        GamePadState padStateP = GamePad.GetState(player_index);
                        if (padStateP.IsConnected)
                        {
                            gameMode.doAction(UIelement.ACTION.MP_TUTORIAL, player);
                        }
                    }
                    else
                    {
                        // This branch tests only the timer, not bIsDown, so it runs for every A
                        // release that follows an armed press.
                        menuElements.ElementAt(nSelectedPos).bIsDown = false;
                        doAction(gameMode, menuElements.ElementAt(nSelectedPos), player_index);
                        AssetManager.playSound(AssetManager.SND.BACK);
                    }
                }
                if (padState.Buttons.A == ButtonState.Released)
                    ARepeat[player] -= fAnimRate;

                //B
                if (padState.Buttons.B == ButtonState.Pressed && BRepeat[player] <= 0.0f && nDown == 0)
                {
                    // B mirrors Start but targets the element named BACK; with no BACK element,
                    // the press only arms the timer.
                    BRepeat[player] = 0.2f;
                    foreach (UIelement el in menuElements)
                    {
                        if (el.name == UIelement.ACTION.name(UIelement.ACTION.BACK))
                        {
                            menuElements.ElementAt(nSelectedPos).bIsSelected = false;
                            el.bIsSelected = true;
                            el.bIsDown = true;
                            AssetManager.playSound(AssetManager.SND.SELECT);
                            break;
                        }
                    }
                }
                // Unlike Start, no participant or connection check applies on release.
                if (padState.Buttons.B == ButtonState.Released && BRepeat[player] == 0.2f)
                {
                    foreach (UIelement el in menuElements)
                    {
                        if (el.name == UIelement.ACTION.name(UIelement.ACTION.BACK))
                        {
                            if (el.bIsDown)
                            {
                                el.bIsDown = false;
                                doAction(gameMode, el, player_index);
                                AssetManager.playSound(AssetManager.SND.BACK);
                                break;
                            }
                        }
                    }
                }
                if (padState.Buttons.B == ButtonState.Released)
                    BRepeat[player] -= fAnimRate;

                //"spacial" controls
                if (padState.Buttons.A == ButtonState.Released)
                {
                    //left
                    if (padState.Buttons.B == ButtonState.Released && nDown == 0 && (padState.DPad.Left == ButtonState.Pressed || padState.ThumbSticks.Left.X < -0.25f))
                    {
                        // Reaching here needs A and B released, no element held, and a left D-pad
                        // press or stick X below -0.25; the timer then allows one move per 0.2 of
                        // drain.
                        if (leftRepeat[player] <= 0.0f)
                        {
                            leftRepeat[player] = 0.2f;
                            UIelement tempEl = menuElements.ElementAt(nSelectedPos);
                            // Placeholder, replaced whenever a candidate is found; it is never
                            // selected otherwise.
                            UIelement closestEl = new UIelement();
                            // The search radius starts at the player's screen width, so only
                            // nearer elements can win, and an unchanged value marks that nothing
                            // was found.
                            float fDistance = AssetManager.ScreenWidth[player];
                            foreach (UIelement el in menuElements)
                            {
                                if (el != tempEl)
                                {
                                    Vector2 vTemp = new Vector2(el.xPos - tempEl.xPos, el.yPos - tempEl.yPos);
                                    // A candidate must lie to the left and be more horizontal than
                                    // vertical, and the nearest by straight-line distance wins.
                                    // From a selection at (100, 200), an element at (40, 210)
                                    // gives (-60, 10), length about 60.8, and qualifies. One at
                                    // (80, 150) gives (-20, -50) and is skipped as mostly
                                    // vertical. An element at exactly 45 degrees fits no
                                    // direction.
                                    if (vTemp.X < 0 && (Math.Abs(vTemp.X) > Math.Abs(vTemp.Y)) && vTemp.Length() < fDistance)
                                    {
                                        fDistance = vTemp.Length();
                                        closestEl = el;
                                    }
                                }
                            }
                            // An unchanged radius means no element qualified, so the selection
                            // stays where it is.
                            if (fDistance != AssetManager.ScreenWidth[player])
                            {
                                tempEl.bIsSelected = false;
                                closestEl.bIsSelected = true;
                            }
                        }
                    }

                    //right
                    if (padState.Buttons.B == ButtonState.Released && nDown == 0 && (padState.DPad.Right == ButtonState.Pressed || padState.ThumbSticks.Left.X > 0.25f))
                    {
                        if (rightRepeat[player] <= 0.0f)
                        {
                            rightRepeat[player] = 0.2f;
                            UIelement tempEl = menuElements.ElementAt(nSelectedPos);
                            UIelement closestEl = new UIelement();
                            float fDistance = AssetManager.ScreenWidth[player];
                            foreach (UIelement el in menuElements)
                            {
                                if (el != tempEl)
                                {
                                    Vector2 vTemp = new Vector2(el.xPos - tempEl.xPos, el.yPos - tempEl.yPos);
                                    // Same search as for left, with the sign test on X reversed.
                                    if (vTemp.X > 0 && (Math.Abs(vTemp.X) > Math.Abs(vTemp.Y)) && vTemp.Length() < fDistance)
                                    {
                                        fDistance = vTemp.Length();
                                        closestEl = el;
                                    }
                                }
                            }
                            if (fDistance != AssetManager.ScreenWidth[player])
                            {
                                tempEl.bIsSelected = false;
                                closestEl.bIsSelected = true;
                            }
                        }
                    }

                    //up
                    if (padState.Buttons.B == ButtonState.Released && nDown == 0 && (padState.DPad.Up == ButtonState.Pressed || padState.ThumbSticks.Left.Y > 0.25f))
                    {
                        if (upRepeat[player] <= 0.0f)
                        {
                            upRepeat[player] = 0.2f;
                            UIelement tempEl = menuElements.ElementAt(nSelectedPos);
                            UIelement closestEl = new UIelement();
                            // Up and down bound the search by screen height instead of width.
                            float fDistance = AssetManager.ScreenHeight[player];
                            foreach (UIelement el in menuElements)
                            {
                                if (el != tempEl)
                                {
                                    Vector2 vTemp = new Vector2(el.xPos - tempEl.xPos, el.yPos - tempEl.yPos);
                                    // Screen Y grows downward, so up needs a negative Y offset,
                                    // matching stick Y above 0.25; the element must also be more
                                    // vertical than horizontal.
                                    if (vTemp.Y < 0 && (Math.Abs(vTemp.X) < Math.Abs(vTemp.Y)) && vTemp.Length() < fDistance)
                                    {
                                        fDistance = vTemp.Length();
                                        closestEl = el;
                                    }
                                }
                            }
                            if (fDistance != AssetManager.ScreenHeight[player])
                            {
                                tempEl.bIsSelected = false;
                                closestEl.bIsSelected = true;
                            }
                        }
                    }

                    //down
                    if (padState.Buttons.B == ButtonState.Released && nDown == 0 && (padState.DPad.Down == ButtonState.Pressed || padState.ThumbSticks.Left.Y < -0.25f))
                    {
                        if (downRepeat[player] <= 0.0f)
                        {
                            downRepeat[player] = 0.2f;
                            UIelement tempEl = menuElements.ElementAt(nSelectedPos);
                            UIelement closestEl = new UIelement();
                            float fDistance = AssetManager.ScreenHeight[player];
                            foreach (UIelement el in menuElements)
                            {
                                if (el != tempEl)
                                {
                                    Vector2 vTemp = new Vector2(el.xPos - tempEl.xPos, el.yPos - tempEl.yPos);
                                    // Down takes a positive Y offset, paired with stick Y below
                                    // -0.25 or the D-pad.
                                    if (vTemp.Y > 0 && (Math.Abs(vTemp.X) < Math.Abs(vTemp.Y)) && vTemp.Length() < fDistance)
                                    {
                                        fDistance = vTemp.Length();
                                        closestEl = el;
                                    }
                                }
                            }
                            if (fDistance != AssetManager.ScreenHeight[player])
                            {
                                tempEl.bIsSelected = false;
                                closestEl.bIsSelected = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a player slot to the gamepad it uses; read by the int overload of CheckInput and by
        /// SetMode.
        /// </summary>
        public static PlayerIndex[] controllingPlayers = new PlayerIndex[4];
        public static string[] playerNames = new string[4];
        public static GamerProfile[] playerProfiles = new GamerProfile[4];
        /// <summary>
        /// CheckInput indexes this by PlayerIndex value; it decides who may press Start or A on the
        /// multiplayer intro.
        /// </summary>
        public static bool[] willPlay = new bool[4];

        /// <summary>
        /// Per-gamepad release timers for checkAttractMode, each armed at 0.2 on press and drained
        /// on release; the A and B timers are also used by CheckInput.
        /// </summary>
        private static float[] ARepeat = new float[4];
        private static float[] BRepeat = new float[4];
        private static float[] XRepeat = new float[4];
        private static float[] YRepeat = new float[4];
        private static float[] backRepeat = new float[4];
        private static float[] leftStickRepeat = new float[4];
        private static float[] rightStickRepeat = new float[4];
        private static float[] leftShoulderRepeat = new float[4];
        private static float[] rightShoulderRepeat = new float[4];
        private static float[] leftTriggerRepeat = new float[4];
        private static float[] rightTriggerRepeat = new float[4];

        /// <summary>
        /// Repeat timers for menu movement, drained only while no element is held.
        /// </summary>
        private static float[] leftRepeat = new float[4];
        private static float[] rightRepeat = new float[4];
        private static float[] upRepeat = new float[4];
        private static float[] downRepeat = new float[4];

        /// <summary>
        /// Shared by checkAttractMode and CheckInput, so a Start press begun in one mode carries
        /// its timer into the next.
        /// </summary>
        private static float[] startRepeat = new float[4];    

        /// <summary>
        /// Zero means no game in progress; IsGameInProgress treats any other value as one.
        /// </summary>
        private static int currentGameType = 0;

        public static bool IsGameInProgress()
        {
            return currentGameType != 0;
        }

        public static void SetGameType(int Type)
        {
            currentGameType = Type;
        }
        public static int GetGameType()
        {
            return currentGameType;
        }

        /// <summary>
        /// Passes the element's m_action to the mode, using the gamepad index as the player number.
        /// </summary>
        public static void doAction(Mode gameMode, UIelement e, PlayerIndex player_index)
        {
            int player = (int)player_index;
            gameMode.doAction(e.m_action, player);
        }
    }
}
