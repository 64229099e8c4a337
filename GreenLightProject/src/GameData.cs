/*
 * Holds per-game settings read from a property tree: three identifying strings, a HUD id and the
 * Single and Multi flags.
 */
using System;
using System.Text;

using LorvoTec;

namespace GreenLightProject
{
    public class GameData
    {
        public GameData() 
        {
            Single = false;
            Multi = false;
        }


        /// <summary>
        /// Each value comes from a child of Parent with the matching name, and the HUD id uses the
        /// lower-case name "hudid". A missing child leaves its field unchanged, so Single and Multi
        /// stay false from the constructor and the strings stay null.
        /// </summary>
        public void Load(PropertyNode Parent)
        {
            PropertyNode P;


            P	= Parent.FindChildByName("SurvivalData");
            if (P != null)
                SurvivalData = P.GetString();


            P	= Parent.FindChildByName("Name");
            if (P != null)
                Name = P.GetString();

            P	= Parent.FindChildByName("HiScoreTable");
            if(P != null)
                HiScoreTable = P.GetString();

            P	= Parent.FindChildByName("Single");
            if(P != null)
                Single = P.GetBool();

            P	= Parent.FindChildByName("Multi");
            if(P != null)
                Multi = P.GetBool();

            P = Parent.FindChildByName("hudid");
            if (P != null)
                HudId = P.GetString();
        }


        public string       Name;
        public string		SurvivalData;
        public string       HiScoreTable;
        public string       HudId;
        public bool         Single, Multi;
    }
}
