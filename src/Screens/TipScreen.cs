/*
 * Shows a single tip picture over a yellow or pink pad, both centred on the camera and tilted by
 * the same random angle. Each Draw recomputes their widths from the image width and the current
 * zoom and moves them to the camera, so the tip follows camera changes. Start, Activate, Back or B
 * closes it with an empty string.
 */
using Microsoft.Xna.Framework.Input;
using Renderer;

namespace Screens{
    public class TipScreen : Screen
    {
        SpriteInstance m_bg;
        SpriteInstance m_spr;
        public TipScreen(int x, int y, bool isYellow, bool isSheet1)
            : base(true, true, false)
        {
            if (isYellow)
            {
                m_bg = TextureContainer.GetSprite("images/yellowPad", SceneRenderer.GetCameraPosition(), 16999);
            }
            else
            {
                m_bg = TextureContainer.GetSprite("images/pinkPad", SceneRenderer.GetCameraPosition(), 16999);
            }
            string sheet = "images/tipSheet";
            if (!isSheet1)
            {
                sheet += "2";
            }
            // The tip is the 409-pixel cell at column x, row y of the chosen sheet; for example, x
            // 2 and y 1 give the rectangle at (818, 409).
            m_spr = TextureContainer.GetSprite(sheet, 
                new Microsoft.Xna.Framework.Rectangle(x*409, y*409, 409, 409), SceneRenderer.GetCameraPosition(), 17000);
            m_spr.Rotation = RandomGen.GetRand(-.2f, .2f);
            m_bg.Rotation = m_spr.Rotation;
            // These widths only last until the first Draw, which overwrites them.
            m_spr.WidthScale = m_spr.WidthScale / SceneRenderer.GetCameraZoom();
            m_bg.WidthScale = m_bg.WidthScale / SceneRenderer.GetCameraZoom();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.WidthScale = m_spr.GetSpriteImage().Width / SceneRenderer.GetCameraZoom();
            m_bg.WidthScale = m_bg.GetSpriteImage().Width / SceneRenderer.GetCameraZoom();
            m_spr.Position = SceneRenderer.GetCameraPosition();
            m_spr.Draw(gameTime);
            m_bg.Position = m_spr.Position;
            m_bg.Draw(gameTime);
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex)
                || ControlManager.PressedActivate(ControlManager.ActiveMenuIndex)
                || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)
                || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
            {
                ScreenStorage.PopScreen("");
            }
        }

        public override void Update(TimeTracker gameTime)
        {
        }

    }
}
