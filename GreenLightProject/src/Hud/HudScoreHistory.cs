/*
 * Declares two text panel sizing modes and a score entry that pairs a prefix and name with an
 * integer value and a Duff flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec.Hud;
using LorvoTec;

namespace GreenLightProject.Hud
{
    internal enum TextPanelEnum
    {
        ShrinkToFit,
        ShrinkToFitHeight
    }
    internal struct ScoreEntry
    {
        public bool Duff;
        public string Prefix;
        public string Name;
        public int Value;
    }
}
