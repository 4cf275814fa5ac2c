using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// A short-lived sprite from ParticleManager's pool. It moves by its velocity (per second,
    /// changed by its acceleration), lerps colour and width from start to end over its life,
    /// optionally fades and spins, and is drawn until its life ends.
    /// </summary>
    public class Particle
    {
        SpriteInstance m_spr;
        int m_iLife;
        int m_iAge;
        Vector2 m_velocity;
        Vector2 m_acceleration;
        bool m_bFade;
        Color m_startColor;
        Color m_endColor;
        float m_fStartWidth;
        float m_fEndWidth;
        bool m_bSpins;
        float m_fRotationSpeed;
        float m_fRotationAcceleration;

        /// <summary>True from GetParticle until its life ends.</summary>
        public bool IsAlive { get; private set; }

        internal void Claim()
        {
            IsAlive = true;
            m_spr = null;
            m_iLife = 0;
            m_iAge = 0;
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startWidth, float endWidth)
        {
            Initialize(image, position, depth, lifeMs, velocity, fade, startColor, endColor, startWidth, endWidth,
                false, Vector2.Zero);
        }

        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startWidth, float endWidth, bool additive, Vector2 acceleration)
        {
            Initialize(image, position, depth, lifeMs, velocity, fade, startColor, endColor, startWidth, endWidth,
                additive, acceleration, 0, 0, Vector2.Zero, false, 0);
        }

        /// <param name="rotation">The starting rotation in radians.</param>
        /// <param name="rotationAcceleration">Change of the spin speed per second.</param>
        /// <param name="origin">The pivot's offset from the centre, as SpriteInstance.Origin.</param>
        /// <param name="spins">Whether the particle turns at rotationSpeed.</param>
        /// <param name="rotationSpeed">Radians per second.</param>
        public void Initialize(SpriteImage image, Vector2 position, float depth, int lifeMs, Vector2 velocity, bool fade,
            Color startColor, Color endColor, float startWidth, float endWidth, bool additive, Vector2 acceleration,
            float rotation, float rotationAcceleration, Vector2 origin, bool spins, float rotationSpeed)
        {
            m_spr = new SpriteInstance(image.Clone(), position, depth);
            m_spr.Additive = additive;
            m_spr.Rotation = rotation;
            m_spr.Origin = origin;
            m_iLife = lifeMs;
            m_iAge = 0;
            m_velocity = velocity;
            m_acceleration = acceleration;
            m_bFade = fade;
            m_startColor = startColor;
            m_endColor = endColor;
            m_fStartWidth = startWidth;
            m_fEndWidth = endWidth;
            m_bSpins = spins;
            m_fRotationSpeed = rotationSpeed;
            m_fRotationAcceleration = rotationAcceleration;
            IsAlive = true;
            Apply();
        }

        public void Update(TimeTracker gameTime)
        {
            if (!IsAlive)
            {
                return;
            }
            m_iAge += gameTime.ElapsedMilli;
            if (m_spr == null || m_iAge >= m_iLife)
            {
                IsAlive = false;
                return;
            }
            float seconds = gameTime.FractionOfSecond;
            m_velocity += m_acceleration * seconds;
            m_spr.Position += m_velocity * seconds;
            if (m_bSpins)
            {
                m_fRotationSpeed += m_fRotationAcceleration * seconds;
                m_spr.Rotation += m_fRotationSpeed * seconds;
            }
            Apply();
        }

        public void Draw(TimeTracker gameTime)
        {
            if (IsAlive && m_spr != null)
            {
                m_spr.Draw(gameTime);
            }
        }

        // Sets colour, width and alpha for the particle's age.
        void Apply()
        {
            float t = m_iLife > 0 ? MathHelper.Clamp((float)m_iAge / m_iLife, 0, 1) : 1;
            m_spr.Color = Color.Lerp(m_startColor, m_endColor, t);
            m_spr.WidthScale = MathHelper.Lerp(m_fStartWidth, m_fEndWidth, t);
            m_spr.Alpha = m_bFade ? 1 - t : 1;
        }
    }
}
