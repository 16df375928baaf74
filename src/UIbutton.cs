/*
 * Draws a UI button from stretched pieces of the shared UI sprite sheet, with one drawing method
 * per visual state: normal (draw), highlighted (drawSelected), pressed (drawDown) and disabled,
 * which reuses draw. The constructors store a position, title, icon offset, mirror flags and an
 * angle step. Each draw method branches on that data into one of four layouts: a 75-pixel square
 * arrow tile for special types 1 and 2, a 52-pixel icon-only square when the title is empty, or a
 * titled bar with or without a leading icon. Icons are drawn under a translation set on the shared
 * effect's World matrix, and Identity is restored afterwards so every other piece can use absolute
 * coordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    public class UIbutton : UIelement
    {
        /// <summary>
        /// True when the constructor got a non-zero iconPos. For a titled button it chooses between
        /// the icon-plus-label layout and the label-only layout. Buttons with an empty title draw
        /// their icon whatever this holds.
        /// </summary>
        bool    bDrawIcon;
        /// <summary>
        /// Horizontal source offset of the icon in the sheet. Normal buttons read a 32x32 cell on
        /// row 478 at this offset, and special buttons read a 36x36 cell on row 114.
        /// </summary>
        int     m_IconPos;

        /// <summary>
        /// Passed as the two flip flags of every icon draw. The special LEFT button sets bMirrorX
        /// so that the single arrow cell at offset 32 also serves the opposite direction.
        /// </summary>
        bool    bMirrorX;
        bool    bMirrorY;

        /// <summary>
        /// Starts at zero, and every call to draw, drawSelected or drawDown adds rotateAngle to it.
        /// After 8 calls on a LEFT button it holds 8 × 11.25 = 90.
        /// </summary>
        float   currentAngle;
        /// <summary>
        /// Step added to currentAngle on each draw call: 11.25 for LEFT, -11.25 for RIGHT, and the
        /// angle argument for titled buttons, which is 0 when the basic constructor is used.
        /// </summary>
        float   rotateAngle;

        /// <summary>
        /// 0 for buttons built through ConstructButton. The values 1 (LEFT) and 2 (RIGHT) send
        /// every draw method down the 75x75 arrow-tile path, and any other value falls through to
        /// the normal paths.
        /// </summary>
        int     m_SpecialType;

        // Constructors
        // Constructor - basic button (text)
        public UIbutton(string title, float x, float y, float w, int iconPos, int actionId)
        {
            // Same as the image constructor with both mirror flags off and a zero angle step.
            ConstructButton(title, x, y, w, iconPos, actionId, false, false, 0.0f);
        }

        // Constructor - to handle images too..
        public UIbutton(string title, float x, float y, float w, int iconPos, int actionId, bool mirrorX, bool mirrorY, float angle)
        {
            // Exposes mirroring and the angle step; everything else is set exactly as for the
            // basic constructor.
            ConstructButton(title, x, y, w, iconPos, actionId, mirrorX, mirrorY, angle);
        }

        // Constructor - special: left/right buttons on same row
        public UIbutton(int specialType, float x, float y, int actionId)
        {
            // The title, size and icon come from specialType rather than from arguments.
            ConstructSpecialButton(specialType, x, y, actionId);
        }

        // This constructor does the actual creation of the button
        void ConstructButton(string title, float x, float y, float w, int iconPos, int actionId, bool mirrorX, bool mirrorY, float angle)
        {
            // Width comes from the caller, but the height is fixed at 52 to match the
            // 52-pixel-tall tiles that every normal draw path uses.
            name    = title;
            xPos    = x;
            yPos    = y;
            width   = w;
            height  = 52;

            // A zero icon position means "no icon". As a result, an icon stored at sheet offset 0
            // can never appear beside a title, although empty-title buttons still draw whatever
            // sits there.
            bDrawIcon = iconPos == 0 ? false : true;
            m_IconPos = iconPos;
            m_action = actionId;

            bMirrorX    = mirrorX;
            bMirrorY    = mirrorY;

            currentAngle    = 0;
            rotateAngle     = angle;

            // Forcing 0 here makes the draw methods take the normal paths, even on an object that
            // was first set up as a special button.
            m_SpecialType = 0;

        }

        // This one creates a special button 
        void ConstructSpecialButton(int specialType, float x, float y, int actionId)
        {
            m_SpecialType = specialType;
            // Values other than 1 and 2 match no case, so only m_SpecialType is assigned and every
            // other field keeps its current value.
            switch(specialType)
            {
                case 1: // LEFT
                    name = "";
                    xPos = x;
                    yPos = y;
                    // A 75x75 square, matching the 16 + 43 + 16 pixel tile that the special draw
                    // paths lay out.
                    width = 75;
                    height = 75;

                    bDrawIcon = true;
                    // LEFT and RIGHT read the same icon cell at sheet offset 32. They differ only
                    // in the X mirror and the sign of the angle step.
                    m_IconPos = 32;
                    m_action = actionId;

                    bMirrorX = true;
                    bMirrorY = false;

                    currentAngle = 0;
                    rotateAngle = 11.25f;

                    break;

                case 2: // RIGHT

                    name = "";
                    xPos = x;
                    yPos = y;
                    width = 75;
                    height = 75;

                    bDrawIcon = true;
                    m_IconPos = 32;
                    m_action = actionId;

                    bMirrorX = false;
                    bMirrorY = false;

                    currentAngle = 0;
                    rotateAngle = -11.25f;

                    break;
            }
        }


        // Wrap drawImage to give it my asset sheet !
        // override the base function
        public override void draw( GraphicsDevice GraphicsDevice )
        {
            // Takes the first matching layout: special arrow tile, then icon-only square for an
            // empty title, then a titled bar with or without an icon. Most tiles are a left cap, a
            // stretched middle and a closing cap, where the closing cap is often the left cap
            // drawn mirrored in X.
            currentAngle += rotateAngle;
   
            // Draw standard button ~ greys
            Color[] drawColor = new Color[]
	        {
		        Color.White, 
		        Color.White, 
		        Color.White, 
		        Color.White
	        };

            // Icons are tinted white at 0.667 alpha in this state, so they are drawn partly
            // transparent over the tile.
            Color[] iconColor = new Color[]
	        {
		        new Color( 1.0f, 1.0f, 1.0f, 0.667f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.667f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.667f), 
		        new Color( 1.0f, 1.0f, 1.0f, 0.667f)
	        };

            // Widths 16 + 43 + 16 add up to the 75-pixel button. The middle stretches the 16-pixel
            // slice at sheet (16,178) to 43 pixels, and the right cap is the left cap at (0,178)
            // mirrored.
            if(this.m_SpecialType == 1 || this.m_SpecialType == 2)
            {
                // Draw left
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos, this.yPos,  
                                   0.0f, 178,
                                   16.0f, 75 );

                // Draw middle
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos + 16.0f, this.yPos, 
                                   43.0f, 75,
                                   16, 178, 
                                   16.0f, 75 );

                // Draw right
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos + 16.0f + 43.0f, this.yPos, 
                                   16.0f, 75,
                                   0, 178, 
                                   16.0f, 75, drawColor, true, false);

                // Now, draw the icon
                AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 19 + 18, yPos + 19 + 18, 0);
                // The icon spans -18 to +18 around the origin, and World moves that origin to
                // xPos+37, yPos+37. This puts the 36-pixel icon 19 pixels in from the tile's left
                // and top edges, about central in 75 pixels.
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   -18.0f, -18.0f, 36.0f, 36.0f, 
                                   m_IconPos, 114, 36.0f, 36.0f, iconColor, bMirrorX, bMirrorY );
                // The effect is shared through AssetManager. Any drawImage call that follows
                // passes absolute positions and would be shifted by a translation left in World.
                AssetManager.UIelementsEffect.World = Matrix.Identity;
            }
            else
            {
                // Normal colour scheme
                if(name.Length == 0)
                {
                    // Draw left
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos, this.yPos,  
                                       0, 256,
                                       12, 52 );

                    // Draw middle
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12, this.yPos, 
                                       28, 52,
                                       12, 256, 
                                       12, 52 );

                    // Draw right
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12+28, this.yPos, 
                                       12, 52,
                                       0, 256, 
                                       12, 52, drawColor, true, false);

                    // Now, draw the icon
                    AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                    // Same centring as the special tile at a smaller size. The square is 12 + 28 +
                    // 12 = 52 pixels, and a 32-pixel icon from -16 to +16, translated to xPos+26,
                    // leaves a 10-pixel margin on every side. The button's width is not used on
                    // this path.
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       -16.0f, -16.0f, 32.0f, 32.0f, 
                                       m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                    AssetManager.UIelementsEffect.World = Matrix.Identity;
                }
                else
                {
                    // With an icon, a 52-pixel icon square sits at the left and the label area
                    // follows at posOffset 52. The square's closing piece is the cell at (24,256),
                    // drawn unmirrored.
                    if(bDrawIcon)
                    {
                        /// Draw icon
                        int posOffset = 52;

                        // Draw left
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos,  
                                           0, 256,
                                           12, 52 );

                        // Draw middle
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos, 
                                           28, 52,
                                           12, 256, 
                                           12, 52 );

                        // Draw right
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12+28, this.yPos, 
                                           24, 256, 
                                           12, 52 );

                        // Now, draw the icon
                        AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           -16.0f, -16.0f, 32.0f, 32.0f, 
                                           m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                        AssetManager.UIelementsEffect.World = Matrix.Identity;
          
                        // Which means we have 3 bits..
                        UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+posOffset, this.yPos,  
                                       this.width - (posOffset+12), 52,
                                       36, 256,
                                       12, 52 );

                        // The stretched body drawn just before runs from xPos+52 over width-64
                        // pixels, so this 12-pixel cap ends exactly at xPos+width. For width 300
                        // the body is 236 pixels.
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           48, 256, 
                                           12, 52 );

                        // Label x is the start of the label area plus half the slack of width-76
                        // against the text width at scale 1.0. For width 300 and a 100-pixel
                        // string: xPos + 52 + (224 - 100) / 2 = xPos + 114, truncated by the int
                        // cast. The label is drawn 20 pixels below the top.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+posOffset+((this.width-posOffset-(12+12)) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20);
                    }
                    else
                    {
                        // Backwards - draw right first!
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos, 
                                           12, 52,
                                           48, 256, 
                                           12, 52, drawColor, true, false);

                        // The body runs from xPos+12 over width-24, so the two 12-pixel caps close
                        // it exactly. At width 24 the caps meet with no body between them.
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos,  
                                           this.width-24, 52,
                                           36, 256,
                                           12, 52 );

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           48, 256, 
                                           12, 52 );

                        // The label is centred over the full width. For width 200 and an 80-pixel
                        // string, x is xPos + 60.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+(this.width - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20);
                    }
                }
            }

        }

        // override the darw selected
        public override void drawSelected( GraphicsDevice GraphicsDevice )
        {
            // Uses the same layouts and positions as draw, but every tile comes from a second set
            // of sheet cells tinted by selectColor. The label gets the four-entry textColor at
            // scale 1.0. Like draw, this method advances currentAngle.
            currentAngle += rotateAngle;

            Color[] selectColor = new Color[]
	        {
		        new Color( 1.0f, 0.6f, 0.6f, 1.0f), 
		        new Color( 1.0f, 0.6f, 0.6f, 1.0f), 
		        new Color( 1.0f, 0.6f, 0.6f, 1.0f), 
		        new Color( 1.0f, 0.6f, 0.6f, 1.0f)
	        };

            Color[] textColor = new Color[]
	        {
		        new Color( 1.0f, 0.75f, 0.75f, 1.0f), 
		        new Color( 1.0f, 0.5f, 0.5f, 1.0f), 
		        new Color( 1.0f, 0.75f, 0.75f, 1.0f), 
		        new Color( 1.0f, 0.5f, 0.5f, 1.0f)
	        };

            Color[] iconColor = new Color[]
	        {
		        new Color( 1.0f, 0.6f, 0.6f, 0.667f), 
		        new Color( 1.0f, 0.6f, 0.6f, 0.667f), 
		        new Color( 1.0f, 0.6f, 0.6f, 0.667f), 
		        new Color( 1.0f, 0.6f, 0.6f, 0.667f)
	        };

            // Same 16 + 43 + 16 geometry as draw, taking the cells at 82 and 98 on row 178: draw's
            // offsets 0 and 16 shifted by 82.
            if(this.m_SpecialType == 1 || m_SpecialType == 2)
            {
                // Draw left
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos, this.yPos,  
                                   16, 75,
                                   82, 178,
                                   16, 75, selectColor, false, false );

                    // Draw middle
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos+16, this.yPos, 
                                   43, 75,
                                   98, 178, 
                                   16, 75, selectColor, false, false );

                    // Draw right
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos+16+43, this.yPos, 
                                   16, 75,
                                   82, 178, 
                                   16, 75, selectColor, true, false);

                // Now, draw the icon
                AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 19 + 18, yPos + 19 + 18, 0);
                // Icon placement matches draw, and World is restored after it in the same way;
                // only the tint differs.
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   -18.0f, -18.0f, 36.0f, 36.0f, 
                                   m_IconPos, 114, 36.0f, 36.0f, iconColor, bMirrorX, bMirrorY );
                AssetManager.UIelementsEffect.World = Matrix.Identity;
            }
            else
            {
                // Normal colour scheme
                if(name.Length == 0)
                {
                    // Draw left
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos, this.yPos,  
                                       12, 52,
                                       62, 256,
                                       12, 52, selectColor, false, false );

                    // Draw middle
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12, this.yPos, 
                                       28, 52,
                                       74, 256, 
                                       12, 52, selectColor, false, false );

                    // Draw right
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12+28, this.yPos, 
                                       12, 52,
                                       62, 256, 
                                       12, 52, selectColor, true, false);

                    // Now, draw the icon
                    AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       -16.0f, -16.0f, 32.0f, 32.0f, 
                                       m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                    AssetManager.UIelementsEffect.World = Matrix.Identity;
                }
                else
                {
                    // The row-256 cells here are draw's cells shifted by 62. The caps move from 0
                    // to 62, the middle from 12 to 74, the icon divider from 24 to 86, the body
                    // from 36 to 98 and the end cap from 48 to 110.
                    if(this.bDrawIcon)
                    {
                        int posOffset = 52;
            
                        // Draw left
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos,  
                                           12, 52,
                                           62, 256,
                                           12, 52, selectColor, false, false );

                        // Draw middle
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos, 
                                           28, 52,
                                           74, 256, 
                                           12, 52, selectColor, false, false );

                        // Draw right
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12+28, this.yPos, 
                                           12, 52,
                                           86, 256, 
                                           12, 52, selectColor, false, false);

                        // Now, draw the icon
                        AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           -16.0f, -16.0f, 32.0f, 32.0f, 
                                           m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                        AssetManager.UIelementsEffect.World = Matrix.Identity;
          
                        // Which means we have 3 bits..
                        UIimage.drawImage( GraphicsDevice,
                                        AssetManager.UIelementsEffect,
                                        this.xPos+posOffset, this.yPos,  
                                        this.width - (posOffset+12), 52,
                                        98, 256,
                                        12, 52, selectColor, false, false );

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           12, 52, 
                                            110, 256, 
                                           12, 52, selectColor, false, false);

                        // Same centring formula as draw, so a 100-pixel label on a 300-wide button
                        // still starts at xPos + 114. Only the colours differ.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+posOffset+((this.width-posOffset-(12+12)) - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, textColor, 1.0f);
                    }
                    else
                    {
                        // Backwards - draw right first!
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos, 
                                           12, 52,
                                           110, 256, 
                                           12, 52, selectColor, true, false);

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos,  
                                           this.width-24, 52,
                                           98, 256,
                                           12, 52, selectColor, false, false );

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           12, 52, 
                                            110, 256, 
                                           12, 52, selectColor, false, false);
                        
                        // Centred over the full width as in draw, drawn with textColor at scale
                        // 1.0.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+(this.width - text.getStringWidth( name, 1.0f) )/2), (int)this.yPos + 20, textColor, 1.0f);
                    }
                
                }
            }
            
        }

        // Override the data down function
        public override void drawDown( GraphicsDevice GraphicsDevice )
        {
            // Pressed look: the same highlighted cells as drawSelected, tinted with the bluish
            // drawColor instead, and a label enlarged to scale 1.25.
            currentAngle += rotateAngle;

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


            // Geometry and cells are identical to drawSelected's special tile; only the colour
            // array changes.
            if(this.m_SpecialType == 1 || this.m_SpecialType == 2)
            {
                // Draw left
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos, this.yPos,  
                                   16, 75,
                                   82, 178,
                                   16, 75, drawColor, false, false );

                // Draw middle
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos+16, this.yPos, 
                                   43, 75,
                                   98, 178, 
                                   16, 75, drawColor, false, false );

                // Draw right
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   this.xPos+16+43, this.yPos, 
                                   16, 75,
                                   82, 178, 
                                   16, 75, drawColor, true, false);

                // Now, draw the icon
                AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 19 + 18, yPos + 19 + 18, 0);
                UIimage.drawImage( GraphicsDevice,
                                   AssetManager.UIelementsEffect,
                                   -18.0f, -18.0f, 36.0f, 36.0f, 
                                   m_IconPos, 114, 36.0f, 36.0f, iconColor, bMirrorX, bMirrorY );
                AssetManager.UIelementsEffect.World = Matrix.Identity;
            }
            else
            {
                // Normal colour scheme
                if(name.Length == 0)
                {
                    // Draw left
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos, this.yPos,  
                                       12, 52,
                                       62, 256,
                                       12, 52, drawColor, false, false );

                    // Draw middle
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12, this.yPos, 
                                       28, 52,
                                       74, 256, 
                                       12, 52, drawColor, false, false );

                    // Draw right
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       this.xPos+12+28, this.yPos, 
                                       12, 52,
                                       62, 256, 
                                       12, 52, drawColor, true, false);

                    // Now, draw the icon
                    AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                    // Same 52-pixel icon-only square and centred icon as the other states.
                    UIimage.drawImage( GraphicsDevice,
                                       AssetManager.UIelementsEffect,
                                       -16.0f, -16.0f, 32.0f, 32.0f, 
                                       m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                    AssetManager.UIelementsEffect.World = Matrix.Identity;
                }
                else
                {
                    if(this.bDrawIcon)
                    {
                        int posOffset = 52;
            
                        // Draw left
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos,  
                                           12, 52,
                                           62, 256,
                                           12, 52, drawColor, false, false );

                        // Draw middle
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos, 
                                           28, 52,
                                           74, 256, 
                                           12, 52, drawColor, false, false );

                        // Draw right
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12+28, this.yPos, 
                                           12, 52,
                                           86, 256, 
                                           12, 52, drawColor, false, false);

                        // Now, draw the icon
                        AssetManager.UIelementsEffect.World = Matrix.CreateTranslation( xPos+ 10 + 16, yPos + 10 + 16, 0);
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           -16.0f, -16.0f, 32.0f, 32.0f, 
                                           m_IconPos, 478, 32.0f, 32.0f, iconColor, bMirrorX, bMirrorY );
                        AssetManager.UIelementsEffect.World = Matrix.Identity;
          
                        // Which means we have 3 bits..
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+posOffset, this.yPos,  
                                           this.width - (posOffset+12), 52,
                                           98, 256,
                                           12, 52, drawColor, false, false );

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           12, 52, 
                                           110, 256, 
                                           12, 52, drawColor, false, false);

                        // The width is measured at the same 1.25 scale used to draw, so the larger
                        // label stays centred. For width 300 and a 125-pixel string, x is xPos +
                        // 52 + (224 - 125) / 2 = xPos + 101.5, truncated by the cast.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+posOffset+((this.width-posOffset-(12+12)) - text.getStringWidth( name, 1.25f) )/2), (int)this.yPos + 20, textColor, 1.25f);
                    }
                    else
                    {
                        // Backwards - draw right first!
                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos, this.yPos, 
                                           12, 52,
                                           110, 256, 
                                           12, 52, drawColor, true, false);

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+12, this.yPos,  
                                           this.width-24, 52,
                                           98, 256,
                                           12, 52, drawColor, false, false );

                        UIimage.drawImage( GraphicsDevice,
                                           AssetManager.UIelementsEffect,
                                           this.xPos+this.width-12, this.yPos, 
                                           12, 52, 
                                            110, 256, 
                                           12, 52, drawColor, false, false);

                        // Centred over the full width using the 1.25-scale measurement, for the
                        // same reason as the icon branch.
                        text.drawString( GraphicsDevice, name, (int)(this.xPos+(this.width - text.getStringWidth( name, 1.25f) )/2), (int)this.yPos + 20, textColor, 1.25f);
                    }
                
                }
            }
        }

        /// <summary>
        /// Disabled buttons look exactly like normal ones. Going through draw also advances
        /// currentAngle.
        /// </summary>
        public override void drawDisabled( GraphicsDevice GraphicsDevice )
        {
            this.draw( GraphicsDevice );
        }

        // Change button location
        public void ChangeLocation(float x, float y)
        {
            // Moves only the top-left corner. Width, height and state are kept, and the next draw
            // call uses the new position.
            xPos = x;
            yPos = y;
        }
    }
}
