/*
 * Drives the InputManager singleton with simulated pad states and checks per-frame button edges,
 * which pad becomes master, joining and leaving, D-pad repeat from buttons and the stick,
 * disconnect errors passed to the game state stack, and profile names. Each test first calls
 * Fresh, because the manager and profile manager are shared across tests. State changes only take
 * effect on the next Update, so each test sets pad states and then calls Update in a fixed order.
 */
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static GreenLight.Tests.GameDriver;

namespace GreenLight.Tests
{
    // Input manager, pads, DPad repeat, gamers and player profiles.
    public class EngineInputTests
    {
        // Every pad pulled, no master: the title screen's start.
        static InputManager Fresh()
        {
            // A default GamePadState is a disconnected pad, while Pad() from GameDriver gives a
            // connected pad with the listed buttons held.
            for (int i = 0; i < 4; i++)
            {
                GamePad.SetState((PlayerIndex)i, new GamePadState());
            }
            InputManager input = InputManager.GetInstance();
            // Reset clears state left by earlier tests, and Update reads the four cleared pads so
            // the first frame of a test starts with nothing held.
            input.Reset();
            input.Update();
            return input;
        }

        [Fact]
        public void JustPressedHoldsForOneFramePerPress()
        {
            InputManager input = Fresh();
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.X));
            input.Update();
            // PlayerIndex.Two is read back through DirectPadState(1), so indices here are
            // zero-based.
            Assert.True(input.DirectPadState(1).JustPressed(Buttons.X));
            Assert.True(input.TotalJustPressed(Buttons.X));
            input.Update();
            // With X still held on the second Update, the press is no longer new, because
            // JustPressed compares against the previous frame.
            Assert.False(input.DirectPadState(1).JustPressed(Buttons.X));
            GamePad.SetState(PlayerIndex.Two, Pad());
            input.Update();
            // Releasing for one frame and holding again gives a fresh edge.
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.X));
            input.Update();
            Assert.True(input.DirectPadState(1).JustPressed(Buttons.X));
        }

        [Fact]
        public void MasterIsThePadThatStartedAndOthersJoinWithStart()
        {
            InputManager input = Fresh();
            GamePad.SetState(PlayerIndex.Two, Pad());
            // Pad Two is connected but idle, so only pad Four's A press makes a master, at index
            // 3, with one active pad.
            GamePad.SetState(PlayerIndex.Four, Pad(Buttons.A));
            input.Update();
            Assert.Equal(3, input.MasterIndex());
            Assert.Equal(InputManagerState.OK, input.State);
            Assert.Equal(1, input.ActiveCount());

            // A does not join; Start does, and a pulled pad leaves.
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.A));
            input.Update();
            Assert.False(input.DirectPadState(1).Active);
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.Start));
            input.Update();
            Assert.True(input.DirectPadState(1).Active);
            // Pulling the joined pad drops it, leaving the master alone.
            GamePad.SetState(PlayerIndex.Two, new GamePadState());
            input.Update();
            Assert.Equal(1, input.ActiveCount());

            // In a session nobody joins; ending it keeps only the master.
            GamePad.SetState(PlayerIndex.Two, Pad(Buttons.Start));
            input.Update();
            // Pad Two joined before the session began, so the count below is the master plus pad
            // Two, and pad One's Start is ignored.
            input.StartSession(2);
            GamePad.SetState(PlayerIndex.One, Pad(Buttons.Start));
            input.Update();
            Assert.Equal(2, input.ActiveCount());
            input.EndSession();
            Assert.Equal(1, input.ActiveCount());
            Assert.True(input.DirectPadStateMaster().Active);
        }

        [Fact]
        public void DPadHelperRepeatsWhileHeld()
        {
            InputManager input = Fresh();
            GamePad.SetState(PlayerIndex.One, Pad(Buttons.DPadDown));
            int downs = 0;
            // Over 60 frames the count comes to one press plus five repeats.
            for (int frame = 0; frame < 60; frame++)
            {
                input.Update();
                InputHelperDPad dpad = new InputHelperDPad();
                dpad.Update(input.DirectPadState(0));
                // A new helper is made each frame, so any repeat timing comes from the pad state's
                // held duration and not from the helper.
                if (dpad.m_Down)
                    downs++;
                Assert.False(dpad.m_Up || dpad.m_Left || dpad.m_Right);
            }
            // once at the press, then every 6 frames after the first 30
            Assert.Equal(6, downs);

            // A left stick at -0.9 on X alone counts as Left and not as Down.
            GamePad.SetState(PlayerIndex.One, new GamePadState(new Vector2(-0.9f, 0.0f), Vector2.Zero, 0.0f, 0.0f));
            input.Update();
            InputHelperDPad stick = new InputHelperDPad();
            stick.Update(input.DirectPadState(0));
            Assert.True(stick.m_Left && !stick.m_Down);
        }

        [Fact]
        public void PullingTheMasterPadTellsTheTopStateOnce()
        {
            GameStateStack stack = CoreTestState.NewStack();
            CoreTestState bottom = new CoreTestState("bottom"), top = new CoreTestState("top");
            CoreTestState.Request(GameStateAction.Push, bottom);
            CoreTestState.Request(GameStateAction.Push, top);
            // This update applies the two queued pushes, leaving top above bottom.
            stack.Update(0.0f);

            InputManager input = Fresh();
            GamePad.SetState(PlayerIndex.Three, Pad(Buttons.Start));
            input.Update();
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
            input.Update();
            // Two stack updates are run so the test can tell a single error call from one that
            // repeats every update.
            stack.Update(0.0f);
            stack.Update(0.0f);
            Assert.Equal(InputManagerState.ContDisconnect, input.State);
            Assert.Equal(0, bottom.InputErrors);
            Assert.Equal(1, top.InputErrors);

            // Back, but not yet Start: still waiting. Start clears it.
            GamePad.SetState(PlayerIndex.Three, Pad());
            input.Update();
            Assert.Equal(InputManagerState.ContDisconnect, input.State);
            GamePad.SetState(PlayerIndex.Three, Pad(Buttons.Start));
            input.Update();
            Assert.Equal(InputManagerState.OK, input.State);
        }

        [Fact]
        public void ProfilesFollowTheSignedInGamerAndTypedNamesAreCleaned()
        {
            Fresh();
            PlayerProfileManager profiles = PlayerProfileManager.GetInstance();
            // The four texture slots are left null.
            profiles.Init(new Texture2D[4]);
            profiles.Update();
            // With pad Three pulled, profile 2 gets the guest name, which is numbered from one.
            Assert.Equal("Guest3", profiles.Profile(2).Name);

            GamePad.SetState(PlayerIndex.Three, Pad());
            profiles.Update();
            // Connecting the pad changes the profile to the signed-in name and raises HasChanged
            // for this update only.
            Assert.True(profiles.HasChanged);
            Assert.Equal("Player3", profiles.Profile(2).Name);
            profiles.Profile(2).Name = "Typed";
            profiles.Update();
            // A typed name survives later updates while the pad stays connected.
            Assert.False(profiles.HasChanged);
            Assert.Equal("Typed", profiles.Profile(2).Name);

            // Pulling the pad again reverts the profile to the guest name.
            GamePad.SetState(PlayerIndex.Three, new GamePadState());
            profiles.Update();
            Assert.Equal("Guest3", profiles.Profile(2).Name);

            // Inner runs of spaces, newlines and tabs collapse to one space, and the ends are
            // trimmed.
            Assert.Equal("Ann Lee", GamerHelper.GetCleanPlayerName("  Ann\n Lee\t "));
            // Nineteen letters are cut to the first fifteen.
            Assert.Equal("ABCDEFGHIJKLMNO", GamerHelper.GetCleanPlayerName("ABCDEFGHIJKLMNOPQRS"));
        }
    }
}
