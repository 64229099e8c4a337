using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! the name and picture shown for one pad
    public class PlayerProfile
    {
        //! shown name; the player may type another
        public string Name;

        //! shown picture
        public Texture2D Icon;

        //! the gamer on the pad may buy the game
        public bool CanPurchase;
    }
}
