/*
 * Shows a logo over a full-screen black square for 2 seconds, then fades the logo at one alpha per
 * second. Once the logo is fully transparent, the screen pops itself and creates the GameScreen.
 * Input is ignored throughout.
 */
using Renderer;
using Microsoft.Xna.Framework;
namespace Screens
{
    public class SplashScreen : Screen
    {
        SpriteInstance m_spr;
        SpriteInstance m_spr2;
        int m_iTimer;
        public SplashScreen()
            : base(false, false, false)
        {
            m_spr = TextureContainer.GetSprite("images/belronexLogo", SceneRenderer.GetCameraPosition(), 100000);
            // Depth 99900 puts the black backdrop just below the logo at 100000.
            m_spr2 = TextureContainer.GetSprite("images/whitesquare", SceneRenderer.GetCameraPosition(), 99900);
            m_spr2.SurfaceScale = SceneRenderer.GetScreenDim();
            m_spr2.Color = Color.Black;
            m_iTimer = 0;
        }

        public override void Draw(TimeTracker gameTime)
        {
            // Both sprites are moved to the camera on every draw, so they stay centred even if the
            // camera moves.
            m_spr.Position = SceneRenderer.GetCameraPosition();
            m_spr2.Position = SceneRenderer.GetCameraPosition();
            m_spr.Draw(gameTime);
            m_spr2.Draw(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            m_iTimer += gameTime.ElapsedMilli;
            if (m_iTimer > 2000)
            {
                // After the 2-second hold the logo fades out in about one more second.
                m_spr.Alpha -= gameTime.FractionOfSecond;
                if (m_spr.Alpha <= 0)
                {
                    ScreenStorage.PopScreen("");
                    new GameScreen();
                    
                }
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {

        }
    }
}
