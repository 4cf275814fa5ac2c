/*
 * Pause menu. Two parallel lists hold the labels and their actions, and a selected index moves up
 * or down with wrap-around. Activation calls the action at that index. The Purchase entry is
 * removed from both lists once the game is not a trial; this is checked at construction and on
 * every Update, so the lists stay aligned. Actions leave the menu by popping the screen with a
 * message: empty, or "Restart".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework.Input;
using PhysicsHandler;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using BlowMeUp;
namespace Screens
{
    public class PauseMenu : Screen
    {
        public delegate void ButtonActivator();
        /// <summary>
        /// Entry i here runs the label at m_text[i]; both lists must change together.
        /// </summary>
        List<ButtonActivator> m_buttonActions;
        List<String> m_text;
        int m_iSelectedIndex;
        SpriteInstance m_bg;
        String m_title;
        public PauseMenu(int level)
            : base(false, true, false)
        {
            // level is zero-based: level 0 is shown as "Level 1 Paused".
            m_title = "Level " + (1 + level) + " Paused";
            m_buttonActions = new List<ButtonActivator>();
            m_text = new List<string>();
            m_iSelectedIndex = 0;
            m_text.Add("Resume");
            m_text.Add("Purchase");
            m_text.Add("Restart");
            m_text.Add("Select Level");
            m_text.Add("About");
            m_text.Add("Exit Game");
            m_buttonActions.Add(Resume);
            m_buttonActions.Add(Purchase);
            m_buttonActions.Add(Restart);
            m_buttonActions.Add(SelectLevel);
            m_buttonActions.Add(OpenCredits);
            m_buttonActions.Add(ExitGame);
            m_bg = TextureContainer.GetSprite("images/yellowPad", SceneRenderer.GetCameraPosition(), 1000);
            m_bg.SurfaceScale = new Vector2(400, 400);
            ResolvePurchase();
        }

        public void ResolvePurchase()
        {
            // Delegate equality compares target and method, so the new delegate made from Purchase
            // matches the stored one.
            if (m_buttonActions.Contains(Purchase) && !Game1.IsTrial())
            {
                int index = m_buttonActions.IndexOf(Purchase);
                m_buttonActions.RemoveAt(index);
                m_text.RemoveAt(index);
                // The selection goes back to 0 because removing an entry shifts the indexes after
                // it.
                m_iSelectedIndex = 0;
            }
        }

        public void Resume()
        {
            ScreenStorage.PopScreen("");
        }

        public void Purchase()
        {
            Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
        }

        public void Restart()
        {
            // The "Restart" message is the only thing that tells this pop apart from Resume.
            ScreenStorage.PopScreen("Restart");
        }

        public void SelectLevel()
        {
            ScreenStorage.PopScreen("");
            new LevelSelectScreen();
        }

        public void OpenCredits()
        {
            new CreditScreen();
        }

        public void ExitGame()
        {
            Game1.ExitGame();
        }


        public override void Draw(TimeTracker gameTime)
        {
            SceneRenderer.DrawStringCentered(
                fonts.SmallFont,
                m_title,
                SceneRenderer.GetCameraPosition() + new Vector2(0, -130),
                Color.Black, 20000);
            // Width is scaled by the inverse of zoom: at zoom 2 the pad is 200 wide.
            m_bg.WidthScale = 400 / SceneRenderer.GetCameraZoom();
            m_bg.Draw(gameTime);
            for (int i = 0; i < m_text.Count; i++)
            {
                Color color = Color.Black;
                if (i == m_iSelectedIndex)
                {
                    color = Color.Lime;
                }
                // Rows are 40 apart starting 80 above the camera centre; the title sits higher, at
                // -130.
                SceneRenderer.DrawStringCentered(
                    fonts.SmallFont,
                    m_text[i],
                    SceneRenderer.GetCameraPosition() + new Vector2(0, -80 + 40 * i),
                    color, 20000);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // B, Back and Start all resume, and the early return skips navigation and activation
            // for that frame.
            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B)
                || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)
                || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                Resume();
                return;
            }

            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                m_iSelectedIndex++;
                if (m_iSelectedIndex >= m_buttonActions.Count)
                {
                    m_iSelectedIndex = 0;
                }
            }
            else if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_iSelectedIndex--;
                if (m_iSelectedIndex < 0)
                {
                    m_iSelectedIndex = m_buttonActions.Count - 1;
                }
            }
            // Activation is checked after navigation, so a move and an activate in one frame run
            // the newly selected entry.
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                m_buttonActions[m_iSelectedIndex]();
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            ResolvePurchase();
        }
    }
}
