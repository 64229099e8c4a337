/*
 * Tests the HUD layer. Each test writes layout XML into a temporary doc folder and loads it as a
 * HudPage. It then looks items up by name and by group, resets them to their loaded values, draws
 * with a group alpha, and drives a menu with simulated pad input. Two probe classes record side
 * effects the page itself does not expose. The menu test shares singletons and static fields with
 * other tests, so it resets them before use and clears pad and input state afterwards.
 */
using System;
using System.Collections.Generic;
using GreenLightProject;
using GreenLightProject.GameStates;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static GreenLight.Tests.GameDriver;

namespace GreenLight.Tests
{
    // A state a menu entry can push by its full name.
    class HudProbeState : GameState
    {
        /// <summary>
        /// Set by the constructor, so it holds the instance most recently created. The menu test
        /// clears it to null first, so a non-null value afterwards shows the menu built one.
        /// </summary>
        public static HudProbeState Last;

        public HudProbeState()
        {
            Last = this;
        }
    }

    // Notes the colour the table hands to a row hook.
    class HudRowProbe : HudTableRowCustomDraw
    {
        public Vector4 Seen;

        public override bool Draw(HudTableRow Row, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, float Alpha)
        {
            // Keeps the colour the table set on this row before calling the hook. Its W carries
            // the combined alpha that the group test checks.
            Seen = Col;
            return true;
        }
    }

    // Layout docs into pages, the group helper, and menus that start states and events.
    public class HudTests : IDisposable
    {
        // Two groups, each with an item "Name", and one item of each type.
        const string Layout =
            "<Page>" +
            "<Text><Name>Title</Name><Centre>640 100</Centre><Font>DEBUG</Font><Text>hello</Text></Text>" +
            "<Text><Name>Name</Name><Group>A</Group><Centre>100 200</Centre><Font>DEBUG</Font><Text>a</Text></Text>" +
            "<Table><Name>Rows</Name><Group>A</Group><Centre>640 360</Centre><Size>600 400</Size><Font>DEBUG</Font><RowHeight>40</RowHeight></Table>" +
            "<Text><Name>Name</Name><Group>B</Group><Centre>100 300</Centre><Font>DEBUG</Font><Text>b</Text></Text>" +
            "<Table><Name>Rows</Name><Group>B</Group><Centre>640 360</Centre><Size>600 400</Size><Font>DEBUG</Font><RowHeight>40</RowHeight></Table>" +
            "<Panel><Name>Logo</Name><Centre>640 360</Centre><Size>256 128</Size><Colour>255 0 0 255</Colour><Enabled>false</Enabled></Panel>" +
            "<PanelProgress><Name>Volume</Name><Group>B</Group><Centre>640 500</Centre><Size>200 20</Size></PanelProgress>" +
            "</Page>";

        /// <summary>
        /// Owns the written docs and the content manager the font is loaded from. xUnit builds a
        /// new test-class instance for every test, so each test gets its own folder, released in
        /// Dispose.
        /// </summary>
        readonly DocFolder m_Docs = new DocFolder();

        public HudTests()
        {
            // Every layout item names the DEBUG font, so it must be registered before any page
            // loads.
            FontManager.GetInstance().AddFont(FontEnum.DEBUG, m_Docs.Content.Load<SpriteFont>("DebugFont"));
        }

        public void Dispose()
        {
            m_Docs.Dispose();
        }

        HudPage LoadPage(string xml)
        {
            // Write returns the doc name, and the cache resolves that name to the parsed doc.
            return HudPage.LoadFromDoc(PropertyDocCache.GetInstance().PropertyDoc(m_Docs.Write(xml)));
        }

        [Fact]
        public void LayoutLoadsTypedItemsFoundByNameAndGroup()
        {
            HudPage page = LoadPage(Layout);

            // Seven top-level elements give seven items; the repeated "Name" and "Rows" entries
            // stay as separate items.
            Assert.Equal(7, page.Items.Count);
            Assert.Equal("hello", ((HudText)page.FindItemByName("Title")).Text);
            HudPanel logo = (HudPanel)page.FindItemByName("Logo");
            Assert.Equal(new Vector2(640, 360), logo.Centre);
            Assert.Equal(new Vector2(256, 128), logo.Size);
            Assert.Equal(new Color(255, 0, 0, 255), logo.Colour);
            Assert.False(logo.Enabled);
            Assert.IsType<HudPanelProgress>(page.FindItemByName("Volume"));
            // An unknown name gives null rather than an exception.
            Assert.Null(page.FindItemByName("Missing"));

            // Names repeat across groups: each group finds its own.
            List<HudItem> groupB = page.FindItemsByGroup("B");
            // Group B keeps layout order (text, table, progress panel), so groupB[2] is the Volume
            // panel, which has no Enabled element.
            Assert.Equal(3, groupB.Count);
            // GetItem searches only its own group, so "Name" finds "b" here even though group A's
            // "a" comes first in the page.
            Assert.Equal("b", ((HudText)new HudGroupUtil(page, "B", "Name").GetItem("Name")).Text);
            Assert.IsType<HudTable>(new HudGroupUtil(page, "A", "").GetItem("Rows"));

            // ResetItems brings back the layout's values.
            logo.Enabled = true;
            ((HudText)page.FindItemByName("Title")).Text = "changed";
            page.SetEnableGroup("B", false);
            Assert.False(groupB[2].Enabled);
            // Restores values from the layout: the logo goes back to disabled, Volume goes back to
            // enabled, and the title text returns to "hello".
            page.ResetItems();
            Assert.False(logo.Enabled);
            Assert.True(groupB[2].Enabled);
            Assert.Equal("hello", ((HudText)page.FindItemByName("Title")).Text);
        }

        [Fact]
        public void GroupUtilSetsTextAndAlphaOnItsGroupOnly()
        {
            HudPage page = LoadPage(Layout);
            HudRowProbe rowA = new HudRowProbe();
            HudRowProbe rowB = new HudRowProbe();
            foreach (HudRowProbe probe in new[] { rowA, rowB })
            {
                HudTableRow row = new HudTableRow();
                row.CustomDraw = probe;
                row.AddItem(new HudTableRowItem());
                string group = (probe == rowA) ? "A" : "B";
                ((HudTable)new HudGroupUtil(page, group, "").GetItem("Rows")).Rows.Add(row);
            }

            HudGroupUtil util = new HudGroupUtil(page, "A", "Name");
            util.Text = "set";
            util.Alpha = 0.5f;
            // Group A's alpha multiplies the page alpha: 0.5 × 0.8 = 0.4 for row A. Group B is
            // untouched, so row B sees 0.8.
            page.Draw(new SpriteBatch(null), 0.8f);

            Assert.Equal("set", ((HudText)util.GetItem("Name")).Text);
            Assert.Equal("b", ((HudText)new HudGroupUtil(page, "B", "Name").GetItem("Name")).Text);
            Assert.Equal(0.4f, rowA.Seen.W, 3);
            Assert.Equal(0.8f, rowB.Seen.W, 3);

            // Enabled is also scoped to the group: A's first item turns off and B's first item
            // stays on.
            util.Enabled = false;
            Assert.False(page.FindItemsByGroup("A")[0].Enabled);
            Assert.True(page.FindItemsByGroup("B")[0].Enabled);
        }

        // Presses the buttons on pad Two for one frame, then releases them, updating the page each frame.
        static void Press(HudPage page, params Buttons[] buttons)
        {
            // Pad and Idle come from the statically imported GameDriver. Input is sampled once
            // with the buttons held and once released, so the next Press starts from a released
            // state.
            GamePad.SetState(PlayerIndex.Two, Pad(buttons));
            InputManager.GetInstance().Update();
            page.Update(0.016f);
            GamePad.SetState(PlayerIndex.Two, Idle);
            InputManager.GetInstance().Update();
            page.Update(0.016f);
        }

        [Fact]
        public void MenuMovesOnDPadAndStartsStateAndEventOnA()
        {
            // The menu's Push entry names a state by type. The assembly-qualified name lets it be
            // resolved from this test assembly.
            string probe = typeof(HudProbeState).AssemblyQualifiedName;
            string list = m_Docs.Write(
                "<Menu>" +
                "<Item><Text>first</Text><Push>" + probe + "</Push></Item>" +
                "<Item><Text>versus</Text><Event>SeedVS</Event><Push>" + probe + "</Push></Item>" +
                "<Item><Text>coop</Text><Event>SeedCoop</Event></Item>" +
                "</Menu>");
            GameStateStack.GetInstance().Initialise(null, null, new GameTypeProvider(), new GameEventProvider());
            InputManager.GetInstance().Reset();
            // The session item keyed by "menulist::" plus the doc name holds the selected index as
            // a string. "2" opens the menu on "coop", so one down wraps to "0", and two ups go 0 →
            // 2 → 1.
            GameProgress.GetInstance().SetSessionItem("menulist::" + list, "2");
            // Cleared so that the true value after A shows the "versus" entry's SeedVS event ran.
            GameStateLobbyMult.ModeVS = false;
            HudProbeState.Last = null;

            HudPage page = LoadPage("<Page><Menu><Name>Menu</Name><Centre>640 300</Centre><Size>300 40</Size>" +
                "<List>" + list + "</List><Font>DEBUG</Font></Menu></Page>");
            // Input index 1 is PlayerIndex.Two, the pad Press uses.
            page.SetInputIndex(1);

            // Opens on the kept entry; down wraps to the first, up comes back to the last.
            Press(page, Buttons.DPadDown);
            Assert.Equal("0", GameProgress.GetInstance().GetSessionItem("menulist::" + list));
            Press(page, Buttons.DPadUp);
            Press(page, Buttons.DPadUp);
            Assert.Equal("1", GameProgress.GetInstance().GetSessionItem("menulist::" + list));

            // Pad One is not the menu's pad.
            GamePad.SetState(PlayerIndex.One, Pad(Buttons.A));
            InputManager.GetInstance().Update();
            page.Update(0.016f);
            // Pad One's A reached the input manager but not this menu, so no state was created.
            Assert.Null(HudProbeState.Last);

            Press(page, Buttons.A);
            // Pads and input are shared singletons; clearing them keeps the held A from reaching
            // later tests.
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            GamePad.SetState(PlayerIndex.Two, new GamePadState());
            InputManager.GetInstance().Reset();
            Assert.True(GameStateLobbyMult.ModeVS);
            Assert.NotNull(HudProbeState.Last);
            // The pushed state only reaches the top of the stack on the stack's next Update.
            Assert.False(GameStateStack.GetInstance().IsTop(HudProbeState.Last));
            GameStateStack.GetInstance().Update(0.016f);
            Assert.True(GameStateStack.GetInstance().IsTop(HudProbeState.Last));
        }
    }
}
