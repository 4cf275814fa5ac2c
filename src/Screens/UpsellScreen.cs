/*
 * Shows one of four upsell images, chosen by the constructor argument 0 to 3 and placed at the
 * camera position. Types 1 and 3 close on start, activate, back or B. Types 0 and 2 open the
 * purchase screen on activate, and back takes type 2 out with "RestartGame". Once the game is no
 * longer a trial, any type but 3 pops itself and constructs a type 3 screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;


namespace Screens
{
    public class UpsellScreen : Screen
    {
        SpriteInstance m_spr;
        int m_type;
        

        public UpsellScreen(int i)
            : base(false, true, false)
        {
            m_type = i;

            if (i == 0)
            {
                m_spr = TextureContainer.GetSprite("images/upsellBear", SceneRenderer.GetCameraPosition(), 20000);
            }
            else if (i == 1)
            {
                m_spr = TextureContainer.GetSprite("images/upsellBear2", SceneRenderer.GetCameraPosition(), 20000);
            }
            else if (i == 2)
            {
                m_spr = TextureContainer.GetSprite("images/upsellBear3", SceneRenderer.GetCameraPosition(), 20000);
            }
            else if (i == 3)
            {
                m_spr = TextureContainer.GetSprite("images/upsellBear4", SceneRenderer.GetCameraPosition(), 20000);
            }

            // Width is divided by the camera zoom so the image keeps its screen size; at zoom 2 it
            // is halved.
            m_spr.WidthScale /= SceneRenderer.GetCameraZoom();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (m_type == 1 || m_type == 3)
            {
                if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    ScreenStorage.PopScreen();
                }
            }

            if (m_type == 0 || m_type == 2)
            {
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
                {
                    BlowMeUp.Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                }
            }

            if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
            {
                if (m_type == 0)
                {
                    ScreenStorage.PopScreen();
                    // Back on type 0 swaps to the type 1 image, which can then be dismissed.
                    new UpsellScreen(1);
                }
                else if (m_type == 2)
                {
                    ScreenStorage.PopScreen("RestartGame");
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Type 3 is excluded so it does not recreate itself every frame after a purchase.
            if (m_type != 3 && !BlowMeUp.Game1.IsTrial())
            {
                ScreenStorage.PopScreen();
                new UpsellScreen(3);
            }
        }
    }
}
