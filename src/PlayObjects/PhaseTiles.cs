/*
 * Runs a static tile on a repeating timer so that it is solid only for the middle part of each
 * cycle. Update adds the frame's milliseconds to m_iTimer and wraps it by the full cycle length.
 * It enables the body while the timer is strictly between phase1 and phase1 + solidPhase, and
 * disables it otherwise.
 */
using Microsoft.Xna.Framework;
using Renderer;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics.Contacts;

namespace PlayObjects
{
    public class PhaseTiles : GenSceneObject
    {
        PhysicalRepresentation m_obj;
        SpriteInstance m_spr;
        bool m_bDisableNext;
        Scene m_scene;

        int m_firstPhaseTime;
        int m_solidPhaseTime;
        int m_secondPhaseTime;
        int m_iTimer;

        public PhaseTiles(Vector2 pos, Scene scene, int phase1, int solidPhase, int phase2 )
        {
            m_firstPhaseTime = phase1;
            m_secondPhaseTime = phase2;
            m_solidPhaseTime = solidPhase;

            m_iTimer = 0;

            m_scene = scene;
            // Depth is -pos.X - pos.Y, so tiles further along both axes get a lower depth.
            m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(477, 594, 93, 93), pos, -pos.X - pos.Y);
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, new Vector2(Tile.WIDTH), Category.All, true);
            m_obj.Static = true;
            m_bDisableNext = false;
        }

        
        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b;
        }
        public override void Wake()
        {
            m_obj.GetGeom().Awake = true;
        }

       
        public override void Draw(TimeTracker gameTime)
        {
            if (m_obj.Enabled)
            {
                m_spr.Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            m_spr.Position = m_obj.Position;
            m_spr.Rotation = m_obj.Rotation;

            m_iTimer += gameTime.ElapsedMilli;

            // Only one subtraction is made per frame. Example: phases 1000, 500 and 1000 give a
            // 2500 cycle, and a timer of 2600 wraps to 100.
            if (m_iTimer > m_firstPhaseTime + m_solidPhaseTime + m_secondPhaseTime)
            {
                m_iTimer -= m_firstPhaseTime + m_solidPhaseTime + m_secondPhaseTime;
            }

            // With those phases the tile is solid for timers 1001 to 1499 and passable elsewhere.
            if (m_iTimer > m_firstPhaseTime && m_iTimer < m_firstPhaseTime + m_solidPhaseTime)
            {
                m_obj.Enabled = true;
            }
            else
            {
                // When the tile turns from solid to passable, the scene wakes its objects so that
                // sleeping bodies that were resting on it are simulated again.
                if (m_obj.Enabled)
                {
                    m_scene.WakeObjects();
                }

                m_obj.Enabled = false;
            }
            
        }
            
        
    }
}
