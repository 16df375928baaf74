/*
 * Tracks which of ten accolades the player has earned and shows them on screen. SetAchieved marks
 * one as earned the first time only, remembers it as the latest, starts a display timer and saves.
 * Update counts that timer down by the frame's animation rate, and Draw shows a fading toast for
 * the latest accolade while the timer is positive. DrawAchievementBox draws one accolade's panel
 * at a given spot, gold if earned and gray if not. The enum, titles, descriptions and achieved are
 * all indexed by the same integer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    public static class Achievements
    {
        // Accolades

        public enum AchievementNames: int
        {
            /// <summary>
            /// Values run from 0 in declaration order and index titles, descriptions and achieved,
            /// so a new entry must go in at the same position in both string arrays.
            /// </summary>
            GET_YOUR_REST, // No pieces left in relax
            ITS_BETTER_IN_COLOR, // Combo 3 or more colors
            WHERED_THEY_GO, // Using a Star, clear two colors at once
            THAT_WAS_BIG, // Make a 9 piece combo
            THAT_WAS_HUGE, // Make a 12 piece combo
            GET_RICH_QUICK, // 100,000 points before 5
            WOW_YOURE_GOOD, // Get 500,000 points
            YES_ITS_POSSIBLE, // Get 1,000,000 points

            IM_PUZZLED,
            FRANKIE_SAYS,
        }

        /// <summary>
        /// Entry i is the heading shown for AchievementNames value i; this array and descriptions
        /// must both keep one entry per enum member, in enum order.
        /// </summary>
        public static readonly string []titles=
        {
            "End of line.",
            "I know kung fu.",
            "They're dead Jim.",
            "That was big.",
            "That was huge!",
            "Get rich quick.",
            "Live long.",
            "And prosper.",
            "I'm puzzled.",
            "Frankie says...",
        };

        public static readonly string []descriptions=
        {
            "No pieces left in relax.",
            "Combo 3 or more colors.",
            "Kill 2 colors with a star.",
            "Make a 9 piece combo.",
            "Make a 12 piece combo.",
            "100,000 points before 5.",
            "Get 500,000 points.",
            "Get 1,000,000 points.",
            "Complete puzzle mode.",
            "15,000 points in relax.",
        };

        /// <summary>
        /// Sized from titles, so it holds one flag per title; titles is declared earlier, so it is
        /// already filled when this static initializer runs.
        /// </summary>
        public static bool[] achieved = new bool[titles.Length];

        public const string name = "Accolades";
        /// <summary>
        /// Start value of the display timer, counted down by Update in the same units as fAnimRate.
        /// </summary>
        private const float ACHIEVEMENT_TIME=3;
        private static float showTime=0;
        /// <summary>
        /// -1 means nothing has been earned since start, which keeps Draw from indexing the arrays.
        /// </summary>
        static private int lastAchieved=-1;

        public static void SetAchieved(AchievementNames which)
	    {	
		    // A repeat call for an accolade already earned does nothing, so the toast does not
		    // restart and nothing is saved again.
		    if(!achieved[(int)which])
		    {
                achieved[(int)which] = true;
			    lastAchieved=(int)which;
			    showTime=ACHIEVEMENT_TIME;
                GlobalVariables.SaveAchievements();
		    }
	    }

        // Accolades
        public static void Update(float fAnimRate)
        {
            // The timer may end slightly below zero; Draw treats any value at or under zero as
            // hidden.
            if (showTime > 0)
                showTime -= fAnimRate;
        }

        // Accolades
        public static void Draw(GraphicsDevice GraphicsDevice)
        {
            if (showTime > 0 && lastAchieved>=0) {

                AssetManager.UpdateUIToFullScreen();

                float WindowWidth = 320f;
                float WindowHeight = 48f;

  Microsoft.Xna.Framework.Graphics.Viewport viewport = GraphicsDevice.Viewport;

// Centers the 320-wide toast and puts its bottom 96 pixels above the screen's bottom; on an
// 800x480 viewport X is 240 and Y is 480 - 48 - 96 = 336. Width / 2 is integer division, so an odd
// width drops half a pixel.
float WindowX = viewport.Width / 2 - WindowWidth / 2f;
                float WindowY = GraphicsDevice.Viewport.Height - WindowHeight - 96f;
				
                // Alpha stays 1 until the last 0.75 of the timer, then falls linearly; with 0.3
                // left, a is 0.4.
                float a = showTime < 0.75f ? showTime / 0.75f : 1f;
				
				Microsoft.Xna.Framework.Color[] gradient = new Microsoft.Xna.Framework.Color[4];
				
                // All four corners use a in every channel, so the icon and text dim toward
                // transparent black along with the black window.
                gradient[0] = gradient[1] = gradient[2] = gradient[3] = new Color(a, a, a, a);

                // Alpha blending is set so the fade shows, and depth testing is turned off before
                // the window, icon and text are drawn.
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.DepthStencilState = DepthStencilState.None;

                UIimage.drawWindow(
					GraphicsDevice,
					"",
					WindowX,
					WindowY,
					WindowWidth,
					WindowHeight,
					new Microsoft.Xna.Framework.Color(0f,0f,0f,a));

                UIimage.drawImage(
					GraphicsDevice,
					AssetManager.UIelementsEffect,
					WindowX + 8f,
					WindowY + 8f,
					32f,
					32f,
					Definitions.ICONS_TROPHY_X,
					Definitions.ICONS_Y,
					Definitions.ICONS_WIDTH,
					Definitions.ICONS_HEIGHT,
					gradient,
					false,
					false);

                // Both text lines start 48 pixels from the left edge, right of the 32-pixel icon
                // at 8, on rows 8 and 24.
                text.drawString(GraphicsDevice, titles[lastAchieved], (int)WindowX + 48, (int)WindowY + 8, gradient, 1.0f);
                text.drawString(GraphicsDevice, descriptions[lastAchieved], (int)WindowX + 48, (int)WindowY + 24, gradient, 1.0f);
            }
        }

        /// <summary>
        /// which indexes achieved, titles and descriptions directly, so it must lie in 0 to 9; x
        /// and y are the top-left corner of a panel the same 320x48 size as the toast.
        /// </summary>
        public static void DrawAchievementBox(GraphicsDevice GraphicsDevice, int which, float x, float y)
        {
            float WindowWidth = 320f;
            float WindowHeight = 48f;
            
			Microsoft.Xna.Framework.Color[] outline = new Microsoft.Xna.Framework.Color[4];
			Microsoft.Xna.Framework.Color[] icongrad = new Microsoft.Xna.Framework.Color[4];

            if (achieved[which])
            {
                // Earned accolades get text whose corners alternate between two golds and a
                // translucent gold icon, on a dark brown window given in 0-255 byte values.
                outline[0] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 1f);
                outline[1] = new Microsoft.Xna.Framework.Color(1f, 0.7f, 0.1f, 1f);
                outline[2] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 1f);
                outline[3] = new Microsoft.Xna.Framework.Color(1f, 0.7f, 0.1f, 1f);
                icongrad[0] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 0.75f);
                icongrad[1] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 0.75f);
                icongrad[2] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 0.75f);
                icongrad[3] = new Microsoft.Xna.Framework.Color(1f, 0.9f, 0.2f, 0.75f);
                UIimage.drawWindow(
					GraphicsDevice,
					"",
					x,
					y,
					WindowWidth,
					WindowHeight,
                    new Color(96,64,0));
            }
            else{
                // Unearned ones use half-gray at half alpha for both text and icon, on a dark gray
                // window.
                outline[0] = outline[1] = outline[2] = outline[3]
					= new Microsoft.Xna.Framework.Color(0.5f, 0.5f, 0.5f, 0.5f);
                icongrad[0] = icongrad[1] = icongrad[2] = icongrad[3]
					= new Microsoft.Xna.Framework.Color(0.5f, 0.5f, 0.5f, 0.5f);
                UIimage.drawWindow(
					GraphicsDevice,
					"",
					x,
					y,
					WindowWidth,
					WindowHeight,
					Color.DarkGray);
            }

            UIimage.drawImage(
				GraphicsDevice,
				AssetManager.UIelementsEffect,
				x + 8f,
				y + 8f,
				32f,
				32f,
				Definitions.ICONS_TROPHY_X,
				Definitions.ICONS_Y,
				Definitions.ICONS_WIDTH,
				Definitions.ICONS_HEIGHT,
				icongrad,
				false,
				false);

            text.drawString(GraphicsDevice, titles[which], (int)x + 48, (int)y + 8, outline, 1.0f);
            text.drawString(GraphicsDevice, descriptions[which], (int)x + 48, (int)y + 24, outline, 1.0f);
        }
    }
}
