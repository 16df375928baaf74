/*
 * Draws a horizontal slider as a green gradient bar inside an outline built from 12-pixel-wide
 * tiles of the UI texture, with a centered caption showing the name and the position as a whole
 * percent. Four draw methods (normal, pressed, selected, disabled) share the same layout
 * arithmetic and differ in tint, fill inset, fill alpha and text scale. The single piece of state
 * that moves is sliderPos, a fraction from 0 to 1. It starts at 0.5, and SetSliderPos clamps every
 * new value into that range before the next draw reads it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cylinder
{
    /// <summary>
    /// Slider element whose fill length follows sliderPos; the fixed height of 52 matches the
    /// 52-pixel-tall source tiles used by every outline piece.
    /// </summary>
    public class UIslider : UIelement
    {
        //*************************************************
        public UIslider(string title,
                           float    x,
                           float    y,
                           float    w,
                           int      actionId)
        {
            name = title;
            xPos = x;
            yPos = y;
            width = w;
            // Height is fixed rather than taken from a parameter, so every slider is one tile row
            // tall.
            height = 52;
            // A new slider shows half full (50%) until SetSliderPos is called.
            sliderPos = 0.5f;
            // The action id is only stored here; nothing in this class reads it.
            m_action = actionId;
        }

        //*************************************************
        public override void draw(GraphicsDevice GraphicsDevice)
        {
            Color[] outlineColor = new Color[4];
            outlineColor[0] = Color.White;
            outlineColor[1] = Color.White;
            outlineColor[2] = Color.White;
            outlineColor[3] = Color.White;
            // The knob edge sits 36 pixels in from each end at the extremes, with the remaining
            // width - 72 scaled by sliderPos; e.g. width 272 at 0.5 gives 36 + 0.5 * 200 = 136, at
            // 0 gives 36 and at 1 gives 236.
            int leftWidth = (int)(36 + sliderPos * (width - 72));
            // This simplifies to leftWidth - 36, the stretched span between the left end tiles and
            // the knob tiles; 136 - 36 = 100 in the example.
            int midWidth = (int)(width - 36 - (width - leftWidth));
            // Equals width - 36 - leftWidth, the stretched span right of the knob; 272 - 72 - 100
            // = 100. At sliderPos 1 it is 0 and at 0 midWidth is 0, so one span vanishes.
            int rightWidth = (int)(width - 72 - midWidth);
            Color color1 = new Color(0.2f, 0.8f, 0.3f, 1.0f);
            Color color2 = new Color(0.1f, 0.6f, 0.2f, 1.0f);
            // The fill runs from just inside the left cap up to the knob edge (x + 12 to x +
            // leftWidth) and is drawn before the outline so the tiles sit on top of it.
            UIimage.drawVerticalGradient(GraphicsDevice, xPos + 12, yPos + 6, leftWidth - 12, 40, color1, color2);
            // outline
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos, yPos, 0, 256, 12, 52);
            // Pieces tile the width exactly: 12 + 12 + midWidth + 12 (mirrored, ending at
            // leftWidth) + 12 + rightWidth + 12 + 12 = width. The two caps at the far ends read
            // source x 0, the joints read source x 24 and the stretched spans read source x 36.
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 12, yPos, 24, 256, 12, 52);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 24, yPos, midWidth, 52, 36, 256, 12, 52);
            // The knob is this mirrored piece ending at leftWidth plus the unmirrored one starting
            // there, so the pair always straddles the fill edge.
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth - 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth, yPos, 24, 256, 12, 52);
            // The right-hand span and the two right end pieces are mirrored copies of the
            // left-hand ones, so the outline reads symmetric.
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth + 12, yPos, rightWidth, 52, 36, 256, 12, 52);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 24, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 12, yPos, 12, 52, 0, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            // text
            string txt = name + " " + (int)(sliderPos * 100) + "%";
            // The caption is measured at the same scale it is drawn, 1.0, so centering holds; the
            // percent is truncated, so 0.999 shows 99%.
            text.drawString(GraphicsDevice, txt, (int)(xPos + (width - text.getStringWidth(txt, 1.0f)) / 2), (int)yPos + 20);
        }
        //*************************************************
        public override void drawDown(GraphicsDevice GraphicsDevice)
        {
            // The pressed state tints the whole outline a pale blue.
            Color[] outlineColor = new Color[4];
            outlineColor[0] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            outlineColor[1] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            outlineColor[2] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            outlineColor[3] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            // The caption colors alternate pale blue and deeper blue across the four corners.
            Color[] backgroundColor = new Color[4];
            backgroundColor[0] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            backgroundColor[1] = new Color(0.3f, 0.6f, 1.0f, 1.0f);
            backgroundColor[2] = new Color(0.8f, 0.8f, 1.0f, 1.0f);
            backgroundColor[3] = new Color(0.3f, 0.6f, 1.0f, 1.0f);
            int leftWidth = (int)(36 + sliderPos * (width-72));
            int midWidth = (int)(width - 36 - (width - leftWidth));
            int rightWidth = (int)(width - 72 - midWidth);
            Color color1 = new Color(0.2f, 0.8f, 0.3f, 1.0f);
            Color color2 = new Color(0.1f, 0.6f, 0.2f, 1.0f);
            // The fill is the same full-alpha green as the normal state; only the outline tint and
            // the caption differ.
            UIimage.drawVerticalGradient(GraphicsDevice, xPos + 12, yPos + 6, leftWidth - 12, 40, color1, color2);
            // outline
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos, yPos, 12, 52, 0, 256, 12, 52, outlineColor, false, false);
            // These outline calls all pass an explicit destination size and tint, where draw used
            // the shorter form for three of them.
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 24, yPos, midWidth, 52, 36, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth - 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth + 12, yPos, rightWidth, 52, 36, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 24, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 12, yPos, 12, 52, 0, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            // text
            string txt = name + " " + (int)(sliderPos * 100) + "%";
            // Both the measurement and the draw use scale 1.25, so the larger caption still lands
            // centered.
            text.drawString(GraphicsDevice, txt, (int)(xPos + (width - text.getStringWidth(txt,1.25f)) / 2), (int)yPos + 20, backgroundColor, 1.25f);
        }
        //*************************************************
        public override void drawSelected(GraphicsDevice GraphicsDevice)
        {
            // The selected state uses a pale yellow tint and passes the same array to the caption,
            // so the text matches the outline.
            Color[] outlineColor = new Color[4];
            outlineColor[0] = new Color(1.0f, 1.0f, 0.6f, 1.0f);
            outlineColor[1] = new Color(1.0f, 1.0f, 0.6f, 1.0f);
            outlineColor[2] = new Color(1.0f, 1.0f, 0.6f, 1.0f);
            outlineColor[3] = new Color(1.0f, 1.0f, 0.6f, 1.0f);
            int leftWidth = (int)(36 + sliderPos * (width - 72));
            int midWidth = (int)(width - 36 - (width - leftWidth));
            int rightWidth = (int)(width - 72 - midWidth);
            Color color1 = new Color(0.2f, 0.8f, 0.3f, 0.5f);
            Color color2 = new Color(0.1f, 0.6f, 0.2f, 0.5f);
            // Half-alpha fill inset 6 more pixels at each end: it starts at x + 18 and is 24
            // narrower, ending at leftWidth - 6 instead of at the knob edge. At sliderPos 0 with
            // leftWidth 36, the width is 12.
            UIimage.drawVerticalGradient(GraphicsDevice, xPos + 12+6, yPos + 6, leftWidth - 12-12, 40, color1, color2);
            // outline
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos, yPos, 12, 52, 0, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 24, yPos, midWidth, 52, 36, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth - 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth + 12, yPos, rightWidth, 52, 36, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 24, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 12, yPos, 12, 52, 0, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            // text
            string txt = name + " " + (int)(sliderPos * 100) + "%";
            // The caption is drawn at scale 1.0 in the selected yellow.
            text.drawString(GraphicsDevice, txt, (int)(xPos + (width - text.getStringWidth(txt, 1.0f)) / 2), (int)yPos + 20, outlineColor, 1.0f);
        }
        //*************************************************
        public override void drawDisabled(GraphicsDevice GraphicsDevice)
        {
            // The disabled state uses white at half alpha for both the outline and the caption.
            Color[] outlineColor = new Color[4];
            outlineColor[0] = new Color(1f, 1f, 1.0f, 0.5f);
            outlineColor[1] = new Color(1f, 1f, 1.0f, 0.5f);
            outlineColor[2] = new Color(1f, 1f, 1.0f, 0.5f);
            outlineColor[3] = new Color(1f, 1f, 1.0f, 0.5f);
            int leftWidth = (int)(36 + sliderPos * (width - 72));
            int midWidth = (int)(width - 36 - (width - leftWidth));
            int rightWidth = (int)(width - 72 - midWidth);
            Color color1 = new Color(0.2f, 0.8f, 0.3f, 0.5f);
            Color color2 = new Color(0.1f, 0.6f, 0.2f, 0.5f);
            // Same inset, half-alpha fill as the selected state.
            UIimage.drawVerticalGradient(GraphicsDevice, xPos + 12 + 6, yPos + 6, leftWidth - 12 - 12, 40, color1, color2);
            // outline
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos, yPos, 12, 52, 0, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + 24, yPos, midWidth, 52, 36, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth - 12, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth, yPos, 12, 52, 24, 256, 12, 52, outlineColor, false, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + leftWidth + 12, yPos, rightWidth, 52, 36, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 24, yPos, 12, 52, 24, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            UIimage.drawImage(GraphicsDevice, AssetManager.UIelementsEffect, xPos + width - 12, yPos, 12, 52, 0, 256, 12, 52, outlineColor, true /*mirrored*/, false);
            // text
            string txt = name + " " + (int)(sliderPos * 100) + "%";
            // The caption still shows the current percentage, dimmed by the half-alpha tint.
            text.drawString(GraphicsDevice, txt, (int)(xPos + (width - text.getStringWidth(txt, 1.0f)) / 2), (int)yPos + 20, outlineColor, 1.0f);
        }
        //****
        public override void SetSliderPos(float pos)
        {
 	        // The value is stored first and then clamped, so any input outside 0 to 1 ends at the
 	        // nearest bound: -0.2 becomes 0 and 1.5 becomes 1. This keeps leftWidth within 36 to
 	        // width - 36 in every draw method.
 	        sliderPos = pos;
            if (sliderPos < 0) sliderPos = 0;
            if (sliderPos > 1) sliderPos = 1;
        }
    }
}
