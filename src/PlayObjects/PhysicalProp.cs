/*
 * Ties a sprite to a physics body so that a prop is drawn wherever the simulation moves it. The
 * constructor creates the sprite first, then a body sized from the sprite's SurfaceScale in the
 * wall collision group. Update copies the body's position and rotation onto the sprite, so it has
 * to run before Draw for the frame to show the current pose.
 */
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

namespace PlayObjects
{
    public class PhysicalProp : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr;


        public PhysicalProp(Vector2 pos, int type)
        {
            if (type == 0)
            {
                m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(81, 483, 59, 59), pos, 220 + RandomGen.GetRand(0f, 1f));
                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_spr.SurfaceScale * 0.9f, PhysicsObjectManager.WallCollisionGroup(), true);
            }
            else
            {
                m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(81, 483, 59, 59), pos, 220 + RandomGen.GetRand(0f, 1f));
                // Non-zero types pass a single integer size instead of a scale vector: half the
                // sprite's X scale times 0.9, truncated. For example, an X scale of 59 gives 26.
                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation((int)(0.5f * m_spr.SurfaceScale.X * 0.9f), pos, PhysicsObjectManager.WallCollisionGroup(), true);
            }
        }

        public bool CollisionResponse(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Collision response
            return true;
        }

        #region Functionality


        public override bool HasBody(Body b)
        {
            // A reference comparison, letting callers find which prop owns a given physics body.
            return m_obj.GetGeom() == b;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public override void Wake()
        {
            m_obj.GetGeom().Awake = true;
        }

        public override void Update(TimeTracker gameTime)
        {
            m_spr.Position = m_obj.Position;
            m_spr.Rotation = m_obj.Rotation;
        }


        #endregion
    }

}
