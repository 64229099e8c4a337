using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LorvoTec.Hud
{
    //! a menu: the entries of a menu list doc, one under the other from the item's centre, Size.Y apart.
    //! DPad up/down of the item's pad moves the selection, kept in the session item "menulist::<List>";
    //! A carries out the selected entry's steps in doc order. Layout keys List (the doc) and Font (a FontEnum name).
    public class HudMenu : HudItem
    {
        //! name of the menu list doc
        string m_List;

        //! its entries
        List<PropertyNode> m_Entries;

        //! index of the selected entry
        int m_Selected;

        //! font, looked up when drawn
        FontEnum m_Font;

        //! directions of the pad, repeated while held
        InputHelperDPad m_DPad = new InputHelperDPad();

        public override void Load(PropertyNode Node)
        {
            base.Load(Node);
            m_List = Node.FindChildByName("List").GetString();
            m_Font = (FontEnum)Enum.Parse(typeof(FontEnum), Node.FindChildByName("Font").GetString());
            m_Entries = new List<PropertyNode>(PropertyDocCache.GetInstance().PropertyDoc(m_List).GetRoot().Children());
        }

        //! the selection comes back from the session, else the first entry
        public override void Reset()
        {
            base.Reset();
            string Kept = GameProgress.GetInstance().GetSessionItem("menulist::" + m_List);
            m_Selected = (Kept.Length > 0) ? int.Parse(Kept) : 0;
        }

        public override void Update(float fDeltaTime)
        {
            InputPlayer Player = InputManager.GetInstance().DirectPadState(m_InputIndex);
            m_DPad.Update(Player);
            if (m_DPad.m_Up)
                Select(m_Selected - 1);
            if (m_DPad.m_Down)
                Select(m_Selected + 1);
            if (Player.JustPressed(Buttons.A))
                Execute(m_Entries[m_Selected]);
        }

        //! select an entry, wrapping round at either end
        void Select(int Index)
        {
            m_Selected = (Index + m_Entries.Count) % m_Entries.Count;
            GameProgress.GetInstance().SetSessionItem("menulist::" + m_List, m_Selected.ToString());
        }

        //! Event triggers the named event; a GameStateAction name queues that request, with a new
        //! state of the class named (full name, through the stack's type provider) unless empty
        void Execute(PropertyNode Entry)
        {
            GameStateStack Stack = GameStateStack.GetInstance();
            foreach (PropertyNode Step in Entry.Children())
            {
                if (Step.GetName() == "Text")
                    continue;
                if (Step.GetName() == "Event")
                {
                    Stack.GetEventProvider().Trigger(Step.GetString());
                    continue;
                }
                GameStateStackRequest Request;
                Request.Action = (GameStateAction)Enum.Parse(typeof(GameStateAction), Step.GetName());
                Request.State = (Step.GetString().Length > 0) ? Stack.CreateState(Step.GetString()) : null;
                Stack.AddCommand(Request);
            }
        }

        //! the selected entry at the item's alpha, the others at half
        public override void Draw(SpriteBatch Batch, float Alpha)
        {
            SpriteFont Font = FontManager.GetInstance().Font(m_Font);
            for (int i = 0; i < m_Entries.Count; i++)
            {
                string Str = m_Entries[i].FindChildByName("Text").GetString();
                Vector4 Col = DrawColour((i == m_Selected) ? Alpha : Alpha * 0.5f);
                Vector2 Pos = m_Centre + new Vector2(0.0f, i * m_Size.Y) - Font.MeasureString(Str) * 0.5f;
                Batch.DrawString(Font, Str, Pos, new Color(Col));
            }
        }
    }
}
