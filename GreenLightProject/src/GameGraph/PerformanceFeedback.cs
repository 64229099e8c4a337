/*
 * Shows timed hint panels on a HUD page and decides when each one appears. The manager builds
 * entries by reflection from a property list, and each entry runs its own Idle, Activated and
 * Execute states on one timer. An entry whose idle wait has run out at the player's current
 * competence level is queued, and the manager shows queued entries one at a time, first in first
 * out. Subclasses watch a button, the shared score counter, a stick or the end-game flag, and
 * either push their entry back to a fresh idle wait or cut its display short. The static EndGame
 * flag splits entries into two sets, and only the set whose EndOne matches it is updated.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework;

namespace GreenLightProject.GameGraph
{
    // base class
    class PerformanceEntry
    {
        /// <summary>
        /// Seconds used for both the fade-in and the fade-out of the HUD group, and also the length
        /// of the first idle wait after Reset.
        /// </summary>
        protected const float FadeTime = 1.0f;
        /// <summary>
        /// Set only by PerformanceEntryEndGame; the manager updates an entry only while this equals
        /// PerformanceFeedback.EndGame.
        /// </summary>
        protected bool m_EndOne = false;

        /// <summary>
        /// Competence level at which this entry may activate; it is compared for equality with
        /// GameProfile.CompetenceLevel().
        /// </summary>
        private int m_Level = 5;

        /// <summary>
        /// Idle wait and display length in seconds; Load reads both as integers, so data cannot
        /// give fractional values. The idle default is so long that an entry without IdleTime in
        /// its data does not activate in practice.
        /// </summary>
        private float m_IdleTime = 100000.0f;
        private float m_ShowTime = 5.0f;
        /// <summary>
        /// One timer serves both phases: it counts the idle wait while Idle and the display while
        /// Execute, and subclasses may replace it to force an early fade.
        /// </summary>
        protected LorvoTec.Timer m_Timer;

        private string m_HudGroup;
        private HudGroupUtil m_HudUtil;

        private PerformanceState m_State = PerformanceState.Idle;

        public int Level
        {
            get { return m_Level; }
        }

        public PerformanceState State
        {
            get { return m_State; }
            set { m_State = value; }
        }

        public bool EndOne
        {
            get { return m_EndOne; }
        }

        /// <summary>
        /// Every setting is optional, and a missing child keeps the field's default; subclasses
        /// call this first and then read their own children.
        /// </summary>
        public virtual void Load(PropertyNode parent)
        {
            PropertyNode l_Node;

            l_Node = parent.FindChildByName("Level");
            if (l_Node != null)
            {
                m_Level = l_Node.GetInt();
            }

            l_Node = parent.FindChildByName("IdleTime");
            if (l_Node != null)
            {
                m_IdleTime = l_Node.GetInt();
            }
            l_Node = parent.FindChildByName("ShowTime");
            if (l_Node != null)
            {
                m_ShowTime = l_Node.GetInt();
            }

            l_Node = parent.FindChildByName("HudGroup");
            if (l_Node != null)
            {
                m_HudGroup = l_Node.GetString();
            }
        }

        /// <summary>
        /// Must run after Load so that m_HudGroup is known; Update, HideHud and Execute all use the
        /// HudGroupUtil created here.
        /// </summary>
        public virtual void Reset(HudPage Page)
        {
            m_HudUtil = new HudGroupUtil(Page, this.m_HudGroup, "");
            m_HudUtil.Enabled = false;
            // init timer
            ResetTimer();
            // Replaces the idle timer that ResetTimer just made, so the entry stays Idle but its
            // first wait lasts only FadeTime instead of IdleTime.
            m_Timer = new LorvoTec.Timer(FadeTime);
        }

        /// <summary>
        /// Restarts the idle wait and returns to Idle; subclasses call it to postpone a hint while
        /// the player is already doing what it asks.
        /// </summary>
        protected void ResetTimer()
        {
            m_Timer = new LorvoTec.Timer(this.m_IdleTime);
            m_State = PerformanceState.Idle;
        }

        /// <summary>
        /// While the entry is Idle this means the wait is over, and the manager uses that as the
        /// trigger to queue the entry.
        /// </summary>
        public bool IsFinished()
        {
            return m_Timer.IsFinished();
        }

        public void HideHud()
        {
            m_HudUtil.Enabled = false;
        }

        /// <summary>
        /// Advances the timer in every state, but only Execute changes the display, and it ends the
        /// display when the timer runs out.
        /// </summary>
        public virtual void Update(float fTime)
        {
            m_Timer.Update(fTime);

            switch (m_State)
            {
                case PerformanceState.Execute:
                    {
                        // see if we are finished
                        if (m_Timer.IsFinished() == true)
                        {
                            m_HudUtil.Enabled = false;
                            // Going back to Idle is what tells the manager that its current entry
                            // is done.
                            ResetTimer();
                        }
                        else
                        {
                            // set alpha
                            float l_Alpha = 1.0f;
                            // Fade-out over the last FadeTime seconds: with 0.25 s left the alpha
                            // is 0.25.
                            if (m_Timer.TimeLeft() < FadeTime)
                            {
                                l_Alpha = m_Timer.TimeLeft() / FadeTime;
                            }
                            // Fade-in over the first FadeTime seconds: with ShowTime 5 and 4.5 s
                            // left the alpha is (5 - 4.5) / 1 = 0.5. If ShowTime is under twice
                            // FadeTime, this test overrides the fade-out one.
                            if (m_Timer.TimeLeft() > this.m_ShowTime - FadeTime)
                            {
                                l_Alpha = (this.m_ShowTime - m_Timer.TimeLeft()) / FadeTime;
                            }
                            m_HudUtil.Alpha = l_Alpha;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called by the manager when the entry reaches the front of the queue; the group starts
        /// fully transparent and the next Update fades it in.
        /// </summary>
        public virtual void Execute()
        {
            // move to execute state
            m_State = PerformanceState.Execute;
            m_Timer = new LorvoTec.Timer(this.m_ShowTime);
            m_HudUtil.Enabled = true;
            m_HudUtil.Alpha = 0;
        }
    }

    // manager
    class PerformanceFeedback
    {
        /// <summary>
        /// Shared switch between the normal entries and the end-game ones; subclasses also read it
        /// to cut short or restart their display.
        /// </summary>
        static public bool EndGame = false;

        /// <summary>
        /// m_Entries holds every loaded entry, m_Active is the queue of activated entries waiting
        /// to show, and m_Execute is the single entry now showing, or null.
        /// </summary>
        List<PerformanceEntry> m_Entries;
        List<PerformanceEntry> m_Active;
        PerformanceEntry m_Execute;

        // contructor
        public PerformanceFeedback()
        {
            m_Entries = new List<PerformanceEntry>();
            m_Active = new List<PerformanceEntry>();
        }

        // load
        public void Load(PropertyNode parent, HudPage Page)
        {
            // load performance entries
            foreach (PropertyNode l_Child in parent.Children())
            {
                // Each child names its entry type in Class. Type.GetType needs a
                // namespace-qualified name, and an assembly-qualified one for a type outside this
                // assembly or mscorlib; children whose type is not found are skipped.
                PropertyNode l_Node = l_Child.FindChildByName("Class");
                if (l_Node != null)
                {
                    // get the type
                    Type l_Type = Type.GetType(l_Node.GetString());
                    if (l_Type != null)
                    {
                        // activate 
                        object l_Object = Activator.CreateInstance(l_Type);
                        // Activator.CreateInstance needs a public parameterless constructor, and
                        // the cast throws if the type does not derive from PerformanceEntry.
                        PerformanceEntry l_PE = (PerformanceEntry)l_Object;
                        // load
                        l_PE.Load(l_Child);
                        // Reset needs the values that Load just read, so the order matters.
                        l_PE.Reset(Page);
                        m_Entries.Add(l_PE);
                    }
                }
            }
        }

        private bool m_ActiveState = false;
        /// <summary>
        /// True from the frame an entry starts executing until a later frame finds nothing
        /// executing and nothing queued.
        /// </summary>
        public bool ActiveState()
        {
            return m_ActiveState;
        }

        /// <summary>
        /// Update.
        /// </summary>
        /// <param name="fDeltaTime">Time since we were last called.</param>
        public void Update(float fDeltaTime)
        {
            // slow, check all
            foreach (PerformanceEntry l_Entry in m_Entries)
            {
                // only go for valids
                if (EndGame == l_Entry.EndOne)
                {
                    // Entries of the inactive set are not updated at all, so their timers pause.
                    l_Entry.Update(fDeltaTime);

                    // check for new execution
                    if (l_Entry.Level == GameProfile.CompetenceLevel() && l_Entry.State == PerformanceState.Idle && l_Entry.IsFinished())
                    {
                        // The Activated state keeps the entry from being queued twice while it
                        // waits.
                        l_Entry.State = PerformanceState.Activated;
                        m_Active.Add(l_Entry);
                    }
                }
            }

            // Only one entry shows at a time. When it stops executing, or the end-game flag no
            // longer matches its set, its HUD is hidden, and the next queued entry starts on a
            // later call, not this one.
            if (m_Execute != null)
            {
                m_ActiveState = true;
                if (m_Execute.State != PerformanceState.Execute || m_Execute.EndOne != PerformanceFeedback.EndGame)
                {
                    m_Execute.HideHud();
                    m_Execute = null;
                }
            }
            else
            {
                if (m_Active.Count > 0)
                {
                    // First in, first out: the entry activated earliest is shown first.
                    m_Execute = m_Active[0];
                    m_Active.RemoveAt(0);
                    m_Execute.Execute();
                }
                else
                {
                    m_ActiveState = false;
                }
            }
        }
    }

    /// <summary>
    /// Hint tied to a gamepad button, read from data by its Buttons enum name; Enum.Parse throws if
    /// the name does not match.
    /// </summary>
    class PerformanceEntryButton : PerformanceEntry
    {
        private Buttons m_Button;

        public override void Load(LorvoTec.PropertyNode parent)
        {
            base.Load(parent);
            PropertyNode l_Button = parent.FindChildByName("Button");
            if (l_Button != null)
            {
                m_Button = (Buttons)Enum.Parse(typeof(Buttons), l_Button.GetString());
            }
        }

        /// <summary>
        /// A press while Idle restarts the idle wait, so the hint appears only after the button has
        /// gone unused that long. A press while showing cuts the remaining time to FadeTime, so the
        /// base Update fades the hint out. EndGame acts as a press on every frame.
        /// </summary>
        public override void Update(float fTime)
        {
            // test if we got the state we need
            if (InputManager.GetInstance().TotalJustPressed(m_Button) == true || PerformanceFeedback.EndGame)
            {
                // pushed at once, reset
                if (State == PerformanceState.Idle)
                {
                    ResetTimer();
                }
                if (State == PerformanceState.Execute)
                {
                    // The time is only ever shortened; with FadeTime or less left, the fade-out is
                    // already running.
                    if (m_Timer.TimeLeft() > FadeTime)
                    {
                        // fade out now
                        m_Timer = new Timer(FadeTime);
                    }
                }
            }

            base.Update(fTime);
        }
    }

    /// <summary>
    /// Hint driven by the shared Scored counter; each entry remembers the last value it saw.
    /// </summary>
    class PerformanceEntryScore : PerformanceEntry
    {
        // static for optimization
        static public int Scored = 0;
        private int m_Scored = 0;

        public PerformanceEntryScore()
        {
            m_Scored = 0;
        }

        public override void Update(float fTime)
        {
            // A rise in Scored since the last check, or EndGame, counts like a button press;
            // m_Scored then catches up, so one rise triggers only once.
            if (Scored > m_Scored || PerformanceFeedback.EndGame)
            {
                // pushed at once, reset
                if (State == PerformanceState.Idle)
                {
                    ResetTimer();
                }
                if (State == PerformanceState.Execute)
                {
                    if (m_Timer.TimeLeft() > FadeTime)
                    {
                        // fade out now
                        m_Timer = new Timer(FadeTime);
                    }
                }
                m_Scored = Scored;
            }

            base.Update(fTime);
        }
    }

    /// <summary>
    /// Hint driven by an analogue stick; only LeftStick is tested, so any other setting reacts to
    /// EndGame alone.
    /// </summary>
    class PerformanceEntryStick : PerformanceEntry
    {
        private HudPanelButtonStickEnum m_Stick = HudPanelButtonStickEnum.LeftStick;

        public override void Load(LorvoTec.PropertyNode parent)
        {
            base.Load(parent);
            PropertyNode l_Stick = parent.FindChildByName("Stick");
            if (l_Stick != null)
            {
                m_Stick = (HudPanelButtonStickEnum)Enum.Parse(typeof(HudPanelButtonStickEnum), l_Stick.GetString());
            }
        }

        public override void Update(float fTime)
        {
            // test if we got the state we need
            bool l_TestStick = PerformanceFeedback.EndGame;

            // check for which stick
            if (m_Stick == HudPanelButtonStickEnum.LeftStick)
            {
                // A stick deflection above 0.2 of full length counts as use; smaller drift is
                // ignored.
                if (InputManager.GetInstance().TotalStickLeft().Length() > 0.2f)
                {
                    l_TestStick = true;
                }
            }

            if (l_TestStick == true)
            {
                // pushed at once, reset
                if (State == PerformanceState.Idle)
                {
                    ResetTimer();
                }
                if (State == PerformanceState.Execute)
                {
                    if (m_Timer.TimeLeft() > FadeTime)
                    {
                        // fade out now
                        m_Timer = new Timer(FadeTime);
                    }
                }
            }
            base.Update(fTime);
        }
    }

    /// <summary>
    /// Hint for the end of the game; marking itself EndOne puts it in the set that is updated only
    /// while EndGame is set.
    /// </summary>
    class PerformanceEntryEndGame : PerformanceEntry
    {
        public override void Load(LorvoTec.PropertyNode parent)
        {
            base.Load(parent);
            // end game version!
            m_EndOne = true;
        }

        public override void Update(float fTime)
        {
            // test if we got the state we need
            if (PerformanceFeedback.EndGame == true && State == PerformanceState.Idle)
            {
                // pushed at once, reset
                ResetTimer();
                // Running the fresh idle timer far past its end makes IsFinished true at once, so
                // the manager can queue the entry in this same update if the level matches. Each
                // time its display ends and it returns to Idle, this repeats for as long as
                // EndGame stays set.
                m_Timer.Update(10000.0f);
            }
            base.Update(fTime);
        }
    }
}
