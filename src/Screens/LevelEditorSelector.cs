/*
 * Shows a menu listing "New Level" followed by each saved level name. The active controller moves
 * a wrapping highlight with up and down, and activating constructs a LevelEditor with either an
 * empty name or the chosen level's name.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using BlowMeUp;
using Renderer;

namespace Screens
{
    public class LevelEditorSelector : Screen
    {
        List<String> m_levelNames;

        int m_iIndex;

        public LevelEditorSelector()
            : base(false, false, false)
        {
            ControlManager.ActiveMenuIndex = 0;

            m_iIndex = 0;

            m_levelNames = new List<string>();

            // Entry 0 is the new-level choice, so saved level k appears at index k + 1.
            m_levelNames.Add("New Level");

            for (int i = 0; i < SaveManager.LevelData.Count; i++)
            {
                m_levelNames.Add(SaveManager.LevelData[i].LevelName);
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            SceneRenderer.MoveCamera(new Vector2(), 0, 1);

            for (int i = 0; i < m_levelNames.Count; i++)
            {
                Color color = Color.Black;

                if (i == m_iIndex)
                {
                    color = Color.Lime;
                }

                // Names are laid out in columns of 30, spaced 20 apart; for example, index 30
                // gives x = 100 and y = -300 - 600 + 600 = -300, the top of the second column.
                SceneRenderer.DrawString(fonts.Bright, m_levelNames[i], new Vector2(-100 + 200 * (i / 30), -300 - 600 * (i / 30) + 20 * i), color, 100);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_iIndex++;
                if (m_iIndex >= m_levelNames.Count)
                {
                    m_iIndex = 0;
                }
            }
            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_iIndex--;
                if (m_iIndex < 0)
                {
                    m_iIndex = m_levelNames.Count - 1;
                }
            }

            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                // Index 0 opens the editor with an empty name rather than the "New Level" label.
                if (m_iIndex == 0)
                {
                    new LevelEditor("");
                }
                else
                {
                    new LevelEditor(m_levelNames[m_iIndex]);
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
