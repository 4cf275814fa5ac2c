using System;
using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A placed sprite in world units. Draw queues it in SceneRenderer for the current frame.
    /// </summary>
    public class SpriteInstance : ICloneable
    {
        SpriteImage m_image;

        public SpriteInstance(SpriteImage image, Vector2 position, float depth)
        {
            m_image = image;
            Position = position;
            Depth = depth;
            Color = Color.White;
            Alpha = 1;
            SurfaceScale = new Vector2(image.Width, image.Height);
        }

        public Vector2 Position { get; set; }

        /// <summary>Radians, clockwise on screen, about the pivot.</summary>
        public float Rotation { get; set; }

        public Color Color { get; set; }

        /// <summary>Multiplies Color; may leave 0..1, it is clamped when drawn.</summary>
        public float Alpha { get; set; }

        /// <summary>Larger depth is drawn in front.</summary>
        public float Depth { get; set; }

        /// <summary>Drawn size in world units; starts as the source rectangle's size.</summary>
        public Vector2 SurfaceScale { get; set; }

        /// <summary>
        /// The pivot's offset from the sprite's centre in world units (unrotated). The sprite
        /// rotates about the pivot and the pivot sits at Position; zero is the centre.
        /// </summary>
        public Vector2 Origin { get; set; }

        /// <summary>Drawn with additive blending.</summary>
        public bool Additive { get; set; }

        /// <summary>
        /// The drawn width. Setting it keeps the aspect of SurfaceScale, or of the source
        /// rectangle when the width is 0.
        /// </summary>
        public float WidthScale
        {
            get { return SurfaceScale.X; }
            set
            {
                float aspect;
                if (SurfaceScale.X != 0)
                {
                    aspect = SurfaceScale.Y / SurfaceScale.X;
                }
                else
                {
                    aspect = m_image.Width != 0 ? m_image.Height / m_image.Width : 1;
                }
                SurfaceScale = new Vector2(value, value * aspect);
            }
        }

        public SpriteImage GetSpriteImage()
        {
            return m_image;
        }

        /// <summary>Queues the sprite, as it is now, for this frame's Render.</summary>
        public void Draw(TimeTracker gameTime)
        {
            SceneRenderer.Queue(this);
        }

        /// <summary>A copy with its own SpriteImage.</summary>
        public object Clone()
        {
            SpriteInstance copy = (SpriteInstance)MemberwiseClone();
            copy.m_image = m_image.Clone();
            return copy;
        }
    }
}
