/*
 * Builds a ragdoll character from several physics bodies, each paired with a sprite, in one of
 * three layouts chosen by PLAYER_TYPE. The player charges an aura that drains fuel from an
 * AmmoMeter. When the charge is released, the main body is launched, a short-lived sensor circle
 * is spawned that pushes nearby loose wall-category bodies, and a PERSON loses health and can shed
 * parts. Update copies body transforms onto sprites and ages the effects. Draw renders the body,
 * face, arrows, control hint and the fail banner. m_objs, m_sprs and m_startPos are parallel
 * lists, and DecomposeBody removes entries from all three together so that index i always means
 * the same part.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;


using Renderer;
using MathTools;
using PhysicsHandler;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
namespace PlayObjects
{
    /// <summary>
    /// Bodies are attached to one hub body at index 0, and that hub is the one launched, tracked
    /// and tested for speed. Health only falls for PERSON, and only PERSON can lose parts.
    /// </summary>
    public class Player
    {

        /// <summary>
        /// Holds the spawn position of each attached body, index-aligned with m_objs, so that Reset
        /// can put the parts back.
        /// </summary>
        private List<Vector2> m_startPos;
        private bool m_bIsCharging;
        /// <summary>
        /// The aura's WidthScale is the charge amount. It sets the arrow length, the fuel drained,
        /// the explosion radius (half) and power (double), the launch impulse and a PERSON's health
        /// loss.
        /// </summary>
        SpriteInstance m_aura;
        SpriteInstance m_arrow;
        /// <summary>
        /// A shorter, translucent copy of the arrow that previews the aim direction while the stick
        /// is tilted and no charge is held.
        /// </summary>
        SpriteInstance m_arrowFaded;
        AmmoMeter m_meter;
        List<ExplosionEffect> m_splodes;
    
        /// <summary>
        /// Index 0 is the hub body. Every other entry is jointed to it, and m_sprs[i] draws
        /// m_objs[i].
        /// </summary>
        List<PhysicalRepresentation> m_objs;
        List<SpriteInstance> m_sprs;
        List<Blood> m_blood;
        /// <summary>
        /// Joint k pins body k+1 to the hub. m_angleJoints[k] pairs with it, and both lists shrink
        /// together when a part is torn off.
        /// </summary>
        List<RevoluteJoint> m_joints;
        List<AngleJoint> m_angleJoints;
        Scene m_scene;
    
        PhysicalRepresentation m_explodeObj;
        /// <summary>
        /// Set on the first Update that sees an enabled sensor, so that the sensor survives exactly
        /// one Update and is disabled on the next one.
        /// </summary>
        bool m_bToCleanExplode;
        float m_explodePow;
        /// <summary>
        /// Bodies already passed to RegisterExplosion, so each body is reported only once.
        /// </summary>
        List<Body> m_appliedExplosions;
        string m_failText;
        SpriteImage m_particle;
        SpriteImage m_particleBacon;
        /// <summary>
        /// Millisecond accumulator for the win-state particle emitter, which spawns one particle
        /// per 30 ms.
        /// </summary>
        int m_iTimer;
        bool m_bHasFailed;

        /// <summary>
        /// Starts at 100. Pop sets it to 0. For DOLL, a value of 0 or less hides the body, blocks
        /// input and allows the fail banner.
        /// </summary>
        float m_fHealth;
        /// <summary>
        /// Parts torn off by DecomposeBody. They stay in the simulation, and Update and Draw still
        /// follow them through the index-aligned m_disconnectedSpr.
        /// </summary>
        List<PhysicalRepresentation> m_disconnected;
        List<SpriteInstance> m_disconnectedSpr;

        /// <summary>
        /// Milliseconds spent stalled with an empty meter (or as a popped doll). The fail banner
        /// appears after 1500.
        /// </summary>
        int m_iDeadTimer;
        /// <summary>
        /// Latched charge state used while the meter has bombs, flipped by each fresh button press.
        /// </summary>
        private bool m_bIsBombCharging;
        /// <summary>
        /// Direction of the aura's oscillation between 60 and 500 while charging in bomb mode.
        /// </summary>
        private bool m_bIsGrowingAura = true;

        List<SoundEffect> m_shortSplosions;


        List<SoundEffect> m_midSplosions;

        SpriteInstance m_failBack;
        PLAYER_TYPE m_type;

        /// <summary>
        /// Face sprites that replace sprite 1 of a PERSON while it moves. Pupils are stored in
        /// pairs: type k uses entries 2k and 2k+1.
        /// </summary>
        List<SpriteInstance> m_faces;
        List<SpriteInstance> m_pupils;

        SpriteInstance m_controls;

        int m_PupilTimer;
        /// <summary>
        /// Countdown in milliseconds that decides when the moving face shows. Draw holds it at 500
        /// during motion and lets it run out after motion stops.
        /// </summary>
        int m_iResetTimer;


        /// <summary>
        /// Builds the sprites and physics parts for the given type, then records their start
        /// positions and creates the aiming, aura, meter and effect objects. pos is the hub
        /// position, and level is only passed on to the AmmoMeter.
        /// </summary>
        public Player(Vector2 pos, Scene s, PLAYER_TYPE type, int level)
        {
            m_controls = TextureContainer.GetSprite("images/controls", SceneRenderer.GetCameraPosition() + new Vector2(200, 200), 1499);

            m_type = type;
            // Backing panel for the fail message. It is drawn at depth 9999, just under the text
            // drawn at 10000.
            m_failBack = TextureContainer.GetSprite("images/whitesquare", new Vector2(), 9999);
            m_failBack.SurfaceScale = new Vector2(600, 100);
            m_failBack.Alpha = .8f;

            m_shortSplosions = new List<SoundEffect>();
            m_shortSplosions.Add(SoundManager.GetSoundEffect("sfx/explode"));
            m_shortSplosions.Add(SoundManager.GetSoundEffect("sfx/fireball1"));

            m_fHealth = 100;
            m_bHasFailed = false;
            m_failText = "Out of Fuel, Press Back to Restart";
            m_iTimer = 0;
            m_particle = TextureContainer.GetImage("images/spritesheet1", new Rectangle(205, 120, 38, 38));
            m_particleBacon = TextureContainer.GetImage("images/spritesheet1", new Rectangle(882, 353, 78, 34));
            m_scene = s;

            // Must run before the loops below, because it is what creates m_objs and m_sprs.
            GenerateTypeData(m_type, pos);
            
            m_disconnected = new List<PhysicalRepresentation>();
            m_disconnectedSpr = new List<SpriteInstance>();

            for (int i = 0; i < m_objs.Count; i++)
            {
                // Gives the first fixture of every part the same collision group value, 2.
                m_objs[i].GetFixtures()[0].CollisionGroup = 2;
            }

            // Start positions are captured after construction, so they match the offsets laid out
            // in GenerateTypeData.
            m_startPos = new List<Vector2>();
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_startPos.Add(m_objs[i].Position);
            }


            m_bIsCharging = false;
            m_arrow = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(960, 12, 50, 422), pos, 301);
            m_arrow.Color = Color.Black;
            m_arrowFaded = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(960, 12, 50, 422), pos, 301);
            // The preview arrow is cropped to 100 units tall and pivots about the middle of its
            // left edge (origin 0,50). This keeps it a fixed short length, unlike the charging
            // arrow, whose height tracks the charge.
            m_arrowFaded.GetSpriteImage().Height = 100;
            m_arrowFaded.SurfaceScale = new Vector2(m_arrowFaded.SurfaceScale.X, 100);
            m_arrowFaded.Alpha = 0.3f;
            m_arrowFaded.Origin = new Vector2(0, 50);

            m_aura = TextureContainer.GetSprite("images/aura", pos, 300);
            // The meter is created with 1500 as its first argument. HandleInput drains it through
            // ConsumeAmmo.
            m_meter = new AmmoMeter(1500, m_scene, 0, level);
    
            m_splodes = new List<ExplosionEffect>();
            m_blood = new List<Blood>();
                  
            m_explodeObj = null;
            m_bToCleanExplode = false;
            m_appliedExplosions = new List<Body>();

            m_iDeadTimer = 0;
        }

        public int FuelUsed
        {
            get
            {
                // Truncates the meter's fractional AmmoUsed toward zero.
                return (int)m_meter.AmmoUsed;
            }
        }

        /// <summary>
        /// Marks every attached body awake so the physics step moves it again. Detached parts are
        /// not included.
        /// </summary>
        public void Wake()
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].GetGeom().Awake = true;
            }
        }


        /// <summary>
        /// Creates the faces and pupils lists (filled only for PERSON), then the sprites, bodies
        /// and joints for the type. Each body is sized at 80% of its sprite's surface size and is
        /// placed at a fixed offset from pos. Each non-hub body is pinned to the hub with a
        /// revolute joint at an anchor point and kept near its rest angle by a soft angle joint.
        /// </summary>
        public void GenerateTypeData(PLAYER_TYPE type, Vector2 pos)
        {
            m_faces = new List<SpriteInstance>();
            m_pupils = new List<SpriteInstance>();
            if(type == PLAYER_TYPE.PERSON)
            {
                m_sprs = new List<SpriteInstance>();
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(140, 160, 47, 38), pos, 400));

                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(131, 112, 59, 45), pos, 401));

                // Depths 388 to 401 set the draw order of the parts.
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(142, 199, 18, 31), pos, 389));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(167, 199, 18, 31), pos, 388));

                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(110, 164, 26, 21), pos, 391));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(110, 187, 26, 21), pos, 392));

                m_objs = new List<PhysicalRepresentation>();
                // The hub sits at pos. The part at index 1 sits 30 units above it, and that sprite
                // later carries the face.
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos - new Vector2(0, 30 ), m_sprs[1].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-10, 15), m_sprs[2].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(10, 15), m_sprs[3].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-25, -5), m_sprs[4].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(25, -5), m_sprs[5].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));

                // PERSON parts keep 80% of their default mass. PIG parts keep 60%.
                for (int i = 0; i < m_objs.Count; i++)
                {
                    m_objs[i].Mass *= 0.8f;
                }

                m_joints = new List<RevoluteJoint>();
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position));
                // The two lower parts pivot 15 units above their own centres, and the two side
                // parts pivot 14 units toward the hub.
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position - new Vector2(0, 15)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[3].Position - new Vector2(0, 15)));

                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[4], m_objs[4].Position + new Vector2(14, 0)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[5], m_objs[5].Position - new Vector2(14, 0)));

                m_angleJoints = new List<AngleJoint>();
                // Runs from 1 to m_joints.Count, so angle joint k is created for body k+1 and
                // matches revolute joint k-1's body... more precisely, it stays index-aligned with
                // m_joints: entry k-1 of each list concerns body k.
                for (int i = 1; i <= m_joints.Count; i++)
                {
                    m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
                    m_angleJoints.Last().Softness = 0.9f;
                }

                m_faces.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(529, 439, 59, 45), pos, 400));
                m_faces.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(588, 439, 59, 45), pos, 400));
                m_faces.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(647, 439, 59, 45), pos, 400));
                m_pupils.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(514, 455, 4, 4), pos, 400));
                m_pupils.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(514, 455, 4, 4), pos, 400));

                m_pupils.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(513, 463, 5, 5), pos, 400));
                m_pupils.Add(TextureContainer.GetSprite("images/spritesheet1",new Rectangle(513, 463, 5, 5), pos, 400));


                // Widens each pupil sprite by 30%.
                for(int i = 0; i < m_pupils.Count; i++)
                {
                    m_pupils[i].WidthScale*= 1.3f;
                }
            }
            if(type == PLAYER_TYPE.PIG)
            {
                m_sprs = new List<SpriteInstance>();
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(837, 14, 95, 69), pos, 400));

                // The PIG part at index 1 sits 50 units left of the hub and is pinned 10 units
                // right of its own centre.
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(882, 87, 21, 13), pos, 403));

                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(846, 85, 26, 32), pos, 401));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(846, 85, 26, 32), pos, 402));

                m_objs = new List<PhysicalRepresentation>();
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-50, 0 ), m_sprs[1].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-20, 25), m_sprs[2].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(12, 25), m_sprs[3].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                
                for (int i = 0; i < m_objs.Count; i++)
                {
                    m_objs[i].Mass *= 0.6f;
                }

                m_joints = new List<RevoluteJoint>();
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position + new Vector2(10, 0)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position - new Vector2(0, 15)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[3].Position - new Vector2(0, 15)));


                m_angleJoints = new List<AngleJoint>();
                for (int i = 1; i <= m_joints.Count; i++)
                {
                    m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
                    m_angleJoints.Last().Softness = 0.9f;
                }
            }

            if(type == PLAYER_TYPE.DOLL)
            {
                m_sprs = new List<SpriteInstance>();
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(694, 166, 57, 96), pos, 400));

                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(690, 100, 65, 64), pos, 403));

                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(659, 173, 34, 40), pos, 399));
                m_sprs.Add(TextureContainer.GetSprite("images/spritesheet1", new Rectangle(659, 217, 34, 40), pos, 398));

                m_objs = new List<PhysicalRepresentation>();
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale*0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(0, -65), m_sprs[1].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-30,-20), m_sprs[2].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(30, -20), m_sprs[3].SurfaceScale * 0.8f, PhysicsObjectManager.PlayerCollisionGroup(), true));
                
                
                // DOLL parts ignore world gravity, and Update applies a weak gravity of their own.
                // They also get a quarter of their mass and a rotational drag of 0.7.
                for (int i = 0; i < m_objs.Count; i++)
                {
                    m_objs[i].GetGeom().IgnoreGravity = true;
                    m_objs[i].Mass /= 4;
                    m_objs[i].RotationalDrag = .7f;
                }

                m_joints = new List<RevoluteJoint>();
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position - new Vector2(0,0)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position + new Vector2(15, 0)));
                m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[3].Position - new Vector2(15, 0)));

                m_angleJoints = new List<AngleJoint>();
                for (int i = 1; i <= m_joints.Count; i++)
                {
                    m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
                    // A softness closer to 1 than the other types' 0.9 gives the doll's limbs a
                    // looser angular hold.
                    m_angleJoints.Last().Softness = 0.996f;
                }
            }
        }

        public int NumBombs { get; set; }

        /// <summary>
        /// Disables the current explosion sensor if there is one and clears the pending-clean flag.
        /// It is safe to call when no sensor exists. The reference is kept until the next sensor
        /// replaces it.
        /// </summary>
        public void CleanExplodeObj()
        {
            if (m_explodeObj != null)
            {
                m_explodeObj.Enabled = false;
            }
            m_bToCleanExplode = false;

        
        }

        /// <summary>
        /// Replaces any previous sensor with a new circle of the given radius, truncated to int, at
        /// pos. The circle is a sensor that ignores gravity, and its contacts run through
        /// CollisionResponseSplosion with the stored power. It also plays one of the short
        /// explosion sounds picked at random.
        /// </summary>
        public void GenerateExplodeObj(Vector2 pos, float radius, float pow)
        {
            m_explodePow = pow;
            CleanExplodeObj();
            // pow is stored before this point because the collision handler reads m_explodePow
            // whenever the sensor touches something.
            m_explodeObj = PhysicsObjectManager.CreatePhysicalRepresentation((int)radius, pos, PhysicsObjectManager.ExplodeCollisionGroup(), true);
            m_explodeObj.Sensor = true;
            m_explodeObj.GetGeom().IgnoreGravity = true;
            m_explodeObj.SetCollisionHandler(CollisionResponseSplosion);

            SoundManager.AddSoundToPlay(m_shortSplosions[RandomGen.GetRandInt(0, m_shortSplosions.Count)], 0.7f, RandomGen.GetRand(-.3f,.3f), 0);

        }

        /// <summary>
        /// Runs for contacts of the explosion sensor. Non-static bodies whose category is exactly
        /// the wall category get an impulse along the line from the sensor centre of power/100. For
        /// example, a charge width of 200 gives power 400 and an impulse of 4. Returning false
        /// drops contacts with player-category fixtures. Every other contact is kept.
        /// </summary>
        public bool CollisionResponseSplosion(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.CollisionCategories == PhysicsObjectManager.WallCollisionGroup() && !fixtureB.Body.IsStatic)
            {
                Vector2 dir = Vector2.Normalize(fixtureB.Body.Position - fixtureA.Body.Position);
                fixtureB.Body.ApplyLinearImpulse(m_explodePow * dir / 100.0f, fixtureB.Body.WorldCenter);            
            }
            if(fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles one frame. It adds doll gravity, runs the win fade and particles, syncs sprite
        /// transforms to bodies, ages the explosion effects and blood, and steps the explosion
        /// sensor's two-Update lifetime.
        /// </summary>
        public void Update(TimeTracker gameTime)
        {

            if (m_type == PLAYER_TYPE.DOLL)
            {
                for (int i = 0; i < m_objs.Count; i++)
                {
                    // Doll gravity is 1% of the world gravity, scaled by frame time, applied to
                    // each attached part.
                    m_objs[i].ApplyImpulse(.01f * PhysicsObjectManager.Gravity * gameTime.FractionOfSecond);
                }
            }
            bool bStatic = false;
            if (WinState)
            {
                for (int i = 0; i < m_sprs.Count; i++)
                {
                     // Alpha falls by 0.5 per second, so a fully opaque sprite is gone after 2
                     // seconds. Once any sprite reaches 0, every attached body is made static.
                     m_sprs[i].Alpha -= gameTime.FractionOfSecond/2.0f;
                     if(m_sprs[i].Alpha < 0)
                     {
                         m_sprs[i].Alpha = 0;
                     }
                     if(m_sprs[i].Alpha == 0)
                     {
                         bStatic = true;
                     }
                }
                if(bStatic)
                {
                    for (int i = 0; i < m_objs.Count; i++)
                    {
                        m_objs[i].Static = true;
                    }
                }
                m_iTimer += gameTime.ElapsedMilli;
                // Spawns one particle per full 30 ms, at a random point inside sprite 0's
                // rectangle. For example, a 100 ms total gives three particles (100 to 70, 40, 10)
                // and carries 10 ms forward.
                while (m_iTimer > 30)
                {
                    m_iTimer -= 30;
                    ParticleManager.GetParticle().Initialize(m_particle, new Vector2(RandomGen.GetRand(m_sprs[0].Position.X - m_sprs[0].SurfaceScale.X / 2, m_sprs[0].Position.X + m_sprs[0].SurfaceScale.X / 2),
                        RandomGen.GetRand(m_sprs[0].Position.Y -m_sprs[0].SurfaceScale.Y/2, m_sprs[0].Position.Y + m_sprs[0].SurfaceScale.Y/2)), m_sprs[0].Depth + RandomGen.GetRand(1,5), 1200, new Vector2(0, -100), true, Color.White, Color.White, 1, 50);
                }
            }

            // Relies on m_sprs and m_objs having the same length, which DecomposeBody keeps by
            // removing from both at the same index.
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Position = m_objs[i].Position;
                m_sprs[i].Rotation = m_objs[i].Rotation;
            }

            for (int i = 0; i < m_disconnectedSpr.Count; i++)
            {
                m_disconnectedSpr[i].Position = m_disconnected[i].Position;
                m_disconnectedSpr[i].Rotation = m_disconnected[i].Rotation;
            }

            m_aura.Position = m_sprs[0].Position;
            m_arrow.Position = m_sprs[0].Position;
        

            // Walks backwards so that RemoveAt does not skip the next element.
            for (int i = m_splodes.Count - 1; i >= 0; i--)
            {
                m_splodes[i].Update(gameTime);

                if (!m_splodes[i].IsActive)
                {
                    m_splodes.RemoveAt(i);
                }
            }



            m_meter.Update(gameTime);
            for (int i = m_blood.Count - 1; i >= 0; i--)
            {
                m_blood[i].Update(gameTime);
                // Blood drops are discarded once the scene reports that they hit something.
                if (m_scene.IsBloodCollision(m_blood[i].Position))
                {
                    m_blood.RemoveAt(i);
                }
            }
            // First Update after a sensor is created: it only marks the sensor for cleanup,
            // leaving it alive for this step. The following Update disables it.
            if (m_explodeObj != null && m_explodeObj.Enabled && !m_bToCleanExplode)
            {
                m_bToCleanExplode = true;

                return;
            }
            if (m_bToCleanExplode)
            {
                CleanExplodeObj();
            }

        }

        /// <summary>
        /// The hub sprite's position, which the previous Update copied from the hub body.
        /// </summary>
        public Vector2 Position
        {
            get
            {
                return m_sprs[0].Position;
            }
        }

        public PhysicalRepresentation GetPhysicsObj()
        {
            return m_objs[0];
        }


        /// <summary>
        /// Only the magnitudes of v's components matter. Each component of every part's velocity is
        /// scaled by 1 - 2|v|. For example, with v = (0.5, 1) and velocity (10, -20), the result is
        /// (0, 20): x is stopped and y is reversed.
        /// </summary>
        public void ReverseVel(Vector2 v)
        {
            v = -new Vector2(Math.Abs(v.X), Math.Abs(v.Y));
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].Velocity += 2 * v * m_objs[i].Velocity;
            }
        }

        /// <summary>
        /// Returns true the first time a body is seen and false afterwards, so each body is handled
        /// once.
        /// </summary>
        public bool RegisterExplosion(Body b)
        {
            if (m_appliedExplosions.Contains(b))
            {
                return false;
            }
            m_appliedExplosions.Add(b);
            return true;
        }

        /// <summary>
        /// For PERSON, health first falls by the impulse length over 100 (an impulse of length 3000
        /// costs 30) and parts may break off. The impulse is then divided by 100 and shared equally
        /// among the attached parts.
        /// </summary>
        public void ApplyImpulse(Vector2 v)
        {   
            if(m_type == PLAYER_TYPE.PERSON)
            {
                m_fHealth -= v.Length() / 100;
                DecomposeBody();
            }
            Vector2 impv = v / 100;
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].GetGeom().ApplyLinearImpulse(impv / m_objs.Count);           
            }
        }

        /// <summary>
        /// Four health stages (below 70, 50, 30 and 10) each tear off one part if enough joints
        /// remain (at least 5, 4, 3 and 2). The stages are checked in turn within one call, so a
        /// big hit can cascade. For example, health 25 with 5 joints detaches three parts. Joint i
        /// holds body i+1, so the joint, angle joint, body, sprite and start position are removed
        /// at matching indices. The index is never 0, so body 1 (the face part) stays attached.
        /// </summary>
        public void DecomposeBody()
        {
            if(m_fHealth < 70 && m_joints.Count >= 5)
            {
                int i = RandomGen.GetRandInt(1, m_joints.Count);
                m_joints[i].Enabled = false;
                m_angleJoints[i].Enabled = false;

                m_joints.RemoveAt(i);
                m_angleJoints.RemoveAt(i);

                // A detached part collides with every category and loses its collision handler.
                m_objs[i + 1].CollisionCategory = Category.All;
                m_objs[i + 1].SetCollisionHandler(null);
                m_disconnected.Add(m_objs[i + 1]);
                m_disconnectedSpr.Add(m_sprs[i + 1]);
                m_objs.RemoveAt(i + 1);
                m_sprs.RemoveAt(i + 1);
                m_startPos.RemoveAt(i + 1);
            }
            if(m_fHealth < 50 && m_joints.Count >= 4)
            {
                int i = RandomGen.GetRandInt(1, m_joints.Count);
                m_joints[i].Enabled = false;
                m_angleJoints[i].Enabled = false;
                m_joints.RemoveAt(i);
                m_angleJoints.RemoveAt(i);

                m_objs[i + 1].CollisionCategory = Category.All;
                m_objs[i + 1].SetCollisionHandler(null);
                m_disconnected.Add(m_objs[i + 1]);
                m_disconnectedSpr.Add(m_sprs[i + 1]);
                m_objs.RemoveAt(i + 1);
                m_sprs.RemoveAt(i + 1);
                m_startPos.RemoveAt(i + 1);
            }
            if (m_fHealth < 30 && m_joints.Count >= 3)
            {
                int i = RandomGen.GetRandInt(1, m_joints.Count);
                m_joints[i].Enabled = false;
                m_angleJoints[i].Enabled = false;
                m_joints.RemoveAt(i);
                m_angleJoints.RemoveAt(i);

                m_objs[i + 1].CollisionCategory = Category.All;
                m_objs[i + 1].SetCollisionHandler(null);
                m_disconnected.Add(m_objs[i + 1]);
                m_disconnectedSpr.Add(m_sprs[i + 1]);
                m_objs.RemoveAt(i + 1);
                m_sprs.RemoveAt(i + 1);
                m_startPos.RemoveAt(i + 1);
            }

            if (m_fHealth < 10 && m_joints.Count >= 2)
            {
                // The last stage always takes joint 1 rather than a random one.
                int i = 1;
                m_joints[i].Enabled = false;
                m_angleJoints[i].Enabled = false;
                m_joints.RemoveAt(i);
                m_angleJoints.RemoveAt(i);

                m_objs[i+1].CollisionCategory = Category.All;
                m_objs[i + 1].SetCollisionHandler(null);
                m_disconnected.Add(m_objs[i + 1]);
                m_disconnectedSpr.Add(m_sprs[i + 1]);
                m_objs.RemoveAt(i + 1);
                m_sprs.RemoveAt(i + 1);
                m_startPos.RemoveAt(i + 1);
            }


        }

        /// <summary>
        /// Set from outside. While true, Update fades the body and emits particles, and Draw hides
        /// the charge visuals, the control hint and the fail banner.
        /// </summary>
        public bool WinState
        {
            get;
            set;
        }

        /// <summary>
        /// Kills the player instantly by setting health to 0, replacing the fail text and freezing
        /// the attached parts as static. A static hub passes Draw's stall test, and a DOLL with no
        /// health counts as failed even with fuel left.
        /// </summary>
        public void Pop()
        {
            m_fHealth = 0;
            m_failText = "Got Popped!, Press Back to Restart";
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].Static = true;
            }
        }
        /// <summary>
        /// Places pupil pair pupilType on sprite 1 using the offsets (-14,-6) and (16,-6), rotated
        /// with the sprite. The pupils are drawn just above sprite 1's depth with its alpha. Type 0
        /// is additionally shifted 3 units along the sprite's rotated x-axis. Type 1 gets no shift.
        /// </summary>
        public void SetPupils(int pupilType)
        {
            m_pupils[pupilType * 2].Alpha = m_sprs[1].Alpha;
            m_pupils[pupilType * 2 + 1].Alpha = m_sprs[1].Alpha;
            m_pupils[pupilType * 2].Depth = m_sprs[1].Depth + .01f;
            m_pupils[pupilType * 2 + 1].Depth = m_sprs[1].Depth +.01f;
            Vector2 loc = new Vector2(-14, -6);

            m_pupils[pupilType*2].Position = m_sprs[1].Position + VectorTools.Rotate(loc, m_sprs[1].Rotation);
            loc = new Vector2(16, -6);
            m_pupils[pupilType*2+1].Position = m_sprs[1].Position + VectorTools.Rotate(loc, m_sprs[1].Rotation);

            for (int i = 0; i < 2; i++)
            {
                Vector2 shift;
                if (pupilType == 0)
                {

                    // Wraps the pupil timer back into 0 to 5500 ms.
                    if (m_PupilTimer > 5500)
                        m_PupilTimer -= 5500;

                    shift = VectorTools.Rotate(new Vector2(1, 0), m_sprs[1].Rotation) * 3;
                }
                else
                {
                    shift = new Vector2();
                }
                m_pupils[pupilType * 2 + i].Position += shift;
            }
        
        }

        /// <summary>
        /// Draws the meter, the body or its face variant, the loose parts, the charge or preview
        /// arrows, effects and blood, the control hint, and the fail banner once the player has
        /// been stalled with no fuel.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
           
            m_meter.Draw(gameTime);


            // A DOLL with no health is not drawn, though its detached parts still are.
            if (m_type != PLAYER_TYPE.DOLL || m_fHealth > 0)
            {
                for (int i = 0; i < m_sprs.Count; i++)
                {
                    if (m_type == PLAYER_TYPE.PERSON && i == 1)
                    {
                        int iFace = 0;
                        int iPupil = 0;
                        // Trace of the face timer while moving: it is set to 700, counts down, and
                        // is held at 500 once it drops below that, so the face shows after about
                        // 200 ms of motion. If motion stops while the timer is above 500, it is
                        // zeroed. Otherwise it runs down from 500, so the face lingers up to 500
                        // ms.
                        m_iResetTimer -= gameTime.ElapsedMilli;
                        bool bMoving = IsMoving;
                        if (bMoving && m_iResetTimer <= 0)
                        {
                            m_iResetTimer = 700;
                        }
                        else if (bMoving && m_iResetTimer < 500)
                        {
                            m_iResetTimer = 500;
                        }
                        else if (!bMoving && m_iResetTimer > 500)
                        {
                            m_iResetTimer = 0;
                        }
                        if (m_iResetTimer > 0 && m_iResetTimer <= 500)
                        {
                            // A face sprite is picked again every frame it shows. The face then
                            // replaces sprite 1 instead of being drawn over it.
                            iFace = RandomGen.GetRandInt(1, 3);
                            iPupil = 1;
                        }

                        if (iPupil == 1)
                        {
                            m_faces[iFace].Depth = m_sprs[i].Depth;
                            m_faces[iFace].Position = m_sprs[i].Position;
                            m_faces[iFace].Rotation = m_sprs[i].Rotation;
                            m_faces[iFace].Alpha = m_sprs[i].Alpha;
                            m_faces[iFace].Draw(gameTime);

                            m_PupilTimer += gameTime.ElapsedMilli;
                            SetPupils(iPupil);
                            m_pupils[iPupil * 2].Draw(gameTime);
                            m_pupils[iPupil * 2 + 1].Draw(gameTime);

                        }
                        else
                        {
                            m_sprs[i].Draw(gameTime);
                        }
                    }
                    else
                    {
                        m_sprs[i].Draw(gameTime);
                    }

                }
            }
            for (int i = 0; i < m_disconnectedSpr.Count; i++)
            {
                m_disconnectedSpr[i].Draw(gameTime);
            }
            if (m_bIsCharging && !WinState)
            {
                m_aura.Draw(gameTime);
                m_arrow.Draw(gameTime);
            }

            // The preview arrow only appears when no explosion effect is playing, the player is
            // neither charging nor won, and the stick is tilted past 0.3.
            if (m_splodes.Count == 0)
            {
                if (!WinState && !m_bIsCharging)
                {
                    Vector2 v = ControlManager.LeftStick(ControlManager.ActiveMenuIndex);
                    if (v.Length() > 0.3f)
                    {
                        m_arrowFaded.Rotation = ChargeAngle();
                        m_arrowFaded.Position = m_objs[0].Position;
                        m_arrowFaded.Draw(gameTime);
                    }
                }
            }
            for (int i = 0; i < m_splodes.Count; i++)
            {

                m_splodes[i].Draw(gameTime);
            }

            for (int i = 0; i < m_blood.Count; i++)
            {
                m_blood[i].Draw(gameTime);
            }

            if (!m_meter.IsEmpty && !WinState)
            {
                // Dividing by zoom keeps the hint the same size on screen. Its position is the
                // camera position plus 40% of the screen dimensions in world units, less half its
                // own size.
                m_controls.WidthScale = 300 / SceneRenderer.GetCameraZoom();

                m_controls.Position = SceneRenderer.GetCameraPosition() + SceneRenderer.GetScreenDim() * .8f/2.0f / SceneRenderer.GetCameraZoom() - m_controls.SurfaceScale/2.0f;
                m_controls.Draw(gameTime);
            }


            if (m_meter.IsEmpty || (m_type == PLAYER_TYPE.DOLL && m_fHealth <= 0))
            {
                // Once failed, the hub may reach a speed of 50 before the banner resets. Before
                // that, it must stay under 10 (or be static). This keeps a slowly rolling body
                // from flickering the message.
                if (!WinState && ((m_bHasFailed && m_objs[0].Velocity.Length() < 50) || m_objs[0].Velocity.Length() < 10 || m_objs[0].Static))
                {
                    m_iDeadTimer += gameTime.ElapsedMilli;
                    if (m_iDeadTimer > 1500)
                    {
                        m_bHasFailed = true;
                        // The panel is scaled by the inverse zoom so it covers the same screen
                        // area at any zoom, centred on the camera.
                        m_failBack.SurfaceScale = new Vector2(620, 100) / SceneRenderer.GetCameraZoom();
                        m_failBack.Position = SceneRenderer.GetCameraPosition();
                        m_failBack.Draw(gameTime);
                        SceneRenderer.DrawStringCentered(fonts.Main, m_failText, SceneRenderer.GetCameraPosition(), Color.Black, 10000);
                    }
                }
                else
                {
                    // Any movement or refuel resets the stall timer and clears the failed state,
                    // so the banner has to wait a full 1500 ms again.
                    m_iDeadTimer = 0;
                    m_bHasFailed = false;
                }
            }
            else
            {
                m_iDeadTimer = 0;
                m_bHasFailed = false;
            }

        }

        public bool IsCharging
        {
            get
            {
                return m_bIsCharging;
            }
        }

        public bool IsMoving
        {
            get
            {
                // Moving means the hub's speed is at least 40. Draw uses this to choose the face.
                return m_objs[0].Velocity.Length() >= 40;
            }
        }

        /// <summary>
        /// While the meter has bombs, each fresh press flips a latched state, so the first press
        /// starts the charge and the next releases it. Without bombs, the charge lasts only while a
        /// face or shoulder button, a trigger, or the left mouse button is held.
        /// </summary>
        public bool IsHoldingChargeButton()
        {
            if(m_meter.NumBombs > 0)
            {
                if (IsPressedChargeButton())
                    m_bIsBombCharging = !m_bIsBombCharging;
                return m_bIsBombCharging;
            }
            else
                return ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                    ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.B) ||
                    ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.X) ||
                    ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.Y) ||
                    ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.RightShoulder) ||
                     ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder) ||
                    ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.RightTrigger) || ControlManager.HoldingButton(ControlManager.ActiveMenuIndex, Buttons.LeftTrigger) ||
                    ControlManager.HoldingLeftClick();
        }

        public bool IsPressedChargeButton()
        {
            return ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.X) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.Y) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightShoulder) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder) ||
                   ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightTrigger) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftTrigger) ||

                   ControlManager.PressedLeftClick();
        }

        /// <summary>
        /// The stick's Y is negated to move from stick-up-positive to screen-down-positive
        /// coordinates. A quarter turn is then added to VectorTools' angle for the arrow sprites'
        /// rotation.
        /// </summary>
        public float ChargeAngle()
        {
            Vector2 v = ControlManager.LeftStick(ControlManager.ActiveMenuIndex);
            v.Y = -v.Y;

            return MathHelper.PiOver2 + VectorTools.GetAngleFromVector(v);

        }

        /// <summary>
        /// Unit launch direction. A stick tilt under 0.2 falls back to (0,-1), straight up on
        /// screen, so a launch always has a direction.
        /// </summary>
        public Vector2 ChargeVector()
        {
            Vector2 v = ControlManager.LeftStick(ControlManager.ActiveMenuIndex);
            v.Y = -v.Y;
            if (v.Length() < 0.2f)
            {
                v = new Vector2(0, -1);
            }
            v.Normalize();
            return v;
        }

        /// <summary>
        /// While the charge is held and fuel remains, the aura grows (or, with bombs, oscillates)
        /// and the fuel drain matches the growth. When the charge ends, including when the meter
        /// empties mid-charge, the explosion and launch fire with strength equal to the aura width.
        /// A DOLL with no health ignores input.
        /// </summary>
        public void HandleInput(TimeTracker gameTime)
        {
            if (m_type != PLAYER_TYPE.DOLL || m_fHealth > 0)
            {
                if (!m_meter.IsEmpty && IsHoldingChargeButton())
                {
                    if (m_bIsCharging)
                    {
                        // Bomb mode moves the aura width 800 units per second, back and forth
                        // between 60 and 500.
                        float grad = gameTime.FractionOfSecond * 800;
                        if (m_meter.NumBombs > 0)
                        {
                            if (m_bIsGrowingAura)
                            {
                                m_aura.WidthScale += grad;
                                if (m_aura.WidthScale > 500)
                                    m_bIsGrowingAura = false;
                            }
                            else
                            {
                                m_aura.WidthScale -= grad;
                                if (m_aura.WidthScale < 60)
                                    m_bIsGrowingAura = true;
                            }

                        }
                        else
                        {
                            // Growth speeds up with size: 110 per second at width 70 and 200 per
                            // second at width 250. At 60 fps and width 70, one frame adds and
                            // drains about 1.83.
                            grad = gameTime.FractionOfSecond * 100 * (1 + (m_aura.WidthScale - 50) / 200);
                            m_aura.WidthScale += grad;
                        }
                        // The arrow is half the aura width long. Its image height is capped at 420
                        // to stay inside its 422-pixel source rectangle. The origin sits at
                        // mid-height of the left edge.
                        m_arrow.SurfaceScale = new Vector2(50, m_aura.WidthScale / 2);
                        m_arrow.GetSpriteImage().Height = Math.Min(420, m_arrow.SurfaceScale.Y);
                        m_arrow.Origin = new Vector2(0, m_arrow.SurfaceScale.Y / 2);
                        m_arrow.Rotation = ChargeAngle();
                        m_meter.ConsumeAmmo(grad);
                    }
                    else if (IsPressedChargeButton())
                    {
                        // Starting a charge sets the aura to width 70 and immediately takes 70
                        // fuel.
                        m_bIsCharging = true;
                        m_aura.WidthScale = 70;
                        m_arrow.SurfaceScale = new Vector2(50, m_aura.WidthScale / 2);
                        m_arrow.GetSpriteImage().Height = Math.Min(420, m_arrow.SurfaceScale.Y);
                        m_arrow.Origin = new Vector2(0, m_arrow.SurfaceScale.Y / 2);
                        m_arrow.Rotation = ChargeAngle();
                        m_meter.ConsumeAmmo(70);
                    }
                }
                else if (m_bIsCharging)
                {
                    if (m_type == PLAYER_TYPE.PERSON || m_type == PLAYER_TYPE.PIG)
                    {
                        // One blood drop or bacon particle is spawned per 30 units of width,
                        // clamped to 2 through 14. For example, width 200 gives 6.
                        int ibloodsplodes = Math.Max(2, Math.Min(14, (int)(m_aura.WidthScale / 30)));
                        if (m_type == PLAYER_TYPE.PERSON)
                        {
                            for (int i = 0; i < ibloodsplodes; i++)
                            {
                                m_blood.Add(new Blood(m_sprs[0].Position));
                            }
                        }
                        else
                        {
                            for (int i = 0; i < ibloodsplodes; i++)
                            {
                                float impangle = RandomGen.GetRand(0, (float)Math.PI * 2);
                                // The random angle's cosine is forced to the negative y side, so
                                // every particle starts moving upward at 500 to 700 units per
                                // second.
                                ParticleManager.GetParticle().Initialize(m_particleBacon, m_objs[0].Position, m_sprs[0].Depth -1 , 10000, RandomGen.GetRand(500,700) * new Vector2((float)Math.Sin(impangle), -(float)Math.Abs(Math.Cos(impangle))), true, Color.White, Color.White, m_particleBacon.Width, m_particleBacon.Width, false, new Vector2(0,700), RandomGen.GetRand(0, (float)Math.PI), 0, new Vector2(), true, RandomGen.GetRand(-2, 2)
                                    );
                            }                                
                        }
                        // The visual explosion size is width/50 truncated and clamped to 1 through
                        // 6. Width 200 gives 4.
                        m_splodes.Add(new ExplosionEffect(m_sprs[0].Position, (int)Math.Max(1,Math.Min(6, m_aura.WidthScale/50))));
                    }

                    m_meter.ActivateExplosion();
                    // The sensor's radius is half the width and its power is double the width. At
                    // width 200 that is radius 100, power 400, and a PERSON health loss of 10.
                    GenerateExplodeObj(m_aura.Position, m_aura.WidthScale / 2, 2 * m_aura.WidthScale);
                    if (m_type == PLAYER_TYPE.PERSON)
                    {
                        m_fHealth -= m_aura.WidthScale / 20;
                        DecomposeBody();
                    }

                    LaunchTo(ChargeVector() * m_aura.WidthScale);
                }
            }


        }

        public void AddFuel(float f)
        {
            m_meter.AddAmmo(f);
        }


        /// <summary>
        /// Returns each still-attached part to its recorded spawn position with its dynamics reset.
        /// Detached parts and removed joints are left as they are.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].ResetDynamics();
                m_objs[i].Position = m_startPos[i];
            }
        }
        /// <summary>
        /// Only the hub receives the impulse. The limbs follow through their joints. This also ends
        /// the charge.
        /// </summary>
        public void LaunchTo(Vector2 v)
        {
            m_objs[0].ApplyImpulse(v);

            m_bIsCharging = false;
        }

        /// <summary>
        /// Overwrites rather than adds to the hub's velocity, setting it to the bomb's power along
        /// the direction from the bomb to the hub.
        /// </summary>
        public void RespondExplode(Bomb b)
        {
            m_objs[0].Velocity = Vector2.Normalize(m_objs[0].Position - b.Position) * b.Power;
        
        }

        public PLAYER_TYPE GetPlayerType()
        {
            return m_type;
        }
    }
}
