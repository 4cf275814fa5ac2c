/*
 * Checks the game's physics and win rules by running one Scene at a time, frame by frame, through
 * Step. Each level is written to a temporary file by Play.WriteLevel as a walled box with one
 * chosen cell code and, optionally, objects placed by type. A test lets the figure settle, holds
 * Space for a set number of frames, and then checks the win flag, fuel, failure, the player body's
 * static flag or a prop's speed. Private fields are read through Play.Field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlayObjects;
using Renderer;
using Xunit;

namespace BlowMeUp.Tests
{
    /// <summary>
    /// The class joins the "game" collection, so it shares the single GameFixture game and the
    /// static managers, and it never runs alongside the other test classes.
    /// </summary>
    [Collection("game")]
    public class PlayTests
    {
        // A 7 x 10 box: the floor's top is at 544, so a standing figure's core sits near 516.
        static Scene Level(string name, int cellX, int cellY, byte code)
        {
            // The outer ring of cells is wall, cell (cellX, cellY) gets the code and every other
            // cell is 0. The player is type 0 at (192, 500). Level("goalAbove.lev", 3, 5, 2), for
            // example, puts code 2 at column 3, row 5.
            string path = Play.WriteLevel(name, 7, 10, (x, y) => x == cellX && y == cellY ? code : (byte)0, 0, new Vector2(192, 500));
            // The keyboard drives index 0, so setting this before the Scene is built makes Step's
            // keys reach the player.
            ControlManager.ActiveMenuIndex = 0;
            return new Scene(path, 1);
        }

        public static void Step(Scene scene, params Keys[] keys)
        {
            // ControlManager has to be updated before HandleInput so that this frame's keys are
            // seen. Pressed and held are told apart by comparing successive updates. The four
            // default gamepad states give keyboard-only input.
            ControlManager.Update(new KeyboardState(keys), new MouseState(), new GamePadState[4]);
            scene.HandleInput(Play.Tick);
            scene.Update(Play.Tick);
            scene.Draw(Play.Tick);
            SceneRenderer.Render();
        }

        [Fact]
        public void AChargedLaunchUpIntoTheGoalWinsAndUsesFuel()
        {
            Scene scene = Level("goalAbove.lev", 3, 5, 2);
            // Sixty frames is one second at the 1/60 s tick, enough for the figure to drop from y
            // 500 and settle.
            for (int i = 0; i < 60; i++)
            {
                Step(scene);
            }
            float standing = scene.GetPlayer().Position.Y;
            Assert.InRange(standing, 500, 530);
            Assert.False(scene.Won);

            // Space is held for 50 frames, about 0.83 s, and the test expects more than 70 fuel to
            // be used.
            for (int i = 0; i < 50; i++)
            {
                Step(scene, Keys.Space);
            }
            Assert.True(scene.GetPlayer().FuelUsed > 70);
            // The loop runs at most 1.5 s of frames and stops early once the scene reports a win.
            for (int i = 0; i < 90 && !scene.Won; i++)
            {
                Step(scene);
            }
            Assert.True(scene.Won);
        }

        [Fact]
        public void OutOfFuelTheFigureComesToRestAndFails()
        {
            ControlManager.ActiveMenuIndex = 0;
            // This test uses the first level listed in the save data rather than a level written
            // by the test.
            Scene scene = new Scene(SaveManager.LevelData[0].LevelName, 1);
            Player player = scene.GetPlayer();
            // Space is held until at least 1500 fuel is used, giving up after 300 frames (5 s).
            for (int i = 0; i < 300 && player.FuelUsed < 1500; i++)
            {
                Step(scene, Keys.Space);
            }
            // The loop waits up to another 5 s for the player's private m_bHasFailed flag.
            for (int i = 0; i < 300 && !Play.Field<bool>(player, "m_bHasFailed"); i++)
            {
                Step(scene);
            }
            Assert.True(Play.Field<bool>(player, "m_bHasFailed"));
            Assert.False(scene.Won);
        }

        [Fact]
        public void ASpikePopsThePlayer()
        {
            Scene scene = Level("spike.lev", 3, 8, 3);
            for (int i = 0; i < 60; i++)
            {
                Step(scene);
            }
            // Landing on code 3 leaves the player's physics body static, which is how this test
            // detects the pop.
            Assert.True(scene.GetPlayer().GetPhysicsObj().Static);
            Assert.False(scene.Won);
        }

        [Fact]
        public void AGoalIsASensorThatNeverPushes()
        {
            // Row 8 is the last row above the wall row 9. The code-2 cell sits where the figure
            // comes to rest, so it must win while staying in the same 500 to 530 band as on plain
            // floor.
            Scene scene = Level("goalBelow.lev", 3, 8, 2);
            for (int i = 0; i < 60; i++)
            {
                Step(scene);
            }
            Assert.True(scene.Won);
            Assert.InRange(scene.GetPlayer().Position.Y, 500, 530);
        }

        [Fact]
        public void ABlastBlowsUpTheLastFarmAnimalAndThatWins()
        {
            // No cells are set. A type 5 object starts 64 px to the right of the player, at the
            // same height.
            string path = Play.WriteLevel("chicken.lev", 7, 10, (x, y) => 0, 0, new Vector2(192, 500), (5, new Vector2(256, 500)));
            ControlManager.ActiveMenuIndex = 0;
            Scene scene = new Scene(path, 1);
            for (int i = 0; i < 60; i++)
            {
                Step(scene);
            }
            Assert.False(scene.Won);
            for (int i = 0; i < 50; i++)
            {
                Step(scene, Keys.Space);
            }
            for (int i = 0; i < 5; i++)
            {
                Step(scene);
            }
            Assert.True(scene.Won);
        }

        [Fact]
        public void ABarrelSetOffByTheBlastPushesAPropOutOfReachOnce()
        {
            // The box is 14 cells wide. A type 0 object is placed at x 262 and a type 1 box prop
            // at x 452, for which WriteLevel writes one extra byte.
            string path = Play.WriteLevel("barrel.lev", 14, 10, (x, y) => 0, 0, new Vector2(192, 500),
                (0, new Vector2(262, 500)), (1, new Vector2(452, 500)));
            ControlManager.ActiveMenuIndex = 0;
            Scene scene = new Scene(path, 1);
            // Index 1 is taken as the prop, the second object written.
            var objects = Play.Field<System.Collections.Generic.List<GenSceneObject>>(scene, "m_objects");
            // The prop's physics geometry supplies the LinearVelocity and Mass checked below.
            var prop = Play.Field<PhysicsHandler.PhysicalRepresentation>(objects[1], "m_obj").GetGeom();
            for (int i = 0; i < 60; i++)
            {
                Step(scene);
            }
            for (int i = 0; i < 50; i++)
            {
                // Space is held together with A for 50 frames. The next frame keeps A but releases
                // Space.
                Step(scene, Keys.Space, Keys.A);
            }
            Step(scene, Keys.A);
            float speed = 0;
            // The peak speed over 10 frames is recorded rather than the last value.
            for (int i = 0; i < 10; i++)
            {
                Step(scene);
                speed = System.Math.Max(speed, prop.LinearVelocity.Length());
            }
            // The expected speed is an impulse of 600, divided by 100, divided by the prop's mass.
            // A mass of 2 gives 3, so the test accepts 2.4 to 3.6. A second push would go past
            // this range.
            float push = 600 / 100f / prop.Mass;
            Assert.InRange(speed, push * 0.8f, push * 1.2f);
        }
    }
}
