/*
 * Runs the main play loop: it owns the active Scene, moves between levels and drives the
 * end-of-level sequence. The constructor picks the highest unlocked level, capped for trials, and
 * shows a start screen first; HandleInput routes input to that start screen until it finishes,
 * then to the scene. When the scene reports Won, Update waits 2.5 seconds and creates a doll and a
 * score menu. After next or retry is chosen, it fades a black sprite in, builds the new Scene
 * behind it and fades back out. Menus report back through OnRegainFocus with a restart command or
 * a level index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using PlayObjects;
using Microsoft.Xna.Framework.Content;
using MusicPlayer;

namespace Screens
{
    public class GameScreen : Screen
    {
        /// <summary>
        /// Replaced wholesale whenever a level starts or restarts; every level change goes through
        /// new Scene(name, index + 1).
        /// </summary>
        Scene m_Scene;

        /// <summary>
        /// Non-null only until the start screen reports IsDone. While it is set, Draw, Update and
        /// HandleInput serve it first, and the first level's tips are held back.
        /// </summary>
        StartScreen m_pressStart;

        // Level stuff
        string m_activeLevel;
        /// <summary>
        /// A black sprite covering the view that hides the scene swap; its Alpha runs from 0 to 1
        /// and back.
        /// </summary>
        SpriteInstance m_fade;
        /// <summary>
        /// Milliseconds since the scene was won; the doll and score menu appear once it passes
        /// 2500.
        /// </summary>
        int m_iEndTimer;
        /// <summary>
        /// Zero-based index into m_levelNames and into the LevelNames values; each Scene gets it
        /// plus one.
        /// </summary>
        int m_iLevel;

        List<BlowMeUp.LevelData> m_levelNames;
        /// <summary>
        /// The doll and score menu are created together and cleared together, so wherever m_doll is
        /// non-null, m_scoreMenu is too.
        /// </summary>
        DollObj m_doll;
        ScoreMenu m_scoreMenu;

        /// <summary>
        /// Milliseconds counted only while a trial is on a level at or after Eminence; nothing in
        /// this class resets it.
        /// </summary>
        public int m_trialTimer;

        /// <summary>
        /// Limits the first upsell screen to one showing per GameScreen.
        /// </summary>
        bool m_bShownUpsell1;

        public GameScreen()
            : base(false, false, false)
        {
            // make sure we load the latest levels
            m_levelNames = BlowMeUp.SaveManager.LevelData;

            List<string> songs = new List<string>();
            songs.Add("music/composer/trialbyfire");
            songs.Add("music/composer/hardnoise");
            songs.Add("music/composer/Drifted");

               m_bShownUpsell1 = false;
            m_trialTimer = 0;

            Mp3MusicPlayer.Initialize(songs, true, true);

            m_doll = null;
            m_scoreMenu = null;
            m_pressStart = new StartScreen();

            // Start from the last unlocked level
            m_iLevel = 0;
            // Walks down from Hipster and keeps the first unlocked index, so the highest unlocked
            // level at or below Hipster is chosen. If no level is unlocked, the game starts at 0.
            for (int i = (int)BlowMeUp.LevelNames.Hipster; i >= 0; i--)
            {
                if (BlowMeUp.SaveManager.IsLevelUnlocked(i))
                {
                    m_iLevel = i;
                    break;
                }
            }

            // If its a trial, cap the level to the first nine
            if (BlowMeUp.Game1.IsTrial() && m_iLevel > (int)BlowMeUp.LevelNames.Divergence )
            {
                m_iLevel = (int)BlowMeUp.LevelNames.Divergence  ;
            }

            // Init the scene using the level name
            m_activeLevel = m_levelNames[m_iLevel].LevelName;
            // The scene takes a one-based level number; for example, index 0 becomes level 1.
            m_Scene = new Scene(m_activeLevel, m_iLevel + 1);

            // Setup the fade rect
            m_fade = TextureContainer.GetSprite("images/whitesquare", SceneRenderer.GetCameraPosition(), 1000000);
            m_fade.Color = Color.Black;
            // Dividing the screen size by the camera zoom scales the sprite against the zoom, so
            // halving the zoom doubles its size. Update recomputes this while fading, because the
            // zoom can change.
            m_fade.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();
            // Starts fully transparent, so nothing is hidden until a level ends.
            m_fade.Alpha = 0;

            // Reset the timer
            m_iEndTimer = 0;
        }

        /// <summary>
        /// Opens the tip screens for a level. It runs when the start screen closes, after each
        /// end-of-level transition and after a level jump from a menu. Levels without a case get no
        /// tip.
        /// </summary>
        public void SpawnTip(int level)
        {
            switch (level)
            {
                case (int)BlowMeUp.LevelNames.Dare:
                    // The instances are not stored; constructing them is the whole effect, as with
                    // UpsellScreen and PauseMenu. Levels with two lines create two tip screens, in
                    // this order.
                    new TipScreen(1, 0, true, true);
                    new TipScreen(0, 0, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Diligence:
                    new TipScreen(0, 1, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Diplomacy:
                     new TipScreen(1, 1, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Strange:
                    new TipScreen(0, 2, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Potion:
                    new TipScreen(1, 2, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Two:
                    new TipScreen(0, 3, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Divergence:
                    new TipScreen(1, 3, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Journey:
                    new TipScreen(1, 4, true, true);
                    new TipScreen(0, 4, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Morpheus:
                    new TipScreen(2, 0, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Destined:
                    new TipScreen(3, 0, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Reason:
                    new TipScreen(2, 1, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.Indifferent:
                    new TipScreen(3, 1, true, true);

                    break;
                case (int)BlowMeUp.LevelNames.EXT2:
                    new TipScreen(0, 0, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Small:
                    new TipScreen(2, 0, true, false);
                    new TipScreen(1, 0, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Eularity:
                    new TipScreen(4, 0, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Predicament:
                    new TipScreen(0, 1, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Dragon:
                    new TipScreen(1, 1, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Persuasion:
                    new TipScreen(4, 1, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Entrance:
                    new TipScreen(0, 2, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Hipster:
                    new TipScreen(1, 2, true, false);

                    break;
                case (int)BlowMeUp.LevelNames.Habit:
                    new TipScreen(3, 2, false, true);
                    new TipScreen(2, 2, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.Joke:
                    new TipScreen(2, 3, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.Eminence:
                    new TipScreen(3, 3, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.Titan:
                    new TipScreen(2, 4, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.Randhagfish:
                    new TipScreen(3, 4, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.Z2:
                    new TipScreen(4, 0, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.ZZT:
                    new TipScreen(4, 1, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.NOZONE:
                    new TipScreen(4, 2, false, true);

                    break;
                case (int)BlowMeUp.LevelNames.ZZZZZ:
                    new TipScreen(3, 0, false, false);

                    break;
                case (int)BlowMeUp.LevelNames.Reign:
                    new TipScreen(3, 1, false, false);
                    new TipScreen(2, 1, false, false);

                    break;
            }
        }

        public override void Draw(TimeTracker gameTime)
        {
            // While the start screen is up, the camera scale is pinned at 1 every frame;
            // HandleInput drops it to 0.7 when play begins.
            if (m_pressStart != null)
            {
                m_Scene.CameraScale = 1f;
                m_pressStart.Draw(gameTime);
            }
          
            // m_scoreMenu is safe to use here because it is set in the same step of Update as
            // m_doll.
            if (m_doll != null)
            {
                m_doll.Draw(gameTime);
                m_scoreMenu.Draw(gameTime);
            }

            m_Scene.Draw(gameTime);

            // Draw the fade
            m_fade.Position = SceneRenderer.GetCameraPosition();
            // Re-centred on the camera every frame, so the fade stays over the view as the camera
            // moves.
            m_fade.Draw(gameTime);
        }
        public override void Update(TimeTracker gameTime)
        {
            if (m_pressStart != null)
            {
                m_pressStart.Update(gameTime);
            }

            // The scene keeps updating after it is won, so the level keeps moving behind the score
            // menu.
            m_Scene.Update(gameTime);

            if (m_Scene.Won)
            {
                // Wait a moment before showing the score
                m_iEndTimer += gameTime.ElapsedMilli;
                // The timer keeps growing while the level stays won, but only the first crossing
                // of 2500 ms matters. At 16 ms frames, the doll appears on the 157th frame after
                // winning (157 × 16 = 2512).
                if (m_iEndTimer > 2500)
                {
                    // Add the doll
                    if (m_doll == null)
                    {
                        // Picks a grid cell (yp, xp) for the doll for each level. Levels without a
                        // case fall to 0, 0, which is the same cell as Diligence.
                        int yp = 0;
                        int xp = 0;
                        switch (m_iLevel)
                        {
                            case (int)BlowMeUp.LevelNames.Dare:
                                yp = 1;
                                xp = 0;
                                break;
                            case (int)BlowMeUp.LevelNames.Diligence:
                                yp = 0;
                                xp = 0;
                                break;
                            case (int)BlowMeUp.LevelNames.Diplomacy:
                                yp = 0;
                                xp = 1;
                                break;
                            case (int)BlowMeUp.LevelNames.Strange:
                                yp = 2;
                                xp = 0;
                                break;
                            case (int)BlowMeUp.LevelNames.Potion:
                                yp = 0;
                                xp = 2;
                                break;
                            case (int)BlowMeUp.LevelNames.Two:
                                yp = 1;
                                xp = 2;
                                break;
                            case (int)BlowMeUp.LevelNames.Divergence:
                                yp = 2;
                                xp = 1;
                                break;
                            case (int)BlowMeUp.LevelNames.Journey:
                                yp = 1;
                                xp = 1;
                                break;
                            case (int)BlowMeUp.LevelNames.Morpheus:
                                yp = 0;
                                xp = 3;
                                break;
                            case (int)BlowMeUp.LevelNames.Destined:
                                yp = 2;
                                xp = 3;
                                break;
                            case (int)BlowMeUp.LevelNames.Reason:
                                yp = 1;
                                xp = 3;
                                break;
                            case (int)BlowMeUp.LevelNames.Indifferent:
                                yp = 2;
                                xp = 2;
                                break;
                            case (int)BlowMeUp.LevelNames.Habit:
                                yp = 0;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.Joke:
                                yp = 1;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.Eminence:
                                yp = 2;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.Titan:
                                yp = 3;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.Randhagfish:
                                yp = 4;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.Z2:
                                yp = 5;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.ZZT:
                                yp = 6;
                                xp = 4;
                                break;
                            case (int)BlowMeUp.LevelNames.NOZONE:
                                yp = 0;
                                xp = 5;
                                break;
                            case (int)BlowMeUp.LevelNames.ZZZZZ:
                                yp = 2;
                                xp = 6;
                                break;
                            case (int)BlowMeUp.LevelNames.Reign:
                                yp = 1;
                                xp = 7;
                                break;
                            case (int)BlowMeUp.LevelNames.EXT2:
                                yp = 0;
                                xp = 6;
                                break;
                            case (int)BlowMeUp.LevelNames.Small:
                                yp = 1;
                                xp = 6;
                                break;
                            case (int)BlowMeUp.LevelNames.Eularity:
                                yp = 3;
                                xp = 6;
                                break;
                            case (int)BlowMeUp.LevelNames.Predicament:
                                yp = 4;
                                xp = 6;
                                break;
                            case (int)BlowMeUp.LevelNames.Dragon:
                                yp = 0;
                                xp = 7;
                                break;
                            case (int)BlowMeUp.LevelNames.Persuasion:
                                yp = 2;
                                xp = 7;
                                break;
                            case (int)BlowMeUp.LevelNames.Entrance:
                                yp = 3;
                                xp = 7;
                                break;
                            default:
                                yp = 0;
                                xp = 0;
                                break;
                        }

                        // Only these six levels get the pig doll.
                        bool isHuman = m_iLevel != (int)BlowMeUp.LevelNames.Randhagfish &&
                            m_iLevel != (int)BlowMeUp.LevelNames.Z2 &&
                            m_iLevel != (int)BlowMeUp.LevelNames.ZZT &&
                            m_iLevel != (int)BlowMeUp.LevelNames.NOZONE &&
                            m_iLevel != (int)BlowMeUp.LevelNames.ZZZZZ &&
                            m_iLevel != (int)BlowMeUp.LevelNames.Reign;

                        // The doll starts 1000 units from the camera along Y, and isHuman picks
                        // its kind.
                        m_doll = new DollObj(SceneRenderer.GetCameraPosition() + new Vector2(0, 1000), yp, xp, isHuman);
                        // The fuel used is recorded as the level score before the menu exists, so
                        // it is stored even if the player never picks next or retry.
                        BlowMeUp.SaveManager.SetLevelScore(m_iLevel, m_Scene.GetPlayer().FuelUsed);
                        // The menu gets the same fuel figure plus the level's bronze, silver and
                        // gold thresholds from the loaded level data.
                        m_scoreMenu = new ScoreMenu(m_Scene.GetPlayer().FuelUsed, m_levelNames[m_iLevel].BronzeScore, m_levelNames[m_iLevel].SilverScore, m_levelNames[m_iLevel].GoldScore, m_iLevel);
                    }

                    // These run every frame after the 2.5 s wait, including the frame that created
                    // them.
                    m_scoreMenu.Update(gameTime);
                    m_doll.Update(gameTime);

                    if (m_scoreMenu.GoNext || m_scoreMenu.Retry)
                    {
                        m_fade.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();
                        // Adds two per second of game time, so a full fade takes about half a
                        // second. At 60 fps each frame adds about 0.033, reaching 1 after 30
                        // frames.
                        m_fade.Alpha += 2.0f * gameTime.FractionOfSecond;
                        if (m_fade.Alpha >= 1)
                        {
                            m_fade.Alpha = 1;

                            // Retry leaves m_iLevel unchanged, so the same level is rebuilt.
                            if (m_scoreMenu.GoNext)
                            {
                                m_iLevel++;
                            }
                            // Going next from the last level clamps back to it, so the last level
                            // is replayed instead of indexing past the list.
                            if (m_iLevel >= m_levelNames.Count)
                            {
                                m_iLevel = m_levelNames.Count - 1;
                            }

                            m_activeLevel = m_levelNames[m_iLevel].LevelName;
                            m_scoreMenu = null;
                            m_doll = null;
                            // The menu and doll are dropped and a fresh scene is built while the
                            // fade is fully opaque, which hides the swap. Once the new scene is
                            // not won, the else branch below fades back out.
                            m_Scene = new Scene(m_activeLevel, m_iLevel + 1);

                            // Reset the timer
                            m_iEndTimer = 0;

                            SpawnTip(m_iLevel);
                        }
                    }
                }
            }
            else
            {
                // Fade back out
                if (m_fade.Alpha > 0)
                {
                    // Rescaled on each frame of the fade, because the camera zoom may differ in
                    // the new scene.
                    m_fade.SurfaceScale = SceneRenderer.GetScreenDim() / SceneRenderer.GetCameraZoom();

                    // Runs at the same rate as the fade in, about half a second from 1 to 0, and
                    // is clamped so Alpha never goes negative.
                    m_fade.Alpha -= 2.0f * gameTime.FractionOfSecond;
                    if (m_fade.Alpha < 0)
                    {
                        m_fade.Alpha = 0;
                    }
                }
            }
        }
        public override void HandleInput(TimeTracker gameTime)
        {
            // The start screen takes all gameplay input until it is done; the trial check at the
            // end of the method still runs.
            if (m_pressStart != null)
            {
                m_pressStart.HandleInput(gameTime);
                if (m_pressStart.IsDone)
                {
                    m_pressStart = null;
                    // Zooms out from the scale of 1 forced by Draw. The starting level's tips are
                    // shown only now, so they do not appear over the start screen.
                    m_Scene.CameraScale = 0.7f;

                    SpawnTip(m_iLevel);  
                }
            }
            else
            {
                // Scene input, restart and pause are ignored once the level is won; from then on
                // only the score menu reacts.
                if (!m_Scene.Won)
                {
                    m_Scene.HandleInput(gameTime);

                    // If Back is pressed, restart the level
                    if (ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex))
                    {
                        // The camera scale is carried over, so restarting with Back does not reset
                        // the player's zoom.
                        float scale = m_Scene.CameraScale;
                        // Reload the scene
                        m_Scene = new Scene(m_activeLevel, m_iLevel + 1);
                        m_Scene.CameraScale = scale;
                    }

                    if (ControlManager.PressedStart(ControlManager.ActiveMenuIndex))
                    {
                        Pause();
                    }
                }

                // Non-null only after the 2.5 s wait that follows a win, so this input mostly
                // serves the next and retry choices.
                if (m_scoreMenu != null)
                {
                    m_scoreMenu.HandleInput(gameTime);
                }
            }

            // Trial framework
            if (m_iLevel >= (int)BlowMeUp.LevelNames.Eminence && BlowMeUp.Game1.IsTrial())
            {
                // Counts across every level from Eminence on. At 16 ms frames it passes 10000
                // after 626 frames, about ten seconds.
                m_trialTimer += gameTime.ElapsedMilli;
                if (m_iLevel > (int)BlowMeUp.LevelNames.Morpheus)
                {
                    m_bShownUpsell1 = true;
                    new UpsellScreen(2);
                }
                else if ((m_iLevel == (int)BlowMeUp.LevelNames.Eminence && m_trialTimer > 10000) || m_iLevel > (int)BlowMeUp.LevelNames.Eminence)
                {
                    // The flag limits UpsellScreen(0) to a single showing. The branch above also
                    // sets the flag, so once that branch has run, this one never fires.
                    if (!m_bShownUpsell1)
                    {
                        m_bShownUpsell1 = true;
                        new UpsellScreen(0);
                    }
                }
            }

     
        }
        public void Pause()
        {
            // Dont pause while in press start
            if (m_pressStart == null && !m_Scene.Won)
            {
                new PauseMenu(m_iLevel);
            }
        }

        public override void OnRegainFocus(string info)
        {
            // Menus report back with a string: "Restart" rebuilds the current level, "RestartGame"
            // replaces this screen, and any integer jumps to that level index.
            if(info.Equals("Restart"))
            {
                m_Scene = new Scene(m_activeLevel, m_iLevel + 1);
            }
            else if (info.Equals("RestartGame"))
            {
                // Pop self off screen storage
                ScreenStorage.PopScreen("");
                // Reset to -1 before the new GameScreen, and with it a new start screen, is
                // created. Its constructor then picks the starting level from save data again.
                ControlManager.ActiveMenuIndex = -1;
                // New game from the start
                new GameScreen();
            }
            // If its an int, its the start of a new level
            else
            {
                int level = 0;
                // Strings that are neither a command nor an integer leave everything unchanged.
                if (int.TryParse(info, out level))
                {
                    m_iLevel = level;

                    m_activeLevel = m_levelNames[m_iLevel].LevelName;
                    m_Scene = new Scene(m_levelNames[m_iLevel].LevelName, m_iLevel + 1);

                    // Follows the same tip rule as a normal level change.
                    SpawnTip(m_iLevel);                
                }
            }
        }
    }
        
}
