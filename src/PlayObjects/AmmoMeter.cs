/*
 * Shows a vertical ammo bar with a glow marking ammo spent since the last explosion and a particle
 * burst along that stretch. When built with bombs, it shows a row of bomb icons instead of the
 * bar. ConsumeAmmo counts AmmoUsed and widens the glow. ActivateExplosion then resizes the fill to
 * the current amount, copies the glow's spot and size as the particle band, starts the burst and
 * resets the glow. In bomb mode ConsumeAmmo and AddAmmo add or take nothing, and each
 * ActivateExplosion spends an equal share of the maximum. Update fades the glow in, and Draw lays
 * everything out against the camera each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Graphics;

namespace PlayObjects
{  
    public class AmmoMeter
    {
        /// <summary>
        /// Full amount. Every fill ratio in this class is current amount divided by this.
        /// </summary>
        private float max_ammo;
        
        /// <summary>
        /// Reference amount for the track length: a max_ammo of 1500 keeps the sprite's own width
        /// and 3000 doubles it.
        /// </summary>
        private float SCALEMOD = 1500;
        

        
        private SpriteInstance m_sprIcon;

        private SpriteInstance m_bg;
        private SpriteInstance m_fg;

        private SpriteInstance m_glow;

        /// <summary>
        /// Start point and size of the band the burst spreads over, copied from the glow in
        /// ActivateExplosion.
        /// </summary>
        private Vector2 m_particlePos;
        private Vector2 m_particleSize;

        /// <summary>
        /// Held between 0 and max_ammo by the clamps in ConsumeAmmo, AddAmmo and ActivateExplosion.
        /// </summary>
        private float m_fCurAmmo;

        /// <summary>
        /// Alternating pairs: the even index is the large particle and the odd index the small one.
        /// Draw and ActivateExplosion walk the list by pair index.
        /// </summary>
        private List<SpriteInstance> m_particleSprites;

        private Scene m_scene;

        /// <summary>
        /// Above zero, the meter runs in bomb mode and ignores ConsumeAmmo and AddAmmo amounts.
        /// </summary>
        private int m_iNumBombs;
        private List<SpriteInstance> m_bombIcons;

        private string m_level;

        public AmmoMeter(float amount, Scene scene, int numBombs, int level)
        {
            m_level = level + "";
            m_iNumBombs = numBombs;
            m_scene = scene;

            max_ammo = amount;
            m_fCurAmmo = amount;

            m_bg = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(282, 0, 522, 45), new Vector2(), 1005);
            m_fg = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(282, 46, 522, 46), new Vector2(), 1006);
            // The empty track grows with max_ammo over SCALEMOD, so a larger budget gives a longer
            // track.
            m_bg.SurfaceScale = new Vector2(m_fg.SurfaceScale.X * max_ammo / SCALEMOD, m_fg.SurfaceScale.Y);
            m_glow = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(293, 110, 316, 16), new Vector2(), 1007);
            m_glow.SurfaceScale = new Vector2(1, m_fg.SurfaceScale.Y - 15);
            m_glow.Additive = true;

            m_sprIcon = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(10, 224, 86, 92), new Vector2(), 1010);
            m_bombIcons = new List<SpriteInstance>();
            for (int i = 0; i < m_iNumBombs; i++)
            {
                // Each icon is its own clone, so Draw can place each one separately.
                m_bombIcons.Add((SpriteInstance)m_sprIcon.Clone());
            }
           
            m_particleSprites = new List<SpriteInstance>();
            // Thirty pairs, sixty sprites in all, each hidden until a burst sets its alpha to 1.
            for (int i = 0; i < 30; i++)
            {
                m_particleSprites.Add(TextureContainer.GetSprite("images/spritesheet1", 
                    new Rectangle(139, 323, 132, 121), new Vector2(),
                    m_fg.Depth + 1 + RandomGen.GetRand(0, 1)));
                m_particleSprites.Last().Alpha = 0;
                m_particleSprites.Last().WidthScale = 50;

                m_particleSprites.Add(TextureContainer.GetSprite("images/spritesheet1",
                    new Rectangle(9, 460, 43, 38), new Vector2(),
                    m_fg.Depth + RandomGen.GetRand(0, 1)));
                m_particleSprites.Last().Alpha = 0;
                m_particleSprites.Last().WidthScale = 40;
            }

            m_glow.Alpha = 0;
            // This sizes the bar and sets m_particlePos and m_particleSize, and the loop below
            // re-hides the burst it starts. The share it spends in bomb mode is given back, so
            // the meter starts full.
            ActivateExplosion();
            m_fCurAmmo = max_ammo;
            AmmoUsed = 0;
            for (int i = 0; i < m_particleSprites.Count; i++)
            {
                m_particleSprites[i].Alpha = 0;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // Widths are divided by the scene's camera scale on every frame, so they follow
            // changes to it.
            m_bg.WidthScale = m_bg.GetSpriteImage().Width / m_scene.CameraScale;
            m_fg.WidthScale = m_fg.GetSpriteImage().Width / m_scene.CameraScale;
            // A quarter turn stands the bar upright, so its X size runs along screen Y.
            m_bg.Rotation = (float)Math.PI / 2;
            m_glow.Rotation = (float)Math.PI / 2;
            m_fg.Rotation = (float)Math.PI / 2;
            m_sprIcon.WidthScale = m_sprIcon.GetSpriteImage().Width/ m_scene.CameraScale;

            m_glow.SurfaceScale = new Vector2(m_glow.SurfaceScale.X, m_fg.SurfaceScale.Y - 15 / SceneRenderer.GetCameraZoom());
            m_bg.Origin = new Vector2((int)-m_bg.SurfaceScale.X / 2, 0);
            // The bar sits left of the camera centre by 40% of the screen width and up by 200
            // units, scaled by the camera.
            m_bg.Position = SceneRenderer.GetCameraPosition() + new Vector2(-SceneRenderer.GetScreenDim().X * .4f, -200) / m_scene.CameraScale;
            m_fg.Origin = new Vector2((int)-m_fg.SurfaceScale.X / 2, 0);
            m_fg.Position = new Vector2((int)m_bg.Position.X, m_bg.Position.Y);
            m_glow.Origin = new Vector2((int)m_glow.SurfaceScale.X / 2, 0);
            // The glow starts where the fill ends. Because of the rotation, the fill's X length is
            // added to Y.
            m_glow.Position = new Vector2((int)m_fg.Position.X, m_fg.Position.Y + m_fg.SurfaceScale.X);
            
            m_sprIcon.Position = new Vector2((int)m_bg.Position.X,(int)m_bg.Position.Y-30/SceneRenderer.GetCameraZoom());

            if (m_iNumBombs <= 0)
            {
                m_bg.Draw(gameTime);
                m_fg.Draw(gameTime);
                m_sprIcon.Draw(gameTime);
                m_glow.Draw(gameTime);
            
                // The band runs from one band length past the glow back toward it. Pair i sits
                // i/30 of the length back, so pair 15 is halfway.
                m_particlePos = m_glow.Position + new Vector2(0,m_particleSize.X);

                for (int i = 0; i < m_particleSprites.Count / 2; i++)
                {
                    m_particleSprites[i * 2].WidthScale = 40 / SceneRenderer.GetCameraZoom();
                    m_particleSprites[i * 2 + 1].WidthScale = 30 / SceneRenderer.GetCameraZoom();

                    // Large particles fade at 4 per second and are gone in 0.25 s. Small ones fade
                    // at 2 per second and are gone in 0.5 s.
                    m_particleSprites[i * 2].Alpha -= gameTime.FractionOfSecond * 4;
                    m_particleSprites[i * 2 + 1].Alpha -= gameTime.FractionOfSecond * 2;

                    // Both members of a pair rise by 150 times one minus the small one's alpha, so
                    // they move together. At alpha 0.5 they are 75 units up.
                    m_particleSprites[i * 2].Position = new Vector2(0, -150 * (1 - m_particleSprites[i * 2 + 1].Alpha)) + m_particlePos - i / (m_particleSprites.Count / 2f) * new Vector2(0,m_particleSize.X);
                    m_particleSprites[i * 2 + 1].Position = new Vector2(0, -150 * (1 - m_particleSprites[i * 2 + 1].Alpha)) + m_particlePos - i / (m_particleSprites.Count / 2f) * new Vector2(0 ,m_particleSize.X);

                    m_particleSprites[i * 2].Draw(gameTime);
                    m_particleSprites[i * 2 + 1].Draw(gameTime);
                }

                m_sprIcon.Draw(gameTime);
            }
            else
            {


                // Icon count is floor(cur/max·bombs), for example max 300, 3 bombs, cur 200 gives
                // 2. Since cur never exceeds max, this never passes the end of m_bombIcons.
                for (int i = 0; i < (int)(m_fCurAmmo / max_ammo * m_iNumBombs); i++)
                {
                    m_bombIcons[i].WidthScale = m_sprIcon.WidthScale;
                    // Icons run in a row from the main icon, each step 1.05 icon widths.
                    m_bombIcons[i].Position = m_sprIcon.Position + new Vector2(i * m_bombIcons[i].WidthScale * 1.05f, 0);
                    m_bombIcons[i].Draw(gameTime);
                }
            }
        }

        public void Update(TimeTracker gameTime)
        {
            // A width above 1 means ammo was consumed since ActivateExplosion reset it. The glow
            // then fades in at 2 per second, capped at 0.8.
            if (m_glow.WidthScale > 1)
            {
                m_glow.Alpha += gameTime.FractionOfSecond * 2;
                if (m_glow.Alpha > .8f)
                {
                    m_glow.Alpha = .8f;
                }
            }
        }

        public void ConsumeAmmo(float amount)
        {
            if (m_iNumBombs > 0)
            {
                amount = 0;
            }
            
            AmmoUsed += amount;

            m_fCurAmmo -= amount;
            if (m_fCurAmmo < 0)
            {
                // Any overshoot is taken back out of AmmoUsed. For example, cur 10 and amount 25
                // add 25, leave cur at -15, then subtract 15, for a net of 10.
                AmmoUsed += m_fCurAmmo;
                m_fCurAmmo = 0;
            }

            // The glow grows by the spent share of the track, so spending 10% of max adds 10% of
            // the track width. The fill itself is resized only in AddAmmo and ActivateExplosion.
            m_glow.SurfaceScale += new Vector2(m_bg.SurfaceScale.X * amount / max_ammo,0);
        }
        public int NumBombs
        {
            get
            {
                return m_iNumBombs;
            }
        }

        public void AddAmmo(float amount)
        {
            if (m_iNumBombs > 0)
            {
                amount = 0;
            }
            m_fCurAmmo += amount;

            m_fCurAmmo = Math.Min(m_fCurAmmo, max_ammo);


            // The fill length is cur/max of the track image width, so half the ammo gives half the
            // width.
            Vector2 newScale = new Vector2(
                m_bg.GetSpriteImage().Width * m_fCurAmmo / max_ammo, m_fg.GetSpriteImage().Height);

           

            // The image width is divided by max_ammo/SCALEMOD: with max 3000 it is halved, and
            // with 1500 it is unchanged.
            m_fg.GetSpriteImage().Width = newScale.X/(max_ammo/SCALEMOD);
            m_fg.SurfaceScale = newScale;
        }

        public float AmmoUsed
        {
            get;
            set;
        }

        public void ActivateExplosion()
        {
            float ratio;

            if (m_iNumBombs > 0)
            {
                // One bomb's share: max 300 with 3 bombs spends 100 per call, so three calls empty
                // the meter.
                ratio = max_ammo / m_iNumBombs;
                AmmoUsed += ratio;

                m_fCurAmmo -= ratio;
                if (m_fCurAmmo < 0)
                {
                    AmmoUsed += m_fCurAmmo;
                    m_fCurAmmo = 0;
                }
            }
            
            Vector2 newScale = new Vector2(
                m_bg.GetSpriteImage().Width * m_fCurAmmo / max_ammo, m_fg.GetSpriteImage().Height);

            m_fg.GetSpriteImage().Width = newScale.X / (max_ammo / SCALEMOD);
            m_fg.SurfaceScale = newScale;

            // Restarts the burst at full alpha and base widths. These positions use the band from
            // the previous call, and Draw moves the particles every frame anyway.
            for (int i = 0; i < m_particleSprites.Count / 2; i++ )
            {
                
                m_particleSprites[i * 2].Alpha = 1;
                m_particleSprites[i * 2 + 1].Alpha = 1;

                m_particleSprites[i * 2].WidthScale = 50;
                m_particleSprites[i * 2 + 1].WidthScale = 40;

                m_particleSprites[i * 2].Position = m_particlePos - i / (m_particleSprites.Count / 2f) * new Vector2(m_particleSize.X, 0);
                m_particleSprites[i * 2 + 1].Position = m_particlePos - i / (m_particleSprites.Count / 2f) * new Vector2( m_particleSize.X , 0);
            }

            // The band must be copied before the glow is reset below; otherwise its size would be
            // the reset width of 1.
            m_particlePos = m_glow.Position;
            m_particleSize = m_glow.SurfaceScale;

            m_glow.Alpha = 0;
            // A width of 1 keeps Update from fading the glow in until ConsumeAmmo widens it again.
            m_glow.SurfaceScale = new Vector2(1, m_glow.SurfaceScale.Y);
        }

        public bool IsEmpty
        {
            get
            {
                return m_fCurAmmo <= 0;
            }
        }
    }
}
