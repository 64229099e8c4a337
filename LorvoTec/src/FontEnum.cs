namespace LorvoTec
{
    //! the fonts FontManager holds, one name per font; GLPMain.LoadContent registers each of them
    public enum FontEnum
    {
        DEBUG,
        SCORE_FEEDBACK,
        SFUI_Verdana14,
        SFUI_Verdana16,
        SFUI_Title,
        SFUI_TitleMedium,
        SFUI_TitleSmall,
        XBOXPAD,
        DealerPlateMedium,
        QuantumMedium,
        QuantumMedium2x,
        TrebuchetMS12,
        TrebuchetMS14,
        FONT_KROFTY
    }
}
