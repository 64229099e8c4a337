// Layout docs (Content/Data/HudPages/<name>.xml), read by HudPage.LoadFromDoc:
//   Each child of the root element is one item; its tag is the item type: Item (draws nothing),
//   Text, Panel, PanelProgress, Table or Menu (class LorvoTec.Hud.Hud<tag>). Keys of every item:
//     Name      text, unique within the item's group
//     Centre    "x y", the centre in screen pixels (1280 x 720)
//     Group     text, optional ("" = no group)
//     Size      "w h" in pixels, optional (0 0)
//     Colour    "r g b a", 0-255, optional (255 255 255 255)
//     Enabled   true/false, optional (true)
//   Text: Font (a FontEnum name), Text (optional); drawn centred on Centre.
//   Panel, PanelProgress: Texture (a TextureManager name, optional; no texture draws nothing);
//     PanelProgress draws only the left part given by ProgressValue, set by the game.
//   Table: Font, RowHeight (pixels); the game fills the rows, drawn down from the top-left, each
//     row's cells in columns of equal width.
//   Menu: List (a menu list doc, e.g. Data\MainMenu), Font; entries drawn from Centre down, Size.Y apart.
// Menu list docs (e.g. Content/Data/MainMenu.xml): each child of the root is one entry; its
//   children, in order: Text (shown), then steps carried out on A: Event (a name for the game's
//   CustomEventProvider) and/or a GameStateAction name (Push, Pop, DestroyToRoot, ClearAndPush,
//   Replace) holding the full class name of the state to create ("" for none), e.g.
//   <Entry><Text>versus</Text><Event>SeedVS</Event><Replace>GreenLightProject.GameStates.GameStateLobbyMult</Replace></Entry>
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a screen's HUD: the items of a layout doc, updated and drawn in doc order
    public class HudPage
    {
        //! content of the game, set at start-up
        public static ContentManager m_Content;

        //! the items, in doc order
        List<HudItem> m_Items = new List<HudItem>();

        public List<HudItem> Items { get { return m_Items; } }

        //! build the items a layout doc lists, each at its layout values
        public static HudPage LoadFromDoc(PropertyDoc Doc)
        {
            HudPage Page = new HudPage();
            foreach (PropertyNode Node in Doc.GetRoot().Children())
            {
                HudItem Item = (HudItem)Activator.CreateInstance(Type.GetType("LorvoTec.Hud.Hud" + Node.GetName()));
                Item.Load(Node);
                Item.Reset();
                Page.m_Items.Add(Item);
            }
            return Page;
        }

        //! the first item of that name, in any group, or null
        public HudItem FindItemByName(string Name)
        {
            foreach (HudItem Item in m_Items)
            {
                if (Item.Name == Name)
                    return Item;
            }
            return null;
        }

        //! the items of a group (empty when there are none)
        public List<HudItem> FindItemsByGroup(string Group)
        {
            List<HudItem> Items = new List<HudItem>();
            foreach (HudItem Item in m_Items)
            {
                if (Item.m_Group == Group)
                    Items.Add(Item);
            }
            return Items;
        }

        public void SetEnableGroup(string Group, bool Enabled)
        {
            foreach (HudItem Item in FindItemsByGroup(Group))
                Item.Enabled = Enabled;
        }

        //! every item back to its layout values
        public void ResetItems()
        {
            foreach (HudItem Item in m_Items)
                Item.Reset();
        }

        public void Update(float fDeltaTime)
        {
            foreach (HudItem Item in m_Items)
            {
                if (Item.Enabled)
                    Item.Update(fDeltaTime);
            }
        }

        public void Draw(SpriteBatch Batch, float Alpha)
        {
            foreach (HudItem Item in m_Items)
            {
                if (Item.Enabled)
                    Item.Draw(Batch, Alpha);
            }
        }

        //! the pad every item reads (the menu moves on it)
        public void SetInputIndex(int Index)
        {
            foreach (HudItem Item in m_Items)
                Item.m_InputIndex = Index;
        }

        //! drop the items
        public void Shutdown()
        {
            m_Items.Clear();
        }
    }
}
