using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Loads each texture once from "&lt;contentRoot&gt;/&lt;name&gt;.png" and hands out sprites cut from it.
    /// </summary>
    public static class TextureContainer
    {
        static GraphicsDevice m_device;
        static string m_contentRoot;
        static Dictionary<string, Texture2D> m_textures = new Dictionary<string, Texture2D>();

        public static void Initialize(GraphicsDevice device, string contentRoot)
        {
            m_device = device;
            m_contentRoot = contentRoot;
            m_textures.Clear();
        }

        /// <summary>A sprite showing the whole texture.</summary>
        public static SpriteInstance GetSprite(string name, Vector2 pos, float depth)
        {
            Load(name);
            return new SpriteInstance(new SpriteImage(m_textures[name], m_textures[name].Bounds), pos, depth);
        }

        /// <summary>A sprite showing src of the texture.</summary>
        public static SpriteInstance GetSprite(string name, Rectangle src, Vector2 pos, float depth)
        {
            return new SpriteInstance(GetImage(name, src), pos, depth);
        }

        /// <summary>A new image cut from the texture.</summary>
        public static SpriteImage GetImage(string name, Rectangle src)
        {
            Load(name);
            return new SpriteImage(m_textures[name], src);
        }

        static void Load(string name)
        {
            if (!m_textures.ContainsKey(name))
            {
                using (Stream stream = File.OpenRead(Path.Combine(m_contentRoot, name + ".png")))
                {
                    m_textures[name] = Texture2D.FromStream(m_device, stream, DefaultColorProcessors.PremultiplyAlpha);
                }
            }
        }
    }
}
