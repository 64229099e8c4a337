using System.Collections.Generic;

namespace LorvoTec.Hud
{
    //! works on the items of one group of a page, and on one text item in it
    public class HudGroupUtil
    {
        //! the group's items
        List<HudItem> m_Items;

        //! the text item that Text and GetFormat go to, or null
        HudText m_TextItem;

        //! TextItem names the group's text item ("" for none)
        public HudGroupUtil(HudPage Page, string Group, string TextItem)
        {
            m_Items = Page.FindItemsByGroup(Group);
            m_TextItem = (HudText)GetItem(TextItem);
        }

        public List<HudItem> Items { get { return m_Items; } }

        public string Text { set { m_TextItem.Text = value; } }

        public StringFormat GetFormat()
        {
            return m_TextItem.GetFormat();
        }

        //! the group's item of that name, or null
        public HudItem GetItem(string Name)
        {
            foreach (HudItem Item in m_Items)
            {
                if (Item.Name == Name)
                    return Item;
            }
            return null;
        }

        public bool Enabled
        {
            set
            {
                foreach (HudItem Item in m_Items)
                    Item.Enabled = value;
            }
        }

        public float Alpha
        {
            set
            {
                foreach (HudItem Item in m_Items)
                    Item.m_Alpha = value;
            }
        }

        //! the pad the group's items read
        public void SetInputIndex(int Index)
        {
            foreach (HudItem Item in m_Items)
                Item.m_InputIndex = Index;
        }
    }
}
