/*
 * Keeps the player's saved settings and a fixed colour palette behind a lazily created singleton
 * whose data sits in static fields. The static accessors read and change m_Data, which
 * XmlSerializer writes to and reads from "GameProfile.xml" through the StorageManager. Save only
 * queues a reusable thread command, whose Execute later calls DoSave to store the file and commit
 * the container. GetInstance must run before any static accessor, since only the constructor fills
 * the palette and creates m_Data.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using LorvoTec;
using System.Xml.Serialization;
using System.IO;

namespace GreenLightProject.GameGraph
{
	public class ThreadCommandGameProfile: ThreadCommand
	{
		public ThreadCommandGameProfile()
			: base()
		{
		}

		public override void Execute()
		{
			GameProfile.GetInstance().DoSave();
			base.Execute();
		}
	};


	/// <summary>
	/// Public fields and a parameterless constructor let XmlSerializer write and rebuild this
	/// object, so a field the file leaves out keeps its constructor default.
	/// </summary>
	public class GameProfileData
	{
		public int[] GroupColorIndex;
		public bool AdvCarReport;
		public bool LeftHandDrive;
		public float MusicVolume;
		public float SfxVolume;
		public int CompetenceLevel;
		/// <summary>
		/// Limits CycleColor to the first 6 palette entries, red through white, until FullPaint
		/// raises it to all 11.
		/// </summary>
		public int ColourCount;
		public bool SeriouslyTopUp;

		public GameProfileData()
		{
			GroupColorIndex = new int[4];
			ColourCount = 6;
			SeriouslyTopUp = false;
			// Reset leaves ColourCount and SeriouslyTopUp alone, so ResetDefaults keeps the
			// palette unlock and the one-time reward flag.
			Reset();
		}

		public void Reset()
		{
			GroupColorIndex[0] = 0;
			GroupColorIndex[1] = 1;
			GroupColorIndex[2] = 2;
			GroupColorIndex[3] = 3;
			MusicVolume = 1.0f;
			SfxVolume = 1.0f;
			CompetenceLevel = 1;
			LeftHandDrive = true;
			AdvCarReport = false;
		}
	}

	class GameProfile: StorageConsumer
	{
		/// <summary>
		/// Static state is shared, so calling the public constructor again rebuilds the palette and
		/// replaces m_Data with defaults.
		/// </summary>
		static GameProfile Inst = null;
		static List<Vector4> m_GroupColors;
		static List<string> m_GroupColorsNames;
		static bool m_SecondBest = false;
		static bool m_BlueOyster = false;

		static GameProfileData m_Data;

		ThreadCommandGameProfile m_SaveCommand;

		public static GameProfile GetInstance()
		{
			if( Inst == null )
			{
				Inst = new GameProfile();
			}
			return Inst;
		}

		/// <summary>
		/// Maps group slot i (0 to 3) to its palette entry; with indices {0,1,2,3}, GroupColor(1)
		/// is (0.4, 0.4, 0.9, 1).
		/// </summary>
		public static Vector4 GroupColor( int i )
		{
			return m_GroupColors[m_Data.GroupColorIndex[i]];
		}

		public static string GroupColorName( int i )
		{
			return m_GroupColorsNames[m_Data.GroupColorIndex[i]];
		}

		public GameProfile()
		{
			m_SaveCommand = new ThreadCommandGameProfile( );
			m_GroupColors = new List<Vector4>();
			m_GroupColorsNames = new List<string>();

			// Colours and names are added in pairs so one index picks both.
			m_GroupColors.Add( new Vector4( 0.9f, 0.3f, 0.3f, 1.0f ) );
			m_GroupColorsNames.Add( "red" );
			m_GroupColors.Add( new Vector4( 0.4f, 0.4f, 0.9f, 1.0f ) );
			m_GroupColorsNames.Add( "blue" );
			m_GroupColors.Add( new Vector4( 1.0f, 0.75f, 0.25f, 1.0f ) );
			m_GroupColorsNames.Add( "yellow" );
			m_GroupColors.Add( new Vector4( 0.4f, 0.4f, 0.4f, 1.0f ) );
			m_GroupColorsNames.Add( "grey" );
			m_GroupColors.Add( new Vector4( 0.1f, 0.8f, 0.1f, 1.0f ) );
			m_GroupColorsNames.Add( "green" );
			m_GroupColors.Add( new Vector4( 0.8f, 0.8f, 0.8f, 1.0f ) );
			m_GroupColorsNames.Add( "white" );
			m_GroupColors.Add( new Vector4( 0.1f, 0.8f, 0.8f, 1.0f ) );
			m_GroupColorsNames.Add( "cyan" );
			m_GroupColors.Add( new Vector4( 0.8f, 0.4f, 0.0f, 1.0f ) );
			m_GroupColorsNames.Add( "orange" );
			m_GroupColors.Add( new Vector4( 0.8f, 0.0f, 0.4f, 1.0f ) );
			m_GroupColorsNames.Add( "indigo" );
			m_GroupColors.Add( new Vector4( 0.8f, 0.0f, 0.8f, 1.0f ) );
			m_GroupColorsNames.Add( "purple" );
			m_GroupColors.Add( new Vector4( 0.4f, 0.0f, 0.8f, 1.0f ) );
			m_GroupColorsNames.Add( "violet" );

			m_Data = new GameProfileData();
		}

		public static void ResetDefaults()
		{
			m_Data.Reset();
			// Adding zero also hands the reset volumes to the AudioManager; nothing here saves.
			ChangeMusicVol( 0.0f); //ensure this saturates
			ChangeSfxVol( 0.0f );
		}

		public static void FullPaint()
		{
			m_Data.ColourCount = m_GroupColors.Count;
			GameProfile.GetInstance().Save();
		}

		/// <summary>
		/// The first call adds 20000 to "cars_home", sets the saved flag and returns true; later
		/// calls, even after reloading, return false.
		/// </summary>
		public static bool SeriouslyTopUp()
		{
			if( m_Data.SeriouslyTopUp == false )
			{
				Achievements.GetInstance().AddProgress( "cars_home", 20000 );
				m_Data.SeriouslyTopUp = true;								
				GameProfile.GetInstance().Save();
				return true;				
			}
			return false;
		}

		/// <summary>
		/// These flags are outside m_Data, so they are never saved and nothing shown clears them.
		/// </summary>
		public static void SetSecondBest()
		{
			m_SecondBest = true;
		}

		public static bool SecondBest()
		{
			return m_SecondBest;
		}

		public static void SetBlueOyster()
		{
			m_BlueOyster = true;
		}
		
		public static bool BlueOyster()
		{
			return m_BlueOyster;
		}

		/// <summary>
		/// Moves the slot, stepping by inc, to the first palette index no slot holds, its own
		/// included. With slots {0,1,2,3} and ColourCount 6, CycleColor(0, 1) passes 1, 2 and 3 and
		/// lands on 4, while CycleColor(0, -1) wraps from -1 to 5. Wrapping jumps to the opposite
		/// end instead of taking a modulo. inc must be nonzero and some index below ColourCount
		/// must be free, or the loop never ends. It does not save.
		/// </summary>
		public static void CycleColor( int index, int inc )
		{
			int check = m_Data.GroupColorIndex[index];

			bool keepGoing = true;
			while( keepGoing == true )
			{
				keepGoing = false;
				for( int i = 0; i < 4; ++i )
				{
					if( check == m_Data.GroupColorIndex[i] )
					{
						keepGoing = true;
					}
				}
				if( keepGoing == true )
				{

					check += inc;
					if( check > ( m_Data.ColourCount - 1 ) )
					{
						check = 0;
					}
					if( check < 0 )
					{
						check = ( m_Data.ColourCount - 1 );
					}
				}
			}

			m_Data.GroupColorIndex[index] = check;
		}

		public static float MusicVol()
		{
			return m_Data.MusicVolume;
		}

		public static float SfxVol()
		{
			return m_Data.SfxVolume;
		}

		public static int CompetenceLevel()
		{
			return m_Data.CompetenceLevel;
		}

		/// <summary>
		/// Advances only one level at a time: from 1, Upgrade(2) sets 2 and saves, while Upgrade(3)
		/// does nothing.
		/// </summary>
		public static void UpgradeCompetenceLevel(int Level)
		{
			if( m_Data.CompetenceLevel == Level - 1 )
			{
				m_Data.CompetenceLevel = Level;
				GetInstance().Save();
			}
		}

		public static void SetCompetenceLevel( int Level )
		{
			m_Data.CompetenceLevel = Level;
		}

		public static bool LeftHandDrive()
		{
			return m_Data.LeftHandDrive;
		}

		public static void SetLeftHandDrive(bool Flag)
		{
			m_Data.LeftHandDrive = Flag;
		}


		/// <summary>
		/// Clamps to [0, 1] before applying, so 0.9 + 0.25 is stored as 1.0; it does not save.
		/// </summary>
		public static void ChangeMusicVol( float Change )
		{
			m_Data.MusicVolume += Change;
			if( m_Data.MusicVolume > 1.0f )
			{
				m_Data.MusicVolume = 1.0f;
			}
			if( m_Data.MusicVolume < 0.0f )
			{
					m_Data.MusicVolume = 0.0f;
			}

			AudioManager.GetInstance().SetMusicVolume( m_Data.MusicVolume );
		}

		public static void ChangeSfxVol( float Change )
		{
			m_Data.SfxVolume += Change;
			if( m_Data.SfxVolume > 1.0f )
			{
				m_Data.SfxVolume = 1.0f;
			}
			if( m_Data.SfxVolume < 0.0f )
			{
					m_Data.SfxVolume = 0.0f;
			}

			AudioManager.GetInstance().SetDefaultVolume( m_Data.SfxVolume );
		}

		public static bool AdvCarReport()
		{
			return m_Data.AdvCarReport;
		}

		public static void ToggleAdvCarReport()
		{
			m_Data.AdvCarReport = !m_Data.AdvCarReport;
		}

		/// <summary>
		/// Queues the same command object every time, so the file is written when the ThreadManager
		/// runs it, not here.
		/// </summary>
		public void Save()
		{
			ThreadManager.GetInstance().AddCommand( m_SaveCommand );
		}

		public void DoSave()
		{
			StorageManager.GetInstance().SaveStorage( "GameProfile.xml", this );
			StorageManager.GetInstance().CommitContainer();
		}

		public void Load()
		{
			StorageManager.GetInstance().LoadStorage( "GameProfile.xml", this );
		}

		public override void LoadData( System.IO.FileStream InputFile )
		{
			XmlSerializer deserializer = new XmlSerializer( typeof( GameProfileData ) );
			// Replaces m_Data wholesale and drops any unsaved changes; the calls below then clamp
			// the loaded volumes and apply them.
			m_Data = (GameProfileData)deserializer.Deserialize( InputFile );
			ChangeMusicVol( 0.0f ); //ensure this saturates
			ChangeSfxVol( 0.0f );
			base.LoadData( InputFile );
		}

		public override void SaveData( System.IO.FileStream OutputFile )
		{
			XmlSerializer serilizer = new XmlSerializer( typeof( GameProfileData ) );
			serilizer.Serialize( OutputFile, m_Data );
			base.SaveData( OutputFile );
		}
	}
}
