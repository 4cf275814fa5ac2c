/*
 * Runs an in-game level editor that loads a level file into sprites, lets the user paint grid
 * tiles and place objects with keyboard and mouse, writes the result back as a binary level file,
 * and can switch to play-testing that file. Every placed thing is a SpriteInstance, and its Color
 * often doubles as its kind: tile type and player type are read back from sprite colors when
 * saving. Tiles live in two lists sharing one index (m_tiles, m_tileLocations), objects in two
 * more (m_objects, m_objectTypes). Fans, moving platforms and miniguns also keep extra data in
 * side lists that hold one entry per such object, in the same order those objects appear in
 * m_objects; SaveLevel, Draw and right-click erasing walk them by counting. The isTrying flag
 * routes Draw, Update and HandleInput either to the editor or to a Scene built from the saved
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;

using PlayObjects;

namespace Screens
{
    public class LevelEditor : Screen
    {
        /// <summary>
        /// Mouse-following brush in world coordinates; its sprite, color, surface scale and
        /// rotation describe what the next click places, and placed objects are clones of it.
        /// </summary>
        SpriteInstance m_cursor;
        /// <summary>
        /// Translucent square snapped to the grid cell under the cursor; its WidthScale is the cell
        /// size used by painting, erasing and SaveLevel, and its Position is the key used to find a
        /// painted tile.
        /// </summary>
        SpriteInstance m_cursorTile;
        /// <summary>
        /// Position of each painted tile, same index as m_tiles; lookups use exact Vector2 equality
        /// against m_cursorTile.Position.
        /// </summary>
        List<Vector2> m_tileLocations;
        List<SpriteInstance> m_tiles;

        /// <summary>
        /// Player spawn marker; its color encodes the player type (Lime, HotPink, DeepPink) that
        /// SaveLevel writes.
        /// </summary>
        SpriteInstance m_player;

        /// <summary>
        /// One beam sprite per fan, ordered like the fans in m_objects; its rotation is what
        /// SaveLevel turns into the fan's gravity direction.
        /// </summary>
        List<SpriteInstance> m_objectsGrav;

        /// <summary>
        /// When true, the screen forwards drawing, updating and input to m_scene instead of
        /// editing.
        /// </summary>
        bool isTrying = false;
        Scene m_scene = null;


        /// <summary>
        /// World point the editor camera is moved toward; the cursor's world position is derived
        /// from it.
        /// </summary>
        Vector2 camPos = new Vector2();


        /// <summary>
        /// Placed objects; m_objectTypes holds the OBJECT_TYPE value of each at the same index.
        /// </summary>
        List<SpriteInstance> m_objects;
        List<int> m_objectTypes;
        /// <summary>
        /// Destination marker for each moving platform and, at the same index, its timer; both
        /// ordered like the platforms in m_objects.
        /// </summary>
        List<SpriteInstance> m_ghostsPlatforms = new List<SpriteInstance>();
        List<int> m_platformTimers = new List<int>();

        /// <summary>
        /// Three timers per minigun, one entry each per minigun in m_objects order; edited in steps
        /// of 100.
        /// </summary>
        List<int> m_firstPhases = new List<int>();
        List<int> m_secondPhases = new List<int>();
        List<int> m_thirdPhases = new List<int>();

        /// <summary>
        /// Selected brush: 0 to 2 and 14 to 17 paint tiles while the left button is held, 3 to 13
        /// place one object per click and are stored as tileType - 3.
        /// </summary>
        int tileType;

        /// <summary>
        /// File written by SaveLevel and read by TryLevel.
        /// </summary>
        string m_levelName;

        /// <summary>
        /// levelName must not be null; an empty string selects the default file name.
        /// </summary>
        public LevelEditor(string levelName)
            : base(false, false, false)
        {
            ControlManager.ActiveMenuIndex = 0;
            m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
            m_cursorTile = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 500);
            // The cursor tile's width becomes the grid cell size for the whole editor.
            m_cursorTile.WidthScale = Tile.WIDTH;
            m_cursorTile.Alpha = 0.2f;

            // Starts as a 20 by 50 lime marker, which SaveLevel writes as player type 0.
            m_player = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
            m_player.SurfaceScale = new Vector2(20, 50);
            m_player.Color = Color.Lime;

            m_tiles = new List<SpriteInstance>();
            m_tileLocations = new List<Vector2>();

            m_objects = new List<SpriteInstance>();
            m_objectsGrav = new List<SpriteInstance>();
            m_objectTypes = new List<int>();

            m_firstPhases = new List<int>();
            m_secondPhases = new List<int>();
            m_thirdPhases = new List<int>();

            if (levelName.Length > 0)
            {
                // An existing file is copied to name.bak, overwriting any earlier backup, before
                // it is loaded, so its previous contents survive the next save; the camera then
                // starts on the player.
                if (File.Exists(levelName))
                {
                    File.Copy(levelName, levelName + ".bak", true);
                    this.LoadLevel(levelName);
                    camPos = m_player.Position;
                }
                // The name is kept even when the file does not exist yet, so the first save
                // creates it.
                m_levelName = levelName;
            }
            else { m_levelName = "levelGen.lev"; }
        }

        // read the files from what is saved
        public void LoadLevel(string s)
        {
            // SceneLoader parses the file; everything below appends to the editor lists without
            // clearing them, so the level is added to whatever is already there.
            SceneLoader loader = new SceneLoader(s);

            // loads tiles from file
            for (int i = 0; i < loader.TilePositions.Count; i++)
            {
                // TilePositions and TileTypes share an index; type 0 and any unlisted type stay
                // Blue, types 1 to 4 get the colors below.
                m_tiles.Add(TextureContainer.GetSprite("images/whitesquare", loader.TilePositions[i], 10));
                m_tiles.Last().WidthScale = Tile.WIDTH;
                m_tiles.Last().Color = Color.Blue;
                if (loader.TileTypes[i] == 1)
                {
                    m_tiles.Last().Color = Color.DarkBlue;
                }
                else if (loader.TileTypes[i] == 2)
                {
                    m_tiles.Last().Color = Color.LightBlue;
                }
                else if (loader.TileTypes[i] == 3)
                {
                    m_tiles.Last().Color = Color.CadetBlue;
                }
                else if (loader.TileTypes[i] == 4)
                {
                    m_tiles.Last().Color = Color.CornflowerBlue;
                }
                m_tileLocations.Add(m_tiles.Last().Position);
            }
            // Goal and spike positions become Lime and Aqua tiles in the same lists, so SaveLevel
            // writes them back into the tile grid by color.
            for (int i = 0; i < loader.GoalPositions.Count; i++)
            {
                m_tiles.Add(TextureContainer.GetSprite("images/whitesquare", loader.GoalPositions[i], 10));
                m_tiles.Last().WidthScale = Tile.WIDTH;
                m_tiles.Last().Color = Color.Lime;
                m_tileLocations.Add(m_tiles.Last().Position);
            }
            for (int i = 0; i < loader.SpikePositions.Count; i++)
            {
                m_tiles.Add(TextureContainer.GetSprite("images/whitesquare", loader.SpikePositions[i], 10));
                m_tiles.Last().WidthScale = Tile.WIDTH;
                m_tiles.Last().Color = Color.Aqua;
                m_tileLocations.Add(m_tiles.Last().Position);
            }

            // A player type outside the three checked leaves the marker's current color.
            m_player.Position = loader.PlayerPos;
            if (loader.PlayerType == PLAYER_TYPE.DOLL)
            { m_player.Color = Color.HotPink; }
            if (loader.PlayerType == PLAYER_TYPE.PIG)
            { m_player.Color = Color.DeepPink; }
            if (loader.PlayerType == PLAYER_TYPE.PERSON)
            { m_player.Color = Color.Lime; }

            // load ingame objects
            int numOfObjects = loader.ObjectTypes.Count();
            // Per-object extra data sits in loader lists consumed from the front with RemoveAt(0),
            // so the n-th TNT, plank or fan in file order takes the n-th FacingDirections entry;
            // TNT, PLANK and FAN all draw from that one list.
            for (int i = 0; i < numOfObjects; i++)
            {
                int t = loader.ObjectTypes[i];
                float tx = loader.ObjectPositions[i].X;
                float ty = loader.ObjectPositions[i].Y;
                m_objectTypes.Add(t);
                switch (t)
                {
                    case (int)OBJECT_TYPE.SPIKES:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(23, 565, 69, 95), new Vector2(tx, ty), 200));
                        break;
                    case (int)OBJECT_TYPE.TNT:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(81, 483, 59, 59), new Vector2(tx, ty), 200));
                        // Facing is stored in quarter turns, e.g. 3 becomes 3 * PI / 2 radians.
                        int rot = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);
                        m_objects.Last().Rotation = rot * (float)Math.PI / 2;
                        break;
                    case (int)OBJECT_TYPE.PLANK:
                        int rotation = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(109, 618, 163, 43), new Vector2(tx, ty), 200));
                        m_objects.Last().Rotation = rotation * (float)Math.PI / 2;
                        break;
                    case (int)OBJECT_TYPE.FAN:
                        int rot1 = loader.FacingDirections[0];
                        loader.FacingDirections.RemoveAt(0);
                        // Each fan also consumes one GravityDirections entry, which only sets the
                        // beam sprite's rotation.
                        Vector2 gravDir = loader.GravityDirections[0];
                        loader.GravityDirections.RemoveAt(0);

                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(448, 209, 96, 70), new Vector2(tx, ty), 200));
                        m_objects.Last().Rotation = (float)(Math.PI / 2 * rot1);
                        // The beam is 20 by 300 with its origin half way along its length, rotated
                        // a quarter turn beyond the angle of the gravity vector.
                        m_objectsGrav.Add(TextureContainer.GetSprite("images/whitesquare", m_objects.Last().Position, 100));
                        m_objectsGrav.Last().SurfaceScale = new Vector2(20, 300);
                        m_objectsGrav.Last().Origin = new Vector2(0, m_objectsGrav.Last().SurfaceScale.Y / 2);
                        m_objectsGrav.Last().Rotation = (float)Math.PI / 2 + MathTools.VectorTools.GetAngleFromVector(gravDir);
                        break;
                    case (int)OBJECT_TYPE.AMMO:
                        // The floating flag is kept only as a quarter-turn rotation; SaveLevel
                        // reads any rotation above 0.1 back as floating.
                        bool floats = loader.AmmoFloating[0];
                        loader.AmmoFloating.RemoveAt(0);
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(320, 200, 117, 73), new Vector2(tx, ty), 200));
                        if(floats)
                            m_objects.Last().Rotation += (float)(Math.PI / 2);
                        break;
                    case (int)OBJECT_TYPE.GOAL:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(785, 110, 52, 61), new Vector2(tx, ty), 200));
                        break;
                    case (int)OBJECT_TYPE.HELICOPTER:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(765, 182, 112, 112), new Vector2(tx, ty), 200));
                        break;
                    case (int)OBJECT_TYPE.MOVING_PLATFORM:

                        m_objects.Add(
                            TextureContainer.GetSprite("images/whitesquare",
                            new Vector2(tx, ty), 200));
                            // Platform size is stored in tiles; the origin is minus half the size
                            // plus half a tile, e.g. a 3 by 1 platform with cell width W gets
                            // origin (-W, 0).
                            m_objects.Last().SurfaceScale = loader.PlatformScales[0] * Tile.WIDTH;
                            m_objects.Last().Color = Color.LightCoral;
                            m_objects.Last().Origin = -m_objects.Last().SurfaceScale/2 + ( 0.5f * new Vector2(Tile.WIDTH));
                        m_platformTimers.Add(loader.PlatformTimes[0]);
                        // The ghost is a translucent copy at the platform's destination; its timer
                        // goes to m_platformTimers at the matching index.
                        m_ghostsPlatforms.Add((SpriteInstance)m_objects.Last().Clone());
                        m_ghostsPlatforms.Last().SurfaceScale = m_objects.Last().SurfaceScale;
                        m_ghostsPlatforms.Last().Position = loader.PlatformDestinations[0];
                        m_ghostsPlatforms.Last().Color = m_objects.Last().Color;
                        m_ghostsPlatforms.Last().Alpha = 0.3f;

                        // All three platform lists are popped together so the next platform reads
                        // the next entries.
                        loader.PlatformScales.RemoveAt(0);
                        loader.PlatformTimes.RemoveAt(0);
                        loader.PlatformDestinations.RemoveAt(0);
                        break;
                    case (int)OBJECT_TYPE.BLOCK:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/whitesquare",
                            new Vector2(tx, ty), 200));
                        m_objects.Last().SurfaceScale = new Vector2(Tile.WIDTH);
                        m_objects.Last().Color = Color.MistyRose;
                        break;
                    case (int)OBJECT_TYPE.MINIGUN:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/whitesquare",
                            new Vector2(tx, ty), 200));
                        m_objects.Last().SurfaceScale = new Vector2(Tile.WIDTH);
                        m_objects.Last().Color = Color.LightGoldenrodYellow;

                        // Each minigun takes one entry from each of the three phase timer lists,
                        // which are popped together.
                        m_firstPhases.Add(loader.PhaseBlockTimer1[0]);
                        m_secondPhases.Add(loader.PhaseBlockTimer2[0]);
                        m_thirdPhases.Add(loader.PhaseBlockTimer3[0]);

                        loader.PhaseBlockTimer1.RemoveAt(0);
                        loader.PhaseBlockTimer2.RemoveAt(0);
                        loader.PhaseBlockTimer3.RemoveAt(0);
                        break;


                    case (int)OBJECT_TYPE.PHASE_BLOCK:
                        m_objects.Add(
                            TextureContainer.GetSprite("images/whitesquare",
                            new Vector2(tx, ty), 200));
                        m_objects.Last().SurfaceScale = new Vector2(Tile.WIDTH);
                        m_objects.Last().Color = Color.HotPink;
                        break;
                    default: break;

                }


            }

        }

        // write to a level file
        public void SaveLevel()
        {
            // The BinaryWriter writes straight into the StreamWriter's stream, replacing the
            // file's previous contents.
            StreamWriter outfile = new StreamWriter(m_levelName);

            BinaryWriter writer = new BinaryWriter(outfile.BaseStream);
            int i = 0;
            int j = 0;
            int k = 0;
            int t = 0;
            int minX = 10000, minY = 10000, maxX = -10000, maxY = -10000;
            // Finds the bounding box of painted tiles in cell units (position divided by cell
            // width, truncated toward zero), starting from sentinels of 10000 and -10000.
            for (i = 0; i < m_tileLocations.Count; i++)
            {
                if (m_tileLocations[i].X / m_cursorTile.WidthScale < minX)
                    minX = (int)(m_tileLocations[i].X / m_cursorTile.WidthScale);
                if (m_tileLocations[i].Y / m_cursorTile.WidthScale < minY)
                    minY = (int)(m_tileLocations[i].Y / m_cursorTile.WidthScale);
                if (m_tileLocations[i].X / m_cursorTile.WidthScale > maxX)
                    maxX = (int)(m_tileLocations[i].X / m_cursorTile.WidthScale);
                if (m_tileLocations[i].Y / m_cursorTile.WidthScale > maxY)
                    maxY = (int)(m_tileLocations[i].Y / m_cursorTile.WidthScale);
            }
            // With no tile painted the grid is the one empty cell at the origin.
            if (m_tileLocations.Count == 0) { minX = minY = maxX = maxY = 0; }

            // Header: the int 3, then grid width and height in cells as shorts; e.g. tiles
            // spanning cells x = -2 to 5 give a width of 8.
            writer.Write(3);
            writer.Write((short)(maxX - minX + 1));
            writer.Write((short)(maxY - minY + 1));

            // The grid is column-major: cell (x, y) relative to the box corner sits at x * height
            // + y, so with height 4 cell (2, 1) lands at index 9; cells with no tile stay 0.
            byte[] tileTypes = new byte[(maxX - minX + 1) * (maxY - minY + 1)];
            for (i = 0; i < m_tileLocations.Count; i++)
            {
                int x = (int)(m_tileLocations[i].X / m_cursorTile.WidthScale - minX);
                int y = (int)(m_tileLocations[i].Y / m_cursorTile.WidthScale - minY);
                byte tileType = 0;
                // Tile type comes from the sprite color: Blue 1, Lime 2, Aqua 3, DarkBlue 4,
                // LightBlue 5, CadetBlue 6, CornflowerBlue 7, any other color 0.
                if (m_tiles[i].Color == Color.Blue)
                {
                    tileType = 1;
                }
                else if (m_tiles[i].Color == Color.Lime)
                {
                    tileType = 2;
                }
                else if (m_tiles[i].Color == Color.Aqua)
                {
                    tileType = 3;
                }
                else if (m_tiles[i].Color == Color.DarkBlue)
                {
                    tileType = 4;
                }
                else if (m_tiles[i].Color == Color.LightBlue)
                {
                    tileType = 5;
                }
                else if (m_tiles[i].Color == Color.CadetBlue)
                {
                    tileType = 6;
                }
                else if (m_tiles[i].Color == Color.CornflowerBlue)
                {
                    tileType = 7;
                }

                tileTypes[x * (maxY - minY + 1) + y] = tileType;
            }
            for (i = 0; i < (maxX - minX + 1) * (maxY - minY + 1); i++)
            {
                writer.Write(tileTypes[i]);
            }

            // Player type byte from the marker color: Lime 0, HotPink 1, DeepPink 2.
            if (m_player.Color == Color.Lime) { writer.Write((byte)0); }
            else if (m_player.Color == Color.HotPink) { writer.Write((byte)1); }
            else if (m_player.Color == Color.DeepPink) { writer.Write((byte)2); }

            // All saved positions are shifted by the box corner so they are relative to the grid's
            // first cell; with minX = -2 and cell width W, x = 10 is written as 10 + 2W.
            writer.Write(m_player.Position.X - minX * m_cursorTile.WidthScale);
            writer.Write(m_player.Position.Y - minY * m_cursorTile.WidthScale);

            // Object count, then for each object its type and shifted position, followed by extra
            // data for some types; j, k and t step through the platform, fan and minigun side
            // lists as those objects are met, relying on the side lists' order matching m_objects.
            writer.Write(m_objects.Count);

            for (i = 0; i < m_objects.Count; i++)
            {
                writer.Write(m_objectTypes[i]);
                writer.Write(m_objects[i].Position.X - minX * m_cursorTile.WidthScale);
                writer.Write(m_objects[i].Position.Y - minY * m_cursorTile.WidthScale);

                if (m_objectTypes[i] == (int)OBJECT_TYPE.TNT)
                { writer.Write((byte)Math.Round(m_objects[i].Rotation / (Math.PI / 2))); }
                if (m_objectTypes[i] == (int)OBJECT_TYPE.PLANK)
                { writer.Write((byte)Math.Round(m_objects[i].Rotation / (Math.PI / 2))); }
                if (m_objectTypes[i] == (int)OBJECT_TYPE.FAN)
                {
                    writer.Write((byte)Math.Round(m_objects[i].Rotation / (Math.PI / 2)));

                    // The fan's gravity direction is written as the sine and negated cosine of its
                    // beam rotation.
                    writer.Write((float)Math.Sin(m_objectsGrav[k].Rotation));
                    writer.Write((float)(-Math.Cos(m_objectsGrav[k].Rotation)));

                    k++;
                }
                if (m_objectTypes[i] == (int)OBJECT_TYPE.AMMO)
                { writer.Write(Math.Abs(m_objects[i].Rotation) > 0.1f); }
                if (m_objectTypes[i] == (int)OBJECT_TYPE.MOVING_PLATFORM)
                {
                    // Size is written in tiles and made positive, so a platform whose scale was
                    // shrunk below zero saves its magnitude.
                    writer.Write(Math.Abs(m_objects[i].SurfaceScale.X / Tile.WIDTH));
                    writer.Write(Math.Abs(m_objects[i].SurfaceScale.Y / Tile.WIDTH));
                    // The destination is the ghost's position, shifted like every other position,
                    // followed by its timer.
                    writer.Write(m_ghostsPlatforms[j].Position.X - minX * m_cursorTile.WidthScale);
                    writer.Write(m_ghostsPlatforms[j].Position.Y - minY * m_cursorTile.WidthScale);
                    writer.Write(m_platformTimers[j]);
                    j++;
                }
                if (m_objectTypes[i] == (int)OBJECT_TYPE.MINIGUN)
                {
                    writer.Write(m_firstPhases[t]);
                    writer.Write(m_secondPhases[t]);
                    writer.Write(m_thirdPhases[t]);
                    t++;
                }

            }

            writer.Write((byte)10);

            // Closing the writer closes the underlying file stream, so the file is complete before
            // TryLevel reads it.
            writer.Close();
        }
        public void TryLevel()
        {
            // Loads whatever is on disk under m_levelName, so it is called after SaveLevel to test
            // the current edits.
            isTrying = true;
            m_scene = new Scene(m_levelName, 0);
        }


        public override void Draw(TimeTracker gameTime)
        {
            // While play-testing only the scene is drawn; the editor sprites stay untouched until
            // Escape returns.
            if (isTrying)
            {
                m_scene.Draw(gameTime);
            }
            else
            {
                // Fan beams first, then the cursor tile, cursor, tiles and objects; the player
                // marker comes last.
                foreach (SpriteInstance inst in m_objectsGrav) { inst.Draw(gameTime); }

                
                m_cursorTile.Draw(gameTime);
                m_cursor.Draw(gameTime);
                foreach (SpriteInstance inst in m_tiles) { inst.Draw(gameTime); }

                // k counts miniguns in m_objects order, so each one shows its own three phase
                // timers stacked to its left.
                int k = 0;
                for (int i = 0; i < m_objects.Count; i++)
                {
                    m_objects[i].Draw(gameTime);
                    if (m_objectTypes[i] == (int)OBJECT_TYPE.MINIGUN)
                    {
                        SceneRenderer.DrawString(fonts.hudDefault,
                           m_firstPhases[k].ToString(),
                           m_objects[i].Position + new Vector2(-30, -30), Color.Black, new Vector2(0.6f, 0.6f), 1000);
                        SceneRenderer.DrawString(fonts.hudDefault,
                           m_secondPhases[k].ToString(),
                           m_objects[i].Position + new Vector2(-30, -10), Color.Black, new Vector2(0.6f, 0.6f), 1000);
                        SceneRenderer.DrawString(fonts.hudDefault,
                           m_thirdPhases[k].ToString(),
                           m_objects[i].Position + new Vector2(-30, 10), Color.Black, new Vector2(0.6f, 0.6f), 1000);

                        k++;
                    }

                }
                // Each ghost shows its platform's timer at the ghost's position.
                for (int i = 0; i < m_ghostsPlatforms.Count; i++)
                {
                    m_ghostsPlatforms[i].Draw(gameTime);
                    SceneRenderer.DrawString(fonts.hudDefault,
                        m_platformTimers[i].ToString(),
                        m_ghostsPlatforms[i].Position, Color.White, 1000);

                }


                m_player.Draw(gameTime);

            }
        }

        public override void Update(TimeTracker gameTime)
        {
            if (isTrying)
            {
                m_scene.Update(gameTime);
            }
            else
            {
                // Eases the camera toward camPos each frame while editing.
                SceneRenderer.MoveCamera(camPos, 0.0f, 0.4f);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (isTrying)
            {
                // The scene gets input first; Escape here only leaves play-testing, since the
                // editor branch with its own Escape handling is not reached this frame.
                m_scene.HandleInput(gameTime);

                if (ControlManager.KeyPressed(Keys.Escape))
                {
                    isTrying = false;
                }
            }
            else
            {
                // Screen to world: offset from screen center divided by zoom, added to camPos; at
                // zoom 2 a mouse 100 pixels right of center is 50 units right of camPos.
                m_cursor.Position = camPos + ((ControlManager.CursorPosition() - (SceneRenderer.GetScreenDim() / 2))
                    / SceneRenderer.GetCameraZoom());

                // Snaps to the nearest cell: adding half the sign before truncation toward zero
                // rounds halves away from zero, so 1.6 cells becomes 2 and -1.6 becomes -2, each
                // multiplied back by the cell width.
                m_cursorTile.Position = m_cursorTile.WidthScale *
                    new Vector2((int)(Math.Sign(m_cursor.Position.X) / 2f + m_cursor.Position.X / m_cursorTile.WidthScale),
                    (int)(Math.Sign(m_cursor.Position.Y) / 2f + m_cursor.Position.Y / m_cursorTile.WidthScale));


                // Each brush key builds a fresh cursor sprite, so rotation and platform size reset
                // on every switch.
                if (ControlManager.KeyPressed(Keys.D1))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.DarkBlue;
                    tileType = 0;
                }
                // The cursor color is only a preview; this brush paints Lime tiles, which save as
                // type 2.
                if (ControlManager.KeyPressed(Keys.D2))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.Green;
                    tileType = 1;
                }
                if (ControlManager.KeyPressed(Keys.D3))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.Aqua;
                    tileType = 2;
                }
                // Number keys 4 to 0 pick sprite-sheet brushes for object brushes 3 to 9, keeping
                // the current cursor position.
                if (ControlManager.KeyPressed(Keys.D4))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(23, 565, 69, 95), m_cursor.Position, 200);
                    tileType = 3;
                }
                if (ControlManager.KeyPressed(Keys.D5))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(81, 483, 59, 59), m_cursor.Position, 200);
                    tileType = 4;
                }
                if (ControlManager.KeyPressed(Keys.D6))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(109, 618, 163, 43), m_cursor.Position, 200);
                    tileType = 5;
                }
                if (ControlManager.KeyPressed(Keys.D7))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(448, 209, 96, 70), m_cursor.Position, 200);
                    tileType = 6;
                }
                if (ControlManager.KeyPressed(Keys.D8))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(320, 200, 117, 73), m_cursor.Position, 200);
                    tileType = 7;
                }
                if (ControlManager.KeyPressed(Keys.D9))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(785, 110, 52, 61), m_cursor.Position, 200);
                    tileType = 8;
                }
                if (ControlManager.KeyPressed(Keys.D0))
                {
                    m_cursor = TextureContainer.GetSprite("images/spritesheet1",
                            new Rectangle(765, 182, 112, 112), m_cursor.Position, 200);
                    tileType = 9;
                }
                // F1 to F4 pick one-cell square brushes for object brushes 10 to 13.
                if (ControlManager.KeyPressed(Keys.F1))
                {


                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.LightCoral;
                    m_cursor.SurfaceScale = new Vector2(Tile.WIDTH);
                    tileType = 10;
                }
                if (ControlManager.KeyPressed(Keys.F2))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare",
                    new Vector2(), 1000);
                    m_cursor.Color = Color.MistyRose;
                    m_cursor.SurfaceScale = new Vector2(Tile.WIDTH);
                    tileType = 11;
                }
                if (ControlManager.KeyPressed(Keys.F3))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare",
                        new Vector2(), 1000);
                    m_cursor.Color = Color.LightGoldenrodYellow;
                    m_cursor.SurfaceScale = new Vector2(Tile.WIDTH);
                    tileType = 12;
                }
                if (ControlManager.KeyPressed(Keys.F4))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare",
                        new Vector2(), 1000);
                    m_cursor.Color = Color.HotPink;
                    m_cursor.SurfaceScale = new Vector2(Tile.WIDTH);
                    tileType = 13;
                }
                // F5 to F8 all preview as LightBlue but paint DarkBlue, LightBlue, CadetBlue and
                // CornflowerBlue tiles respectively.
                if (ControlManager.KeyPressed(Keys.F5))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.LightBlue;
                    tileType = 14;
                }
                if (ControlManager.KeyPressed(Keys.F6))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.LightBlue;
                    tileType = 15;
                }
                if (ControlManager.KeyPressed(Keys.F7))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.LightBlue;
                    tileType = 16;
                }
                if (ControlManager.KeyPressed(Keys.F8))
                {
                    m_cursor = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 1000);
                    m_cursor.Color = Color.LightBlue;
                    tileType = 17;
                }

                // The platform brush uses arrow keys for size and, with Shift, to move the most
                // recent platform's destination one cell at a time.
                if (tileType == 10)
                {
                    if (ControlManager.KeyHeld(Keys.LeftShift) || ControlManager.KeyHeld(Keys.RightShift))
                    {
                        // Acts on the most recently placed platform only, if there is one.
                        if (m_ghostsPlatforms.Count > 0 && ControlManager.KeyPressed(Keys.Left))
                        {
                            m_ghostsPlatforms.Last().Position += new Vector2(-Tile.WIDTH, 0);
                        }
                        if (m_ghostsPlatforms.Count > 0 && ControlManager.KeyPressed(Keys.Right))
                        {
                            m_ghostsPlatforms.Last().Position += new Vector2(Tile.WIDTH, 0);
                        }
                        if (m_ghostsPlatforms.Count > 0 && ControlManager.KeyPressed(Keys.Up))
                        {
                            m_ghostsPlatforms.Last().Position += new Vector2(0, -Tile.WIDTH);
                        }
                        if (m_ghostsPlatforms.Count > 0 && ControlManager.KeyPressed(Keys.Down))
                        {
                            m_ghostsPlatforms.Last().Position += new Vector2(0, Tile.WIDTH);
                        }
                    }
                    else
                    {
                        // Without Shift, arrows grow or shrink the cursor by one cell per press;
                        // it can pass through zero to a negative size.
                        if (ControlManager.KeyPressed(Keys.Left))
                        {
                            m_cursor.SurfaceScale += new Vector2(-Tile.WIDTH, 0);
                        }
                        if (ControlManager.KeyPressed(Keys.Right))
                        {
                            m_cursor.SurfaceScale += new Vector2(Tile.WIDTH, 0);
                        }
                        if (ControlManager.KeyPressed(Keys.Up))
                        {
                            m_cursor.SurfaceScale += new Vector2(0, -Tile.WIDTH);
                        }
                        if (ControlManager.KeyPressed(Keys.Down))
                        {
                            m_cursor.SurfaceScale += new Vector2(0, Tile.WIDTH);
                        }

                    }
                    // Bracket keys change the most recent platform's timer by 100.
                    if (m_platformTimers.Count > 0 && ControlManager.KeyPressed(Keys.OemOpenBrackets))
                    {
                        m_platformTimers[m_platformTimers.Count - 1] -= 100;
                    }
                    if (m_platformTimers.Count > 0 && ControlManager.KeyPressed(Keys.OemCloseBrackets))
                    {
                        m_platformTimers[m_platformTimers.Count - 1] += 100;
                    }
                    // Recomputed every frame so the origin follows the current size, using the
                    // same formula as LoadLevel.
                    m_cursor.Origin = -m_cursor.SurfaceScale / 2 + (0.5f * new Vector2(Tile.WIDTH));
                }
                else
                {
                    // Other brushes rotate a quarter turn per press, wrapped into [0, 2 PI) so
                    // saved quarter counts stay 0 to 3.
                    if (ControlManager.KeyPressed(Keys.Left))
                    {
                        m_cursor.Rotation -= (float)Math.PI / 2;
                        if (m_cursor.Rotation < 0)
                        { m_cursor.Rotation += (float)Math.PI * 2; }
                    }
                    if (ControlManager.KeyPressed(Keys.Right))
                    {
                        m_cursor.Rotation += (float)Math.PI / 2;
                        if (m_cursor.Rotation >= (float)Math.PI * 2)
                        { m_cursor.Rotation -= (float)Math.PI * 2; }
                    }

                }
                // Z, X, C and V aim the beam of the most recent fan, if there is one: Z and X in
                // quarter turns, C and V smoothly at 3 radians per second.
                if (m_objectsGrav.Count > 0 && ControlManager.KeyPressed(Keys.Z))
                { m_objectsGrav.Last().Rotation -= (float)Math.PI / 2; }
                if (m_objectsGrav.Count > 0 && ControlManager.KeyPressed(Keys.X))
                { m_objectsGrav.Last().Rotation += (float)Math.PI / 2; }
                if (m_objectsGrav.Count > 0 && ControlManager.KeyHeld(Keys.C))
                { m_objectsGrav.Last().Rotation -= gameTime.FractionOfSecond * 3; }
                if (m_objectsGrav.Count > 0 && ControlManager.KeyHeld(Keys.V))
                { m_objectsGrav.Last().Rotation += gameTime.FractionOfSecond * 3; }
                // B, N, M, comma, period and question mark adjust the last minigun's three phase
                // timers in steps of 100, if there is one.
                if (m_firstPhases.Count > 0 && ControlManager.KeyPressed(Keys.B))
                {
                    m_firstPhases[m_firstPhases.Count - 1] -= 100;
                }
                if (m_firstPhases.Count > 0 && ControlManager.KeyPressed(Keys.N))
                {
                    m_firstPhases[m_firstPhases.Count - 1] += 100;
                }
                if (m_secondPhases.Count > 0 && ControlManager.KeyPressed(Keys.M))
                {
                    m_secondPhases[m_secondPhases.Count - 1] -= 100;
                }
                if (m_secondPhases.Count > 0 && ControlManager.KeyPressed(Keys.OemComma))
                {
                    m_secondPhases[m_secondPhases.Count - 1] += 100;
                }
                if (m_thirdPhases.Count > 0 && ControlManager.KeyPressed(Keys.OemPeriod))
                {
                    m_thirdPhases[m_thirdPhases.Count - 1] -= 100;
                }
                if (m_thirdPhases.Count > 0 && ControlManager.KeyPressed(Keys.OemQuestion))
                {
                    m_thirdPhases[m_thirdPhases.Count - 1] += 100;
                }

                // J, K and L choose the player type by recoloring the marker.
                if (ControlManager.KeyHeld(Keys.J))
                { m_player.Color = Color.Lime; }
                if (ControlManager.KeyHeld(Keys.K))
                { m_player.Color = Color.HotPink; }
                if (ControlManager.KeyHeld(Keys.L))
                { m_player.Color = Color.DeepPink; }




                // Tile brushes paint every frame the button is held; a tile already in the cell is
                // removed first, so a cell never holds two tiles and the new one moves to the end
                // of the lists.
                if (ControlManager.HoldingLeftClick())
                {
                    if (tileType < 3 || tileType > 13)
                    {
                        if (m_tileLocations.Contains(m_cursorTile.Position))
                        {
                            m_tiles.RemoveAt(m_tileLocations.IndexOf(m_cursorTile.Position));
                            m_tileLocations.RemoveAt(m_tileLocations.IndexOf(m_cursorTile.Position));
                        }
                        m_tiles.Add(TextureContainer.GetSprite("images/whitesquare", m_cursorTile.Position, 10));
                        m_tiles.Last().WidthScale = m_cursorTile.WidthScale;
                        m_tiles.Last().Color = Color.Blue;
                        if (tileType == 1)
                        {
                            m_tiles.Last().Color = Color.Lime;
                        }
                        else if (tileType == 2)
                        {
                            m_tiles.Last().Color = Color.Aqua;
                        }
                        else if (tileType == 14)
                        {
                            m_tiles.Last().Color = Color.DarkBlue;
                        }
                        else if (tileType == 15)
                        {
                            m_tiles.Last().Color = Color.LightBlue;
                        }
                        else if (tileType == 16)
                        {
                            m_tiles.Last().Color = Color.CadetBlue;
                        }
                        else if (tileType == 17)
                        {
                            m_tiles.Last().Color = Color.CornflowerBlue;
                        }
                        m_tileLocations.Add(m_cursorTile.Position);
                    }
                }
                // Object brushes place one object per click, as a clone of the cursor.
                if (ControlManager.PressedLeftClick())
                {
                    if (tileType >= 3 && tileType <= 13)
                    {
                        m_objects.Add((SpriteInstance)m_cursor.Clone());
                        m_objects.Last().Rotation = m_cursor.Rotation;
                        // Brushes 3 to 9 keep the unsnapped cursor position and get a color here;
                        // brush 6 also adds a fan beam with default rotation at the cursor.
                        if (tileType == 3)
                        {
                            m_objects.Last().Color = Color.Red;
                        }
                        else if (tileType == 4)
                        {
                            m_objects.Last().Color = Color.Brown;
                        }
                        else if (tileType == 5)
                        {
                            m_objects.Last().Color = Color.Pink;
                        }
                        else if (tileType == 6)
                        {
                            m_objects.Last().Color = Color.Orange;
                            m_objectsGrav.Add(TextureContainer.GetSprite("images/whitesquare", m_cursor.Position, 100));
                            m_objectsGrav.Last().SurfaceScale = new Vector2(20, 300);
                            m_objectsGrav.Last().Origin = new Vector2(0, m_objectsGrav.Last().SurfaceScale.Y / 2);
                        }
                        else if (tileType == 7)
                        {
                            m_objects.Last().Color = Color.Gray;
                        }
                        else if (tileType == 10)
                        {
                            // Platforms snap to the cell, copy the cursor's size and origin, and
                            // get a ghost at the same spot with a default timer of 1000.
                            m_objects.Last().Position = m_cursorTile.Position;
                            m_objects.Last().SurfaceScale = m_cursor.SurfaceScale;
                            m_objects.Last().Origin = m_cursor.Origin;
                            m_objects.Last().Color = m_cursor.Color;
                            m_ghostsPlatforms.Add((SpriteInstance)m_objects.Last().Clone());
                            m_ghostsPlatforms.Last().Color = m_objects.Last().Color;
                            m_ghostsPlatforms.Last().SurfaceScale = m_objects.Last().SurfaceScale;
                            m_ghostsPlatforms.Last().Alpha = 0.3f;
                            m_platformTimers.Add(1000);
                        }
                        else if (tileType == 11)
                        {
                            // Brushes 11 and 12 snap to the cell and copy the cursor's size,
                            // origin and color.
                            m_objects.Last().Position = m_cursorTile.Position;
                            m_objects.Last().SurfaceScale = m_cursor.SurfaceScale;
                            m_objects.Last().Origin = m_cursor.Origin;
                            m_objects.Last().Color = m_cursor.Color;
                        }
                        else if (tileType == 12)
                        {
                            m_objects.Last().Position = m_cursorTile.Position;
                            m_objects.Last().SurfaceScale = m_cursor.SurfaceScale;
                            m_objects.Last().Origin = m_cursor.Origin;
                            m_objects.Last().Color = m_cursor.Color;

                            // The first minigun gets phase timers 500, 1000 and 500; later ones
                            // copy the most recent minigun's values.
                            if (m_firstPhases.Count == 0)
                            {
                                m_firstPhases.Add(500);
                                m_secondPhases.Add(1000);
                                m_thirdPhases.Add(500);
                            }
                            else
                            {
                                m_firstPhases.Add(m_firstPhases.Last());
                                m_secondPhases.Add(m_secondPhases.Last());
                                m_thirdPhases.Add(m_thirdPhases.Last());
                            }


                        }
                        m_objectTypes.Add(tileType - 3);
                    }
                }

                // Right-click erases the tile in the snapped cell and every object within 50 units
                // of the unsnapped cursor.
                if (ControlManager.HoldingRightClick())
                {
                    if (m_tileLocations.Contains(m_cursorTile.Position))
                    {
                        m_tiles.RemoveAt(m_tileLocations.IndexOf(m_cursorTile.Position));
                        m_tileLocations.RemoveAt(m_tileLocations.IndexOf(m_cursorTile.Position));
                    }
                    // Walking objects from the end keeps unvisited indices stable; k, p and t
                    // start at the last side-list entries and drop by one for every fan, platform
                    // or minigun passed, so they point at the current object's entry. With three
                    // fans and the cursor near the second, the third moves k from 2 to 1, then the
                    // second is removed at index 1.
                    int k = m_objectsGrav.Count - 1;
                    int p = m_platformTimers.Count - 1;
                    int t = m_firstPhases.Count - 1;
                    for (int i = m_objects.Count - 1; i >= 0; i--)
                    {
                        if ((m_objects[i].Position - m_cursor.Position).Length() < 50)
                        {
                            if (m_objectTypes[i] == (int)OBJECT_TYPE.FAN)
                            {
                                m_objectsGrav.RemoveAt(k);
                                k--;
                            }
                            else if (m_objectTypes[i] == (int)OBJECT_TYPE.MOVING_PLATFORM)
                            {
                                m_ghostsPlatforms.RemoveAt(p);
                                m_platformTimers.RemoveAt(p);
                                p--;
                            }
                            else if (m_objectTypes[i] == (int)OBJECT_TYPE.MINIGUN)
                            {
                                m_firstPhases.RemoveAt(t);
                                m_secondPhases.RemoveAt(t);
                                m_thirdPhases.RemoveAt(t);
                                t--;
                            }
                            m_objects.RemoveAt(i);
                            m_objectTypes.RemoveAt(i);
                        }
                        else
                        {
                            if (m_objectTypes[i] == (int)OBJECT_TYPE.FAN)
                                k--;
                            if (m_objectTypes[i] == (int)OBJECT_TYPE.MOVING_PLATFORM)
                                p--;
                            if (m_objectTypes[i] == (int)OBJECT_TYPE.MINIGUN)
                                t--;
                        }
                    }


                }
                // P moves the spawn to the unsnapped cursor position.
                if (ControlManager.KeyPressed(Keys.P))
                {
                    m_player.Position = m_cursor.Position;
                }

                // Space overwrites the level file before each play test.
                if (ControlManager.KeyPressed(Keys.Space))
                {
                    SaveLevel();
                    TryLevel();
                }



                // WASD pans the camera at 600 world units per second, scaled by the frame's
                // fraction of a second.
                if (ControlManager.KeyHeld(Keys.W)) { camPos.Y -= gameTime.FractionOfSecond * 600; }
                if (ControlManager.KeyHeld(Keys.S)) { camPos.Y += gameTime.FractionOfSecond * 600; }
                if (ControlManager.KeyHeld(Keys.A)) { camPos.X -= gameTime.FractionOfSecond * 600; }
                if (ControlManager.KeyHeld(Keys.D)) { camPos.X += gameTime.FractionOfSecond * 600; }
                if (ControlManager.KeyPressed(Keys.Escape))
                {
                    ScreenStorage.PopScreen("");
                }
            }
        }
    }
}
