/*
 * Builds a jointed ragdoll animal of one of two kinds that scatters particles and goes away when
 * an explosion touches it. Type 0 uses three parts and type 1 uses five. Each part is a sprite
 * paired with a physics body at the same list index, and every extra body is pinned to body 0 by a
 * revolute joint and an angle joint. CollisionResponse is shared by all bodies and reacts to the
 * explosion category once by playing a sound and spawning particles. It then clears IsEnabled,
 * after which Update disables every body and Draw stops drawing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics;
using PhysicsHandler;
using Renderer;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;
using System.Linq;
using BlowMeUp;

namespace PlayObjects
{
    public class FarmAnimal : GenSceneObject
    {
        /// <summary>
        /// Index 0 is the main body; the others hang from it. Update pairs m_objs[i] with
        /// m_sprs[i], so both lists must have the same length.
        /// </summary>
        List<PhysicalRepresentation> m_objs;
        List<SpriteInstance> m_sprs;
        List<RevoluteJoint> m_joints;
        List<AngleJoint> m_angleJoints;

        /// <summary>
        /// Image used for the particles that CollisionResponse spawns.
        /// </summary>
        SpriteImage m_particle;

        int m_type;
        public FarmAnimal(Vector2 pos, int type)
        {
            m_type = type;
            IsEnabled = true;

            // Only types 0 and 1 build parts; any other value leaves m_objs null, so the handler
            // loop at the end of the constructor throws.
            if (type == 0)
            {
                m_sprs = new List<SpriteInstance>();
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(787, 111, 48, 54), pos, 223 + RandomGen.GetRand(0, 1)));
                // The two extra sprites reuse one region and sit just behind the main sprite in
                // depth, at -0.0002 and -0.0001.
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(836, 139, 14, 24), pos, m_sprs[0].Depth - 0.0002f));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(836, 139, 14, 24), pos, m_sprs[0].Depth - 0.0001f));

                m_objs = new List<PhysicalRepresentation>();

                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-4, 20), m_sprs[1].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(10, 20), m_sprs[2].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));

                m_joints = new List<RevoluteJoint>();
                // Each joint anchor lies 15 units toward negative Y from its part's centre. For
                // example, a part at pos + (-4, 20) pivots at pos + (-4, 5).
                m_joints.Add( m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position - new Vector2( 0, 15 )) );
                m_joints.Add( m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position - new Vector2(0, 15)));

                m_angleJoints = new List<AngleJoint>();
                // The loop runs i from 1 to the joint count, so each non-main body gets exactly
                // one angle joint to body 0.
                for (int i = 1; i <= m_joints.Count; i++)
                {
                    m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
                    m_angleJoints.Last().Softness = 0.9f;

                }

                m_particle = TextureContainer.GetImage("images/spritesheet1", new Rectangle(790, 312, 69, 71));
            }
            else if (type == 1)
            {
                m_particle = TextureContainer.GetImage("images/spritesheet1", new Rectangle(791, 394, 91, 67));

                m_sprs = new List<SpriteInstance>();
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(766, 183, 112, 108), pos, 226 + RandomGen.GetRand(0, 1)));
                // The depth offsets put two of the extra sprites just in front of the main sprite
                // and two just behind it.
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(877, 182, 75, 68), pos, m_sprs[0].Depth + 0.0001f));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(911, 262, 29, 44), pos, m_sprs[0].Depth - 0.0001f));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(911, 262, 29, 44), pos, m_sprs[0].Depth - 0.0001f));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(887, 260, 19, 80), pos, m_sprs[0].Depth + 0.0001f));

                m_objs = new List<PhysicalRepresentation>();

                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(60, -20), m_sprs[1].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-30, 35), m_sprs[2].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(25, 35), m_sprs[3].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));
                // There are 5 sprites for 5 bodies, so sprite i follows body i in Update.
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-46, 10), m_sprs[4].SurfaceScale * 0.8f, PhysicsObjectManager.WallCollisionGroup(), true));

                m_joints = new List<RevoluteJoint>();
                // The first extra part pivots at its own centre; the other three pivot 20 or 40
                // units toward negative Y from theirs.
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position + new Vector2(0, -20)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[3].Position + new Vector2(0, -20)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[4], m_objs[4].Position + new Vector2(0, -40)));

                m_angleJoints = new List<AngleJoint>();
                for (int i = 1; i <= m_joints.Count; i++)
                {
                    m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
                    m_angleJoints.Last().Softness = 0.9f;

                }
            }

            // All bodies share one handler, so an explosion touching any part triggers the
            // response.
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].SetCollisionHandler(CollisionResponse);

            }
            
        }

        public override bool HasBody(Body b)
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                if (m_objs[i].GetGeom() == b)
                {
                    return true;
                }
            }
            return false;
        }

        public void ReverseVel( Vector2 v )
        {
            // v only selects the axis: a positive v.X flips every part's X velocity, and anything
            // else flips Y. Example: velocity (3, -2) becomes (-3, -2) for v = (1, 0) and (3, 2)
            // for v = (0, 5).
            for( int i = 0; i < m_objs.Count; i++ )
            {
                if (v.X > 0)
                {
                    m_objs[i].Velocity = new Vector2(-m_objs[i].Velocity.X, m_objs[i].Velocity.Y);
                }
                else
                {
                    m_objs[i].Velocity = new Vector2( m_objs[i].Velocity.X, -m_objs[i].Velocity.Y);
                }
            }
        }

        public bool CollisionResponse(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Only contacts from the explosion category matter; every contact, including this one,
            // returns true so Farseer still resolves it.
            if (fixtureB.CollisionCategories == PhysicsObjectManager.ExplodeCollisionGroup())
            {
                // The IsEnabled check limits the sound and particles to the first explosion
                // contact, even though several parts may report one.
                if (IsEnabled)
                {
                    if (m_type == 0)
                    {
                        SFXPlayer.PlayChickenSound();
                        // Speed is 500 to 700 along (sin a, -|cos a|), so the Y part is never
                        // positive and launch directions cover one half-plane. Example: a = π/2
                        // gives (speed, 0) and a = π gives (0, -speed).
                        float angle = RandomGen.GetRand(0, MathHelper.TwoPi);
                        ParticleManager.GetParticle().Initialize(m_particle, m_objs[0].Position, m_sprs[0].Depth, 10000, RandomGen.GetRand(500, 700) * new Vector2((float)Math.Sin(angle), -(float)Math.Abs(Math.Cos(angle))), true, Color.White, Color.White, m_particle.Width, m_particle.Width, false, new Vector2(0, 700), RandomGen.GetRand(0, MathHelper.Pi), 0, new Vector2(), true, RandomGen.GetRand(-2, 2));
                    }
                    else
                    {
                        SFXPlayer.PlayCowSound();
                        // Type 1 spawns ten particles with small random depth offsets; type 0
                        // spawns only one.
                        for (int i = 0; i < 10; i++)
                        {
                            float angle = RandomGen.GetRand(0, MathHelper.TwoPi);
                            ParticleManager.GetParticle().Initialize(m_particle, m_objs[0].Position, m_sprs[0].Depth + RandomGen.GetRand(0, 0.1f), 10000, RandomGen.GetRand(500, 700) * new Vector2((float)Math.Sin(angle), -(float)Math.Abs(Math.Cos(angle))), true, Color.White, Color.White, m_particle.Width, m_particle.Width, false, new Vector2(0, 700), RandomGen.GetRand(0, MathHelper.Pi), 0, new Vector2(), true, RandomGen.GetRand(-2, 2));
                        }
                    }
                }

                IsEnabled = false;
            }
            return true;
        }
        public bool IsEnabled { get; set; }
        public override void Draw(TimeTracker gameTime)
        {
            if (IsEnabled)
            {
                for (int i = 0; i < m_sprs.Count; i++)
                {
                    m_sprs[i].Draw(gameTime);
                }
            }
        }

        public override void Wake()
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                // Setting Awake on each body makes Farseer simulate bodies that had gone to sleep.
                m_objs[i].GetGeom().Awake = true;
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                // Sprites keep following their bodies even after the animal is disabled.
                m_sprs[i].Position = m_objs[i].Position;
                m_sprs[i].Rotation = m_objs[i].Rotation;
            }

            // Bodies are disabled here rather than in the collision handler, which runs inside the
            // physics step; this repeats every frame while IsEnabled is false.
            if (!IsEnabled)
            {
                for (int i = 0; i < m_objs.Count; i++)
                {
                    m_objs[i].Enabled = false;
                }
            }
        }
    }
}
