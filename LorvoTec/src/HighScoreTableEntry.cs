namespace LorvoTec
{
    //! one row of a local hi-score table
    public class HighScoreTableEntry
    {
        public string Name;
        public int Score;
        //! extra column, 0 for none
        public int Data;
    }
}
