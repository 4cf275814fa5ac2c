/*
 * Runs the title screen: a desert backdrop, two title layers, scrolling hills and the pig-rider
 * group, shown until an input arrives. The first detected input stores the menu index on
 * ControlManager, plays explosion sounds and hides the hills, which also stops the pig rider from
 * drawing. HandleInput then advances one stage per call: fade the desert, wait three seconds, fade
 * the first title layer, then set IsDone. Draw sizes the full-screen layers to zoom and screen
 * height each frame, and Update scrolls and respawns the hills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;

namespace Screens
{
    public class StartScreen
    {
        /// <summary>
        /// Drawn centred below the camera; it starts empty.
        /// </summary>
        string text;

        SpriteInstance m_bg;

        SpriteInstance m_bg2;

        SpriteInstance m_bg3;

        List<string> m_text;

        PigRider m_pigRider;
        List<SpriteInstance> m_sprs;

        int m_iEndTimer;

        /// <summary>
        /// Both effects are queued on the first input.
        /// </summary>
        List<Microsoft.Xna.Framework.Audio.SoundEffect> m_shortSplosions;

        public StartScreen()
        {
            m_shortSplosions = new List<Microsoft.Xna.Framework.Audio.SoundEffect>();
            m_shortSplosions.Add(SoundManager.GetSoundEffect("sfx/explode"));
            m_shortSplosions.Add(SoundManager.GetSoundEffect("sfx/fireball1"));

            text = "";

            IsDone = false;

            m_bg = TextureContainer.GetSprite("images/desert1", SceneRenderer.GetCameraPosition(),1800);
            m_bg.WidthScale = 1280;
            m_bg2 = TextureContainer.GetSprite("images/titlescreen", SceneRenderer.GetCameraPosition(), 1799);
            m_bg3 = TextureContainer.GetSprite("images/titlescreen", SceneRenderer.GetCameraPosition(), 1798);
            // A black copy of the title, used as a third layer.
            m_bg3.Color = Color.Black;


            m_sprs = new List<SpriteInstance>();
            m_sprs.Add(TextureContainer.GetSprite("images/deserthill", SceneRenderer.GetCameraPosition(), 1801));
            // Each hill gets a random width between 80% and 100% of its image width.
            m_sprs[0].WidthScale = RandomGen.GetRand(m_sprs[0].GetSpriteImage().Width * .8f, m_sprs[0].GetSpriteImage().Width);
            m_sprs.Add(TextureContainer.GetSprite("images/deserthill", SceneRenderer.GetCameraPosition() + new Vector2(800, 0), 1802));
            m_sprs[1].WidthScale = RandomGen.GetRand(m_sprs[0].GetSpriteImage().Width * .8f, m_sprs[0].GetSpriteImage().Width);

            // Milliseconds to wait between the desert fade and the title fade.
            m_iEndTimer = 3000;

            // Math.Max keeps the factor at 1 or more, so screens shorter than 720 keep the base
            // width.
            m_bg.WidthScale = Math.Max(1, SceneRenderer.GetScreenDim().Y / 720) * m_bg.WidthScale;

            m_text = new List<string>();

            m_text.Add("");

            m_pigRider = new PigRider();
        }

        public bool IsDone
        {
            get;
            set;
        }

        public void HandleInput(TimeTracker gameTime)
        {
            // ActiveMenuIndex below zero means nothing was picked yet, so this block runs only for
            // the first input.
            if (ControlManager.DetectInput() >= 0 && ControlManager.ActiveMenuIndex < 0)
            {
                ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
                SoundManager.AddSoundToPlay(m_shortSplosions[0],1,0,0);
                SoundManager.AddSoundToPlay(m_shortSplosions[1], 1, 0, 200);

                BlowMeUp.SFXPlayer.PlayExplodeSound();

                for(int i = 0; i < m_sprs.Count; i++)
                {
                    // Zero alpha on the hills also stops Draw from showing the pig rider.
                    m_sprs[i].Alpha = 0;
                }
            }
            if (ControlManager.ActiveMenuIndex >= 0)
            {
                // The else-if chain runs one stage per call. At 2 per second the desert takes
                // about 0.5 s from full alpha, then 3000 ms pass, then the title layer fades.
                if (m_bg.Alpha > 0)
                {
                    m_bg.Alpha -= gameTime.FractionOfSecond * 2;
                }
                else if (m_iEndTimer > 0)
                {
                    m_iEndTimer -= gameTime.ElapsedMilli;
                }
                else if(m_bg2.Alpha > 0)
                {
                    m_bg2.Alpha -= gameTime.FractionOfSecond * 2;
                }
                else
                {
                    IsDone = true;
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // Recomputed every frame: 1280 divided by zoom, times screen height over 720. Zoom 2
            // at height 720 gives 640.
            m_bg.WidthScale = 1280 / SceneRenderer.GetCameraZoom() * (SceneRenderer.GetScreenDim().Y / 720);
            m_bg.Position = SceneRenderer.GetCameraPosition();
            m_bg.Draw(gameTime);

            m_bg2.WidthScale = 1280 / SceneRenderer.GetCameraZoom() * (SceneRenderer.GetScreenDim().Y / 720);
            m_bg2.Position = SceneRenderer.GetCameraPosition();
            m_bg2.Draw(gameTime);

            m_bg3.WidthScale = 1280 / SceneRenderer.GetCameraZoom() * (SceneRenderer.GetScreenDim().Y / 720);
            m_bg3.Position = SceneRenderer.GetCameraPosition();
            m_bg3.Draw(gameTime);
            
            SceneRenderer.DrawStringCentered(fonts.Segoe, text, SceneRenderer.GetCameraPosition() + new Vector2(0,200), Color.Black, 100000f);
            for (int i = 0; i < m_text.Count; i++)
            {
                SceneRenderer.DrawStringCentered(fonts.Segoe, m_text[i], SceneRenderer.GetCameraPosition() + new Vector2(0,250 + 40*i),Color.Black,100000);
            }

            for(int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Draw(gameTime);
            }

            // The pig rider is shown only while the hills are visible.
            if (m_sprs[0].Alpha > 0)
            {
                m_pigRider.Draw(gameTime);
            }
        }

        public void Update(TimeTracker gameTime)
        {
            m_pigRider.Update(gameTime);

            m_bg.Position = SceneRenderer.GetCameraPosition(); 
            for (int i = 0; i < m_sprs.Count; i++)
            {
                // Hills drift left at 200 units per second.
                m_sprs[i].Position -= new Vector2(200 * gameTime.FractionOfSecond, 0);

                // Y is pinned to the camera after the move, so only X keeps the scroll.
                m_sprs[i].Position = new Vector2(m_sprs[i].Position.X, SceneRenderer.GetCameraPosition().Y + 100);
                // A hill counts as gone once its centre is more than 640 units plus half its width
                // left of the camera. A width of 400 puts that at camera X minus 840.
                if (m_sprs[i].Position.X < SceneRenderer.GetCameraPosition().X - 640 - m_sprs[i].SurfaceScale.X / 2)
                {
                    m_sprs[i].WidthScale = RandomGen.GetRand(m_sprs[0].GetSpriteImage().Width * .8f, m_sprs[0].GetSpriteImage().Width);
                    // A hill respawns right of the camera by half the screen width, plus its own
                    // width, plus a random 100 to 400 gap.
                    m_sprs[i].Position = SceneRenderer.GetCameraPosition()+ new Vector2(SceneRenderer.GetScreenDim().X / 2 + m_sprs[i].SurfaceScale.X + RandomGen.GetRand(100,400), 100);
                }
            }
        }
    }
}
