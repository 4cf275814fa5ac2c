/*
 * Draws an eight-sprite cutscene group pinned to the camera while it bobs and swings. The
 * constructor places each sprite at an offset from the camera and records those offsets. Update
 * rebuilds every position from its offset plus the current camera, then adds a shared bob, extra
 * bobs for some sprites and rotation swings for three, all driven by a millisecond timer. Draw
 * only renders the pose Update set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;

namespace Screens
{
    public class PigRider
    {
        /// <summary>
        /// Order matters: Update picks the sprites to bob and rotate by index.
        /// </summary>
        private List<SpriteInstance> m_sprites;
        private List<Vector2> m_positions;

        private int m_iTimer;

        public PigRider()
        {
            m_sprites = new List<SpriteInstance>();

            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(110, 22, 314, 211),SceneRenderer.GetCameraPosition() , 2000));
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(17, 81, 82, 97), SceneRenderer.GetCameraPosition() + new Vector2(-70,60), 2001));
            m_sprites.Last().Origin = new Vector2(0, -20);
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(17, 81, 82, 97), SceneRenderer.GetCameraPosition() + new Vector2(50,60), 2001));
            m_sprites.Last().Origin = new Vector2(0, -20);
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(28, 185, 75, 64), SceneRenderer.GetCameraPosition() + new Vector2(-3,-55), 2031));
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(21, 21, 85, 49), SceneRenderer.GetCameraPosition() + new Vector2(-150,0),1999));
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(8, 254, 191, 404), SceneRenderer.GetCameraPosition() + new Vector2(-100, -155), 2020));
            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(202, 275, 86, 87), SceneRenderer.GetCameraPosition() + new Vector2(-50,-130),1900));

            m_sprites.Add(TextureContainer.GetSprite("images/cutsceneParts", new Rectangle(229, 383, 178, 242), SceneRenderer.GetCameraPosition() + new Vector2(45, -155),2030));

            m_positions = new List<Vector2>();

            for (int i = 0; i < m_sprites.Count; i++)
            {
                // Subtracting the camera turns each placement back into its offset.
                m_positions.Add(m_sprites[i].Position - SceneRenderer.GetCameraPosition());
            }

            m_iTimer = 0;

        }

        public void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_sprites.Count; i++)
            {
                // The shared bob keeps every sprite 70 to 110 units below its offset, with a
                // period of about 4.1 s (2π·650 ms).
                m_sprites[i].Position = m_positions[i] + SceneRenderer.GetCameraPosition() + new Vector2(0, 90 + 20 * (float)Math.Sin(m_iTimer / 650f));
                // Indices 5 and 6 bob an extra -20 to 0 units, and index 7 does the same on a
                // cosine with a slightly shorter period.
                if (i > 4 && i < 7)
                {
                    m_sprites[i].Position += new Vector2(0, -10 + 10 * (float)Math.Sin(m_iTimer / 340f));
                }
                else if (i == 7)
                {
                    m_sprites[i].Position += new Vector2(0, -10 + 10 * (float)Math.Cos(m_iTimer / 310f));

                }
            }
            // The timer advances after positions are set, so this call's positions use the
            // previous value and the rotations below use the new one.
            m_iTimer += gameTime.ElapsedMilli;

            // Swings of ±0.5 rad. Index 4 swings twice as fast as index 2 (divisor 200 against
            // 400).
            m_sprites[1].Rotation = .5f * (float)Math.Sin(m_iTimer / 400f);
            m_sprites[2].Rotation = .5f * (float)Math.Cos((m_iTimer + 100) / 400f);
            m_sprites[4].Rotation = .5f * (float)Math.Cos((m_iTimer + 100) / 200f);
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_sprites.Count;i++)
            {
                m_sprites[i].Draw(gameTime);
            }
        }
    }
}
