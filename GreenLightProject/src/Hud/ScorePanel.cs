/*
 * Draws a fixed list of labelled numbers inside a panel: score, multiplier, a blank spacer row,
 * wave and cars left. Each value is right-aligned and its label left-aligned, 20 pixels apart
 * vertically.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using LorvoTec.Hud;

using GreenLightProject.GameGraph;


namespace GreenLightProject.Hud {
	class ScorePanel : Panel {
		private SpriteFont m_Font;
		private StringFormat m_Format;
		private List<ScoreEntry> m_Entries;

		/// <summary>
		/// ScoreEntry is a struct, so each setter copies the entry out of the list, changes it, and
		/// writes it back. Changing the copy alone would leave the list untouched.
		/// </summary>
		public int Score {
			get {return m_Entries[0].Value;}
			set {
				ScoreEntry c = m_Entries[0]; c.Value = value; m_Entries[0] = c;
			}
		}

		public int Mult {
			get { return m_Entries[1].Value; }
			set {
				ScoreEntry c = m_Entries[1]; c.Value = value; m_Entries[1] = c;
			}
		}

		public int Wave {
			get { return m_Entries[3].Value; }
			set {
				ScoreEntry c = m_Entries[3]; c.Value = value; m_Entries[3] = c;
			}
		}

		public int Cars {
			get { return m_Entries[4].Value; }
			set {
				ScoreEntry c = m_Entries[4]; c.Value = value; m_Entries[4] = c;
			}
		}


		public ScorePanel() {
			m_Font = FontManager.GetInstance().Font(FontEnum.SFUI_Verdana16);
			Size = new Vector2(250, 140);
			Position = new Vector2(50, 45);
			m_Format = new StringFormat();
			m_Entries = new List<ScoreEntry>();
			ScoreEntry entry;
			entry.Name = "Player 1";
			entry.Prefix = "";
			entry.Value = 0;
			entry.Duff = false;
			m_Entries.Add(entry);
			entry.Duff = false;
			entry.Name = "";
			entry.Prefix = "x";
			entry.Value = 0;
			m_Entries.Add(entry);
			entry.Duff = true;
			entry.Prefix = "";
			entry.Value = 0;
			m_Entries.Add(entry);
			entry.Duff = false;
			entry.Prefix = "";
			entry.Name = "Wave";
			entry.Value = 0;
			m_Entries.Add(entry);
			entry.Name = "Left";
			entry.Value = 0;
			m_Entries.Add(entry);
		}

		public override void Update(float fDetltaTime) {
			base.Update(fDetltaTime);
		}

		/// <summary>
		/// Entries are drawn at Y offsets of 20 times their 1-based position. The Duff spacer is
		/// skipped but still uses up its row.
		/// </summary>
		public override void Draw(SpriteBatch batch) {
			base.Draw(batch);
			Vector2 offset;
			Vector2 dim;
			int i=0;
			foreach (ScoreEntry e in m_Entries) {
				++i;
				if(e.Duff == false) {
					offset = Position;
					offset.X += 20;
					offset.Y += i * 20;
					batch.DrawString(m_Font, e.Name, offset, Color.White);
					m_Format.Format(e.Prefix, e.Value);
					dim = m_Font.MeasureString(m_Format.c_str());
					offset = Position;
					offset.X += Size.X - 20 - dim.X;
					offset.Y += i * 20;
					batch.DrawString(m_Font, m_Format.c_str(), offset, Color.White);
				}
			}	
		}
	};
}
