/*
 * Places a static sensor pickup in the scene that gives the player fuel once when touched. The
 * constructor picks one of two sprite regions and sizes the body from the sprite.
 * CollisionResponse credits fuel on the first player contact and raises a flag. Update turns that
 * flag into a disabled body, after which Draw stops drawing it.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;
namespace PlayObjects
{
    public class AmmoPickup : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr;
        float m_fuelAmount;
        bool m_bToDisable;

        Scene m_scene;

        public AmmoPickup( Vector2 pos, float fuel, bool isFloating, Scene scene )
        {
            m_scene = scene;
            
            m_fuelAmount = fuel;
            if (isFloating)
            {
                // The floating variant draws a smaller region at a set width; both variants size
                // their body to 70% of the sprite's surface.
                m_spr = TextureContainer.GetSprite("images/spritesheet1",
                    new Rectangle( 344, 308, 54, 54 ), pos, 205 + RandomGen.GetRand(0, 1) );
                m_spr.WidthScale = 50;
                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos,
                    m_spr.SurfaceScale * 0.7f, PhysicsObjectManager.WallCollisionGroup(), true );
            }
            else
            {

                m_spr = TextureContainer.GetSprite("images/spritesheet1",
                    new Rectangle(320, 200, 117, 73), pos, 205 + RandomGen.GetRand(0, 1));

                m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos,
                    m_spr.SurfaceScale * 0.7f, PhysicsObjectManager.WallCollisionGroup(), true );
                
            }
            m_obj.Static = true;
            // As a sensor the body reports contacts without pushing anything.
            m_obj.Sensor = true;
            m_obj.SetCollisionHandler(CollisionResponse);
            m_bToDisable = false;
        }


        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b;
        }
        public override void Wake()
        {
        }

        public bool CollisionResponse( Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Once flagged, any further contacts that arrive before Update disables the body are
            // ignored, so fuel is added only once.
            if( m_bToDisable )
            {
                return false;
            }

            if (fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup())
            {
                m_scene.GetPlayer().AddFuel(m_fuelAmount);

                m_bToDisable = true;

                // Returning false from a Farseer collision handler tells it to ignore this
                // contact; contacts from other categories return true.
                return false;
            }
            return true;
        }



        public override void Draw(TimeTracker gameTime)
        {
            if( m_obj.Enabled )
            {
                m_spr.Draw( gameTime );
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            if( m_obj.Enabled )
            {
                m_spr.Position = m_obj.Position;
                m_spr.Rotation = m_obj.Rotation;

            }

            // The body is disabled here rather than in the handler, which runs while the physics
            // step is in progress.
            if( m_bToDisable )
            {
                m_obj.Enabled = false;
            }
        }
    }
}
