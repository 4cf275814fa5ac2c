using System;
using System.Collections.Generic;

namespace Renderer
{
    /// <summary>
    /// The stack of screens. Screens push themselves when constructed and pop themselves from
    /// their own Update or HandleInput, so each pass walks a snapshot and skips screens that have
    /// left the stack meanwhile.
    /// </summary>
    public static class ScreenStorage
    {
        // Bottom first, top last.
        static List<Screen> m_screens = new List<Screen>();

        /// <summary>The top screen, or null when the stack is empty.</summary>
        public static Screen Top
        {
            get { return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null; }
        }

        internal static void Push(Screen screen)
        {
            m_screens.Add(screen);
        }

        /// <summary>Removes the top screen and hands "" to the new top's OnRegainFocus.</summary>
        public static void PopScreen()
        {
            PopScreen("");
        }

        /// <summary>Removes the top screen and hands info to the new top's OnRegainFocus.</summary>
        public static void PopScreen(string info)
        {
            if (m_screens.Count == 0)
            {
                return;
            }
            m_screens.RemoveAt(m_screens.Count - 1);
            if (m_screens.Count > 0)
            {
                m_screens[m_screens.Count - 1].OnRegainFocus(info);
            }
        }

        /// <summary>
        /// HandleInput on the top screen and down while InputBelow allows, then Update on the top
        /// screen and down while UpdateBelow allows.
        /// </summary>
        public static void Update(TimeTracker gameTime)
        {
            foreach (Screen screen in TopDown())
            {
                if (m_screens.Contains(screen))
                {
                    screen.HandleInput(gameTime);
                }
                if (!screen.InputBelow)
                {
                    break;
                }
            }
            // A fresh snapshot: input may have pushed or popped screens.
            foreach (Screen screen in TopDown())
            {
                if (m_screens.Contains(screen))
                {
                    screen.Update(gameTime);
                }
                if (!screen.UpdateBelow)
                {
                    break;
                }
            }
        }

        /// <summary>Draws the top screen and those below it while DrawBelow allows, bottom first.</summary>
        public static void Draw(TimeTracker gameTime)
        {
            Screen[] screens = TopDown();
            int count = 0;
            while (count < screens.Length)
            {
                count++;
                if (!screens[count - 1].DrawBelow)
                {
                    break;
                }
            }
            for (int i = count - 1; i >= 0; i--)
            {
                if (m_screens.Contains(screens[i]))
                {
                    screens[i].Draw(gameTime);
                }
            }
        }

        static Screen[] TopDown()
        {
            Screen[] screens = m_screens.ToArray();
            Array.Reverse(screens);
            return screens;
        }
    }
}
