/*
 * Shows a full-screen error page for either a disconnected controller or a missing storage device,
 * and pops itself once the condition is handled. ErrorType must be set before the state is
 * initialised, because DoInit chooses the title, description and visible button groups from it
 * once. Update then polls the input or storage managers each frame and queues a pop of this state
 * when appropriate.
 */
using LorvoTec;
using GreenLightProject.GameStates;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
	enum GameStateErrorType
	{
		None,
		InputManagerError,
		NoStorageError,
	}


	class GameStateError : GameStateBase
	{
		SpriteBatch					m_SpriteBatch;
		HudPage						m_HudPage;
		public GameStateErrorType ErrorType;


		public GameStateError()
		{
			ErrorType			= GameStateErrorType.None;
		}


		protected override void DoInit()
		{
			m_SpriteBatch		= new SpriteBatch( m_Graphics.GraphicsDevice );
			PropertyDoc	Doc	= PropertyDocCache.GetInstance().PropertyDoc( "Data\\HudPages\\ErrorHudLayout" );
			m_HudPage		= HudPage.LoadFromDoc( Doc );
			m_HudPage.ResetItems();


			HudText			Desc				= (HudText)m_HudPage.FindItemByName("Desc");
			HudText			Title				= (HudText)m_HudPage.FindItemByName("Title");
			HudGroupUtil	InputUtil			= new HudGroupUtil( m_HudPage, "Input", "");
			HudGroupUtil	StorageUtil			= new HudGroupUtil( m_HudPage, "Storage", "");
			switch( ErrorType )
			{
				// The storage buttons are hidden. The "Input" group, presumably the press-start
				// prompt, stays visible only while the controller state is ContDisconnect; any
				// other state gets the shorter text with that group hidden.
				case GameStateErrorType.InputManagerError:
					StorageUtil.Enabled	= false;
					Title.Text			= "Controller Disconnected!";
					if ( InputManager.GetInstance().State == InputManagerState.ContDisconnect )
						Desc.Text		= "Xbox 360 controller has been disconnected.\n \nPlease re-connect the controller and press start.";
					else
					{
						Desc.Text		= "Xbox 360 controller has been disconnected.\n \nPlease re-connect the controller.";
						InputUtil.Enabled	= false;
					}
					break;
				case GameStateErrorType.NoStorageError:
					InputUtil.Enabled	= false;
					Title.Text			= "No Storage Device!";
					Desc.Text			= "There is no storage device to save game progress.\n \nPlease attach and/or select a storage device. \n \nIf you choose to continue without a storage device, your progress will not be saved.";
					break;
				// With ErrorType None the layout is shown with its default texts and both groups
				// left as loaded.
				default:
					break;
			}
		}


		/// <summary>
		/// Queues a pop naming this state, and leaves removal to the state stack when it processes
		/// its commands.
		/// </summary>
		void PopMe()
		{
            GameStateStackRequest Request;
            Request.State = this;
            Request.Action = GameStateAction.Pop;
            GameStateStack.GetInstance().AddCommand(Request);
		}


		public override void Update(float fDeltaTime)
		{
			m_HudPage.Update( fDeltaTime );
			switch( ErrorType )
			{
				case GameStateErrorType.InputManagerError:
					// Returns to the previous state once the input manager is neither in
					// ContDisconnect nor ContFind.
					if ( InputManager.GetInstance().State != InputManagerState.ContDisconnect
						&& InputManager.GetInstance().State != InputManagerState.ContFind )
					{
						AudioManager.GetInstance().PlayFX("TickYes");
						PopMe();
					}
					break;
				case GameStateErrorType.NoStorageError:
					// X continues without storage. A asks the storage manager to select a device.
					// Each choice pops this page.
					if	( InputManager.GetInstance().TotalJustPressed( Buttons.X ) )
					{
						AudioManager.GetInstance().PlayFX("TickNo");
						StorageManager.GetInstance().CommitNoStorage();
						PopMe();
					}
					if	( InputManager.GetInstance().TotalJustPressed( Buttons.A ) )
					{
						StorageManager.GetInstance().SelectStorage();
						PopMe();
					}
					break;

			}
		}

		public override void Draw()
		{
			m_SpriteBatch.Begin();
			m_HudPage.Draw( m_SpriteBatch, 1.0f );
			m_SpriteBatch.End();
		}
	}
}
