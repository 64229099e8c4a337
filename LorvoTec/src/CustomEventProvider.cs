namespace LorvoTec
{
    //! carries out the game's events that data names; the game supplies it
    public abstract class CustomEventProvider
    {
        //! carry out the named event
        public abstract void Trigger(string EventName);
    }
}
