/*
 * Runs a timed ring effect. Activate sets its position, rotation, start and end scale, colour,
 * per-update spin and lifetime. Each update moves the scale from the first value toward the
 * second, spins the ring about Z, and clears m_bActive when the time runs out. Draw renders the
 * ring as a textured quad through the shared effect, fading it over the second half of its life,
 * then resets that effect's World.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Cylinder
{
  public class RingSFX
  {
    public bool m_bActive;
    Vector3 m_Position;
    Vector3 m_Rotation;
    float[] m_Scales = new float[2];
    float m_currentScale;
    Color m_color;
    float m_spin;

    float m_totalTime;
    float m_time;

    public RingSFX()
    {
      m_Position = new Vector3();
      m_Rotation = new Vector3();
      m_Scales[0] = 0;
      m_Scales[1] = 0;
      m_time = m_totalTime = 0;

      m_bActive = false;
    }

    public void Activate(Vector3 inputPos, Vector3 inputRot, float[] inputScale, Color color, float spin, float time)
    {
      m_Position = inputPos;
      m_Rotation = inputRot;
      // inputScale needs at least two entries; copying them into the ring's own array keeps later
      // changes to the caller's array from affecting the ring.
      m_Scales[0] = inputScale[0];
      m_Scales[1] = inputScale[1];
      m_currentScale = inputScale[0];
      m_color = color;
      m_time = m_totalTime = time;
      m_spin = spin;
      m_bActive = true;
    }

		public void update(GameTime gameTime)
		{
      // Linear interpolation, computed before the decrement. With scales {1, 3} and half the time
      // left: 3 + (1 - 3) * 0.5 = 2.
      m_currentScale = m_Scales[1] + (m_Scales[0] - m_Scales[1]) * (m_time / m_totalTime);
      m_time -= (float)gameTime.ElapsedGameTime.TotalSeconds;
      // Spin is added once per call, whatever the elapsed seconds.
      m_Rotation.Z += m_spin;
      if(m_time <= 0 )
      {
        m_bActive = false;
      }
		}

    public void draw(GraphicsDevice GraphicsDevice, bool drawReflection)
    {

      AssetManager.specialEffect.Texture = AssetManager.ringTexture;

      AssetManager.specialEffect.World = Matrix.CreateRotationZ(m_Rotation.Z) *
                                         Matrix.CreateRotationY(m_Rotation.Y) *
                                         Matrix.CreateRotationX(m_Rotation.X) *
                                         Matrix.CreateScale(m_currentScale) *
                                         Matrix.CreateTranslation(m_Position);

      // Alpha stays 1 until half the time remains. With total 2 and time 0.5: 0.5 * 2 / 2 = 0.5,
      // so A = 127.
      float alpha = MathHelper.Clamp(m_time * 2 / m_totalTime, 0.0f, 1.0f);

      Color[] uiColor = new Color[4] { new Color( m_color.ToVector3()), new Color(m_color.ToVector3()), 
                                       new Color(m_color.ToVector3()), new Color(m_color.ToVector3()) };

      uiColor[0].A = (byte)(alpha * 255);
      uiColor[1].A = (byte)(alpha * 255);
      uiColor[2].A = (byte)(alpha * 255);
      uiColor[3].A = (byte)(alpha * 255);
      
      if (drawReflection == false)
      {
        UIimage.drawImage(  GraphicsDevice,
                            AssetManager.specialEffect,
                            -1.0f,
                            -1.0f,
                            2,
                            2,
                            0,
                            0,
                            512,
                            512,
                            uiColor, false, false);
      }

      else
      {
        // Applied after the translation, so the placed ring is mirrored across y = 0.
        AssetManager.specialEffect.World *= Matrix.CreateScale(1.0f, -1.0f, 1.0f);
        UIimage.drawImage(  GraphicsDevice,
                            AssetManager.specialEffect,
                            -1.0f,
                            -1.0f,
                            2,
                            2,
                            0,
                            0,
                            512,
                            512,
                            uiColor, false, false);
      }

      // Resets the shared effect so this ring's transform is not carried into later draws.
      AssetManager.specialEffect.World = Matrix.Identity;


    }

  }
}
