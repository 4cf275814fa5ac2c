using Microsoft.Xna.Framework;

namespace Renderer
{
    /// <summary>
    /// The time of the current frame, handed to every Update, HandleInput and Draw.
    /// </summary>
    public class TimeTracker
    {
        public TimeTracker()
        {
        }

        public TimeTracker(int elapsedMilli)
        {
            ElapsedMilli = elapsedMilli;
            FractionOfSecond = elapsedMilli / 1000f;
        }

        /// <summary>Whole milliseconds of this frame.</summary>
        public int ElapsedMilli { get; private set; }

        /// <summary>Seconds of this frame.</summary>
        public float FractionOfSecond { get; private set; }

        public void Update(GameTime gameTime)
        {
            ElapsedMilli = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            FractionOfSecond = (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
