/*
 * A static hazard tile: a sprite plus a physics body whose contact with a player-category fixture
 * calls Dies on the owning scene.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Renderer;
using PhysicsHandler;

namespace PlayObjects{
    public class SpikeTile : CollideSceneObject
    {
        SpriteInstance m_spr;
        PhysicalRepresentation m_obj;
        Scene m_scene;

        public SpikeTile(Vector2 pos, Scene scene)
        {
            m_scene = scene;

            m_spr = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(684, 284, 80, 80), pos, -pos.X-pos.Y);
            // Uses the integer-size overload with 70 percent of half the sprite's WidthScale, so a
            // width of 80 gives 28.
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(
                (int)(m_spr.WidthScale/2*.7f), pos, Category.All, true);
            m_obj.Static = true;
            m_obj.SetCollisionHandler(CollisionHandler);
        }

        public bool CollisionHandler(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Other fixtures are ignored, and the handler returns true in every case.
            if (fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup())
            {
                m_scene.Dies();
            }
            return true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            
            m_spr.Draw(gameTime);
        }
    }
}
