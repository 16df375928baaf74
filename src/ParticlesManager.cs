/*
 * Caches particle textures by asset name. Init stores the content manager, and GetParticleTexture
 * returns a texture already loaded under that name or loads, records and returns it. The two lists
 * grow together and stay index-aligned, so a name's position also locates its texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Cylinder
{
    class ParticlesManager
    {
        static ContentManager Content;
        static List<Texture2D> particleTextures = new List<Texture2D>();

        static List<String> particleTextureList = new List<String >();//lets us check to see if we have the texture loaded already.

        public static void Init(ContentManager shmupContent, GraphicsDevice GraphicsDevice)
        {
            Content = shmupContent;
            
        }

        public static Texture2D GetParticleTexture(String name)
        {
            // Linear search by exact name; on a miss the texture loads through Content, so Init
            // must have run first.
            for (int i = 0; i < particleTextureList.Count; i++)
            {
                if (particleTextureList[i] == name)
                {
                    return particleTextures[i];
                }
            }
            particleTextures.Add(Content.Load<Texture2D>(name));
            particleTextureList.Add(name);
            return particleTextures[particleTextures.Count - 1];
        }
    }
}
