/*
 * Reads a binary level file into public lists that Scene.LoadLevel consumes. The file begins with
 * an int32 version and int16 width and height in tiles, followed by one byte per grid cell. Next
 * come the player type (from version 1) and the player position. An int32 object count follows,
 * each object stored as type, position and a type-specific payload, and the bomb count comes last
 * as a byte. Payloads go into separate lists in file order, so each list acts as a queue matched
 * to the objects of the types that use it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

using PhysicsHandler;
using Renderer;

using System.Collections.Generic;
using System.IO;

namespace PlayObjects
{
    public class SceneLoader
    {
        /// <summary>
        /// ObjectTypes and ObjectPositions are parallel, one entry per object in file order.
        /// </summary>
        public List<int> ObjectTypes;
        public List<Vector2> ObjectPositions;
        public List<bool> AmmoFloating;
        public List<Vector2> TilePositions;
        public List<byte> TileTypes;
        public List<Vector2> GoalPositions;
        public List<Vector2> SpikePositions;
        public Vector2 PlayerPos;
        public PLAYER_TYPE PlayerType;
        /// <summary>
        /// Filled by types 1, 2 and 3 alike, in file order.
        /// </summary>
        public List<int> FacingDirections;
        public List<Vector2> GravityDirections;
        public List<int> PlatformTimes;
        public List<Vector2> PlatformScales;
        public List<Vector2> PlatformDestinations;
        public List<int> PhaseBlockTimer1;
        public List<int> PhaseBlockTimer2;
        public List<int> PhaseBlockTimer3;
        public int NumBombs;
        public Vector2 SceneSize;
        public SceneLoader(string levelName)
        {
            using StreamReader s = new StreamReader(levelName);
            BinaryReader reader = new BinaryReader(s.BaseStream);
            TilePositions = new List<Vector2>();
            TileTypes = new List<byte>();
            GoalPositions = new List<Vector2>();
            SpikePositions = new List<Vector2>();
            FacingDirections = new List<int>();
            GravityDirections = new List<Vector2>();

            ObjectTypes = new List<int>();
            ObjectPositions = new List<Vector2>();
            AmmoFloating = new List<bool>();
            PlatformTimes = new List<int>();
            PlatformScales = new List<Vector2>();
            PlatformDestinations = new List<Vector2>();

            PhaseBlockTimer1 = new List<int>();
            PhaseBlockTimer2 = new List<int>();
            PhaseBlockTimer3 = new List<int>();

            int iVersionNum = reader.ReadInt32();

            int iW = reader.ReadInt16();
            int iH = reader.ReadInt16();

            // Scene size in world units, e.g. a 20×15 grid gives 20·Tile.WIDTH by 15·Tile.WIDTH.
            SceneSize = new Vector2(iW, iH) * Tile.WIDTH;

            // Cells are stored column by column: every row of column 0, then column 1, and so on.
            for (int i = 0; i < iW; ++i)
            {
                for (int j = 0; j < iH; ++j)
                {
                    byte b = reader.ReadByte();

                    // Cell codes: 0 is empty, 1 a tile of type 0, 2 a goal and 3 a spike. Any
                    // higher value b is a tile of type b − 3, so 4 gives type 1.
                    if (b > 0)
                    {
                        if (b == 1)
                        {
                            TilePositions.Add(new Vector2(i, j) * Tile.WIDTH);
                            TileTypes.Add(0);
                        }
                        else if (b == 2)
                        {
                            GoalPositions.Add(new Vector2(i, j) * Tile.WIDTH);
                        }
                        else if (b == 3)
                        {
                            SpikePositions.Add(new Vector2(i, j) * Tile.WIDTH);
                        }
                        else
                        {
                            TilePositions.Add(new Vector2(i, j) * Tile.WIDTH);
                            TileTypes.Add((byte)(b - 3));
                        }
                    }
                }
            }

            PlayerType = PLAYER_TYPE.PERSON;
            // Version 0 files have no player type byte and default to a person.
            if (iVersionNum > 0)
            {
                PlayerType = (PLAYER_TYPE)reader.ReadByte();
            }

            PlayerPos = new Vector2(reader.ReadSingle(), reader.ReadSingle());

            int objectCount = reader.ReadInt32();
            for (int i = 0; i < objectCount; i++)
            {
                int type = reader.ReadInt32();
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                
                ObjectTypes.Add(type);
                ObjectPositions.Add(new Vector2(x, y));


                // Each case reads exactly the bytes its type stores; types without a case carry no
                // payload. Fields missing from older versions get defaults, so every type 1 and
                // type 4 object still has a queue entry.
                switch (type)
                {
                    case 0:
                        break;
                    case 1:
                        if (iVersionNum >= 3) FacingDirections.Add(reader.ReadByte());
                        else FacingDirections.Add(0);
                        break;
                    case 2:
                        FacingDirections.Add(reader.ReadByte());
                        break;
                    case 3:
                        {
                            FacingDirections.Add(reader.ReadByte());
                            Vector2 dir = new Vector2(reader.ReadSingle(), reader.ReadSingle());
                            GravityDirections.Add(dir);
                        } break;
                    case 4:
                        {
                            bool floating = false;
                            if (iVersionNum >= 2)
                            {
                                floating = reader.ReadBoolean();
                            }
                            AmmoFloating.Add(floating);
                        } break;
                    case 7:
                        PlatformScales.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
                        PlatformDestinations.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
                        PlatformTimes.Add(reader.ReadInt32());

                        break;
                    case 9:
                        PhaseBlockTimer1.Add(reader.ReadInt32());
                        PhaseBlockTimer2.Add(reader.ReadInt32());
                        PhaseBlockTimer3.Add(reader.ReadInt32());
                        break;
                    default:
                        break;

                }


            }

            // The bomb count is read after all objects.
            NumBombs = reader.ReadByte();
            reader.Close();
        }
    }
}
