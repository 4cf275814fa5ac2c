/*
 * Builds a four-part ragdoll in which part 0 is joined to parts 1 to 3 by revolute joints and soft
 * angle joints. Sprites and bodies share indexes, so Update copies each body's position and
 * rotation onto the sprite with the same index. Clearing IsEnabled hides the doll in Draw and
 * turns off every body on each Update.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics.Joints;

namespace PlayObjects{
    public class Doll : GenSceneObject
    {
        /// <summary>
        /// Index-matched to m_sprs; both lists must keep the same length and order or Update pairs
        /// the wrong parts.
        /// </summary>
        List<PhysicalRepresentation> m_objs;
        List<SpriteInstance> m_sprs;
        List<RevoluteJoint> m_joints;
        List<AngleJoint> m_angleJoints;
        SpriteImage m_particle;
        public bool IsEnabled {get; set;}

        public Doll(Vector2 pos)
        {
            IsEnabled = true;

            m_sprs = new List<SpriteInstance>();
            m_sprs.Add(TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(694, 166, 57, 96), pos, 400f));
            m_sprs.Add(TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(690, 100, 65, 64), pos, 403f));
            m_sprs.Add(TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(659, 173, 34, 40), pos, 399f));
            m_sprs.Add(TextureContainer.GetSprite(
                "images/spritesheet1",
                new Rectangle(659, 217, 34, 40), pos, 398f));

            m_objs = new List<PhysicalRepresentation>();
            // Each body is sized at 80 percent of its sprite's SurfaceScale and placed at an
            // offset from pos: (0, -65) for part 1, and (-30, -20) and (30, -20) for parts 2 and
            // 3.
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(
                pos, m_sprs[0].SurfaceScale * .8f, PhysicsObjectManager.WallCollisionGroup(), true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(
                pos + new Vector2(0,-65), m_sprs[1].SurfaceScale * .8f, PhysicsObjectManager.WallCollisionGroup(), true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(
                pos + (new Vector2(-30,-20)), m_sprs[2].SurfaceScale * .8f, PhysicsObjectManager.WallCollisionGroup(), true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(
                pos + (new Vector2(30,-20)), m_sprs[3].SurfaceScale * .8f, PhysicsObjectManager.WallCollisionGroup(), true));


            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].GetGeom().IgnoreGravity = true;
                // Mass is divided by 1.4, so a body of mass 2 ends near 1.43.
                m_objs[i].Mass /= 1.4f;
                m_objs[i].RotationalDrag = .7f;
            }

            m_joints = new List<RevoluteJoint>();
            // The point passed for parts 2 and 3 is shifted 15 units back toward part 0, halfway
            // along their 30-unit sideways offset.
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[1].Position - new Vector2(0, 0)));
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[2].Position + new Vector2(15, 0)));
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[3].Position - new Vector2(15, 0)));

            m_angleJoints = new List<AngleJoint>();
            // Runs from 1 to the joint count, adding one angle joint for each of parts 1 to 3, so
            // it relies on there being one revolute joint per extra part.
            for (int i = 1; i <= m_joints.Count; i++)
            {
               m_angleJoints.Add(m_objs[0].AngleAttach(m_objs[i]));
               m_angleJoints.Last().Softness = .996f;
            }

        }

        #region Doll Functions
        /// <summary>
        /// Flips every part's X velocity when v.X is positive, otherwise its Y velocity: v = (1, 0)
        /// turns (3, -2) into (-3, -2), while v = (0, 5) turns it into (3, 2).
        /// </summary>
        public void ReverseVel(Vector2 v)
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                if (v.X > 0)
                {
                    m_objs[i].Velocity = new Vector2(-m_objs[i].Velocity.X, m_objs[i].Velocity.Y);
                }
                else
                {
                    m_objs[i].Velocity = new Vector2(m_objs[i].Velocity.X, -m_objs[i].Velocity.Y);
                }
            }
        }
        #endregion


        #region Physics Functions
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
        #endregion

        #region SceneObjectFunctions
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
                m_objs[i].GetGeom().Awake = true;
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Sprites are synced before the enabled check, so a disabled doll's sprites still
            // follow its bodies.
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Position = m_objs[i].Position;
                m_sprs[i].Rotation = m_objs[i].Rotation;
            }


            if (!IsEnabled)
            {
                for (int i = 0; i < m_objs.Count; i++)
                {
                    m_objs[i].Enabled = false;
                }
            }
                
        }
        #endregion
    }
}
