/*
 * A four-piece jointed figure shown at a fixed offset from the camera. Piece 0 is static and moved
 * by hand. Pieces 1 to 3 hang from it on revolute joints with very soft angle joints, so they
 * swing as it drifts. Update eases piece 0 toward a random target near camera + m_offset and picks
 * a new target after arrival or every 2 seconds. Draw copies each body's position and rotation
 * onto the sprite with the same index, then draws a note card pinned to piece 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PhysicsHandler;
using Renderer;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace Screens
{
    public class DollObj
    {
        List<SpriteInstance> m_sprs;
        List<PhysicalRepresentation> m_objs;
        List<RevoluteJoint> m_joints;
        List<AngleJoint> m_angleJoints;

        SpriteInstance m_notes;

        int m_impulseTimer;
        Vector2 goalPos;
        float goalAng;

        Vector2 m_relativeObjPos;
        Vector2 m_relativeGoal;

        Vector2 m_offset;

        public DollObj(Vector2 pos, int notex, int notey, bool isHuman)
        {
            m_impulseTimer = 0;
            m_sprs = new List<SpriteInstance>();

            String sprName = "images/bigGal";
            // isHuman only chooses between the two sprite sheets; the layout rectangles are
            // shared.
            if (!isHuman)
            {
                sprName = "images/bigPigGal";
            }
            m_sprs.Add(TextureContainer.GetSprite(sprName, new Rectangle(306, 0, 313, 549),
                pos,
                4700));
            m_sprs.Add(TextureContainer.GetSprite(sprName, new Rectangle(0, 0, 282, 292),
                pos,
                4701));
            m_sprs.Add(TextureContainer.GetSprite(sprName, new Rectangle(11, 509, 184, 217),
                pos,
                4677));
            m_sprs.Add(TextureContainer.GetSprite(sprName, new Rectangle(7, 290, 187, 216),
                pos,
                4677));

            // notex and notey choose a 291x244 cell: notex 2, notey 1 reads from (582, 244).
            m_notes = TextureContainer.GetSprite("images/dollNotes", new Rectangle(notex * 291, notey * 244, 291, 244),
                pos,
                4702);
            m_notes.Origin = new Vector2(250, 70);

            m_objs = new List<PhysicalRepresentation>();
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, m_sprs[0].SurfaceScale * 0.8f,
                PhysicsObjectManager.PlayerCollisionGroup()
                , true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos - new Vector2(0, 370), m_sprs[1].SurfaceScale * 0.8f,
                PhysicsObjectManager.PlayerCollisionGroup(), true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(-187, -130), m_sprs[2].SurfaceScale * 0.8f,
                PhysicsObjectManager.PlayerCollisionGroup(), true));
            m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos + new Vector2(187, -130), m_sprs[3].SurfaceScale * 0.8f,
                PhysicsObjectManager.PlayerCollisionGroup(), true));

            // With no collision categories and no gravity, the pieces move only through their
            // joints; mass is cut to 1%.
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_objs[i].CollidesWith = 0;
                m_objs[i].CollisionCategory = 0;
                m_objs[i].GetGeom().IgnoreGravity = true;
                m_objs[i].Mass *= 0.01f;
            }

            m_joints = new List<RevoluteJoint>();
            // Anchor points are offsets from piece 0's position, joining piece 1 above it and
            // pieces 2 and 3 to the sides.
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[1], m_objs[0].Position - new Vector2(0, 260)));
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[2], m_objs[0].Position + new Vector2(-113, -221)));
            m_joints.Add(m_objs[0].RevoluteAttach(m_objs[3], m_objs[0].Position + new Vector2(113, -221)));


            m_angleJoints = new List<AngleJoint>();


            // i runs 1 to 3, so every revolute-joined piece also gets an angle joint to piece 0;
            // softness 0.999 leaves the angle almost free.
            for (int i = 1; i <= m_joints.Count; i++)
            {
                m_angleJoints.Add(
                m_objs[0].AngleAttach(m_objs[i]));
                m_angleJoints.Last().Softness = 0.999f;
            }
            // Made static after the joints exist; from here on its position is set directly in
            // Update.
            m_objs[0].Static = true;

            goalAng = 0;

            m_offset = new Vector2(-100, 290);

            // Targets are kept relative to camera + m_offset, so the figure stays in the same
            // screen area as the camera moves.
            m_relativeGoal = new Vector2(RandomGen.GetRand(-40, 40), RandomGen.GetRand(-60, 60));
            goalPos = SceneRenderer.GetCameraPosition() + m_offset + m_relativeGoal;
            // The body position is turned into the same relative frame and re-anchored to the
            // camera every Update.
            m_relativeObjPos = m_objs[0].Position - (SceneRenderer.GetCameraPosition() + m_offset);
        }

        public void Update(TimeTracker gameTime)
        {
            // Inside 20 units the piece counts as arrived. Speed is 100 units per second, or 500
            // when more than 150 away: at 200 away and 1/60 s it moves about 8.3.
            if ((m_relativeGoal - m_relativeObjPos).Length() > 20)
            {
                float speed = 1;
                if ((m_relativeGoal - m_relativeObjPos).Length() > 150)
                {
                    speed = 5;
                }
                m_relativeObjPos += (gameTime.FractionOfSecond * Vector2.Normalize(m_relativeGoal - m_relativeObjPos) * speed * 100);
                m_objs[0].Position = SceneRenderer.GetCameraPosition() + m_offset + m_relativeObjPos;
                // Rotation eases toward goalAng at 0.5 rad per second only while moving, with a
                // 0.04 rad tolerance to stop jitter.
                if (Math.Abs(m_objs[0].Rotation - goalAng) > 0.04f)
                {
                    m_objs[0].Rotation += gameTime.FractionOfSecond * 0.5f * Math.Sign(goalAng - m_objs[0].Rotation);
                }
            }
            else
            {
                // On arrival the timer is set to 2000, so the increment below pushes it past 2000
                // and a new target is picked in the same frame.
                m_impulseTimer = 2000;
            }
            m_impulseTimer += gameTime.ElapsedMilli;
            if (m_impulseTimer > 2000)
            {
                goalAng = RandomGen.GetRand(-0.15f, 0.15f);
                m_relativeGoal = new Vector2(RandomGen.GetRand(-40, 40), RandomGen.GetRand(-60, 60));
                goalPos = SceneRenderer.GetCameraPosition() + m_offset + m_relativeGoal;
                m_impulseTimer = 0;
            }
            for (int i = 0; i < m_objs.Count; i++)
            {
                // All bodies are kept awake each frame so the joints keep being solved while piece
                // 0 is moved by hand.
                m_objs[i].GetGeom().Awake = true;
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_objs.Count; i++)
            {
                m_sprs[i].Position = m_objs[i].Position;
                m_sprs[i].Rotation = m_objs[i].Rotation;
            }
            m_notes.Position = m_sprs[1].Position;
            // The note card follows piece 1 with a fixed tilt of 0.2 rad.
            m_notes.Rotation = m_sprs[1].Rotation - 0.2f;
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Draw(gameTime);
            }
            m_notes.Draw(gameTime);
        }
    }
}
