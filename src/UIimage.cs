/*
 * Static helpers that draw screen-space UI quads and two 3D highlight meshes with
 * DrawUserIndexedPrimitives. Textured UI quads take source rectangles in pixels, scaled by 1/512
 * into texture coordinates, so nine-slice windows and bars are built from small atlas tiles.
 * Gradients and the UI quads share AssetManager.UIelementsEffect; the gradients switch its
 * texturing off and then on again. The highlight methods compose AssetManager.specialEffect.World,
 * draw, and reset World to Identity before returning.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Cylinder
{
    public class UIimage
    {
        /// <summary>
        /// Draws a white, unmirrored quad whose on-screen width and height equal the source size,
        /// so xSize and ySize serve as both.
        /// </summary>
        public static void drawImage(GraphicsDevice GraphicsDevice, BasicEffect basicEffect, float x, float y, float xSource, float ySource, float xSize, float ySize)
        {
            Color[] color = new Color[4];
            color[0] = Color.White;
            color[1] = Color.White;
            color[2] = Color.White;
            color[3] = Color.White;
            drawImage(GraphicsDevice, basicEffect, x, y, xSize, ySize, xSource, ySource, xSize, ySize, color, false, false);
        }

        /// <summary>
        /// Stretches the source rectangle to width by height with a white tint.
        /// </summary>
        public static void drawImage(GraphicsDevice GraphicsDevice, BasicEffect basicEffect, float x, float y, float width, float height, float xSource, float ySource, float xSize, float ySize)
        {
            Color[] color = new Color[4];
            color[0] = Color.White;
            color[1] = Color.White;
            color[2] = Color.White;
            color[3] = Color.White;
            drawImage(GraphicsDevice, basicEffect, x, y, width, height, xSource, ySource, xSize, ySize, color, false, false);
        }

        /// <summary>
        /// color needs at least four entries, used in corner order (x,y), (x,y+height),
        /// (x+width,y), (x+width,y+height); texture and matrices come from whatever basicEffect
        /// already holds.
        /// </summary>
        public static void drawImage(GraphicsDevice GraphicsDevice, BasicEffect basicEffect, float x, float y, float width, float height, float xSource, float ySource, float xSize, float ySize, Color[] color, bool bMirrorX, bool bMirrorY)
        {
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[4];
            short[] ib = new short[6];
            float x1, x2;
            // Mirroring swaps the u endpoints, so the corner at x samples the source's far edge
            // xSource+xSize.
            if (bMirrorX)
            {
                x1 = xSource + xSize;
                x2 = xSource;
            }
            else
            {
                x1 = xSource;
                x2 = xSource + xSize;
            }
            float y1, y2;
            if (bMirrorY)
            {
                y1 = ySource + ySize;
                y2 = ySource;
            }
            else
            {
                y1 = ySource;
                y2 = ySource + ySize;
            }
            // Multiplying by 1/512 maps atlas pixels to 0..1; e.g. xSource 10 and xSize 10 give u
            // from 0.0195 to 0.0391.
            vertices[0] = new VertexPositionColorTexture(new Vector3(x, y, 0), color[0], new Vector2(x1 * (1f / 512), y1 * (1f / 512)));
            vertices[1] = new VertexPositionColorTexture(new Vector3(x, (y + height), 0), color[1], new Vector2(x1 * (1f / 512), y2 * (1f / 512)));
            vertices[2] = new VertexPositionColorTexture(new Vector3(x + width, y, 0), color[2], new Vector2(x2 * (1f / 512), y1 * (1f / 512)));
            vertices[3] = new VertexPositionColorTexture(new Vector3(x + width, y + height, 0), color[3], new Vector2(x2 * (1f / 512), y2 * (1f / 512)));

            // Two triangles, 0-1-2 and 2-1-3, share the diagonal 1-2 and have the same winding, so
            // both face the same way under culling.
            ib[0] = 0;
            ib[1] = 1;
            ib[2] = 2;
            ib[3] = 2;
            ib[4] = 1;
            ib[5] = 3;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, ib, 0, 2);
            }
        }

        public static void drawHorizontalGradient(GraphicsDevice GraphicsDevice, float x, float y, float xSize, float ySize, Color color0, Color color1)
        {
            // With texturing off only vertex colours show; it is set back to true at the end
            // whatever its earlier value.
            AssetManager.UIelementsEffect.TextureEnabled = false;

            VertexPositionColor[] vertices = new VertexPositionColor[4];
            short[] ib = new short[6];

            // color0 lies along the edge at x and color1 along x+xSize, so the blend runs left to
            // right.
            vertices[0] = new VertexPositionColor(new Vector3(x, y, 0), color0);
            vertices[1] = new VertexPositionColor(new Vector3(x, y + ySize, 0), color0);
            vertices[2] = new VertexPositionColor(new Vector3(x + xSize, y, 0), color1);
            vertices[3] = new VertexPositionColor(new Vector3(x + xSize, y + ySize, 0), color1);

            ib[0] = 0;
            ib[1] = 1;
            ib[2] = 2;
            ib[3] = 2;
            ib[4] = 1;
            ib[5] = 3;

            foreach (EffectPass pass in AssetManager.UIelementsEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, ib, 0, 2);
            }

            AssetManager.UIelementsEffect.TextureEnabled = true;
        }

        public static void drawVerticalGradient(GraphicsDevice GraphicsDevice, float x, float y, float xSize, float ySize, Color color0, Color color1)
        {
            AssetManager.UIelementsEffect.TextureEnabled = false;

            VertexPositionColor[] vertices = new VertexPositionColor[4];
            short[] ib = new short[6];

            // color0 lies along the edge at y and color1 along y+ySize, so the blend runs across
            // the height.
            vertices[0] = new VertexPositionColor(new Vector3(x, y, 0), color0);
            vertices[1] = new VertexPositionColor(new Vector3(x, y + ySize, 0), color1);
            vertices[2] = new VertexPositionColor(new Vector3(x + xSize, y, 0), color0);
            vertices[3] = new VertexPositionColor(new Vector3(x + xSize, y + ySize, 0), color1);

            ib[0] = 0;
            ib[1] = 1;
            ib[2] = 2;
            ib[3] = 2;
            ib[4] = 1;
            ib[5] = 3;

            foreach (EffectPass pass in AssetManager.UIelementsEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, 4, ib, 0, 2);
            }

            AssetManager.UIelementsEffect.TextureEnabled = true;
        }

        /// <summary>
        /// Nine-slice window from 10×10 atlas tiles at source x 0, 10, 20 and y 132, 142, 152:
        /// corners keep their size, edges and centre stretch. With width or height below 20 the
        /// middle pieces get negative sizes.
        /// </summary>
        public static void drawWindow(GraphicsDevice GraphicsDevice, String title, float x, float y, float width, float height, Color color)
        {
            Color[] c = new Color[4];
            c[0] = c[1] = c[2] = c[3] = color;
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 10, 10, 0, 132, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + 10, y, width - 20, 10, 10, 132, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + width - 10, y, 10, 10, 20, 132, 10, 10, c, false, false);

            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y + 10, 10, height - 20, 0, 142, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + 10, y + 10, width - 20, height - 20, 10, 142, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + width - 10, y + 10, 10, height - 20, 20, 142, 10, 10, c, false, false);

            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y + height - 10, 10, 10, 0, 152, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + 10, y + height - 10, width - 20, 10, 10, 152, 10, 10, c, false, false);
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + width - 10, y + height - 10, 10, 10, 20, 152, 10, 10, c, false, false);

            // Centres the title using its width at scale 1 and places it 12 units below the top
            // edge.
            if (title.Length > 0)
            {
                text.drawString(GraphicsDevice, title, (int)(x + (width - text.getStringWidth(title, 1f)) / 2), (int)(y + 12));
            }
        }

        /// <summary>
        /// amount is clamped to 0..1 and fills (width − 16) × amount starting 8 units in; e.g.
        /// width 116 and amount 0.5 give a 50-unit fill. The fill is drawn first so the frame
        /// pieces draw over it.
        /// </summary>
        public static void drawBar(GraphicsDevice GraphicsDevice, String title, float amount, int width, int x, int y, Color color0, Color color1)
        {
            if (amount > 1f)
                amount = 1f;
            else if (amount < 0f)
                amount = 0f;
            drawVerticalGradient(GraphicsDevice, x + 8, y, ((amount / 1.0f) * (width - 16)), 16, color0, color1);
            // This uses the first overload, so the arguments mean source (32,152) and size 8×16: a
            // fixed left cap; the middle stretches (40,152) and the right cap uses (48,152).
            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x, y, 32, 152, 8, 16);

            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + 8, y, width - 16, 16, 40, 152, 8, 16);

            drawImage(GraphicsDevice, AssetManager.UIelementsEffect, x + width - 8, y, 48, 152, 8, 16);

            if (title.Length > 0)
            {
                Color[] c = new Color[4];
                c[0] = c[1] = c[2] = c[3] = new Color(1f, 1f, 1f, 0.5f);
                // Title is half-transparent white at 0.75 scale, centred by its width at that
                // scale, at the bar's own y.
                text.drawString(GraphicsDevice, title, (int)(x + (width - text.getStringWidth(title, 0.75f)) / 2), y, c, 0.75f);
            }
        }

        /// <summary>
        /// Three strips of 12, 8 and 12 units span the player's full screen width, fading from
        /// fully transparent red into c13 and back out, 32 units tall in all.
        /// </summary>
        public static void drawWarningBar(GraphicsDevice GraphicsDevice, int player, float y, float x, int warningCount)
        {
            Color c12 = new Color(0.8f, 0f, 0, 0);
            Color c13 = new Color(0.7f, 0f, 0f, 0.7f);

            drawVerticalGradient(GraphicsDevice, 0, y, AssetManager.ScreenWidth[player], 12, c12, c13);
            drawVerticalGradient(GraphicsDevice, 0, y + 12, AssetManager.ScreenWidth[player], 8, c13, c13);
            drawVerticalGradient(GraphicsDevice, 0, y + 20, AssetManager.ScreenWidth[player], 12, c13, c12);

            Color[] c = new Color[4];
            c[0] = new Color(1, 1, 0f, 1);
            c[1] = new Color(0.7f, 0.7f, 0f, 1);
            c[2] = new Color(1, 1, 0f, 1);
            c[3] = new Color(0.7f, 0.7f, 0f, 1);

            // warningCount must be above 1. Labels sit spacing apart and x shifts them; C# % keeps
            // the dividend's sign, so the offset is negative when x is negative.
            float spacing = AssetManager.ScreenWidth[player] / (warningCount - 1);
            float offset = x % spacing;

            // E.g. width 1280 and count 5 give spacing 320. x = −100 gives offset −100 and labels
            // at −100, 220, 540, 860, 1180; x = 100 gives offset 100, so the loop starts at i = −1
            // (−220) to fill the left gap.
            if (x < 0)
            {
                for (int i = 0; i < warningCount; i++)
                    text.drawString(GraphicsDevice, "WARNING!", (int)(offset + spacing * i), (int)y + 8, c, 1);
            }
            else
            {
                for (int i = -1; i < warningCount - 1; i++)
                    text.drawString(GraphicsDevice, "WARNING!", (int)(offset + spacing * i), (int)y + 8, c, 1);
            }
        }

        /// <summary>
        /// Six vertices in three columns make a quad folded along its centre: the middle column is
        /// at z 0 and the outer ones at z −0.4, with u 0, 0.5 and 1.
        /// </summary>
        public static void drawHighLight(GraphicsDevice GraphicsDevice, bool drawReflection,int player, Vector3 inputPos, float angle, float inputScale, Color color, Vector2 offset)
        {
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[6];
            vertices[0] = new VertexPositionColorTexture(new Vector3(-inputScale, -inputScale, -0.4f), color, new Vector2(0f, 0));
            vertices[1] = new VertexPositionColorTexture(new Vector3(-inputScale, inputScale, -0.4f), color, new Vector2(0f, 1));

            vertices[2] = new VertexPositionColorTexture(new Vector3(0, -inputScale, 0f), color, new Vector2(0.5f, 0));
            vertices[3] = new VertexPositionColorTexture(new Vector3(0, inputScale, 0f), color, new Vector2(0.5f, 1));

            vertices[4] = new VertexPositionColorTexture(new Vector3(inputScale, -inputScale, -0.4f), color, new Vector2(1, 0));
            vertices[5] = new VertexPositionColorTexture(new Vector3(inputScale, inputScale, -0.4f), color, new Vector2(1, 1));

            // Four triangles, two per half, between the left and middle columns and between the
            // middle and right columns.
            short[] ib = { 2, 1, 0,//front
                                    3, 1, 2,
                                    4, 3, 2,
                                    5, 3, 4};

            AssetManager.specialEffect.Texture = AssetManager.selectorTexture;
            // XNA composes matrices left to right here: offset by inputPos, rotate about the Y
            // axis by angle (so the quad orbits the origin), then move by the player's background
            // position.
            AssetManager.specialEffect.World = Matrix.CreateTranslation(inputPos) * Matrix.CreateRotationY(angle);
            AssetManager.specialEffect.World *= Matrix.CreateTranslation(AssetManager.GetBackgroundPosition(player));
            if (!drawReflection)
            {
                foreach (EffectPass pass in AssetManager.specialEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    GraphicsDevice.DrawUserIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        vertices, 0, 6,
                        ib, 0, 4);
                }
            }
            else
            {
                // The y scale of −1 comes last, mirroring the already placed quad about world y =
                // 0.
                AssetManager.specialEffect.World *= Matrix.CreateScale(new Vector3(1, -1, 1));
                foreach (EffectPass pass in AssetManager.specialEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();

                    GraphicsDevice.DrawUserIndexedPrimitives(
                        PrimitiveType.TriangleList,
                        vertices, 0, 6,
                        ib, 0, 4);
                }
            }
            // Resetting World keeps this transform from leaking into later draws with the shared
            // effect.
            AssetManager.specialEffect.World = Matrix.Identity;
            
        }

        /// <summary>
        /// Builds a ring of nine columns 45° apart at radius 6; column 8 lands at 360° and
        /// coincides with column 0, closing the ring.
        /// </summary>
        public static void drawRowHighLight(GraphicsDevice GraphicsDevice, bool drawReflection, int player, float height, float yOffset, float angleOffset)
        {
            Color color0 = new Color(0, 0, 0, 0);
            Color color1 = new Color(1f, 0f, 0f, 1f);
            VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[9 * 3];

            int[] ib = new int[96];
            {
                Vector3 p;
                Vector2 tc0, tc1;
                for (int i = 0; i < 9; i++)
                {
                    // u = i/2, so the texture repeats every two columns around the ring.
                    tc0 = new Vector2((float)(i % 9) / 2, 0);
                    tc1 = new Vector2((float)(i % 9) / 2, 1);

                    // Each column has a transparent top at height + 0.5, a red middle and a
                    // transparent bottom at height − 2.5, so the band fades out above and below.
                    p = new Vector3(0, height + 0.5f, 6f);
                    p = Vector3.Transform(p, Matrix.CreateRotationY(MathHelper.ToRadians(i * 45f + angleOffset)));
                    vertices[i * 3] = new VertexPositionColorTexture(p, color0, tc0);

                    // The middle vertex drops by cos or sin of yOffset plus 1, a range of 0..2;
                    // alternating even and odd columns makes the red edge zigzag as yOffset
                    // changes.
                    if ((i % 2) == 0)
                        p = new Vector3(0, height - ((float)Math.Cos(yOffset) + 1), 6f);
                    else
                        p = new Vector3(0, height - ((float)Math.Sin(yOffset) + 1), 6f);
                    p = Vector3.Transform(p, Matrix.CreateRotationY(MathHelper.ToRadians(i * 45f + angleOffset)));
                    vertices[i * 3 + 1] = new VertexPositionColorTexture(p, color1, tc1);

                    p = new Vector3(0, height - 2.5f, 6f);
                    p = Vector3.Transform(p, Matrix.CreateRotationY(MathHelper.ToRadians(i * 45f + angleOffset)));
                    vertices[i * 3 + 2] = new VertexPositionColorTexture(p, color0, tc0);

                    // Each segment from column r to i adds four triangles, two in the upper band
                    // and two in the lower, so 8 segments × 12 indices fill all 96 entries.
                    if (i > 0)
                    {
                        int r = i - 1;
                        ib[r * 12] = i * 3;
                        ib[r * 12 + 1] = r * 3 + 1;
                        ib[r * 12 + 2] = r * 3;
                        ib[r * 12 + 3] = i * 3;
                        ib[r * 12 + 4] = i * 3 + 1;
                        ib[r * 12 + 5] = r * 3 + 1;
                        ib[r * 12 + 6] = i * 3 + 1;
                        ib[r * 12 + 7] = r * 3 + 2;
                        ib[r * 12 + 8] = r * 3 + 1;
                        ib[r * 12 + 9] = i * 3 + 1;
                        ib[r * 12 + 10] = i * 3 + 2;
                        ib[r * 12 + 11] = r * 3 + 2;
                    }
                }
            }

            // Additive blending with depth reads but no depth writes lets the glow brighten what
            // is behind it without hiding later geometry; these device states stay set after the
            // method returns.
            GraphicsDevice.BlendState = BlendState.Additive;
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            AssetManager.specialEffect.Texture = AssetManager.hiLightTexture;
            // This multiplies onto the current World, which the other highlight helpers leave at
            // Identity.
            AssetManager.specialEffect.World *= Matrix.CreateTranslation(AssetManager.GetBackgroundPosition(player));
            if (drawReflection)
                AssetManager.specialEffect.World *= Matrix.CreateScale(new Vector3(1, -1, 1));

            foreach (EffectPass pass in AssetManager.specialEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                GraphicsDevice.DrawUserIndexedPrimitives(
                    PrimitiveType.TriangleList,
                    vertices, 0, 9 * 3,
                    ib, 0, 8 * 4);
            }
            AssetManager.specialEffect.World = Matrix.Identity;
        }
    }
}
