/*
 * Runs one explosion. The constructor fires one-off particles: a central burst and ten fire
 * particles thrown outward. It also creates tracked shard sprites that launch upward and outward.
 * Each Update pulls the shards down with gravity, fades them, and drops fire and smoke particles
 * behind them whenever the running timer crosses a multiple of 50 ms. Draw draws only the tracked
 * shards, and IsActive reports whether the first shard is still visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
namespace PlayObjects
{
    internal class ExplosionEffect
    {
        /// <summary>
        /// Velocity of each tracked shard, in units per second; entry i belongs to m_points[i].
        /// </summary>
        List<Vector2> m_vel;
        /// <summary>
        /// Total elapsed milliseconds, used to find 50 ms boundaries and to raise later trail
        /// depths.
        /// </summary>
        int m_iTimer;
        List<SpriteInstance> m_points;
        SpriteImage m_smoke;
        SpriteImage m_fire;
        public ExplosionEffect(Vector2 pos, int numParticles)
        {
            m_fire = TextureContainer.GetImage("images/spritesheet1", new Rectangle(139, 323, 132, 121));
            m_smoke = TextureContainer.GetImage("images/spritesheet1", new Rectangle(9, 460, 43, 38));
            m_iTimer = 0;
            m_vel = new List<Vector2>();
            ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/spritesheet1",
                    new Rectangle(3, 327, 124, 120)),
                pos,
                100,
                500,
                Vector2.Zero,
                true,
                Color.White,
                Color.White,
                70,
                260, false, Vector2.Zero);
            m_points = new List<SpriteInstance>();
            float ang;
            // Ten outward fire particles at speeds of 200 to 300, handed to the particle manager
            // and not tracked here.
            for (int i = 0; i < 10; i++)
            {
                ang = RandomGen.GetRand(0, 2 * MathHelper.Pi);
                ParticleManager.GetParticle().Initialize(
                    TextureContainer.GetImage("images/spritesheet1",
                        new Rectangle(139, 323, 132, 121)),
                    pos,
                    RandomGen.GetRand(101, 104),
                    RandomGen.GetRandInt(300, 600),
                    RandomGen.GetRand(200f, 300) * new Vector2((float)Math.Sin(ang), (float)Math.Cos(ang)),
                true,
                Color.White,
                Color.White,
                50,
                160, false, Vector2.Zero);
            }
            for (int i = 0; i < numParticles; i++)
            {
                m_points.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(139, 323, 132, 121), pos, 130 + RandomGen.GetRand(0, 1)));
                m_points.Last().WidthScale = 30;
                ang = RandomGen.GetRand(0, 2 * MathHelper.Pi);
                // The cosine is made absolute and negated, so every shard starts with a vertical
                // speed of zero or less; the +500 per second added in Update then pulls it back.
                m_vel.Add(RandomGen.GetRand(500, 700) * new Vector2((float)Math.Sin(ang), -(float)Math.Abs(Math.Cos(ang))));
            }
        }

        public bool IsActive
        {
            get
            {
                // Every shard loses 1.4 alpha per second from its creation, so the first shard
                // stands for the whole set.
                return m_points[0].Alpha > 0;
            }
        }

        public void Update(TimeTracker gameTime)
        {
            // True when this frame crosses a multiple of 50 ms: with a timer of 140 and 16 ms
            // elapsed, 140%50=40 and 156%50=6, and 40>6.
            bool isNew = (m_iTimer % 50) > ((m_iTimer + gameTime.ElapsedMilli) % 50);
            m_iTimer += gameTime.ElapsedMilli;

            for (int i = 0; i < m_vel.Count; i++)
            {
                // Gravity of 500 units per second squared on Y, applied before the position step.
                m_vel[i] += new Vector2(0, gameTime.FractionOfSecond * 500);
                m_points[i].Position += (gameTime.FractionOfSecond * m_vel[i]);
                m_points[i].Alpha -= gameTime.FractionOfSecond * 1.4f;
                if (isNew)
                {
                    ParticleManager.GetParticle().Initialize(
                        m_fire,
                        m_points[i].Position,
                        m_points[i].Depth - 2 + m_iTimer / 5000f,
                        300,
                        Vector2.Zero,
                        true,
                        Color.White,
                        Color.White,
                        30,
                        30, false, Vector2.Zero);
                    ParticleManager.GetParticle().Initialize(
                        m_smoke,
                        m_points[i].Position,
                        m_points[i].Depth - 3 + m_iTimer / 5000f,
                        800,
                        Vector2.Zero,
                        true,
                        Color.White,
                        Color.White,
                        30,
                        60, false, Vector2.Zero);
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // m_vel and m_points are filled together in the constructor, so their counts match.
            for (int i = 0; i < m_vel.Count; i++)
            {
                m_points[i].Draw(gameTime);
            }
        }
    }
}
