using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Renderer;

namespace PhysicsHandler
{
    /// <summary>
    /// Owns the physics world and makes its bodies. The game works in pixels (world units);
    /// bodies live in units UNITS times larger, so a 64 pixel tile is 0.64 across.
    /// </summary>
    public static class PhysicsObjectManager
    {
        /// <summary>Pixels per body unit.</summary>
        internal const float UNITS = 100f;

        // Usable before the first Initialize (MenuScreen steps it without one).
        static World m_world = new World(new Vector2(0, 500) / UNITS);

        /// <summary>
        /// Starts a new, empty world pulling down by gravity pixels per second squared.
        /// </summary>
        public static void Initialize(float gravity)
        {
            m_world = new World(new Vector2(0, gravity) / UNITS);
        }

        public static void Update(TimeTracker gameTime, float velocityApplied)
        {
            m_world.Step(gameTime.FractionOfSecond * velocityApplied);
        }

        /// <summary>In pixels per second squared.</summary>
        public static Vector2 Gravity
        {
            get
            {
                return m_world.Gravity * UNITS;
            }
            set
            {
                m_world.Gravity = value / UNITS;
            }
        }

        public static Category WallCollisionGroup()
        {
            return Category.Cat1;
        }

        public static Category PlayerCollisionGroup()
        {
            return Category.Cat2;
        }

        public static Category ExplodeCollisionGroup()
        {
            return Category.Cat3;
        }

        /// <summary>
        /// A box of size pixels centred on pos.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(Vector2 pos, Vector2 size, Category cat, bool dynamic)
        {
            Vector2 half = new Vector2(Math.Abs(size.X), Math.Abs(size.Y)) / 2 / UNITS;
            Vertices box = new Vertices();
            box.Add(new Vector2(-half.X, -half.Y));
            box.Add(new Vector2(half.X, -half.Y));
            box.Add(new Vector2(half.X, half.Y));
            box.Add(new Vector2(-half.X, half.Y));
            return Create(new PolygonShape(box, 1f), pos, cat, dynamic);
        }

        /// <summary>
        /// A circle of radius pixels centred on pos.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(int radius, Vector2 pos, Category cat, bool dynamic)
        {
            return Create(new CircleShape(radius / UNITS, 1f), pos, cat, dynamic);
        }

        /// <summary>
        /// A convex polygon whose corners are given in pixels relative to pos.
        /// </summary>
        public static PhysicalRepresentation CreatePhysicalRepresentation(List<Vector2> verts, Vector2 pos, Category cat, bool dynamic)
        {
            Vertices poly = new Vertices();
            foreach (Vector2 v in verts)
            {
                poly.Add(v / UNITS);
            }
            return Create(new PolygonShape(poly, 1f), pos, cat, dynamic);
        }

        static PhysicalRepresentation Create(Shape shape, Vector2 pos, Category cat, bool dynamic)
        {
            Body body = BodyFactory.CreateBody(m_world, pos / UNITS, dynamic ? BodyType.Dynamic : BodyType.Static);
            Fixture fixture = body.CreateFixture(shape);
            fixture.CollisionCategories = cat;
            fixture.CollidesWith = Category.All;
            return new PhysicalRepresentation(m_world, body);
        }
    }
}
