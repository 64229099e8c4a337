// Stand-in for XNA Framework 3.1: the keyboard of the terminal as pad One (not an XNA type).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Xna.Framework.Input
{
    //! Terminals report key presses only, no releases, so a key counts as held for a short while after each press.
    internal static class TerminalPad
    {
        static readonly TimeSpan HoldTime = TimeSpan.FromSeconds(0.15);
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static readonly Dictionary<ConsoleKey, TimeSpan> s_LastPress = new Dictionary<ConsoleKey, TimeSpan>();
        static readonly object s_Lock = new object();
        static bool? s_Available;

        //! only when standard input is a terminal
        public static bool IsAvailable
        {
            get
            {
                if (!s_Available.HasValue)
                {
                    bool available;
                    try
                    {
                        available = !Console.IsInputRedirected;
                    }
                    catch (Exception)
                    {
                        available = false;
                    }
                    s_Available = available;
                }
                return s_Available.Value;
            }
        }

        public static GamePadState GetState()
        {
            lock (s_Lock)
            {
                Poll();
                TimeSpan now = s_Clock.Elapsed;
                List<Buttons> buttons = new List<Buttons>();
                Vector2 stick = new Vector2(0.0f, 0.0f);
                foreach (KeyValuePair<ConsoleKey, TimeSpan> press in s_LastPress)
                {
                    if (now - press.Value > HoldTime)
                    {
                        continue;
                    }
                    switch (press.Key)
                    {
                        case ConsoleKey.UpArrow: buttons.Add(Buttons.DPadUp); break;
                        case ConsoleKey.DownArrow: buttons.Add(Buttons.DPadDown); break;
                        case ConsoleKey.LeftArrow: buttons.Add(Buttons.DPadLeft); break;
                        case ConsoleKey.RightArrow: buttons.Add(Buttons.DPadRight); break;
                        case ConsoleKey.Enter: buttons.Add(Buttons.Start); break;
                        case ConsoleKey.Spacebar: buttons.Add(Buttons.A); break;
                        case ConsoleKey.Backspace: buttons.Add(Buttons.B); break;
                        case ConsoleKey.X: buttons.Add(Buttons.X); break;
                        case ConsoleKey.Y: buttons.Add(Buttons.Y); break;
                        case ConsoleKey.Tab: buttons.Add(Buttons.Back); break;
                        case ConsoleKey.Q: buttons.Add(Buttons.LeftShoulder); break;
                        case ConsoleKey.E: buttons.Add(Buttons.RightShoulder); break;
                        case ConsoleKey.W: stick.Y += 1.0f; break;
                        case ConsoleKey.S: stick.Y -= 1.0f; break;
                        case ConsoleKey.A: stick.X -= 1.0f; break;
                        case ConsoleKey.D: stick.X += 1.0f; break;
                    }
                }
                return new GamePadState(stick, new Vector2(0.0f, 0.0f), 0.0f, 0.0f, buttons.ToArray());
            }
        }

        //! reads every key waiting, without blocking
        static void Poll()
        {
            try
            {
                while (Console.KeyAvailable)
                {
                    ConsoleKeyInfo key = Console.ReadKey(true);
                    // Control and Alt chords (Ctrl+D is end of input) are no pad buttons.
                    if ((key.Modifiers & (ConsoleModifiers.Control | ConsoleModifiers.Alt)) == 0)
                    {
                        s_LastPress[key.Key] = s_Clock.Elapsed;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                s_Available = false;
            }
        }
    }
}
