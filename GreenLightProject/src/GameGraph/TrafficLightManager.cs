/*
 * Owns the level's traffic lights and the players who select and switch them, and passes input,
 * updates and drawing on to each player. Add lights and players, call SetCamera, then call Prime
 * to give each player a starting selection, which the other player calls depend on.
 * NotifyNodeChange keeps a light active only while its node has three or more valid links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using LorvoTec;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GreenLightProject.GameGraph
{
	class TrafficLightManager
	{
		/// <summary>
		/// This flag is static, so it covers every manager: when false, players get no input,
		/// update or marker drawing, though active lights are still drawn.
		/// </summary>
		public static bool PlayerEnabled = true;

		List<TrafficLight> m_Lights;
		List<TraficLightPlayer> m_Players;
		Camera m_Camera;
		Vector2 m_InputMult;

		public void SetCamera( Camera cam )
		{
			m_Camera = cam;
		}

		public void SetInputMult( Vector2 mult )
		{
			m_InputMult = mult;
		}

		/// <summary>
		/// Returns the centroid of the players' selected lights and sets SelDist to the farthest
		/// one from it; selections at (0,0) and (4,0) give (2,0) with SelDist 2. With no players
		/// the result is NaN.
		/// </summary>
		public Vector2 GetSelectedPos( out float SelDist )
		{
			Vector2 res = new Vector2( 0.0f, 0.0f );
			for( int i = 0; i < m_Players.Count; ++i )
			{
				res += m_Players[i].GetSelected().Position();
			}
			res /= (float)m_Players.Count;
			SelDist = 0.0f;
			for( int i = 0; i < m_Players.Count; ++i )
			{
				Vector2 diff = m_Players[i].GetSelected().Position() - res;
				float len = diff.Length();
				SelDist = MathHelper.Max( SelDist, len );
			}
			return res;
		}

		public TrafficLight GetLight( int index )
		{
			return m_Lights[index];
		}

		public TrafficLight GetLightByNodeID( int id )
		{
			foreach( TrafficLight Light in m_Lights )
			{
				if( Light.NodeID() == id )
				{
					return Light;
				}
			}
			return null;
		}

		public TrafficLightManager()
		{
			m_Lights = new List<TrafficLight>();
			m_Players = new List<TraficLightPlayer>();
			m_InputMult = new Vector2( 1.0f, 1.0f );
		}

		/// <summary>
		/// Below three valid links the light goes inactive and the node is set green for all; at
		/// three or more this is reversed. Nodes without a light are ignored.
		/// </summary>
		public void NotifyNodeChange( GameNode node )
		{
			TrafficLight light = GetLightByNodeID( node.ID() );
			if( light != null )
			{
				if( node.CountValidLinks() < 3 )
				{
					light.SetActive( false );
					node.SetGreenForAll( true );
					return;
				}
				else
				{
					light.SetActive( true );
					node.SetGreenForAll( false );
				}
			}
		}

		/// <summary>
		/// Needs at least one light. The comparison is strict, so on a distance tie the earlier
		/// light wins.
		/// </summary>
		public void Prime()
		{ 
			//Default selection is the light nearest the origin..
			TrafficLight first = m_Lights[0];
			{
				Vector2 pos = first.Position();
				float len = pos.Length();

				foreach( TrafficLight light in m_Lights )
				{
					float newLen = light.Position().Length();
					if( newLen < len )
					{
						first = light;
						len = newLen;
					}
				}
			}

			foreach( TraficLightPlayer player in m_Players )
			{
				player.SetCamera( m_Camera );
				// A spawn ID of -1 takes the light nearest the origin, and any other ID is looked
				// up and gives null if no light matches. SetSelected plays no sound and calls no
				// OnSelected.
				if( player.SpawnNodeID() == -1 )
				{
					player.SetSelected( first );
				}
				else
				{
					TrafficLight check = GetLightByNodeID( player.SpawnNodeID() );
					player.SetSelected( check );
				}
			}
		}

		public void AddPlayer( int Index, bool MultiMode, int SpawnID, int Pan )
		{
			m_Players.Add( new TraficLightPlayer( Index, MultiMode, SpawnID, Pan ) );
		}

		public int LightCount()
		{
			return m_Lights.Count;
		}

		public void FlipLight( int Index )
		{
			m_Lights[Index].SwitchLights();
		}

		public void OnInput()
		{
			if( PlayerEnabled == true )
			{
				foreach( TraficLightPlayer player in m_Players )
				{
					player.OnInput( m_Lights, m_InputMult );
				}
			}
		}

		public void AddTrafficLight( TrafficLight light )
		{
			m_Lights.Add( light );
		}

		public void Update( float fDeltaTime )
		{
			if( PlayerEnabled == true )
			{
				foreach( TraficLightPlayer player in m_Players )
				{
					player.Update( fDeltaTime );
				}
			}
		}

		public void Draw( EntityDraw sink, Matrix WorldToLocal  )
		{
			foreach( TrafficLight Light in m_Lights )
			{
				if( Light.IsActive() )
					Light.Draw( sink );
			}
			if( PlayerEnabled == true )
			{
				foreach( TraficLightPlayer player in m_Players )
				{
					player.Draw( sink, WorldToLocal );
				}
			}
		}

		/// <summary>
		/// Draws each player's selected light without checking IsActive, then that player's marker.
		/// </summary>
		public void DrawSelected( EntityDraw sink, Matrix WorldToLocal  )
		{
			if( PlayerEnabled == true )
			{
				foreach( TraficLightPlayer player in m_Players )
				{
					player.GetSelected().Draw( sink );
					player.Draw( sink, WorldToLocal );
				}
			}
		}
	};
}
