using System.Collections.Generic;

namespace Renderer
{
    /// <summary>
    /// The pool of particles: GetParticle reuses a dead one before making a new one.
    /// </summary>
    public static class ParticleManager
    {
        static List<Particle> m_particles = new List<Particle>();

        /// <summary>A free particle, to be set up with Initialize.</summary>
        public static Particle GetParticle()
        {
            Particle particle = m_particles.Find(p => !p.IsAlive);
            if (particle == null)
            {
                particle = new Particle();
                m_particles.Add(particle);
            }
            particle.Claim();
            return particle;
        }

        public static void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_particles.Count; i++)
            {
                m_particles[i].Update(gameTime);
            }
        }

        /// <summary>Queues the live particles for this frame's Render.</summary>
        public static void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_particles.Count; i++)
            {
                m_particles[i].Draw(gameTime);
            }
        }
    }
}
