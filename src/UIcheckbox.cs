/*
 * Draws a labelled checkbox from the same sheet cells the button uses: a 52-pixel box flush with
 * the element's right edge, and the label centred in the space to its left. Each state has its own
 * drawing method with its own tint and alpha. draw never shows the tick and drawChecked always
 * does, while drawSelected and drawDisabled show it only while bIsChecked, set through SetChecked,
 * is true. All pieces use absolute positions, so the shared effect's World matrix is left alone.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    public class UIcheckbox : UIelement
    {
        /// <summary>
        /// The height is fixed at 52 to match the box tile. A new checkbox starts unchecked and
        /// enabled.
        /// </summary>
        public UIcheckbox(string title, float x, float y, float w, int actionId)
        {
            name = title;
            xPos = x;
            yPos = y;
            width = w;
            height  = 52;

            bIsChecked = false;
            bIsDisabled = false;

            m_action = actionId;

        }
 
    
        // Wrap drawImage to give it my asset sheet !
        // override the base function
        public override void draw( GraphicsDevice GraphicsDevice )
        {
   
            // Draw standard button ~ greys
            Color[] drawColor = new Color[]
	        {
		        Color.White, 
		        Color.White, 
		        Color.White, 
		        Color.White
	        };
 
            // Draw right first!
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 52, this.yPos, 
                               12, 52,
                                48, 256, 
                                12, 52, drawColor, true, false);

            // The box covers the last 52 pixels of the width. A mirrored 12-pixel cap sits at
            // xPos+width-52, this 28-pixel body stretched from (36,256) follows, and the 12-pixel
            // cap at xPos+width-12 ends at xPos+width.
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-40, this.yPos,  
                                28, 52,
                                36, 256,
                                12, 52, drawColor, false, false );

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-12, this.yPos, 
                                12, 52, 
                                48, 256, 
                                12, 52, drawColor, false, false);

            // The label is centred in the width-52 pixels left of the box. Width 300 with a
            // 100-pixel string gives xPos + 74. No tick is drawn here, whatever bIsChecked holds.
            text.drawString( GraphicsDevice, this.name, (int)(this.xPos+((this.width-52) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, drawColor, 1.0f);
        }

        /// <summary>
        /// Draws the box in the bluish pressed tint and always adds the tick, without reading
        /// bIsChecked.
        /// </summary>
        public override void drawChecked( GraphicsDevice GraphicsDevice )
        {
            // Draw standard button ~ bluish
            Color[] drawColor = new Color[]
	        {
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f), 
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f), 
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f), 
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f)
	        };

            Color[] textColor = new Color[]
	        {
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f), 
		        new Color( 0.3f, 0.6f, 1.0f, 1.0f), 
		        new Color( 0.8f, 0.8f, 1.0f, 1.0f), 
		        new Color( 0.3f, 0.6f, 1.0f, 1.0f), 
	        };

            Color[] iconColor = new Color[]
	        {
		        new Color( 0.8f, 0.8f, 1.0f, 0.667f), 
		        new Color( 0.8f, 0.8f, 1.0f, 0.667f), 
		        new Color( 0.8f, 0.8f, 1.0f, 0.667f), 
		        new Color( 0.8f, 0.8f, 1.0f, 0.667f)
	        };

            // Draw right first!
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 52, this.yPos, 
                               12, 52,
                                48, 256,
                                12, 52, drawColor, true, false);

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-40, this.yPos,  
                                28, 52,
                                36, 256,
                                12, 52, drawColor, false, false );

            // After this cap, the tick (32x32 cell at 274,478) goes at xPos+width-42, yPos+10,
            // which is 10 pixels in from each edge of the 52-pixel box.
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-12, this.yPos, 
                                12, 52,
                                48, 256, 
                                12, 52, drawColor, false, false);

            // Now, draw the icon
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 42, this.yPos+10,
                                32.0f, 32.0f, 
                                274, 478, 32.0f, 32.0f, iconColor, false, false );
                
            // Same label position as draw, using the two-tone textColor.
            text.drawString( GraphicsDevice, name, (int)(this.xPos+((this.width-52) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, textColor, 1.0f);
        }

        // override the darw selected
        public override void drawSelected( GraphicsDevice GraphicsDevice )
        {
            // The highlighted state is tinted pale yellow, with an orange-toned label.
            Color[] drawColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f), 
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f), 
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f), 
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f)
	        };

            Color[] textColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f), 
		        new Color( 1.0f, 0.6f, 0.3f, 1.0f), 
		        new Color( 1.0f, 1.0f, 0.6f, 1.0f), 
		        new Color( 1.0f, 0.6f, 0.3f, 1.0f)
	        };

            Color[] iconColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 0.6f, 0.667f), 
		        new Color( 1.0f, 1.0f, 0.6f, 0.667f), 
		        new Color( 1.0f, 1.0f, 0.6f, 0.667f), 
		        new Color( 1.0f, 1.0f, 0.6f, 0.667f)
	        };
            // Draw right first!
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 52, this.yPos, 
                               12, 52,
                                48, 256,
                                12, 52, drawColor, true, false);

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-40, this.yPos,  
                                28, 52,
                                36, 256,
                                12, 52, drawColor, false, false );

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-12, this.yPos, 
                                12, 52, 
                                48, 256, 
                                12, 52, drawColor, false, false);

            // Now, draw the icon
            if(this.bIsChecked)
            {
                // The tick appears only while checked, at the same 10-pixel inset as in
                // drawChecked.
                UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 42, this.yPos+10,
                                32.0f, 32.0f, 
                                274, 478, 32.0f, 32.0f, iconColor, false, false );
            }
  
            text.drawString( GraphicsDevice, this.name, (int)(this.xPos+((this.width-52) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, textColor, 1.0f);
        }

        /// <summary>
        /// Every piece is white at half alpha, including the label.
        /// </summary>
        public override void drawDisabled( GraphicsDevice GraphicsDevice )
        {
            // Draw standard button ~ nasty blacks whites and greys
            Color[] drawColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f)
	        };

            Color[] textColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.5f)
	        };


            // The tick is fainter still, at 0.333 alpha, and is drawn only when checked.
            Color[] iconColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 1.0f, 0.333f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.333f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.333f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.333f)
            };

            // Draw right first!
            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 52, this.yPos, 
                               12, 52,
                                48, 256,
                                12, 52, drawColor, true, false);

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-40, this.yPos,  
                                28, 52,
                                36, 256,
                                12, 52, drawColor, false, false );

            UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width-12, this.yPos, 
                                12, 52, 
                                48, 256, 
                                12, 52, drawColor, false, false);

            // Now, draw the icon
            if(this.bIsChecked)
            {
                UIimage.drawImage( GraphicsDevice,
                                AssetManager.UIelementsEffect,
                                this.xPos+width - 42, this.yPos+10,
                                32.0f, 32.0f, 
                                274, 478, 32.0f, 32.0f, iconColor, false, false );
            }
  
            text.drawString( GraphicsDevice, this.name, (int)(this.xPos+((this.width-52) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, textColor, 1.0f);
        }


        // Whether it's checked
        public override void SetChecked(bool check)
        {
            // Only stores the flag. It shows up in drawSelected and drawDisabled, which read
            // bIsChecked, while draw and drawChecked ignore it.
            this.bIsChecked = check;
        }
    }
}
