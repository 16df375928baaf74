using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Cylinder.Tests
{
    /// <summary>
    /// Plays the real game, GameMain, in a child process (one Game per process) and drives it
    /// with SDL's virtual pads, as a player would. A script runs between two frames while the
    /// game waits, so it reads the game's state safely.
    /// </summary>
    public class Driver
    {
        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LB = 9, RB = 10,
            Up = 11, Down = 12, Left = 13, Right = 14;

        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int index);

        readonly IntPtr[] pads = new IntPtr[4];
        int padCount;
        readonly AutoResetEvent toGame = new AutoResetEvent(false), toScript = new AutoResetEvent(false);
        string shotPath;
        Color[] pixels;
        bool grab;
        public ScriptedGame Game;
        public int Frame;
        /// <summary>Set by a script that ends the program itself.</summary>
        public bool ExpectExit;

        /// <summary>Runs the script named in the test class in this process's one game.</summary>
        public static int Main(string[] args)
        {
            MethodInfo script = typeof(Driver).Assembly.GetType(args[0]).GetMethod(args[1]);
            if (args.Length > 2 && args[2] == "bought")
                Microsoft.Xna.Framework.GamerServices.Guide.MarkBoughtForTests(true);
            Driver driver = new Driver();
            Exception failure = null;
            bool done = false;
            using (ScriptedGame game = new ScriptedGame(driver))
            {
                driver.Game = game;
                Thread thread = new Thread(() =>
                {
                    driver.toScript.WaitOne();
                    try { script.Invoke(null, new object[] { driver }); }
                    catch (TargetInvocationException e) { failure = e.InnerException; }
                    catch (Exception e) { failure = e; }
                    done = true;
                    game.Finished = true;
                    driver.toGame.Set();
                });
                thread.IsBackground = true;
                thread.Start();
                game.Run();
            }
            if (!done && !driver.ExpectExit)
                failure = new Exception("the game ended before the script did");
            Console.WriteLine(failure == null ? "SCRIPT OK" : "SCRIPT FAILED: " + failure);
            return failure == null ? 0 : 1;
        }

        /// <summary>Called by the game at the end of each Update: the script runs until it waits.</summary>
        internal void AfterUpdate()
        {
            Frame++;
            toScript.Set();
            toGame.WaitOne();
        }

        internal void AfterDraw(GraphicsDevice device)
        {
            if (shotPath == null && !grab)
                return;
            PresentationParameters pp = device.PresentationParameters;
            Color[] data = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
            device.GetBackBufferData(data);
            pixels = data;
            grab = false;
            if (shotPath == null)
                return;
            for (int i = 0; i < data.Length; i++)
                data[i].A = 255;
            using (Texture2D texture = new Texture2D(device, pp.BackBufferWidth, pp.BackBufferHeight))
            using (FileStream file = File.Create(shotPath))
            {
                texture.SetData(data);
                texture.SaveAsPng(file, pp.BackBufferWidth, pp.BackBufferHeight);
            }
            shotPath = null;
        }

        /// <summary>Lets the game run n frames.</summary>
        public void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                toGame.Set();
                toScript.WaitOne();
            }
        }

        /// <summary>Game time per frame: the game's clock runs by frames, so its button repeats and
        /// timers do not hang on how fast or busy the machine is.</summary>
        public const double Step = 1 / 30.0;

        /// <summary>Lets the game run for this much of its own time.</summary>
        public void Seconds(double seconds)
        {
            Frames((int)Math.Ceiling(seconds / Step - 1e-6));
        }

        /// <summary>Runs frames until the condition holds; fails once the timeout has passed on both
        /// the game's clock and the wall's (the intro video and the storage selector run on the wall's).</summary>
        public void Until(Func<bool> condition, string what, double timeout = 20)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int frames = 0; !condition(); frames++)
            {
                if (clock.Elapsed.TotalSeconds > timeout && frames * Step > timeout)
                    throw new TimeoutException("waited for " + what + "; mode " + StateManager.GetMode());
                Frames(1);
            }
        }

        /// <summary>Plugs in one more pad; it is PlayerIndex n once the game has seen it.</summary>
        public int AttachPad()
        {
            int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            Assert.True(index >= 0, "no virtual pad");
            IntPtr pad = SDL_JoystickOpen(index);
            SDL_JoystickSetVirtualAxis(pad, 4, short.MinValue);
            SDL_JoystickSetVirtualAxis(pad, 5, short.MinValue);
            pads[padCount] = pad;
            Frames(5);
            return padCount++;
        }

        /// <summary>Unplugs the last pad plugged in.</summary>
        public void DetachPad()
        {
            padCount--;
            SDL_JoystickClose(pads[padCount]);
            SDL_JoystickDetachVirtual(padCount);
            Frames(5);
        }

        /// <summary>
        /// Holds a button, then lets it go, each for some of the game's time: the hold stays under
        /// the game's repeat delays, the release over them.
        /// </summary>
        public void Press(int pad, int button, double hold = 0.1, double release = 0.3)
        {
            SDL_JoystickSetVirtualButton(pads[pad], button, 1);
            Seconds(hold);
            SDL_JoystickSetVirtualButton(pads[pad], button, 0);
            Seconds(release);
        }

        public void Hold(int pad, int button, bool down)
        {
            SDL_JoystickSetVirtualButton(pads[pad], button, (byte)(down ? 1 : 0));
        }

        /// <summary>Saves what the next frame shows to the folder in CYLINDER_SHOTS, if set.</summary>
        public void Shot(string name)
        {
            string folder = Environment.GetEnvironmentVariable("CYLINDER_SHOTS");
            if (folder == null)
                return;
            Directory.CreateDirectory(folder);
            shotPath = Path.Combine(folder, name + ".png");
            Frames(2);
        }

        /// <summary>The next frame's pixels, counted in rows top to bottom where they pass the test.</summary>
        public int CountPixels(int top, int bottom, Func<Color, bool> test)
        {
            grab = true;
            Frames(2);
            int width = Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            return pixels.Skip(top * width).Take((bottom - top) * width).Count(test);
        }

        public int Mode { get { return StateManager.GetMode(); } }
        public GameMenu Menu { get { return Field<GameMenu>(Game, "MenuState"); } }
        public GameState Arcade { get { return Field<GameState>(Game, "ArcadeState"); } }

        public System.Collections.Generic.List<UIelement> Buttons(object mode)
        {
            return Field<System.Collections.Generic.List<UIelement>>(mode, "menuElements");
        }

        public string Selected(object mode)
        {
            return Buttons(mode).Find(e => e.bIsSelected)?.name;
        }

        /// <summary>Moves the highlight with the d-pad to the button with this title and presses A.</summary>
        public void Choose(object mode, string title, int pad = 0, int index = 0)
        {
            UIelement target = Buttons(mode).FindAll(e => e.name == title)[index];
            for (int step = 0; step < 20 && !target.bIsSelected; step++)
            {
                UIelement from = Buttons(mode).Find(e => e.bIsSelected) ?? Buttons(mode)[0];
                float dx = target.xPos - from.xPos, dy = target.yPos - from.yPos;
                int button = Math.Abs(dx) > Math.Abs(dy) ? (dx > 0 ? Right : Left) : (dy > 0 ? Down : Up);
                Press(pad, button);
            }
            Assert.True(target.bIsSelected, "could not reach " + title);
            Press(pad, A);
        }

        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner as Type ?? owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner is Type ? null : owner);
            }
        }

        /// <summary>
        /// Runs a script in a child process with its own home folder (the saves live there);
        /// answers what it printed. Fails the test if the script failed.
        /// </summary>
        public static string Play(Type tests, string script, string home = null, bool bought = false)
        {
            home = home ?? NewHome();
            ProcessStartInfo start = new ProcessStartInfo("dotnet");
            start.ArgumentList.Add(typeof(Driver).Assembly.Location);
            start.ArgumentList.Add(tests.FullName);
            start.ArgumentList.Add(script);
            if (bought)
                start.ArgumentList.Add("bought");
            start.Environment["HOME"] = home;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(180000))
                    process.Kill(true);
                output += error.Result;
                Assert.True(process.ExitCode == 0 && output.Contains("SCRIPT OK"), output);
                return output;
            }
        }

        public static string NewHome()
        {
            string home = Path.Combine(Path.GetTempPath(), "cylinder-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        public static string SaveFolder(string home)
        {
            string folder = Path.Combine(home, "SavedGames", "Cylinder", "SaveData");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public class ScriptedGame : GameMain
    {
        readonly Driver driver;
        public volatile bool Finished;
        readonly GameTime clock = new GameTime();

        public ScriptedGame(Driver driver)
        {
            this.driver = driver;
        }

        protected override void Update(GameTime gameTime)
        {
            clock.ElapsedGameTime = TimeSpan.FromTicks((long)(Driver.Step * TimeSpan.TicksPerSecond));
            clock.TotalGameTime += clock.ElapsedGameTime;
            base.Update(clock);
            if (!Finished)
                driver.AfterUpdate();
            if (Finished)
                Exit();
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(clock);
            driver.AfterDraw(GraphicsDevice);
        }
    }
}
