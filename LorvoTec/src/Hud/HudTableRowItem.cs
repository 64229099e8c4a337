namespace LorvoTec.Hud
{
    //! one cell of a HudTableRow
    public class HudTableRowItem
    {
        public HudTableRowItemType Type;
        public string Text;
        public int iValue;
    }
}
