using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    /// <summary>
    /// Spawns particles over time from a shared template and draws them sorted by distance. A
    /// one-time emitter stops spawning once every slot is used, but its particles keep updating
    /// until they die.
    /// </summary>
    class Emitter
    {
		public Emitter()
		{
		}

		/// <summary>
		/// Only the one-time flag is stored here. Content and name are not used, and the particle
		/// list starts empty.
		/// </summary>
		public Emitter(ContentManager Content, string name, bool oneTime)
		{
            m_oneTime = oneTime;
        }

		// Copy Constructor
        public Emitter(Emitter toCopy)
        {
            // Create a new list of particles
            m_particles = new List<Particle>();

            // Copy the variables
            m_position = toCopy.m_position;
            m_relativePos = toCopy.m_relativePos;
            m_range = toCopy.m_range;
            m_direction = toCopy.m_direction;
            m_startColor = toCopy.m_startColor;
            m_endColor = toCopy.m_endColor;
            m_angle = toCopy.m_angle;
            m_speed = toCopy.m_speed;
            m_speedVariable = toCopy.m_speedVariable;
            m_lifeTime = toCopy.m_lifeTime;
            m_startScale = toCopy.m_startScale;
            m_endScale = toCopy.m_endScale;
            m_fallRate = toCopy.m_fallRate;
            m_addRate = toCopy.m_addRate;
            m_tillNext = toCopy.m_tillNext;
            m_startAlpha = toCopy.m_startAlpha;
            m_endAlpha = toCopy.m_endAlpha;
            m_maxParticles = toCopy.m_maxParticles;
            m_oneTime = toCopy.m_oneTime;
            m_texture = toCopy.m_texture;

            // Create a new particle for each particle
            for (int i = 0; i < m_maxParticles; i++)
            {
                m_particles.Add(new Particle(m_texture,1f));
            }
        }

        ///<summary>
		///Returns true if the emitter or any of its particles is alive
		///</summary>
		public bool GetLife()
		{
			int Count=0;
			// Count the alive particles in the collection
			for(int i=0; i<m_particles.Count; ++i)
			{
				if(m_particles[i].GetLife())
				{
					++Count;
				}
			}
			if(m_alive||Count>0)
			{
				return true;
			}
			return false;
		}

		///<summary>
		///Sets the life of every alive particle
		///</summary>
		public void SetLife(bool alive)
		{
			// For each particle in the collection, set its life
			for(int i=0; i<m_particles.Count; ++i)
			{
				//If the particle isn't alive, skip it
				if(m_particles[i].GetLife())
				{
					m_particles[i].SetLife(alive);
				}
			}
		}

        ///<summary>
        ///Rotates the direction the emitter shoots during update.
        ///<para>
        ///Vector3.x corresponds to a rotation in the Y axis, 
        /// i.e. a rotation in the XZ plane.
        ///</para>
        /// <para>
        ///Vector3.y corresponds to a rotation in the X axis,
        /// i.e. a rotation in the ZY plane.
        ///</para>
        /// <para>
        ///Vector3.z corresponds to a rotation in the Z axis,
        /// i.e. a rotation in the XY plane.
        ///</para>
        ///</summary>
        public void RotateDirection(Vector3 inputVector)
        {
            // Find the amount to rotate the direction
            Matrix rot = Matrix.CreateRotationX(inputVector.X) *
                         Matrix.CreateRotationY(inputVector.Y) *
                         Matrix.CreateRotationZ(inputVector.Z);

            // Rotate the direction
            m_direction = Vector3.Transform(m_direction, rot);
        }

        ///<summary>
        /// Sets the center position of the emitter.
        ///</summary>
        public void SetPosition(Vector3 inputVector)
        {
            m_position = inputVector;
        }

        ///<summary>
        /// Sets the relative position of the emitter.
        ///</summary>
        public void SetRelativePosition(Vector3 inputVector)
        {
            m_relativePos = inputVector;
        }

        ///<summary>
        /// Returns the relative position of the emitter.
        ///</summary>
        public Vector3 GetRelativePosition()
        {
            return m_relativePos;
        }

        ///<summary>
        /// Returns the center position of the emitter.
        ///</summary>
        public Vector3 GetPosition()
        {
            return m_position;
        }

        ///<summary>
        /// Updates all particles.
        ///</summary>
        public void Update(double seconds)
        {
			// Spawning happens only while the emitter is alive. The particle update below still
			// runs after it dies, so live particles can finish.
			if (m_alive){
            // Wait for the next addition
            int Count=0;
            // The timer is reset only when a particle spawns. If no slot is free, it stays
            // negative and the emitter tries again on the next frame.
            m_tillNext -= (float)seconds;

            // If the wait is over
            if (m_tillNext < 0)
            {
				bool canContinue = true;
                // Find a particle that isn't alive
                for (int i = 0; i < m_particles.Count && canContinue!=false; ++i)
                {
                    // A slot is reusable only if it is neither alive nor undead.
                    if (!m_particles[i].GetLife()&&!m_particles[i].Undead())
                    {
                        m_particles[i].SetLife(true);
                        // Each spawn gets its own seed, so particles differ in offset, angle and speed.
                        Random rand = new Random();
                        // Pick a random position in the cubic range
                        Vector3 randomPosition = new Vector3(
                            (float)(rand.NextDouble() * m_range.X) - m_range.X / 2,
                            (float)(rand.NextDouble() * m_range.Y) - m_range.Y / 2,
                            (float)(rand.NextDouble() * m_range.Z) - m_range.Z / 2);
                        m_particles[i].SetPosition(m_position + randomPosition);

                        // Pick the direction, based on the cone rules
                        float angleX = (float)rand.NextDouble() * m_angle;
                        float angleY = (float)rand.NextDouble() * m_angle;
                        float angleZ = (float)rand.NextDouble() * m_angle;
                        Matrix rot = Matrix.CreateRotationX(angleX) *
                                     Matrix.CreateRotationY(angleY) *
                                     Matrix.CreateRotationZ(angleZ);
                        Vector3 direction = Vector3.Transform(m_direction, rot);

                        // The extra speed lies in [0, m_speedVariable) and is added to the base
                        // m_speed.
                        float speed = (float)rand.NextDouble() * m_speedVariable;

                        // Setup the particle with the rand values
                        m_particles[i].SetupParticle(
                            direction,
                            m_startColor,
                            m_endColor,
                            m_speed + speed,
                            m_lifeTime,
                            m_startScale,
                            m_endScale,
                            m_fallRate,
                            m_startAlpha,
                            m_endAlpha,
                            m_oneTime);

                        // Reset the timer until the next addition
                        m_tillNext = m_addRate;
                        canContinue = false;
                    }
					//Count the particles that can't be reused
					else{
						// Counts only the slots scanned before a free one is found. It reaches
						// m_maxParticles only when no slot at all could be reused.
						++Count;	
					}
                }
	            //If none can be reused, let the emitter die if it's a oneTime emitter
            	if(Count==m_maxParticles && m_oneTime){
		            m_alive = false;
		        }
            }
			}

            // For each particle in the collection, update it
            for (int i = 0; i < m_particles.Count; ++i)
            {
                // Runs whether or not the emitter is alive.
                m_particles[i].Update(seconds);
            }
        }

        ///<summary>
        /// Draws all particles.
        ///</summary>
        public void Draw(GraphicsDevice GraphicsDevice, BasicEffect inputEffect)
        {
            // Sorts the shared list in place, farthest from the camera first, so blended particles
            // draw back to front. The sort is quadratic in the particle count. The effect's World
            // translation offsets each particle.
            for (int a = 0; a < m_particles.Count; a++)
            {
                for (int b = a + 1; b < m_particles.Count; b++)
                {
                    if (m_particles[b].GetDistanceFromCamera(inputEffect.World.Translation) >
                        m_particles[a].GetDistanceFromCamera(inputEffect.World.Translation))
                    {
                        Particle temp = m_particles[b];
                        m_particles[b] = m_particles[a];
                        m_particles[a] = temp;
                    }
                }
            }

            // For each particle in the collection, draw it using the inputEffect
            for (int i = 0; i < m_particles.Count; ++i)
            {
                m_particles[i].Draw(GraphicsDevice, inputEffect);
            }
        }

        // Variables for the position of the emitter
        private Vector3 m_position = new Vector3(0.0f);
        private Vector3 m_relativePos;

        // Variables to determine how to move the emitter
        private Vector3 m_range;
        private Vector3 m_direction;
        private Vector3 m_startColor;
        private Vector3 m_endColor;

        private float m_angle;
        private float m_speed;
        private float m_speedVariable;
        private float m_lifeTime;
        private float m_startScale;
        private float m_endScale;
        private float m_fallRate;
        private float m_addRate;
        private float m_tillNext;
        private float m_startAlpha;
        private float m_endAlpha;

        private int m_maxParticles;
        private bool m_oneTime;
        private bool m_alive=true;

        private List<Particle> m_particles = new List<Particle>();

        private Texture2D m_texture;
    }
}
