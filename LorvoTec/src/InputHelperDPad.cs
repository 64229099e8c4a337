using Microsoft.Xna.Framework.Input;

namespace LorvoTec
{
    //! menu directions of one player: a press, repeated while held, from the DPad or left stick
    public class InputHelperDPad
    {
        public bool m_Up;
        public bool m_Down;
        public bool m_Left;
        public bool m_Right;

        //! read the directions of this frame
        public void Update(InputPlayer Player)
        {
            m_Up = Player.DirectionPressed(Buttons.DPadUp);
            m_Down = Player.DirectionPressed(Buttons.DPadDown);
            m_Left = Player.DirectionPressed(Buttons.DPadLeft);
            m_Right = Player.DirectionPressed(Buttons.DPadRight);
        }
    }
}
