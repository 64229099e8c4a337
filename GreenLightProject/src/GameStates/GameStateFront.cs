/*
 * Holds support types for the front end and survival mode: per-gamer HUD bundles, wave definitions
 * read from a property tree, and custom drawers for HUD table rows and items. LogTableItemDraw
 * paints a square car or ambulance icon in each log row. HiscoreTableRowDraw and LogTableRowDraw
 * set the row's alpha through a write-only multiplier, and the first also draws a highlight strip
 * behind the row. The remaining enums and structs are plain data.
 */
using System;
using LorvoTec;
using LorvoTec.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates
{
    enum FrontTitleState
    {
        FadeIn,
        FadeOut,
        Sustain
    }

    /// <summary>
    /// Groups one signed-in gamer with the HUD pieces for their name, icon and instruction, their
    /// ready and not-ready items, and the join and ready group utilities.
    /// </summary>
    internal struct HudPlayer
    {
        public SignedInGamer Gamer;
        public HudItem ReadyItem;
        public HudItem NotReadyItem;
        public HudText PlayerName;
        public HudText Instruction;
        public HudPanel PlayerIcon;
        public HudGroupUtil JoinUtil;
        public HudGroupUtil ReadyUtil;
    }

    internal class LogTableItemDraw : HudTableRowItemCustomDraw
    {
        Texture2D m_Texture;
        Texture2D m_AmbTexture;
        public LogTableItemDraw()
        {
            m_Texture = TextureManager.GetInstance().Texture("Textures\\Car");
            m_AmbTexture = TextureManager.GetInstance().Texture("Textures\\Amb");
        }

        public override bool Draw(HudTableRowItem RowItem, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, Vector4 Col)
        {
            Rectangle texRect = new Rectangle(0, 0, m_Texture.Width, m_Texture.Height);
            // The icon is square, both sides set to the row height, and raised 4 pixels; for
            // example Pos (100,50) and Dim (200,20) give a 20x20 rectangle at (100,46).
            Rectangle destRect = new Rectangle((int)Pos.X, (int)Pos.Y-4, (int)Dim.Y, (int)Dim.Y);

            // An iValue of -1 draws the ambulance texture untinted; any other value is passed to
            // GroupColor, which tints the car icon.
            if (RowItem.iValue == -1)
            {
                Vector4 col = new Vector4(1.0f,1.0f,1.0f,Col.W);
                Batch.Draw(m_AmbTexture, destRect, texRect, new Color(col));
            }
            else
            {
                Vector4 col = GameProfile.GroupColor(RowItem.iValue);
                // Only the RGB comes from the group color; alpha is replaced by the row's alpha,
                // so the icon fades with its row.
                col.W = Col.W;
                Batch.Draw(m_Texture, destRect, texRect, new Color(col));
            
            }

            return false;
        }
    }


    internal struct SurvivalPlayer
    {
        public int InputIndex;
        public int TeamIndex;
    }

    internal enum SurvivalState
    {
        Intro,
        WaveEnter,
        WaveInProgress,
        WaveBonus,
        WaveBonusCoolDown
    }

    /// <summary>
    /// Per-wave settings filled by Load; each of the four link IDs is -1 when its key is absent.
    /// </summary>
    internal struct WaveDef
    {
        public int Cars;
        public float BonusTime;
        public float SpawnTime;
        public int DisableNodeID;
        public int DisableNodeToID;
        public int EnableNodeID;
        public int EnableNodeToID;
        public float RotationSpeed;


        /// <summary>
        /// The link IDs are reset to -1 first so a missing key leaves -1; Cars, BonusTime,
        /// RotationSpeed and SpawnTime are not reset and keep the struct's prior values when their
        /// keys are absent.
        /// </summary>
        public void Load(PropertyNode Parent)
        {
            EnableNodeID = -1;
            EnableNodeToID = -1;
            DisableNodeID = -1;
            DisableNodeToID = -1;


            PropertyNode node;

            node = Parent.FindChildByName("Cars");
            if (node != null)
                Cars = node.GetInt();
            
            // Keys named ...LinkFromID and ...LinkToID fill the ...NodeID and ...NodeToID fields,
            // so each disable or enable entry is a from and to pair.
            node = Parent.FindChildByName("DisableLinkFromID");

            if (node != null)
                DisableNodeID = node.GetInt();

            node = Parent.FindChildByName("DisableLinkToID");

            if (node != null)
                DisableNodeToID = node.GetInt();

            node = Parent.FindChildByName("EnableLinkFromID");

            if (node != null)
                EnableNodeID = node.GetInt();

            node = Parent.FindChildByName("EnableLinkToID");

            if (node != null)
                EnableNodeToID = node.GetInt();

            node = Parent.FindChildByName("Cars");
            if (node != null)
                Cars = node.GetInt();

            node = Parent.FindChildByName("BonusTime");
            if (node != null)
                BonusTime = node.GetFloat();

            node = Parent.FindChildByName("RotationSpeed");
            if (node != null)
                RotationSpeed = node.GetFloat();

            // The SpawnInterval key sets SpawnTime.
            node = Parent.FindChildByName("SpawnInterval");
            if (node != null)
                SpawnTime = node.GetFloat();
        }

    }

    internal struct HazardHudItem
    {
        public TimerASR Timer;
        public HudItem Item;
    }

    internal struct DisableLinkEntry
    {
        public int FromID;
        public int ToID;
    }

    internal class HiscoreTableRowDraw : HudTableRowCustomDraw
    {
        Texture2D m_Texture;

        float m_AlphaMult;
        public HiscoreTableRowDraw()
        {
            m_AlphaMult = 1.0f;
            m_Texture = TextureManager.GetInstance().Texture("Textures\\high_score_highlight");
        }

        /// <summary>
        /// Write-only, starting at 1; it scales the highlight's alpha on top of the alpha passed to
        /// Draw.
        /// </summary>
        public float AlphaMult
        {
            set
            {
                m_AlphaMult = value;
            }
        }

        public override bool Draw(HudTableRow Row, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, float Alpha)
        {
            Rectangle texRect = new Rectangle(0, 0, m_Texture.Width, m_Texture.Height);
            // The highlight extends 4 pixels past the row on each side: Pos.X 100 and Dim.X 200
            // give x 96 and width 208.
            Rectangle destRect = new Rectangle((int)Pos.X-4, (int)Pos.Y, (int)Dim.X+8, (int)Dim.Y);

            Vector4 col = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            // With Alpha 0.8 and AlphaMult 0.5, the highlight is drawn at 0.4 opacity.
            col.W *= Alpha * m_AlphaMult;
            Batch.Draw(m_Texture, destRect, texRect, new Color(col));

            // The row's own Col alpha takes the passed Alpha alone; the multiplier affects only
            // the highlight.
            Col.W = 1.0f * Alpha;

            return true;
        }
    }

    internal class LogTableRowDraw : HudTableRowCustomDraw
    {

        float m_AlphaMult;
        public LogTableRowDraw()
        {
            m_AlphaMult = 1.0f;
        }

        public float AlphaMult
        {
            set
            {
                m_AlphaMult = value;
            }
        }

        public override bool Draw(HudTableRow Row, Vector2 Pos, Vector2 Dim, SpriteBatch Batch, float Alpha)
        {

            // Draws nothing itself and only sets the row's Col alpha to the multiplier times
            // Alpha; for example, 0.5 and 0.8 give 0.4.
            Col.W = m_AlphaMult * Alpha;
            return true;
        }


    }

    internal enum AffectType
    {
        NoEntry,
        Rotate,
        Toxic,
        ClearWay
    }
}
