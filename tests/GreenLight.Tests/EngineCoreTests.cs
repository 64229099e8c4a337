/*
 * Tests for the engine core: a logging game state drives the singleton state stack through its
 * queued requests, and further cases check the two timers, formatting into a StringFormat, pool
 * growth and reuse, and the thread manager's command queue and shutdown. Requests reach the stack
 * only through AddCommand and take effect at the next Update, before any state updates, so each
 * Step result lists shutdowns first and then every state still on the stack, bottom first. The
 * stack and the thread manager are singletons shared by the tests, and CoreTestState.Log is
 * static, so NewStack resets both before each stack test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LorvoTec;
using Xunit;

namespace GreenLight.Tests
{
    // A state that notes its updates and shutdown in a shared log, counts its inits and the errors
    // it hears of, and can push a state during its update.
    class CoreTestState : GameState
    {
        /// <summary>
        /// Static, so the updates and shutdowns of every state land in one list in the order they
        /// happened; Step reads it.
        /// </summary>
        public static List<string> Log = new List<string>();
        public string Name;
        public int Inits, InputErrors, StorageErrors;
        public GameState PushOnce;

        public CoreTestState(string name)
        {
            Name = name;
        }

        // An empty stack and log.
        public static GameStateStack NewStack()
        {
            GameStateStack.GetInstance().Initialise(null, null, null, null);
            Log.Clear();
            return GameStateStack.GetInstance();
        }

        public static void Request(GameStateAction action, GameState state)
        {
            // A struct local declared without new: every field must be set before it is passed, as
            // C# requires.
            GameStateStackRequest r;
            r.State = state;
            r.Action = action;
            GameStateStack.GetInstance().AddCommand(r);
        }

        protected override void DoInit()
        {
            Inits++;
        }

        public override void Update(float fDeltaTime)
        {
            Log.Add(Name);
            // Cleared after one use, so the push is requested on the first update only, not on
            // every one.
            if (PushOnce != null)
            {
                Request(GameStateAction.Push, PushOnce);
                PushOnce = null;
            }
        }

        public override void Shutdown()
        {
            Log.Add("shutdown " + Name);
        }

        public override void OnInputManagerError()
        {
            InputErrors++;
        }

        public override void OnStorageManagerError()
        {
            StorageErrors++;
        }
    }

    // The state stack and its requests, timers, string formatting, pools and the thread manager.
    public class EngineCoreTests
    {
        // Runs one Update and returns the states updated, bottom first, and the shutdowns before them.
        static string Step(GameStateStack stack)
        {
            CoreTestState.Log.Clear();
            stack.Update(0.1f);
            return string.Join(",", CoreTestState.Log);
        }

        static void Request(GameStateAction action, string name)
        {
            // A null name sends a null state, for the Pop and DestroyToRoot requests, which carry
            // no state.
            CoreTestState.Request(action, name == null ? null : new CoreTestState(name));
        }

        [Fact]
        public void FiveActionsChangeTheStackInOrder()
        {
            GameStateStack stack = CoreTestState.NewStack();
            CoreTestState a = new CoreTestState("a"), b = new CoreTestState("b"), c = new CoreTestState("c");
            CoreTestState.Request(GameStateAction.Push, a);
            CoreTestState.Request(GameStateAction.Push, b);
            // Requests only queue: nothing has run until the stack's next Update.
            Assert.Empty(CoreTestState.Log);
            // Both pushes are done in one Update, and then every state updates, bottom first, not
            // just the top.
            Assert.Equal("a,b", Step(stack));
            Assert.True(stack.IsTop(b) && !stack.IsTop(a));

            Request(GameStateAction.Pop, null);
            // The queued Pop runs before that step's updates, so b shuts down and only a updates.
            Assert.Equal("shutdown b,a", Step(stack));
            Assert.True(stack.IsTop(a));

            CoreTestState.Request(GameStateAction.Replace, c);
            Assert.Equal("shutdown a,c", Step(stack));

            Request(GameStateAction.Push, "d");
            Request(GameStateAction.Push, "e");
            Request(GameStateAction.DestroyToRoot, null);
            // d and e are pushed and removed within one step, requests going in queue order;
            // DestroyToRoot shuts them down top first and leaves only the bottom state c.
            Assert.Equal("shutdown e,shutdown d,c", Step(stack));

            Request(GameStateAction.Push, "f");
            Request(GameStateAction.ClearAndPush, "g");
            // ClearAndPush shuts down every state, top first, the bottom one included, then pushes
            // g.
            Assert.Equal("shutdown f,shutdown c,g", Step(stack));

            // A state brought in again is not set up again.
            CoreTestState.Request(GameStateAction.Push, c);
            Step(stack);
            // c was set up once when Replace brought it in; being shut down by ClearAndPush does
            // not make this push set it up again.
            Assert.Equal(1, c.Inits);
        }

        [Fact]
        public void RequestQueuedDuringUpdateIsCarriedOutOnTheNext()
        {
            GameStateStack stack = CoreTestState.NewStack();
            CoreTestState a = new CoreTestState("a");
            a.PushOnce = new CoreTestState("late");
            CoreTestState.Request(GameStateAction.Push, a);

            // a asks for the push during its update, and late is not updated in that same step.
            Assert.Equal("a", Step(stack));
            Assert.Equal("a,late", Step(stack));
        }

        [Fact]
        public void TimerProgressesAndFinishes()
        {
            LorvoTec.Timer t = new LorvoTec.Timer(2.0f);
            t.Update(0.5f);
            // Progress is elapsed over duration: 0.5 / 2 = 0.25.
            Assert.Equal(0.25f, t.Progress());
            Assert.Equal(1.5f, t.TimeLeft());
            Assert.Equal(0.5f, t.TimeElapsed());
            Assert.False(t.IsFinished());

            // Time runs to 2.5 s, past the 2 s duration, yet elapsed, progress and time left are
            // held at the end.
            t.Update(2.0f);
            Assert.True(t.IsFinished());
            Assert.Equal(1.0f, t.Progress());
            Assert.Equal(0.0f, t.TimeLeft());
            Assert.Equal(2.0f, t.TimeElapsed());
        }

        [Fact]
        public void TimerASRRisesHoldsAndFalls()
        {
            TimerASR t = new TimerASR(1.0f, 2.0f, 1.0f);
            t.Update(0.5f);
            Assert.Equal(0.5f, t.Value());
            t.Update(1.5f);
            // At 2.0 s the value holds at 1, and progress is 2 of the 4 s total.
            Assert.Equal(1.0f, t.Value());
            Assert.Equal(0.5f, t.Progress());
            t.Update(1.25f);
            // At 3.25 s the 1 s fall, begun at 3.0 s, is a quarter done: 1 - 0.25 = 0.75.
            Assert.Equal(0.75f, t.Value(), 4);
            Assert.False(t.IsFinished());
            t.Update(1.0f);
            Assert.Equal(0.0f, t.Value());
            Assert.True(t.IsFinished());
        }

        [Fact]
        public void StringFormatWritesIntsTimesAndStrings()
        {
            StringFormat f = new StringFormat();
            // 42 padded with zeros to 5 digits gives 00042; -7 below, with no width, keeps its
            // sign and gets no padding.
            f.AddFormatInt(42, 5);
            f.AddFormatString("/");
            f.AddFormatInt(-7);
            Assert.Equal("00042/-7", f.c_str().ToString());

            f.Reset();
            // 125.9 s is 2 minutes and 5.9 s; the seconds are truncated to 5, not rounded, and
            // written as two digits. With false, 5.25 stays plain seconds with its fraction.
            f.AddFormatTime(125.9f, true);
            f.AddFormatString(" ");
            f.AddFormatTime(5.25f, false);
            Assert.Equal("2:05 5.25", f.c_str().ToString());

            // Format starts the text afresh: no Reset was called, yet the earlier text is gone.
            f.Format("x", 3);
            Assert.Equal("x3", f.c_str().ToString());
        }

        [Fact]
        public void PoolCountsAndGrowsWhenEmpty()
        {
            PoolAllocator<StringFormat> pool = new PoolAllocator<StringFormat>(2, 3);
            StringFormat a = pool.Allocate();
            pool.Allocate();
            Assert.Equal(2, pool.Allocated);
            Assert.Equal(0, pool.FreeItemsCount);

            // The free list is empty, so three more items are made: one is handed out and two stay
            // free.
            pool.Allocate();
            Assert.Equal(3, pool.Allocated);
            Assert.Equal(2, pool.FreeItemsCount);

            pool.Release(a);
            Assert.Equal(2, pool.Allocated);
            Assert.Equal(3, pool.FreeItemsCount);
            // A released item goes back on the free list and is the next one handed out.
            Assert.Same(a, pool.Allocate());
        }

        class NoteCommand : ThreadCommand
        {
            public List<int> Notes;
            public int Number;
            public override void Execute()
            {
                // Command 0 waits 50 ms, so if commands ran side by side 1 and 2 would be noted
                // first; the order 0,1,2 shows they run one at a time in the order added.
                Thread.Sleep(Number == 0 ? 50 : 0);
                lock (Notes)
                {
                    Notes.Add(Number);
                }
                base.Execute();
            }
        }

        class FailingCommand : ThreadCommand
        {
            public override void Execute()
            {
                throw new InvalidOperationException("fails");
            }
        }

        [Fact]
        public void ThreadManagerRunsCommandsInOrderAndShutdownEndsItsThreads()
        {
            ThreadManager manager = ThreadManager.GetInstance();
            List<int> notes = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                NoteCommand c = new NoteCommand();
                c.Notes = notes;
                c.Number = i;
                manager.AddCommand(c);
                if (i == 1)
                {
                    // Queued between commands 1 and 2; that 2 is still noted shows a throwing
                    // command does not stop the queue.
                    manager.AddCommand(new FailingCommand());
                }
            }
            bool ended = false;
            Thread owned = new Thread(() =>
            {
                while (!ThreadManager.GetInstance().IsShutdown)
                {
                    Thread.Sleep(1);
                }
                ended = true;
            });
            // The test never starts this thread, yet ended becomes true, so the manager starts it;
            // it spins until IsShutdown turns true.
            manager.AddThread(owned);

            // Returns only once the queued commands have run and the owned thread has seen
            // IsShutdown and ended, as the asserts check.
            manager.Shutdown();
            Assert.Equal(new[] { 0, 1, 2 }, notes);
            Assert.True(ended);
            Assert.False(owned.IsAlive);

            // After a shutdown, new commands run on a new worker.
            NoteCommand after = new NoteCommand();
            after.Notes = notes;
            after.Number = 3;
            manager.AddCommand(after);
            // The manager works again after a shutdown: this second Shutdown also runs the command
            // queued since.
            manager.Shutdown();
            Assert.Equal(new[] { 0, 1, 2, 3 }, notes);
        }
    }
}
