/*
 * Shows the level-complete panel with up to three stars, the fuel used and a short list of
 * options, and reports the player's choice through GoNext and Retry. The constructor rates the
 * score against three thresholds, where a lower score earns more stars. It then builds the
 * options: Next, then Purchase in a trial or Gloat when a friend message can be sent, then Retry.
 * Update slides the panel in and drops Purchase if the trial ends while the panel is open.
 * HandleInput moves the selection and acts on it, and once GoNext or Retry is set it ignores
 * input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Renderer;
using BlowMeUp;

namespace Screens
{
    public class ScoreMenu
    {
        SpriteInstance m_bg;
        SpriteInstance[] m_stars;
        string m_title;
        string m_fuelUsed;
        List<string> m_options;
        int m_iSelected;

        /// <summary>
        /// Horizontal slide-in offset; it starts at 500 and falls to 0 at 1000 units per second, so
        /// the panel arrives after half a second.
        /// </summary>
        Vector2 m_offset;

        /// <summary>
        /// True while the Purchase option is in the list.
        /// </summary>
        bool m_bIsTrial;

        int m_level;
        int m_iFuelUsed;

        public ScoreMenu(int score, int bronzescore, int silverscore, int goldscore, int level)
        {
            m_iFuelUsed = score;
            m_level = level;
            m_offset = new Vector2(500, 0);
            m_bg = TextureContainer.GetSprite("images/yellowPad", SceneRenderer.GetCameraPosition(), 3000);
            m_bg.WidthScale *= 0.85f;

            m_stars = new SpriteInstance[3];
            int numStars = 0;

            // Each threshold is tested in turn, and a later pass overrides an earlier one.
            // Example: score 300 with thresholds 500, 320 and 200 passes the first two and earns 2
            // stars.
            if( score < bronzescore )
            {
                numStars = 1;
            }
            if( score < silverscore )
            {
                numStars = 2;
            }
            if( score < goldscore )
            {
                numStars = 3;
            }

            // The first numStars slots use the earned-star region and the rest use the other
            // region, so all three slots are always filled for Draw.
            for (int i = 0; i < numStars; i++)
            {
                m_stars[i] = TextureContainer.GetSprite("images/bigGal", new Rectangle(888, 293, 100, 98),
                    SceneRenderer.GetCameraPosition(), 3001);
            }
            for (int i = numStars; i < 3; i++)
            {
                m_stars[i] = TextureContainer.GetSprite("images/bigGal", new Rectangle(775, 295, 106, 97),
                    SceneRenderer.GetCameraPosition(), 3001);
            }

            m_iSelected = 0;

            m_title = "Level Complete";
            m_fuelUsed = "Fuel Used: " + score;
            m_bIsTrial = false;
            m_options = new List<string>();
            m_options.Add("Next");

            if (Game1.IsTrial())
            {
                m_options.Add("Purchase");
                m_bIsTrial = true;
            }
            else if (Game1.CanSendMessageToFriend())
            {
                m_options.Add("Gloat");
            }

            m_options.Add("Retry");
        }

        public void Draw(TimeTracker gameTime)
        {
            m_bg.Position = SceneRenderer.GetCameraPosition() + new Vector2(240, 0) + m_offset;
            m_stars[0].Position = m_bg.Position + new Vector2(-110, -80);
            m_stars[1].Position = m_bg.Position + new Vector2(0, -80);
            m_stars[2].Position = m_bg.Position + new Vector2(110, -80);

            m_bg.Draw(gameTime);
            m_stars[0].Draw( gameTime );
            m_stars[1].Draw( gameTime );
            m_stars[2].Draw( gameTime );

            SceneRenderer.DrawStringCentered(fonts.scorefont, m_title, m_bg.Position - new Vector2(0, 140), Color.Black, 3002);
            SceneRenderer.DrawStringCentered(fonts.scorefont, m_fuelUsed, m_bg.Position, Color.Black, 3002);

            for (int i = 0; i < m_options.Count; i++)
            {
                Color col = Color.Black;
                // Highlighting stops once GoNext or Retry is set.
                if (m_iSelected == i && !GoNext && !Retry)
                {
                    col = Color.Lime;
                }
                SceneRenderer.DrawStringCentered(fonts.scorefont, m_options[i], m_bg.Position + new Vector2(50, 100 + i * 30), col, 3002);
            }



        }

        public void Update(TimeTracker gameTime)
        {
            m_offset -= new Vector2(1000 * gameTime.FractionOfSecond, 0);
            if (m_offset.X < 0)
            {
                m_offset = new Vector2();
            }

            // Purchase only exists in the three-item list, at index 1; removing it leaves Next and
            // Retry and resets the selection to Next.
            if (m_options.Count == 3)
            {
                if (!Game1.IsTrial() && m_bIsTrial)
                {
                    m_bIsTrial = false;
                    m_options.RemoveAt(1);
                    m_iSelected = 0;
                }
            }
            
        }

        public void HandleInput(TimeTracker gameTime)
        {
            if( GoNext || Retry )
            {
                return; // need to wait for the screen to fade out
            }

            // Move to the next menu entry?
            if (ControlManager.PressedDown(ControlManager.ActiveMenuIndex))
            {
                // Selection wraps at both ends; for example, moving down from the last option
                // returns to 0.
                m_iSelected++;
                if (m_iSelected >= m_options.Count)
                {
                    m_iSelected = 0;
                }
            }

            if (ControlManager.PressedUp(ControlManager.ActiveMenuIndex))
            {
                m_iSelected--;
                if (m_iSelected < 0)
                {
                    m_iSelected = m_options.Count - 1;
                }
            }


            if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex))
            {
                if (m_iSelected == 0)
                {
                    GoNext = true;
                }
                else if (m_iSelected == 1 && m_options.Count > 2 )
                {
                    // Index 1 is the middle option only when there are three; IsTrial is checked
                    // again here to choose between buying and gloating.
                    if (Game1.IsTrial())
                    {
                        Game1.ShowPurchaseScreen(ControlManager.ActiveMenuIndex);
                    }
                    else
                    {
                        // Level numbers are shown one-based, so m_level 0 reads as level 1.
                        Game1.SendMessageToFriend( "I just beat level " + (m_level + 1) 
                            + " in Blow Me Up using " + m_iFuelUsed + " fuel" );
                    }
                }
                else if (m_iSelected == m_options.Count - 1)
                {
                    // The last option is always Retry; with two options, index 1 reaches here.
                    Retry = true;
                }
            }
        }


        public bool GoNext { get; set; }
        public bool Retry { get; set; }
        
    }
}
