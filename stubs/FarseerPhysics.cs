// A plain stand-in written for this project, not the Farseer physics engine. It holds only the
// types and members that the game and its PhysicsHandler call, and does simple real work: bodies
// integrate gravity, velocity and impulses; convex shapes (boxes, triangles, circles) are tested
// for overlap and pushed apart; joints hold their bodies together. There is no torque and no sleep.

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;

namespace FarseerPhysics
{
    /// <summary>
    /// Tuning values of the stand-in solver.
    /// </summary>
    public static class Settings
    {
        /// <summary>Longest substep, in seconds.</summary>
        public const float MaxTimeStep = 1f / 60f;

        /// <summary>Farthest a body may travel in one substep, in body units.</summary>
        public const float MaxTranslation = 0.03f;

        /// <summary>Most substeps that speed alone may ask of one step.</summary>
        public const int MaxSubSteps = 8;
        public const int PositionIterations = 6;
        /// <summary>Passes with no impulses kept from the last step: a stack needs many to come to rest.</summary>
        public const int VelocityIterations = 30;

        /// <summary>Overlap that the push-out leaves between two dynamic bodies, in body units.</summary>
        public const float LinearSlop = 0.005f;

        /// <summary>Coulomb friction of every contact.</summary>
        public const float Friction = 0.4f;
    }
}

namespace FarseerPhysics.Common
{
    /// <summary>
    /// Corners of a convex polygon, in body units.
    /// </summary>
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        public Vertices(IEnumerable<Vector2> vertices)
            : base(vertices)
        {
        }
    }
}

namespace FarseerPhysics.Collision.Shapes
{
    /// <summary>
    /// A convex shape in its body's frame, with the density its mass comes from.
    /// </summary>
    public abstract class Shape
    {
        protected Shape(float density)
        {
            Density = density;
        }

        public float Density { get; private set; }

        public abstract float Area { get; }

        public abstract Vector2 Centroid { get; }
    }

    /// <summary>
    /// A circle centred on its body's origin.
    /// </summary>
    public class CircleShape : Shape
    {
        public CircleShape(float radius, float density)
            : base(density)
        {
            Radius = Math.Abs(radius);
        }

        public float Radius { get; private set; }

        public override float Area
        {
            get { return MathHelper.Pi * Radius * Radius; }
        }

        public override Vector2 Centroid
        {
            get { return Vector2.Zero; }
        }
    }

    /// <summary>
    /// A convex polygon; its corners may wind either way.
    /// </summary>
    public class PolygonShape : Shape
    {
        float m_area;
        Vector2 m_centroid;

        public PolygonShape(Vertices vertices, float density)
            : base(density)
        {
            Vertices = new Vertices(vertices);

            // Area and centroid from a fan of triangles around the first corner.
            float area = 0;
            Vector2 sum = Vector2.Zero;
            for (int i = 1; i + 1 < Vertices.Count; i++)
            {
                Vector2 e1 = Vertices[i] - Vertices[0];
                Vector2 e2 = Vertices[i + 1] - Vertices[0];
                float a = 0.5f * (e1.X * e2.Y - e1.Y * e2.X);
                area += a;
                sum += a * (Vertices[0] + Vertices[i] + Vertices[i + 1]) / 3f;
            }
            m_area = Math.Abs(area);
            if (Math.Abs(area) > 1e-12f)
            {
                m_centroid = sum / area;
            }
            else
            {
                foreach (Vector2 v in Vertices)
                {
                    m_centroid += v / Math.Max(1, Vertices.Count);
                }
            }
        }

        public Vertices Vertices { get; private set; }

        public override float Area
        {
            get { return m_area; }
        }

        public override Vector2 Centroid
        {
            get { return m_centroid; }
        }
    }
}

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Collision category bits. A pair collides only when each one's CollidesWith holds the
    /// other's CollisionCategories.
    /// </summary>
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1,
        Cat2 = 2,
        Cat3 = 4,
        All = int.MaxValue
    }

    /// <summary>
    /// Static bodies never move, kinematic ones move by their velocity only, dynamic ones are
    /// simulated. Static and kinematic bodies count as infinite mass.
    /// </summary>
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    /// <summary>
    /// Called for each overlapping pair on every world step, with fixtureA the fixture the handler
    /// is set on. Returning false cancels the push for that step.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// A shape attached to a body, with its collision filter and handler.
    /// </summary>
    public class Fixture
    {
        internal Vector2[] m_worldVerts;
        internal Vector2 m_worldCenter;
        internal Vector2 m_min;
        internal Vector2 m_max;
        bool m_placed;
        Vector2 m_placedPosition;
        float m_placedRotation;

        internal Fixture(Body body, Shape shape)
        {
            Body = body;
            Shape = shape;
            CollisionCategories = Category.Cat1;
            CollidesWith = Category.All;
            PolygonShape poly = shape as PolygonShape;
            m_worldVerts = new Vector2[poly != null ? poly.Vertices.Count : 0];
        }

        public Body Body { get; private set; }

        public Shape Shape { get; private set; }

        public Category CollisionCategories { get; set; }

        public Category CollidesWith { get; set; }

        /// <summary>Stored only.</summary>
        public short CollisionGroup { get; set; }

        /// <summary>A sensor reports overlaps to the handlers but is never pushed.</summary>
        public bool IsSensor { get; set; }

        public OnCollisionEventHandler OnCollision { get; set; }

        /// <summary>
        /// Brings the world-space corners (or circle centre) and bounding box up to date with the
        /// body's current transform.
        /// </summary>
        internal void UpdateWorld()
        {
            if (m_placed && m_placedPosition == Body.Position && m_placedRotation == Body.Rotation)
            {
                return;
            }
            m_placed = true;
            m_placedPosition = Body.Position;
            m_placedRotation = Body.Rotation;

            CircleShape circle = Shape as CircleShape;
            if (circle != null)
            {
                m_worldCenter = Body.Position;
                Vector2 r = new Vector2(circle.Radius);
                m_min = m_worldCenter - r;
                m_max = m_worldCenter + r;
                return;
            }

            Vertices local = ((PolygonShape)Shape).Vertices;
            float c = (float)Math.Cos(Body.Rotation);
            float s = (float)Math.Sin(Body.Rotation);
            m_min = new Vector2(float.MaxValue);
            m_max = new Vector2(float.MinValue);
            m_worldCenter = Vector2.Zero;
            for (int i = 0; i < local.Count; i++)
            {
                Vector2 v = local[i];
                Vector2 w = Body.Position + new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
                m_worldVerts[i] = w;
                m_worldCenter += w / local.Count;
                m_min = Vector2.Min(m_min, w);
                m_max = Vector2.Max(m_max, w);
            }
        }
    }

    /// <summary>
    /// A rigid body: position and rotation of its origin, velocities and mass. Rotation changes
    /// only by angular velocity and joints; contacts and off-centre impulses make no torque.
    /// </summary>
    public class Body
    {
        BodyType m_type;
        float m_mass;
        Vector2 m_localCenter;
        List<Fixture> m_fixtures;
        internal List<Joint> m_joints;
        internal int m_index;
        internal Vector2 m_min;
        internal Vector2 m_max;

        internal Body(Vector2 position, BodyType type)
        {
            Position = position;
            m_type = type;
            Enabled = true;
            Awake = true;
            m_fixtures = new List<Fixture>();
            m_joints = new List<Joint>();
        }

        public Vector2 Position { get; set; }

        public float Rotation { get; set; }

        public Vector2 LinearVelocity { get; set; }

        public float AngularVelocity { get; set; }

        /// <summary>Fraction of angular velocity lost per second, roughly.</summary>
        public float AngularDamping { get; set; }

        public bool IgnoreGravity { get; set; }

        /// <summary>Stored only: bodies never sleep.</summary>
        public bool Awake { get; set; }

        /// <summary>A disabled body takes no part in the world at all.</summary>
        public bool Enabled { get; set; }

        public BodyType BodyType
        {
            get { return m_type; }
            set
            {
                m_type = value;
                if (value == BodyType.Static)
                {
                    LinearVelocity = Vector2.Zero;
                    AngularVelocity = 0;
                }
            }
        }

        public bool IsStatic
        {
            get { return m_type == BodyType.Static; }
        }

        /// <summary>Density times area of the fixtures unless set.</summary>
        public float Mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }

        /// <summary>The centre of mass in world coordinates.</summary>
        public Vector2 WorldCenter
        {
            get { return GetWorldPoint(m_localCenter); }
        }

        public List<Fixture> FixtureList
        {
            get { return m_fixtures; }
        }

        /// <summary>
        /// Attaches a shape, adding its density times area to the mass.
        /// </summary>
        public Fixture CreateFixture(Shape shape)
        {
            Fixture f = new Fixture(this, shape);
            float area = 0;
            Vector2 moment = Vector2.Zero;
            m_fixtures.Add(f);
            foreach (Fixture g in m_fixtures)
            {
                area += g.Shape.Area;
                moment += g.Shape.Area * g.Shape.Centroid;
            }
            m_localCenter = area > 0 ? moment / area : Vector2.Zero;
            m_mass += shape.Density * shape.Area;
            return f;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            LinearVelocity += impulse * InvMass;
        }

        /// <summary>The point is ignored: impulses make no torque here.</summary>
        public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
        {
            ApplyLinearImpulse(impulse);
        }

        internal bool IsDynamic
        {
            get { return m_type == BodyType.Dynamic; }
        }

        /// <summary>Zero for static and kinematic bodies; a mass of zero counts as 1.</summary>
        internal float InvMass
        {
            get
            {
                if (m_type != BodyType.Dynamic)
                {
                    return 0;
                }
                return m_mass > 0 ? 1 / m_mass : 1;
            }
        }

        internal Vector2 GetWorldPoint(Vector2 local)
        {
            return Position + Rotate(local, Rotation);
        }

        internal Vector2 GetLocalPoint(Vector2 world)
        {
            return Rotate(world - Position, -Rotation);
        }

        internal bool IsJoinedTo(Body other)
        {
            foreach (Joint j in m_joints)
            {
                if (j.Enabled && (j.BodyA == other || j.BodyB == other))
                {
                    return true;
                }
            }
            return false;
        }

        internal static Vector2 Rotate(Vector2 v, float angle)
        {
            float c = (float)Math.Cos(angle);
            float s = (float)Math.Sin(angle);
            return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
        }
    }

    /// <summary>
    /// Holds bodies and joints and steps them. Each step is cut into substeps of at most
    /// Settings.MaxTimeStep, and shorter when something moves fast.
    /// </summary>
    public class World
    {
        List<Body> m_bodies;
        List<Joint> m_joints;
        List<Contact> m_contacts;
        List<Body> m_dynamic;
        List<Body> m_fixed;
        Dictionary<Fixture, Dictionary<Fixture, bool>> m_reported;

        // Per substep: joint groups (bodies held together share one velocity).
        int[] m_parent;
        Vector2[] m_groupVel;
        float[] m_groupInvMass;
        float[] m_groupMass;
        bool[] m_anchored;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            m_bodies = new List<Body>();
            m_joints = new List<Joint>();
            m_contacts = new List<Contact>();
            m_dynamic = new List<Body>();
            m_fixed = new List<Body>();
            m_reported = new Dictionary<Fixture, Dictionary<Fixture, bool>>();
        }

        /// <summary>In body units per second squared.</summary>
        public Vector2 Gravity { get; set; }

        internal void AddBody(Body b)
        {
            m_bodies.Add(b);
        }

        internal void AddJoint(Joint j)
        {
            m_joints.Add(j);
            j.BodyA.m_joints.Add(j);
            j.BodyB.m_joints.Add(j);
        }

        public void Step(float dt)
        {
            if (dt <= 0)
            {
                return;
            }
            m_reported.Clear();

            // Handlers may add bodies and joints; those join in from the next step.
            Body[] bodies = m_bodies.ToArray();
            Joint[] joints = m_joints.ToArray();
            float maxSpeed = 0;
            foreach (Body b in bodies)
            {
                if (b.Enabled && !b.IsStatic)
                {
                    maxSpeed = Math.Max(maxSpeed, b.LinearVelocity.Length());
                }
            }
            maxSpeed += Gravity.Length() * dt;

            int steps = Math.Max(1, (int)Math.Ceiling(dt / Settings.MaxTimeStep - 0.001f));
            int fastSteps = (int)Math.Ceiling(maxSpeed * dt / Settings.MaxTranslation);
            steps = Math.Max(steps, Math.Min(fastSteps, Settings.MaxSubSteps));
            for (int i = 0; i < steps; i++)
            {
                SubStep(dt / steps, bodies, joints);
            }
        }

        void SubStep(float h, Body[] bodies, Joint[] joints)
        {
            for (int i = 0; i < bodies.Length; i++)
            {
                bodies[i].m_index = i;
            }

            foreach (Body b in bodies)
            {
                if (b.Enabled && b.IsDynamic)
                {
                    if (!b.IgnoreGravity)
                    {
                        b.LinearVelocity += Gravity * h;
                    }
                    b.AngularVelocity /= 1 + h * b.AngularDamping;
                }
            }

            BuildGroups(bodies, joints);
            WriteGroupVelocities(bodies);

            foreach (Body b in bodies)
            {
                if (b.Enabled && !b.IsStatic)
                {
                    b.Position += b.LinearVelocity * h;
                    b.Rotation += b.AngularVelocity * h;
                }
            }

            foreach (Joint j in joints)
            {
                if (j.IsActive)
                {
                    j.SolveRotation(h);
                }
            }

            FindContacts(bodies);

            for (int it = 0; it < Settings.PositionIterations; it++)
            {
                foreach (Joint j in joints)
                {
                    if (j.IsActive)
                    {
                        j.SolvePosition();
                    }
                }
                foreach (Contact c in m_contacts)
                {
                    c.SolvePosition();
                }
            }

            // Handlers may have applied impulses or broken joints, so the groups are taken anew.
            BuildGroups(bodies, joints);
            for (int it = 0; it < Settings.VelocityIterations; it++)
            {
                foreach (Contact c in m_contacts)
                {
                    SolveContactVelocity(c);
                }
            }
            WriteGroupVelocities(bodies);
        }

        /// <summary>
        /// Joins bodies held by enabled revolute and weld joints into groups, each with the
        /// momentum-weighted velocity of its dynamic members, or the velocity of its static or
        /// kinematic member, which makes the group immovable.
        /// </summary>
        void BuildGroups(Body[] bodies, Joint[] joints)
        {
            int n = bodies.Length;
            if (m_parent == null || m_parent.Length < n)
            {
                int size = Math.Max(n, 16) * 2;
                m_parent = new int[size];
                m_groupVel = new Vector2[size];
                m_groupInvMass = new float[size];
                m_groupMass = new float[size];
                m_anchored = new bool[size];
            }
            for (int i = 0; i < n; i++)
            {
                m_parent[i] = i;
            }
            foreach (Joint j in joints)
            {
                if (j.IsActive && j.JoinsVelocity && InSnapshot(j.BodyA, bodies) && InSnapshot(j.BodyB, bodies))
                {
                    int a = Root(j.BodyA.m_index);
                    int b = Root(j.BodyB.m_index);
                    if (a != b)
                    {
                        m_parent[a] = b;
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                m_groupVel[i] = Vector2.Zero;
                m_groupMass[i] = 0;
                m_anchored[i] = false;
            }
            for (int i = 0; i < n; i++)
            {
                Body b = bodies[i];
                if (!b.Enabled)
                {
                    continue;
                }
                int r = Root(i);
                if (m_anchored[r])
                {
                    continue;
                }
                if (!b.IsDynamic)
                {
                    m_anchored[r] = true;
                    m_groupVel[r] = b.IsStatic ? Vector2.Zero : b.LinearVelocity;
                    continue;
                }
                float m = 1 / b.InvMass;
                m_groupMass[r] += m;
                m_groupVel[r] += m * b.LinearVelocity;
            }
            for (int i = 0; i < n; i++)
            {
                if (m_parent[i] != i)
                {
                    continue;
                }
                if (m_anchored[i] || m_groupMass[i] <= 0)
                {
                    m_groupInvMass[i] = 0;
                }
                else
                {
                    m_groupInvMass[i] = 1 / m_groupMass[i];
                    m_groupVel[i] /= m_groupMass[i];
                }
            }
        }

        void WriteGroupVelocities(Body[] bodies)
        {
            for (int i = 0; i < bodies.Length; i++)
            {
                if (bodies[i].Enabled && bodies[i].IsDynamic)
                {
                    bodies[i].LinearVelocity = m_groupVel[Root(i)];
                }
            }
        }

        static bool InSnapshot(Body b, Body[] bodies)
        {
            return b.m_index < bodies.Length && bodies[b.m_index] == b;
        }

        int Root(int i)
        {
            while (m_parent[i] != i)
            {
                m_parent[i] = m_parent[m_parent[i]];
                i = m_parent[i];
            }
            return i;
        }

        /// <summary>
        /// Finds the overlapping pairs, runs their handlers (once per pair in a world step) and
        /// keeps the pairs to push apart, deepest first. Static and kinematic bodies are sorted
        /// along X so each dynamic body only looks at those near it.
        /// </summary>
        void FindContacts(Body[] bodies)
        {
            m_contacts.Clear();
            m_dynamic.Clear();
            m_fixed.Clear();
            float widest = 0;
            foreach (Body b in bodies)
            {
                if (!b.Enabled || b.FixtureList.Count == 0)
                {
                    continue;
                }
                b.m_min = new Vector2(float.MaxValue);
                b.m_max = new Vector2(float.MinValue);
                foreach (Fixture f in b.FixtureList)
                {
                    f.UpdateWorld();
                    b.m_min = Vector2.Min(b.m_min, f.m_min);
                    b.m_max = Vector2.Max(b.m_max, f.m_max);
                }
                if (b.IsDynamic)
                {
                    m_dynamic.Add(b);
                }
                else
                {
                    m_fixed.Add(b);
                    widest = Math.Max(widest, b.m_max.X - b.m_min.X);
                }
            }
            Body[] fixedBodies = m_fixed.ToArray();
            float[] keys = new float[fixedBodies.Length];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = fixedBodies[i].m_min.X;
            }
            Array.Sort(keys, fixedBodies);

            for (int i = 0; i < m_dynamic.Count; i++)
            {
                Body a = m_dynamic[i];
                for (int k = i + 1; k < m_dynamic.Count; k++)
                {
                    TestBodies(a, m_dynamic[k]);
                }
                int first = Array.BinarySearch(keys, a.m_min.X - widest);
                for (int k = first < 0 ? ~first : first; k < keys.Length && keys[k] <= a.m_max.X; k++)
                {
                    TestBodies(a, fixedBodies[k]);
                }
            }

            m_contacts.Sort((x, y) => y.Depth.CompareTo(x.Depth));
        }

        void TestBodies(Body a, Body b)
        {
            if (a.m_max.X < b.m_min.X || b.m_max.X < a.m_min.X || a.m_max.Y < b.m_min.Y || b.m_max.Y < a.m_min.Y)
            {
                return;
            }
            // A handler may turn a body off; it then drops out at once.
            for (int fa = 0; fa < a.FixtureList.Count && a.Enabled && b.Enabled; fa++)
            {
                for (int fb = 0; fb < b.FixtureList.Count && a.Enabled && b.Enabled; fb++)
                {
                    TestPair(a.FixtureList[fa], b.FixtureList[fb]);
                }
            }
        }

        void TestPair(Fixture a, Fixture b)
        {
            if ((a.CollidesWith & b.CollisionCategories) == 0 || (b.CollidesWith & a.CollisionCategories) == 0)
            {
                return;
            }
            if (a.m_max.X < b.m_min.X || b.m_max.X < a.m_min.X || a.m_max.Y < b.m_min.Y || b.m_max.Y < a.m_min.Y
                || a.Body.IsJoinedTo(b.Body))
            {
                return;
            }
            Vector2 normal;
            float depth;
            if (!Collision.Collide(a, b, out normal, out depth))
            {
                return;
            }

            Contact c = new Contact(a, b, normal, depth);
            if (Report(c) && !a.IsSensor && !b.IsSensor)
            {
                m_contacts.Add(c);
            }
        }

        bool Report(Contact c)
        {
            Fixture a = c.FixtureA;
            Fixture b = c.FixtureB;
            Dictionary<Fixture, bool> row;
            if (!m_reported.TryGetValue(a, out row))
            {
                row = new Dictionary<Fixture, bool>();
                m_reported[a] = row;
            }
            bool result;
            if (row.TryGetValue(b, out result))
            {
                return result;
            }

            // Both handlers run, whatever the first answers.
            bool okA = a.OnCollision == null || a.OnCollision(a, b, c);
            bool okB = b.OnCollision == null || b.OnCollision(b, a, c);
            row[b] = okA && okB;
            return okA && okB;
        }

        /// <summary>
        /// Removes the approaching part of the two groups' relative velocity along the normal,
        /// with Coulomb friction along the surface.
        /// </summary>
        void SolveContactVelocity(Contact c)
        {
            Body a = c.FixtureA.Body;
            Body b = c.FixtureB.Body;
            if (!c.m_touching || !a.Enabled || !b.Enabled)
            {
                return;
            }
            int ga = Root(a.m_index);
            int gb = Root(b.m_index);
            float wa = m_groupInvMass[ga];
            float wb = m_groupInvMass[gb];
            if (ga == gb || wa + wb <= 0)
            {
                return;
            }

            Vector2 n = c.Normal;
            float vn = Vector2.Dot(m_groupVel[gb] - m_groupVel[ga], n);
            float acc = Math.Max(c.m_normalImpulse - vn / (wa + wb), 0);
            float jn = acc - c.m_normalImpulse;
            c.m_normalImpulse = acc;
            m_groupVel[ga] -= n * jn * wa;
            m_groupVel[gb] += n * jn * wb;

            Vector2 t = new Vector2(-n.Y, n.X);
            float vt = Vector2.Dot(m_groupVel[gb] - m_groupVel[ga], t);
            float limit = Settings.Friction * c.m_normalImpulse;
            float accT = MathHelper.Clamp(c.m_tangentImpulse - vt / (wa + wb), -limit, limit);
            float jt = accT - c.m_tangentImpulse;
            c.m_tangentImpulse = accT;
            m_groupVel[ga] -= t * jt * wa;
            m_groupVel[gb] += t * jt * wb;
        }
    }

    /// <summary>
    /// Separating-axis overlap of two convex fixtures, using their world geometry.
    /// </summary>
    internal static class Collision
    {
        /// <summary>
        /// True when a and b overlap; normal then points from a towards b and depth is how far b
        /// must move along it to separate.
        /// </summary>
        public static bool Collide(Fixture a, Fixture b, out Vector2 normal, out float depth)
        {
            CircleShape ca = a.Shape as CircleShape;
            CircleShape cb = b.Shape as CircleShape;
            if (ca != null && cb != null)
            {
                Vector2 d = b.m_worldCenter - a.m_worldCenter;
                float dist = d.Length();
                depth = ca.Radius + cb.Radius - dist;
                normal = dist > 1e-6f ? d / dist : Vector2.UnitY;
                return depth > 0;
            }
            if (ca != null || cb != null)
            {
                bool circleFirst = ca != null;
                Fixture poly = circleFirst ? b : a;
                Fixture circle = circleFirst ? a : b;
                bool hit = CirclePolygon(poly, circle.m_worldCenter, (circleFirst ? ca : cb).Radius, out normal, out depth);
                if (circleFirst)
                {
                    normal = -normal;
                }
                return hit;
            }
            return PolygonPolygon(a.m_worldVerts, b.m_worldVerts, out normal, out depth);
        }

        static bool PolygonPolygon(Vector2[] a, Vector2[] b, out Vector2 normal, out float depth)
        {
            normal = Vector2.UnitY;
            depth = float.MaxValue;
            for (int pass = 0; pass < 2; pass++)
            {
                Vector2[] p = pass == 0 ? a : b;
                for (int i = 0; i < p.Length; i++)
                {
                    Vector2 edge = p[(i + 1) % p.Length] - p[i];
                    if (edge.LengthSquared() < 1e-12f)
                    {
                        continue;
                    }
                    Vector2 axis = Vector2.Normalize(new Vector2(-edge.Y, edge.X));
                    float minA, maxA, minB, maxB;
                    Project(a, axis, out minA, out maxA);
                    Project(b, axis, out minB, out maxB);
                    if (!Better(axis, minA, maxA, minB, maxB, ref normal, ref depth))
                    {
                        return false;
                    }
                }
            }
            return depth != float.MaxValue;
        }

        /// <summary>Normal points from the polygon to the circle.</summary>
        static bool CirclePolygon(Fixture poly, Vector2 center, float radius, out Vector2 normal, out float depth)
        {
            Vector2[] p = poly.m_worldVerts;
            normal = Vector2.UnitY;
            depth = float.MaxValue;
            float minA, maxA;
            float closest = float.MaxValue;
            Vector2 closestVert = center;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 edge = p[(i + 1) % p.Length] - p[i];
                float d2 = (p[i] - center).LengthSquared();
                if (d2 < closest)
                {
                    closest = d2;
                    closestVert = p[i];
                }
                if (edge.LengthSquared() < 1e-12f)
                {
                    continue;
                }
                Vector2 axis = Vector2.Normalize(new Vector2(-edge.Y, edge.X));
                Project(p, axis, out minA, out maxA);
                float c = Vector2.Dot(center, axis);
                if (!Better(axis, minA, maxA, c - radius, c + radius, ref normal, ref depth))
                {
                    return false;
                }
            }
            Vector2 toCenter = center - closestVert;
            if (toCenter.LengthSquared() > 1e-12f)
            {
                Vector2 axis = Vector2.Normalize(toCenter);
                Project(p, axis, out minA, out maxA);
                float c = Vector2.Dot(center, axis);
                if (!Better(axis, minA, maxA, c - radius, c + radius, ref normal, ref depth))
                {
                    return false;
                }
            }
            return depth != float.MaxValue;
        }

        /// <summary>
        /// False when the axis separates the two; else keeps the axis if its overlap is the
        /// smallest so far, turned to point from the first shape to the second.
        /// </summary>
        static bool Better(Vector2 axis, float minA, float maxA, float minB, float maxB, ref Vector2 normal, ref float depth)
        {
            float forward = maxA - minB;
            float backward = maxB - minA;
            if (forward <= 0 || backward <= 0)
            {
                return false;
            }
            float overlap = Math.Min(forward, backward);
            if (overlap < depth)
            {
                depth = overlap;
                normal = forward < backward ? axis : -axis;
            }
            return true;
        }

        static void Project(Vector2[] verts, Vector2 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector2 v in verts)
            {
                float d = Vector2.Dot(v, axis);
                min = Math.Min(min, d);
                max = Math.Max(max, d);
            }
        }
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// An overlapping pair, handed to the collision handlers.
    /// </summary>
    public class Contact
    {
        internal bool m_touching;
        internal float m_normalImpulse;
        internal float m_tangentImpulse;

        internal Contact(Fixture fixtureA, Fixture fixtureB, Vector2 normal, float depth)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
            Normal = normal;
            Depth = depth;
        }

        public Fixture FixtureA { get; private set; }

        public Fixture FixtureB { get; private set; }

        /// <summary>Unit vector from FixtureA towards FixtureB.</summary>
        public Vector2 Normal { get; private set; }

        /// <summary>Overlap along the normal when found, in body units.</summary>
        public float Depth { get; private set; }

        /// <summary>
        /// Pushes the bodies apart by their overlap, split by inverse mass. The pair counts as
        /// touching for the velocity pass once it has overlapped here.
        /// </summary>
        internal void SolvePosition()
        {
            Body a = FixtureA.Body;
            Body b = FixtureB.Body;
            float wa = a.InvMass;
            float wb = b.InvMass;
            if (wa + wb <= 0 || !a.Enabled || !b.Enabled)
            {
                return;
            }
            FixtureA.UpdateWorld();
            FixtureB.UpdateWorld();
            Vector2 n;
            float depth;
            if (!Collision.Collide(FixtureA, FixtureB, out n, out depth))
            {
                return;
            }
            Normal = n;
            m_touching = true;
            // Two dynamic bodies keep a slop of overlap, else one resting on the other falls with
            // it untouched; against a fixed body the push is whole, so nothing catches on tile seams.
            float slop = wa > 0 && wb > 0 ? Settings.LinearSlop : 0;
            Vector2 push = n * Math.Max(depth - slop, 0) / (wa + wb);
            a.Position -= push * wa;
            b.Position += push * wb;
        }
    }
}

namespace FarseerPhysics.Dynamics.Joints
{
    /// <summary>
    /// A constraint between two bodies, solved by mass-weighted position correction. A disabled
    /// joint, or one with a disabled body, does nothing.
    /// </summary>
    public abstract class Joint
    {
        protected Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            Enabled = true;
        }

        public Body BodyA { get; private set; }

        public Body BodyB { get; private set; }

        public bool Enabled { get; set; }

        internal bool IsActive
        {
            get { return Enabled && BodyA.Enabled && BodyB.Enabled; }
        }

        /// <summary>Joints that hold positions also make their bodies share one velocity.</summary>
        internal virtual bool JoinsVelocity
        {
            get { return true; }
        }

        internal virtual void SolveRotation(float h)
        {
        }

        internal virtual void SolvePosition()
        {
        }

        /// <summary>Moves the anchors pa (on A) and pb (on B) onto each other.</summary>
        protected void Join(Vector2 pa, Vector2 pb)
        {
            float wa = BodyA.InvMass;
            float wb = BodyB.InvMass;
            if (wa + wb <= 0)
            {
                return;
            }
            Vector2 error = pb - pa;
            BodyA.Position += error * wa / (wa + wb);
            BodyB.Position -= error * wb / (wa + wb);
        }

        /// <summary>Turns the bodies by a fraction of the error of B's rotation.</summary>
        protected void Turn(float error, float fraction)
        {
            float wa = BodyA.InvMass;
            float wb = BodyB.InvMass;
            if (wa + wb <= 0)
            {
                return;
            }
            BodyA.Rotation -= error * fraction * wa / (wa + wb);
            BodyB.Rotation += error * fraction * wb / (wa + wb);
        }
    }

    /// <summary>
    /// Pins a point of body B to a point of body A; each anchor turns with its body.
    /// </summary>
    public class RevoluteJoint : Joint
    {
        Vector2 m_localAnchorA;
        Vector2 m_localAnchorB;

        public RevoluteJoint(Body bodyA, Body bodyB, Vector2 worldAnchor)
            : base(bodyA, bodyB)
        {
            m_localAnchorA = bodyA.GetLocalPoint(worldAnchor);
            m_localAnchorB = bodyB.GetLocalPoint(worldAnchor);
        }

        internal override void SolvePosition()
        {
            Join(BodyA.GetWorldPoint(m_localAnchorA), BodyB.GetWorldPoint(m_localAnchorB));
        }
    }

    /// <summary>
    /// Holds body B at a fixed offset and rotation from body A.
    /// </summary>
    public class WeldJoint : Joint
    {
        Vector2 m_localAnchorA;
        float m_referenceAngle;

        public WeldJoint(Body bodyA, Body bodyB)
            : base(bodyA, bodyB)
        {
            m_localAnchorA = bodyA.GetLocalPoint(bodyB.Position);
            m_referenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        internal override void SolveRotation(float h)
        {
            Turn(BodyA.Rotation + m_referenceAngle - BodyB.Rotation, 1);
        }

        internal override void SolvePosition()
        {
            Join(BodyA.GetWorldPoint(m_localAnchorA), BodyB.Position);
        }
    }

    /// <summary>
    /// Makes body B's rotation follow body A's plus their starting difference. Softness 0 holds
    /// it rigidly; near 1 it is barely eased towards it.
    /// </summary>
    public class AngleJoint : Joint
    {
        float m_referenceAngle;

        public AngleJoint(Body bodyA, Body bodyB)
            : base(bodyA, bodyB)
        {
            m_referenceAngle = bodyB.Rotation - bodyA.Rotation;
        }

        public float Softness { get; set; }

        internal override bool JoinsVelocity
        {
            get { return false; }
        }

        internal override void SolveRotation(float h)
        {
            // The share of the error closed per substep, scaled so it does not depend on the
            // substep length: 1 - Softness for each 1/60 s.
            float softness = MathHelper.Clamp(Softness, 0, 1);
            float fraction = softness <= 0 ? 1 : 1 - (float)Math.Pow(softness, h * 60);
            Turn(BodyA.Rotation + m_referenceAngle - BodyB.Rotation, fraction);
        }
    }
}

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Creates bodies in a world.
    /// </summary>
    public static class BodyFactory
    {
        public static Body CreateBody(World world, Vector2 position, BodyType type)
        {
            Body b = new Body(position, type);
            world.AddBody(b);
            return b;
        }
    }

    /// <summary>
    /// Creates joints between two bodies of a world.
    /// </summary>
    public static class JointFactory
    {
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 worldAnchor)
        {
            RevoluteJoint j = new RevoluteJoint(bodyA, bodyB, worldAnchor);
            world.AddJoint(j);
            return j;
        }

        public static WeldJoint CreateWeldJoint(World world, Body bodyA, Body bodyB)
        {
            WeldJoint j = new WeldJoint(bodyA, bodyB);
            world.AddJoint(j);
            return j;
        }

        public static AngleJoint CreateAngleJoint(World world, Body bodyA, Body bodyB)
        {
            AngleJoint j = new AngleJoint(bodyA, bodyB);
            world.AddJoint(j);
            return j;
        }
    }
}
