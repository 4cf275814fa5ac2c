/*
 * Implements a static sensor pad that flips the velocity of wall-group bodies and the player when
 * they move toward its facing direction, and plays a throttled bounce sound. The constructor turns
 * a quarter-turn count into the facing vector and registers CollisionResponse with the physics
 * object. CollisionResponse does the reversing and starts a 200 ms sound cooldown, which Update
 * counts down. Update also keeps the sprite aligned with the physics body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;

namespace PlayObjects
{
    //Red metallic pad that deflects projectiles in their opposite direction.
    public class BouncePad : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr;
        /// <summary>
        /// Unit facing vector; only its larger-magnitude axis and that axis's sign decide whether a
        /// body bounces.
        /// </summary>
        Vector2 m_collisionDir;

        Scene m_scene;

        SoundEffect m_Boing;
        /// <summary>
        /// Milliseconds left before the bounce sound may play again; the sound plays only when this
        /// is zero or below.
        /// </summary>
        int m_iBoingTimer;

        public BouncePad(Vector2 pos, int angle, Scene scene)
        {
            m_Boing = SoundManager.GetSoundEffect("sfx/bounce");

            // angle counts quarter turns: 0 gives (0, 1), 1 gives (-1, 0), 2 gives (0, -1) and 3
            // gives (1, 0), apart from float rounding in the near-zero component.
            Vector2 dir = new Vector2((float)-Math.Sin(angle * MathHelper.PiOver2), (float)Math.Cos(angle * MathHelper.PiOver2));
            m_iBoingTimer = 0;

            m_scene = scene;

            m_collisionDir = dir;

            m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(109, 618, 163, 43), pos, 190 + RandomGen.GetRand(0.0f, 1.0f));

            // The physics shape is 90% of the sprite's surface size; as a static sensor it reports
            // overlaps without pushing bodies itself.
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_spr.SurfaceScale * 0.9f, PhysicsObjectManager.WallCollisionGroup(), true);

            m_spr.Rotation = angle * MathHelper.PiOver2;
            m_obj.Rotation = angle * MathHelper.PiOver2;
            m_obj.Static = true;
            m_obj.Sensor = true;
            m_obj.SetCollisionHandler(CollisionResponse);
        }

        // Checks collision against body.
        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b;
        }

        // Pads always maintain a collision geometry.
        public override void Wake()
        {
        }

        public bool CollisionResponse(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.CollisionCategories == PhysicsObjectManager.WallCollisionGroup())
            {
                //wall reverses velocity.
                if (Math.Abs(m_collisionDir.X) > Math.Abs(m_collisionDir.Y))
                {
                    // Bounces only bodies whose X velocity has the same sign as the facing. For
                    // example, facing (-1, 0) with X velocity -3 gives -1 == -1, so X becomes 3. A
                    // body with zero X velocity has sign 0 and is left alone.
                    if (Math.Sign(fixtureB.Body.LinearVelocity.X) == Math.Sign(m_collisionDir.X))
                    {
                        // Volume grows with speed: speed is scaled by 100 and reaches full volume
                        // at 200, so a body moving at 1 unit gives 0.5.
                        float vol = Math.Min(1.0f, (fixtureB.Body.LinearVelocity.Length() * 100) / 200.0f);

                        GenSceneObject obj = m_scene.GetGenSceneObject(fixtureB.Body);
                        if (obj is FarmAnimal)
                        {
                            ((FarmAnimal)obj).ReverseVel(new Vector2(1, 0));
                        }
                        else
                        {
                            fixtureB.Body.LinearVelocity = new Vector2(-fixtureB.Body.LinearVelocity.X, fixtureB.Body.LinearVelocity.Y);
                        }

                        if (m_iBoingTimer <= 0)
                        {
                            m_iBoingTimer = 200;

                            // Body position is scaled by 100 before it is compared with the player
                            // position; attenuation is linear and reaches silence at 700 or more
                            // away.
                            float dist = 1.0f - Math.Min(1, (fixtureB.Body.Position * 100 - m_scene.GetPlayer().Position).Length() / 700);

                            SoundManager.AddSoundToPlay(m_Boing, vol * dist * 2.0f, RandomGen.GetRand(-0.3f, 0.3f), 0);
                        }
                    }
                }
                else
                {
                    if (Math.Sign(fixtureB.Body.LinearVelocity.Y) == Math.Sign(m_collisionDir.Y))
                    {
                        float vol = Math.Min(1.0f, (fixtureB.Body.LinearVelocity.Length() * 100) / 200.0f);

                        GenSceneObject obj = m_scene.GetGenSceneObject(fixtureB.Body);
                        if (obj is FarmAnimal)
                        {
                            ((FarmAnimal)obj).ReverseVel(new Vector2(0, 1));
                        }
                        else
                        {
                            fixtureB.Body.LinearVelocity = new Vector2(fixtureB.Body.LinearVelocity.X, -fixtureB.Body.LinearVelocity.Y);
                        }

                        if (m_iBoingTimer <= 0)
                        {
                            m_iBoingTimer = 200;

                            float dist = 1.0f - Math.Min(1, (fixtureB.Body.Position * 100 - m_scene.GetPlayer().Position).Length() / 700);

                            SoundManager.AddSoundToPlay(m_Boing, vol * dist * 2.0f, RandomGen.GetRand(-0.3f, 0.3f), 0);
                        }
                    }
                }

                // Returning false from the callback tells the physics engine to ignore this
                // contact.
                return false;
            }
            else if (fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup())
            {
                Vector2 playerVel = m_scene.GetPlayer().GetPhysicsObj().Velocity;

                // The dominant axis of m_collisionDir decides, as for walls above.
                if (Math.Abs(m_collisionDir.X) > Math.Abs(m_collisionDir.Y))
                {
                    if (Math.Sign(m_collisionDir.X) == Math.Sign(playerVel.X))
                    {
                        // The player receives the full facing vector rather than an axis mask, and
                        // its bounce sound ignores both distance and speed.
                        m_scene.GetPlayer().ReverseVel(m_collisionDir);

                        if (m_iBoingTimer <= 0)
                        {
                            m_iBoingTimer = 200;
                            SoundManager.AddSoundToPlay(m_Boing, 2.0f, RandomGen.GetRand(-0.3f, 0.3f), 0);
                        }
                    }
                }
                else
                {
                    if (Math.Sign(m_collisionDir.Y) == Math.Sign(playerVel.Y))
                    {
                        m_scene.GetPlayer().ReverseVel(m_collisionDir);

                        if (m_iBoingTimer <= 0)
                        {
                            m_iBoingTimer = 200;
                            SoundManager.AddSoundToPlay(m_Boing, 2.0f, RandomGen.GetRand(-0.3f, 0.3f), 0);
                        }
                    }
                }
            }

            return true;
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);
        }

        public override void Update(TimeTracker gameTime)
        {
            m_spr.Position = m_obj.Position;
            m_spr.Rotation = m_obj.Rotation;

            // Counting stops once the timer drops below zero, so it never runs far negative.
            if (m_iBoingTimer >= 0)
            {
                m_iBoingTimer -= gameTime.ElapsedMilli;
            }
        }
    }
}
