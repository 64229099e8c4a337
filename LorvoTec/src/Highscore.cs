namespace LorvoTec
{
    //! one score or message held by the HighscoreComponent
    public class Highscore
    {
        //! gamertag, or for a message its kind ("motd", "motw", "motm")
        public string Gamer;
        public long Score;
        public string Message;

        //! one line: gamer, score, message, tab-separated
        public void Encode(StringFormat Format)
        {
            Format.Reset();
            Format.AddFormatString(Gamer);
            Format.AddFormatString("\t");
            Format.AddFormatString(Score.ToString());
            Format.AddFormatString("\t");
            Format.AddFormatString(Message);
        }
    }
}
