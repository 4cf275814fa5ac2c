namespace Renderer
{
    /// <summary>
    /// A layer of the game (menu, level, overlay). Constructing one puts it on top of
    /// ScreenStorage.
    /// </summary>
    public abstract class Screen
    {
        /// <param name="updateBelow">The screens below keep updating while this one is on top.</param>
        /// <param name="drawBelow">The screens below still draw (overlays).</param>
        /// <param name="inputBelow">The screens below also handle input.</param>
        protected Screen(bool updateBelow, bool drawBelow, bool inputBelow)
        {
            UpdateBelow = updateBelow;
            DrawBelow = drawBelow;
            InputBelow = inputBelow;
            ScreenStorage.Push(this);
        }

        public bool UpdateBelow { get; private set; }

        public bool DrawBelow { get; private set; }

        public bool InputBelow { get; private set; }

        public abstract void Draw(TimeTracker gameTime);

        public abstract void Update(TimeTracker gameTime);

        public abstract void HandleInput(TimeTracker gameTime);

        /// <summary>Called when the screen above is popped, with the string it was popped with.</summary>
        public virtual void OnRegainFocus(string info)
        {
        }
    }
}
