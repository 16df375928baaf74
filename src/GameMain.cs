/*
 * Runs the game as a state machine keyed on the integer from StateManager.GetMode(). Initialize
 * fixes a 1280x720 back buffer and creates the single menu object and the single game-state
 * object. LoadContent fills AssetManager's shared sound, texture and model slots. Each Update
 * dispatches on the mode: one-shot modes call a setup routine and then set mode 4, where the menu
 * updates, or mode 5, where the game state updates, so each setup runs once. Draw routes the same
 * mode to the menu, the game state or the intro video, and sign-in events recount players and
 * refresh the names kept per controlling player.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Cylinder
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameMain : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        SpriteFont debugFont;

        RasterizerState rasterizerState1;

        GameMenu MenuState;
        GameState ArcadeState;

        /// <summary>
        /// The trial flag as it stood at the end of the previous Update; comparing it with the
        /// current flag detects a switch between trial and full mode.
        /// </summary>
        bool lastFrameIsTrial;

        Video introVideo;
        /// <summary>
        /// Created lazily in mode 0 and disposed once playback stops.
        /// </summary>
        VideoPlayer introPlayer;
        /// <summary>
        /// Refreshed in each mode 0 Draw from the player's current frame.
        /// </summary>
        Texture2D videoTexture;

        public GameMain()
        {
            graphics = new GraphicsDeviceManager(this);

            Content.RootDirectory = "Content";

            // Registers the gamer-services component, which the Guide and SignedInGamer calls in
            // this class rely on.
            Components.Add(new GamerServicesComponent(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {

            // Seeded before the first Update, so a game that starts in trial mode does not
            // register as a change.
            lastFrameIsTrial = Guide.IsTrialMode;

            text.SetupSmallFont();
            
            IsMouseVisible = false;

            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            // Multisampling and vsync are applied first. The device is then reset with the default
            // present interval, and with IsFixedTimeStep off, Update runs once per frame with a
            // variable elapsed time that the code below scales by.
            graphics.PreferMultiSampling = true;
            graphics.SynchronizeWithVerticalRetrace = true;
            graphics.ApplyChanges();
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            IsFixedTimeStep = false;
            pp.PresentationInterval = PresentInterval.Default;
            graphics.GraphicsDevice.Reset(pp);


            // Runs after the device reset, so AssetManager receives the final viewport size.
            AssetManager.InitScreenDimensions(GraphicsDevice.Viewport);

            MenuState = new GameMenu();
            ArcadeState = new GameState();

            // The handlers read MenuState, so they are attached only after it has been created.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(PlayerSignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(PlayerSignedOut);

            base.Initialize();
        }

        public void PlayerSignedIn(object o, SignedInEventArgs e)
        {
 
            // Players are recounted only when the menu's Type is 4. In trial mode the count is
            // fixed at 2; otherwise connected pads among the four indices are counted, so pads One
            // and Three connected gives 2.
            if (MenuState.Type == 4)
            {
                if (Guide.IsTrialMode)
                {
                    AssetManager.activePlayers = 2;
                }
                else
                {
                    int temp = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (GamePad.GetState((PlayerIndex)i).IsConnected)
                        {
                            temp++;
                        }
                    }
                    AssetManager.activePlayers = temp;
                }
            }
            // Runs whatever the Type, so names track sign-ins even when the player count is left
            // unchanged.
            ResetPlayerNames();
        }

        public void PlayerSignedOut(object o, SignedOutEventArgs e)
        {

            // Applies the same recount as PlayerSignedIn, so a sign-out updates activePlayers and
            // the names in the same way.
            if (MenuState.Type == 4)
            {
                if (Guide.IsTrialMode)
                {
                    AssetManager.activePlayers = 2;
                }
                else
                {
                    int temp = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (GamePad.GetState((PlayerIndex)i).IsConnected)
                        {
                            temp++;
                        }
                    }
                    AssetManager.activePlayers = temp;
                }
            }
            ResetPlayerNames();
        }

        /// <summary>
        /// Fills playerNames for slots 0 to activePlayers-1 from the profile signed in on each
        /// slot's controlling pad, falling back to "Anonymous". It reads controllingPlayers for
        /// those slots, which mode 22 packs in order.
        /// </summary>
        public void ResetPlayerNames()
        {
            for (int i = 0; i < AssetManager.activePlayers; i++)
            {
                // Indexing SignedInGamers by PlayerIndex yields null when nobody is signed in on
                // that pad, which selects the fallback name.
                if (SignedInGamer.SignedInGamers[StateManager.controllingPlayers[i]] != null)
                {
                    StateManager.playerNames[i] = SignedInGamer.SignedInGamers[StateManager.controllingPlayers[i]].Gamertag;
                                                                                        
                }
                else
                {
                    StateManager.playerNames[i] = "Anonymous";
                }

            }

        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Only loaded here; playback starts in Update's mode 0.
            introVideo = Content.Load<Video>("Video/cylevex_splash_logo");
            
            debugFont = Content.Load<SpriteFont>("DebugFont");


            // Sounds are stored by position in slots 0 to 9, so the index each load uses is how
            // that sound is identified.
            AssetManager.soundEffects[0] = Content.Load<SoundEffect>("Sound/click");
            AssetManager.soundEffects[1] = Content.Load<SoundEffect>("Sound/largeEx");
            AssetManager.soundEffects[2] = Content.Load<SoundEffect>("Sound/laser-ish_space-like_explosion-1");
            AssetManager.soundEffects[3] = Content.Load<SoundEffect>("Sound/rise-1");
            AssetManager.soundEffects[4] = Content.Load<SoundEffect>("Sound/smallEx");
            AssetManager.soundEffects[5] = Content.Load<SoundEffect>("Sound/spin");
            AssetManager.soundEffects[6] = Content.Load<SoundEffect>("Sound/suck-organ");
            AssetManager.soundEffects[7] = Content.Load<SoundEffect>("Sound/unclick");
            AssetManager.soundEffects[8] = Content.Load<SoundEffect>("Sound/cyl-winner-1");
            AssetManager.soundEffects[9] = Content.Load<SoundEffect>("Sound/cyl-lose-cut-1");



            AssetManager.currentSong = Content.Load<Song>("Music/Song1");
                     
            // Keep each texture load in its current order relative to the Init call that follows
            // it.
            AssetManager.uiTexture = Content.Load<Texture2D>("Textures/twoDelements");

            AssetManager.InitUIAssets(GraphicsDevice);
            AssetManager.InitWorldEffect(GraphicsDevice);
            
            AssetManager.ringTexture = Content.Load<Texture2D>("Textures/SFXring");
            AssetManager.beamTexture = Content.Load<Texture2D>("Textures/glow");
            AssetManager.selectorTexture = Content.Load<Texture2D>("Textures/Selector");
            AssetManager.hiLightTexture = Content.Load<Texture2D>("Textures/hilightglow");

            AssetManager.InitSpecialEffect(GraphicsDevice);            
            
            // Gem models are stored by PieceType value: one plain model for each colour, and a
            // special model for each colour except silver.
            AssetManager.gemModels[(int)PieceType.red] = Content.Load<Model>("Models/PieceRed");

            AssetManager.gemModels[(int)PieceType.purple] = Content.Load<Model>("Models/PiecePurple");
            AssetManager.gemModels[(int)PieceType.blue] = Content.Load<Model>("Models/PieceBlue");
            AssetManager.gemModels[(int)PieceType.green] = Content.Load<Model>("Models/PieceGreen");
            AssetManager.gemModels[(int)PieceType.yellow] = Content.Load<Model>("Models/PieceYellow");
            AssetManager.gemModels[(int)PieceType.orange] = Content.Load<Model>("Models/PieceOrange");
            AssetManager.gemModels[(int)PieceType.silver] = Content.Load<Model>("Models/PieceSilver");

            AssetManager.gemModels[(int)PieceType.specialRed] = Content.Load<Model>("Models/PieceSpecialRed");
            AssetManager.gemModels[(int)PieceType.specialPurple] = Content.Load<Model>("Models/PieceSpecialPurple");
            AssetManager.gemModels[(int)PieceType.specialBlue] = Content.Load<Model>("Models/PieceSpecialBlue");
            AssetManager.gemModels[(int)PieceType.specialGreen] = Content.Load<Model>("Models/PieceSpecialGreen");
            AssetManager.gemModels[(int)PieceType.specialYellow] = Content.Load<Model>("Models/PieceSpecialYellow");
            AssetManager.gemModels[(int)PieceType.specialOrange] = Content.Load<Model>("Models/PieceSpecialOrange");

            AssetManager.skybox = (Content.Load<Model>("Models/SkyBox")); 
            AssetManager.floor = (Content.Load<Model>("Models/Floor"));
            AssetManager.background = Content.Load<Model>("Models/Background");

            // Starts on background 0; modes 26 and 28 step through backgrounds from this starting
            // point.
            AssetManager.loadBackground(0);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (StateManager.GetMode() == 30)
            {
                // Mode 30 ends the game, but the rest of this Update still runs for the current
                // frame.
                this.Exit();
            }
            
            // A trial/full switch sends the game back to the main-menu setup in mode 8, except in
            // modes 0 and 1, which leaves the intro video and fade-in to run.
            if ((Guide.IsTrialMode != lastFrameIsTrial) 
                && (StateManager.GetMode() != 0) 
                && (StateManager.GetMode() != 1))
            {
                StateManager.SetMode(8);
            }//the logic for the transitions between trial and full versions


            // Receives the seconds since the last Update in every mode, before the switch runs.
            ArcadeState.SetAnimRate((float)gameTime.ElapsedGameTime.TotalSeconds);
            
            // Most cases set a new mode and then call one update, so the new state acts in the
            // same frame. Because the mode changes right after each setup call, those setups run
            // only once.
            switch( StateManager.GetMode() )
            {
                case 8:
                    {
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Set a rich presence
                            gamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
                        }

                        // Returns to a single full-screen viewport. It passes false to
                        // GlobalVariables.SetMusic, while the game-mode menu cases pass true, and
                        // then restarts music through playMusic.
                        AssetManager.ResetViewports(1);
                        MenuState.SetupMainMenu();
                        GlobalVariables.SetMusic(false);
                        AssetManager.playMusic();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 10:
                    {
                        // Builds the endless menu, passes true to SetMusic and picks a random song
                        // through the content manager before handing over to the menu.
                        MenuState.SetupEndlessMenu();
                        GlobalVariables.SetMusic(true);
                        AssetManager.randomizeSong(Content);
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 6:
                    {
                        // Steps to the next song and returns straight to mode 4; mode 7 does the
                        // same backwards.
                        AssetManager.loadNextSong(Content);
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 7:
                    {
                        AssetManager.loadPreviousSong(Content);
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 11:
                    {
                        // Unlike its neighbouring cases, this one does not call MenuState.update,
                        // so the new menu first updates on the next frame.
                        MenuState.SetupMultiplayerMenu();
                        GlobalVariables.SetMusic(true);
                        AssetManager.randomizeSong(Content);
                        StateManager.SetMode(4);
                        break;
                    }
                case 12:
                    {
                        MenuState.SetupPuzzleMenu();
                        GlobalVariables.SetMusic(true);
                        AssetManager.randomizeSong(Content);
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 13:
                    {
                        MenuState.SetupRelaxMenu();
                        GlobalVariables.SetMusic(true);
                        AssetManager.randomizeSong(Content);
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 14:
                    {
                        MenuState.SetupHowToPlayMenu();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 15:
                    {
                        MenuState.SetupAchievementsMenu();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 16:
                     {
                         // Sets howToPlayPage to 1 before building the leaderboards menu.
                         MenuState.howToPlayPage = 1;
                         MenuState.SetupLeaderBoardsMenu();
                         StateManager.SetMode(4);
                         MenuState.update(gameTime);
                         break;
                     }
                case 18:
                    {
                        MenuState.SetupOptionsMenu();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 19:
                    {
                        MenuState.SetupCreditsMenu();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 21:
                    //Execute this when singleplayer arcade is starting
                    {

                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Set a rich presence
                            gamer.Presence.PresenceMode = GamerPresenceMode.SinglePlayer;
                        }
                        // Both the starting difficulty and the endless setup take the level chosen
                        // in the menu.
                        ArcadeState.SetStartingDifficulty(0, MenuState.GetLevelToPlay());

                        ArcadeState.SetupEndless(MenuState.GetLevelToPlay());
                        StateManager.SetMode(5);

                        ArcadeState.update(gameTime);
                        break;
                    }
                case 3:
                    {
                        MenuState.SetupMultiplayerSelect();
                        StateManager.SetMode(4);
                        MenuState.update(gameTime);
                        break;
                    }
                case 22:
                    //Execute when Multiplayer Arcade mode is starting
                    {
                        // Packs the pads flagged in willPlay into consecutive controllingPlayers
                        // slots. For example, willPlay {true,false,true,false} gives slot 0 = One,
                        // slot 1 = Three and activePlayers = 2.
                        int temp = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            if (StateManager.willPlay[i])
                            {
                                StateManager.controllingPlayers[temp] = (PlayerIndex)i;
                                temp++;
                            }
                        }
                        AssetManager.activePlayers = temp;

                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Set a rich presence
                            gamer.Presence.PresenceMode = GamerPresenceMode.Multiplayer;

                        }

                        // Creates one viewport per packed player. The level passed to
                        // SetupMultiplayer is double the menu's choice, so 3 becomes 6.
                        AssetManager.ResetViewports(AssetManager.activePlayers);
                        ArcadeState.SetupMultiplayer(MenuState.GetLevelToPlay() * 2);

                        StateManager.SetMode(5);
                        ArcadeState.update(gameTime);
                        break;
                    }
                case 23:
                    //Execute this when Puzzle Mode is starting
                    {
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Set a rich presence
                            gamer.Presence.PresenceMode = GamerPresenceMode.PuzzleMode;
                            
                        }
 
                        // Puzzle setup takes the menu's level directly, while the relax setup in
                        // mode 24 takes no level.
                        ArcadeState.SetupPuzzleMode(MenuState.GetLevelToPlay());
                        StateManager.SetMode(5);
                        ArcadeState.update(gameTime);
                        break;
                    }
                case 24:
                    //execute this when Relaxation Mode is starting
                    {
                        foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                        {
                            // Set a rich presence
                            gamer.Presence.PresenceMode = GamerPresenceMode.FreePlay;

                        }
                        
                        ArcadeState.SetupRelaxMode();
                        StateManager.SetMode(5);
                        ArcadeState.update(gameTime);
                        break;
                    }
                case 0:
                    // Creates and starts the player on the first mode 0 frame. Because Update runs
                    // before Draw, the mode 0 Draw always finds it.
                    if (introPlayer == null)
                    {
                        introPlayer = new VideoPlayer();
                        introPlayer.Play(introVideo);
                    }
                    else if (introPlayer.State == MediaState.Stopped)
                    {
                        // Once playback has stopped, the player is disposed and the mode moves on,
                        // so Draw no longer reads it.
                        introPlayer.Dispose();
                        StateManager.SetMode(1);
                    }
                    break;
                case 1:
                    // Mode 1 lasts a single frame: it sets up the fade-in and moves to mode 2,
                    // which sets up attract mode and enters the menu loop.
                    MenuState.SetupFadeIn();
                    StateManager.SetMode(2);
                    break;
                case 2:
                    MenuState.SetupAttractMode();
                    StateManager.SetMode(4);
                    MenuState.update(gameTime);
                    break;
                case 4:
                    // Steady menu state: only the menu updates until it changes the mode.
                    MenuState.update(gameTime);
                    break;
                case 5:
                    // Steady play state: only the game state updates.
                    ArcadeState.update(gameTime);
                    break;
                case 26:
                    // Moves to the next background modulo 10, so level 9 wraps to 0.
                    AssetManager.loadBackground((AssetManager.GetCurrentLevelLoaded()+1)%10);
                    StateManager.SetMode(4);
                    MenuState.update(gameTime);
                    break;
                case 28:
                    // Adding 9 before taking modulo 10 steps back without going negative, so 0
                    // becomes 9 and 5 becomes 4.
                    AssetManager.loadBackground((AssetManager.GetCurrentLevelLoaded() + 9) % 10);
                    StateManager.SetMode(4);
                    MenuState.update(gameTime);
                    break;
            }
            // Achievements update in every mode, after the mode's own update.
            Achievements.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            // Recorded after the switch, so the next frame's comparison sees only changes made
            // since now.
            lastFrameIsTrial = Guide.IsTrialMode;
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Culling is turned off before any drawing, so triangles render from both sides.
            GraphicsDevice.Clear(Color.Black);
            rasterizerState1 = new RasterizerState();
            rasterizerState1.CullMode = CullMode.None;
            graphics.GraphicsDevice.RasterizerState = rasterizerState1;
            // The setup modes are listed alongside 4, so if the mode is left on one of them when
            // Draw runs, the menu still draws that frame.
            switch( StateManager.GetMode() )
            {
                case 2:
                case 4:
                case 6:
                case 7:
                case  8:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 18:
                case 19:
                    MenuState.draw(GraphicsDevice);
                    break;
                case 5:
                    ArcadeState.draw(GraphicsDevice);
                    break;
                case (0):
                    // The current frame can be null before any frame is decoded, which is why it
                    // is checked before drawing.
                    videoTexture = introPlayer.GetTexture();

                    // Draw the video, if we have a texture to draw.
                    if (videoTexture != null)
                    {
                        // Stretches the video frame over the whole viewport.
                        Rectangle screen = new Rectangle(GraphicsDevice.Viewport.X,
                        GraphicsDevice.Viewport.Y,
                        GraphicsDevice.Viewport.Width,
                        GraphicsDevice.Viewport.Height);
                        spriteBatch.Begin();
                        spriteBatch.Draw(videoTexture, screen, Color.White);
                        spriteBatch.End();
                    }
                    break;
             }

            // Achievements draw on top of whatever the mode drew.
            Achievements.Draw(GraphicsDevice);
            
            spriteBatch.Begin();

            spriteBatch.End();
            
            base.Draw(gameTime);
        }
    }
}
