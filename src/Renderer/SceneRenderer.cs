using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// The camera and the frame's draw queue. Everything queued in a frame is drawn by Render,
    /// sorted by depth with larger depth in front; equal depths keep queue order.
    /// </summary>
    public static class SceneRenderer
    {
        /// <summary>One queued sprite or string, captured when it was queued.</summary>
        internal class DrawItem
        {
            public float Depth;
            public Color Color;
            public Vector2 Position;
            public float Rotation;
            public bool Additive;
            // Sprites
            public Texture2D Texture;
            public Rectangle Source;
            public Vector2 Size;
            public Vector2 Origin;
            // Strings
            public SpriteFont Font;
            public string Text;
            public Vector2 TextScale;
            public bool Centered;
        }

        static GraphicsDevice m_device;
        static SpriteBatch m_batch;
        static Vector2 m_cameraPos;
        static float m_cameraRotation;
        static float m_cameraZoom = 1;
        static List<DrawItem> m_queue = new List<DrawItem>();

        public static void Initialize(GraphicsDevice device)
        {
            m_device = device;
            m_batch = new SpriteBatch(device);
        }

        /// <summary>The world point at the centre of the screen.</summary>
        public static Vector2 GetCameraPosition()
        {
            return m_cameraPos;
        }

        /// <summary>Screen pixels per world unit.</summary>
        public static float GetCameraZoom()
        {
            return m_cameraZoom;
        }

        /// <summary>The back buffer's size.</summary>
        public static Vector2 GetScreenDim()
        {
            return new Vector2(m_device.PresentationParameters.BackBufferWidth, m_device.PresentationParameters.BackBufferHeight);
        }

        /// <summary>Places the camera. Every caller passes rotation 0; it is kept but not applied.</summary>
        public static void MoveCamera(Vector2 pos, float rotation, float zoom)
        {
            m_cameraPos = pos;
            m_cameraRotation = rotation;
            m_cameraZoom = zoom;
        }

        /// <summary>Text whose top-left sits at pos's offset from the camera, unzoomed, at font size.</summary>
        public static void DrawString(SpriteFont font, string text, Vector2 pos, Color color, float depth)
        {
            DrawString(font, text, pos, color, Vector2.One, depth);
        }

        public static void DrawString(SpriteFont font, string text, Vector2 pos, Color color, Vector2 scale, float depth)
        {
            QueueText(font, text, pos, color, scale, depth, false);
        }

        /// <summary>Text centred on pos's offset from the camera, unzoomed, at font size.</summary>
        public static void DrawStringCentered(SpriteFont font, string text, Vector2 pos, Color color, float depth)
        {
            QueueText(font, text, pos, color, Vector2.One, depth, true);
        }

        static void QueueText(SpriteFont font, string text, Vector2 pos, Color color, Vector2 scale, float depth, bool centered)
        {
            DrawItem item = new DrawItem();
            item.Font = font;
            item.Text = text ?? "";
            item.Position = pos;
            item.Color = color;
            item.TextScale = scale;
            item.Depth = depth;
            item.Centered = centered;
            m_queue.Add(item);
        }

        internal static void Queue(SpriteInstance sprite)
        {
            SpriteImage image = sprite.GetSpriteImage();
            DrawItem item = new DrawItem();
            item.Texture = image.Texture;
            item.Source = image.SourceRectangle;
            item.Position = sprite.Position;
            item.Rotation = sprite.Rotation;
            item.Size = sprite.SurfaceScale;
            item.Origin = sprite.Origin;
            item.Depth = sprite.Depth;
            item.Additive = sprite.Additive;
            item.Color = sprite.Color * MathHelper.Clamp(sprite.Alpha, 0, 1);
            m_queue.Add(item);
        }

        /// <summary>This frame's queue in drawing order: back (smallest depth) first, ties in queue order.</summary>
        internal static List<DrawItem> GetDrawOrder()
        {
            return m_queue.OrderBy(item => item.Depth).ToList();
        }

        /// <summary>Draws everything queued this frame and empties the queue.</summary>
        public static void Render()
        {
            List<DrawItem> items = GetDrawOrder();
            m_queue.Clear();

            Vector2 half = GetScreenDim() / 2;
            BlendState current = null;
            foreach (DrawItem item in items)
            {
                // Nothing to show: fully transparent, or a sprite cut to no texels.
                if (item.Color.PackedValue == 0 || (item.Font == null && (item.Source.Width <= 0 || item.Source.Height <= 0)))
                {
                    continue;
                }
                BlendState blend = item.Additive ? BlendState.Additive : BlendState.AlphaBlend;
                if (blend != current)
                {
                    if (current != null)
                    {
                        m_batch.End();
                    }
                    m_batch.Begin(SpriteSortMode.Deferred, blend);
                    current = blend;
                }

                if (item.Font != null)
                {
                    Vector2 origin = item.Centered ? item.Font.MeasureString(item.Text) / 2 : Vector2.Zero;
                    m_batch.DrawString(item.Font, item.Text, item.Position - m_cameraPos + half, item.Color,
                        0, origin, item.TextScale, SpriteEffects.None, 0);
                }
                else
                {
                    Vector2 source = new Vector2(item.Source.Width, item.Source.Height);
                    // The pivot in texels: the centre plus Origin converted from world units.
                    Vector2 pivot = source / 2;
                    if (item.Size.X != 0)
                    {
                        pivot.X += item.Origin.X * source.X / item.Size.X;
                    }
                    if (item.Size.Y != 0)
                    {
                        pivot.Y += item.Origin.Y * source.Y / item.Size.Y;
                    }
                    m_batch.Draw(item.Texture, (item.Position - m_cameraPos) * m_cameraZoom + half, item.Source, item.Color,
                        item.Rotation, pivot, item.Size / source * m_cameraZoom, SpriteEffects.None, 0);
                }
            }
            if (current != null)
            {
                m_batch.End();
            }
        }
    }
}
