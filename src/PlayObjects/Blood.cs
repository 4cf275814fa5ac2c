/*
 * Simulates one blood droplet flung in a random direction: it moves under constant downward
 * acceleration and, on each Update, may leave a trail of faint particles copied from its own
 * image.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using Renderer;

namespace PlayObjects
{
    //Blood from characters/enemies.
    public class Blood
    {
        // Image.
        SpriteInstance m_spr;

        // Velocity.
        Vector2 m_Vel;

        // Timer for how often to add particles.
        int m_iTimer;

        // Constructor, given position.
        public Blood(Vector2 pos)
        {
            m_iTimer = 0;

            m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(7, 505, 40, 40), pos, 200 + RandomGen.GetRand(0.0f, 1.0f));
            m_spr.WidthScale = 30 * RandomGen.GetRand(0.4f, 1.0f);
            m_spr.Rotation = RandomGen.GetRand(0, (float)Math.PI * 2);
            m_spr.Alpha = RandomGen.GetRand(0.3f, 0.6f);

            float angle = RandomGen.GetRand(0, (float)Math.PI * 2);

            // The vertical component is -|cos|, so the droplet starts moving upward or sideways,
            // never downward, at a speed of 200 to 400 units per second.
            m_Vel = RandomGen.GetRand(200.0f, 400.0f) * new Vector2((float)Math.Sin(angle), -(float)Math.Abs(Math.Cos(angle)));
        }

        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public void Update(TimeTracker gameTime)
        {
            m_spr.Position += m_Vel * gameTime.FractionOfSecond;

            // Adds 400 units per second squared of downward acceleration.
            m_Vel += new Vector2(0, gameTime.FractionOfSecond * 400.0f);

            m_iTimer += gameTime.ElapsedMilli;

            // Spawns at most one particle per Update; any time past 40 ms stays in the timer for
            // later calls.
            if(m_iTimer > 40)
            {
                m_iTimer -= 40;

                ParticleManager.GetParticle().Initialize(m_spr.GetSpriteImage(), m_spr.Position, m_spr.Depth - 2.0f + m_iTimer/5000.0f, 300, new Vector2(), true, new Color(1, 1, 1, 0.3f), new Color(1, 1, 1, 0.3f), m_spr.WidthScale, 1.0f, false, new Vector2());
            }
        }

        // Position of blood.
        public Vector2 Position
        {
            get { return m_spr.Position; }
        }
    }
}
