/*
 * Runs a small physics scene behind the menu: 20 randomly sized, randomly coloured boxes scattered
 * over one wide static ledge. Each frame the physics is stepped and every sprite is moved to its
 * body.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using PhysicsHandler;
using PlayObjects;

namespace Screens
{
    public class MenuScreen : Screen
    {
        List<SpriteInstance> m_sprs;
        /// <summary>
        /// Paired by index with m_sprs: body i drives sprite i in Update.
        /// </summary>
        List<PhysicalRepresentation> m_objs;

        public MenuScreen()
            : base(false, false, false)
        {
            m_sprs = new List<SpriteInstance>();
            m_objs = new List<PhysicalRepresentation>();

            for (int i = 0; i < 21; i++)
            {
                Vector2 size = new Vector2(RandomGen.GetRand(10, 20), RandomGen.GetRand(10, 20));
                // Each box has a random size and position; the last item becomes a fixed
                // 1000-by-50 static ledge at (0, 400).
                Vector2 pos = new Vector2(RandomGen.GetRand(-500, 500), RandomGen.GetRand(-500, 500));
                if (i == 20)
                {
                    pos = new Vector2(0, 400);
                    size = new Vector2(1000, 50);
                }
                m_objs.Add(PhysicsObjectManager.CreatePhysicalRepresentation(pos, size, FarseerPhysics.Dynamics.Category.All, true));
                // Each sprite gets a random depth from 0 to 1000 and is scaled 2 units larger than
                // its body on each axis; for example, a 10-by-15 body gets a 12-by-17 sprite.
                m_sprs.Add(TextureContainer.GetSprite( "images/whitesquare", pos, RandomGen.GetRand(0, 1000) ));
                m_sprs.Last().Color = new Color(RandomGen.GetRand(0, 1), RandomGen.GetRand(0, 1), RandomGen.GetRand(0,1) );
                m_sprs.Last().SurfaceScale = size + new Vector2( 2, 2 );

                if (i == 20)
                {
                    // Only the ledge is static; the 20 boxes are left dynamic.
                    m_objs.Last().Static = true;
                }
            }   
        }

        public override void Draw(TimeTracker gameTime)
        {
            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Draw(gameTime);
            }
        }

        /// <summary>
        /// Input is ignored; this screen only animates.
        /// </summary>
        public override void HandleInput(TimeTracker gameTime)
        {
           
        }

        public override void Update(TimeTracker gameTime)
        {
            // Physics is stepped before the sprite sync so that the sprites show this frame's body
            // positions.
            PhysicsObjectManager.Update( gameTime, 1 );

            for (int i = 0; i < m_sprs.Count; i++)
            {
                m_sprs[i].Position = m_objs[i].Position;
                m_sprs[i].Rotation = m_objs[i].Rotation;
            }
        }
    }
}
