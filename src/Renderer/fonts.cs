/*
 * Holds the game's fonts in public static fields that stay null until Load fills them, one field
 * per content.Load call.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#pragma warning disable CS8981 // the callers use the lower-case name
namespace Renderer
{
    /// <summary>
    /// The game's SpriteFonts, each loaded from "fonts/&lt;field name&gt;".
    /// </summary>
    public static class fonts
    {
        /// <summary>
        /// Every field is public and writable, so any caller may replace a loaded font. Code that
        /// draws text must run after Load.
        /// </summary>
        public static SpriteFont Segoe;
        public static SpriteFont SmallFont;
        public static SpriteFont scorefont;
        public static SpriteFont TOOD;
        public static SpriteFont Bright;
        public static SpriteFont DEBUGMONO;
        public static SpriteFont Main;
        public static SpriteFont hudDefault;

        /// <summary>
        /// Loads the fonts in the order written. If one load throws, the exception leaves every
        /// field after it null.
        /// </summary>
        public static void Load(ContentManager content)
        {
            Segoe = content.Load<SpriteFont>("fonts/Segoe");
            SmallFont = content.Load<SpriteFont>("fonts/SmallFont");
            scorefont = content.Load<SpriteFont>("fonts/scorefont");
            TOOD = content.Load<SpriteFont>("fonts/TOOD");
            Bright = content.Load<SpriteFont>("fonts/Bright");
            DEBUGMONO = content.Load<SpriteFont>("fonts/DEBUGMONO");
            Main = content.Load<SpriteFont>("fonts/Main");
            hudDefault = content.Load<SpriteFont>("fonts/hudDefault");
        }
    }
}
