namespace LorvoTec
{
    //! what a GameStateStackRequest does to the stack
    public enum GameStateAction
    {
        //! put the state on top
        Push,
        //! remove the top state
        Pop,
        //! remove every state but the bottom (root) one
        DestroyToRoot,
        //! remove every state, then put the state in as the new base
        ClearAndPush,
        //! remove the top state and put the state in its place
        Replace,
    }
}
