/*
 * Shows a short text label for one player's view that rises and fades. Activate places it and
 * gives it one second of life. update moves it upward and counts that second down until the label
 * goes inactive. draw renders it only when the player passed in matches the owner given to
 * Activate. m_bActive is public, so the owner reads and resets it directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Cylinder
{
    public class FloatingText
    {

        /// <summary>
        /// Set by Activate and cleared by update once the remaining time drops below zero; draw
        /// itself does not check it.
        /// </summary>
        public bool m_bActive;
        float m_xPos;
        float m_yPos;
        float m_time;
        string textToDraw;
        int player;
        public FloatingText()
        {
            m_xPos = 0;
            m_yPos = 0;
            m_time = 0;
            m_bActive = false;
            textToDraw = "";
        }

        public void Activate(int _player, string drawThis, float x, float y)
        {
            player = _player;
            textToDraw = drawThis;
            m_xPos = x;
            m_yPos = y;
            // One second of life; draw derives its fade from this value, so the label goes from
            // opaque to transparent over that second.
            m_time = 1.0f;
            m_bActive = true;
        }

        public void update(GameTime gameTime)
        {
            // Rises at 32 units per second, about 0.53 per frame at 60 frames per second.
            m_yPos -= (float)gameTime.ElapsedGameTime.TotalSeconds* 16*2; 
            m_time -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (m_time < 0.0f)
            {
                m_bActive = false;
            }
        }

        public void draw(int _player, GraphicsDevice GraphicsDevice)
        {
            if (player == _player)
            {
                // Falls from 1 toward 0 as the label ages, e.g. 0.5 halfway through its second.
                float alpha = m_time / 1.0f;


                Color[] c = new Color[4];


                // Blue and alpha both follow the fade, so the corners start white and end yellow
                // on even entries and orange on odd ones, where green falls from 1 to 0.5.
                c[0] = new Color(1.0f, 1.0f, alpha, alpha);
                c[1] = new Color(1.0f, 0.5f+alpha/2, alpha, alpha);

                c[2] = new Color(1.0f, 1.0f, alpha, alpha);
                c[3] = new Color(1.0f, 0.5f + alpha / 2, alpha, alpha);


                // Centres the string on m_xPos by subtracting half its width, lifts it by 8, and
                // passes 2*alpha as the last argument, 2 at activation and 1 halfway through.
                text.drawString(GraphicsDevice, textToDraw, (int)(m_xPos - text.getStringWidth(textToDraw,1)/2)
                    , (int)m_yPos- 8, c, 1, 2*alpha);
            }
        }
    }
}
