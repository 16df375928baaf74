/*
 * Serves as the base for menu widgets: public position, size, slider value and state flags, plus
 * virtual draw and setter hooks that do nothing here and that subclasses override. The nested
 * ACTION class maps three Definitions actions to button titles and gives a fourth action a
 * constant without a title.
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
    public class UIelement
    {
        // icons of the buttons: none, or the cart of the buy buttons
        public const int BUTTON_STD = 0;
        /// <summary>
        /// BUTTON_STD is 0, and this constant shares its value with Definitions.ICONS_CART_X.
        /// </summary>
        public const int BUTTON_GREEN = Definitions.ICONS_CART_X;

        /// <summary>
        /// The actions of the buttons that Start and B stand for, and the lobby's join.
        /// </summary>
        public static class ACTION
        {
            public const int RESUME_GAME = (int)Definitions.Actions.ACTION_CONTINUE_PLAY;
            public const int START = (int)Definitions.Actions.ACTION_START_ENDLESS;
            public const int BACK = (int)Definitions.Actions.ACTION_RETURN_TO_MENU;
            public const int MP_TUTORIAL = (int)Definitions.Actions.ACTION_ADD_TO_PLAYING;

            /// <summary>
            /// The title of the button that carries the action.
            /// </summary>
            public static string name(int action)
            {
                // MP_TUTORIAL has no case here, so like any other unlisted action it gets the
                // empty string.
                switch (action)
                {
                    case RESUME_GAME:
                        return "Resume Game";
                    case START:
                        return "Start";
                    case BACK:
                        return "Back";
                    default:
                        return "";
                }
            }
        }

        public string name = "";
        /// <summary>
        /// -1 means no action has been assigned; position and size also start at -1 until they are
        /// set.
        /// </summary>
        public int m_action = -1;
        public float xPos = -1;
        public float yPos = -1;
        public float width = -1;
        public float height = -1;

        /// <summary>
        /// Starts at 0.5; the base SetSliderPos ignores its argument, so only an overriding
        /// subclass changes the value through that call.
        /// </summary>
        public float sliderPos = 0.5f;

        public bool bIsDisabled;
        public bool bIsSelected;
        public bool bIsDown;
        public bool bIsChecked;

        /// <summary>
        /// Every hook is empty here, so a subclass that overrides none of them draws nothing and
        /// ignores the slider and check setters.
        /// </summary>
        public virtual void drawDisabled(GraphicsDevice GraphicsDevice) {}
        public virtual void drawSelected(GraphicsDevice GraphicsDevice) { }
        public virtual void drawChecked(GraphicsDevice GraphicsDevice) { }
        public virtual void drawDown(GraphicsDevice GraphicsDevice) { }
        public virtual void draw(GraphicsDevice GraphicsDevice) { }
        public virtual void SetSliderPos(float pos) { }
        public virtual void SetChecked(bool check) { }
    }
}
