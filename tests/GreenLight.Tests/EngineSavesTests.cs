/*
 * Checks saving and loading through StorageManager, high-score tables, game progress with trial
 * locking, achievements and the threaded HighscoreComponent, each against a temporary folder. The
 * constructor points XNA_STORAGE_ROOT at a fresh DocFolder before StorageManager.Init, and Dispose
 * clears the variable and deletes the folder. Several tests call ThreadManager.Shutdown so that
 * saves queued on the worker thread reach disk before the test reloads or checks them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using LorvoTec;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace GreenLight.Tests
{
    // Writes a few bytes and remembers what it read back.
    class SavesTestConsumer : StorageConsumer
    {
        /// <summary>
        /// Data starts empty, and Loads counts how many times LoadData was called, so a load that
        /// never reached the consumer can be told apart from one that did.
        /// </summary>
        public byte[] Data = new byte[0];
        public int Loads;

        /// <summary>
        /// Reads the whole stream into a new array sized to its length, replacing Data.
        /// </summary>
        public override void LoadData(FileStream InputFile)
        {
            Loads++;
            Data = new byte[InputFile.Length];
            InputFile.ReadExactly(Data);
        }

        /// <summary>
        /// Writes Data unchanged, so the saved file holds exactly these bytes.
        /// </summary>
        public override void SaveData(FileStream OutputFile)
        {
            OutputFile.Write(Data, 0, Data.Length);
        }
    }

    // Storage, hi-score tables, progress, achievements and the high-score component, each test on
    // its own XNA_STORAGE_ROOT.
    public class EngineSavesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly DocFolder m_Docs = new DocFolder();

        public EngineSavesTests()
        {
            // This must be set before Init, which the asserted file path shows placing storage
            // under Root/Storage.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", Path.Combine(m_Docs.Root, "Storage"));
            // The first argument names the container folder, which is SavesTest in the asserted
            // path.
            GameProgress.SetTitle("SavesTest", "ST");
            StorageManager.GetInstance().Init();
        }

        public void Dispose()
        {
            // Clears the variable so later tests do not write into the deleted folder.
            Environment.SetEnvironmentVariable("XNA_STORAGE_ROOT", null);
            m_Docs.Dispose();
        }

        [Fact]
        public void ConsumerSavesAndLoadsInTheTitleContainer()
        {
            Assert.Equal(StorageState.OK, StorageManager.GetInstance().State);
            SavesTestConsumer saved = new SavesTestConsumer();
            saved.Data = new byte[] { 1, 2, 3 };
            StorageManager.GetInstance().SaveStorage("Test.bin", saved);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(m_Docs.Root, "Storage", "SavesTest", "Test.bin")));

            SavesTestConsumer loaded = new SavesTestConsumer();
            StorageManager.GetInstance().LoadStorage("Test.bin", loaded);
            // The missing file never reaches the consumer, so Data keeps the bytes from the first
            // load and Loads stays at 1.
            StorageManager.GetInstance().LoadStorage("Missing.bin", loaded);
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.Data);
            Assert.Equal(1, loaded.Loads);
        }

        [Fact]
        public void StorageErrorReachesTheTopState()
        {
            GameStateStack stack = CoreTestState.NewStack();
            CoreTestState bottom = new CoreTestState("bottom"), top = new CoreTestState("top");
            CoreTestState.Request(GameStateAction.Push, bottom);
            CoreTestState.Request(GameStateAction.Push, top);
            stack.Update(0.1f);

            // Setting TriggerError makes the next Update raise a storage error and clear the flag.
            StorageManager.GetInstance().TriggerError = true;
            StorageManager.GetInstance().Update();
            stack.Update(0.1f);
            // Two stack updates still give the top state a single error, and the bottom state gets
            // none.
            stack.Update(0.1f);

            Assert.Equal(1, top.StorageErrors);
            Assert.Equal(0, bottom.StorageErrors);
            Assert.False(StorageManager.GetInstance().TriggerError);
        }

        [Fact]
        public void TableLoadsDefaultsTakesAScoreSortsCropsAndReloads()
        {
            // Write returns a Data-relative doc name that the table loads when no saved file
            // exists.
            string defaults = m_Docs.Write("<Scores>" +
                "<Entry><Name>Ann</Name><Score>300</Score><Data>3</Data></Entry>" +
                "<Entry><Name>Bob</Name><Score>200</Score><Data>2</Data></Entry>" +
                "<Entry><Name>Cy</Name><Score>100</Score><Data>0</Data></Entry>" +
                "</Scores>");
            HighScoreTableSimple table = new HighScoreTableSimple("Map1", defaults);
            table.Load();
            Assert.Equal(3, table.Count());
            Assert.Equal("Ann", table.Entry(0).Name);

            HighScoreTableEntry mine = new HighScoreTableEntry();
            mine.Name = "Me";
            mine.Score = 200;
            mine.Data = 5;
            // The new 200 ties with Bob, so after sorting Bob stays ahead of Me, and cropping to
            // three drops Cy at 100.
            table.AddEntry(mine);
            table.SortAndCrop(3);
            Assert.Equal(new[] { "Ann", "Bob", "Me" }, new[] { table.Entry(0).Name, table.Entry(1).Name, table.Entry(2).Name });
            table.Save();

            // A second table with the same name reads the saved file instead of the defaults,
            // keeping Me and its Data of 5.
            HighScoreTableSimple reloaded = new HighScoreTableSimple("Map1", defaults);
            reloaded.Load();
            Assert.Equal(3, reloaded.Count());
            Assert.Equal("Me", reloaded.Entry(2).Name);
            Assert.Equal(5, reloaded.Entry(2).Data);

            // ResetTable goes back to the defaults, so Cy returns at index 2.
            reloaded.ResetTable();
            Assert.Equal("Cy", reloaded.Entry(2).Name);
        }

        [Fact]
        public void ProgressItemsUnlockButTheTrialKeepsThemLocked()
        {
            // Map1 is open and marked for trial, Map2 is locked and unlocked by using Map1, and
            // Map3 is locked with no trigger.
            string init = m_Docs.Write("<Progress>" +
                "<Map1><Desc>first</Desc><DescInTrial>try it</DescInTrial><Trial>true</Trial></Map1>" +
                "<Map2><TriggerDesc>play Map1</TriggerDesc><Locked>true</Locked><Trigger>Map1</Trigger></Map2>" +
                "<Map3><Locked>true</Locked></Map3>" +
                "</Progress>");
            GameProgress progress = GameProgress.GetInstance();
            progress.LoadInital(init);
            // The first half runs in simulated trial mode, the value the finally block restores.
            Assert.True(progress.IsTrial());
            Assert.Equal("play Map1", progress.FindItem("Map2").TriggerDesc);
            Assert.True(progress.IsItemNew("Map1"));

            progress.UsedItem("Map1");
            progress.SetGlobalUnlock();
            Assert.False(progress.IsItemNew("Map1"));
            // In trial, neither a trigger nor the global unlock opens a locked item.
            Assert.False(progress.IsItemAvailable("Map2"));
            Assert.False(progress.IsItemAvailable("Map3"));
            // Shutdown lets the worker thread finish the queued progress save, so Load below reads
            // it.
            ThreadManager.GetInstance().Shutdown();

            try
            {
                Guide.SimulateTrialMode = false;
                // LoadInital resets to the doc, so Map2 is locked again until the saved state is
                // loaded.
                progress.LoadInital(init);
                Assert.False(progress.IsItemAvailable("Map2"));
                progress.Load();
                // The saved global unlock now opens both locked items, and Map1 keeps its used
                // state.
                Assert.True(progress.IsItemAvailable("Map2"));
                Assert.True(progress.IsItemAvailable("Map3"));
                Assert.False(progress.IsItemNew("Map1"));

                progress.LoadInital(init);
                progress.UsedItem("Map1");
                // Outside trial, using Map1 triggers Map2, which is available and new, while Map3
                // has no trigger and stays locked.
                Assert.True(progress.IsItemNew("Map2"));
                Assert.False(progress.IsItemAvailable("Map3"));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                // Also ends any save queued inside the try block before the next test starts.
                ThreadManager.GetInstance().Shutdown();
            }
        }

        [Fact]
        public void AchievementActivatesOnceAtItsMaxAndIsPendingOnce()
        {
            Achievements ach = Achievements.GetInstance();
            // The singleton keeps state between tests, so it is cleared first and again at the
            // end.
            ach.Reset();
            Achievement rivals = ach.List.Find(a => a.Id == "game_over_vs");

            // One step short of ProgressMax gives no tick and nothing pending.
            ach.AddProgress("game_over_vs", rivals.ProgressMax - 1);
            Assert.False(rivals.Tick);
            Assert.Null(ach.PopPending());
            // Going past the maximum leaves Progress clamped at ProgressMax.
            ach.AddProgress("game_over_vs", 5);
            ach.Activate("game_over_vs");
            Assert.True(rivals.Tick);
            Assert.Equal(rivals.ProgressMax, rivals.Progress);
            // The activated achievement is handed out once, and a second pop gives null.
            Assert.Same(rivals, ach.PopPending());
            Assert.Null(ach.PopPending());
            Assert.False(ach.AreAllActive());

            // The save is queued on the worker thread, and Shutdown waits for it before Reset and
            // Load read it back, restoring Tick but not the pending entry.
            ach.ScheduleSave();
            ThreadManager.GetInstance().Shutdown();
            ach.Reset();
            ach.Load();
            Assert.True(rivals.Tick);
            Assert.Null(ach.PopPending());
            ach.Reset();
        }

        [Fact]
        public void HighscoreComponentSavesMessagesAndRankedScoresAndIsFinalisedAfterShutdown()
        {
            HighscoreComponent component = new HighscoreComponent(null, null, GameProgress.GetTitle());
            // ThreadRun runs on a thread owned by ThreadManager, so Shutdown ends it and sets the
            // static Finalised flag.
            ThreadManager.GetInstance().AddThread(new Thread(component.ThreadRun));
            component.SetNewGlobalMessage("motd", "old");
            // The second motd message replaces the first, so only "hello" comes back after
            // reloading.
            component.SetNewGlobalMessage("motd", "hello");
            component.SetNewGlobalMessage("ban", "Player1");
            component.AddHighscore(3, "Low", 5, "1");
            component.AddHighscore(3, "High", 9, "3");
            // The scores are added out of order, and GetHighscores returns them highest first: 9,
            // 7, 5.
            component.AddHighscore(3, "Mid", 7, "2");
            Assert.False(HighscoreComponent.Finalised);

            ThreadManager.GetInstance().Shutdown();
            Assert.True(HighscoreComponent.Finalised);

            HighscoreComponent reloaded = new HighscoreComponent(null, null, GameProgress.GetTitle());
            reloaded.DoLoadFromDisk();
            Assert.Single(reloaded.GetGlobalMessages());
            Assert.Equal("hello", reloaded.GetGlobalMessages()[0].Message);
            // The array has room for four entries, but the count asked for and returned is three.
            Highscore[] Ranks = new Highscore[4];
            Assert.Equal(3, reloaded.GetHighscores(Ranks, 3));
            Assert.Equal(new[] { "High", "Mid", "Low" }, Ranks.Take(3).Select(h => h.Gamer));
        }
    }
}
