/*
 * Implements a gravity switch: a static sensor body that sets the scene's gravity to a fixed
 * direction when a fixture in the player or wall category touches it. The collision callback only
 * plays a click and raises m_bToDisable; the next Update then turns the body off. While the body
 * is off the button draws its pressed sprites, and Wake turns it back on and clears the flag.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Renderer;
using PhysicsHandler;

namespace PlayObjects{
    public class GravityButton : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr1;
        SpriteInstance m_spr2;
        SpriteInstance m_sprBack1;
        SpriteInstance m_sprBack2;
        SpriteInstance m_sprBack2Active;
        Vector2 m_gravDir;
        Scene m_scene;
        Microsoft.Xna.Framework.Audio.SoundEffect m_click;
        /// <summary>
        /// Set by a contact and cleared by Update or Wake; while it is set, further contacts still
        /// set gravity but play no click.
        /// </summary>
        bool m_bToDisable;
        
        public GravityButton(Vector2 pos, Vector2 gravityDir, int rotation, Scene scene)
        {
            m_click = SoundManager.GetSoundEffect("sfx/click2");
            m_scene = scene;
            m_gravDir = gravityDir;

            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, new Vector2(50,50), PhysicsObjectManager.WallCollisionGroup(), true);
            m_spr1 = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(448, 209, 96, 70), pos, 200f);
            m_spr2 = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(448, 279, 96, 70), pos, 200f);
            m_sprBack1 = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(562, 200, 74, 74), pos-(new Vector2(0,60)), 100f);

            m_spr1.Rotation = (rotation * MathHelper.PiOver2);
            m_spr2.Rotation = (rotation * MathHelper.PiOver2);
            // Places the back plate 60 units from the button along the rotated (0, 1) axis:
            // rotation 0 gives pos + (0, 60), and rotation 1 gives pos + (-60, 0).
            m_sprBack1.Position = m_spr1.Position + 60*new Vector2(-(float)Math.Sin(rotation * MathHelper.PiOver2),
                (float)Math.Cos(rotation * MathHelper.PiOver2));
            m_sprBack2 = TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(562, 274, 74, 74), m_sprBack1.Position, 101f);


            m_sprBack2Active= TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(562, 348, 74, 74), m_sprBack1.Position, 101f);

            m_obj.Rotation = m_spr1.Rotation;
            // The arrow plate is turned a quarter turn from the angle VectorTools derives from the
            // gravity direction, and its active twin copies that rotation.
            m_sprBack2.Rotation = MathHelper.PiOver2 + MathTools.VectorTools.GetAngleFromVector(m_gravDir);
            m_sprBack2Active.Rotation = m_sprBack2.Rotation;
            m_obj.Static = true;
            m_obj.Sensor = true;
            m_obj.SetCollisionHandler(CollisionResponse);
            m_bToDisable = false;
        }

        #region Collision
        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b;
        }

        /// <summary>
        /// A matching contact returns false and any other category returns true; the click plays
        /// once per press because the flag is checked before it is set.
        /// </summary>
        public bool CollisionResponse(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == PhysicsObjectManager.PlayerCollisionGroup() ||
                fixtureB.CollisionCategories == PhysicsObjectManager.WallCollisionGroup())
            {
                m_scene.SetGravity(m_gravDir);
                if (!m_bToDisable)
                {
                    SoundManager.AddSoundToPlay(m_click, 2f, 0f, 0);
                }
                m_bToDisable = true;
                return false;
            }
            return true;
        }
        #endregion
        
        #region SceneObjectFunctions
        public override void Wake()
        {
            m_obj.Enabled = true;
            m_bToDisable = false;
        }

        /// <summary>
        /// A disabled body marks the button as pressed, so the second sprite set is shown from the
        /// Update after the hit until Wake.
        /// </summary>
        public override void Draw(TimeTracker gameTime)
        {
            if (m_obj.Enabled)
            {
                m_spr1.Draw(gameTime);
                m_sprBack1.Draw(gameTime);
                m_sprBack2.Draw(gameTime);
            }
            else
            {
                m_spr2.Draw(gameTime);
                m_sprBack1.Draw(gameTime);
                m_sprBack2Active.Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            if (m_bToDisable)
            {
                m_obj.Enabled = false;
                m_bToDisable = false;
            }
        }

        #endregion
    }
}
