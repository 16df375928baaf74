/*
 * Runs one play session of the cylinder gem game for one to four players, and draws it. A Setup
 * method picks the game type, resets the boards and empties the menu. Each frame, update moves
 * every active board through its steps in a fixed order: camera, drop or match check, input,
 * matches, attacks and the gem array. It then advances the shared effect pools and watches for the
 * end of the game. When the game ends, one of the end-menu builders fills menuElements, and from
 * then on update sends input to those buttons and doAction carries out their choices. draw renders
 * each player's viewport in a reflected pass and then a normal pass, followed by the HUD, the
 * end-of-game panels, the menu and the popup.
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
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Cylinder
{
    /// <summary>
    /// Game mode that owns up to four boards and the effect pools they all share, and turns menu
    /// button codes into mode changes through doAction.
    /// </summary>
    public class GameState : Mode
    {        
        /// <summary>
        /// Per-frame step supplied from outside through SetAnimRate. It scales camera rotation,
        /// board updates, the highlight cycle and the warning-bar scroll, so it should be set
        /// before update runs.
        /// </summary>
        private float fAnimRate = 0.0f;
        /// <summary>
        /// Total game seconds, captured in update and passed to UpdateEffects in both update and
        /// draw so that both use the same time value.
        /// </summary>
        private float fTotalTime = 0f;
        /// <summary>
        /// Seconds counted once the end condition holds. It is compared with endTime, which is 1.5
        /// for multiplayer and 0.6 otherwise, and cleared when the end menu is built.
        /// </summary>
        private double endDelayTimer = 0;
        private double endTime = 0;
        /// <summary>
        /// Last touch point used by SelectPositionFromCell. Every Setup method resets it to -1.
        /// </summary>
        private int lastTouchX = -1, lastTouchY = -1;
        /// <summary>
        /// One board per controller slot. Only the first AssetManager.activePlayers boards are
        /// updated or drawn.
        /// </summary>
        private GameBoard[] playerBoards = new GameBoard[4];
        /// <summary>
        /// Empty while play is running. Once an end menu adds buttons, update stops checking for
        /// the end and sends input to these elements instead.
        /// </summary>
        List<UIelement> menuElements = new List<UIelement>( );
        /// <summary>
        /// Fixed-size pools. update and draw loop over exactly 64, 64 and 128 entries, so the
        /// constructor must fill each list to that count. CheckMatches activates entries and each
        /// entry's m_bActive flag decides whether it is updated and drawn.
        /// </summary>
        List<FloatingText> floatingScores = new List<FloatingText>(64);
        List<ExplodeSFX> explosions = new List<ExplodeSFX>(64);
        List<BeamSFX> beams = new List<BeamSFX>( 128 );
        /// <summary>
        /// popupShowTime counts down in seconds, and popupTime keeps the full duration so DrawPopup
        /// can fade over its last quarter.
        /// </summary>
        float popupShowTime = 0f, popupTime = 1.0f;
        string popupText = "Testing...";
        /// <summary>
        /// Remembers a held Start button per player, so that leaving the game fires on release
        /// rather than on every frame the button is down.
        /// </summary>
        bool[] playerStartPressed = new bool[4] { false, false, false, false };

        /// <summary>
        /// Creates all four boards whatever the player count, and fills the effect pools to the
        /// sizes that update and draw index into.
        /// </summary>
        public GameState() {
            Type = GAME_NONE;
            lastTouchX = lastTouchY = -1;
            endDelayTimer = 0;
            for( int i = 0; i < 4; ++i ) {
                playerBoards[i] = new GameBoard( i );
            }
            fAnimRate = 0;
            fTotalTime = 0;
            menuElements = new List<UIelement>( );
            floatingScores = new List<FloatingText>(64);
            for( int i = 0; i < 64; ++i ) {
                floatingScores.Add( new FloatingText( ) );
            }
            explosions = new List<ExplodeSFX>(64);
            for( int i = 0; i < 64; ++i ) {
                explosions.Add( new ExplodeSFX( ) );
            }
            beams = new List<BeamSFX>( 128 );
            for( int i = 0; i < 128; ++i ) {
                beams.Add( new BeamSFX( ) );
            }
        }

        /// <summary>
        /// Stores a per-player starting level on the board. None of the Setup methods here read it.
        /// </summary>
        public void SetStartingDifficulty( int player, int difficulty ) {
            playerBoards[player].StartingLevel = difficulty;
        }

        /// <summary>
        /// Starts or advances a single-player endless game. update calls this again with
        /// CurrentLevel + 1 whenever the board reports it is between levels.
        /// </summary>
        public void SetupEndless( int difficulty ) {
            AssetManager.activePlayers = 1;
            playerBoards[0].ResetCylinder( );
            lastTouchX = -1;
            lastTouchY = -1;
            menuElements.Clear( );

            Type = GAME_ENDLESS;

            playerBoards[0].CurrentLevel = difficulty;
            // Records the level for GlobalVariables before anything else changes, so a level
            // advanced from update is saved as well.
            GlobalVariables.SetLastEndlessLevelReached( playerBoards[0].CurrentLevel );
            playerBoards[0].DropTime = Definitions.CURRENT_DROP_TIME( playerBoards[0].CurrentLevel );
            playerBoards[0].m_GameOver = false;
            playerBoards[0].CurrentGoal = 0;
            // With integer division the goal rises by 5 every ten levels: level 1 and level 10
            // give 5, level 11 gives 10, level 25 gives 15.
            playerBoards[0].GoalToReach = 5 * ((playerBoards[0].CurrentLevel - 1) / 10 + 1);

            // On a level advance the board is not refilled. DrawWarningUpdate runs instead, and
            // the flag is cleared so the check in update does not advance the level again on the
            // next frame.
            if( playerBoards[0].m_bBetweenLevels ) {
                playerBoards[0].DrawWarningUpdate( );
                playerBoards[0].m_bBetweenLevels = false;
            } else {
                playerBoards[0].FillGameArray( 4 );
            }
        }
        /// <summary>
        /// Resets each active board at the same level with no goal. AssetManager.activePlayers must
        /// already hold the player count, because this method only reads it.
        /// </summary>
        public void SetupMultiplayer( int difficulty ) {
            for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                playerBoards[i].ResetCylinder( );
                playerBoards[i].CurrentLevel = difficulty;
                playerBoards[i].DropTime = Definitions.CURRENT_DROP_TIME( playerBoards[i].CurrentLevel );
                playerBoards[i].m_MultiplayerWinner = false;
                playerBoards[i].m_GameOver = false;
                playerBoards[i].CurrentGoal = 0;
                playerBoards[i].GoalToReach = 0;
                playerBoards[i].FillGameArray( 4 );
            }
            lastTouchX = -1;
            lastTouchY = -1;
            menuElements.Clear( );
            // Each name comes from the gamer signed in on that player's controlling index, or
            // "Anonymous" when none is signed in. draw shows these names above each board.
            for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                if( Gamer.SignedInGamers[(PlayerIndex)StateManager.controllingPlayers[i]] != null )
                    StateManager.playerNames[i] = ( (Gamer)Gamer.SignedInGamers[(PlayerIndex)StateManager.controllingPlayers[i]] ).Gamertag;
                else
                    StateManager.playerNames[i] = "Anonymous";
            }
            Type = GAME_MULTIPLAYER;
        }
        /// <summary>
        /// Sets up one puzzle. GoalToReach holds the puzzle number, which is used by retry, by next
        /// puzzle and by the check for the final puzzle.
        /// </summary>
        public void SetupPuzzleMode( int puzzle ) {
            AssetManager.activePlayers = 1;
            playerBoards[0].ResetCylinder( );
            lastTouchX = -1;
            lastTouchY = -1;
            menuElements.Clear( );
            Type = GAME_PUZZLE;
            playerBoards[0].m_bExtraTest = true;
            playerBoards[0].m_GameOver = false;
            playerBoards[0].GoalToReach = puzzle;
            GlobalVariables.SetLastPuzzleReached( playerBoards[0].GoalToReach );

            // The value returned by FillPuzzleGameArray becomes CurrentGoal, which the puzzle HUD
            // shows as "Turns left".
            playerBoards[0].CurrentGoal = playerBoards[0].FillPuzzleGameArray( puzzle );
        }
        /// <summary>
        /// Relax mode has no timer and no goal. The board is filled with 8 where the other fills
        /// pass 4.
        /// </summary>
        public void SetupRelaxMode( ) {
            AssetManager.activePlayers = 1;
            playerBoards[0].ResetCylinder( );
            lastTouchX = -1;
            lastTouchY = -1;
            menuElements.Clear( );

            Type = GAME_RELAX;

            playerBoards[0].m_GameOver = false;
            playerBoards[0].CurrentGoal = 0;
            playerBoards[0].GoalToReach = 0;

            playerBoards[0].FillGameArray( 8 );
        }

        /// <summary>
        /// Advances one frame. Player boards are processed first, then the effect pools, then the
        /// Start buttons, then end detection or menu input, and finally the popup timer.
        /// </summary>
        public void update(GameTime gameTime)
        {
            Random rnd = new Random( );
            // Stored as total seconds rather than a per-frame delta. Elapsed time is read
            // separately for the end delay and the popup.
            fTotalTime = (float)gameTime.TotalGameTime.TotalSeconds;
            for( int i = 0; i < AssetManager.activePlayers; ++i ) {


#region Update Movement

                AssetManager.UpdateEffects(i, fTotalTime);
                // Returns whether this player's background is still scrolling, for example during
                // a level change.
                bool isBgScrolling = AssetManager.updateBackground( i, gameTime );
                // The frame in which scrolling stops ends the level transition. Both flags are
                // cleared and camera steering is skipped for that frame.
                if( playerBoards[i].m_bMovingBG && !isBgScrolling ) {
                    playerBoards[i].m_bBetweenLevels = false;
                    playerBoards[i].m_bMovingBG = false;
                } else {
                    playerBoards[i].m_bMovingBG = isBgScrolling;
                    GamePadState pad = GamePad.GetState( StateManager.controllingPlayers[i] );
                    // A disconnected controller takes the same exit as the Start button, leaving
                    // to the finish screen.
                    if( !pad.IsConnected ) {
                        doAction( Mode.BUTTON_SCORES, 0 );
                    }
                    if( !playerBoards[i].m_bMovingBG ) {
                        // The camera steers itself only while the right stick is inside the ±0.25
                        // dead zone and the background is not scrolling.
                        if( pad.ThumbSticks.Right.X >= -0.25f && pad.ThumbSticks.Right.X <= 0.25f ) {
                            float tangle = playerBoards[i].GetAbsoluteAngleOfSelection( );
                            // Maps the selection angle onto the viewport width. The target is half
                            // the width, which matches an angle of π. The band of ±1/6 of half the
                            // width matches π ± π/6.
                            float tstick = (tangle / MathHelper.TwoPi) * AssetManager.defaultViewport.Width;
                            float stickmax = AssetManager.defaultViewport.Width / 2;
                            float selection = tstick;
                            float lowerBound = (stickmax - (stickmax / 6f));
                            float upperBound = (stickmax + (stickmax / 6f));
                            // Example with a width of 1280: the band runs from about 533 to 747.
                            // An angle of π/2 maps to 320, which is outside the band, so the
                            // rotation changes by (320 - 640) / 64 = -5 times fAnimRate. The step
                            // grows with the distance from the target.
                            if( selection < lowerBound || selection > upperBound ) {
                                AssetManager.SetRotateY( i, AssetManager.GetRotateY( i ) + ((tstick - stickmax) / 64.0f) * fAnimRate );
                            }
                        }
                    }
                }

                #endregion

                // Endless and multiplayer boards run the drop timer. Puzzle and relax boards only
                // look for possible matches.
                if( !playerBoards[i].m_GameOver ) {
                    if( Type == GAME_ENDLESS || Type == GAME_MULTIPLAYER ) {
                        playerBoards[i].DropModeUpdate( fAnimRate );
                    } else {
                        playerBoards[i].CheckForPossibleMatches( Type );
                    }
                }

                playerBoards[i].UpdateVibration( fAnimRate );

                // Runs even after game over, so gems that are already falling still settle.
                playerBoards[i].checkForGemDrops( Type );
                if( !playerBoards[i].m_GameOver ) {
                    // Input is ignored once the board is over. CheckMatches below still runs, so
                    // beams, explosions and scores in progress can finish.
                    playerBoards[i].CheckInput( Type, fAnimRate );
                }
                playerBoards[i].CheckMatches( Type, beams, explosions, floatingScores, fAnimRate );

                // attackTime builds up on a board during CheckMatches and is sent to one opponent
                // here, in multiplayer or any other mode.
                if( playerBoards[i].attackTime > 0 ) {
                    int target = rnd.Next( 0, AssetManager.activePlayers );
                    bool validOpponent = false;
                    // Checks first that at least one other board is still playing. Without that,
                    // the search below could loop forever. If none is found, attackTime is kept
                    // and tried again next frame.
                    for( int j = 0; j < AssetManager.activePlayers; ++j ) {
                        if( ( j != i ) && !playerBoards[j].m_GameOver ) {
                            validOpponent = true;
                        }
                    }
                    if( validOpponent == true ) {
                        // Steps forward from the random pick to the next board that is neither
                        // this one nor over. Example with three players and i = 0: a pick of 0
                        // moves to 1, and if board 1 is over it moves to 2.
                        while( ( target == i ) || playerBoards[target].m_GameOver ) {
                            target = ( target + 1 ) % AssetManager.activePlayers;
                        }

                        // The attack shortens the target's drop timer by the attacker's
                        // accumulated attackTime.
                        playerBoards[target].DropTime -= playerBoards[i].attackTime;

                        // Vibration strength is the attack as a fraction of a full drop time at
                        // the attacker's level, and its length is the square root of attackTime.
                        float intensity = playerBoards[i].attackTime / Definitions.CURRENT_DROP_TIME( playerBoards[i].CurrentLevel );
                        playerBoards[target].TriggerVibration( (float)Math.Sqrt( playerBoards[i].attackTime ), intensity );
                        playerBoards[i].attackTime = 0.0f;
                    }
                }

                playerBoards[i].UpdateGameArray( fAnimRate );
                // Keeps the highlight phase in [0, 1): a value of 0.9 plus a step of 0.2 becomes
                // 0.1.
                playerBoards[i].hiLiteOffset += fAnimRate / 2;
                if( playerBoards[i].hiLiteOffset > 1.0f ) {
                    playerBoards[i].hiLiteOffset -= 1.0f;
                }

                // The level advance happens after the board's updates for this frame, through
                // SetupEndless.
                if( Type == GAME_ENDLESS ) {
                    if( playerBoards[i].m_bBetweenLevels ) {
                        SetupEndless( playerBoards[i].CurrentLevel + 1 );
                    }
                }
            }

            // The pools are shared by all players and advanced once per frame, with elapsed real
            // time rather than fAnimRate.
            for (int i = 0; i < 64; ++i)
            {
                if (floatingScores.ElementAt(i).m_bActive)
                    floatingScores.ElementAt(i).update(gameTime);
            }

            for( int i = 0; i < 64; ++i ) {
                if( explosions.ElementAt( i ).m_bActive )
                    explosions.ElementAt( i ).update( gameTime );
            }

            for( int i = 0; i < 128; ++i ) {
                if( beams.ElementAt( i ).m_bActive )
                    beams.ElementAt( i ).Update( gameTime );
            }

            for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                GamePadState pad = GamePad.GetState( StateManager.controllingPlayers[i] );
                // The press sets the flag and the release acts on it. This fires once per press
                // and opens the finish screen.
                if( pad.Buttons.Start == ButtonState.Pressed && playerStartPressed[i] == false ) {
                    playerStartPressed[i] = true;
                }
                if( GamePad.GetState( StateManager.controllingPlayers[i] ).Buttons.Start == ButtonState.Released && playerStartPressed[i] == true ) {
                    playerStartPressed[i] = false;
                    doAction( Mode.BUTTON_SCORES, 0 );
                }
            }

            // While no menu is shown, update checks whether the game has ended. Otherwise it only
            // forwards each player's input to the menu.
            if (menuElements.Count == 0)
            {
                int playersDone = 0;
                for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                    if( playerBoards[i].m_GameOver ) {
                        playersDone++;
                    }
                }
                // Single-player and all-player games end when every board is over. Multiplayer
                // also ends when exactly one board is left; with three players, two boards over is
                // enough.
                if( playersDone == AssetManager.activePlayers || ((playersDone+1) == AssetManager.activePlayers && Type == GAME_MULTIPLAYER ) ) {
                    endDelayTimer += gameTime.ElapsedGameTime.TotalSeconds;
                    if( Type == GAME_MULTIPLAYER ) {
                        endTime = 1.5f;
                    } else {
                        endTime = 0.6;
                    }

                    // The delay lets the final effects play before the menu appears.
                    if( endDelayTimer > endTime ) {
                        endDelayTimer = 0;
                        switch( Type ) {
                            case GAME_ENDLESS:
                                SetupEndlessEndMenu( );
                                break;
                            case GAME_MULTIPLAYER:
                                // The first board still playing is marked as the winner and as
                                // over. If every board ended by the same point, no winner is
                                // marked.
                                for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                                    if( !playerBoards[i].m_GameOver ) {
                                        playerBoards[i].m_MultiplayerWinner = true;
                                        playerBoards[i].m_GameOver = true;
                                        break;
                                    }
                                }
                                SetupMultiplayerEndMenu( );
                                break;
                            case GAME_PUZZLE:
                                SetupPuzzleEndMenu( );
                                break;
                            case GAME_RELAX:
                                SetupRelaxEndMenu( );
                                break;
                        }
                    }
                }
            } else {
                for( int i = 0; i < AssetManager.activePlayers; ++i )
                    StateManager.CheckInput( this, menuElements, i, fAnimRate );
            }

            // If the system guide opens over the game, the game leaves to the finish screen.
            if (Guide.IsVisible)
            {
                doAction(Mode.BUTTON_SCORES, 0);
            }

            // Uses elapsed seconds, so the popup duration is in real time whatever fAnimRate
            // holds.
            UpdatePopup((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        /// <summary>
        /// The parameter is elapsed seconds and hides the fAnimRate field. popupShowTime may go
        /// below zero, which simply stops the popup from drawing.
        /// </summary>
        private void UpdatePopup( float fAnimRate ) {
            if( popupShowTime > 0 ) {
                popupShowTime -= fAnimRate;
            }
        }

        /// <summary>
        /// Draws a centered 480×48 box, 64 px above the screen center, with the message centered
        /// inside it, on the full-screen UI.
        /// </summary>
        private void DrawPopup( GraphicsDevice GraphicsDevice ) {
            if( popupShowTime > 0 ) {
                AssetManager.UpdateUIToFullScreen( );
                float width = 480, height = 48;
                float x = ( GraphicsDevice.Viewport.Width / 2 ) - width / 2.0f, y = ( GraphicsDevice.Viewport.Height / 2 ) - height / 2.0f - 64;
                // Fully opaque until the last quarter of popupTime, then linear toward 0. With a
                // time of 2.0 the fade starts at 0.5 s left, and alpha is 0.5 at 0.25 s left.
                float alpha = popupShowTime < popupTime * 0.25? popupShowTime / ( popupTime * 0.25f ) : 1.0f;
                Color[] color = new Color[4];
                color[0] = color[1] = color[2] = color[3] = new Color( alpha, alpha, alpha, alpha );

                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                UIimage.drawWindow( GraphicsDevice, "", (int)x, (int)y, (int)width, (int)height, new Color( 0, 0, 0, alpha ) );
                text.drawString(GraphicsDevice, popupText, (int)x + (int)( ( width - text.getStringWidth( popupText, 1 ) ) / 2 ), ( (int)y ) + 15, new Color[4] { color[0], color[1], color[2], color[3] }, 1 );
            }
        }

        /// <summary>
        /// Sets both values, so the fade length always matches the requested duration.
        /// </summary>
        public override void SetPopup( float time, string message ) {
            popupShowTime = popupTime = time;
            popupText = message;
        }

        /// <summary>
        /// Each player's viewport shows every active board. The reflected pass draws beams and
        /// explosions, mirrored gems, selectors and warnings, then the background, floor and
        /// background again. The normal pass follows, then the HUD. The menu and popup are drawn
        /// once, after all viewports.
        /// </summary>
        public void draw(GraphicsDevice GraphicsDevice)
        {
            GraphicsDevice.Viewport = AssetManager.defaultViewport;
            for( int i = 0; i < AssetManager.activePlayers; ++i ) {
                AssetManager.UpdateEffects( i, fTotalTime );
                GraphicsDevice.Viewport = AssetManager.playerViewports[i];

                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicWrap;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                // The sky box is drawn with depth disabled, so it never hides the geometry drawn
                // after it.
                AssetManager.drawSkyBox( i );

                AssetManager.worldEffect.World = Matrix.Identity;

                // Beams and explosions use additive blending with depth read only, so they glow
                // over the scene without writing depth.
                GraphicsDevice.BlendState = BlendState.Additive;
                GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                for( int j = 0; j < 128; ++j ) {
                    if( beams.ElementAt( j ).m_bActive )
                        beams.ElementAt( j ).Draw(GraphicsDevice, true);
                }
                for( int j = 0; j < 64; ++j ) {
                    if( explosions.ElementAt( j ).m_bActive )
                        explosions.ElementAt( j ).draw(GraphicsDevice, true);
                }
                // The gem instance lists are built once per frame, on the first viewport, covering
                // all boards. Counts are gathered from every board before InitGemInstances, and
                // matrices are written afterwards. Later viewports reuse the same lists.
                if( i == 0 ) {
                    for( int p = 0; p < AssetManager.activePlayers; ++p ) {
                        playerBoards[p].CountDrawableGems( );
                    }
                    AssetManager.InitGemInstances( );
                    for( int p = 0; p < AssetManager.activePlayers; ++p ) {
                        playerBoards[p].SetMatricesToInstance( );
                    }
                }
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                // One instanced draw per gem model, 13 in all, first from the reflected instance
                // lists.
                for( int j = 0; j < 13; ++j ) {
                    AssetManager.DrawModelHardwareInstancing( GraphicsDevice, AssetManager.gemModels[j], AssetManager.gemReflectedInstances[j].instances );
                }
                for( int j = 0; j < AssetManager.activePlayers; ++j ) {
                    playerBoards[j].DrawSelector( GraphicsDevice, true, i );
                    playerBoards[j].DrawWarning( GraphicsDevice, true, Type );
                }

                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                
                // The background is drawn around the translucent floor, once with true and once
                // with false. The floor uses depth read only, so the reflection shows through it.
                AssetManager.drawBackground( true );


                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                
                AssetManager.drawFloor( );

                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                AssetManager.drawBackground( false );


                // Normal pass: the same 13 models are drawn from the unreflected lists, on top of
                // the floor.
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                for( int j = 0; j < 13; ++j ) {
                    AssetManager.DrawModelHardwareInstancing( GraphicsDevice, AssetManager.gemModels[j], AssetManager.gemInstances[j].instances );
                }
                for( int j = 0; j < AssetManager.activePlayers; ++j ) {
                    playerBoards[j].DrawSelector( GraphicsDevice, false, i );
                    playerBoards[j].DrawWarning( GraphicsDevice, false, Type );
                }


                GraphicsDevice.BlendState = BlendState.Additive;
                GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
                for( int j = 0; j < 128; ++j ) {
                    if( beams.ElementAt( j ).m_bActive )
                        beams.ElementAt( j ).Draw(GraphicsDevice, false);
                }
                for( int j = 0; j < 64; ++j ) {
                    if( explosions.ElementAt( j ).m_bActive )
                        explosions.ElementAt( j ).draw(GraphicsDevice, false);
                }


                // The HUD is drawn with depth off, so it always appears over the 3D scene.
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;               
                Color[] color = new Color[4] { Color.White, Color.White, Color.White, Color.White };
                // warningOffset advances on every draw call. Two bars, near the bottom and near
                // the top, scroll in opposite directions at 120 px per unit of offset. Each
                // repeats " WARNING! " as many times as fits the screen width.
                if( playerBoards[i].m_bDrawWarning ) {
                    if( Type == GAME_ENDLESS || Type == GAME_MULTIPLAYER ) {
                        playerBoards[i].warningOffset += fAnimRate;
                        UIimage.drawWarningBar( GraphicsDevice, i, AssetManager.ScreenHeight[i] - 72, -playerBoards[i].warningOffset * 120.0f, (int)( AssetManager.ScreenWidth[i] / text.getStringWidth( " WARNING! ", 1 ) ) );
                        UIimage.drawWarningBar( GraphicsDevice, i, 40, playerBoards[i].warningOffset * 120.0f, (int)( AssetManager.ScreenWidth[i] / text.getStringWidth( " WARNING! ", 1 ) ) );
                    }
                }

                DrawScore( i, GraphicsDevice );
                int Height = GraphicsDevice.Viewport.Height;
                Point center = new Point( AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2 );
                if( Type == GAME_ENDLESS ) {
                    Color backgroundColor = new Color( 0.5f, 0.6f, 0.9f, 1.0f );
                    Color backgroundColor2 = new Color( 0.1f, 0.3f, 0.7f, 1.0f );

                    // Endless HUD: the upper bar shows the drop timer left as a fraction of a full
                    // drop time at this level, and the lower bar shows CurrentGoal / GoalToReach,
                    // for example 3 of 5 gives 0.6.
                    UIimage.drawBar( GraphicsDevice, "", playerBoards[i].DropTime / Definitions.CURRENT_DROP_TIME( playerBoards[i].CurrentLevel ), (int)240, center.X - 240 / 2 - 33, Height - 64, backgroundColor, backgroundColor2 );
                    backgroundColor = new Color( 1.0f, 0.65f, 0.1f );
                    backgroundColor2 = new Color( 1.0f, 0.55f, 0.0f );
                    UIimage.drawBar( GraphicsDevice, "", (float)playerBoards[i].CurrentGoal / (float)playerBoards[i].GoalToReach, 240, center.X - 240 / 2 - 33, Height - 48, backgroundColor, backgroundColor2 );

                    UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, center.X + 59, Height - 64, 16f, 16f, 138, 478, 32, 32, color, false, false );
                    UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, center.X - 141, Height - 48, 16f, 16f, 36, 478, 32, 32, color, false, false );

                    // The current level is centered in a 60 px black box to the right of the bars.
                    String drawString = playerBoards[i].CurrentLevel.ToString( );
                    UIimage.drawWindow( GraphicsDevice, "", center.X + 240 / 2 - ( 60 / 2 ) + 1, Height - 64, 60, 32, Color.Black );
                    text.drawString( GraphicsDevice, drawString, center.X + 240 / 2 - ( 60 / 2 ) + 1 + (int)( ( 60 - text.getStringWidth( drawString, 1 ) ) / 2 ), Height - 55 );
                } else if( Type == GAME_MULTIPLAYER ) {
                    // lerp is the fraction of the drop timer left. The bar fills as 1 - lerp, and
                    // the color moves from blue (red 0, blue 1 at lerp 1) toward dark red (red
                    // 0.5, blue 0 at lerp 0).
                    float lerp = playerBoards[i].DropTime / Definitions.CURRENT_DROP_TIME( playerBoards[i].CurrentLevel );
                    float min = lerp / 2;
                    Color warningColor = new Color(0.5f - min, 0f, lerp, 1);
                    Color warningColor2 = new Color(0.25f - (min / 2.0f), 0, 0.5f - min, 1);
                    Point pCenter = new Point( AssetManager.playerViewports[i].Width / 2, AssetManager.playerViewports[i].Height / 2 );
                    int posY = pCenter.Y - 39;
                    Color[] displayColors = new Color[4] { Color.White, Color.White, Color.White, Color.White };
                    text.drawString( GraphicsDevice, StateManager.playerNames[i], pCenter.X - (int)( text.getStringWidth( StateManager.playerNames[i], 2.0f ) / 2.0f ), AssetManager.ScreenHeight[i] - 92, displayColors, 2.0f );
                    UIimage.drawBar( GraphicsDevice, "DANGER", 1 - lerp, 240, AssetManager.ScreenWidth[i] / 2 - (int)( 240 / 2 ), AssetManager.ScreenHeight[i] - 64, warningColor, warningColor2 );
                    // A board that lost is blacked out across its whole viewport, with a panel
                    // showing its remaining gems and how long it lasted.
                    if( playerBoards[i].m_GameOver && !playerBoards[i].m_MultiplayerWinner  ) {
                        UIimage.drawWindow( GraphicsDevice, "", -32, -32, AssetManager.ScreenWidth[i] + 64, AssetManager.ScreenHeight[i] + 64, Color.Black );
                        UIimage.drawWindow( GraphicsDevice, "Stats", pCenter.X - 144, posY, 288, 78, Color.Black );
                        int active = playerBoards[i].GetActiveGems( );
                        text.drawString( GraphicsDevice, "Puzzle Pieces Left:", pCenter.X - 132, posY + 30 );
                        text.drawString( GraphicsDevice, active.ToString( ), pCenter.X + 132 - (int)text.getStringWidth( active.ToString( ), 1 ), posY + 30 );
                        TimeSpan span = TimeSpan.FromSeconds( playerBoards[i].TimePlayed );
                        // Shows minutes, seconds and milliseconds; hours are dropped.
                        string time = string.Format("{0:D2}:{1:D2}:{2:D3}", span.Minutes, span.Seconds, span.Milliseconds);
                        text.drawString( GraphicsDevice, "Time Lasted:", pCenter.X - 132, posY + 48 );
                        text.drawString( GraphicsDevice, time, pCenter.X + 132 - (int)text.getStringWidth( time, 1 ), posY + 48 );
                    }
                } else if( Type == GAME_PUZZLE ) {
                    // Puzzle HUD: CurrentGoal is shown as turns left and GoalToReach as the puzzle
                    // number.
                    String drawString = "Turns left: " + playerBoards[i].CurrentGoal;

                    UIimage.drawWindow( GraphicsDevice, "", center.X - 88 - 64, Height - 64, 176, 32, Color.Black );
                    text.drawString( GraphicsDevice, drawString, center.X - 88 - 64 + (int)( ( 176 - text.getStringWidth( drawString, 1 ) ) / 2 ), Height - 55 );

                    drawString = "Puzzle: " + playerBoards[i].GoalToReach;
                    UIimage.drawWindow( GraphicsDevice, "", center.X - ( 120 / 2 ) + 84, Height - 64, 128, 32, Color.Black );
                    text.drawString( GraphicsDevice, drawString, center.X - ( 120 / 2 ) + 84 + (int)( ( 128 - text.getStringWidth( drawString, 1 ) ) / 2 ), Height - 55 );
                }
                // Floating scores get the viewport index, so each one can be drawn in each
                // player's view.
                for( int j = 0; j < 64; ++j ) {
                    if( floatingScores.ElementAt( j ).m_bActive )
                        floatingScores.ElementAt( j ).draw( i, GraphicsDevice );
                }

                // Switches to the full-screen viewport for the end panels. The next loop iteration
                // sets the next player's viewport again.
                AssetManager.UpdateUIToFullScreen( );
                GraphicsDevice.Viewport = AssetManager.defaultViewport;
                Point center2 = new Point( AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2 );

                // Clears selection and turning flags on a finished board, so its selector and
                // rotation stay idle.
                if( playerBoards[i].m_GameOver ) {
                    for (int j = 0; j < 4; j++)
                    {
                        playerBoards[i].bSelected = false;
                        playerBoards[i].bTurnClockwise = false;
                        playerBoards[i].bTurnCounterClockwise = false;
                    }

                    // notdrawn limits highlighting to one table row, even when several rows share
                    // the same values.
                    bool notdrawn = true;
                    Color[] blueScale = new Color[4];
                    blueScale[0] = new Color( 0.8f, 0.8f, 1.0f, 1.0f );
                    blueScale[1] = new Color( 0.3f, 0.6f, 1.0f, 1.0f );
                    blueScale[2] = new Color( 0.8f, 0.8f, 1.0f, 1.0f );
                    blueScale[3] = new Color( 0.3f, 0.6f, 1.0f, 1.0f );
                    switch( Type ) {
                        case GAME_ENDLESS:
                            UIimage.drawWindow( GraphicsDevice, "Endless", center2.X - 240, center2.Y - 172, 480, 344, Color.Black );
                            text.drawString( GraphicsDevice, "Player", center2.X - 220, center2.Y - 125, color, 1.5f );
                            text.drawString( GraphicsDevice, "Level", center2.X - (int)( text.getStringWidth( "Level", 1.5f ) / 2 ), center2.Y - 125, color, 1.5f );
                            text.drawString( GraphicsDevice, "Score", center2.X + 220 - (int)text.getStringWidth( "Score", 1.5f ), center2.Y - 125, color, 1.5f );
                            // Shows ten endless high-score rows. The first row whose level and
                            // score match this board is drawn larger and in blue.
                            for( int index = 0; index < 10; ++index ) {
                                int level = GlobalVariables.GetEndlessLevel( index );
                                int score = GlobalVariables.GetEndlessScore( index );
                                String drawString = GlobalVariables.GetEndlessPlayer( index );
                                if( level == playerBoards[i].CurrentLevel && score == playerBoards[i].TotalScore && notdrawn ) {
                                    text.drawString( GraphicsDevice, drawString, center2.X - 220, center2.Y - 94 + index * 20, blueScale, 1.2f );
                                    drawString = level.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X - (int)( text.getStringWidth( drawString, 1.2f ) / 2 ), center2.Y - 94 + index * 20, blueScale, 1.2f );
                                    drawString = score.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X + 220 - (int)( text.getStringWidth( drawString, 1.2f ) ), center2.Y - 94 + index * 20, blueScale, 1.2f );
                                    notdrawn = false;
                                } else {
                                    text.drawString( GraphicsDevice, drawString, center2.X - 220, center2.Y - 94 + index * 20 );
                                    drawString = level.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X - (int)( text.getStringWidth( drawString, 1 ) / 2 ), center2.Y - 94 + index * 20 );
                                    drawString = score.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X + 220 - (int)( text.getStringWidth( drawString, 1 ) ), center2.Y - 94 + index * 20 );
                                }
                            }
                            break;
                        // The multiplayer window appears only once every board is over, which
                        // happens after the winner has been marked in update.
                        case GAME_MULTIPLAYER:
                            int playersdone = 0;
                            for( int j = 0; j < AssetManager.activePlayers; ++j ) {
                                if( playerBoards[j].m_GameOver ) {
                                    playersdone++;
                                }
                            }
                            if( playersdone != AssetManager.activePlayers ) {
                                break;
                            }
                            UIimage.drawWindow( GraphicsDevice, "Multiplayer", center2.X - 100, center2.Y + center2.Y / 2 - 47, 200, 94, Color.Black );
                            break;
                        case GAME_PUZZLE:
                            UIimage.drawWindow( GraphicsDevice, "Puzzle", center2.X - 144, center2.Y - 72, 288, 144, Color.Black );
                            if( playerBoards[i].m_bFailed ) {
                                text.drawString( GraphicsDevice, "You failed.\nRetry the puzzle.", center2.X - 136, center2.Y - 32 );
                            } else {
                                // Puzzles below 30 offer the next one. Reaching 30 shows the final
                                // message and calls SetAchieved on every draw while the panel is
                                // visible.
                                if( playerBoards[i].GoalToReach < 30 ) {
                                    text.drawString( GraphicsDevice, "You figured it out!\nPlay the next puzzle.", center2.X - 136, center2.Y - 32 );
                                } else {
                                    Achievements.SetAchieved( Achievements.AchievementNames.IM_PUZZLED );
                                    text.drawString( GraphicsDevice, "You completed the final\npuzzle! Stay tuned for more!", center2.X - 136, center2.Y - 32 );
                                }
                            }
                            break;
                        case GAME_RELAX:
                            UIimage.drawWindow( GraphicsDevice, "Relax", center2.X - 180, center2.Y - 172, 360, 344, Color.Black );
                            text.drawString( GraphicsDevice, "Player", center2.X - 160, center2.Y - 125, color, 1.5f );
                            text.drawString( GraphicsDevice, "Score", center2.X + 160 - (int)( text.getStringWidth( "Score", 1.5f ) ), center2.Y - 125, color, 1.5f );
                            for( int index = 0; index < 10; ++index ) {
                                int score = GlobalVariables.GetRelaxScoreAt( index );
                                String drawString = GlobalVariables.GetRelaxPlayer( index );
                                // Relax rows match on score alone, because there is no level.
                                if( score == playerBoards[i].TotalScore && notdrawn ) {
                                    text.drawString( GraphicsDevice, drawString, center2.X - 160, center2.Y - 94 + index * 20, blueScale, 1.2f );
                                    drawString = score.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X + 160 - (int)( text.getStringWidth( drawString, 1.2f ) ), center2.Y - 94 + index * 20, blueScale, 1.2f );
                                    notdrawn = false;
                                } else {
                                    text.drawString( GraphicsDevice, drawString, center2.X - 160, center2.Y - 94 + index * 20 );
                                    drawString = score.ToString( );
                                    text.drawString( GraphicsDevice, drawString, center2.X + 160 - (int)( text.getStringWidth( drawString, 1 ) ), center2.Y - 94 + index * 20 );
                                }
                            }
                            break;
                    }
                }
            }
            // Only one visual state is drawn per element. The order of precedence is down, then
            // selected, then checked, then disabled, then normal.
            for( int i = 0; i < menuElements.Count; ++i )
            {
                if( menuElements.ElementAt( i ).bIsDown )
                    menuElements.ElementAt( i ).drawDown( GraphicsDevice );
                else if( menuElements.ElementAt( i ).bIsSelected )
                    menuElements.ElementAt( i ).drawSelected( GraphicsDevice );
                else if( menuElements.ElementAt( i ).bIsChecked )
                    menuElements.ElementAt( i ).drawChecked( GraphicsDevice );
                else if( menuElements.ElementAt( i ).bIsDisabled )
                    menuElements.ElementAt( i ).drawDisabled( GraphicsDevice );
                else
                    menuElements.ElementAt( i ).draw(GraphicsDevice);

            }
            // Drawn last, so the popup appears over the menu and all viewports.
            DrawPopup( GraphicsDevice );

        }

        /// <summary>
        /// Draws a 160 px score box centered near the top of a player's screen. Its pulse is stored
        /// in scoreScale and decays here by 0.02 on each draw call.
        /// </summary>
        public void DrawScore(int player, GraphicsDevice GraphicsDevice)
        {
            float width = 160;
            float x = ( AssetManager.ScreenWidth[player] / 2 ) - width / 2.0f;
            float y = 16;
            float scale;
            // Above 2 the displayed scale stays at 2 while the stored value decays. Between 1 and
            // 2 it follows the stored value. Below 1 it is reset to 1. For example, a scoreScale
            // of 2.5 holds at scale 2 for about 25 draws, then shrinks to 1 over about 50 more.
            if( playerBoards[player].scoreScale > 2.0f ) {
                playerBoards[player].scoreScale -= 0.02f;
                scale = 2.0f;
            } else if( playerBoards[player].scoreScale > 1.0f ) {
                playerBoards[player].scoreScale -= 0.02f;         
                scale = playerBoards[player].scoreScale;
            } else {
                playerBoards[player].scoreScale = 1.0f;
                scale = playerBoards[player].scoreScale;
            }

            Color[] color = new Color[4];
            for( int i = 0; i < 4; ++i ) {
                // Blue is 2 - scale, so a scale of 1 gives white and a scale of 2 gives yellow,
                // which highlights the pulse.
                color[i] = new Color( 1.0f, 1.0f, 2.0f - scale, 1.0f );
            }
            Color[] color2 = new Color[4];
            for( int i = 0; i < 4; ++i ) {
                color2[i] = new Color( 1.0f, 1.0f, 2.0f - scale, 0.667f );
            }
            // Draw score background
            float scoreHeight = 52;
            // The frame is built from atlas pieces: a 12 px left cap, a 28 px piece and a 12 px
            // piece under the 32 px icon, a stretched middle from x + 52 that is 96 px wide, and a
            // 12 px right cap at x + 148.
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x, y, 12, 52, 0, 256, 12, 52, color, false, false );
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x + 12, y, 28, 52, 12, 256, 12, 52, color, false, false );
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x + 12 + 28, y, 12, 52, 24, 256, 12, 52, color, false, false );
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x + 10, y + 10, 32, 32, 70, 478, 32, 32, color2, false, false );
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x + scoreHeight, y, width - 64, 52, 36, 256, 12, 52, color, false, false );
            UIimage.drawImage( GraphicsDevice, AssetManager.UIelementsEffect, x + width - 12, y, 12, 52, 48, 256, 12, 52, color, false, false );

            string drawString = playerBoards[player].TotalScore.ToString( );
            // boxWidth is 160 - (12 + 6 + 52) = 90, and the text starts at 52 + 90 - textWidth.
            // The score's right edge therefore stays fixed at x + 142 whatever its length or
            // scale.
            float boxWidth = width - (12+6+scoreHeight);
            float contensWidth = text.getStringWidth( drawString, scale );
            float start = scoreHeight + boxWidth - contensWidth;

            color[0] = new Color( 1.0f, 1.0f, 2.0f - scale, 1.0f );
            // Green in the second and fourth corners is (2 - scale) / 2 + 0.5, which gives 0.5 at
            // scale 2 and 1 at scale 1, a vertical gradient during the pulse.
            color[1] = new Color( 1.0f, (2.0f - scale) / 2 + 0.5f, 2.0f - scale, 1.0f );
            color[2] = new Color( 1.0f, 1.0f, 2.0f - scale, 1.0f );
            color[3] = new Color( 1.0f, (2.0f - scale) / 2 + 0.5f, 2.0f - scale, 1.0f );

            text.drawString( GraphicsDevice, drawString, (int)(x + start), (int)y + 20, color, scale );
        }
        /// <summary>
        /// Selects the 2×2 block whose four cell screen positions strictly enclose the last touch
        /// point. It returns true only when it makes that selection.
        /// </summary>
        public bool SelectPositionFromCell(int player, GameCell cell00, GameCell cell01, GameCell cell10, GameCell cell11)
        {
            // A board keeps at most one selection, so a new one is refused while bSelected is set.
            if (playerBoards[player].bSelected)
                return false;

            // cell00 is taken as top-left, cell10 as top-right, cell01 as bottom-left and cell11
            // as bottom-right. The touch must lie strictly inside all four edges.
            if (cell00.screenPos[0] < lastTouchX && cell01.screenPos[0] < lastTouchX && cell00.screenPos[1] < lastTouchY && cell10.screenPos[1] < lastTouchY && cell11.screenPos[0] > lastTouchX && cell10.screenPos[0] > lastTouchX && cell01.screenPos[1] > lastTouchY && cell11.screenPos[1] > lastTouchY)
            {
                // A block where every cell is EMPTY or lower cannot be selected.
                if (cell00.gemType <= GemType.EMPTY && cell01.gemType <= GemType.EMPTY && cell10.gemType <= GemType.EMPTY && cell11.gemType <= GemType.EMPTY)
                    return false;

                // The selection center is the midpoint of the top-left and bottom-right cells:
                // (100, 200) and (140, 240) give (120, 220).
                playerBoards[player].selectedX = cell00.screenPos[0] + (cell11.screenPos[0] - cell00.screenPos[0]) / 2;
                playerBoards[player].selectedY = cell00.screenPos[1] + (cell11.screenPos[1] - cell00.screenPos[1]) / 2;

                playerBoards[player].bSelected = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles button codes coming from end menus, the Start button, a disconnected pad or the
        /// guide. Unknown codes are ignored.
        /// </summary>
        public override void doAction(int action, int player)
        {
            switch (action)
            {
                // currentGamePlayers is saved before leaving, so the finish screen knows how many
                // players took part.
                case BUTTON_SCORES:
                    AssetManager.currentGamePlayers = AssetManager.activePlayers;                    
                    // Leaving after every board is over clears the game type, so the finish screen
                    // does not treat it as a game that can be resumed.
                    if( playerBoards.Take( AssetManager.activePlayers ).All( board => board.m_GameOver ) ) {
                        StateManager.SetGameType( GAME_NONE );
                    } else {
                        StateManager.SetGameType( Type );
                    }
                    StateManager.SetMode(Mode.MODE_FINISH);
                break;
                // Multiplayer retry shrinks the viewports to one and returns to the multiplayer
                // setup mode.
                case BUTTON_RETRY:
                    StateManager.SetGameType( GAME_NONE );
                    AssetManager.ResetViewports( 1 );
                    StateManager.SetMode(Mode.MODE_INIT_MULTI);
                break;
                // Relax "Retry" goes back to the free-play menu instead of restarting directly.
                case BUTTON_FREEPLAY_MENU:
                    StateManager.SetGameType( GAME_NONE );
                    StateManager.SetMode(Mode.MODE_FREEPLAY);
                break;
                // Restarts the same puzzle without leaving the mode. SetupPuzzleMode clears the
                // menu, so play resumes on the next update.
                case BUTTON_RETRY_PUZZLE:
                    SetupPuzzleMode( playerBoards[0].GoalToReach );
                break;
                case BUTTON_NEXT_PUZZLE: 
                    // Moves the background to its next point, wrapping modulo 6, so point 5 goes
                    // to 0. The next puzzle starts at the same time.
                    AssetManager.SetDestination( 0, ( AssetManager.GetCurrentBackgroundPoint( 0 ) + 1 ) % 6, 150.0f );
                    SetupPuzzleMode( playerBoards[0].GoalToReach + 1 );
                break;
                case BUTTON_RETRY_ENDLESS:
                    StateManager.SetGameType( GAME_NONE );
                    StateManager.SetMode(Mode.MODE_INIT_ENDLESS);
                break;
                case BUTTON_BUY_ENDLESS:
                    try {
                        // If the player is signed in online, the marketplace opens. Otherwise a
                        // two-second popup asks them to sign in.
                        if( Gamer.SignedInGamers[(PlayerIndex)player].IsSignedInToLive ) {
                            Guide.ShowMarketplace( (PlayerIndex)player );
                        } else {
                            SetPopup( 2.0f, "Please sign in to xbox live to purchase." );
                        }
                    } catch {
                        // Any exception from the sign-in lookup or the marketplace call, including
                        // one caused by no gamer being signed in at that index, leads to the same
                        // popup.
                        SetPopup( 2.0f, "Please sign in to xbox live to purchase." );
                    }
                break;
                default:
                break;
            }
        }

        /// <summary>
        /// Endless end menu: Retry on the right of center and Menu on the left, both 112 px below
        /// center.
        /// </summary>
        public void SetupEndlessEndMenu()
        {
            menuElements.Clear( );
            Point center = new Point( AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2 );

            menuElements.Add(new UIbutton("Retry", (float)center.X + 80 / 2 + 16, (float)center.Y + 112, 80, UIelement.BUTTON_STD, BUTTON_RETRY_ENDLESS));
            menuElements.Add(new UIbutton("Menu", (float)center.X - 80 / 2 - 80 - 16, (float)center.Y + 112, 80, UIelement.BUTTON_STD, BUTTON_SCORES));
        }

        /// <summary>
        /// Multiplayer buttons sit beside each other at three quarters of the screen height, inside
        /// the window drawn by draw.
        /// </summary>
        public void SetupMultiplayerEndMenu()
        {
            menuElements.Clear();
            Point center = new Point(AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2);

            menuElements.Add(new UIbutton("Retry", (float)center.X + 8, (float)center.Y + center.Y / 2 - 17, 80, UIelement.BUTTON_STD, BUTTON_RETRY));
            menuElements.Add(new UIbutton("Menu", (float)center.X - 88, (float)center.Y + center.Y / 2 - 17, 80, UIelement.BUTTON_STD, BUTTON_SCORES));
        }

        /// <summary>
        /// The buttons depend on the result: a failure offers Retry, a solved puzzle below 30
        /// offers Next, and the final puzzle offers only Menu.
        /// </summary>
        public void SetupPuzzleEndMenu() {
            menuElements.Clear( );
            Point center = new Point( AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2 );

            if( playerBoards[0].m_bFailed ) {
                menuElements.Add( new UIbutton( "Retry", (float)center.X + 80 / 2 + 16, (float)center.Y + 12, 80, UIelement.BUTTON_STD, BUTTON_RETRY_PUZZLE ) );
                menuElements.Add( new UIbutton( "Menu", (float)center.X - 80 / 2 - 80 - 16, (float)center.Y + 12, 80, UIelement.BUTTON_STD, BUTTON_SCORES ) );
            } else {
                if( playerBoards[0].GoalToReach < 30 ) {
                    menuElements.Add( new UIbutton( "Next", (float)center.X + 80 / 2 + 16, (float)center.Y + 12, 80, UIelement.BUTTON_STD, BUTTON_NEXT_PUZZLE ) );
                    menuElements.Add( new UIbutton( "Menu", (float)center.X - 80 / 2 - 80 - 16, (float)center.Y + 12, 80, UIelement.BUTTON_STD, BUTTON_SCORES ) );
                } else {
                    menuElements.Add( new UIbutton( "Menu", (float)center.X + 80 / 2 + 16, (float)center.Y + 12, 80, UIelement.BUTTON_STD, BUTTON_SCORES ) );
                }
            }
        }

        public void SetupRelaxEndMenu() {
            menuElements.Clear( );
            Point center = new Point( AssetManager.defaultViewport.Width / 2, AssetManager.defaultViewport.Height / 2 );

            // In trial mode Retry is replaced by a wider green "Buy Now!" button that triggers the
            // marketplace action.
            if( Guide.IsTrialMode ) {
                menuElements.Add( new UIbutton( "Buy Now!", (float)center.X - 80 / 2 - 80 - 16, (float)center.Y + 112, 180, UIelement.BUTTON_GREEN, BUTTON_BUY_ENDLESS ) );
                menuElements.Add( new UIbutton( "Menu", (float)center.X + 80 / 2 + 16, (float)center.Y + 112, 80, UIelement.BUTTON_STD, BUTTON_SCORES ) );
            } else {
                menuElements.Add( new UIbutton( "Retry", (float)center.X + 80 / 2 + 16, (float)center.Y + 112, 80, UIelement.BUTTON_STD, BUTTON_FREEPLAY_MENU ) );
                menuElements.Add( new UIbutton( "Menu", (float)center.X - 80 / 2 - 80 - 16, (float)center.Y + 112, 80, UIelement.BUTTON_STD, BUTTON_SCORES ) );
            }
        }

        /// <summary>
        /// Stores the per-frame step used by both update and draw. It should be called each frame
        /// before update.
        /// </summary>
        public void SetAnimRate(float rate)
        {
            fAnimRate = rate;
        }
    }
}
