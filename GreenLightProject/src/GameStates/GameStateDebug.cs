/*
 * Runs a debug menu of named switches and actions that the master pad drives with D-pad up and
 * down, A and B. The item list is static and built only once, so flags persist between visits and
 * other code can read them through the static StaticDraw. StaticDraw uses items 0, 1, 2 and 4 to
 * draw overlays: a total-exchanges counter, pool usage, total memory and a time histogram. Items 5
 * and 6 are actions that write high-score or logbook data out.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorvoTec;


namespace GreenLightProject.GameStates
{
	/// <summary>
	/// Flag items show a true/false value when drawn. Action items show only their name.
	/// </summary>
	enum DebugItemType
	{
		Flag,
		Action,
	}


    class DebugItem
    {
        public DebugItem()
        {
            Type = DebugItemType.Flag;
            Flag = false;
        }

        public string Name;
        public bool Flag;
        public int ActionID;
        public DebugItemType Type;
    }

	class GameStateDebug : GameStateBase
    {
		public GameStateDebug() 
		{
			m_CurrentItem			= 0;
			// m_Items and m_ListInit are static, so the seven items are added on the first
			// construction only. Later instances reuse them with their current flags. StaticDraw
			// reads items by index, so this order matters.
			if ( !m_ListInit )
			{
				m_ListInit				= true;

				DebugItem d			= new DebugItem();
				d.Name				= "debug donsole";
				m_Items.Add( d );

				d					= new DebugItem();
				d.Name				= "memory pools";
				m_Items.Add( d );

				d					= new DebugItem();
				d.Name				= "memory info";
				m_Items.Add( d );


				d					= new DebugItem();
				d.Name				= "profile console";
				m_Items.Add( d );

				d					= new DebugItem();
				d.Name				= "profile graph";
				m_Items.Add( d );

				d					= new DebugItem();
				d.Type				= DebugItemType.Action;
				d.Name				= "dump highscore stats";
				m_Items.Add( d );

				d					= new DebugItem();
				d.Type				= DebugItemType.Action;
				d.Name				= "dump logbook";
				m_Items.Add( d );
			}
		}

		protected override void DoInit()
		{
			m_SpriteBatch		= new SpriteBatch( m_Graphics.GraphicsDevice );

			m_BasePanel			= TextureManager.GetInstance().Texture("Textures\\panel_base");
			base.DoInit();
		}


		public override void Update(float fDeltaTime)
		{
			InputPlayer	Input		= InputManager.GetInstance().DirectPadStateMaster();
			if ( Input.JustPressed( Buttons.DPadDown ) )
			{
				m_CurrentItem++;
				if ( m_CurrentItem >= m_Items.Count )
					m_CurrentItem--;
			}

			if ( Input.JustPressed( Buttons.DPadUp) )
			{
				if ( m_CurrentItem > 0 )
					m_CurrentItem--;
			}

			if ( Input.JustPressed( Buttons.A ) )
			{
				// A toggles Flag on every item, including actions. The switch then acts on the
				// item index, so items 1 to 4 only change their flag for StaticDraw to read.
				m_Items[m_CurrentItem].Flag	= !m_Items[m_CurrentItem].Flag;

				switch( m_CurrentItem )
				{
					case 0:
						// Turning the console on also clears IgnoreTime, and turning it off sets
						// it.
						Debug.GetInstance().Active = m_Items[m_CurrentItem].Flag;
						Debug.GetInstance().IgnoreTime = !m_Items[m_CurrentItem].Flag;
						Debug.GetInstance().AddText("Debug Console switch.");
						break;
                    case 5:
                        // The StringFormat is taken from the pool and released after the loop, so
                        // each high score is encoded into the same buffer before its text is
                        // logged.
                        StringFormat f = StringFormat.Pool.Allocate();
                        Debug.GetInstance().AddText("HSC Cat0 ----------------------");
                        // Category 0 scores are fetched into the shared buffer on
                        // GameStateHiScores. Count limits the loop to the entries filled.
                        int Count = HighscoreComponent.Global.GetHighscores( GameStateHiScores.m_HighScoreBuffer, 0 );
                        for ( int i = 0; i < Count; i ++ )
                        {
                            Highscore h = GameStateHiScores.m_HighScoreBuffer[i];
                            h.Encode( f );
                            Debug.GetInstance().AddText(f.c_str().ToString());
                        }
                        Debug.GetInstance().AddText("HSC Stats ---------------------");
                        HighscoreComponent.Global.DumpStats();
                        StringFormat.Pool.Release(f);
                        break;
					case 6:
						GLPMain.m_LogBook.DumpEntries();
						break;

				}
			}
			if	( Input.JustPressed( Buttons.B ) )
			{
				// The request is built with new, so its State is the default, and only the pop
				// action is set.
				GameStateStackRequest	r	= new GameStateStackRequest();
				r.Action					= GameStateAction.Pop;
				GameStateStack.GetInstance().AddCommand( r );
			}

			base.Update (fDeltaTime);
		}


		

		public override void	Draw()
		{
			m_SpriteBatch.Begin();

			// The panel texture is stretched over a 1280x720 screen from its full source rectangle
			// and tinted gray.
			Rectangle R2			= new Rectangle( 0, 0, m_BasePanel.Width, m_BasePanel.Height );
			Rectangle D				= new Rectangle( 0, 0, 1280, 720 );
			m_SpriteBatch.Draw( m_BasePanel, D, R2, Color.Gray );

			SpriteFont		font	= FontManager.GetInstance().Font(FontEnum.SCORE_FEEDBACK);
			Vector2			p		= new Vector2( 500, 300 );
			for ( int i = 0; i < m_Items.Count; i ++ )
			{
				Color		col		= new Color(128,128,128,255);
				if ( i == m_CurrentItem )
					col					= new Color(255,255,255,255);
				m_SpriteBatch.DrawString(font, m_Items[i].Name, p, col );

				// The trailing spaces on "true..." make it wider, and the value is placed so it
				// ends 300 pixels to the right of the name start (p2.X = p.X + 300 − width).
				string f	= "...false";
				if ( m_Items[i].Flag )
					f			= "true...     ";
				Vector2	s	= font.MeasureString( f );
				Vector2	p2	= p;
				p2.X			+= 300 - s.X;

				if( m_Items[i].Type == DebugItemType.Flag )
					m_SpriteBatch.DrawString(font, f, p2, col );


				// Rows advance by the measured height of the value text plus 4 pixels.
				p.Y				+= 4 + s.Y;
			}

			m_SpriteBatch.End();

			base.Draw ();
		}

		/// <summary>
		/// Draws one row: the name at x 800, the allocated count at x 1000 and the free count at x
		/// 1050. Both numbers are formatted through the shared static m_Format, which is reset
		/// before each use.
		/// </summary>
		public static void PoolDraw( SpriteBatch Batch, float y, string Name, int Allocated, int Free )
		{
			SpriteFont		font	= FontManager.GetInstance().Font(FontEnum.SCORE_FEEDBACK);
			Vector2			p1		= new Vector2( 800, y );
			Vector2			p2		= new Vector2( 1000, y );
			Vector2			p3		= new Vector2( 1050, y );
			Batch.DrawString( font, Name, p1, Color.White);
			m_Format.Reset();
			m_Format.AddFormatInt(Allocated, -1);
			Batch.DrawString(font, m_Format.c_str(), p2, Color.White);



			m_Format.Reset();
			m_Format.AddFormatInt(Free, -1);
			Batch.DrawString(font, m_Format.c_str(), p3, Color.White );
		}

		/// <summary>
		/// Draws one labelled number at y, with the label at x 800 and the value at x 1000, using
		/// the same shared formatter.
		/// </summary>
		public static void DrawMemoyInfo( SpriteBatch Batch, float y, string Name, int Value )
		{
			SpriteFont		font	= FontManager.GetInstance().Font(FontEnum.SCORE_FEEDBACK);
			Vector2			p1		= new Vector2( 800, y );
			Vector2			p2		= new Vector2( 1000, y );
			Batch.DrawString( font, Name, p1, Color.White);
			m_Format.Reset();
			m_Format.AddFormatInt(Value, -1);
			Batch.DrawString(font, m_Format.c_str(), p2, Color.White);
		}

		public static void StaticDraw( SpriteBatch Batch )
		{
			if ( m_Items[0].Flag )
			{
				float	y		= 200;
				// The "debug donsole" flag (item 0) shows the high-score exchange count at y 200.
				DrawMemoyInfo( Batch, y, "Total Exchanges: ", HighscoreComponent.Global.TotalExchanges );
			}


			if ( m_Items[1].Flag )
			{
				float	y		= 100;
				float	ySpace	= 20;
				// Pool rows start at y 100 and are 20 pixels apart. The extra step before
				// Entity.Pool leaves an empty row.
				PoolDraw( Batch, y, "StringFormat.Pool", StringFormat.Pool.Allocated, StringFormat.Pool.FreeItemsCount );
				y					+= ySpace;
				PoolDraw( Batch, y, "List<Highscore>.Pool", HighscoreComponent.Global.m_ListPool.Allocated, HighscoreComponent.Global.m_ListPool.FreeItemsCount );
				y					+= ySpace;

				y					+= ySpace;
				PoolDraw( Batch, y, "Entity.Pool", GameGraph.Entity.Pool.Allocated, GameGraph.Entity.Pool.FreeItemsCount );
			}

			if ( m_Items[2].Flag )
			{
				float	y		= 400;
				// GC.GetTotalMemory returns a long and is cast to int for display.
				DrawMemoyInfo( Batch, y, "Total Memory", (int)GC.GetTotalMemory(false) );
			}

			if ( m_Items[4].Flag )
			{
				GLPMain.m_TimeHistogram.Draw( new Vector2( 100,100 ), new Vector2( 300,60), 0.064f );
			}
		}


		int				m_CurrentItem;
		static StringFormat		m_Format	= new LorvoTec.StringFormat();
		static List<DebugItem>	m_Items		= new List<DebugItem>();
		SpriteBatch				m_SpriteBatch;
		Texture2D				m_BasePanel;
		static bool				m_ListInit	= false;
    }
}
