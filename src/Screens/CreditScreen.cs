/*
 * Shows one of two full-screen images at the camera position; Activate switches between them, and
 * B, Back or Start closes the screen by popping it with an empty string.
 */
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace Screens
{
    public class CreditScreen : Screen
    {
        SpriteInstance m_spr;
        SpriteInstance m_spr2;
        bool m_bShowFirst;
        public CreditScreen() : base(false, true, false) 
        {
            m_bShowFirst = true;
            m_spr = TextureContainer.GetSprite("images/othergames",
                SceneRenderer.GetCameraPosition(), 100000);
            m_spr2 = TextureContainer.GetSprite("images/othergames2",
                SceneRenderer.GetCameraPosition(), 100000);

            // Each width is set only here, from the image width over the zoom at construction
            // time; Draw does not recompute it.
            m_spr.WidthScale = m_spr.GetSpriteImage().Width / SceneRenderer.GetCameraZoom();
            m_spr2.WidthScale = m_spr2.GetSpriteImage().Width / SceneRenderer.GetCameraZoom();
            
        }

        public override void Draw(TimeTracker gameTime)
        {
            if (m_bShowFirst)
            {
                m_spr.Draw(gameTime);
            }
            else
            {
                m_spr2.Draw(gameTime);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Closing is tested first, so a frame with both a close button and Activate pops the
            // screen without toggling the image.
            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B)
                || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)
                 || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                ScreenStorage.PopScreen("");
            } 
            else if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                m_bShowFirst = !m_bShowFirst;
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }
    }
}
