/*
 * Models a bomb blast as a static sensor circle of the given radius, paired with a sprite. The
 * physics body stays disabled until Detonate turns it on and turns the sprite into a red disc as
 * wide as the blast. While the body is enabled, Update counts ticks. The collision handler calls
 * the player's RespondExplode only during the first six ticks, and only once per detonation.
 * Setting IsActive to true disables the body again and restores the small white marker.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;

using PhysicsHandler;
using Renderer;

namespace PlayObjects
{
    public class Bomb
    {
        SpriteInstance m_spr;
        PhysicalRepresentation m_obj;
        Scene m_scene;

        /// <summary>
        /// Ticks since the last Detonate. A value of 6 or more closes the hit window, and the
        /// handler jumps it to 6 so one detonation cannot hit the player twice.
        /// </summary>
        int m_iTimer;

        public Bomb(float radius, float power, Vector2 pos, Scene scene)
        {
            m_scene = scene;
            m_iTimer = 0;
            this.Power = power;
            this.Radius = radius;

            m_spr = TextureContainer.GetSprite("images/whitesquare", pos, 1000);
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation((int)radius, pos, Category.All, true);
            m_obj.Static = true;
            m_obj.Sensor = true;
            m_obj.SetCollisionHandler(CollisionHandler);
            m_obj.Enabled = false;
        }

        public bool CollisionHandler(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (m_iTimer < 6 && m_scene.GetPlayer().GetPhysicsObj().GetGeom() == fixtureB.Body)
            {
                m_iTimer = 6;
                m_scene.GetPlayer().RespondExplode(this);
            }

            // Returning false tells the physics engine to skip contact response for this pair, so
            // the blast never shoves bodies by collision; its effect comes only through
            // RespondExplode.
            return false;
        }

        public void Detonate()
        {
            m_iTimer = 0;
            m_obj.Enabled = true;
            m_spr.Color = Color.Red;
            m_spr.WidthScale = Radius * 2;
        }
        /// <summary>
        /// Inverted relative to the body: true means idle with the body disabled, false means the
        /// blast is live and Update is counting ticks.
        /// </summary>
        public bool IsActive // Is the bomb active?
        {
            get
            {
                return !m_obj.Enabled;
            }
            set
            {
                m_obj.Enabled = !value;

                if (value)
                {
                    m_spr.WidthScale = 10;
                    m_spr.Color = Color.White;
                }
            }
        }

        public void Update(TimeTracker gameTime)
        {

            if (!IsActive)
            {
                m_iTimer++;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public Vector2 Position
        {
            get
            {
                return m_spr.Position;
            }
            set
            {
                m_spr.Position = value;
                m_obj.Position = value;
            }
        }
        public float Radius { get; set; } // Radius of the explosion
        public float Power { get; set; } // Power of the explosion, affects the speed of the player. 
    }
}
