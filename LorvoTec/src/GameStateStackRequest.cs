namespace LorvoTec
{
    //! a change to the state stack, carried out at the start of the stack's next Update
    public struct GameStateStackRequest
    {
        //! the state brought in (unused by Pop and DestroyToRoot)
        public GameState State;

        //! what to do
        public GameStateAction Action;
    }
}
