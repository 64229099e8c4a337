namespace LorvoTec.Hud
{
    //! what a table cell shows: Text its Text, Numeric and Default its iValue
    public enum HudTableRowItemType
    {
        Default,
        Numeric,
        Text
    }
}
