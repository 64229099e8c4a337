using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! one profile per pad, made again whenever the gamer signed in on that pad changes
    public class PlayerProfileManager
    {
        //! pads
        const int MaxPads = 4;

        //! singleton
        static PlayerProfileManager Inst;

        //! one profile per pad
        PlayerProfile[] m_Profiles;

        //! gamertag each profile was made from, null for a stock profile
        string[] m_GamerTags;

        //! pictures for pads 0-3
        Texture2D[] m_StockIcons;

        //! a profile was made again this frame
        bool m_HasChanged;

        //! singleton
        public static PlayerProfileManager GetInstance()
        {
            if (Inst == null)
            {
                Inst = new PlayerProfileManager();
            }
            return Inst;
        }

        //! true on the frame a profile was made again
        public bool HasChanged { get { return m_HasChanged; } }

        //! start every pad on its stock profile
        public void Init(Texture2D[] StockIcons)
        {
            m_StockIcons = StockIcons;
            m_Profiles = new PlayerProfile[MaxPads];
            m_GamerTags = new string[MaxPads];
            for (int i = 0; i < MaxPads; i++)
            {
                m_Profiles[i] = new PlayerProfile();
                MakeProfile(i, null);
            }
        }

        //! follow sign-ins and sign-outs; call once a frame
        public void Update()
        {
            m_HasChanged = false;
            for (int i = 0; i < MaxPads; i++)
            {
                SignedInGamer Player = GamerHelper.GetSignedInGamer((PlayerIndex)i);
                string Tag = Player == null ? null : Player.Gamertag;
                if (Tag != m_GamerTags[i])
                {
                    MakeProfile(i, Player);
                    m_HasChanged = true;
                }
            }
        }

        //! the profile of a pad
        public PlayerProfile Profile(int Index)
        {
            return m_Profiles[Index];
        }

        //! name from the gamer, or the stock name when nobody is signed in
        void MakeProfile(int Index, SignedInGamer Player)
        {
            PlayerProfile P = m_Profiles[Index];
            m_GamerTags[Index] = Player == null ? null : Player.Gamertag;
            P.Name = Player == null ? "Guest" + (Index + 1) : Player.Gamertag;
            P.Icon = m_StockIcons[Index];
            P.CanPurchase = Player != null && Player.IsSignedInToLive;
        }
    }
}
