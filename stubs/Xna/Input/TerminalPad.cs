// Stand-in for XNA Framework 3.1: the keyboard of the terminal as pads One and Two, and as the Guide's keyboard (not an XNA type).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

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

        //! the buttons of pad One and pad Two, by key; pad One's left stick is W/A/S/D
        static readonly Dictionary<ConsoleKey, Buttons>[] s_Keys = new Dictionary<ConsoleKey, Buttons>[]
        {
            new Dictionary<ConsoleKey, Buttons>
            {
                { ConsoleKey.UpArrow, Buttons.DPadUp }, { ConsoleKey.DownArrow, Buttons.DPadDown },
                { ConsoleKey.LeftArrow, Buttons.DPadLeft }, { ConsoleKey.RightArrow, Buttons.DPadRight },
                { ConsoleKey.Enter, Buttons.Start }, { ConsoleKey.Spacebar, Buttons.A }, { ConsoleKey.Backspace, Buttons.B },
                { ConsoleKey.X, Buttons.X }, { ConsoleKey.Y, Buttons.Y }, { ConsoleKey.Tab, Buttons.Back },
                { ConsoleKey.Q, Buttons.LeftShoulder }, { ConsoleKey.E, Buttons.RightShoulder }
            },
            new Dictionary<ConsoleKey, Buttons>
            {
                { ConsoleKey.I, Buttons.DPadUp }, { ConsoleKey.K, Buttons.DPadDown },
                { ConsoleKey.J, Buttons.DPadLeft }, { ConsoleKey.L, Buttons.DPadRight },
                { ConsoleKey.U, Buttons.Start }, { ConsoleKey.O, Buttons.A }, { ConsoleKey.P, Buttons.B },
                { ConsoleKey.H, Buttons.Y }, { ConsoleKey.N, Buttons.LeftShoulder }, { ConsoleKey.M, Buttons.RightShoulder }
            }
        };

        //! pad Two is plugged in by its first key press
        static bool s_PadTwoConnected;

        //! the line of the open Guide keyboard and what takes it; while it is open the keys typed reach no pad
        static StringBuilder s_Line;
        static Action<string> s_LineDone;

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

        public static void Disconnect()
        {
            s_Available = false;
        }

        public static bool IsKeyboardOpen
        {
            get { lock (s_Lock) { return s_LineDone != null; } }
        }

        //! Enter hands the line typed to Done, Escape hands it null
        public static void OpenKeyboard(Action<string> Done)
        {
            lock (s_Lock)
            {
                s_Line = new StringBuilder();
                s_LineDone = Done;
            }
        }

        //! pad One or Two; pad Two is not connected until one of its keys is pressed
        public static GamePadState GetState(PlayerIndex pad)
        {
            lock (s_Lock)
            {
                Poll();
                if (pad == PlayerIndex.Two && !s_PadTwoConnected)
                {
                    return new GamePadState();
                }
                TimeSpan now = s_Clock.Elapsed;
                List<Buttons> buttons = new List<Buttons>();
                Vector2 stick = new Vector2(0.0f, 0.0f);
                foreach (KeyValuePair<ConsoleKey, TimeSpan> press in s_LastPress)
                {
                    Buttons button;
                    if (now - press.Value > HoldTime)
                    {
                        continue;
                    }
                    if (s_Keys[(int)pad].TryGetValue(press.Key, out button))
                    {
                        buttons.Add(button);
                        continue;
                    }
                    if (pad != PlayerIndex.One)
                    {
                        continue;
                    }
                    switch (press.Key)
                    {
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
        public static void Poll()
        {
            lock (s_Lock)
            {
                try
                {
                    while (Console.KeyAvailable)
                    {
                        ConsoleKeyInfo key = Console.ReadKey(true);
                        if (s_LineDone != null)
                        {
                            Type(key);
                        }
                        // Control and Alt chords (Ctrl+D is end of input) are no pad buttons.
                        else if ((key.Modifiers & (ConsoleModifiers.Control | ConsoleModifiers.Alt)) == 0)
                        {
                            s_LastPress[key.Key] = s_Clock.Elapsed;
                            s_PadTwoConnected |= s_Keys[1].ContainsKey(key.Key);
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    s_Available = false;
                }
            }
        }

        //! a key typed into the open keyboard's line, echoed; Enter or Escape closes it
        static void Type(ConsoleKeyInfo key)
        {
            if (key.Key == ConsoleKey.Enter || key.Key == ConsoleKey.Escape)
            {
                Action<string> done = s_LineDone;
                s_LineDone = null;
                Console.Out.WriteLine();
                done(key.Key == ConsoleKey.Enter ? s_Line.ToString() : null);
            }
            else if (key.Key == ConsoleKey.Backspace)
            {
                if (s_Line.Length > 0)
                {
                    s_Line.Length--;
                    Console.Out.Write("\b \b");
                }
            }
            else if (!char.IsControl(key.KeyChar))
            {
                s_Line.Append(key.KeyChar);
                Console.Out.Write(key.KeyChar);
            }
            Console.Out.Flush();
        }
    }
}
