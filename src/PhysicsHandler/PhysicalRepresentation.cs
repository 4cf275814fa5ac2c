using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Factories;

namespace PhysicsHandler
{
    /// <summary>
    /// One body of the physics world, seen in pixels. Made by PhysicsObjectManager.
    /// </summary>
    public class PhysicalRepresentation
    {
        const float UNITS = PhysicsObjectManager.UNITS;

        World m_world;
        Body m_body;

        internal PhysicalRepresentation(World world, Body body)
        {
            m_world = world;
            m_body = body;
        }

        /// <summary>In pixels.</summary>
        public Vector2 Position
        {
            get
            {
                return m_body.Position * UNITS;
            }
            set
            {
                m_body.Position = value / UNITS;
            }
        }

        /// <summary>In radians.</summary>
        public float Rotation
        {
            get
            {
                return m_body.Rotation;
            }
            set
            {
                m_body.Rotation = value;
            }
        }

        /// <summary>In pixels per second.</summary>
        public Vector2 Velocity
        {
            get
            {
                return m_body.LinearVelocity * UNITS;
            }
            set
            {
                m_body.LinearVelocity = value / UNITS;
            }
        }

        public float Mass
        {
            get
            {
                return m_body.Mass;
            }
            set
            {
                m_body.Mass = value;
            }
        }

        /// <summary>Static bodies never move; otherwise the body is dynamic.</summary>
        public bool Static
        {
            get
            {
                return m_body.BodyType == BodyType.Static;
            }
            set
            {
                m_body.BodyType = value ? BodyType.Static : BodyType.Dynamic;
            }
        }

        /// <summary>A disabled body neither moves nor collides.</summary>
        public bool Enabled
        {
            get
            {
                return m_body.Enabled;
            }
            set
            {
                m_body.Enabled = value;
            }
        }

        /// <summary>A sensor only reports overlaps to its handler and is never pushed.</summary>
        public bool Sensor
        {
            get
            {
                return m_body.FixtureList[0].IsSensor;
            }
            set
            {
                foreach (Fixture f in m_body.FixtureList)
                {
                    f.IsSensor = value;
                }
            }
        }

        public Category CollisionCategory
        {
            get
            {
                return m_body.FixtureList[0].CollisionCategories;
            }
            set
            {
                foreach (Fixture f in m_body.FixtureList)
                {
                    f.CollisionCategories = value;
                }
            }
        }

        public Category CollidesWith
        {
            get
            {
                return m_body.FixtureList[0].CollidesWith;
            }
            set
            {
                foreach (Fixture f in m_body.FixtureList)
                {
                    f.CollidesWith = value;
                }
            }
        }

        /// <summary>Angular damping.</summary>
        public float RotationalDrag
        {
            get
            {
                return m_body.AngularDamping;
            }
            set
            {
                m_body.AngularDamping = value;
            }
        }

        public Body GetGeom()
        {
            return m_body;
        }

        public List<Fixture> GetFixtures()
        {
            return m_body.FixtureList;
        }

        /// <summary>
        /// Replaces the handler of every fixture; null removes it.
        /// </summary>
        public void SetCollisionHandler(OnCollisionEventHandler handler)
        {
            foreach (Fixture f in m_body.FixtureList)
            {
                f.OnCollision = handler;
            }
        }

        /// <summary>
        /// v is in pixel units and reaches the body divided by 100.
        /// </summary>
        public void ApplyImpulse(Vector2 v)
        {
            m_body.ApplyLinearImpulse(v / UNITS);
        }

        public void ResetDynamics()
        {
            m_body.LinearVelocity = Vector2.Zero;
            m_body.AngularVelocity = 0;
        }

        /// <summary>
        /// Pins other to this body at anchor, a point in pixels.
        /// </summary>
        public RevoluteJoint RevoluteAttach(PhysicalRepresentation other, Vector2 anchor)
        {
            return JointFactory.CreateRevoluteJoint(m_world, m_body, other.m_body, anchor / UNITS);
        }

        /// <summary>
        /// Makes other's rotation follow this body's.
        /// </summary>
        public AngleJoint AngleAttach(PhysicalRepresentation other)
        {
            return JointFactory.CreateAngleJoint(m_world, m_body, other.m_body);
        }

        /// <summary>
        /// Holds other at its present offset and rotation from this body.
        /// </summary>
        public WeldJoint RigidAttach(PhysicalRepresentation other)
        {
            return JointFactory.CreateWeldJoint(m_world, m_body, other.m_body);
        }
    }
}
