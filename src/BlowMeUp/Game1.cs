/*
 * Sets up the window and the shared services once the graphics device exists. Each frame it then
 * advances input, screens, sound, music and particles in that order. Drawing has screens and
 * particles queue their sprites before SceneRenderer.Render draws and clears the queue. A static
 * instance lets ExitGame close the game from anywhere, and the Guide helpers turn a player index
 * of -1 into player one.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Renderer;
using Screens;
using MusicPlayer;

namespace BlowMeUp
{
    /// <summary>
    /// The game: a 1280x720 window that drives the screen stack, input, sound, music and
    /// particles each frame and draws through SceneRenderer. Started with the word "editor" it
    /// opens the level editor's list, with "menu" the menu backdrop, else the splash screen.
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Set by the constructor so that the static ExitGame can reach the running game.
        /// </summary>
        static Game1 m_instance;
        GraphicsDeviceManager m_graphics;
        TimeTracker m_time;
        string m_start;

        public Game1(string[] args)
        {
            m_instance = this;
            // Only the first argument is read; with none given, neither test in LoadContent
            // matches and the splash screen opens.
            m_start = args.Length > 0 ? args[0] : "";
            m_graphics = new GraphicsDeviceManager(this);
            m_graphics.PreferredBackBufferWidth = 1280;
            m_graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = Path.Combine(AppContext.BaseDirectory, "Content");
            IsMouseVisible = true;
            m_time = new TimeTracker();
        }

        protected override void LoadContent()
        {
            // Every service is set up here before the first screen is constructed below.
            TextureContainer.Initialize(GraphicsDevice, Content.RootDirectory);
            SoundManager.Initialize(Content.RootDirectory);
            SceneRenderer.Initialize(GraphicsDevice);
            fonts.Load(Content);
            SaveManager.InitLoad();
            SFXPlayer.Init();

            if (m_start == "editor")
            {
                new LevelEditorSelector();
            }
            else if (m_start == "menu")
            {
                new MenuScreen();
            }
            else
            {
                new SplashScreen();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            m_time.Update(gameTime);
            // Input is polled before ScreenStorage.Update so that screens see this frame's
            // presses; reversing the order would delay every press by a frame.
            ControlManager.Update();
            ScreenStorage.Update(m_time);
            SFXPlayer.Update(m_time);
            SoundManager.Update(m_time);
            Mp3MusicPlayer.Update();
            ParticleManager.Update(m_time);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Screens and particles only queue here, and Render then draws and empties the queue,
            // so particles are queued after screens but still sort by depth.
            ScreenStorage.Draw(m_time);
            ParticleManager.Draw(m_time);
            SceneRenderer.Render();
            base.Draw(gameTime);
        }

        public static bool IsTrial()
        {
            return Guide.IsTrialMode;
        }

        public static void ShowPurchaseScreen(int player)
        {
            // Math.Max turns -1 (no controller chosen yet) into index 0.
            Guide.ShowMarketplace((PlayerIndex)Math.Max(0, player));
        }

        public static bool CanSendMessageToFriend()
        {
            return Guide.CanComposeMessage;
        }

        public static void SendMessageToFriend(string text)
        {
            // ActiveMenuIndex is -1 until input is detected, and Math.Max maps that to player one.
            Guide.ShowComposeMessage((PlayerIndex)Math.Max(0, ControlManager.ActiveMenuIndex), text);
        }

        public static void ExitGame()
        {
            m_instance.Exit();
        }
    }
}
