/*
 * Tests trial-mode rules: starting levels are capped, play is timed before an upsell appears,
 * later levels are blocked, and PauseMenu and ScoreMenu offer a purchase. Guide.SimulateTrialMode
 * switches between trial and paid, Guide.MarketplaceShown counts marketplace openings and
 * Guide.ComposedMessage holds the last composed message. Tests that switch to paid restore trial
 * mode in finally, so that later tests in the shared collection still run as a trial.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Screens;
using Xunit;

namespace BlowMeUp.Tests
{
    [Collection("game")]
    public class TrialTests
    {
        /// <summary>
        /// Tips are pushed when a level starts. Each Enter press closes one, until something else
        /// is on top.
        /// </summary>
        static void CloseTips()
        {
            while (ScreenStorage.Top is TipScreen)
            {
                Play.Press(Keys.Enter);
            }
        }

        [Fact]
        public void ATrialStartsAtMostAtDivergence()
        {
            Play.ClearScreens();
            Play.ResetSave();
            // Levels 0 to 13 all get a score, yet a new GameScreen still starts no further than
            // Divergence. The save is reset afterwards so later tests see no progress.
            for (int i = 0; i < 14; i++)
            {
                SaveManager.SetLevelScore(i, 100);
            }
            var game = new GameScreen();
            Assert.Equal((int)LevelNames.Divergence, Play.Field<int>(game, "m_iLevel"));
            Play.ResetSave();
        }

        [Fact]
        public void EminenceUpsellsAfterTenSecondsAndLaterLevelsBlockUntilRestart()
        {
            Play.ClearScreens();
            Play.ResetSave();
            var game = new GameScreen();
            // Handing a level number as text makes the screen start that level.
            game.OnRegainFocus("" + (int)LevelNames.Eminence);
            // Up to 700 frames, about 11.7 s, closing tips before each frame. The timer is then
            // checked against 10000, the test name's ten seconds.
            for (int i = 0; i < 700 && !(ScreenStorage.Top is UpsellScreen); i++)
            {
                CloseTips();
                Play.Frame();
            }
            Assert.IsType<UpsellScreen>(ScreenStorage.Top);
            Assert.True(game.m_trialTimer > 10000);

            int shown = Guide.MarketplaceShown;
            // Enter opens the marketplace exactly once, and the game stays a trial.
            Play.Press(Keys.Enter);
            Assert.Equal(shown + 1, Guide.MarketplaceShown);
            Assert.True(Game1.IsTrial());
            // Back leaves a screen whose m_type is 1 on top. Enter followed by a second of frames
            // then returns to the same game.
            Play.Press(Keys.Back);
            Assert.Equal(1, Play.Field<int>(ScreenStorage.Top, "m_type"));
            Play.Press(Keys.Enter);
            Play.Seconds(1);
            Assert.Same(game, ScreenStorage.Top);

            // On the later Titan level, the screen on top reports m_type 2. Back replaces the game
            // with a new GameScreen at level 0.
            game.OnRegainFocus("" + (int)LevelNames.Titan);
            CloseTips();
            Play.Frame();
            Assert.Equal(2, Play.Field<int>(ScreenStorage.Top, "m_type"));
            Play.Press(Keys.Back);
            Assert.IsType<GameScreen>(ScreenStorage.Top);
            Assert.NotSame(game, ScreenStorage.Top);
            Assert.Equal(0, Play.Field<int>(ScreenStorage.Top, "m_iLevel"));
        }

        [Fact]
        public void TrialMenusOfferPurchaseWhichLeavesTheGameATrial()
        {
            Play.ClearScreens();
            var game = new Recorder();
            new PauseMenu(0);
            int shown = Guide.MarketplaceShown;
            Play.Press(Keys.Down);
            Play.Press(Keys.Enter);
            Assert.Equal(shown + 1, Guide.MarketplaceShown);
            Assert.IsType<PauseMenu>(ScreenStorage.Top);

            // A score card for level index 2 with 500 fuel. The paid test shows it as "beat level
            // 3".
            var card = new ScoreMenu(500, 1300, 1000, 830, 2);
            // Down and Enter are fed in separate updates, so each one counts as a fresh press.
            ControlManager.Update(new KeyboardState(Keys.Down), new Microsoft.Xna.Framework.Input.MouseState(), new GamePadState[4]);
            card.HandleInput(Play.Tick);
            ControlManager.Update(new KeyboardState(Keys.Enter), new Microsoft.Xna.Framework.Input.MouseState(), new GamePadState[4]);
            card.HandleInput(Play.Tick);
            Assert.Equal(shown + 2, Guide.MarketplaceShown);
            // Taking the purchase entry does not set Retry.
            Assert.False(card.Retry);
            Assert.True(Game1.IsTrial());
        }

        [Fact]
        public void PaidGameDropsPurchaseOffersGloatAndThanksInsteadOfUpselling()
        {
            Guide.SimulateTrialMode = false;
            try
            {
                Play.ClearScreens();
                var game = new Recorder();
                new PauseMenu(0);
                // With no purchase entry, Down then Enter lands on the entry that hands back
                // "Restart".
                Play.Press(Keys.Down);
                Play.Press(Keys.Enter);
                Assert.Equal(new[] { "Restart" }, game.Regained);

                new UpsellScreen(0);
                Play.Frame();
                // When the game is paid, the upsell screen reports m_type 3.
                Assert.Equal(3, Play.Field<int>(ScreenStorage.Top, "m_type"));

                var card = new ScoreMenu(500, 1300, 1000, 830, 2);
                ControlManager.Update(new KeyboardState(Keys.Down), new MouseState(), new GamePadState[4]);
                card.HandleInput(Play.Tick);
                ControlManager.Update(new KeyboardState(Keys.Enter), new MouseState(), new GamePadState[4]);
                card.HandleInput(Play.Tick);
                // The same Down and Enter now composes a message: level index 2 appears as level
                // 3, with the 500 fuel.
                Assert.Contains("beat level 3", Guide.ComposedMessage);
                Assert.Contains("using 500 fuel", Guide.ComposedMessage);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void ScoreCardDropsPurchaseWhenTheGameIsBoughtWhileItIsOpen()
        {
            ControlManager.ActiveMenuIndex = 0;
            var card = new ScoreMenu(500, 1300, 1000, 830, 2);
            Guide.SimulateTrialMode = false;
            try
            {
                // The card was built while the game was a trial. Update after the purchase drops
                // the purchase entry, so Down and Enter reach Retry.
                card.Update(Play.Tick);
                ControlManager.Update(new KeyboardState(Keys.Down), new MouseState(), new GamePadState[4]);
                card.HandleInput(Play.Tick);
                ControlManager.Update(new KeyboardState(Keys.Enter), new MouseState(), new GamePadState[4]);
                card.HandleInput(Play.Tick);
                Assert.True(card.Retry);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
