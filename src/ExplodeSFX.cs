using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    /// <summary>
    /// A burst of four rings launched one after another from one centre. It stays active while any
    /// ring is active.
    /// </summary>
    public class ExplodeSFX
    {
        public bool m_bActive; //Can it be updated/drawn, is it still alive?
        private RingSFX[] rings; //The rings that make up the explosion.
        private Vector3 m_Position; //Center point of the explosion.
        private Vector3 m_Rotation; //Rotation vector for all rings for this explosion.
        private float[] m_Scale = new float[2]; //Range of scales for the explosion.
        private Color m_Color; //Color of the explosion.
        private int m_count; //Number of rings shown.
        private float m_time; //Keeps up with the progression of the explosion.

        public ExplodeSFX() //Initial state, it does not exist.
        {
            m_Position = new Vector3();
            m_Color = Color.Black;
            rings = new RingSFX[4]; //4 rings per explosion.
            for (int i = 0; i < 4; i++)
            {
                rings[i] = new RingSFX();
            }
            m_count = 0;
            m_time = 0.0f;
            m_bActive = false; //Does not exist yet, wait for activation to begin update/drawing.
        }

        /// <summary>
        /// The scale values are copied, so later changes to the caller's array do not affect this
        /// explosion. The array needs at least two entries.
        /// </summary>
        public void Activate(Vector3 position, Color color, float[] scale) //Transition to alive state.
        {
            m_Position = position;
            m_Color = color;

            m_Scale[0] = scale[0];
            m_Scale[1] = scale[1];

            //Random number generator.
            Random rnd = new Random();

            //Axis Rotation
            m_Rotation = new Vector3((float)rnd.NextDouble() * 2.0f * (float)Math.PI,
                (float)rnd.NextDouble() *2.0f * (float)Math.PI,
                (float)rnd.NextDouble() * 2.0f * (float)Math.PI);

            m_count = 0; //Reset ring count.

            //Launch first ring in list upon activation.
            rings[m_count].Activate(m_Position, m_Rotation, m_Scale, m_Color, 0.0f, 0.4f);
            m_count++;

            //Set time before next ring launch.
            m_time = 0.15f;
            m_bActive = true;
        }

        public void update(GameTime gameTime) //Rings in the explosion need to be updated.
        {
            // Activity is recomputed each frame from the rings, so the explosion goes inactive
            // once every ring has finished.
            m_bActive = false;
            for (int i = 0; i < 4; i++)
            {
                if (rings[i].m_bActive)
                {
                    rings[i].update(gameTime);
                    m_bActive = true;
                }
            }

            float fExplodeProg = m_time / 0.15f; //Compare explosion progress.
            // With one ring launched, the next launches when m_time/0.15 < 0.75, about 0.04 s
            // after activation; the fourth goes at below 0.25, about 0.11 s.
            float fRadiate = (4 - m_count) / 4.0f; //Compare ring activation.

            if (fExplodeProg < fRadiate && m_count != 4) //Launch next ring.
            {
                Vector3 Rotation; //Calculated rotation.
                // Each later ring is turned a quarter turn about X, Y or Z in turn, so the rings
                // spread across different planes.
                if (m_count % 3 == 0) //Every third pass...
                    Rotation = new Vector3(m_Rotation.X + ((float)Math.PI / 2.0f), m_Rotation.Y, m_Rotation.Z);
                else if (m_count % 3 == 1) //Every other third pass...
                    Rotation = new Vector3(m_Rotation.X, m_Rotation.Y + ((float)Math.PI / 2.0f), m_Rotation.Z);
                else //Every third pass...
                    Rotation = new Vector3(m_Rotation.X, m_Rotation.Y, m_Rotation.Z + ((float)Math.PI / 2.0f));

                //Activate next ring.
                rings[m_count].Activate(m_Position, Rotation, m_Scale, m_Color, 0.0f, 0.4f);
                m_count++;
            }

            //Update time passsed.
            m_time -= (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        public void draw(GraphicsDevice GraphicsDevice, bool drawReflection)
        {
            for (int i = 0; i < 4; i++)
            {
                if (rings[i].m_bActive)
                {
                    rings[i].draw(GraphicsDevice, drawReflection);
                }
            }
        }
    }
}
