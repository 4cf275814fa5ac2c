/*
 * Implements a breakable static glass block. An explosion-group contact sets a flag in the
 * collision callback, and the next Update disables the physics body, spawns four shard particles,
 * plays the glass sound and asks the scene to wake objects. Draw skips the sprite once the body is
 * disabled, so a broken tile disappears.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.Dynamics.Joints;
using Renderer;
using PhysicsHandler;
using FarseerPhysics.Dynamics;
using BlowMeUp;

namespace PlayObjects
{
    public class GlassTile : GenSceneObject
    {
        PhysicalRepresentation m_obj;

        SpriteInstance m_spr;

        // Flag to destroy object between updates instead of on collision, so that it takes one frame to animate. Just a minor correction that doesn't do anything drastic to gameplay.
        bool m_bDisableNext;

        Scene m_scene;

        public GlassTile(Vector2 pos, Scene scene)
        {
            m_scene = scene;
            // Depth is -pos.X - pos.Y, so each tile further right or down gets a lower depth
            // value.
            m_spr = TextureContainer.GetSprite("images/spritesheet1", new Rectangle(385, 594, 93, 93), pos, -pos.X - pos.Y);
            // The physics box is Tile.WIDTH square and sits in the wall collision group.
            m_obj = PhysicsObjectManager.CreatePhysicalRepresentation(pos, new Vector2(Tile.WIDTH), PhysicsObjectManager.WallCollisionGroup(), true);
            m_obj.Static = true;

            m_obj.SetCollisionHandler(CollisionResponseObj);

            m_bDisableNext = false;
        }

        // Checks collision against body.
        public override bool HasBody(Body b)
        {
            return m_obj.GetGeom() == b;
        }

        // Collision callback.
        public bool CollisionResponseObj(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            if (fixtureB.CollisionCategories == PhysicsObjectManager.ExplodeCollisionGroup())
            {
                m_bDisableNext = true;

                // False makes the physics engine ignore the contact, so the explosion is not
                // stopped by the glass.
                return false;
            }

            return true;
        }

        // Sets physics object to awake so that it can receive collision callbacks.
        public override void Wake()
        {
            // A body that is not awake may not report contacts to CollisionResponseObj.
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

            if (m_bDisableNext)
            {
                // Disabling the body removes it from collisions and makes Draw skip the sprite
                // from now on.
                m_obj.Enabled = false;

                // Four shards come from separate sprite-sheet regions, each with its own starting
                // vector and random values.
                ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/spritesheet1", new Rectangle(373, 454, 56, 55)), m_spr.Position, m_spr.Depth, 1000, new Vector2(-100, -200), true, Color.White, Color.White, 60, 120, false, new Vector2(0, 400f), RandomGen.GetRand(-1.0f, 1.0f), 0, new Vector2(), true, RandomGen.GetRand(-1.0f, 1.0f));
                ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/spritesheet1", new Rectangle(430, 456, 49, 63)), m_spr.Position, m_spr.Depth, 1000, new Vector2(100, -200), true, Color.White, Color.White, 60, 120, false, new Vector2(0, 400f), RandomGen.GetRand(-1.0f, 1.0f), 0, new Vector2(), true, RandomGen.GetRand(-1.0f, 1.0f));

                ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/spritesheet1", new Rectangle(373, 513, 59, 59)), m_spr.Position, m_spr.Depth, 1000, new Vector2(-100, 0), true, Color.White, Color.White, 60, 120, false, new Vector2(0, 400f), RandomGen.GetRand(-1.0f, 1.0f), 0, new Vector2(), true, RandomGen.GetRand(-1.0f, 1.0f));
                ParticleManager.GetParticle().Initialize(TextureContainer.GetImage("images/spritesheet1", new Rectangle(430, 518, 51, 53)), m_spr.Position, m_spr.Depth, 1000, new Vector2(100, 0), true, Color.White, Color.White, 60, 120, false, new Vector2(0, 400f), RandomGen.GetRand(-1.0f, 1.0f), 0, new Vector2(), true, RandomGen.GetRand(-1.0f, 1.0f));

                SFXPlayer.PlayGlassSound();

                // Cleared so the shards and sound happen only once.
                m_bDisableNext = false;

                // Asks the scene to wake its objects after this body has been disabled.
                m_scene.WakeObjects();
            }
        }
    }
}
