namespace LorvoTec
{
    //! one achievement: unlocked at once, or when its progress reaches ProgressMax
    public class Achievement
    {
        //! id the game activates it by, e.g. "amb_success"
        public string Id;
        public string Name;
        public string Description;
        //! progress so far, for achievements with a ProgressMax
        public int Progress;
        //! 0 for achievements without progress
        public int ProgressMax;
        //! unlocked
        public bool Tick;

        public Achievement(string id, string name, string description, int progressMax)
        {
            Id = id;
            Name = name;
            Description = description;
            ProgressMax = progressMax;
        }

        //! shows a progress count
        public bool HasProgress { get { return ProgressMax > 0; } }
    }
}
