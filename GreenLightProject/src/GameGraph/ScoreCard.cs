namespace GreenLightProject.GameGraph
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using LorvoTec;

    /// <summary>
    /// A simple struct that records a single item that contributes to the score.
    /// </summary>
    internal struct ScoreLogItem
    {
        /// <summary>
        /// The number of cars in this item.
        /// </summary>
        public int Count;

        /// <summary>
        /// The colour (by group index) of the cars in this item.
        /// </summary>
        public int CarColour;
        
        /// <summary>
        /// The bonus multiplier applied to the score of this item.
        /// </summary>
        public int Bonus;
        
        /// <summary>
        /// The total score for this item.
        /// </summary>
        public int Score;
        
        /// <summary>
        /// The multiplier for this item.
        /// </summary>
        public int Mult;
        
        /// <summary>
        /// The type of this item (see ScoreLog for the types used).
        /// </summary>
        public int ItemType;
    }

    /// <summary>
    /// The ScoreCard class handles all things related to scoring a game.
    /// </summary>
    internal class ScoreCard
    {
        /// <summary>
        /// Display names for chain bonuses, indexed by the chain length divided by ten; index 0 is
        /// never shown because a bonus needs a chain of at least ten.
        /// </summary>
        private List<string> BonusNameList;

        /// <summary>
        /// The length of the score log for the game.
        /// </summary>
        public const int ScoreLogSize = 16;

        /// <summary>
        /// Indicates whether this scorecard handles exiting cars.
        /// </summary>
        private bool m_Active;

        /// <summary>
        /// Used to disable the scoring system after a game finishes.
        /// </summary>
        private bool m_Scoring;

        /// <summary>
        /// A score log showing how the score has been composed.
        /// </summary>
        public ScoreLogItem[] m_ScoreLog;

        /// <summary>
        /// A flag to stop achievement progress from being updated.
        /// </summary>
        private bool m_AchievementUpdate;

        /// <summary>
        /// The stereo pan value for sound effects.
        /// </summary>
        private int m_SoundPan;

        /// <summary>
        /// Total number of cars that have exited.
        /// </summary>
        private int m_TotalCars;

        /// <summary>
        /// Total number of scored cars.
        /// </summary>
        private int m_ScoredCars;

        /// <summary>
        /// The time elapsed since the last reset call.
        /// </summary>
        private float m_TotalTime;

        /// <summary>
        /// The number of chain bonuses achieved.
        /// </summary>
        private static int m_Streaks;

        /// <summary>
        /// The score accumulated for this scorecard.
        /// </summary>
        private int m_Score;

        /// <summary>
        /// The multiplier to apply to cars leaving the terminal.
        /// </summary>
        private int m_Mult;

        /// <summary>
        /// A temporary multiplier.
        /// </summary>
        private int m_TempMult;

        /// <summary>
        /// Sequences of scoring cars here.
        /// </summary>
        public int[] m_CarSequence;

        /// <summary>
        /// The current sequence being counted for the scorelog.
        /// </summary>
        public int m_TopCarSequence;

        /// <summary>
        /// A log of the groups of the cars that have exited.
        /// </summary>
        public List<int> m_CarsExit;
        
        /// <summary>
        /// The names of sounds triggered when a car exits.
        /// </summary>
        public string[] m_CarSounds;

        /// <summary>
        /// The feedback control used to show score numbers when cars score.
        /// </summary>
        private ScoreFeedback m_Feedback;
        
        /// <summary>
        /// Gets the score accumulated for this scorecard.
        /// </summary>
        public int Score
        {
            get { return m_Score; }
        }

        /// <summary>
        /// Gets the accumulated score multiplier for this scorecard.
        /// </summary>
        public int Mult
        {
            get { return m_Mult; }
        }

        /// <summary>
        /// Gets the total number of cars that exited.
        /// </summary>
        public int TotalCars
        {
            get { return m_TotalCars; }
        }

        /// <summary>
        /// Gets the number of scoring cars that exited.
        /// </summary>
        public int SocredCars
        {
            get { return m_ScoredCars; }
        }

        /// <summary>
        /// Gets the time elapsed since the last reset call.
        /// </summary>
        public float TotalTime
        {
            get { return m_TotalTime; }
        }

        /// <summary>
        /// Disable or Enable achievement updates.
        /// </summary>
        /// <param name="Flag">True to enable achievement updates.</param>
        public void SetAchUpdate(bool Flag)
        {
            m_AchievementUpdate = Flag;
        }

        /// <summary>
        /// Pushes every log entry down one slot so slot 0 is free for a new item; the oldest entry
        /// (slot ScoreLogSize - 1) is dropped. Slot 0 is not cleared, so callers must overwrite
        /// every field they rely on.
        /// </summary>
        private void ShiftLog()
        {
            for (int i = ScoreLogSize - 1; i > 0; i--)
            {
                m_ScoreLog[i] = m_ScoreLog[i - 1];
            }
        } 

        /// <summary>
        /// Sets the stereo panning for sound effects played by this scorecard.
        /// </summary>
        public void SetSoundPan(int Pan)
        {
            m_SoundPan = Pan;
        }

        /// <summary>
        /// The feedback control is held for the lifetime of the scorecard and is used on every
        /// scoring exit, so it must not be null while the card is active and scoring.
        /// </summary>
        public ScoreCard(ScoreFeedback feed)
        {
            m_AchievementUpdate = true;

            m_SoundPan = 0;

            m_CarsExit = new List<int>(32);
            m_ScoreLog = new ScoreLogItem[ScoreLogSize];
            for (int i = 0; i < ScoreLogSize; i++)
            {
                m_ScoreLog[i] = new ScoreLogItem();
                m_ScoreLog[i].ItemType = 0;
                m_ScoreLog[i].CarColour = 0;
                m_ScoreLog[i].Count = 0;
                m_ScoreLog[i].Score = 0;
                m_ScoreLog[i].Bonus = 0;
            }
            m_TotalCars = 0;
            m_ScoredCars = 0;

            m_Score = 0;
            m_Scoring = true;
            m_Mult = 1;   
            m_TotalTime = 0f;
            m_Active = false;
            m_Feedback = feed;            
            
            // One running sequence counter per colour group; the scoring code assumes exactly four
            // groups, numbered 0 to 3.
            m_CarSequence = new int[4];
            m_CarSequence[0] = m_CarSequence[1] = m_CarSequence[2] = m_CarSequence[3] = 0;
            m_TopCarSequence = 0;
            this.BonusNameList = new List<string>();
            this.BonusNameList.Add("None");
            this.BonusNameList.Add("Ten cars in a row (+1000)");
            this.BonusNameList.Add("Twenty cars in a row (+2000)");
            this.BonusNameList.Add("Thirty cars in a row (+3000)");
            this.BonusNameList.Add("Forty cars in a row (+4000)");
            this.BonusNameList.Add("Fifty cars in a row (+5000)");
            this.BonusNameList.Add("Sixty cars in a row (+6000)");
            this.BonusNameList.Add("Seventy cars in a row (+7000)");
            this.BonusNameList.Add("Eighty cars in a row (+8000)");
            this.BonusNameList.Add("Ninety cars in a row (+9000)");
            this.BonusNameList.Add("Impossible (+10000)");

            // Sound names are laid out as group * 10 + stage, e.g. group 2 at stage 3 is index 23,
            // "CarOut2Stage3". Only stages 0 to 3 are ever looked up, because the scoring path
            // clamps the stage to 3.
            m_CarSounds = new string[40];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    m_CarSounds[i * 10 + j] = "CarOut" + i.ToString() + "Stage" + j.ToString();
                }
            }
        }

        /// <summary>
        /// Sets a temporary multiplier.
        /// </summary>
        /// <param name="TMult">The temporary multiplier.</param>
        public void SetTempMult(int TMult)
        {
            m_TempMult = TMult;
        }

        /// <summary>
        /// Sets whether this scorecard handles exiting cars.
        /// </summary>
        /// <param name="Flag">True if this scorecard is active.</param>
        public void SetActive(bool Flag)
        {
            m_Active = Flag;
        }

        /// <summary>
        /// Sets whether this object is still scoring cars for exit.
        /// </summary>
        /// <param name="Flag">True if scoring should be taking place.</param>
        public void SetScoring(bool Flag)
        {
            m_Scoring = Flag;
        }

        /// <summary>
        /// Increments the total number of cars that exited.
        /// </summary>
        public void AddCar()
        {
            m_TotalCars++;
        }

        /// <summary>
        /// Adds to the total elapsed time for this scorecard.
        /// </summary>
        /// <param name="fTime">The time in seconds.</param>
        public void AddTime(float fTime)
        {
            m_TotalTime += fTime;
        }

        /// <summary>
        /// Adds an explicit bonus to this scorecard.
        /// </summary>
        /// <param name="val">The signed score value.</param>
        public void AddScore(int val)
        {
            m_Score += val;
        }

        /// <summary>
        /// Scores a car that exits, and updates bonuses including score feedback
        /// on success.
        /// </summary>
        /// <param name="ent">The car that is exiting.</param>
        public void ScoreEntity(Entity ent)
        {
            if (m_Active)
            {
                if (m_Scoring)
                {
                    // The exit log gets the raw group here; later steps may add 10 for a chain
                    // bonus or 20 for a bad car to this same last entry, so those steps must run
                    // after this Add.
                    m_CarsExit.Add(ent.Group());
                    PerformanceEntryScore.Scored++;
                    m_ScoredCars++;

                    if (m_AchievementUpdate)
                    {
                        Achievements.GetInstance().AddProgress("cars_home", 1);
                    }
                    int Score = (int)ent.EntityLife();
                    int Bonus = 0;
                    int GoodGroup = ent.Group();

                    // A bad car (type 1) does not count towards any group sequence.
                    if (ent.Type() == 1)
                    {
                        GoodGroup = -1;
                    }

                    // Reset each call so that it only holds a sequence if this car extended one; a
                    // bad car leaves it at 0.
                    m_TopCarSequence = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == GoodGroup)
                        {
                            m_CarSequence[i]++;
                            // The first car of a new run opens a fresh log entry; later cars in
                            // the run only update the count of entry 0.
                            if( m_CarSequence[i] == 1 )
                            {
                                ShiftLog();
                                m_ScoreLog[0].ItemType = 1;
                                m_ScoreLog[0].CarColour = i;
                                m_ScoreLog[0].Mult = this.Mult;
                                m_ScoreLog[0].Bonus = 0;
                                m_ScoreLog[0].Score = 0;
                            }
                            m_ScoreLog[0].Count = m_CarSequence[i];
                            m_TopCarSequence = m_CarSequence[i];                            
                            // Sound stage rises every ten cars in a row and is capped at 3, e.g. a
                            // run of 27 gives stage 2 and a run of 45 gives stage 3.
                            int k = m_CarSequence[i] / 10;
                            if (k > 3)
                            {
                                k = 3;
                            }
                            Cue snd = AudioManager.GetInstance().PlayFXCuePan(m_CarSounds[i * 10 + k], m_SoundPan);
                            // The pitch climbs through 0 to 9 within each block of ten cars.
                            snd.SetVariable("CueOutPitch", (float)(m_TopCarSequence % 10));
                           
                            if (m_CarSequence[i] % 10 == 0)
                            {
                                string ach = "chain_" + m_CarSequence[i];
                                Achievements.GetInstance().Activate(ach);
                            }
                        }
                        else
                        {
                            m_CarSequence[i] = 0;
                        }
                    }

                    // By default no special visual.
                    bool SpecialVisual = false;

                    // A zero sequence also gives 0 % 10 == 0, so the inner check against 1 is what
                    // stops bad cars and broken runs from earning a bonus.
                    if( m_TopCarSequence % 10 == 0 )
                    {
                        if (m_TopCarSequence > 1)
                        {
                            // Chains of 10 to 100 map to indices 1 to 10; at 110 and beyond the
                            // index passes the end of the name list and no bonus is given.
                            int BonusIndex = m_TopCarSequence / 10;
                            if (BonusIndex < this.BonusNameList.Count)
                            {
                                SpecialVisual = true;
                                m_ScoreLog[0].Bonus += BonusIndex;
                                bool BlueOysterBonus = false;
                                // For a chain of fifty blue cars with this profile option on, a
                                // fixed 25000 replaces the usual 5000.
                                if (GameProfile.BlueOyster() && BonusIndex == 5 && GameProfile.GroupColorName(GoodGroup) == "blue") {
                                    BlueOysterBonus = true;
                                }

                                if (!BlueOysterBonus) {
                                    Bonus = BonusIndex * 1000;
                                    m_Feedback.AddTextItem(new Vector2(640f, 675f), new Vector2(0.0f, 20.0f), this.BonusNameList[BonusIndex], 4f);
                                }
                                else {
                                    Bonus = 25000;
                                    m_Feedback.AddTextItem(new Vector2(640f, 675f), new Vector2(0.0f, 20.0f), "Blue Oyster (+25000)", 4f);
                                }
                                AudioManager.GetInstance().PlayFXCuePan("Score10", m_SoundPan);

                                // Add 10 to the last entry in the exit log.
                                m_CarsExit[m_CarsExit.Count - 1] += 10;

                                // This counter is static, so it is shared by all scorecards and is
                                // not reset by the constructor; the competence upgrade fires only
                                // when it reaches exactly 5.
                                m_Streaks++;
                                if (m_Streaks == 5)
                                {
                                    GameProfile.UpgradeCompetenceLevel(5);
                                }
                                // The bonus entry is inserted behind the current sequence entry:
                                // after the shift the sequence entry is in slot 1, so this line
                                // and the next write into slot 1, which is the bonus entry, and
                                // the sequence is moved back to slot 0 below.
                                ShiftLog();
                                m_ScoreLog[1].ItemType = 3;
                                m_ScoreLog[1].Bonus = 0;
                                m_ScoreLog[1].Mult = m_Mult;
                                m_ScoreLog[1].Score = Bonus;
                            }
                        }
                    }

                    if (ent.Type() == 1)
                    {
                        m_CarsExit[m_CarsExit.Count - 1] += 20;
                        // A bad car scores no points itself; it raises the multiplier by one, and
                        // that multiplier applies to all later cars.
                        m_Mult++;
                        m_Feedback.AddItem(new Vector3(ent.m_Position.X, 0f, ent.m_Position.Y), m_Mult, true, true, false);
                        ShiftLog();
                        m_ScoreLog[0].ItemType = 2;
                        m_ScoreLog[0].Bonus = 0;
                        m_ScoreLog[0].Mult = m_Mult;
                        m_ScoreLog[0].Score = 0;
                    }
                    else
                    {
                        m_ScoreLog[0].Score += Score;
                        // The achievement checks use the base score times the multiplier, before
                        // any chain bonus is added.
                        if (Score * this.Mult >= 7200) 
                        {
                            Achievements.GetInstance().Activate("score_7200");
                        }
                        if (Score * this.Mult >= 10800)
                        {
                            Achievements.GetInstance().Activate("score_10800");
                        }
                        // Feedback.
                        Score += Bonus;
                        Score *= Mult;
                        m_Score += Score;
                        Vector2 FeedPos = ent.m_Position + (Entity.RightVector(ent.m_Direction) * 0.08f);
                        m_Feedback.AddItem(new Vector3(FeedPos.X, 0f, FeedPos.Y), Score, false, true, SpecialVisual);
                    }
                }
                else
                {
                    // After scoring is switched off, exits are still logged and still play sounds,
                    // but they add no score.
                    m_CarsExit.Add(ent.Group());
                    // Car exits but doesn't trigger anything.
                    if (m_AchievementUpdate)
                    {
                        Achievements.GetInstance().AddProgress("cars_home", 1);
                    }
                    int ThisCar = ent.Group();
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == ThisCar)
                        {
                            m_CarSequence[i]++;
                            int k = m_CarSequence[i] / 10;
                            // Masking with 3 wraps the stage (a run of 40 gives stage 0), while
                            // the scoring path caps it at 3; these two paths differ.
                            k &= 3;
                            Cue snd = AudioManager.GetInstance().PlayFXCuePan("CarOut" + i.ToString() + "Stage" + k.ToString(), m_SoundPan);                         
                            snd.SetVariable("CueOutPitch", (float)(m_CarSequence[i] % 10));
                        }
                        else
                        {
                            m_CarSequence[i] = 0;
                        }
                    }
                }
            }
        }
    }
}
