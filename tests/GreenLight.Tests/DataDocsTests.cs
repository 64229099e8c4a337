using System;
using System.IO;
using GreenLightProject;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace GreenLight.Tests
{
    // The game's own data docs, from the Content folder copied next to the tests.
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
    }
}
