/*
 * Handles one gamepad's traffic-light selection. D-pad or left-stick input is turned into a world
 * direction through the camera, the light that scores best in that direction becomes the
 * selection, and A or B switch that light. A marker follows the selection and is drawn only while
 * that light is active. SetCamera and a first selection must come before OnInput or Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorvoTec;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GreenLightProject.GameGraph
{
	class TraficLightPlayer
	{
		/// <summary>
		/// This flag is static and shared by every player: when false, B does nothing.
		/// </summary>
		public static bool ReverseControlEnabled = true;

		TrafficLight m_Selected;
		Camera m_Camera;
		SelectionMarker m_Marker;
		Timer m_StickTimer;
		bool m_StickReset;
		Vector2 m_OldStick;
		int m_PlayerIndex;

		int m_SpawnID;

		int m_SoundPan;

		public TraficLightPlayer( int Index, bool MultiMode, int SpawnID, int Pan )
		{
			Color col = Color.White;
			m_SoundPan = Pan;
			m_PlayerIndex = Index;
			m_Marker = new SelectionMarker( col, Index, MultiMode );
			m_StickReset = true;
			m_StickTimer = new Timer( 1.0f );
			m_OldStick = new Vector2( 0.0f, 0.0f);
			m_SpawnID = SpawnID;
		}

		public int SpawnNodeID()
		{
			return m_SpawnID;
		}

		public void SetCamera( Camera cam )
		{
			m_Camera = cam;
		}

		// Everything hooks through this bad boy.!!
		public void Select( TrafficLight light )
		{
			// Unlike SetSelected, this plays the panned sound and calls OnUnSelected and
			// OnSelected; light must not be null.
			AudioManager.GetInstance().PlayFXCuePan( "MoveSel", m_SoundPan );
			if( m_Selected != null )
			{
				m_Selected.OnUnSelected();
			}
			m_Selected = light;
			m_Selected.OnSelected();
			m_Marker.SetTarget( m_Selected.Position(), m_Selected.Direction() );
		}


		public void OnInput( List<TrafficLight> Lights, Vector2 inputMult )
		{
			InputPlayer input;

			input = InputManager.GetInstance().DirectPadState( m_PlayerIndex );

			Vector2 inputDir = new Vector2( 0.0f, 0.0f );

			if( input.JustPressed( Buttons.DPadUp ) )
			{
				inputDir += new Vector2( 0.0f, -1.0f );
			}
			if( input.JustPressed( Buttons.DPadDown ) )
			{
				inputDir += new Vector2( 0.0f, 1.0f );
			}
			if( input.JustPressed( Buttons.DPadLeft ) )
			{
				inputDir += new Vector2( -1.0f, 0.0f );
			}
			if( input.JustPressed( Buttons.DPadRight ) )
			{
				inputDir += new Vector2( 1.0f, 0.0f );
			}

			Vector2 curStick = input.CurState.ThumbSticks.Left;

			// A stick under 0.4 counts as released, so the next push moves the selection at once.
			// While the stick is held, the 0.5 timer set below must finish before it moves again.
			if( curStick.Length() < 0.4f )
			{
				m_StickReset = true;
				m_StickTimer = new Timer( 1.0f );
			}
			else if( m_StickReset || m_StickTimer.IsFinished( ) )
			{
				inputDir += curStick ;
				m_OldStick = curStick;
				m_OldStick.Normalize();
				m_StickReset = false;
				m_StickTimer = new Timer( 0.5f);
			}
			Vector3 XYDir = new Vector3( 0.0f, 0.0f, 0.0f );
			// Maps pad X and Y onto the camera's right and up axes, scaled per axis by inputMult,
			// then keeps X and Z to compare with the lights' 2D positions.
			XYDir += inputDir.X * m_Camera.m_CameraMatrix.Right * inputMult.X;
			XYDir += inputDir.Y * m_Camera.m_CameraMatrix.Up * inputMult.Y;

			inputDir = new Vector2( XYDir.X, XYDir.Z );

			if( inputDir.Length() > 0.1f )
			{
				inputDir.Normalize();
				TrafficLight best = null;
				float bestFac = 0.0f;
				//Select the light that best matches the input
				foreach( TrafficLight light in Lights )
				{
					// Only active lights ahead of the current selection, with a positive dot
					// product, compete.
					if( light != m_Selected && light.IsActive() == true )
					{
						Vector2 sDir = light.Position() - m_Selected.Position();
						if( Vector2.Dot( inputDir, sDir ) > 0.0f )
						{
							Vector2 Normalized = sDir;
							Normalized.Normalize();
							//Normalize based on direction match
							float PosMult = Vector2.Dot( Normalized, inputDir );
							//And distance
							float length = sDir.Length();
							// A light straight ahead at distance 3 scores 2/4 = 0.5, and one 45
							// degrees off at distance 1 scores about 0.71.
							float finalMult = (PosMult * 2.0f) / ( length + 1.0f );
							//If it is a better candidate, select it
							if( finalMult > bestFac )
							{
								best = light;
								bestFac = finalMult;
							}
						}
					}
				}
				// A light straight ahead must be nearer than about 4.7 to pass; at distance 5 it
				// scores 0.33.
				if( best != null && bestFac > 0.35f )
				{
					Select( best );
				}
			}

			// A and B are checked separately, so both can fire in one frame.
			if( input.JustPressed( Buttons.A ) )
			{
				m_Selected.SwitchLights();
				AudioManager.GetInstance().PlayFXCuePan( "ActionSel", m_SoundPan );
			}
			if( input.JustPressed( Buttons.B ) && ReverseControlEnabled )
			{
				m_Selected.SwitchLightsReverse();
				AudioManager.GetInstance().PlayFXCuePan( "ActionSelReverse", m_SoundPan );
			}
		}

		/// <summary>
		/// Gives no sound and no OnSelected; Prime uses it for the starting selection.
		/// </summary>
		public void SetSelected( TrafficLight light )
		{
			m_Selected = light;
			m_Marker.SetTarget( m_Selected.Position(), m_Selected.Direction() );
		}

		/// <summary>
		/// Needs a selection; the marker follows its current direction.
		/// </summary>
		public void Update( float fDeltaTime )
		{
			m_StickTimer.Update( fDeltaTime );
			m_Marker.Update( fDeltaTime, m_Selected.Direction() );
		}

		public void Draw( EntityDraw sink , Matrix WorldToLocal)
		{
			if( m_Selected != null && m_Selected.IsActive() == true )
			{
				m_Marker.Draw( sink, WorldToLocal );
			}
		}

		public TrafficLight GetSelected()
		{
			return m_Selected;
		}
	};
}
