/*
 * Models a background wall tile, either a square or one of four right triangles, with a static
 * physics body and a sprite whose image shows which of its four corners blood has cleared.
 * BloodCollides tests a point against the tile square, picks the quadrant and passes its index to
 * HandleBlood. HandleBlood records the corner, maps the set of open corners to a sprite index and
 * may lock the tile. GetSprite turns that index into a sprite-sheet region. Only square tiles
 * change image; triangle tiles keep the image picked at construction.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;

namespace PlayObjects
{
    // Tile that sits behind player and other objects, and has its corners cleared by blood to show the layer below.
    public class Tile
    {
        //Size of tile, in map coordinates.
        public const int WIDTH = 64;

        // Tile sprite.
        private SpriteInstance m_spr;

        //Tile physics obstacle.
        private PhysicalRepresentation m_obj;

        // Each of 4 corners are open or closed.
        private List<bool> m_corners;

        /// <summary>
        /// Set when exactly two corners on one side are open; BloodCollides then stops opening
        /// further corners, though HandleBlood itself does not check it.
        /// </summary>
        private bool m_bLocked;

        /// <summary>
        /// 0 is a full square; 1 to 3 pick the triangles below, and any other value gets the last
        /// triangle shape.
        /// </summary>
        private int m_specialType;

        // Constructor, given position in map coordinates.
        public Tile(Vector2 pos, int specialType)
        {
            m_specialType = specialType;
            if (specialType == 0)
            {
                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, new Vector2(WIDTH), Category.All, true);
            }
            else
            {
                // Each triangle is the square with one corner vertex left out, in tile-local
                // coordinates of ±32: type 1 drops (-32,-32), type 2 drops (32,-32), type 3 drops
                // (32,32), and others drop (-32,32).
                List<Vector2> verts = new List<Vector2>();
                if (specialType == 1)
                {
                    verts.Add(new Vector2(WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(WIDTH / 2, WIDTH / 2));
                    verts.Add(new Vector2(-WIDTH / 2, WIDTH / 2));
                }
                else if (specialType == 2)
                {
                    verts.Add(new Vector2(-WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(WIDTH / 2, WIDTH / 2));
                    verts.Add(new Vector2(-WIDTH / 2, WIDTH / 2));
                }
                else if (specialType == 3)
                {
                    verts.Add(new Vector2(-WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(-WIDTH / 2, WIDTH / 2));
                }
                else
                {
                    verts.Add(new Vector2(-WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(WIDTH / 2, -WIDTH / 2));
                    verts.Add(new Vector2(WIDTH / 2, WIDTH / 2));
                }

                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(verts, pos, Category.All, true);
            }
            m_obj.Static = true;

            // Build sprite.
            GetSprite(0, pos);

            //All corners start as "closed".
            m_corners = new List<bool>();
            for (int i = 0; i < 4; i++)
            {
                m_corners.Add(false);
            }
            m_bLocked = false;
        }

        //This tile was hit by a blood object.
        public bool BloodCollides(Vector2 v)
        {
            // Inside means strictly within 32 of the centre on both axes. The result is true for
            // any such hit even when the tile is locked, so callers can tell it was struck.
            if(Math.Abs(m_spr.Position.X - v.X) < (WIDTH / 2) && Math.Abs(m_spr.Position.Y - v.Y) < (WIDTH / 2))
            {
                if (!m_bLocked)
                {
                    // Updated tile to be "cleared" in the appropriate corner.
                    if (v.X < m_spr.Position.X)
                    {
                        if (v.Y < m_spr.Position.Y)
                        {
                            HandleBlood(0);
                        }
                        else
                        {
                            HandleBlood(2);
                        }
                    }
                    else
                    {
                        if (v.Y < m_spr.Position.Y)
                        {
                            HandleBlood(1);
                        }
                        else
                        {
                            HandleBlood(3);
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public void HandleBlood(int index)
        {
            //Open the corner that was hit.
            m_corners[index] = true;

            int i = 0;

            // Pick the sprite for the combination of open corners.
            if (m_corners[0])
            {
                if (m_corners[1])
                {
                    if (m_corners[2])
                    {
                        if (m_corners[3])
                        {
                            i = 15;
                        }
                        else
                        {
                            i = 9;
                        }
                    }
                    else
                    {
                        if (m_corners[3])
                        {
                            i = 10;
                        }
                        else
                        {
                            // Lock tile.
                            i = 2;
                            // Locks on every pair of corners that share a side: 0-1 here, 0-2 for
                            // 5, 1-3 for 1 and 2-3 for 4. The diagonal pairs 0-3 and 1-2 do not
                            // lock.
                            m_bLocked = true;
                        }
                    }
                }
                else
                {
                    if (m_corners[2])
                    {
                        if (m_corners[3])
                        {
                            i = 11;
                        }
                        else
                        {
                            // Lock tile.
                            i = 5;
                            m_bLocked = true;
                        }
                    }
                    else
                    {
                        if (m_corners[3])
                        {
                            i = 14;
                        }
                        else
                        {
                            i = 3;
                        }
                    }
                }
            }
            else
            {
                if (m_corners[1])
                {
                    if (m_corners[2])
                    {
                        if (m_corners[3])
                        {
                            i = 12;
                        }
                        else
                        {
                            i = 13;
                        }
                    }
                    else
                    {
                        if (m_corners[3])
                        {
                            // Lock tile.
                            i = 1;
                            m_bLocked = true;
                        }
                        else
                        {
                            i = 8;
                        }
                    }
                }
                else{
                    if (m_corners[2])
                    {
                        if (m_corners[3])
                        {
                            // Lock tile.
                            i = 4;
                            m_bLocked = true;
                        }
                        else
                        {
                            i = 7;
                        }
                    }
                    else{
                        if (m_corners[3])
                        {
                            i = 6;
                        }
                    }
                }
            }
            // The position is passed back unchanged; it is only used when the sprite does not
            // exist yet.
            GetSprite(i, m_spr.Position);
        }

        // Get the sprite corresponding to the corner positions.
        private void GetSprite(int i, Vector2 pos)
        {
            if (m_specialType == 0)
            {

                // Position on the sprite sheet, outer corners and inner corners.
                int x = 26 + 90 * (i % 3);
                int y = 686 + 90 * (i / 3);
                if (i >= 9)
                {
                    // Indices 9 to 14 use columns 3 and 4; for example, 10 gives x = 26 + 360 =
                    // 386 and y = 686.
                    x = 26 + 90 * (3 + (i - 9) % 2);
                    y = 686 + 90 * ((i - 9) / 2);
                }

                // Final case is the fully cleared tile.
                if (i == 15)
                {
                    // 476 is column 5 of the same grid, row 0.
                    x = 476;
                    y = 686;
                }

                // The first call, from the constructor, creates the sprite with depth -pos.X -
                // pos.Y; later calls edit the existing image's source region in place.
                if (m_spr == null)
                {
                    m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(x, y, 90, 90), pos, -pos.X - pos.Y);
                }
                else
                {
                    // Update sprite if it already exists.
                    m_spr.GetSpriteImage().X = x;
                    m_spr.GetSpriteImage().Y = y;
                }
            }
            else
            {
                // Triangle tiles get their fixed image only once, so later calls from HandleBlood
                // change nothing visible.
                if (m_spr == null)
                {
                    if (m_specialType == 1)
                    {
                        m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(574, 591, 90, 90), pos, -pos.X - pos.Y);
                    }
                    if (m_specialType == 2)
                    {
                        m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(677, 591, 90, 90), pos, -pos.X - pos.Y);
                    }
                    if (m_specialType == 3)
                    {
                        m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(677, 694, 90, 90), pos, -pos.X - pos.Y);
                    }
                    if (m_specialType == 4)
                    {
                        m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(574, 694, 90, 90), pos, -pos.X - pos.Y);
                    }
                }
            }
        }

        public void ChangeType(bool b)
        {
            // Swaps square tiles to the region at (289, 592) and leaves triangle tiles as they
            // are; a later HandleBlood call on the tile rewrites X and Y again.
            if(m_specialType == 0)
            {
                //color version.
                m_spr.GetSpriteImage().X = 289;
                m_spr.GetSpriteImage().Y = 592;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }
    }
}
