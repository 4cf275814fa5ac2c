/*
 * Defines the shared interface for scene objects and a barrel that explodes once. The barrel's
 * body waits for contact with a fixture in the explode category. That contact creates a circular
 * sensor of the given radius, plays the sound and starts an ExplosionEffect. While exploding, the
 * sensor pushes loose wall-group bodies away and launches the player along its charge direction if
 * the player accepts the hit. Update keeps the sprite on the body, disables the barrel once
 * flagged, and turns the sensor off on the Update after the one that first sees it enabled.
 */
using System;
using Microsoft.Xna.Framework;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Audio;


namespace PlayObjects
{
    /// <summary>
    /// HasBody reports whether a given physics body belongs to the object.
    /// </summary>
    public abstract class GenSceneObject
    {
        public abstract void Update(TimeTracker gameTime);
        public abstract void Draw(TimeTracker gameTime);
        public abstract void Wake();
        public abstract bool HasBody(Body b);
    }

    public class ExplosiveContainer : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr;
        /// <summary>
        /// Null until triggered. That null check is what limits the barrel to one explosion.
        /// </summary>
        PhysicalRepresentation m_splodeObj;

        float m_power;
        /// <summary>
        /// Set on the first Update that sees the blast enabled. The following Update then disables
        /// the blast.
        /// </summary>
        bool m_bDisableNext;

        Scene m_scene;
        bool m_bIsExploding;

        /// <summary>
        /// Set at the trigger, so Draw hides the barrel at once and every later Update disables its
        /// body.
        /// </summary>
        bool m_bToDisableBarrel;

        ExplosionEffect m_effect;

        float m_fRadius;

        public ExplosiveContainer(Vector2 pos, float radius, float power, Scene scene)
        {
            m_scene = scene;
            m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(23, 565, 69, 95), pos, 210 + RandomGen.GetRand(0, 1));
            // The body is 80% of the sprite's size.
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_spr.SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true);

            m_obj.SetCollisionHandler(CollisionResponseObj);


            m_fRadius = radius;

            m_power = power;

            m_bIsExploding = false;

            m_bDisableNext = false;

            m_bToDisableBarrel = false;

            m_effect = null;
        }

        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b || (m_splodeObj != null && m_splodeObj.GetGeom() == b);
        }

        public bool CollisionResponseObj(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // Only the first explode-category contact triggers. Later contacts fall through and
            // return true.
            if (fixtureB.CollisionCategories == PhysicsObjectManager.ExplodeCollisionGroup() && m_splodeObj == null)
            {
                // The radius is truncated to an int here.
                m_splodeObj = PhysicsObjectManager.CreatePhysicalRepresentation(
                   (int)m_fRadius, m_obj.Position, PhysicsObjectManager.ExplodeCollisionGroup(),true);
                m_splodeObj.CollidesWith = PhysicsObjectManager.WallCollisionGroup() | PhysicsObjectManager.PlayerCollisionGroup();
                m_splodeObj.SetCollisionHandler(CollisionResponseSplosion);
                // A sensor reports overlaps without pushing bodies itself; the impulses come from
                // CollisionResponseSplosion.
                m_splodeObj.Sensor = true;
                m_splodeObj.GetGeom().IgnoreGravity = true;

                BlowMeUp.SFXPlayer.PlayExplodeSound();
                m_effect = new ExplosionEffect(m_obj.Position, 5);

                m_bToDisableBarrel = true;

                m_bIsExploding = true;

                // Returning false drops the physical response for this contact.
                return false;
            }

            return true;
        }

        public override void Wake()
        {
            m_obj.GetGeom().Awake = true;
        }

        public bool CollisionResponseSplosion(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (m_bIsExploding)
            {
                // Static bodies and the barrel's own body get no push.
                if (fixtureB.CollisionCategories == PhysicsObjectManager.WallCollisionGroup() && !fixtureB.Body.IsStatic
                    && fixtureB.Body != m_obj.GetGeom())
                {
                    Vector2 dir = Vector2.Normalize(fixtureB.Body.Position - fixtureA.Body.Position);
                    // The push points away from fixtureA's body and is scaled down by 100, so
                    // power 500 gives an impulse of 5.
                    fixtureB.Body.ApplyLinearImpulse(m_power * dir/ 100, fixtureB.Body.WorldCenter);
                }

                // RegisterExplosion is called only for player contacts, because of the &&
                // short-circuit. The launch uses the player's charge vector at full power, not the
                // blast direction.
                if (fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup()
                    && m_scene.GetPlayer().RegisterExplosion(fixtureA.Body))
                {
                        Vector2 chargeVector = Vector2.Normalize(m_scene.GetPlayer().ChargeVector());
                        m_scene.GetPlayer().ApplyImpulse(m_power * chargeVector);
                }

                return true;
            }

            // Before the trigger, every contact on the blast is rejected.
            return false;
        }

        public override void Draw(TimeTracker gameTime)
        {
            if (m_obj.Enabled && !m_bToDisableBarrel) 
            {
                m_spr.Draw(gameTime);
            }

            if (m_effect != null && m_effect.IsActive)
            {
                m_effect.Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_spr.Position = m_obj.Position;
            m_spr.Rotation = m_obj.Rotation;

            // The blast stays on for one Update after it is first seen enabled. After that, every
            // Update keeps it disabled.
            if (m_splodeObj != null && m_splodeObj.Enabled && !m_bDisableNext)
            {
                m_bDisableNext = true;
            }
            else if (m_bDisableNext)
            {
                m_splodeObj.Enabled = false;
            }

            if (m_bToDisableBarrel)
            {
                m_obj.Enabled = false;
            }

            if (m_effect != null && m_effect.IsActive)
            {
                m_effect.Update(gameTime);
            }
        }

    }
}
