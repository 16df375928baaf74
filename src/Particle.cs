/*
 * Moves a camera-facing particle along a normalized direction, sinks it by a fall rate and blends
 * its scale, colour and alpha from start to end values over its lifetime. SetupParticle loads
 * those values and Update advances them by elapsed seconds, marking the particle dead once its
 * lifetime runs out. Draw reads the caller's world transform and builds a billboard world matrix
 * in AssetManager.specialEffect. Liveness is read and written through GetLife and SetLife, and
 * Undead reports a stored flag.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cylinder
{
    class Particle
    {
        Texture2D m_texture;
        Vector3 m_position;
        Vector3 m_scale;
        Vector3 m_rotation;
        /// <summary>
        /// Draw checks this flag; SetupParticle leaves it unchanged, so it is set through SetLife.
        /// </summary>
        bool m_alive;
        bool m_undead;
        Vector3 m_direction;
        Vector3 m_currentColor;
        Vector3 m_startColor;
        Vector3 m_endColor;
        float m_currentAlpha;
        float m_speed;
        float m_lifeSpan;
        float m_lifeTime;
        float m_startScale;
        float m_endScale;
        float m_fallRate;
        float m_startAlpha;
        float m_endAlpha;

        int[] triangleListIndices;

        public Particle(Texture2D inputTexture, float size)
        {
            m_texture = inputTexture;
            m_scale = new Vector3(size);
            m_currentColor = new Vector3(1);
            m_currentAlpha = 1;
            InitializePointList(Color.White);
            InitializeTriangleList();
        }

        public void SetupParticle(Vector3 direction, Vector3 startColor, Vector3 endColor, float speed, float lifeTime, float startScale, float endScale, float fallRate, float startAlpha, float endAlpha, bool undead)
        {
            // Both fields start equal: m_lifeSpan keeps the total for the progress fraction, while
            // m_lifeTime counts down.
            m_lifeSpan = m_lifeTime = lifeTime;
            m_undead = undead;
            m_direction = direction;
            // Normalized so that speed alone decides the distance covered per second.
            m_direction.Normalize();
            m_speed = speed;
            m_fallRate = fallRate;
            m_startScale = startScale;
            m_endScale = endScale;
            m_startColor = startColor;
            m_endColor = endColor;
            m_startAlpha = startAlpha;
            m_endAlpha = endAlpha;
        }

        public bool GetLife()
        {
            return m_alive;
        }
        public bool Undead()
        {
            return m_undead;
        }

        public void SetLife(bool life)
        {
            this.m_alive = life;
        }

        void InitializePointList(Color tmpColor)
        {
        }

        void InitializeTriangleList()
        {
            // Indices for two triangles over four corners, (0,1,2) and (2,1,3), which together
            // cover a quad.
            triangleListIndices = new int[6];
            triangleListIndices[0] = 0;
            triangleListIndices[1] = 1;
            triangleListIndices[2] = 2;
            triangleListIndices[3] = 2;
            triangleListIndices[4] = 1;
            triangleListIndices[5] = 3;
        }

        public void SetScale(Vector3 inputVector)
        {
            m_scale = inputVector;
        }

        public void SetRotationDegrees(Vector3 inputVector)
        {
            m_rotation = inputVector;

            // Converts degrees to radians, so 90 becomes about 1.571.
            m_rotation.X = m_rotation.X * (float)Math.PI / 180;
            m_rotation.Y = m_rotation.Y * (float)Math.PI / 180;
            m_rotation.Z = m_rotation.Z * (float)Math.PI / 180;
        }

        public void SetRotation(Vector3 inputVector)
        {
            m_rotation = inputVector;
        }

        public void SetPosition(Vector3 inputVector)
        {
            m_position = inputVector;
        }

        public void SetPosition2D(Vector3 inputVector)
        {
            m_position = inputVector;
        }

        public Vector2 GetPosition2D()
        {

            // Drops Y and returns X and Z, treating the ground plane as the 2D plane.
            return new Vector2(m_position.X, m_position.Z);
        }

        public float GetDistanceFromCamera(Vector3 worldTranslation)
        {
            // Inverting the view matrix gives the camera's world transform, whose translation is
            // the camera position. The squared length is returned, which is enough for comparing
            // distances without a square root.
            Vector3 dirFromCam = m_position + worldTranslation - Matrix.Invert(AssetManager.worldEffect.View).Translation;
            return dirFromCam.LengthSquared();
        }

        public float GetRadius()
        {
            // Uses X alone; Update keeps all three scale components equal, but SetScale can make
            // them differ.
            return m_scale.X;
        }

        public void Update(double seconds)
        {
            m_lifeTime -= (float)seconds;

            if (m_lifeTime < 0)
            {
                m_alive = false;
            }
            else
            {
                //need to move the particle based on its direction, speed, and seconds/
                Vector3 newStuff = m_direction * ((float)seconds * m_speed);

                // Downward drift is fallRate squared per second, whatever the sign of fallRate, so
                // fallRate 2 sinks 4 units per second on top of the directional move.
                newStuff.Y = newStuff.Y - m_fallRate * m_fallRate * (float)seconds;
                m_position += newStuff;

                //need to change the Scale, Color, and Alpha values by our singular data.
                float percentLife = (m_lifeSpan - m_lifeTime) / m_lifeSpan;

                // Linear blend; a scale from 1 to 3 at 0.75 gives 2.5, and colour and alpha blend
                // the same way.
                float currScale = m_startScale + (m_endScale - m_startScale) * (percentLife);
                m_scale = new Vector3(currScale);

                m_currentColor = m_startColor + (m_endColor - m_startColor) * (percentLife);
                m_currentAlpha = m_startAlpha + (m_endAlpha - m_startAlpha) * (percentLife);

                InitializePointList(new Color(m_currentColor.X, m_currentColor.Y, m_currentColor.Z, m_currentAlpha));
            }
        }
        public void Draw(GraphicsDevice GraphicsDevice, BasicEffect inputEffect)
        {
            if (m_alive)
            {
                Quaternion q;
                Vector3 s, t;
                Matrix temp = inputEffect.World;
                // The caller's scale multiplies the particle's own scale, its translation offsets
                // the billboard position, and its rotation is applied after the billboard.
                temp.Decompose(out s, out q, out t);

                // Camera position and forward come from specialEffect's inverted view, whereas
                // GetDistanceFromCamera uses worldEffect's view.
                Matrix camera = Matrix.Invert(AssetManager.specialEffect.View);
                AssetManager.specialEffect.World = (
                    Matrix.CreateScale(m_scale) *
                    Matrix.CreateScale(s) *
                    Matrix.CreateBillboard(m_position + t, camera.Translation, Vector3.Up, camera.Forward)
                    * Matrix.CreateFromQuaternion(q)
                    );
            }
        }
    }
}
