/*
 * Tests that run real levels, the save record and the level editor through one shared game state,
 * by feeding input frames and reading back what is stored. Level play goes through PlayTests.Step
 * on a Scene, while the editor tests drive Play with key presses and mouse frames. EditAndSave
 * builds one fixed level file, and two tests check it: once through SceneLoader, and once through
 * a reload and resave in the editor. The save tests call ResetSave so that scores and unlocks do
 * not carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PlayObjects;
using Renderer;
using Screens;
using Xunit;

namespace BlowMeUp.Tests
{
    /// <summary>
    /// The tests share static state (the save record, the control manager and the open screens), so
    /// they sit in one xUnit collection, which keeps them from running in parallel.
    /// </summary>
    [Collection("game")]
    public class LevelTests
    {
        [Fact]
        public void EveryListedLevelLoadsAndIsWonByALaunchAlongTheFloor()
        {
            ControlManager.ActiveMenuIndex = 0;
            foreach (LevelData level in SaveManager.LevelData)
            {
                Scene scene = new Scene(level.LevelName, 1);
                for (int i = 0; i < 40; i++)
                {
                    PlayTests.Step(scene);
                }
                // Holding Space and D for 40 frames builds the launch, and the single frame with
                // only D released Space so the launch fires.
                for (int i = 0; i < 40; i++)
                {
                    PlayTests.Step(scene, Keys.Space, Keys.D);
                }
                PlayTests.Step(scene, Keys.D);
                // The loop stops once the level is won, and 200 frames is the most a level gets to
                // finish.
                for (int i = 0; i < 200 && !scene.Won; i++)
                {
                    PlayTests.Step(scene);
                }
                // The level name is the assertion message, so a failure names the level that was
                // not won.
                Assert.True(scene.Won, level.LevelName);
            }
        }

        [Fact]
        public void AScoreUnlocksTheNextLevelAndOnlyALowerScoreReplacesIt()
        {
            Play.ResetSave();
            Assert.True(SaveManager.IsLevelUnlocked(0));
            Assert.False(SaveManager.IsLevelUnlocked(1));
            SaveManager.SetLevelScore(0, 350);
            SaveManager.SetLevelScore(3, 500);
            // A score on level 0 unlocks level 1, and a score on level 3 unlocks level 4 but not
            // level 2; this shows unlocking goes by the next index, not by order of play.
            Assert.True(SaveManager.IsLevelUnlocked(1));
            Assert.False(SaveManager.IsLevelUnlocked(2));
            Assert.True(SaveManager.IsLevelUnlocked(4));
            Assert.Equal(-1, SaveManager.GetLevelScore(2));

            // 400 is higher than the stored 350, so it is not kept, while 450 is lower than 500
            // and replaces it. InitLoad reloads first, so the asserts check what was saved.
            SaveManager.SetLevelScore(0, 400);
            SaveManager.SetLevelScore(3, 450);
            SaveManager.InitLoad();
            Assert.Equal(350, SaveManager.GetLevelScore(0));
            Assert.Equal(450, SaveManager.GetLevelScore(3));
            // The save is reset again so later tests start from a clean record.
            Play.ResetSave();
        }

        // The editor's camera sits at (0,0) with zoom 0.4, so world (320k, 320j) is the mouse at
        // (640 + 128k, 360 + 128j).
        static MouseState Mouse(int k, int j, bool left)
        {
            return new MouseState(640 + 128 * k, 360 + 128 * j, 0,
                left ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released,
                ButtonState.Released, ButtonState.Released);
        }

        static void Click(int k, int j)
        {
            // A released, pressed, released sequence gives the editor one press edge and then a
            // release at the same cell.
            Play.Frame(Mouse(k, j, false));
            Play.Frame(Mouse(k, j, true));
            Play.Frame(Mouse(k, j, false));
        }

        static void Object(Keys brush, int k, int j, params Keys[] before)
        {
            Play.Press(brush);
            foreach (Keys key in before)
            {
                Play.Press(key);
            }
            Click(k, j);
        }

        static string EditAndSave()
        {
            string path = Path.Combine(Path.GetTempPath(), "edited.lev");
            // The temp file is deleted so the editor starts a new level instead of loading an
            // earlier one.
            File.Delete(path);
            Play.ClearScreens();
            new LevelEditor(path);
            Play.Frame();
            Click(0, 0);
            Play.Press(Keys.D2);
            // Click(1, 0) is world (320, 0), which the loader test reads back as the only goal,
            // and Click(2, 0) gives the spike at (640, 0).
            Click(1, 0);
            Play.Press(Keys.D3);
            Click(2, 0);
            Play.Press(Keys.F5);
            Click(0, 1);

            // Mouse(-1, -1) is pixel (512, 232), which is world (-320, -320), the first object
            // position the loader test expects.
            Object(Keys.D4, -1, -1);
            Object(Keys.D5, -2, -1, Keys.Right, Keys.Right);
            Object(Keys.D6, -3, -1, Keys.Right);
            Object(Keys.D7, -4, -1);
            Play.Press(Keys.X);
            Object(Keys.D8, -1, 1, Keys.Right);
            Object(Keys.D9, -2, 1);
            Object(Keys.D0, -3, 1);
            Object(Keys.F1, -4, 1, Keys.Right);
            Play.Press(Keys.LeftShift, Keys.Right);
            Play.Press(Keys.OemCloseBrackets);
            Object(Keys.F2, -1, 2);
            Object(Keys.F3, -2, 2);
            Play.Press(Keys.N);
            Object(Keys.F4, -3, 2);

            // Both frames keep the mouse over world (320, 320), which the loader test reads back
            // as the player position.
            Play.Frame(Mouse(1, 1, false), Keys.K);
            Play.Frame(Mouse(1, 1, false), Keys.P);
            // The tests read the file right after this press, so Space is what writes it.
            Play.Press(Keys.Space);
            return path;
        }

        [Fact]
        public void SceneLoaderReadsBackWhatTheEditorSaved()
        {
            string path = EditAndSave();
            var level = new SceneLoader(path);

            Assert.Equal(new Vector2(11, 6) * 64, level.SceneSize);
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 320) }, level.TilePositions);
            Assert.Equal(new byte[] { 0, 1 }, level.TileTypes);
            Assert.Equal(new[] { new Vector2(320, 0) }, level.GoalPositions);
            Assert.Equal(new[] { new Vector2(640, 0) }, level.SpikePositions);
            Assert.Equal(PLAYER_TYPE.DOLL, level.PlayerType);
            Assert.Equal(new Vector2(320, 320), level.PlayerPos);
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, level.ObjectTypes);
            Assert.Equal(new Vector2(-320, -320), level.ObjectPositions[0]);
            Assert.Equal(new[] { 2, 1, 0 }, level.FacingDirections);
            Assert.Equal(1, level.GravityDirections[0].X, 3);
            Assert.Equal(0, level.GravityDirections[0].Y, 3);
            Assert.Equal(new[] { true }, level.AmmoFloating);
            Assert.Equal(new[] { new Vector2(2, 1) }, level.PlatformScales);
            Assert.Equal(new[] { new Vector2(-1280 + 64, 320) }, level.PlatformDestinations);
            Assert.Equal(new[] { 1100 }, level.PlatformTimes);
            Assert.Equal(new[] { 600 }, level.PhaseBlockTimer1);
            Assert.Equal(new[] { 1000 }, level.PhaseBlockTimer2);
            Assert.Equal(new[] { 500 }, level.PhaseBlockTimer3);
        }

        [Fact]
        public void ANewLevelWithNoTilesOrObjectsTakesTheirKeysAndSavesOneEmptyCell()
        {
            string path = Path.Combine(Path.GetTempPath(), "empty.lev");
            Play.ClearScreens();
            new LevelEditor(path);
            Play.Frame();
            foreach (Keys key in new[] { Keys.Z, Keys.V, Keys.B, Keys.OemQuestion, Keys.F1, Keys.OemOpenBrackets })
            {
                Play.Press(key);
            }
            Play.Press(Keys.LeftShift, Keys.Left);
            Play.Press(Keys.Space);

            var level = new SceneLoader(path);
            // With nothing placed, the saved size is one 64 by 64 cell and both lists come back
            // empty.
            Assert.Equal(new Vector2(64, 64), level.SceneSize);
            Assert.Empty(level.TilePositions);
            Assert.Empty(level.ObjectTypes);
        }

        [Fact]
        public void LoadingAndSavingInTheEditorKeepsEveryObjectAndItsLook()
        {
            string path = EditAndSave();
            byte[] saved = File.ReadAllBytes(path);
            Play.ClearScreens();
            var editor = new LevelEditor(path);
            var objects = Play.Field<List<SpriteInstance>>(editor, "m_objects");
            // Object 1 was placed after two Right presses and must reload with a rotation of Pi.
            Assert.Equal(MathHelper.Pi, objects[1].Rotation, 3);
            Assert.Equal(new Vector2(-32, 0), objects[7].Origin);
            Assert.Equal(objects[7].Origin, Play.Field<List<SpriteInstance>>(editor, "m_ghostsPlatforms")[0].Origin);

            Play.Frame();
            Play.Press(Keys.Space);
            // Saving the reloaded level must give the same bytes as before, and because the file
            // already existed, a .bak copy must be there too.
            Assert.Equal(saved, File.ReadAllBytes(path));
            Assert.True(File.Exists(path + ".bak"));
        }
    }
}
