using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// A texture and the source rectangle cut from it. The rectangle is kept in floats so callers
    /// can crop by fractions; it is rounded when drawn.
    /// </summary>
    public class SpriteImage
    {
        public SpriteImage(Texture2D texture, Rectangle source)
        {
            Texture = texture;
            X = source.X;
            Y = source.Y;
            Width = source.Width;
            Height = source.Height;
        }

        /// <summary>Null when textures were not loaded (no graphics device).</summary>
        public Texture2D Texture { get; private set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>The source rectangle in whole texels.</summary>
        public Rectangle SourceRectangle
        {
            get
            {
                return new Rectangle((int)Math.Round(X), (int)Math.Round(Y), (int)Math.Round(Width), (int)Math.Round(Height));
            }
        }

        public SpriteImage Clone()
        {
            return (SpriteImage)MemberwiseClone();
        }
    }
}
