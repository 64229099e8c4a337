using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec.Hud
{
    //! a panel drawn only up to its progress, from the left
    public class HudPanelProgress : HudPanel
    {
        //! 0 to 1
        float m_ProgressValue = 1.0f;

        public float ProgressValue { set { m_ProgressValue = value; } }

        public override void Draw(SpriteBatch Batch, float Alpha)
        {
            DrawPart(Batch, Alpha, m_ProgressValue);
        }
    }
}
