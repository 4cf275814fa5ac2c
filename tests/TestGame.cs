using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BlowMeUp.Tests
{
    /// <summary>
    /// One real Game1 (under Xvfb) for the whole run: its first frame loads the content and
    /// pushes the first screen; tests then drive frames the way Game1.Update and Draw do.
    /// </summary>
    public class GameFixture
    {
        public static Game1 Game;
        public static Screen FirstScreen;

        public GameFixture()
        {
            if (Game == null)
            {
                Environment.CurrentDirectory = AppContext.BaseDirectory;
                // The run keeps its saves in a store of its own, so a player's progress survives it.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
                Game = new Game1(new string[0]);
                Game.RunOneFrame();
                FirstScreen = ScreenStorage.Top;
            }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    public static class Play
    {
        /// <summary>The frame Game1 hands on: MonoGame's fixed step of 1/60 s.</summary>
        public static readonly TimeTracker Tick = GameStep();

        static TimeTracker GameStep()
        {
            TimeTracker tick = new TimeTracker();
            tick.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60)));
            return tick;
        }

        public static void Frame(params Keys[] keys)
        {
            Frame(new MouseState(), keys);
        }

        public static void Frame(MouseState mouse, params Keys[] keys)
        {
            ControlManager.Update(new KeyboardState(keys), mouse, new GamePadState[4]);
            ScreenStorage.Update(Tick);
            SFXPlayer.Update(Tick);
            SoundManager.Update(Tick);
            ParticleManager.Update(Tick);
            ScreenStorage.Draw(Tick);
            ParticleManager.Draw(Tick);
            SceneRenderer.Render();
        }

        /// <summary>A key press: one frame down, one frame up.</summary>
        public static void Press(params Keys[] keys)
        {
            Frame(keys);
            Frame();
        }

        public static void Seconds(float seconds)
        {
            for (int i = 0; i < seconds / Tick.FractionOfSecond; i++)
            {
                Frame();
            }
        }

        public static void ClearScreens()
        {
            while (ScreenStorage.Top != null)
            {
                ScreenStorage.PopScreen();
            }
            ControlManager.ActiveMenuIndex = 0;
        }

        public static void ResetSave()
        {
            var storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication();
            if (storage.FileExists("BlowMeUpSave"))
            {
                storage.DeleteFile("BlowMeUpSave");
            }
            SaveManager.InitLoad();
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// Writes a version 3 level: a walled w x h box, cells from the callback, and objects of
        /// the types that carry no extra data, or box props (type 1).
        /// </summary>
        public static string WriteLevel(string name, int w, int h, Func<int, int, byte> cell, byte playerType, Vector2 player,
            params (int type, Vector2 pos)[] objects)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(3);
                writer.Write((short)w);
                writer.Write((short)h);
                for (int x = 0; x < w; x++)
                {
                    for (int y = 0; y < h; y++)
                    {
                        writer.Write(x == 0 || y == 0 || x == w - 1 || y == h - 1 ? (byte)1 : cell(x, y));
                    }
                }
                writer.Write(playerType);
                writer.Write(player.X);
                writer.Write(player.Y);
                writer.Write(objects.Length);
                foreach (var o in objects)
                {
                    writer.Write(o.type);
                    writer.Write(o.pos.X);
                    writer.Write(o.pos.Y);
                    if (o.type == 1)
                    {
                        writer.Write((byte)0);
                    }
                }
                writer.Write((byte)0);
            }
            return path;
        }
    }

    /// <summary>
    /// A screen that records what it is handed back and how often it is updated and drawn.
    /// </summary>
    public class Recorder : Screen
    {
        public System.Collections.Generic.List<string> Regained = new System.Collections.Generic.List<string>();
        public int Updates;
        public int Draws;
        public int Inputs;

        public Recorder() : base(false, false, false)
        {
        }

        public override void Draw(TimeTracker gameTime) { Draws++; }
        public override void Update(TimeTracker gameTime) { Updates++; }
        public override void HandleInput(TimeTracker gameTime) { Inputs++; }
        public override void OnRegainFocus(string info) { Regained.Add(info); }
    }
}
