/*
 * Level exit. A half-transparent additive sprite sits over a static sensor body one tile wide and
 * high. When the contact handler sees the scene's player body as fixtureB, it calls the scene's
 * WinLevel. Draw also emits rising particles at random points inside the sprite's bounds every 200
 * ms.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using System;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using PhysicsHandler;
using FarseerPhysics.Dynamics.Contacts;
namespace PlayObjects
{
    public class GoalZone : CollideSceneObject
    {
        SpriteInstance m_spr;
        PhysicalRepresentation m_obj;
        Scene m_scene;
        int m_iTimer;
        SpriteImage m_particle;
        public GoalZone(Vector2 pos, Scene scene)
        {
            m_particle = TextureContainer.GetImage("images/spritesheet1", new Rectangle(205, 120, 38, 38));
            m_scene = scene;
            m_spr = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(151, 3, 99, 102),
                pos, 410);
            m_spr.Alpha = 0.5f;
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos,
                new Vector2(Tile.WIDTH),
                Category.All,
                true);
            m_obj.Static = true;
            // As a sensor the zone reports contact without pushing the player back.
            m_obj.Sensor = true;
            m_obj.SetCollisionHandler(CollisionHandler);
            m_spr.Additive = true;
        }

        public bool CollisionHandler(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Only fixtureB is compared with the player's body, and the handler returns true
            // whatever it finds.
            if (m_scene.GetPlayer().GetPhysicsObj().GetGeom() == fixtureB.Body)
            {
                m_scene.WinLevel();
            }
            return true;
        }

        /// <summary>
        /// Draws the surface of the CollideSceneObject
        /// </summary>
        /// <param name="gameTime">The current time</param>
        public override void Draw(TimeTracker gameTime)
        {
            // The timer advances in Draw, so particle emission depends on draw calls, not updates.
            m_iTimer += gameTime.ElapsedMilli;
            if (m_iTimer > 200)
            {
                // Subtracting 200 keeps the overshoot: a timer of 215 becomes 15 rather than 0.
                m_iTimer -= 200;
                ParticleManager.GetParticle().Initialize(
                    m_particle,
                    new Vector2(RandomGen.GetRand(m_spr.Position.X - m_spr.SurfaceScale.X / 2, m_spr.Position.X + m_spr.SurfaceScale.X / 2),
                    RandomGen.GetRand(m_spr.Position.Y - m_spr.SurfaceScale.Y / 2, m_spr.Position.Y + m_spr.SurfaceScale.Y / 2)),
                m_spr.Depth + RandomGen.GetRand(1, 5),
                600,
                new Vector2(0, -100),
                true,
                Color.White,
                Color.White,
                1,
                50, true, Vector2.Zero);
            }
            m_spr.Draw(gameTime);
        }
    }
}
