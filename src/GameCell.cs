using System;
using Microsoft.Xna.Framework;

namespace Cylinder {
	/// <summary>
	/// The models of the pieces, in the order GameBoard.GemColorIndex maps a cell to: the six
	/// colours and silver, then the six special colours.
	/// </summary>
	public enum PieceType : int {
		red = 0,
		purple,
		blue,
		green,
		yellow,
		orange,
		silver,
		specialRed,
		specialPurple,
		specialBlue,
		specialGreen,
		specialYellow,
		specialOrange
	}

	public static class GemType {
		public const short EMPTY = 0;
	}

	/// <summary>
	/// One cell of the 16x8 cylinder. gemType is 0 for empty, 1 to 6 for the colours, 7 for
	/// silver, and negative while the piece is being removed. The grid position (X column, Y row,
	/// Z out from the cylinder) is animated by the direction in grid units per second, the angles
	/// in degrees by the rotation in degrees per second.
	/// </summary>
	public class GameCell {
		public short gemType;
		public bool isSpecial;
		public bool isComboed;
		public bool isFalling;
		public bool isSelected;
		public bool isAnimating;
		public bool hasParticles;
		public float time;
		public short[] screenPos = new short[2];

		public float xWorldPos;			// degrees round the cylinder
		public float yWorldPos;			// height
		public float zWorldPos;			// radius

		public Matrix worldMatrix = Matrix.Identity;
		public Matrix reflectedWorldMatrix = Matrix.Identity;

		private float xPos, yPos, zPos;
		private float xAng, yAng, zAng;
		private float xRot, yRot, zRot;
		private float xDir, yDir, zDir;
		private float animTime;

		public void SetXPos(float x) { xPos = x; }
		public void SetYPos(float y) { yPos = y; }
		public void SetZPos(float z) { zPos = z; }
		public float GetXPos() { return xPos; }
		public float GetYPos() { return yPos; }
		public float GetZPos() { return zPos; }

		public void SetXAng(float x) { xAng = x; }
		public void SetYAng(float y) { yAng = y; }
		public void SetZAng(float z) { zAng = z; }
		public float GetXAng() { return xAng; }
		public float GetYAng() { return yAng; }
		public float GetZAng() { return zAng; }

		public void SetRotation(float x, float y, float z) {
			xRot = x; yRot = y; zRot = z;
		}
		public float GetXRot() { return xRot; }
		public float GetYRot() { return yRot; }
		public float GetZRot() { return zRot; }

		public void SetDirection(float x, float y, float z) {
			xDir = x; yDir = y; zDir = z;
		}
		public float GetXDir() { return xDir; }
		public float GetYDir() { return yDir; }
		public float GetZDir() { return zDir; }

		public void SetAnimTime(float t) { animTime = t; }
		public float GetAnimTime() { return animTime; }

		/// <summary>
		/// The piece turned by its own angles, placed on the cylinder's surface at its height, turned
		/// round the cylinder by xWorldPos degrees and moved with the background. The reflection is
		/// the same mirrored in Y, as the scenery is mirrored below the floor.
		/// </summary>
		public void SetWorldMatrix(Vector3 backgroundPosition) {
			worldMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(xAng))
				* Matrix.CreateRotationY(MathHelper.ToRadians(yAng))
				* Matrix.CreateRotationZ(MathHelper.ToRadians(zAng))
				* Matrix.CreateTranslation(0, yWorldPos, zWorldPos)
				* Matrix.CreateRotationY(MathHelper.ToRadians(xWorldPos))
				* Matrix.CreateTranslation(backgroundPosition);
			reflectedWorldMatrix = worldMatrix * Matrix.CreateScale(1, -1, 1);
		}

		/// <summary>
		/// The neighbours are, in order, the cells at (i+1,j) (i+2,j) (i+3,j) (i-2,j+1) (i-1,j+1)
		/// (i,j+1) (i+1,j+1) (i+2,j+1) (i-1,j+2) (i,j+2) (i+1,j+2) (i,j+3) of this cell (i,j).
		/// Together they hold every four-piece shape whose first cell, reading rows top to bottom
		/// and each row left to right, is this one. Each shape whose other three cells hold this
		/// colour or silver and are at rest marks its four cells as comboed and scores 10.
		/// </summary>
		public int CheckForCombos(GameCell c0, GameCell c1, GameCell c2, GameCell c3, GameCell c4, GameCell c5,
			GameCell c6, GameCell c7, GameCell c8, GameCell c9, GameCell c10, GameCell c11) {
			GameCell[] n = { c0, c1, c2, c3, c4, c5, c6, c7, c8, c9, c10, c11 };
			int points = 0;
			for (int s = 0; s < Shapes.GetLength(0); s++) {
				GameCell a = n[Shapes[s, 0]], b = n[Shapes[s, 1]], c = n[Shapes[s, 2]];
				if (Matches(a) && Matches(b) && Matches(c)) {
					isComboed = a.isComboed = b.isComboed = c.isComboed = true;
					points += 10;
				}
			}
			return points;
		}

		private bool Matches(GameCell other) {
			return (other.gemType == gemType || other.gemType == Definitions.SILVER_GEM)
				&& !other.isFalling && !other.isAnimating;
		}

		// The other three cells of each shape, as indices into the neighbours above.
		private static readonly int[,] Shapes = {
			{ 0, 1, 2 },		// I across
			{ 5, 9, 11 },		// I down
			{ 0, 5, 6 },		// O
			{ 0, 1, 6 },		// T pointing down
			{ 4, 5, 6 },		// T pointing up
			{ 5, 6, 9 },		// T pointing right
			{ 4, 5, 9 },		// T pointing left
			{ 0, 4, 5 },		// S across
			{ 5, 6, 10 },		// S down
			{ 0, 6, 7 },		// Z across
			{ 4, 5, 8 },		// Z down
			{ 5, 9, 10 },		// L
			{ 0, 1, 5 },		// L turned right
			{ 0, 6, 10 },		// L upside down
			{ 3, 4, 5 },		// L turned left
			{ 5, 8, 9 },		// J
			{ 5, 6, 7 },		// J turned right
			{ 0, 5, 9 },		// J upside down
			{ 0, 1, 7 }			// J turned left
		};
	}
}
