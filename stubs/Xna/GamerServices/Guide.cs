// Stand-in for XNA Framework 3.1: Guide (visible only while its keyboard is open at a terminal; its other dialogs complete at once).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static Guide()
        {
            SimulateTrialMode = true;
        }

        public static bool IsVisible { get { return TerminalPad.IsKeyboardOpen; } }

        //! Stand-in only: true (the default) plays the unpaid trial; only a test sets it false for the full version.
        public static bool SimulateTrialMode { get; set; }

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        //! Stand-in only, for tests: true makes the storage selector hand back no device, as when the player cancels it.
        public static bool SimulateNoStorageDevice { get; set; }

        //! Stand-in only, for tests: when set, the next keyboard completes with this text instead of the default text.
        public static string SimulateKeyboardText { get; set; }

        //! completes at once with a connected device (see StorageDevice), or none under SimulateNoStorageDevice
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return new GuideAsyncResult(SimulateNoStorageDevice ? null : StorageDevice.Select(), state).Complete(callback);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((GuideAsyncResult)result).Result;
        }

        //! At a terminal, opens there and completes on Enter with the line typed (an empty line gives the default
        //! text, Escape cancels: null). Else, or with a test's SimulateKeyboardText, completes at once with that text.
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
        {
            if (SimulateKeyboardText == null && TerminalPad.IsAvailable)
            {
                GuideAsyncResult pending = new GuideAsyncResult(state);
                Console.Out.Write("-------- keyboard --------" + Environment.NewLine + title + Environment.NewLine + description + Environment.NewLine
                    + "default: " + defaultText + Environment.NewLine + "> ");
                Console.Out.Flush();
                TerminalPad.OpenKeyboard(line =>
                {
                    pending.Result = (line != null && line.Length == 0) ? defaultText : line;
                    pending.Complete(callback);
                });
                return pending;
            }
            string text = SimulateKeyboardText ?? defaultText;
            SimulateKeyboardText = null;
            return new GuideAsyncResult(text, state).Complete(callback);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((GuideAsyncResult)result).Result;
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
