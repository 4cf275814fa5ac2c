/*
 * Builds and runs one level. The constructor initializes physics with GRAV_AMOUNT, reads the level
 * file through SceneLoader, and LoadLevel turns the loader's lists into tiles, goal and spike
 * zones, the player and typed scene objects. Each frame the caller drives HandleInput, Update and
 * Draw. Update steps the player, then the objects, then the physics world, and wins the level once
 * no farm animal is still enabled. The camera follows the player plus a pannable offset clamped to
 * the scene bounds. Zoom lives in m_fScale, which both HandleInput and the win animation in Draw
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using FarseerPhysics.Factories;

using PhysicsHandler;
using Renderer;
namespace PlayObjects
{
    public class Scene
    {

        /// <summary>
        /// Strength passed to the physics world at start and used to scale each gravity button's
        /// direction vector.
        /// </summary>
        const float GRAV_AMOUNT = 500;

        List<Tile> m_tiles;
        Player m_player;
        int m_numAvailableBombs;
        /// <summary>
        /// Holds both goal zones and spike tiles; they are only drawn here.
        /// </summary>
        List<CollideSceneObject> m_goals;
        List<GenSceneObject> m_objects;
        SpriteInstance m_bg;
        
        List<FarmAnimal> m_farmAnimals;

        List<SpriteInstance> m_animalSprites;
        /// <summary>
        /// Cached HUD text, rebuilt in Update only when the number of enabled animals changes.
        /// </summary>
        string m_animalCounters;
        int m_numAnimals;

        /// <summary>
        /// Camera displacement from the player in world units; the camera target is player position
        /// plus this offset.
        /// </summary>
        Vector2 m_camOffset;
        float m_fScale;
        Vector2 m_sceneSize;
        
        public Scene(string levelName, int level)
        {
            m_fScale = .7f;
            PhysicsObjectManager.Initialize(GRAV_AMOUNT);
            SceneLoader loader = new SceneLoader(levelName);
            LoadLevel(loader, level);
            m_bg = TextureContainer.GetSprite("images/whitesquare", new Vector2(), -20000);
            m_bg.Color = new Color(148, 168, 242);
            if (m_player.GetPlayerType() == PLAYER_TYPE.PIG)
            {
                m_bg.Color = new Color(170, 218, 255);
            }
            m_bg.WidthScale = 2000;
            m_camOffset = new Vector2();
        }

        public float CameraScale
        {
            get
            {
                return m_fScale;
            }
            set
            {
                m_fScale = value;
            }
        }

        public void LoadLevel(SceneLoader loader, int level)
        {
            m_tiles = new List<Tile>();
            m_goals = new List<CollideSceneObject>();
            m_farmAnimals = new List<FarmAnimal>();
            m_objects = new List<GenSceneObject>();

            // TilePositions and TileTypes are parallel lists, so index i of both describes one
            // tile.
            for (int i = 0; i < loader.TilePositions.Count; ++i)
            {
                m_tiles.Add(new Tile(loader.TilePositions[i], loader.TileTypes[i]));
            }

            for (int i = 0; i < loader.GoalPositions.Count; ++i)
            {
                m_goals.Add(new GoalZone(loader.GoalPositions[i], this));
            }

            for (int i = 0; i < loader.SpikePositions.Count; ++i)
            {
                m_goals.Add(new SpikeTile(loader.SpikePositions[i], this));
            }

            PLAYER_TYPE pType = loader.PlayerType;
            m_player = new Player(loader.PlayerPos, this, pType, level);
            
            m_sceneSize = loader.SceneSize;

            int numObjects = loader.ObjectTypes.Count();

            // Per-type settings sit in separate queues on the loader in object order, so each case
            // takes element 0 and removes it. The loader's lists are used up, so running LoadLevel
            // again with the same loader would find them shorter. Types 1, 2 and 3 all draw from
            // FacingDirections, so their relative order must match the file. Unknown type numbers
            // are skipped.
            for (int i = 0; i < numObjects; ++i)
            {
                int type = loader.ObjectTypes[i];
                float x = loader.ObjectPositions[i].X;
                float y = loader.ObjectPositions[i].Y;

                switch (type)
                {
                    case 0: /// PROP CONTAINER
                        m_objects.Add(new ExplosiveContainer(new Vector2(x, y),  200, 600, this));
                        break;
                    case 1: /// PHYSICAL PROP
                        int facingDir = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);
                        m_objects.Add(new PhysicalProp(new Vector2(x, y), facingDir));
                        break;
                    case 2: /// BOUNCY BOUNCE
                        int bounceDir = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);
                        m_objects.Add(new BouncePad(new Vector2(x, y), bounceDir, this));
                        break;
                    case 3: /// GRAVITYBUTTON
                        int buttonDir = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);

                        Vector2 gravDir = loader.GravityDirections[0];
                        loader.GravityDirections.RemoveAt(0);
                        // The stored direction is scaled by GRAV_AMOUNT, so (0, -1) becomes (0,
                        // -500).
                        m_objects.Add(new GravityButton(new Vector2(x, y), GRAV_AMOUNT * gravDir, buttonDir, this));
                        break;
                    case 4: /// POD
                        bool floats = loader.AmmoFloating[0];
                        loader.AmmoFloating.RemoveAt(0);
                        m_objects.Add(new AmmoPickup(new Vector2(x, y), 300, floats, this));
                        break;
                    case 5: /// BEAR
                        m_objects.Add(new FarmAnimal(new Vector2(x, y), 0));
                        // The same instance sits in both lists: m_objects for update and draw,
                        // m_farmAnimals for counting and the win check.
                        m_farmAnimals.Add((FarmAnimal)m_objects.Last());
                        break;
                    case 6: /// PIG
                        m_objects.Add(new FarmAnimal(new Vector2(x, y), 1));
                        m_farmAnimals.Add((FarmAnimal)m_objects.Last());
                        break;
                    case 7: /// MOVINGBLOCK
                        // Scale components are stored as floats and rounded to integers, e.g.
                        // (2.6, 1.2) becomes 3 and 1.
                        m_objects.Add(new MovingPlatform(new Vector2(x, y), (int)Math.Round(loader.PlatformScales[0].X), (int)Math.Round(loader.PlatformScales[0].Y), loader.PlatformDestinations[0], loader.PlatformTimes[0]));
                        loader.PlatformDestinations.RemoveAt(0);
                        loader.PlatformScales.RemoveAt(0);
                        loader.PlatformTimes.RemoveAt(0);
                        break;
                    case 8: /// GLASSTILE
                        m_objects.Add(new GlassTile(new Vector2(x, y), this));
                        break;
                    case 9: /// PHASETILE
                        m_objects.Add(new PhaseTiles(new Vector2(x, y), this, loader.PhaseBlockTimer1[0], loader.PhaseBlockTimer2[0], loader.PhaseBlockTimer3[0]));
                        loader.PhaseBlockTimer1.RemoveAt(0);
                        loader.PhaseBlockTimer2.RemoveAt(0);
                        loader.PhaseBlockTimer3.RemoveAt(0);
                        break;
                    case 10: /// DOLL
                        m_objects.Add(new Doll(new Vector2(x, y)));
                        break;
                    default:
                        break;
                }
            }

            m_numAvailableBombs = loader.NumBombs;

            m_animalCounters = "Animals Remaining: " + m_farmAnimals.Count;
            m_numAnimals = m_farmAnimals.Count;

            m_animalSprites = new List<SpriteInstance>();
            m_animalSprites.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(787, 111, 48, 54), new Vector2(), 3000));
            m_animalSprites.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(878, 182, 75, 68), new Vector2(), 3001));

            m_player.NumBombs = m_numAvailableBombs;

            if (pType == PLAYER_TYPE.PIG)
            {
                for (int i = 0; i < m_tiles.Count; ++i)
                {
                    m_tiles[i].ChangeType(false);
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            if (m_player.WinState)
            {
                // Keeps the on-screen offset steady while zooming in. Offset × scale is saved, the
                // scale grows by 2 per second up to 1, and the saved value is divided by the new
                // scale. E.g. offset (100, 0) at scale 0.5 is 50 on screen; at scale 0.6 the
                // offset becomes about (83.3, 0).
                Vector2 movedCamOffset = m_camOffset * m_fScale;
                m_fScale = Math.Min(1, m_fScale + (gameTime.FractionOfSecond * 2));
                m_camOffset = movedCamOffset / m_fScale;
            }

            // Background width grows as the zoom shrinks so it keeps covering the view; at scale
            // 0.5 it is 4000.
            m_bg.WidthScale = 2000 / m_fScale;

            for (int i = 0; i < m_tiles.Count; ++i)
            {
                m_tiles[i].Draw(gameTime);
            }

            for (int i = 0; i < m_goals.Count; ++i)
            {
                m_goals[i].Draw(gameTime);
            }

            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].Draw(gameTime);
            }

            m_player.Draw(gameTime);

            // The animal HUD appears only on levels with animals. Icon widths and their offsets
            // from the camera are divided by the scale so they keep their screen size and place at
            // any zoom.
            if(m_farmAnimals.Count > 0)
            {
                m_animalSprites[0].WidthScale = m_animalSprites[0].GetSpriteImage().Width / m_fScale;
                m_animalSprites[1].WidthScale = m_animalSprites[1].GetSpriteImage().Width / m_fScale;
                m_animalSprites[0].Position = SceneRenderer.GetCameraPosition() + new Vector2(-130, -250) / m_fScale;
                m_animalSprites[1].Position = SceneRenderer.GetCameraPosition() + new Vector2(-180, -250) / m_fScale;
                m_animalSprites[0].Draw(gameTime);
                m_animalSprites[1].Draw(gameTime);
                SceneRenderer.DrawString(fonts.DEBUGMONO, m_animalCounters, SceneRenderer.GetCameraPosition() + new Vector2(-90, -280), Color.Black, 2000);
            }

            m_bg.Position = SceneRenderer.GetCameraPosition();
            m_bg.Draw(gameTime);
        }

        public Player GetPlayer()
        {
            return m_player;
        }

        /// <summary>
        /// True if any tile reports BloodCollides for the point; false when there are no tiles.
        /// </summary>
        public bool IsBloodCollision(Vector2 v)
        {
            for (int i = 0; i < m_tiles.Count; i++)
            {
                if (m_tiles[i].BloodCollides(v)) return true;
            }

            return false;
        }

        public void HandleInput(TimeTracker gameTime)
        {
            m_player.HandleInput(gameTime);
            // The right stick pans the camera at 1200 units per second while the player is not
            // charging. Y is negated so that pushing the stick up moves the camera toward smaller
            // Y.
            if (!m_player.IsCharging && ControlManager.RightStick(ControlManager.ActiveMenuIndex).Length() > .1f)
            {

                Vector2 amt = ControlManager.RightStick(ControlManager.ActiveMenuIndex) * 1200f * gameTime.FractionOfSecond;
                amt.Y = -amt.Y;
                m_camOffset += amt;
            }
            else if (m_player.WinState || m_player.IsCharging)
            {
                // While winning or charging, an offset over 10 units is pulled back toward the
                // player. This happens only once the player lies outside the visible area less a
                // margin of 150 units on the left and top and 100 on the right and bottom, each
                // margin divided by the renderer zoom.
                if (m_camOffset.Length() > 10)
                {
                    if (m_player.Position.X < SceneRenderer.GetCameraPosition().X - (SceneRenderer.GetScreenDim().X / 2 / m_fScale - 150 / SceneRenderer.GetCameraZoom()) ||
                        m_player.Position.X > SceneRenderer.GetCameraPosition().X + (SceneRenderer.GetScreenDim().X / 2 / m_fScale - 100 / SceneRenderer.GetCameraZoom()) ||
                        m_player.Position.Y < SceneRenderer.GetCameraPosition().Y - (SceneRenderer.GetScreenDim().Y / 2 / m_fScale - 150 / SceneRenderer.GetCameraZoom()) ||
                        m_player.Position.Y > SceneRenderer.GetCameraPosition().Y + (SceneRenderer.GetScreenDim().Y / 2 / m_fScale - 100 / SceneRenderer.GetCameraZoom()))
                    {
                        // Return speed is 6000 per second, or four times the offset length once it
                        // passes 1500, so a 2000-unit offset closes at 8000 per second.
                        float amt = 6000;
                        if (m_camOffset.Length() > 1500)
                        {
                            amt = m_camOffset.Length() * 4;
                        }
                        Vector2 amt2 = Vector2.Normalize(m_camOffset) * gameTime.FractionOfSecond * amt;


                        // If a step would overshoot and flip the sign of either component, the
                        // offset is zeroed instead of reversing.
                        if (Math.Sign(m_camOffset.X - amt2.X) != Math.Sign(m_camOffset.X) ||
                            Math.Sign(m_camOffset.Y - amt2.Y) != Math.Sign(m_camOffset.Y))
                        {
                            m_camOffset = new Vector2();
                        }
                        else
                        {
                            m_camOffset -= amt2;
                        }
                    }

                }
            }

            if (ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.DPadUp))
            {
                m_fScale = Math.Min(1, m_fScale + gameTime.FractionOfSecond);
            }
            else if (ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.DPadDown))
            {
                // The smallest zoom is the scale at which the whole scene fits on screen, kept
                // between 0.3 and 0.7. E.g. a 1280×720 screen and a 2400×1200 scene give
                // min(0.533, 0.6) = 0.533.
                float minFscale = Math.Max(0.3f, Math.Min(.7f, Math.Min(SceneRenderer.GetScreenDim().Y / m_sceneSize.Y, SceneRenderer.GetScreenDim().X / m_sceneSize.X)));

                m_fScale = Math.Max(minFscale, m_fScale - gameTime.FractionOfSecond);
            }
        }

        public void WinLevel()
        {
            // The end sound plays only on the call that flips WinState from false, so repeated
            // calls stay silent.
            if (!m_player.WinState)
            {
                SoundManager.AddSoundToPlay(SoundManager.GetSoundEffect("sfx/levelEndSound"), 1.0f);
            }
            m_player.WinState = true;
        }

        public void Dies()
        {
            m_player.Pop();
        }

        public bool Won
        {
            get
            {
                return m_player.WinState;
            }
        }

        public void Update(TimeTracker gameTime)
        {
            
            m_player.Update(gameTime);

            // A level without animals never wins through this check. With animals, the win fires
            // on the first frame in which none is enabled.
            if (m_farmAnimals.Count > 0)
            {
                bool animalsLeft = false;
                int numAnimalsRemaining = 0;
                for (int i = 0; i < m_farmAnimals.Count; ++i)
                {
                    if (m_farmAnimals[i].IsEnabled)
                    {
                        numAnimalsRemaining++;
                        animalsLeft = true;
                    }
                }

                if (m_numAnimals != numAnimalsRemaining)
                {
                    m_numAnimals = numAnimalsRemaining;
                    m_animalCounters = "Animals Remaining: " + numAnimalsRemaining;
                }

                if (!animalsLeft) WinLevel();
            }

            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].Update(gameTime);
            }

            // Physics steps after the player and objects update, so the changes they made this
            // frame are simulated before the camera reads the player position.
            PhysicsObjectManager.Update(gameTime, 1);

            // Adjusts the offset so the camera target stays within 0 to scene size on each axis.
            // E.g. player X 900 with offset 300 in a 1000-wide scene sets the offset to 100.
            if ((m_player.Position + m_camOffset).X > m_sceneSize.X)
            {
                m_camOffset.X = m_sceneSize.X - m_player.Position.X;
            }
            if ((m_player.Position + m_camOffset).Y > m_sceneSize.Y)
            {
                m_camOffset.Y = m_sceneSize.Y - m_player.Position.Y;
            }
            if ((m_player.Position + m_camOffset).X < 0)
            {
                m_camOffset.X = -m_player.Position.X;
            }
            if ((m_player.Position + m_camOffset).Y < 0)
            {
                m_camOffset.Y = -m_player.Position.Y;
            }

            Vector2 offsetPos = m_player.Position + m_camOffset;
            offsetPos.X = (float)Math.Round(offsetPos.X);
            offsetPos.Y = (float)Math.Round(offsetPos.Y);

            SceneRenderer.MoveCamera(offsetPos, 0, m_fScale);
        }

        public void SetGravity(Vector2 v)
        {
            // Objects are woken first so that resting bodies start moving under the new gravity.
            WakeObjects();
            PhysicsObjectManager.Gravity = v;
        }

        public void WakeObjects()
        {

            m_player.Wake();

            for (int i = 0; i < m_objects.Count; ++i)
            {
                m_objects[i].Wake();
            }
        }

        public void RemoveSceneObject(GenSceneObject s)
        {
            m_objects.Remove(s);
        }

        /// <summary>
        /// Linear search for the scene object owning body b; returns null if none does, including
        /// for the player's body, which is not in m_objects.
        /// </summary>
        public GenSceneObject GetGenSceneObject(FarseerPhysics.Dynamics.Body b)
        {
            for (int i = 0; i < m_objects.Count; ++i)
            {
                if (m_objects[i].HasBody(b))
                {
                    return m_objects[i];
                }
            }

            return null;
        }
    }
}
