/*
 * Builds a rectangular platform of kinematic tile bodies that travels from its start position to a
 * goal and back once per period. The constructor lays out an xDim by yDim grid with tiles one
 * Tile.WIDTH apart and rigidly attaches every tile to tile [0][0]. Each Update advances a
 * millisecond timer, works out where tile [0][0] should be on the round trip, and steers every
 * tile toward its own offset from that point by setting its velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using PhysicsHandler;
using Renderer;

namespace PlayObjects
{
    public class MovingPlatform : GenSceneObject
    {
        List<List<PhysicalRepresentation>> m_obj;
        List<List<SpriteInstance>> m_spr;
        Vector2 m_startPos;
        Vector2 m_endPos;
        int m_timer;
        /// <summary>
        /// Round-trip period in milliseconds, taken from the speed argument; it must be positive
        /// because Update divides by it.
        /// </summary>
        int m_endTime; 

        public MovingPlatform(Vector2 pos, int xDim, int yDim, Vector2 goalPos, int speed)
        {
            m_timer = 0;
            m_endTime = speed;
            m_startPos = pos;
            m_endPos = goalPos;
            m_spr = new List<List<SpriteInstance>>();
            m_obj = new List<List<PhysicalRepresentation>>();

            for (int x = 0; x < xDim; x++)
            {
                m_spr.Add(new List<SpriteInstance>());
                m_obj.Add(new List<PhysicalRepresentation>());
                for (int y = 0; y < yDim; y++)
                {
                    // Depth falls with position and grid index; for example, pos (0, 0) with x 1
                    // and y 2 gives -1003.
                    m_spr[x].Add(TextureContainer.GetSprite("images/spritesheet1",
                        new Rectangle(26, 686, 90, 90), 
                        pos + (new Vector2(x, y) * Tile.WIDTH), -pos.X - x - pos.Y - y - 1000f));
                    m_obj[x].Add(PhysicsObjectManager.CreatePhysicalRepresentation(
                        pos + (new Vector2(x, y) * Tile.WIDTH),
                        new Vector2(Tile.WIDTH), Category.All, true));
                    m_obj[x][y].RotationalDrag = 100f;
                    m_obj[x][y].GetGeom().BodyType = BodyType.Kinematic;

                    if (x != 0 || y != 0)
                    {
                        m_obj[x][y].RigidAttach(m_obj[0][0]);
                    }
                }
            }
        }


        #region Physics Methods
        public bool CollisionResponse(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            return true;
        }

        public override bool HasBody(Body b)
        {
            for (int x = 0; x < m_obj.Count; x++)
            {
                for (int y = 0; y < m_obj[x].Count; y++)
                {
                    if (m_obj[x][y].GetGeom() == b)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        
        #region GenericSceneObjectFunctions
        public override void Draw(TimeTracker gameTime)
        {

            for (int x = 0; x < m_spr.Count; x++)
            {
                for (int y = 0; y < m_spr[x].Count; y++)
                {
                    m_spr[x][y].Draw(gameTime);
                }
            }
            
        }

        public override void Wake()
        {
            for (int x = 0; x < m_obj.Count; x++)
            {
                for (int y = 0; y < m_obj[x].Count; y++)
                {
                    m_obj[x][y].GetGeom().Awake = true;
                }
            }

        }

        public override void Update(TimeTracker gameTime)
        {
            m_timer += gameTime.ElapsedMilli;
            // Wraps the timer by one period, so with m_endTime 3000 a timer of 3100 becomes 100.
            if (m_timer > m_endTime)
            {
                m_timer -= m_endTime;
            }


            Vector2 desiredPos;
            // The first half of the period lerps from start to goal and the second half from goal
            // to start, so at 750 of 3000 ms the target is halfway out.
            if (m_timer < m_endTime / 2f)
            {
                desiredPos = Vector2.Lerp(m_startPos, m_endPos, m_timer / (m_endTime / 2f));
            }
            else
            {
                desiredPos = Vector2.Lerp(m_endPos, m_startPos, (m_timer-(m_endTime/2f)) / (m_endTime / 2f));
            }

            // The speed covers the out-and-back distance in one period: a 300-unit trip over 3000
            // ms gives 600 / 3 = 200 units per second.
            float speed = (m_endPos - m_startPos).Length() * 2 / (m_endTime / 1000f);
            for (int x = 0; x < m_obj.Count; x++)
            {
                for (int y = 0; y < m_obj[x].Count; y++)
                {
                    // A tile within 10 units of its target keeps its last velocity, and its sprite
                    // is not moved that frame.
                    if ((desiredPos + new Vector2(x, y) * Tile.WIDTH - m_obj[x][y].Position).Length() > 10f)
                    {
                        Vector2 dir = Vector2.Normalize(desiredPos + new Vector2(x, y) * Tile.WIDTH - m_obj[x][y].Position);
                        m_obj[x][y].Velocity = speed * dir;
                        m_spr[x][y].Position = m_obj[x][y].Position;
                    }
                }
            }
        }

        #endregion
    }
}
