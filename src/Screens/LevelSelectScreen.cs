/*
 * Shows a 6 by 5 grid of level pads, each labelled with its level number, or X when locked, plus
 * up to three stars from the saved score. Pad and star offsets from the camera are stored at
 * construction and rescaled by the zoom on every Draw. HandleInput moves a highlighted index with
 * wrap-around inside rows and columns, then closes the screen with the zero-based index as a
 * string, or with an empty string on cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;
using BlowMeUp;

namespace Screens{
    public class LevelSelectScreen : Screen
    {
        List<SpriteInstance> m_spr;
        List<SpriteInstance> m_stars;
        int m_iSelectedIndex;
        int yDim;
        int xDim;
        List<string> m_text;
        /// <summary>
        /// Zero-based pad indexes that use the pink pad image instead of the yellow one.
        /// </summary>
        List<int> m_pinkLevels;

        List<Vector2> m_paperPos;
        List<Vector2> m_starPos;

        public LevelSelectScreen()
            : base(false, true, false)
        {
            #region SetPinkLevels
            m_pinkLevels = new List<int>();
            m_pinkLevels.Add(5);
            m_pinkLevels.Add(6);
            m_pinkLevels.Add(9);
            m_pinkLevels.Add(12);
            m_pinkLevels.Add(13);
            m_pinkLevels.Add(17);
            m_pinkLevels.Add(18);
            m_pinkLevels.Add(19);
            m_pinkLevels.Add(22);
            m_pinkLevels.Add(26);
            #endregion

            m_spr = new List<SpriteInstance>();
            m_stars = new List<SpriteInstance>();
            m_text = new List<string>();
            xDim = 6;
            yDim = 5;
            m_paperPos = new List<Vector2>(); // Vectors of stuff from the center of the screen
            m_starPos = new List<Vector2>(); // Vectors of stuff from the center of the screen

            for (int y = 0; y < yDim; y++)
            {
                for (int x = 0; x < xDim; x++)
                {

                    // Here m_text.Count equals the pad index y * 6 + x, because one label is
                    // appended per pad at the end of the inner loop.
                    if (m_pinkLevels.Contains(m_text.Count))
                    {
                        // The top-left pad sits at camera + (-300, -200) and each step adds 110
                        // units, so the last column is at +250 and the last row at +240.
                        m_spr.Add(TextureContainer.GetSprite("images/pinkPad", SceneRenderer.GetCameraPosition() - new Vector2(300 - 110 * x, 200 - 110 * y), 100000f));
                    }
                    else
                    {
                        m_spr.Add(TextureContainer.GetSprite("images/yellowPad", SceneRenderer.GetCameraPosition() - new Vector2(300 - 110 * x, 200 - 110 * y), 100000f));
                    }
                    m_spr.Last().WidthScale = 100f;

                    string level = "" + (m_text.Count + 1);
                    if (!SaveManager.IsLevelUnlocked(m_text.Count))
                    {
                        level = "X";
                    }
                    // Lower scores earn more stars: a negative score gives none, below GoldScore
                    // three, below SilverScore two, below BronzeScore one, and anything else none;
                    // SaveManager.LevelData needs an entry for each of the 30 pads.
                    int starNum = 0;
                    if (SaveManager.GetLevelScore(m_text.Count) < 0)
                    {
                        starNum = 0;
                    }
                    else if (SaveManager.GetLevelScore(m_text.Count) < SaveManager.LevelData[m_text.Count].GoldScore)
                    {
                        starNum = 3;
                    }
                    else if (SaveManager.GetLevelScore(m_text.Count) < SaveManager.LevelData[m_text.Count].SilverScore)
                    {
                        starNum = 2;
                    }
                    else if (SaveManager.GetLevelScore(m_text.Count) < SaveManager.LevelData[m_text.Count].BronzeScore)
                    {
                        starNum = 1;
                    }

                    for (int i = 0; i < starNum; i++)
                    {
                        // Stars sit at y offset 27 from the pad centre, at x offsets -30, 0 and
                        // 30.
                        m_stars.Add(TextureContainer.GetSprite("images/bigGal", new Rectangle(888, 290, 104, 104),
                            m_spr.Last().Position + new Vector2(-30 + i * 30, 27), 100001f));
                        m_stars.Last().WidthScale = 29f;
                    }

                    m_text.Add(level);
                }

            }

            for (int i = 0; i < m_spr.Count; i++)
            {
                m_paperPos.Add(m_spr[i].Position - SceneRenderer.GetCameraPosition());
            }

            for (int i = 0; i < m_stars.Count; i++)
            {
                m_starPos.Add(m_stars[i].Position - SceneRenderer.GetCameraPosition());
            }
            m_iSelectedIndex = 0;
        }
        public override void Draw(TimeTracker gameTime)
        {
            float zoom = SceneRenderer.GetCameraZoom();
            Vector2 cameraPos = SceneRenderer.GetCameraPosition();
            for (int x = 0; x < m_spr.Count; x++)
            {
                // Offsets are divided by the zoom and widths are recomputed; for example, at zoom
                // 2 a pad 300 units left of the camera is drawn 150 units left, at width 50.
                m_spr[x].Position = cameraPos + m_paperPos[x]/zoom;
                m_spr[x].WidthScale =  100f/SceneRenderer.GetCameraZoom();
                m_spr[x].Draw(gameTime);
                SceneRenderer.DrawStringCentered(fonts.TOOD, m_text[x],
                    cameraPos + m_paperPos[x] + new Vector2(0,-7), Color.Black, m_spr[x].Depth + 1f);
            }
            for (int i = 0; i < m_stars.Count; i++)
            {
                m_stars[i].Position = cameraPos + m_starPos[i]/zoom;
                m_stars[i].WidthScale = 29f/SceneRenderer.GetCameraZoom();
                m_stars[i].Draw(gameTime);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            // Clearing the old highlight before moving leaves only the newly selected pad lime.
            m_spr[m_iSelectedIndex].Color = Color.White;
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                // Down adds a row and wraps to the top of the same column; for example, 27 becomes
                // 33 and then 3.
                m_iSelectedIndex += xDim;
                if(m_iSelectedIndex >= m_spr.Count){
                    m_iSelectedIndex -= m_spr.Count;
                }
            }

            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                // Up wraps the same way; for example, 2 becomes -4 and then 26.
                m_iSelectedIndex -= xDim;
                if (m_iSelectedIndex < 0)
                {
                    m_iSelectedIndex += m_spr.Count;
                }
            }

            if (ControlManager.PressedLeft(ControlManager.ActiveMenuIndex))
            {
                m_iSelectedIndex--;
                // The negative check is needed because C# gives -1 % 6 as -1; leaving column 0
                // wraps to column 5 of the same row, so 6 becomes 11 and 0 becomes 5.
                if (m_iSelectedIndex < 0 || m_iSelectedIndex % xDim == xDim - 1)
                {
                    m_iSelectedIndex += xDim;
                }
            }

            if (ControlManager.PressedRight(ControlManager.ActiveMenuIndex))
            {
                m_iSelectedIndex++;
                // Leaving column 5 wraps to column 0 of the same row, so 5 becomes 0 and 29
                // becomes 24.
                if (m_iSelectedIndex >= m_spr.Count || m_iSelectedIndex % xDim == 0)
                {
                    m_iSelectedIndex -= xDim;
                }
            }

            m_spr[m_iSelectedIndex].Color = Color.Lime;

            if (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B)
                || ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex)
                 || ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
            {
                ScreenStorage.PopScreen("");
            }
            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                if (!m_text[m_iSelectedIndex].Equals("X"))
                {
                    // The result is the zero-based index, so the pad labelled 7 sends "6".
                    ScreenStorage.PopScreen("" + m_iSelectedIndex);
                }
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            
        }
    }
}
