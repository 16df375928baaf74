/*
 * Runs a timed beam effect for one player. Activate stores the player's height, angle, colour and
 * duration and sets the active flag. Update counts the remaining time down each frame, clears the
 * flag once it falls below zero, and widens the beam. Draw renders two tilted quads through the
 * shared AssetManager effect, optionally flipped in Y for a reflection pass. It then resets that
 * effect's World matrix to identity.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cylinder
{
    public class BeamSFX
    {
        /// <summary>
        /// Set by Activate and cleared by Update, but neither Update nor Draw checks it, so callers
        /// decide whether to run them.
        /// </summary>
        public bool m_bActive;
        int player;

        float m_height;
        float m_angle;
        float m_currentScale;
        Color m_color;

        /// <summary>
        /// Keeps the full duration so scale and alpha can be worked out as fractions of it. Both
        /// ratios divide by it, so Activate needs a positive time.
        /// </summary>
        float m_totalTime;
        float m_time;

        public BeamSFX()
        {
            m_height = 0;
            m_angle = 0;
            m_currentScale = 0;
            m_color = Color.Black;
            m_totalTime = 0;
            m_time = 0;
            m_bActive = false;
        }

        /// <summary>
        /// Startsup the Beam sfx effect
        /// </summary>
        /// <param name="_player"> Player's Beam to activate only </param>
        /// <param name="inputHeight"> Height of the player </param>
        /// <param name="inputAngle"> Angle of the player (to shoot)</param>
        /// <param name="inputTime"> Time Beam exists for </param>
        public void Activate(int _player, float inputHeight,  float inputAngle, Color inputColor, float inputTime)
        {
            player = _player;
            m_height = inputHeight;
            m_angle = inputAngle;

            // Matches what Update's formula gives with all of the time still remaining.
            m_currentScale = 10f;
            m_color = inputColor;

            m_totalTime = m_time = inputTime;

            m_bActive = true;
        }

        public void Update(GameTime gameTime)
        {
            m_time -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_time < 0)
            {
                m_bActive = false;
            }

            // Width grows linearly from 10 to 30 as time runs out. For example, halfway through,
            // (1 - 0.5) * 20 + 10 = 20.
            m_currentScale = ((1f - m_time / m_totalTime) * 20 ) + 10;
        }

        public void Draw(GraphicsDevice GraphicsDevice, bool drawReflection)
        {
            AssetManager.specialEffect.Texture = AssetManager.beamTexture;

            // Stretches the quad along X to the beam width, tilts it 45 degrees about X, and turns
            // it to the player's angle plus 90 degrees. It then lifts it to the player's height
            // and finally moves it to that player's background position.
            AssetManager.specialEffect.World = Matrix.CreateScale(new Vector3(m_currentScale, 1, 1)) *
                Matrix.CreateRotationX(MathHelper.ToRadians(45)) * Matrix.CreateRotationY(MathHelper.ToRadians(m_angle + 90))
                * Matrix.CreateTranslation(new Vector3(0, m_height, 0));
            AssetManager.specialEffect.World *= Matrix.CreateTranslation(AssetManager.GetBackgroundPosition(player));

            // Alpha starts at 2 and the Color constructor clamps it to 1, so the beam stays
            // opaque for the first half and fades linearly over the second. For example, at three
            // quarters elapsed, alpha is 0.5.
            float alpha = (m_time * 2 / m_totalTime);

            // All four corners share one colour, so the quad fades evenly.
            Color[] color = new Color[4];
            color[0] = new Color(m_color, alpha);
            color[1] = new Color(m_color, alpha);
            color[2] = new Color(m_color, alpha);
            color[3] = new Color(m_color, alpha);

            if(!drawReflection)
            {
                UIimage.drawImage(GraphicsDevice, AssetManager.specialEffect,
                -1, -1, 2, 2, 0, 0, 512, 512, color, false, false);
            }
            else
            {
                // Appending the Y flip after the translations mirrors the whole beam, height and
                // position included, for the reflection pass.
                AssetManager.specialEffect.World *= Matrix.CreateScale(new Vector3(1, -1, 1));
                UIimage.drawImage(GraphicsDevice, AssetManager.specialEffect,
                -1, -1, 2, 2, 0, 0, 512, 512, color, false, false);
            }

            // The second quad is tilted -45 degrees, so it is at right angles to the first.
            AssetManager.specialEffect.World = Matrix.CreateScale(new Vector3(m_currentScale, 1, 1)) *
                Matrix.CreateRotationX(MathHelper.ToRadians(-45)) * Matrix.CreateRotationY(MathHelper.ToRadians(m_angle+90))
                * Matrix.CreateTranslation(new Vector3(0, m_height, 0));
            AssetManager.specialEffect.World *= Matrix.CreateTranslation(AssetManager.GetBackgroundPosition(player));
          
            if(!drawReflection)
            {
                UIimage.drawImage(GraphicsDevice, AssetManager.specialEffect,
                -1, -1, 2, 2, 0, 0, 512, 512, color, false, false);
            }
            else
            {
                AssetManager.specialEffect.World *= Matrix.CreateScale(new Vector3(1, -1, 1));
                UIimage.drawImage(GraphicsDevice, AssetManager.specialEffect,
                -1, -1, 2, 2, 0, 0, 512, 512, color, false, false);
            }

            // Resets the shared effect so later drawing with it does not inherit the beam's
            // transform.
            AssetManager.specialEffect.World = Matrix.Identity;
            
        }
    }
}
