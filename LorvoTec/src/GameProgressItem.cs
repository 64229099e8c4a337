namespace LorvoTec
{
    //! one unlockable item, e.g. a map
    public class GameProgressItem
    {
        public string Id;
        //! shown when it is open
        public string Desc;
        //! shown in the trial
        public string DescInTrial;
        //! shown while it is locked: how to unlock it
        public string TriggerDesc;
        //! id of the item whose use unlocks it, "" for none
        public string Trigger;
        //! open in the trial
        public bool Trial;
        //! locked in the full game
        public bool Locked;
        //! played at least once
        public bool Used;
    }
}
