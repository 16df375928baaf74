/*
 * Draws text with a bitmap font whose glyphs sit in rows of one texture, and declares a Mode base
 * type whose int constants mirror values of the Definitions enums. SetupSmallFont fills three
 * shared static tables (atlas X, atlas Y and width per character code), which getStringWidth and
 * drawString then read, so it must run before any text is measured or drawn. drawString turns each
 * character into its own textured quad and draws it through AssetManager.UIelementsEffect,
 * converting atlas pixel positions to texture coordinates by dividing by 512.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder {
	public static class text {
		
		/// <summary>
		/// Indexed directly by char code, so only codes 0 to 127 have a slot and a higher code
		/// throws IndexOutOfRangeException; codes never passed to setLetterInfo keep width 0 and
		/// position (0, 0).
		/// </summary>
		public static float[] cWidth = new float[128];
		public static float[] cPosX = new float[128];
		public static float[] cPosY = new float[128];
		
		/// <summary>
		/// Serves first as the row pitch of the atlas inside SetupSmallFont, then as the glyph
		/// height that drawString samples and draws.
		/// </summary>
		public static float cHeight;


		/// <summary>
		/// Rows are 18 pixels apart while cHeight is 18, so row n starts at n*18; for example 'A'
		/// is read from x 16, y 36 with width 14, and 'p' from x 0, y 90.
		/// </summary>
		public static void SetupSmallFont() {
			cHeight = 18;
			setLetterInfo(' ',   0, 0, 7);
			setLetterInfo('!',   8, 0, 5);
			setLetterInfo('"',  15, 0, 9);
			setLetterInfo('#',  26, 0, 13);
			setLetterInfo('$',  41, 0, 11);
			setLetterInfo('%',  54, 0, 19);
			setLetterInfo('&',  75, 0, 14);
			setLetterInfo('\'', 90, 0, 5);
			setLetterInfo('(',  97, 0, 8);
			setLetterInfo(')', 107, 0, 8);
			setLetterInfo('*', 118, 0, 9);
			setLetterInfo('+', 130, 0, 12);
			setLetterInfo(',', 143, 0, 7);
			setLetterInfo('-', 152, 0, 8);
			setLetterInfo('.', 162, 0, 5);
			setLetterInfo('/', 169, 0, 9);

			setLetterInfo('0',   0, (int)cHeight, 11);
			setLetterInfo('1',  14, (int)cHeight, 10);
			setLetterInfo('2',  26, (int)cHeight, 11);
			setLetterInfo('3',  39, (int)cHeight, 11);
			setLetterInfo('4',  51, (int)cHeight, 12);
			setLetterInfo('5',  66, (int)cHeight, 11);
			setLetterInfo('6',  78, (int)cHeight, 11);
			setLetterInfo('7',  91, (int)cHeight, 11);
			setLetterInfo('8', 104, (int)cHeight, 11);
			setLetterInfo('9', 117, (int)cHeight, 11);
			setLetterInfo(':', 131, (int)cHeight, 5);
			setLetterInfo(';', 138, (int)cHeight, 6);
			setLetterInfo('<', 146, (int)cHeight, 12);
			setLetterInfo('=', 162, (int)cHeight, 12);
			setLetterInfo('>', 178, (int)cHeight, 12);
			setLetterInfo('?', 193, (int)cHeight, 10);

			setLetterInfo('@',   0, 2*(int)cHeight, 15);
			setLetterInfo('A',  16, 2*(int)cHeight, 14);
			setLetterInfo('B',  31, 2*(int)cHeight, 12);
			setLetterInfo('C',  44, 2*(int)cHeight, 12);
			setLetterInfo('D',  58, 2*(int)cHeight, 13);
			setLetterInfo('E',  72, 2*(int)cHeight, 10);
			setLetterInfo('F',  84, 2*(int)cHeight, 10);
			setLetterInfo('G',  96, 2*(int)cHeight, 13);
			setLetterInfo('H', 111, 2*(int)cHeight, 12);
			setLetterInfo('I', 125, 2*(int)cHeight,  8);
			setLetterInfo('J', 135, 2*(int)cHeight,  9);
			setLetterInfo('K', 146, 2*(int)cHeight, 12);
			setLetterInfo('L', 159, 2*(int)cHeight, 10);
			setLetterInfo('M', 171, 2*(int)cHeight, 14);
			setLetterInfo('N', 187, 2*(int)cHeight, 12);
			setLetterInfo('O', 201, 2*(int)cHeight, 14);
			setLetterInfo('P',   0, 3*(int)cHeight, 11);
			setLetterInfo('Q',  13, 3*(int)cHeight, 14);
			setLetterInfo('R',  28, 3*(int)cHeight, 13);
			setLetterInfo('S',  41, 3*(int)cHeight, 12);
			setLetterInfo('T',  54, 3*(int)cHeight, 12);
			setLetterInfo('U',  68, 3*(int)cHeight, 12);
			setLetterInfo('V',  81, 3*(int)cHeight, 14);
			setLetterInfo('W',  95, 3*(int)cHeight, 19);
			setLetterInfo('X', 114, 3*(int)cHeight, 13);
			setLetterInfo('Y', 128, 3*(int)cHeight, 13);
			setLetterInfo('Z', 143, 3*(int)cHeight, 12);
			setLetterInfo('[', 157, 3*(int)cHeight,  7);
			setLetterInfo('\\',165, 3*(int)cHeight, 10);
			setLetterInfo(']', 178, 3*(int)cHeight,  8);
			setLetterInfo('^', 189, 3*(int)cHeight, 12);
			setLetterInfo('_', 202, 3*(int)cHeight, 13);

			setLetterInfo('`',   2, 4*(int)cHeight,  7);
			setLetterInfo('a',  13, 4*(int)cHeight, 11);
			setLetterInfo('b',  26, 4*(int)cHeight, 11);
			setLetterInfo('c',  39, 4*(int)cHeight, 10);
			setLetterInfo('d',  51, 4*(int)cHeight, 11);
			setLetterInfo('e',  64, 4*(int)cHeight, 11);
			setLetterInfo('f',  77, 4*(int)cHeight,  9);
			setLetterInfo('g',  86, 4*(int)cHeight, 11);
			setLetterInfo('h',  99, 4*(int)cHeight, 11);
			setLetterInfo('i', 112, 4*(int)cHeight,  5);
			setLetterInfo('j', 117, 4*(int)cHeight,  8);
			setLetterInfo('k', 127, 4*(int)cHeight, 11);
			setLetterInfo('l', 139, 4*(int)cHeight,  5);
			setLetterInfo('m', 146, 4*(int)cHeight, 16);
			setLetterInfo('n', 164, 4*(int)cHeight, 11);
			setLetterInfo('o', 177, 4*(int)cHeight, 12);
			setLetterInfo('p',   0, 5*(int)cHeight, 10);
			setLetterInfo('q',  13, 5*(int)cHeight, 11);
			setLetterInfo('r',  26, 5*(int)cHeight,  8);
			setLetterInfo('s',  36, 5*(int)cHeight, 10);
			setLetterInfo('t',  48, 5*(int)cHeight,  8);
			setLetterInfo('u',  58, 5*(int)cHeight, 11);
			setLetterInfo('v',  70, 5*(int)cHeight, 12);
			setLetterInfo('w',  82, 5*(int)cHeight, 16);
			setLetterInfo('x',  98, 5*(int)cHeight, 12);
			setLetterInfo('y', 110, 5*(int)cHeight, 12);
			setLetterInfo('z', 123, 5*(int)cHeight, 10);
			setLetterInfo('{', 135, 5*(int)cHeight,  9);
			setLetterInfo('|', 158, 5*(int)cHeight, 10);
			setLetterInfo('}',  87, 5*(int)cHeight,  8);
			setLetterInfo('~', 170, 5*(int)cHeight, 14); 

			// Only the Y offsets above used the 18-pixel pitch; from here on quads sample and draw
			// 17 pixels, so 'A' covers atlas rows 36 to 53.
			cHeight = 17;
		}

		private static void setLetterInfo(char letter, int xPos, int yPos, int width) {
			cPosX[letter] = xPos; cPosY[letter] = yPos; cWidth[letter] = width;
		}

		/// <summary>
		/// Sums scaled widths only, without the 1-pixel gap drawString adds after every character
		/// and without any line breaks. For "Hi" at scale 2 this gives (12+5)*2 = 34, while
		/// drawString advances 12*2+1+5*2+1 = 36. A null line throws NullReferenceException.
		/// </summary>
		public static float getStringWidth(string line, float scale) {
			float res = 0;
			for (int i=0; i<line.Length; i++) {
				res += cWidth[line[i]] * scale;
			}
			return res;
		}

		/// <summary>
		/// Uses white at all four corners and scale 1 on both axes.
		/// </summary>
		public static void drawString(GraphicsDevice GraphicsDevice, string textToDraw, int x, int y) {
			Color[] color = new Color[4];
			color[0] = Color.White;
			color[1] = Color.White;
			color[2] = Color.White;
			color[3] = Color.White;
			drawString(GraphicsDevice, textToDraw, x, y, color, 1, 1);
		}

		public static void drawString(GraphicsDevice GraphicsDevice, string textToDraw, int x, int y, Color[] color, float scale) {
			drawString(GraphicsDevice, textToDraw, x, y, color, scale, scale);
		}


		/// <summary>
		/// The color array needs at least four entries: entry 0 is the top-left corner at (x, y), 1
		/// the corner below it, 2 the top-right and 3 the bottom-right. A null string draws
		/// nothing.
		/// </summary>
		public static void drawString(GraphicsDevice GraphicsDevice, string textToDraw, int x, int y, Color[] color, float scaleX, float scaleY) {
			if (textToDraw == null) {
				return;
			}
			int letter;
			float cy, cyh, cx, cxw;
			float textX = 0;
			float textY = 0;
			float crx = x;
			// Shifts the start up by half the height gained from scaling, so scaled text stays
			// centred on the unscaled line; with cHeight 17 and scaleY 2, cry = y - (34-17)/2 = y
			// - 8.5.
			float cry = y - (cHeight * scaleY - cHeight) / 2;

			for (int i=0; i<textToDraw.Length; i++) { 
				letter = textToDraw[i];
				// The newline still goes through the quad steps below, but its slot is never set,
				// so its width is 0 and the 1-pixel gap leaves the next line starting 1 pixel
				// right of x.
				if (textToDraw[i] == '\n') {
					textX = 0;
					textY += (float)cHeight * scaleY;
				}
				cy = cPosY[letter];
				cyh = cy + cHeight;
				cx = cPosX[letter];
				cxw = cx + cWidth[letter];

				// Positions use the scaled width and height, while texture coordinates use the
				// unscaled atlas rectangle divided by 512.
				VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
				vertices[0] = new VertexPositionColorTexture(new Vector3(textX + crx, textY + cry, 0), 
					color[0], new Vector2(cx / 512f,cy / 512f));
				vertices[1] = new VertexPositionColorTexture(new Vector3(textX + crx, textY + cry + cHeight * scaleY, 0), 
					color[1], new Vector2(cx / 512f,cyh / 512f));
				vertices[2] = new VertexPositionColorTexture(new Vector3(textX + crx + cWidth[letter] * scaleX, textY + cry, 0), 
					color[2], new Vector2(cxw / 512f,cy / 512f));
				vertices[3] = new VertexPositionColorTexture(new Vector3(textX + crx + cWidth[letter] * scaleX, textY + cry + cHeight * scaleY, 0), 
					color[3], new Vector2(cxw / 512f,cyh / 512f));

				// Two triangles, (0,1,2) and (2,1,3), share the diagonal from corner 1 to corner 2
				// and together cover the glyph rectangle.
				short[] indices = new short[6];
				indices[0] = 0;
				indices[1] = 1;
				indices[2] = 2;
				indices[3] = 2;
				indices[4] = 1;
				indices[5] = 3;

				textX += cWidth[letter] * scaleX;

				// Draws the quad once for each pass of the effect's current technique, so the four
				// vertices and two triangles go through every pass.
				foreach (EffectPass pass in AssetManager.UIelementsEffect.CurrentTechnique.Passes) {
					pass.Apply();
					GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, indices, 0, 2);
				}
				// This gap is not scaled, so it stays 1 pixel at any scaleX.
				textX += 1;
			}
		}
	}

	/// <summary>
	/// Base type whose constants turn Definitions enum values into ints; its two virtual methods do
	/// nothing here, so calling them on a plain Mode has no effect.
	/// </summary>
	public class Mode {

		// game types, as Definitions.GameModes numbers them
		public const int GAME_NONE = (int)Definitions.GameModes.kNoMode;
		public const int GAME_ENDLESS = (int)Definitions.GameModes.kEndlessMode;
		public const int GAME_MULTIPLAYER = (int)Definitions.GameModes.kMultiplayerMode;
		public const int GAME_PUZZLE = (int)Definitions.GameModes.kPuzzleMode;
		public const int GAME_RELAX = (int)Definitions.GameModes.kRelaxMode;

		// menu types
		public const int attract = (int)Definitions.MenuTypes.kAttractMode;
		public const int multi_intro = (int)Definitions.MenuTypes.kMultiplayerSelect;

		// modes GameMain handles
		public const int MODE_FINISH = (int)Definitions.States.kNewMainMenu;
		public const int MODE_INIT_ENDLESS = (int)Definitions.States.kStartEndless;
		public const int MODE_INIT_MULTI = (int)Definitions.States.kStartMultiplayer;
		public const int MODE_FREEPLAY = (int)Definitions.States.kNewRelaxMenu;

		// actions of the end-of-game buttons
		public const int BUTTON_SCORES = (int)Definitions.Actions.ACTION_RETURN_TO_MENU;
		/// <summary>
		/// Plain retry maps to starting multiplayer; endless and puzzle retries have their own
		/// constants below.
		/// </summary>
		public const int BUTTON_RETRY = (int)Definitions.Actions.ACTION_START_MULTIPLAYER;
		public const int BUTTON_RETRY_ENDLESS = (int)Definitions.Actions.ACTION_START_ENDLESS;
		public const int BUTTON_FREEPLAY_MENU = (int)Definitions.Actions.ACTION_GOTO_RELAX;
		public const int BUTTON_RETRY_PUZZLE = (int)Definitions.Actions.ACTION_RETRY_PUZZLE;
		public const int BUTTON_NEXT_PUZZLE = (int)Definitions.Actions.ACTION_NEXT_PUZZLE;
		public const int BUTTON_BUY_ENDLESS = (int)Definitions.Actions.ACTION_BUY_GAME;

		public int Type;

		/// <summary>
		/// Receives an action code and a player number; the body is empty, so the reaction comes
		/// only from an override.
		/// </summary>
		public virtual void doAction(int action, int player) {
		}

		/// <summary>
		/// Takes a time value and a message; it does nothing unless overridden.
		/// </summary>
		public virtual void SetPopup(float time, string message) {
		}
	}
}
