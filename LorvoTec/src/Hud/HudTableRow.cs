using System.Collections.Generic;

namespace LorvoTec.Hud
{
    //! one row of a HudTable: its cells, left to right, in columns of equal width
    public class HudTableRow
    {
        internal List<HudTableRowItem> m_Items = new List<HudTableRowItem>();

        //! optional hook run before the cells are drawn; it may change their colour
        public HudTableRowCustomDraw CustomDraw;

        public void AddItem(HudTableRowItem Item)
        {
            m_Items.Add(Item);
        }

        public HudTableRowItem GetItem(int Index)
        {
            return m_Items[Index];
        }
    }
}
