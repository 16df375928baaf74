/*
 * Holds the game's shared compile-time values: gameplay limits and timing, sound and
 * option-control IDs, menu positions, gem IDs, pixel rectangles for sprite sheets, and enums for
 * button kinds, game modes, menu actions, menu types and program states. CURRENT_DROP_TIME is the
 * only code, mapping a level number to a drop time. Rectangles are given as X, Y, WIDTH, HEIGHT in
 * pixels, and TEXEL_SIZE is one pixel as a 0-to-1 coordinate on a 512-pixel texture. Enums without
 * explicit values number their members from 0 in declaration order, so inserting or reordering
 * members changes every later value.
 */
namespace Cylinder
{
    public static class Definitions
    {
        // defines for texture sizing
        public const float TEXEL_SIZE = (1.0f / 512.0f);

        // defines for version
        public const int MAX_PLAYERS = 4;
        /// <summary>
        /// CURRENT_DROP_TIME gives exactly this value at level 0, as (0 - 100)^2 / 1000 + 2 = 12,
        /// but it does not read this constant, so changing this alone leaves that curve as it is.
        /// </summary>
        public const float MAX_DROP_TIME = 12.0f;
        public const float MIN_DROP_TIME = 2.0f;
        /// <summary>
        /// Drop time falls quadratically from 12 at level 0 to 2 at level 100 by (x - 100)^2 / 1000
        /// + 2; level 50 gives 2500 / 1000 + 2 = 4.5. Above level 100 it stays at MIN_DROP_TIME,
        /// and a negative level gives more than 12, e.g. -10 gives 14.1.
        /// </summary>
        public static float CURRENT_DROP_TIME(float x)
        {
            return (x > MAX_ARCADE_LEVEL) ?
            MIN_DROP_TIME : (((x - MAX_ARCADE_LEVEL) * (x - MAX_ARCADE_LEVEL) / 1000.0f) + MIN_DROP_TIME);
        }
        /// <summary>
        /// Changing this moves the level where CURRENT_DROP_TIME bottoms out and also changes its
        /// starting value, which is MAX_ARCADE_LEVEL^2 / 1000 + 2.
        /// </summary>
        public const float MAX_ARCADE_LEVEL = 100.0f;
        public const int MAX_PUZZLE_LEVEL = 30;

        // defines
        public const int NUM_OF_FLOATINGTEXT = 64;
        public const int NUM_OF_EXPLOSIONS = 64;
        public const int NUM_OF_BEAMS = 128;

        public const float FLOAT_TIME = 1.0f;
        public const float EXPLODE_TIME = 0.15f;
        public const int EXPLODE_COUNT = 4;
        public const float BEAM_START = 10f;
        public const float BEAM_END = 30.0f;

        
        /// <summary>
        /// Three times SOUND_VOLUME.
        /// </summary>
        public const float SOUND_LOSE_VOLUME = 3.0f;
        public const float SOUND_VOLUME = 1;
        /// <summary>
        /// Sound IDs run 0 to 9 without gaps, and MUSIC_FIRST continues the sequence at 10.
        /// </summary>
        public const uint SOUND_CLICK = 0;
        public const uint SOUND_LARGE_EX = 1;
        public const uint SOUND_LASER_EX = 2;
        public const uint SOUND_RISE = 3;
        public const uint SOUND_SMALL_EX = 4;
        public const uint SOUND_SPIN = 5;
        public const uint SOUND_SUCK = 6;
        public const uint SOUND_UNCLICK = 7;
        public const uint SOUND_WIN = 8;
        public const uint SOUND_LOSE = 9;
        public const uint MUSIC_FIRST = 10;
        /// <summary>
        /// The slider and checkbox IDs 1 to 4 are numbered separately from the sound IDs and share
        /// values with them.
        /// </summary>
        public const short SLIDER_SOUNDVOLUME = 1;
        public const short SLIDER_MUSICVOLUME = 2;
        public const short CHECKBOX_SOUND = 3;
        public const short CHECKBOX_MUSIC = 4;

        public const short ENDLESS_MENU_Y_POS = 85;
        public const short PUZZLE_MENU_Y_POS = 85;
        public const short RELAX_MENU_Y_POS = 130;

        public const short MAX_HOW_TO_PLAY_PAGE = 4;

        public const short SONG_COUNT = 4;

        /// <summary>
        /// The half values are written out rather than computed, so they must change along with
        /// width and height: 16 / 2 = 8 and 8 / 2 = 4.
        /// </summary>
        public const short CYLINDER_WIDTH = 16;
        public const short CYLINDER_HEIGHT = 8;
        public const short CYLINDER_HALF_WIDTH = 8;
        public const short CYLINDER_HALF_HEIGHT = 4;

        // IDS
        public const short RED_GEM = 1;
        /// <summary>
        /// Gem IDs run 1 to 7 in order from RED_GEM; none of these constants uses 0.
        /// </summary>
        public const short PURPLE_GEM = 2;
        public const short BLUE_GEM = 3;
        public const short GREEN_GEM = 4;
        public const short YELLOW_GEM = 5;
        public const short ORANGE_GEM = 6;
        public const short SILVER_GEM = 7;

        // pin
        public const short PIN_X = 0;
        public const short PIN_Y = 114;
        public const short PIN_WIDTH = 16;
        public const short PIN_HEIGHT = 16;

        // spin arrows
        public const short SPIN_ARROWS_X = 32;
        public const short SPIN_ARROWS_Y = 114;
        public const short SPIN_ARROWS_WIDTH = 36;
        public const short SPIN_ARROWS_HEIGHT = 36;

        // windowing
        public const short WINDOW_TOP_LEFT_X = 0;
        /// <summary>
        /// The window border is a 3x3 grid of 10x10 cells, with columns at X 0, 10 and 20 and rows
        /// at Y 132, 142 and 152, giving four corners, four edges and a center.
        /// </summary>
        public const short WINDOW_TOP_LEFT_Y = 132;
        public const short WINDOW_TOP_LEFT_WIDTH = 10;
        public const short WINDOW_TOP_LEFT_HEIGHT = 10;

        public const short WINDOW_TOP_X = 10;
        public const short WINDOW_TOP_Y = 132;
        public const short WINDOW_TOP_WIDTH = 10;
        public const short WINDOW_TOP_HEIGHT = 10;

        public const short WINDOW_TOP_RIGHT_X = 20;
        public const short WINDOW_TOP_RIGHT_Y = 132;
        public const short WINDOW_TOP_RIGHT_WIDTH = 10;
        public const short WINDOW_TOP_RIGHT_HEIGHT = 10;

        public const short WINDOW_MID_LEFT_X = 0;
        public const short WINDOW_MID_LEFT_Y = 142;
        public const short WINDOW_MID_LEFT_WIDTH = 10;
        public const short WINDOW_MID_LEFT_HEIGHT = 10;

        public const short WINDOW_MID_X = 10;
        public const short WINDOW_MID_Y = 142;
        public const short WINDOW_MID_WIDTH = 10;
        public const short WINDOW_MID_HEIGHT = 10;

        public const short WINDOW_MID_RIGHT_X = 20;
        public const short WINDOW_MID_RIGHT_Y = 142;
        public const short WINDOW_MID_RIGHT_WIDTH = 10;
        public const short WINDOW_MID_RIGHT_HEIGHT = 10;

        public const short WINDOW_BOT_LEFT_X = 0;
        public const short WINDOW_BOT_LEFT_Y = 152;
        public const short WINDOW_BOT_LEFT_WIDTH = 10;
        public const short WINDOW_BOT_LEFT_HEIGHT = 10;

        public const short WINDOW_BOT_X = 10;
        public const short WINDOW_BOT_Y = 152;
        public const short WINDOW_BOT_WIDTH = 10;
        public const short WINDOW_BOT_HEIGHT = 10;

        public const short WINDOW_BOT_RIGHT_X = 20;
        public const short WINDOW_BOT_RIGHT_Y = 152;
        public const short WINDOW_BOT_RIGHT_WIDTH = 10;
        public const short WINDOW_BOT_RIGHT_HEIGHT = 10;

        public const short BAR_LEFT_X = 32;
        /// <summary>
        /// Three 8x16 slices side by side at X 32, 40 and 48 on row 152, right of the window grid,
        /// which ends at X 30.
        /// </summary>
        public const short BAR_LEFT_Y = 152;
        public const short BAR_LEFT_WIDTH = 8;
        public const short BAR_LEFT_HEIGHT = 16;
        
        public const short BAR_MID_X = 40;
        public const short BAR_MID_Y = 152;
        public const short BAR_MID_WIDTH = 8;
        public const short BAR_MID_HEIGHT = 16;

        public const short BAR_RIGHT_X = 48;
        public const short BAR_RIGHT_Y = 152;
        public const short BAR_RIGHT_WIDTH = 8;
        public const short BAR_RIGHT_HEIGHT = 16;

        // BUTTONS
        public const short LARGE_BUTTON_1ST_X = 0;
        /// <summary>
        /// Each up slice is 16 wide, so the five span X 0 to 80. The down set starts at 82, a
        /// 2-pixel gap past the last up slice, and each down slice is its up slice plus 82.
        /// </summary>
        public const short LARGE_BUTTON_2ND_X = 16;
        public const short LARGE_BUTTON_3RD_X = 32;
        public const short LARGE_BUTTON_4TH_X = 48;
        public const short LARGE_BUTTON_5TH_X = 64;

        // down buttons
        public const short LARGE_BUTTON_DOWN_1ST_X = 82;
        public const short LARGE_BUTTON_DOWN_2ND_X = 98;
        public const short LARGE_BUTTON_DOWN_3RD_X = 114;
        public const short LARGE_BUTTON_DOWN_4TH_X = 130;
        public const short LARGE_BUTTON_DOWN_5TH_X = 146;

        /// <summary>
        /// The large row spans Y 178 to 253, the medium row Y 256 to 308 and the small row Y 310 to
        /// 338.
        /// </summary>
        public const short LARGE_BUTTON_Y = 178;
        public const short LARGE_BUTTON_SLICE_WIDTH = 16;
        public const short LARGE_BUTTON_SLICE_HEIGHT = 75;

        public const short BUTTON_1ST_X = 0;
        /// <summary>
        /// Same layout with 12-pixel slices: up from X 0 to 60, down from 62, each down slice being
        /// its up slice plus 62.
        /// </summary>
        public const short BUTTON_2ND_X = 12;
        public const short BUTTON_3RD_X = 24;
        public const short BUTTON_4TH_X = 36;
        public const short BUTTON_5TH_X = 48;

        // down buttons
        public const short BUTTON_DOWN_1ST_X = 62;
        public const short BUTTON_DOWN_2ND_X = 74;
        public const short BUTTON_DOWN_3RD_X = 86;
        public const short BUTTON_DOWN_4TH_X = 98;
        public const short BUTTON_DOWN_5TH_X = 110;

        public const short BUTTON_Y = 256;
        public const short BUTTON_SLICE_WIDTH = 12;
        public const short BUTTON_SLICE_HEIGHT = 52;

        public const short SMALL_BUTTON_1ST_X = 0;
        /// <summary>
        /// Same again with 8-pixel slices: up from X 0 to 40, down from 42, offset 42.
        /// </summary>
        public const short SMALL_BUTTON_2ND_X = 8;
        public const short SMALL_BUTTON_3RD_X = 16;
        public const short SMALL_BUTTON_4TH_X = 24;
        public const short SMALL_BUTTON_5TH_X = 32;

        // down buttons
        public const short SMALL_BUTTON_DOWN_1ST_X = 42;
        public const short SMALL_BUTTON_DOWN_2ND_X = 50;
        public const short SMALL_BUTTON_DOWN_3RD_X = 58;
        public const short SMALL_BUTTON_DOWN_4TH_X = 66;
        public const short SMALL_BUTTON_DOWN_5TH_X = 74;

        public const short SMALL_BUTTON_Y = 310;
        public const short SMALL_BUTTON_SLICE_WIDTH = 8;
        public const short SMALL_BUTTON_SLICE_HEIGHT = 28;

        public const short TITLE_LOGO_X = 10;
        public const short TITLE_LOGO_Y = 358;
        public const short TITLE_LOGO_WIDTH = 480;
        public const short TITLE_LOGO_HEIGHT = 64;

        public const short LITE_LOGO_X = 230;
        public const short LITE_LOGO_Y = 66;
        public const short LITE_LOGO_WIDTH = 139;
        public const short LITE_LOGO_HEIGHT = 48;

        // icons
        public const short ICONS_CART_X = 2;
        /// <summary>
        /// Icons step 34 pixels from X 2, a 32-pixel icon plus a 2-pixel gap; the last, at 444,
        /// ends at 476.
        /// </summary>
        public const short ICONS_TROPHY_X = 36;
        public const short ICONS_STAR_X = 70;
        public const short ICONS_CHAIR_X = 104;
        public const short ICONS_TIMER_X = 138;
        public const short ICONS_PUZZLE_X = 172;
        public const short ICONS_INFINITE_X = 206; // only in ipad & ipod
        public const short ICONS_GAME_X = 240;
        public const short ICONS_CHECK_X = 274;
        public const short ICONS_SPIN_X = 308;
        public const short ICONS_PAUSE_X = 342;
        public const short ICONS_ARROW_X = 376;
        public const short ICONS_SCORELOOP_X = 410;
        public const short ICONS_MULTIPLAYER_X = 444;
        public const short ICONS_Y = 478;
        public const short ICONS_WIDTH = 32;
        public const short ICONS_HEIGHT = 32;

        // game pieces
        public const short PIECE_RED_X = 2;
        /// <summary>
        /// Pieces use the same 34-pixel step and 32-pixel size on row 444: the seven plain colors
        /// come first, and six special colors follow from 240, with no special silver.
        /// </summary>
        public const short PIECE_PURPLE_X = 36;
        public const short PIECE_BLUE_X = 70;
        public const short PIECE_GREEN_X = 104;
        public const short PIECE_YELLOW_X = 138;
        public const short PIECE_ORANGE_X = 172;
        public const short PIECE_SILVER_X = 206;
        public const short PIECE_SPECIAL_RED_X = 240;
        public const short PIECE_SPECIAL_PURPLE_X = 274;
        public const short PIECE_SPECIAL_BLUE_X = 308;
        public const short PIECE_SPECIAL_GREEN_X = 342;
        public const short PIECE_SPECIAL_YELLOW_X = 376;
        public const short PIECE_SPECIAL_ORANGE_X = 410;
        public const short PIECE_Y = 444;
        public const short PIECE_WIDTH = 32;
        public const short PIECE_HEIGHT = 32;

        // controller pictures
        public const short CONTROLLER_A_BUTTON_X = 256;
        /// <summary>
        /// The button pictures are 64-pixel squares side by side from X 256 on row 0.
        /// </summary>
        public const short CONTROLLER_B_BUTTON_X = 320;
        public const short CONTROLLER_X_BUTTON_X = 384;
        public const short CONTROLLER_Y_BUTTON_X = 448;
        public const short CONTROLLER_BUTTONS_Y = 0;
        public const short CONTROLLER_BUTTONS_SIZE = 64;

        public const short CONTROLLER_R_TRIGGER_X = 256;
        /// <summary>
        /// Triggers are 64x128 and end at X 384, where the 128x64 bumper column begins; both groups
        /// start at Y 64, with the two bumpers stacked at Y 64 and 128.
        /// </summary>
        public const short CONTROLLER_L_TRIGGER_X = 320;
        public const short CONTROLLER_TRIGGERS_Y = 64;
        public const short CONTROLLER_TRIGGERS_WIDTH = 64;
        public const short CONTROLLER_TRIGGERS_HEIGHT = 128;

        public const short CONTROLLER_BUMPERS_X = 384;
        public const short CONTROLLER_R_BUMPER_Y = 64;
        public const short CONTROLLER_L_BUMPER_Y = 128;
        public const short CONTROLLER_BUMPERS_WIDTH = 128;
        public const short CONTROLLER_BUMPERS_HEIGHT = 64;

        public const short CONTROLLER_START_X = 320;
        public const short CONTROLLER_BACK_X = 256;
        public const short CONTROLLER_STARTBACK_Y = 192;
        public const short CONTROLLER_STARTBACK_SIZE = 64;

        public const short CONTROLLER_DPAD_X = 224;

        public const short CONTROLLER_LSTICK_X = 320;
        /// <summary>
        /// The sticks are 96-pixel squares on row 256; the right one ends at 416 + 96 = 512.
        /// </summary>
        public const short CONTROLLER_RSTICK_X = 416;
        public const short CONTROLLER_STICKS_Y = 256;
        public const short CONTROLLER_STICKS_SIZE = 96;

        public const short ROTATION_DISPLAY_X = 345;
        /// <summary>
        /// The rotation, red ring, score and endless rectangles stack downward with 2-pixel gaps,
        /// at Y 200 to 275, 277 to 358, 360 to 402 and 404 to 442, and all end at X 510.
        /// </summary>
        public const short ROTATION_DISPLAY_Y = 200;
        public const short ROTATION_DISPLAY_WIDTH = 165;
        public const short ROTATION_DISPLAY_HEIGHT = 75;

        
        public const short RED_RING_OF_DEATH_X = 300;
        public const short RED_RING_OF_DEATH_Y = 277;
        public const short RED_RING_OF_DEATH_WIDTH = 210;
        public const short RED_RING_OF_DEATH_HEIGHT = 81;

        public const short SCORE_DISPLAY_X = 254;
        public const short SCORE_DISPLAY_Y = 360;
        public const short SCORE_DISPLAY_WIDTH = 256;
        public const short SCORE_DISPLAY_HEIGHT = 42;

        public const short ENDLESS_DISPLAY_X = 254;
        public const short ENDLESS_DISPLAY_Y = 404;
        public const short ENDLESS_DISPLAY_WIDTH = 256;
        public const short ENDLESS_DISPLAY_HEIGHT = 38;

        
        public const short IPHONE_ICONS_ROTATE_X = 2;
        /// <summary>
        /// Two 64-pixel squares at X 2 and 68, on row 378.
        /// </summary>
        public const short IPHONE_ICONS_TOUCH_X = 68;
        public const short IPHONE_ICONS_Y = 378;
        public const short IPHONE_ICONS_WIDTH = 64;
        public const short IPHONE_ICONS_HEIGHT = 64;
        
        public enum ButtonTypes : int
        {
            /// <summary>
            /// Values are explicit; 0 marks an ordinary button.
            /// </summary>
            kNotSpecialButton = 0,
            kSpinClockwiseButton = 1,
            kSpinCounterClockwiseButton = 2
        }

        public enum GameModes : int
        {
            /// <summary>
            /// kNoMode is 0, and the five modes follow as 1 to 5.
            /// </summary>
            kNoMode = 0,
            kStoryMode,
            kEndlessMode,
            kMultiplayerMode,
            kPuzzleMode,
            kRelaxMode
        }

        public enum Actions : int
        {
            /// <summary>
            /// NO_ACTION is 0 and the rest count up by one in order, so ACTION_QUIT has the highest
            /// value and inserting a member shifts everything after it.
            /// </summary>
            NO_ACTION = 0,
            ACTION_INIT_MEMORY,
            ACTION_GOTO_STORY,
            ACTION_NEXT_SONG,
            ACTION_PREVIOUS_SONG,
            ACTION_GOTO_ENDLESS,
            ACTION_GOTO_MULTIPLAYER,
            ACTION_GOTO_PUZZLE,
            ACTION_GOTO_RELAX,
            ACTION_GOTO_ACHIEVEMENTS,
            ACTION_GOTO_HISCORES,
            ACTION_GOTO_OPTIONS,
            ACTION_GOTO_CREDITS,
            ACTION_CONTINUE_PLAY,
            ACTION_SOUNDVOLUME_SLIDER,
            ACTION_MUSICVOLUME_SLIDER,
            ACTION_RESTANGLE_SLIDER,
            ACTION_SELECT_MULTIPLAYER,
            ACTION_SENSATIVITY_SLIDER,
            ACTION_SET_SOUND,
            ACTION_SET_MUSIC,
            ACTION_SET_SLIDETOROTATE,
            ACTION_SET_ROTATEBYMOTION,
            ACTION_START_ENDLESS,
            ACTION_START_MULTIPLAYER,
            ACTION_START_PUZZLE,
            ACTION_START_RELAX,
            ACTION_MORE_PLAYERS,
            ACTION_LESS_PLAYERS,
            ACTION_NEXT_BACKGROUND,
            ACTION_PREV_BACKGROUND,
            ACTION_NEXT_POSITION,
            ACTION_PREV_POSITION,
            ACTION_NEXT_LEVEL,
            ACTION_LAST_LEVEL,
            ACTION_PREV_LEVEL,
            ACTION_FIRST_LEVEL,
            ACTION_NEXT_PAGE,
            ACTION_PREV_PAGE,
            ACTION_GOTO_HELP_SECTION,
            ACTION_RETRY_PUZZLE,
            ACTION_NEXT_PUZZLE,
            ACTION_RETURN_TO_MENU,
            ACTION_BUY_GAME,
            ACTION_SIGN_IN,
            ACTION_START_SCORELOOP,
            ACTION_ADD_TO_PLAYING,
            ACTION_INDEX1_NOTPLAYING,
            ACTION_INDEX2_NOTPLAYING,
            ACTION_INDEX3_NOTPLAYING,
            ACTION_INDEX4_NOTPLAYING,
            ACTION_MAINMENU,
            ACTION_QUIT,
        }

        public enum MenuTypes : int
        {
            /// <summary>
            /// kMultiplayerSelect here is separate from States.kMultiplayerSelect, since each enum
            /// has its own scope, and the two have different values (12 and 3).
            /// </summary>
            kFadeInMode = 0,
            kAttractMode,
            kMainMenuType,
            kEndlessMenuType,
            kMultiplayerMenuType,
            kPuzzleMenuType,
            kRelaxMenuType,
            kHowToPlayMenuType,
            kAchievementMenuType,
            kLeaderBoardsMenuType,
            kCreditsMenuType,
            kOptionsMenuType,
            kMultiplayerSelect,
        }

        public enum States : int
        {
            kStateIntro = 0,
            kStateFadeInMenu,
            kStateAttractMode,
            kMultiplayerSelect,
            kStateMainMenu,
            kStateGameplay,

            /// <summary>
            /// Each Step2 member directly follows its first step, so its value is that first step
            /// plus one.
            /// </summary>
            kNextSong,
            kPreviousSong,

            kNewMainMenu,
            kNewStoryMenu,
            kNewEndlessMenu,
            kNewMultiplayerMenu,
            kNewPuzzleMenu,
            kNewRelaxMenu,
            kNewHelpSection,
            kNewAchievementsMenu,
            kNewLeaderBoardsMenu,
            kStartScoreLoop,
            kNewOptionsMenu,
            kNewCreditsMenu,

            kStartStory,
            kStartEndless,
            kStartMultiplayer,
            kStartPuzzle,
            kStartRelax,

            kLoadNextBackground,
            kLoadNextBackgroundStep2,

            kLoadPrevBackground,
            kLoadPrevBackgroundStep2,

            /// <summary>
            /// Its value, 29, equals the number of members before it; kQuit comes after it at 30
            /// and is not counted.
            /// </summary>
            kNumberOfStates,

            kQuit,
        }


    }
}
