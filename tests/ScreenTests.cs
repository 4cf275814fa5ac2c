/*
 * Tests the screen stack in ScreenStorage and ControlManager's pressed and held input. Frames are
 * driven by Play.Frame, which updates input, screens, sound and particles and then draws and
 * renders at a fixed 1/60 s. Recorder screens count their inputs, updates and draws and log every
 * string handed to them on regaining focus, which shows what the screens beneath the top still
 * run. Most tests first clear the stack, because the fixture's game state carries over between
 * tests.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Screens;
using Xunit;

namespace BlowMeUp.Tests
{
    [Collection("game")]
    public class ScreenTests
    {
        [Fact]
        public void StartShowsSplashThenTitleThenFirstLevelWithItsTip()
        {
            // FirstScreen is whatever the fixture's first RunOneFrame left on top.
            Assert.IsType<SplashScreen>(GameFixture.FirstScreen);
            Play.ClearScreens();
            Play.ResetSave();
            // Index -1 means no controller has claimed the menus yet. Pressing Enter on the title
            // sets it to 0.
            ControlManager.ActiveMenuIndex = -1;
            new SplashScreen();
            // At 1/60 s a frame, 3.5 s is 210 frames.
            Play.Seconds(3.5f);
            Assert.IsType<GameScreen>(ScreenStorage.Top);

            Play.Press(Keys.Enter);
            Assert.Equal(0, ControlManager.ActiveMenuIndex);
            Play.Seconds(4.5f);
            Assert.IsType<TipScreen>(ScreenStorage.Top);
        }

        [Fact]
        public void PopHandsItsTextToTheNewTopAndOnlyTheTopTakesInput()
        {
            Play.ClearScreens();
            var below = new Recorder();
            var top = new Recorder();
            // Constructing a screen puts it on the stack, so top is the last Recorder built. After
            // one frame only top has taken input, and below was not updated either.
            Play.Frame();
            Assert.Equal(1, top.Inputs);
            Assert.Equal(0, below.Inputs);
            Assert.Equal(0, below.Updates);

            // Popping with "7" hands "7" to below. Popping a fresh Recorder with no argument then
            // hands below an empty string.
            ScreenStorage.PopScreen("7");
            new Recorder();
            ScreenStorage.PopScreen();
            Assert.Equal(new[] { "7", "" }, below.Regained);
            Assert.Same(below, ScreenStorage.Top);
        }

        [Fact]
        public void OverlaysKeepTheScreenBelowDrawnAndOnlyATipKeepsItUpdating()
        {
            Play.ClearScreens();
            var below = new Recorder();
            // CreditScreen covers below, which is still drawn but not updated.
            new CreditScreen();
            Play.Frame();
            Assert.Equal(1, below.Draws);
            Assert.Equal(0, below.Updates);

            ScreenStorage.PopScreen();
            // This TipScreen keeps below both drawn and updated, but below still takes no input.
            new TipScreen(0, 0, true, true);
            Play.Frame();
            Assert.Equal(2, below.Draws);
            Assert.Equal(1, below.Updates);
            Assert.Equal(0, below.Inputs);
        }

        [Fact]
        public void PressedIsOnlyTheFirstFrameWhileHeldLasts()
        {
            // For index 0, Space counts as both an activate press and a held A button. Index -1
            // gets nothing.
            ControlManager.Update(new KeyboardState(Keys.Space), new MouseState(), new GamePadState[4]);
            Assert.True(ControlManager.PressedActivate(0));
            Assert.True(ControlManager.HoldingButton(0, Buttons.A));
            Assert.False(ControlManager.PressedActivate(-1));
            // The second frame with Space still down is held but not pressed.
            ControlManager.Update(new KeyboardState(Keys.Space), new MouseState(), new GamePadState[4]);
            Assert.False(ControlManager.PressedActivate(0));
            Assert.True(ControlManager.HoldingButton(0, Buttons.A));
            Assert.False(ControlManager.PressedStart(0));
            // An empty keyboard state releases the button.
            ControlManager.Update(new KeyboardState(), new MouseState(), new GamePadState[4]);
            Assert.False(ControlManager.HoldingButton(0, Buttons.A));
        }

        [Fact]
        public void PauseMenuWrapsItsSelectionAndRunsTheChosenEntry()
        {
            Play.ClearScreens();
            var game = new Recorder();
            new PauseMenu(0);
            // Two Ups from the first entry wrap round to the entry that opens CreditScreen. Escape
            // closes the credits, and two Downs then lead to the entry that returns to the game
            // with an empty string.
            Play.Press(Keys.Up);
            Play.Press(Keys.Up);
            Play.Press(Keys.Enter);
            Assert.IsType<CreditScreen>(ScreenStorage.Top);
            Play.Press(Keys.Escape);
            Play.Press(Keys.Down);
            Play.Press(Keys.Down);
            Play.Press(Keys.Enter);
            Assert.Equal(new[] { "" }, game.Regained);
            Assert.Same(game, ScreenStorage.Top);
        }
    }
}
