using System;
using System.Collections.Generic;
using System.Threading;
using LorvoTec;
using Xunit;

namespace GreenLight.Tests
{
    // A state that notes its init, updates and shutdown in a shared log, and can queue a request.
    class CoreTestState : GameState
    {
        public static List<string> Log = new List<string>();
        public string Name = "created";
        public int Inits;
        public bool QueueOnce;
        public GameStateStackRequest Queued;
        public int InputErrors;

        protected override void DoInit()
        {
            Inits++;
        }

        public override void Update(float fDeltaTime)
        {
            Log.Add(Name);
            if (QueueOnce)
            {
                QueueOnce = false;
                GameStateStack.GetInstance().AddCommand(Queued);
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
    }

    class CoreTestTypes : TypeProvider
    {
        public override Type FindType(string classname)
        {
            return Type.GetType(classname);
        }
    }

    class CoreTestEvents : CustomEventProvider
    {
        public override void Trigger(string EventName)
        {
        }
    }

    // The state stack and its requests, timers, string formatting, pools and the thread manager.
    public class EngineCoreTests
    {
        static GameStateStack NewStack()
        {
            GameStateStack stack = GameStateStack.GetInstance();
            stack.Initialise(null, null, new CoreTestTypes(), new CoreTestEvents());
            CoreTestState.Log.Clear();
            return stack;
        }

        static CoreTestState State(string name)
        {
            CoreTestState s = new CoreTestState();
            s.Name = name;
            return s;
        }

        static void Request(GameStateStack stack, GameStateAction action, GameState state)
        {
            GameStateStackRequest r;
            r.State = state;
            r.Action = action;
            stack.AddCommand(r);
        }

        // Runs one Update and returns the states updated, bottom first, and the shutdowns before them.
        static string Step(GameStateStack stack)
        {
            CoreTestState.Log.Clear();
            stack.Update(0.1f);
            return string.Join(",", CoreTestState.Log);
        }

        [Fact]
        public void FiveActionsChangeTheStackInOrder()
        {
            GameStateStack stack = NewStack();
            CoreTestState a = State("a"), b = State("b"), c = State("c");
            Request(stack, GameStateAction.Push, a);
            Request(stack, GameStateAction.Push, b);
            Assert.Equal("", string.Join(",", CoreTestState.Log));
            Assert.Equal("a,b", Step(stack));
            Assert.True(stack.IsTop(b) && !stack.IsTop(a));

            Request(stack, GameStateAction.Pop, null);
            Assert.Equal("shutdown b,a", Step(stack));
            Assert.True(stack.IsTop(a));

            Request(stack, GameStateAction.Replace, c);
            Assert.Equal("shutdown a,c", Step(stack));

            Request(stack, GameStateAction.Push, State("d"));
            Request(stack, GameStateAction.Push, State("e"));
            Request(stack, GameStateAction.DestroyToRoot, null);
            Assert.Equal("shutdown e,shutdown d,c", Step(stack));

            Request(stack, GameStateAction.Push, State("f"));
            Request(stack, GameStateAction.ClearAndPush, State("g"));
            Assert.Equal("shutdown f,shutdown c,g", Step(stack));

            // A state brought in again is not set up again.
            Assert.Equal(1, c.Inits);
            Request(stack, GameStateAction.Push, c);
            Step(stack);
            Assert.Equal(1, c.Inits);
        }

        [Fact]
        public void CreateStateFindsTheClassByFullName()
        {
            GameStateStack stack = NewStack();
            GameState created = stack.CreateState("GreenLight.Tests.CoreTestState");
            Assert.IsType<CoreTestState>(created);
        }

        [Fact]
        public void RequestQueuedDuringUpdateIsCarriedOutOnTheNext()
        {
            GameStateStack stack = NewStack();
            CoreTestState a = State("a");
            a.QueueOnce = true;
            a.Queued.State = State("late");
            a.Queued.Action = GameStateAction.Push;
            Request(stack, GameStateAction.Push, a);

            Assert.Equal("a", Step(stack));
            Assert.Equal("a,late", Step(stack));
        }

        [Fact]
        public void ReportedInputErrorReachesOnlyTheTopStateOnce()
        {
            GameStateStack stack = NewStack();
            CoreTestState a = State("a"), b = State("b");
            Request(stack, GameStateAction.Push, a);
            Request(stack, GameStateAction.Push, b);
            Step(stack);

            stack.InputManagerError();
            Step(stack);
            Step(stack);
            Assert.Equal(0, a.InputErrors);
            Assert.Equal(1, b.InputErrors);
        }

        [Fact]
        public void TimerProgressesAndFinishes()
        {
            LorvoTec.Timer t = new LorvoTec.Timer(2.0f);
            t.Update(0.5f);
            Assert.Equal(0.25f, t.Progress());
            Assert.Equal(1.5f, t.TimeLeft());
            Assert.Equal(0.5f, t.TimeElapsed());
            Assert.False(t.IsFinished());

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
            Assert.Equal(1.0f, t.Value());
            Assert.Equal(0.5f, t.Progress());
            t.Update(1.25f);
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
            f.AddFormatInt(42, 5);
            f.AddFormatString("/");
            f.AddFormatInt(-7);
            Assert.Equal("00042/-7", f.c_str().ToString());

            f.Reset();
            f.AddFormatTime(125.9f, true);
            f.AddFormatString(" ");
            f.AddFormatTime(5.25f, false);
            Assert.Equal("2:05 5.25", f.c_str().ToString());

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

            pool.Allocate();
            Assert.Equal(3, pool.Allocated);
            Assert.Equal(2, pool.FreeItemsCount);

            pool.Release(a);
            Assert.Equal(2, pool.Allocated);
            Assert.Equal(3, pool.FreeItemsCount);
            Assert.Same(a, pool.Allocate());
        }

        class NoteCommand : ThreadCommand
        {
            public List<int> Notes;
            public int Number;
            public override void Execute()
            {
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
            manager.AddThread(owned);

            manager.Shutdown();
            Assert.Equal(new[] { 0, 1, 2 }, notes);
            Assert.True(ended);
            Assert.False(owned.IsAlive);

            // After a shutdown, new commands run on a new worker.
            NoteCommand after = new NoteCommand();
            after.Notes = notes;
            after.Number = 3;
            manager.AddCommand(after);
            manager.Shutdown();
            Assert.Equal(new[] { 0, 1, 2, 3 }, notes);
        }
    }
}
