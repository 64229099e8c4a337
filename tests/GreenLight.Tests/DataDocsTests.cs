using System;
using System.IO;
using GreenLightProject;
using GreenLightProject.GameGraph;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GreenLight.Tests
{
    // The game's own data docs and maps, from the Content folder copied next to the tests.
    public class DataDocsTests
    {
        [Fact]
        public void EveryPreCachedDocAndEveryLayoutLoads()
        {
            ContentManager content = new ContentManager(null, "Content");
            TextureManager.GetInstance().Initialise(content);
            PropertyDocCache.GetInstance().Initalise(content);

            // One missing or broken doc throws and stops the start-up load.
            PreCache.Docs();

            // Every layout, ErrorHudLayout included, builds a page with items.
            string[] layouts = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content", "Data", "HudPages"), "*.xml");
            Assert.Contains(layouts, f => Path.GetFileName(f) == "ErrorHudLayout.xml");
            foreach (string file in layouts)
            {
                PropertyDoc doc = PropertyDocCache.GetInstance().PropertyDoc("Data\\HudPages\\" + Path.GetFileNameWithoutExtension(file));
                Assert.NotEmpty(HudPage.LoadFromDoc(doc).Items);
            }
        }

        // Each map loads through GameWorld.Init, and every car queued at its spawns reaches a
        // destination of its group while the lights are switched in turn.
        [Fact]
        public void EveryMapDeliversQueuedCars()
        {
            Game game = new Game();
            GraphicsDevice device = new GraphicsDeviceManager(game).GraphicsDevice;
            ContentManager content = new ContentManager(game.Services, "Content");
            Camera.FullViewPort = device.Viewport;
            TextureManager.GetInstance().Initialise(content);
            ShaderManager.GetInstance().Initialise(content);
            PropertyDocCache.GetInstance().Initalise(content);
            AudioManager.GetInstance().Initialise("Content\\Audio\\", "AudioProject.xgs");
            AudioManager.GetInstance().LoadBanks();
            GameProfile.GetInstance();

            foreach (string map in new string[] { "Default", "Tutorial", "Design1", "Design2", "Design3", "Design4", "Design5" })
            {
                GameWorld world = new GameWorld();
                world.Init(device, content, "Data\\" + map, Camera.FullViewPort, 1.0f);
                world.CreateQueues(false, Vector2.Zero, false);
                // The player starts on node 0, which must be a light.
                world.TrafficManager.AddPlayer(0, false, 0, 0);
                world.TrafficManager.Prime();
                world.ScoreCard.SetActive(true);

                Random rand = new Random(1);
                // 40 cars queued one a second, then 50 seconds to clear; every light switches every 4 seconds.
                for (int frame = 0; frame < 900; frame++)
                {
                    if (frame < 400 && frame % 10 == 0)
                    {
                        world.SpawnToQueue();
                    }
                    if (frame % 40 == 0)
                    {
                        for (int i = 0; i < world.TrafficManager.LightCount(); i++)
                        {
                            world.TrafficManager.FlipLight(i);
                        }
                    }
                    world.SpawnFlush(rand);
                    world.Update(0.1f, false);
                }
                Assert.True(world.ScoreCard.SocredCars == 40, map + " delivered " + world.ScoreCard.SocredCars + " of 40 cars");
            }
        }
    }
}
