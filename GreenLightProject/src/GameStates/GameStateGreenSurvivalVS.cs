/*
 * Runs a two-team split-screen versus round. DoInit builds two GameWorlds from the same survival
 * data, one for each half of the screen, and gives each team a TeamCard, a PostProcess and an
 * ambulance slot, with index 0 for the left team and 1 for the right. Each DoUpdate drives both
 * worlds through the inherited wave state machine. It turns a run of ten exited cars of one group
 * into a hazard for the rival team, or a clear-way for the team itself, and calls EnterGameOver
 * when a world's end condition holds. Draw desaturates each half by its team's saturation, and
 * DoDrawHud draws each team's car strip and hazard icons.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LorvoTec;
using LorvoTec.Hud;
using GreenLightProject.GameGraph;

namespace GreenLightProject.GameStates
{
    /// <summary>
    /// Reuses the survival base class's wave table, spawning, HUD fields and game-over flags, and
    /// keeps its own per-team state in pairs of list entries that DoInit fills in team order.
    /// </summary>
    internal class GameStateGreenSurvivalVS : GameStateGreenSurvival
    {
        /// <summary>
        /// One flag per team. It is true from SpawnAmbs until that team's ambulance earns its
        /// reward, which lets the bonus logic tell a first arrival from a repeat one.
        /// </summary>
        private bool[] m_AmbValid;

        /// <summary>
        /// The ambulances of the current bonus. Entry i was spawned in world i, so DoUpdate and
        /// Draw use the list position as the team index.
        /// </summary>
        private List<Entity> m_AmbEntity;
        /// <summary>
        /// One card per team. It holds the team's backdrop and flash colours, its rotation
        /// accumulator, its list of exited car groups, and its active and fading affectors.
        /// </summary>
        private List<TeamCard> m_TeamCards;


        /// <summary>
        /// Road links that a NoEntry hazard may close, stored as From/To node IDs. They are read
        /// from the data file or built by GenerateDisableLinks.
        /// </summary>
        private List<DisableLinkEntry> m_DisableLinks;

        /// <summary>
        /// These three lists run in parallel and are indexed by casting an AffectType to int. Their
        /// order in DoInit must therefore match the enum values: NoEntry, Rotate, Toxic, Clearway.
        /// </summary>
        private List<Texture2D> m_AffectIcons;
        private List<string> m_AffectNames;
        private List<float> m_AffectTimeOuts;

        /// <summary>
        /// Countdown titles shown over each half while its world reports a positive end-game time.
        /// </summary>
        private HudGroupUtil m_GameOverTitleGroup0;
        private HudGroupUtil m_GameOverTitleGroup1;

        /// <summary>
        /// Sprite shader for active affector icons. LimitDir is set from each icon's timer progress
        /// just before that icon is drawn.
        /// </summary>
        private Effect m_GrayPieFX;
        private EffectParameter m_PieLimitDir;

        /// <summary>
        /// Eased each frame toward 50 plus team 1's score minus team 0's, and passed to the music
        /// as its depth. It equals 50 when the scores are level.
        /// </summary>
        private float m_AudioDepth = 50.0f;
        /// <summary>
        /// Per-team colour saturation of each half, from 0 to 1. It drops at once to a lower target
        /// but climbs back gradually, and Draw squares it.
        /// </summary>
        private float m_Saturation0 = 1.0f;
        private float m_Saturation1 = 1.0f;

        /// <summary>
        /// Index of the winning team. It is set to the team opposite the world whose end condition
        /// fired.
        /// </summary>
        private int m_TeamWon = 0;

        private List<PostProcess> m_PostProcessList;

        /// <summary>
        /// Static, so it outlives a single round. It holds each team's rounds won and map-choice
        /// flag, is read in DoInit, updated in EnterGameOver and cleared by the main menu. It must
        /// hold two teams before DoInit runs.
        /// </summary>
        public static List<SurvivalTeam> TeamParty = new List<SurvivalTeam>();

        private HudText m_HazardText0;
        private HudText m_HazardText1;
        private HudItem m_HazardIcon;
        private HudItem m_HazardIcon2;

        /// <summary>
        /// Grace period after a rewarded ambulance arrival, within which the other team's ambulance
        /// can still earn its own reward.
        /// </summary>
        private Timer m_AmbTolerance;

        /// <summary>
        /// HUD items of the current hazard announcement, each with its own fade timer.
        /// SetupHazardText rebuilds it and HazardTextUpdate animates it.
        /// </summary>
        private List< HazardHudItem > m_HazardHud;

        public GameStateGreenSurvivalVS()
            : base()
        {
            m_AmbEntity = new List<Entity>();
            m_TeamCards = new List<TeamCard>();
            m_DisableLinks = new List<DisableLinkEntry>();

            m_AffectIcons = new List<Texture2D>();
            m_AffectNames = new List<string>();
            m_AffectTimeOuts = new List<float>();

            m_PostProcessList = new List<PostProcess>();

            m_TeamWon = 0;
            // Starts as a one-second timer. Each rewarded arrival replaces it with a 0.3 second
            // one.
            m_AmbTolerance = new Timer( 1.0f );

            // Index 0 is team 0 and index 1 is team 1; SpawnAmbs raises both.
            m_AmbValid = new bool[ 2 ];

            m_HazardHud = new List < HazardHudItem >();
        }

        /// <summary>
        /// Builds the round in this order: survival data, two worlds side by side, players added to
        /// their team's world, disable links, team cards and HUD, then the intro timer and music.
        /// InitBase runs last, once all of this state exists.
        /// </summary>
        protected override void DoInit()
        {
            PerformanceFeedback.EndGame = false;
            TrafficLightManager.PlayerEnabled = true;
            PropertyDoc PDoc = PropertyDocCache.GetInstance().PropertyDoc( SurvivalDataFile );
            // LoadBasicSurvivalData returns the world file name that both worlds are built from.
            string File = LoadBasicSurvivalData( PDoc.GetRoot() );

            m_GrayPieFX = ShaderManager.GetInstance().Shader( "Shaders\\GraySpritePie" );
            m_PieLimitDir = m_GrayPieFX.Parameters[ "LimitDir" ];

            m_CarIcon = TextureManager.GetInstance().Texture( "Textures\\CarIcon" );

            // The order here fixes which icon each AffectType is drawn with.
            m_AffectIcons.Add( TextureManager.GetInstance().Texture( "Textures\\IconNoEntry" ) );
            m_AffectIcons.Add( TextureManager.GetInstance().Texture( "Textures\\IconRotate" ) );
            m_AffectIcons.Add( TextureManager.GetInstance().Texture( "Textures\\IconToxic" ) );
            m_AffectIcons.Add( TextureManager.GetInstance().Texture( "Textures\\IconClearway" ) );

            m_AffectNames.Add( "NoEntry" );
            m_AffectNames.Add( "Rotate" );
            m_AffectNames.Add( "Toxic" );
            m_AffectNames.Add( "Clearway" );

            // Each hazard lasts 30 seconds, counted only while it sits at the front of its card's
            // affector list.
            m_AffectTimeOuts.Add( 30.0f );
            m_AffectTimeOuts.Add( 30.0f );
            m_AffectTimeOuts.Add( 30.0f );
            m_AffectTimeOuts.Add( 30.0f );

            m_WorldList.Add( new GameWorld() );
            m_WorldList.Add( new GameWorld() );

            // Splits the full viewport into two halves. On a 1280-wide screen VPA covers X 0 to
            // 640, and VPB starts at X 640 with the same width. Integer division drops one column
            // from an odd width.
            Viewport VPA = Camera.FullViewPort;
            VPA.Width = VPA.Width / 2;
            Viewport VPB = VPA;
            VPB.X = VPA.Width;

            m_WorldList[ 0 ].ScoreCard.SetActive( true );
            m_WorldList[ 0 ].Init( m_Graphics.GraphicsDevice, m_Content, File, VPA, m_CurveBias );

            // The left world's queue offset, sound pan and camera offset all lean left; world 1
            // below mirrors each sign.
            m_WorldList[ 0 ].CreateQueues( true, new Vector2( 20.0f, 0.0f ), true );
            m_WorldList[ 0 ].SetSoundPan( -100 );
            m_WorldList[ 0 ].ConstCameraOffset = new Vector3( -0.09f, 0.0f, 0.0f );
            m_WorldList[ 0 ].BackdropInit();

            m_WorldList[ 1 ].ScoreCard.SetActive( true );
            m_WorldList[ 1 ].Init( m_Graphics.GraphicsDevice, m_Content, File, VPB, m_CurveBias );

            m_WorldList[ 1 ].CreateQueues( true, new Vector2( -20.0f, 0.0f ), true );
            m_WorldList[ 1 ].SetSoundPan( 100 );
            m_WorldList[ 1 ].ConstCameraOffset = new Vector3( 0.09f, 0.0f, 0.0f );
            m_WorldList[ 1 ].BackdropInit();

            m_PostProcessList.Add( new PostProcess() );
            m_PostProcessList.Add( new PostProcess() );

            // Each post process covers only its own half, so saturation and ray effects stay on
            // that team's side.
            m_PostProcessList[ 0 ].Initialise( m_Content, m_Graphics, VPA );
            m_PostProcessList[ 1 ].Initialise( m_Content, m_Graphics, VPB );

            //Create traffic queues
            for( int i = 0 ; i < PlayerParty.Count ; i++ )
            {
                InputManager.GetInstance().DirectPadState( PlayerParty[ i ].InputIndex );
                // The spawn node depends on the player's slot; the pan follows their team's side.
                m_WorldList[ PlayerParty[ i ].TeamIndex ].TrafficManager.AddPlayer( PlayerParty[ i ].InputIndex, true, m_MultiSpawnNodeID[ i ], PlayerParty[ i ].TeamIndex == 0 ? -100 : 100 );
            }

            // Cameras and ambulance routes come from the same nodes for both worlds, so both teams
            // get the same setup. If a node is absent, that load is skipped for both.
            PropertyNode CameraNode = PDoc.GetRoot().FindChildByName( "Camera" );

            if( CameraNode != null )
            {
                m_WorldList[ 0 ].LoadCameras( CameraNode );
                m_WorldList[ 1 ].LoadCameras( CameraNode );
            }

            PropertyNode AmbulanceNode = PDoc.GetRoot().FindChildByName( "Ambulances" );

            if( AmbulanceNode != null )
            {
                m_WorldList[ 0 ].LoadAmbulance( AmbulanceNode );
                m_WorldList[ 1 ].LoadAmbulance( AmbulanceNode );
            }

            m_WorldList[ 0 ].TrafficManager.Prime();
            m_WorldList[ 1 ].TrafficManager.Prime();

            //Disable Scorecard
            m_WorldList[ 0 ].ScoreCard.SetScoring( false );
            m_WorldList[ 1 ].ScoreCard.SetScoring( false );

            // Each child of DisableLinks gives one link, and a missing From or To leaves that ID
            // at its default. With no DisableLinks node at all, the links are generated from world
            // 0's graph.
            PropertyNode DisableLinksNode = PDoc.GetRoot().FindChildByName( "DisableLinks" );

            if( DisableLinksNode != null )
            {
                foreach( PropertyNode node in DisableLinksNode.Children() )
                {
                    DisableLinkEntry entry = new DisableLinkEntry();
                    PropertyNode From = node.FindChildByName( "From" );
                    if( From != null )
                    {
                        entry.FromID = From.GetInt();
                    }
                    PropertyNode To = node.FindChildByName( "To" );
                    if( To != null )
                    {
                        entry.ToID = To.GetInt();
                    }
                    m_DisableLinks.Add( entry );
                }
            }
            else
            {
                GenerateDisableLinks();
            }

            m_TeamCards.Add( new TeamCard() );
            m_TeamCards.Add( new TeamCard() );

            // Both cards start with a running one-second white flash, so each half opens with a
            // flash that fades into its default colour.
            m_TeamCards[ 0 ].FlashTimer = new Timer( 1.0f );
            m_TeamCards[ 1 ].FlashTimer = new Timer( 1.0f );

            m_TeamCards[ 0 ].FlashColour = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
            m_TeamCards[ 1 ].FlashColour = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );

            // Default backdrop colours, given as 0–255 components divided by 255.
            m_TeamCards[ 0 ].DefaultColour = new Vector4( 103.0f / 255.0f, 75.0f / 255.0f, 0.0f / 255.0f, 1.0f );
            m_TeamCards[ 1 ].DefaultColour = new Vector4( 35.0f / 255.0f, 83.0f / 255.0f, 131.0f / 255.0f, 1.0f );

            PropertyDoc HudDoc = PropertyDocCache.GetInstance().PropertyDoc( "Data\\HudPages\\GameVSHudLayout" );

            m_HudPage = HudPage.LoadFromDoc( HudDoc );

            m_HudPage.ResetItems();

            // The casts assume these named items are HudText. The hazard items stay hidden until
            // SetupHazardText puts them in m_HazardHud.
            m_WaveItem = ( HudText )m_HudPage.FindItemByName( "WaveNumber" );
            m_CarsItem = ( HudText )m_HudPage.FindItemByName( "CarsLeftNumber" );
            m_HazardText0 = ( HudText )m_HudPage.FindItemByName( "HazardText0" );
            m_HazardText1 = ( HudText )m_HudPage.FindItemByName( "HazardText1" );
            m_HazardIcon = m_HudPage.FindItemByName( "HazardIcon" );
            m_HazardIcon2 = m_HudPage.FindItemByName( "HazardIcon2" );

            m_HazardText0.Enabled = false;
            m_HazardText1.Enabled = false;
            m_HazardIcon.Enabled = false;
            m_HazardIcon2.Enabled = false;

            m_GameOverTitleGroup0 = new HudGroupUtil( m_HudPage, "GameOverTitle0", "GameOverTitle0" );
            m_GameOverTitleGroup1 = new HudGroupUtil( m_HudPage, "GameOverTitle1", "GameOverTitle1" );
            UpdateProfileHud();

            // Shows each team's rounds won from TeamParty.
            HudText ScoreItem = ( HudText )m_HudPage.FindItemByName( "GameScore0" );
            ScoreItem.GetFormat().Format( "", TeamParty[ 0 ].Score );
            ScoreItem = ( HudText )m_HudPage.FindItemByName( "GameScore1" );
            ScoreItem.GetFormat().Format( "", TeamParty[ 1 ].Score );

            // The intro lasts three seconds. m_Wave is 0 here and becomes 1 when StateWaveEnter
            // starts the first wave.
            m_Cars = 100;
            m_Wave = 0;
            m_State = SurvivalState.Intro;
            m_StateTimer = new Timer( 3.0f );

            StartMusic();
            InitBase();
        }

        /// <summary>
        /// Versus music starts at normal pitch; the game-over path in DoUpdate lowers the pitch
        /// later.
        /// </summary>
        protected override void StartMusic()
        {
            AudioManager.GetInstance().StartMusic( "Music2" );
            AudioManager.GetInstance().SetMusicPitch( 1.0f );
        }

        public override void UpdatePresence()
        {
            GamerHelper.SetPresence( GamerPresenceMode.LocalVersus );
        }

        /// <summary>
        /// Per-frame logic in a fixed order: pause and game-over audio, HUD refresh, world rotation
        /// and backdrop colours, camera input, saturation and countdown titles. Unless a world has
        /// ended, it then updates per-team hazards, scoring and the wave state machine. On any
        /// frame where an end condition holds, the hazard, scoring and wave block is skipped.
        /// EnterGameOver runs only the first time.
        /// </summary>
        protected override void DoUpdate( float fDeltaTime )
        {
            GameStateMenu m;
            GameStateStackRequest request;

            //Update timer if gameover
            if( m_GameOver )
            {
                // During the game-over timer, the music pitch is 1 minus the timer's progress.
                // Once the timer finishes, the win music starts and every world's lights are
                // switched off, guarded by m_GameOverMusic so this happens once.
                if( !m_GameOverMusic )
                {
                    AudioManager.GetInstance().SetMusicPitch( 1.0f - m_GameOverTimer.Progress() );
                }
                if( m_GameOverTimer.IsFinished() && !m_GameOverMusic )
                {
                    AudioManager.GetInstance().StartMusic( "WinMusic" );
                    foreach( GameWorld GW in m_WorldList )
                    {
                        GW.TrafficLightsState( false );
                    }
                    m_GameOverMusic = true;
                }
            }
            else
            {
                // A paused game resumes when it is back on top of the state stack, that is, once
                // the pause menu has been popped.
                if( m_Paused )
                {
                    if( GameStateStack.GetInstance().IsTop( this ) )
                    {
                        m_Paused = false;
                        SetPaused( m_Paused );
                    }
                }
                else
                {
                    // If the system guide opens, the game pauses and pushes the standard pause
                    // menu.
                    if( Guide.IsVisible )
                    {
                        SetPaused( true );
                        m = new GameStateMenu();
                        m.MenuFile = "Data\\HudPages\\PauseMenuLayout";
                        request = new GameStateStackRequest();
                        request.State = m;
                        request.Action = GameStateAction.Push;
                        GameStateStack.GetInstance().AddCommand( request );
                    }

                    m_PresenceUpdateTimer.Update( fDeltaTime );

                    // Presence is refreshed every 15 seconds by replacing the finished timer.
                    if( m_PresenceUpdateTimer.IsFinished() )
                    {
                        m_PresenceUpdateTimer = new Timer( 15.0f );
                        UpdatePresence();
                    }
                }
                // Start on the master pad toggles pause while this state is on top; pausing also
                // pushes the versus pause menu.
                if( GameStateStack.GetInstance().IsTop( this ) )
                {
                    InputPlayer Input = InputManager.GetInstance().DirectPadStateMaster();
                    if( Input.JustPressed( Buttons.Start ) )
                    {
                        m_Paused = !m_Paused;
                        SetPaused( m_Paused );

                        if( m_Paused )
                        {
                            m = new GameStateMenu();
                            m.MenuFile = "Data\\HudPages\\PauseVSMenuLayout";
                            request = new GameStateStackRequest();
                            request.State = m;
                            request.Action = GameStateAction.Push;
                            GameStateStack.GetInstance().AddCommand( request );
                        }
                    }
                }
            }


            if( PlayerProfileManager.GetInstance().HasChanged )
            {
                UpdateProfileHud();
            }

            HazardTextUpdate( fDeltaTime );

            //Natural deceleration of rotation
            float rotateDec = RotationStep;
            //Apply dec to rotation value
            float rotate = rotateDec * Wave( m_Wave ).RotationSpeed;
            // A negative RotationSpeed flips rotateDec's sign too, so a positive RotateBias pushes
            // in the same direction as the wave's rotation.
            if( Wave( m_Wave ).RotationSpeed < 0.0f )
            {
                rotateDec *= -1.0f;
            }

            float fBackDrop = 0.0f;
            // The backdrop target is 0 outside the bonus. During the bonus it is sin(time left)
            // times 0.8 plus 0.5, which swings between -0.3 and 1.3.
            if( m_State == SurvivalState.WaveBonus )
            {
                fBackDrop = ( float )Math.Sin( m_StateTimer.TimeLeft() ) * 0.8f + 0.5f;
            }

            // Eases toward the target by the gap times the frame time, then clamps to 0..1. At 60
            // fps a gap of 1 closes by about 1/60 in a frame.
            float diffBackDrop = fBackDrop - m_BackDropFraction;
            m_BackDropFraction += diffBackDrop * fDeltaTime;
            m_BackDropFraction = MathHelper.Clamp( m_BackDropFraction, 0.0f, 1.0f );

            bool bEnd = false;
            int i = 0;
            // i counts the worlds, so world i is paired with card i.
            foreach( GameWorld world in m_WorldList )
            {
                // The spin step is the wave's rotation times the card's RotateMult, plus
                // RotateBias times the signed step. It is added to AngleAcc per frame, not scaled
                // by fDeltaTime. TransMatrixRev turns by twice the accumulated angle.
                float rotate2 = rotate * m_TeamCards[ i ].RotateMult + m_TeamCards[ i ].RotateBias * rotateDec;
                m_TeamCards[ i ].AngleAcc += rotate2;
                Matrix tRot = Matrix.CreateFromAxisAngle( new Vector3( 0, 1, 0 ), m_TeamCards[ i ].AngleAcc );
                world.TransMatrix = tRot;
                tRot = Matrix.CreateFromAxisAngle( new Vector3( 0, 1, 0 ), ( 2.0f * m_TeamCards[ i ].AngleAcc ) );
                world.TransMatrixRev = tRot;

                world.UpdateCamera( fDeltaTime );

                // The world that meets its end condition loses, so world i ending gives the win to
                // team 1-i. If both end in the same frame, world 1 is checked last and team 0
                // wins.
                if( world.EndGameCondition() )
                {
                    bEnd = true;
                    m_TeamWon = 1 - i;
                }

                // The bright team colour is 1.7 times the default, capped at 1 per channel. For
                // example, team 0's red of 103/255 ≈ 0.40 becomes about 0.69. m_BackDropFraction
                // blends the default toward this bright colour.
                Vector4 BackC = m_TeamCards[ i ].DefaultColour * 1.7f;
                BackC = MathsHelp.Min( BackC, new Vector4( 1.0f, 1.0f, 1.0f, 1.0f ) );
                Vector4 BackCol = m_TeamCards[ i ].DefaultColour * ( 1.0f - m_BackDropFraction ) + m_BackDropFraction * BackC;

                TeamCard card = m_TeamCards[ i ];
                card.FlashTimer.Update( fDeltaTime );
                //Update BackDrop Flash
                if( !card.FlashTimer.IsFinished() )
                {
                    // While a flash runs, the flash colour is weighted by 1 minus the timer
                    // progress and the backdrop by the progress, so the flash fades back into the
                    // backdrop.
                    float left = card.FlashTimer.Progress();
                    BackCol = BackCol * left + ( 1.0f - left ) * card.FlashColour;
                }

                world.SpawnFlush( m_Random );

                world.BackDropColour = BackCol;
                i++;
            }

            //Update Camera
            // Move Camera
            for( int j = 0; j < PlayerParty.Count; j++ )
            {
                // Shoulder buttons step the camera of the player's team world, so teammates share
                // one camera.
                InputPlayer input = InputManager.GetInstance().DirectPadState( PlayerParty[ j ].InputIndex );
                if( input.JustPressed( Buttons.LeftShoulder ) )
                {
                    m_WorldList[ PlayerParty[ j ].TeamIndex ].DecCameraMode();
                }
                if( input.JustPressed( Buttons.RightShoulder ) )
                {
                    m_WorldList[ PlayerParty[ j ].TeamIndex ].IncCameraMode();
                }
            }

            float Sat0 = 1.0f;
            float Sat1 = 1.0f;

            // A positive EndGameTime means that world is counting down to its end. Saturation
            // becomes time/10, so 5 s left gives 0.5, or 0.25 once squared in Draw. The title
            // shows the time, with its alpha set to 1 minus the pulse.
            float SatTimeOut = m_WorldList[ 0 ].EndGameTime();

            if( SatTimeOut > 0.0f )
            {
                Sat0 = SatTimeOut / 10.0f;
                float pulse = 1.0f - m_WorldList[ 0 ].EndGamePulse();

                m_GameOverTitleGroup0.Enabled = true;
                m_GameOverTitleGroup0.Alpha = pulse;
                StringFormat format = m_GameOverTitleGroup0.GetFormat();
                format.Reset();
                format.AddFormatTime( SatTimeOut, false );
            }
            else
            {
                m_GameOverTitleGroup0.Enabled = false;
            }
            SatTimeOut = m_WorldList[ 1 ].EndGameTime();

            if( SatTimeOut > 0.0f )
            {
                Sat1 = SatTimeOut / 10.0f;
                float pulse = 1.0f - m_WorldList[ 1 ].EndGamePulse();

                m_GameOverTitleGroup1.Enabled = true;
                m_GameOverTitleGroup1.Alpha = pulse;
                StringFormat format = m_GameOverTitleGroup1.GetFormat();
                format.Reset();
                format.AddFormatTime( SatTimeOut, false );
            }
            else
            {
                m_GameOverTitleGroup1.Enabled = false;
            }

            // After game over, the winner's half keeps full saturation and the loser's drops to
            // zero.
            if( m_GameOver )
            {
                Sat0 = ( m_TeamWon == 0 ) ? 1 : 0;
                Sat1 = ( m_TeamWon == 1 ) ? 1 : 0;
            }

            // Saturation falls to a lower target at once but rises by 5 times the gap per second,
            // capped at 1. Going from 0 toward 1 at 60 fps, it gains about 0.083 on the first
            // frame.
            if( Sat0 < m_Saturation0 )
            {
                m_Saturation0 = Sat0;
            }
            else
            {
                float diff0 = ( Sat0 - m_Saturation0 );
                m_Saturation0 += diff0 * fDeltaTime * 5.0f;

                if( m_Saturation0 > 1.0f )
                {
                    m_Saturation0 = 1.0f;
                }
            }

            if( Sat1 < m_Saturation1 )
            {
                m_Saturation1 = Sat1;
            }
            else
            {
                float diff1 = ( Sat1 - m_Saturation1 );
                m_Saturation1 += diff1 * fDeltaTime * 5.0f;

                if( m_Saturation1 > 1.0f )
                {
                    m_Saturation1 = 1.0f;
                }
            }

            bool Go = false;
            if( bEnd || Go )
            {
                if( !m_GameOver )
                {
                    EnterGameOver();
                }
            }
            else
            {
                for( int k = 0; k < 2; k++ )
                {
                    // A card with Toxic set negates both axes of its world's input.
                    Vector2 mult = new Vector2( 1.0f, 1.0f );

                    if( m_TeamCards[ k ].Toxic )
                    {
                        mult = new Vector2( -1.0f, -1.0f );
                    }

                    m_WorldList[ k ].TrafficManager.SetInputMult( mult );

                    // Affectors stack in 64-pixel slots, and each one eases m_CurrentY toward its
                    // slot in list order: 0, 64, 128. Only the first, whose target is 0, runs its
                    // main timer, so hazards count down one at a time.
                    float yOff = 64.0f;
                    float targ = 0.0f;
                    Affector remAff = null;

                    foreach( Affector aff in m_TeamCards[ k ].Affectors )
                    {
                        aff.m_CurrentY += ( targ - aff.m_CurrentY ) * fDeltaTime;

                        aff.m_EnterTimer.Update( fDeltaTime );

                        if( targ == 0f )
                        {
                            aff.m_Timer.Update( fDeltaTime );

                            if( aff.m_Timer.IsFinished() )
                            {
                                remAff = aff;
                            }
                        }

                        targ += yOff;
                    }

                    // At most one finished affector leaves per frame; RemoveAffector moves it to
                    // the fading list.
                    if( remAff != null )
                    {
                        AudioManager.GetInstance().PlayFX( "AffectEnd" );
                        RemoveAffector( k, remAff );
                    }

                    remAff = null;
                    // Each fading affector runs its own timer, and only the last finished one
                    // found is dropped this frame.
                    foreach( Affector remove in m_TeamCards[ k ].AffectorsExpire )
                    {
                        remove.m_Timer.Update( fDeltaTime );

                        if( remove.m_Timer.IsFinished() )
                        {
                            remAff = remove;
                        }
                    }

                    if( remAff != null )
                    {
                        m_TeamCards[ k ].AffectorsExpire.Remove( remAff );
                    }

                    // Cars that left this world are appended to the team's list in exit order,
                    // each stored as its group number.
                    if( m_WorldList[ k ].ScoreCard.m_CarsExit.Count > 0 )
                    {
                        m_TeamCards[ k ].CarList.AddRange( m_WorldList[ k ].ScoreCard.m_CarsExit );
                        m_WorldList[ k ].ScoreCard.m_CarsExit.Clear();
                    }

                    // Score is 100 minus the cars still in the world minus the disabled slots; 30
                    // cars and 2 slots give 68. It feeds the audio depth below.
                    m_TeamCards[ k ].Score = ( 100 - m_WorldList[ k ].EntityCount ) - m_WorldList[ k ].CalculateDisabledSlots();
                    if( m_TeamCards[ k ].CarList.Count > 0 )
                    {
                        // The scan leaves p at the start of the final run of equal groups. For
                        // [0,0,3,3,3], p is 2 and groupCount is 3.
                        int p = 0;
                        int group = m_TeamCards[ k ].CarList[ 0 ];
                        for( int j = 0; j < m_TeamCards[ k ].CarList.Count; j++ )
                        {
                            if( m_TeamCards[ k ].CarList[ j ] != group )
                            {
                                p = j;
                                group = m_TeamCards[ k ].CarList[ j ];
                            }
                        }

                        int groupCount = m_TeamCards[ k ].CarList.Count - p;
                        // A run of ten triggers that group's effect and removes exactly those ten
                        // cars, so they cannot trigger again.
                        if( groupCount >= 10 )
                        {
                            TriggerTenCars( k, m_TeamCards[ k ].CarList[ p ] );
                            m_TeamCards[ k ].CarList.RemoveRange( p, 10 );
                        }

                        // When more than 20 cars sit before the final run, they are cleared from
                        // the list and the same number of cars is queued into the rival world. For
                        // example, p = 21 sends 21 cars.
                        if( p > 20 )
                        {
                            m_TeamCards[ k ].CarList.RemoveRange( 0, p );
                            int opp = 1 - k;
                            for( int j = 0; j < p; j++ )
                            {
                                m_WorldList[ opp ].SpawnToQueue();
                            }
                            AudioManager.GetInstance().PlayFX( "Score10" );
                        }
                    }

                }

                // The target depth is 50 plus team 1's score minus team 0's; scores of 30 and 40
                // give 40. The depth eases toward it by the gap times the frame time.
                float targetAud = m_TeamCards[ 1 ].Score - m_TeamCards[ 0 ].Score + 50.0f;
                float diffAud = targetAud - m_AudioDepth;
                m_AudioDepth += diffAud * fDeltaTime;
                AudioManager.GetInstance().SetMusicDepth( m_AudioDepth );

                // The timer advances before the switch, so a timer that finishes this frame is
                // acted on this frame.
                m_StateTimer.Update( fDeltaTime );

                switch( m_State )
                {
                    case SurvivalState.Intro:

                        //Wait for timeout then launch a wave
                        if( m_StateTimer.IsFinished() )
                        {
                            StateWaveEnter();
                        }
                        break;

                    case SurvivalState.WaveEnter:

                        //Wait for the setup time to pass
                        if( m_StateTimer.IsFinished() )
                        {
                            m_State = SurvivalState.WaveInProgress;
                        }
                        break;

                    case SurvivalState.WaveInProgress:

                        //Keep spawning until all cars gone through
                        if( SpawnUpdate( fDeltaTime ) )
                        {
                            StateWaveBonus();
                        }
                        break;

                    case SurvivalState.WaveBonus:
                        // Ambulances are checked in team order. The first one to end its trip
                        // while its flag is set is rewarded with a green flash and NukeCars on its
                        // world, and starts the 0.3 s tolerance. If the other team is still
                        // unrewarded, the loop breaks to wait for it. The bonus ends when both are
                        // rewarded, or when an already rewarded ambulance is seen after the
                        // tolerance. It also ends when exactly one team is rewarded and the
                        // tolerance has run out.
                        if( m_AmbEntity.Count > 0 )
                        {
                            m_AmbTolerance.Update( fDeltaTime );
                            int team = 0;
                            bool bRespawn = false;
                            foreach( Entity an in m_AmbEntity )
                            {
                                if( an.State() == EntityMoveState.EndOfTrip )
                                {
                                    if( m_AmbValid[ team ] == true )
                                    {
                                        if( m_FxCue != null )
                                        {
                                            m_FxCue.Stop( AudioStopOptions.Immediate );
                                            m_FxCue = null;
                                        }
                                        AudioManager.GetInstance().PlayFX( "AmbSuccess" );
                                        Achievements.GetInstance().Activate( "amb_success" );

                                        m_TeamCards[ team ].FlashColour = new Vector4( 0.5f, 1.0f, 0.5f, 1.0f );
                                        m_TeamCards[ team ].FlashTimer = new Timer( 1.0f );
                                        m_WorldList[ team ].NukeCars( 0.5f );

                                        m_AmbValid[ team ] = false;
                                        m_AmbTolerance = new Timer( 0.3f );

                                        if( m_AmbValid[ 1 - team ] == true )
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            bRespawn = true;
                                        }
                                    }
                                    else
                                    {
                                        if( m_AmbTolerance.IsFinished() )
                                        {
                                            bRespawn = true;
                                        }
                                    }
                                }
                                team++;
                            }
                            if( ( m_AmbValid[ 0 ] != m_AmbValid[ 1 ] ) && m_AmbTolerance.IsFinished() )
                            {
                                bRespawn = true;
                            }

                            if( bRespawn )
                            {
                                StateWaveBonusCoolDown();
                                ClearAmbs();
                            }
                        }

                        // After game over, the bonus timer advances 10 s per frame, so the 1000 s
                        // bonus ends within about 100 frames.
                        if( m_GameOver )
                        {
                            m_StateTimer.Update( 10.0f );
                        }

                        //Wait for timeout then launch a wave
                        if( m_StateTimer.IsFinished() )
                        {
                            // A bonus that times out clears the ambulances and cools down just
                            // like one that ended by arrival.
                            ClearAmbs();
                            StateWaveBonusCoolDown();
                        }
                        break;

                    case SurvivalState.WaveBonusCoolDown:
                        //Wait for timeout then launch a wave
                        if( m_StateTimer.IsFinished() )
                        {
                            StateWaveEnter();

                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Ambulances still driving are scheduled to expire, and those already at the end of their
        /// trip are left alone. The list is emptied either way, so the next bonus starts fresh.
        /// </summary>
        void ClearAmbs()
        {
            foreach( Entity entry in m_AmbEntity )
            {
                if( entry.State() != EntityMoveState.EndOfTrip )
                {
                    entry.ScheduleExpire();
                }
            }

            m_AmbEntity.Clear();
        }

        /// <summary>
        /// Builds the NoEntry candidates from world 0's graph, taking each link between two
        /// non-terminal nodes. A link is skipped when its reverse is already listed, so a two-way
        /// road is added once: 3→5 is added and 5→3 skipped. Entries are applied to either world by
        /// node ID.
        /// </summary>
        private void GenerateDisableLinks()
        {
            foreach( GameNode node in m_WorldList[ 0 ].GameGraph.Nodes() )
            {
                if( !node.IsTerminal() )
                {
                    foreach( GameNodeLink link in node.m_Links )
                    {
                        if( !link.DestNode.IsTerminal() )
                        {
                            int from = node.ID();
                            int to = link.DestNode.ID();

                            bool skip = false;
                            foreach( DisableLinkEntry disableLink in m_DisableLinks )
                            {
                                if( disableLink.FromID == to )
                                {
                                    if( disableLink.ToID == from )
                                    {
                                        skip = true;
                                        break;
                                    }
                                }
                            }
                            if( !skip )
                            {
                                DisableLinkEntry entry = new DisableLinkEntry();
                                entry.FromID = from;
                                entry.ToID = to;
                                m_DisableLinks.Add( entry );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves an affector from the active list to the fading list with a fresh one-second timer.
        /// A NoEntry that closed a real link (FromID not -1) reopens that link in the team's world.
        /// RecalcAffects is called after the lists change.
        /// </summary>
        private void RemoveAffector( int TeamID, Affector remAff )
        {
            m_TeamCards[ TeamID ].Affectors.Remove( remAff );

            remAff.m_Timer = new Timer( 1.0f );
            m_TeamCards[ TeamID ].AffectorsExpire.Add( remAff );

            AffectType affect = remAff.m_Affect;

            if( affect == AffectType.NoEntry && remAff.FromID != -1 )
            {
                //Re-enable Specific Link
                m_WorldList[ TeamID ].EnableLink( remAff.FromID, remAff.ToID );
            }
            m_TeamCards[ TeamID ].RecalcAffects();
        }

        /// <summary>
        /// Fades the announcement items by their timers, hiding an item once its timer finishes and
        /// setting its alpha to the timer value times 255. While an item's progress is below 0.3,
        /// fDeltaTime is zeroed for the rest of the loop. Each later item therefore waits until the
        /// one before it passes 0.3, which staggers their entry.
        /// </summary>
        void HazardTextUpdate( float fDeltaTime )
        {
            for( int i = 0; i < m_HazardHud.Count; i++ )
            {
                m_HazardHud[ i ].Timer.Update( fDeltaTime );
                m_HazardHud[ i ].Item.Enabled = !m_HazardHud[ i ].Timer.IsFinished();
                if( m_HazardHud[ i ].Timer.Progress() < 0.3f )
                {
                    fDeltaTime = 0.0f;
                }
                if( !m_HazardHud[ i ].Timer.IsFinished() )
                {
                    Color final = m_HazardHud[ i ].Item.Colour;
                    final.A = ( byte )( m_HazardHud[ i ].Timer.Value() * 255.0f );
                    m_HazardHud[ i ].Item.Colour = final;
                }
            }
        }

        /// <summary>
        /// Replaces any current announcement. When TeamID is 1, HazardText0 shows "10
        /// &lt;colour&gt; cars", HazardText1 shows the hazard name and the second icon is used.
        /// Team 0 swaps the two texts and uses the first icon. Each item gets its own 0.5, 2, 0.5
        /// TimerASR, and list order sets the stagger.
        /// </summary>
        void SetupHazardText( int TeamID, Affector aff )
        {
            m_HazardHud.Clear();

            if( TeamID == 1 )
            {
                m_HazardText0.Text = "10 " + GameProfile.GroupColorName( aff.m_CarGroup ) + " cars";
                m_HazardText1.Text = m_AffectNames[ ( int )aff.m_Affect ];

                HazardHudItem item = new HazardHudItem();
                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardText0;
                m_HazardHud.Add( item );

                item = new HazardHudItem();
                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardIcon2;
                m_HazardHud.Add( item );

                item = new HazardHudItem();
                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardText1;
                m_HazardHud.Add( item );
            }
            else
            {
                m_HazardText1.Text = "10 " + GameProfile.GroupColorName( aff.m_CarGroup ) + " cars";
                m_HazardText0.Text = m_AffectNames[ ( int )aff.m_Affect ];

                HazardHudItem item = new HazardHudItem();

                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardText1;
                m_HazardHud.Add( item );

                item = new HazardHudItem();
                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardIcon;
                m_HazardHud.Add( item );

                item = new HazardHudItem();
                item.Timer = new TimerASR( 0.5f, 2.0f, 0.5f );
                item.Item = m_HazardText0;
                m_HazardHud.Add( item );
            }
        }

        /// <summary>
        /// Applies the effect for ten exited cars of group CarGroup from team TeamID. Groups 0 to 2
        /// flip TeamID to hit the rival, and a rival holding ClearWay refuses them with AffectDeny.
        /// Group 3 acts on the team itself, and any other group does nothing.
        /// </summary>
        private void TriggerTenCars( int TeamID, int CarGroup )
        {
            switch( CarGroup )
            {
                case 0:
                    {
                        // NoEntry. When it is refused, an affector is still created and moved
                        // straight to the fading list, so its icon fades on the rival's card.
                        TeamID = 1 - TeamID;
                        if( m_TeamCards[ TeamID ].ClearWay )
                        {
                            AudioManager.GetInstance().PlayFX( "AffectDeny" );
                            Affector newAffector = new Affector();
                            newAffector.m_Affect = AffectType.NoEntry;
                            newAffector.m_CurrentY = m_TeamCards[ TeamID ].Affectors.Count * 64;
                            newAffector.FromID = -1;
                            newAffector.ToID = -1;
                            newAffector.m_Timer = new Timer( 30.0f );
                            newAffector.m_EnterTimer = new Timer( 1.0f );
                            newAffector.m_CarGroup = CarGroup;

                            m_TeamCards[ TeamID ].Affectors.Add( newAffector );
                            RemoveAffector( TeamID, newAffector );
                        }
                        else
                        {
                            m_TeamCards[ TeamID ].FlashColour = new Vector4( 1.0f, 0.0f, 0.0f, 1.0f );
                            m_TeamCards[ TeamID ].FlashTimer = new Timer( 1.0f );
                            // Picks a random start and probes forward, wrapping round, to the
                            // first link not already used on this card. With 5 links, start 3 used
                            // and 4 free, it settles on 4 with count 1. If every link is used,
                            // count passes the list size and nothing is added.
                            int rN = m_Random.Next( m_DisableLinks.Count );

                            int count = 0;
                            while( m_TeamCards[ TeamID ].IsEntryUsed( m_DisableLinks[ rN ] ) )
                            {
                                rN++;
                                rN = rN % m_DisableLinks.Count;
                                count++;

                                if( count > m_DisableLinks.Count )
                                {
                                    break;
                                }
                            }
                            if( count < m_DisableLinks.Count )
                            {
                                Affector newAffector = new Affector();
                                newAffector.m_Affect = AffectType.NoEntry;
                                // Starts 128 pixels beyond its slot, so it slides into place.
                                newAffector.m_CurrentY = m_TeamCards[ TeamID ].Affectors.Count * 64 + 128;
                                newAffector.FromID = m_DisableLinks[ rN ].FromID;
                                newAffector.ToID = m_DisableLinks[ rN ].ToID;
                                newAffector.m_Timer = new Timer( m_AffectTimeOuts[ ( int )newAffector.m_Affect ] );
                                newAffector.m_EnterTimer = new Timer( 1.0f );
                                newAffector.m_CarGroup = CarGroup;

                                m_TeamCards[ TeamID ].Affectors.Add( newAffector );

                                // The camera zooms by 3.0 onto the midpoint of the closed link's
                                // curve, aligned with its tangent. This needs both IDs to exist in
                                // the graph with a link between them.
                                GameNode From = m_WorldList[ TeamID ].GameGraph.FindByID( newAffector.FromID );
                                GameNode To = m_WorldList[ TeamID ].GameGraph.FindByID( newAffector.ToID );

                                GameNodeLink link = From.GetLinkTo( To );

                                m_WorldList[ TeamID ].SetZoom( 3.0f, link.m_Curve.GetPoint( 0.5f ), link.m_Curve.GetTangent( 0.5f ) );

                                //Disable the input lights that lead to this link
                                m_WorldList[ TeamID ].ScheduleDisable( newAffector.FromID, newAffector.ToID );

                                AudioManager.GetInstance().PlayFX( "Zoom" );
                                SetupHazardText( TeamID, newAffector );
                            }
                        }
                        break;
                    }
                case 1:
                    {
                        // Rotate. The affector is always added first, then moved straight to the
                        // fading list if the rival holds ClearWay.
                        TeamID = 1 - TeamID;
                        //Spawn Rotate Pick-up
                        Affector newAffector = new Affector();
                        newAffector.m_Affect = AffectType.Rotate;
                        newAffector.m_CurrentY = m_TeamCards[ TeamID ].Affectors.Count * 64 + 128;
                        newAffector.FromID = -1;
                        newAffector.ToID = -1;
                        newAffector.m_CarGroup = CarGroup;
                        newAffector.m_Timer = new Timer( m_AffectTimeOuts[ ( int )newAffector.m_Affect ] );
                        newAffector.m_EnterTimer = new Timer( 1.0f );

                        m_TeamCards[ TeamID ].Affectors.Add( newAffector );
                        if( m_TeamCards[ TeamID ].ClearWay )
                        {
                            AudioManager.GetInstance().PlayFX( "AffectDeny" );
                            RemoveAffector( TeamID, newAffector );
                        }
                        else
                        {
                            AudioManager.GetInstance().PlayFX( "AffectRotate" );
                            //Trigger Flash
                            m_TeamCards[ TeamID ].FlashColour = new Vector4( 1.0f, 0.0f, 0.0f, 1.0f );
                            m_TeamCards[ TeamID ].FlashTimer = new Timer( 1.0f );
                            SetupHazardText( TeamID, newAffector );
                        }
                        m_TeamCards[ TeamID ].RecalcAffects();
                        break;
                    }
                case 2:
                    {
                        //Spawn Toxic Pick-up
                        TeamID = 1 - TeamID;

                        // Toxic follows the same pattern; while the card's Toxic flag is set,
                        // DoUpdate inverts that team's input.
                        Affector newAffector = new Affector();
                        newAffector.m_Affect = AffectType.Toxic;
                        newAffector.m_CurrentY = m_TeamCards[ TeamID ].Affectors.Count * 64 + 128;
                        newAffector.FromID = -1;
                        newAffector.ToID = -1;
                        newAffector.m_CarGroup = CarGroup;
                        newAffector.m_Timer = new Timer( m_AffectTimeOuts[ ( int )newAffector.m_Affect ] );
                        newAffector.m_EnterTimer = new Timer( 1.0f );

                        m_TeamCards[ TeamID ].Affectors.Add( newAffector );

                        if( m_TeamCards[ TeamID ].ClearWay )
                        {
                            AudioManager.GetInstance().PlayFX( "AffectDeny" );
                            RemoveAffector( TeamID, newAffector );
                        }
                        else
                        {
                            AudioManager.GetInstance().PlayFX( "AffectToxic" );
                            m_TeamCards[ TeamID ].FlashColour = new Vector4( 1.0f, 0.0f, 0.0f, 1.0f );
                            m_TeamCards[ TeamID ].FlashTimer = new Timer( 1.0f );
                            SetupHazardText( TeamID, newAffector );
                        }

                        m_TeamCards[ TeamID ].RecalcAffects();
                        break;
                    }
                case 3:
                    {
                        // Clearway helps the scoring team. Pending disables are cancelled and
                        // every active affector is removed, reopening closed links, before the
                        // ClearWay affector is added. Its start position is taken before the
                        // removals, so it slides in from beyond the old last slot.
                        m_WorldList[ TeamID ].CancelDisable();
                        float newAffY = m_TeamCards[ TeamID ].Affectors.Count * 64 + 128;
                        //Spawn Clear way
                        while( m_TeamCards[ TeamID ].Affectors.Count > 0 )
                        {
                            RemoveAffector( TeamID, m_TeamCards[ TeamID ].Affectors[ 0 ] );
                        }

                        //Trigger Flash
                        m_TeamCards[ TeamID ].FlashColour = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                        m_TeamCards[ TeamID ].FlashTimer = new Timer( 1.0f );

                        AudioManager.GetInstance().PlayFX( "AffectClearway" );

                        Affector newAffector = new Affector();
                        newAffector.m_Affect = AffectType.ClearWay;
                        newAffector.m_CurrentY = newAffY;
                        newAffector.FromID = -1;
                        newAffector.ToID = -1;
                        newAffector.m_CarGroup = CarGroup;
                        newAffector.m_Timer = new Timer( m_AffectTimeOuts[ ( int )newAffector.m_Affect ] );
                        newAffector.m_EnterTimer = new Timer( 1.0f );

                        m_TeamCards[ TeamID ].Affectors.Add( newAffector );

                        m_TeamCards[ TeamID ].RecalcAffects();
                        SetupHazardText( TeamID, newAffector );
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the team's exit cars as a strip of 16-pixel icons spaced 6 pixels apart, starting
        /// near the screen centre. Team 0 (flipped) runs left and team 1 runs right, with a new row
        /// after 51 icons.
        /// </summary>
        private void DrawCard( TeamCard Card, bool Flip )
        {
            Vector2 pos = new Vector2( 640, 661 );
            int y = 0;
            int x = 0;
            int Dir = 1;
            SpriteEffects effect = SpriteEffects.None;
            if( Flip )
            {
                Dir = -1;
                pos.X -= 10;
                effect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                pos.X += -4;
            }

            int consecutive = 0;
            int First = -1;
            int Space = 6;

            Rectangle iconRect = new Rectangle( 0, 0, 16, 16 );
            foreach( int CarGroup in Card.CarList )
            {
                if( x > 50 )
                {
                    x = 0;
                    y++;
                }

                if( CarGroup != First )
                {
                    consecutive = 1;
                    First = CarGroup;
                }
                else
                {
                    consecutive++;
                }

                m_SpriteBatch.Draw
                    (
                    m_CarIcon,
                    pos + new Vector2( Space * Dir * x, y * m_CarIcon.Height ),
                    iconRect,
                    new Color( GameProfile.GroupColor( CarGroup ) ),
                    0.0f,
                    new Vector2( 0.0f, 0.0f ),
                    1.0f,
                    effect,
                    0.0f
                    );
                x++;
            }
            // Places a faint marker where the tenth car of the final run would land. With a run of
            // 3 ending at slot n-1, the marker sits at n+6, which is the run's start plus 9. With
            // an empty list it sits at slot 9.
            x += 9 - consecutive;

            m_SpriteBatch.Draw
            (
                m_CarIcon,
                pos + new Vector2( Space * Dir * x, y * m_CarIcon.Height ),
                iconRect,
                new Color( 1.0f, 1.0f, 1.0f, 0.4f ),
                0.0f,
                new Vector2( 0.0f, 0.0f ),
                1.0f,
                effect,
                0.0f
            );
            // DrawCardAffectors ends the begun batch and begins it again before returning.
            DrawCardAffectors( Card, Flip, false );
        }

        /// <summary>
        /// Draws a card's hazard icons along the top. Team 0 (Flip) starts at x 94 and moves right,
        /// team 1 starts at x 1120 and moves left, each offset by its m_CurrentY. The caller's
        /// batch is ended after the fading icons and begun again at the end, because each active
        /// icon needs its own immediate-mode batch with the shader running.
        /// </summary>
        private void DrawCardAffectors( TeamCard Card, bool Flip, bool Bloom )
        {
            float dir = -1.0f;
            Vector2 finalPos = new Vector2( 640 * 1.75f, 16.0f * 1.75f );
            if( Flip )
            {
                finalPos = new Vector2( 94.0f, 16.0f * 1.75f );
                dir = 1.0f;
            }

            foreach( Affector aff in Card.AffectorsExpire )
            {
                Texture2D tex = m_AffectIcons[ ( int )aff.m_Affect ];
                // Fading icons slide down 64 pixels over their timer and flicker by
                // sin(progress*50). The flicker is scaled by 1 minus progress, so the icon
                // vanishes as the timer ends.
                float amt = aff.m_Timer.Progress();
                Color color = new Color( GameProfile.GroupColor( aff.m_CarGroup ) );
                float sineFade = ( float )Math.Sin( amt * 50.0f ) * 0.5f + 0.5f;
                sineFade *= ( 1.0f - amt );

                color.A = ( byte )( sineFade * 255.0f );
                Rectangle iconRect = new Rectangle( 0, 0, 64, 64 );
                m_SpriteBatch.Draw( tex, finalPos + new Vector2( aff.m_CurrentY * dir, amt * 64.0f ), iconRect, color );
            }
            m_SpriteBatch.End();

            foreach( Affector aff in Card.Affectors )
            {
                Texture2D tex = m_AffectIcons[ ( int )aff.m_Affect ];
                float amt = aff.m_Timer.Progress();

                Vector4 groupColor = GameProfile.GroupColor( aff.m_CarGroup );
                // The bloom pass draws active icons at 0.75 alpha.
                if( Bloom )
                {
                    groupColor.W = 0.75f;
                }

                // A newly entered icon starts white and blends to its group colour over its enter
                // timer.
                if( !aff.m_EnterTimer.IsFinished() )
                {
                    float left = aff.m_EnterTimer.Progress();
                    Vector4 general = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f );
                    groupColor = general * ( 1.0f - left ) + groupColor * left;
                }

                Color color = new Color( groupColor );
                Rectangle iconRect = new Rectangle( 0, 0, 64, 64 );

                // LimitDir is the unit vector at angle progress×2π (using 3.14), measured
                // clockwise from straight up on screen. Progress 0 gives (0,-1) and 0.25 gives
                // (1,0).
                Vector2 lDir = new Vector2( 0, -1 );
                float sinL = ( float )Math.Sin( amt * 2.0f * 3.14f );
                float cosL = ( float )Math.Cos( amt * 2.0f * 3.14f );

                lDir = new Vector2( sinL, -cosL );
                m_PieLimitDir.SetValue( lDir );

                m_SpriteBatch.Begin( SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None );

                m_GrayPieFX.Begin();
                m_GrayPieFX.CurrentTechnique.Passes[ 0 ].Begin();

                m_SpriteBatch.Draw( tex, finalPos + new Vector2( aff.m_CurrentY * dir, 0.0f ), iconRect, color );

                m_GrayPieFX.CurrentTechnique.Passes[ 0 ].End();
                m_GrayPieFX.End();

                m_SpriteBatch.End();
            }
            m_SpriteBatch.Begin();
        }

        protected override void DoDrawSprites()
        {
        }

        /// <summary>
        /// Draws the base HUD, then, unless the game is paused or over, both remaining-car readouts
        /// and both cards; team 0's card is the flipped, left-hand one.
        /// </summary>
        protected override void DoDrawHud()
        {
            base.DoDrawHud();
            if( !m_Paused && !m_GameOver )
            {
                DrawCarsRemaining( 630.0f, true );
                DrawCarsRemaining( 636.0f, false );

                DrawCard( m_TeamCards[ 0 ], true );
                DrawCard( m_TeamCards[ 1 ], false );
            }
        }

        /// <summary>
        /// Renders the base scene, then applies per-half saturation. With advanced graphics and no
        /// game over, it then adds a glow layer and ambulance light rays. Each stage ends by
        /// copying its result back into the Main target.
        /// </summary>
        public override void Draw()
        {
            DrawBase();
            RenderTarget2D sourceTarget = RenderTargetManager.GetInstance().Target( RT.Main );
            RenderTarget2D finalTarget = RenderTargetManager.GetInstance().Target( RT.RT0 );

            m_PostProcess.m_Blend = SpriteBlendMode.None;

            float sat = 0.0f;

            // Each half's post process works within its own viewport, so both read Main and write
            // RT0 without overlapping. Saturation is squared, so 0.5 becomes 0.25.
            m_PostProcessList[ 0 ].ClearCorrection();
            sat = m_Saturation0;
            m_PostProcessList[ 0 ].AddSaturation( sat * sat );
            m_PostProcessList[ 0 ].ColorAdjust( sourceTarget, finalTarget );

            m_PostProcessList[ 1 ].ClearCorrection();
            sat = m_Saturation1;
            m_PostProcessList[ 1 ].AddSaturation( sat * sat );
            m_PostProcessList[ 1 ].ColorAdjust( sourceTarget, finalTarget );
            
            m_Graphics.GraphicsDevice.Viewport = Camera.FullViewPort;

            // The adjusted image goes back into Main, which the later stages treat as the scene.
            m_PostProcess.ImageCopy( finalTarget, sourceTarget, Color.White );

            if( !m_GameOver && GameStateStack.GetInstance().AdvGraphics )
            {
                //Render Lights
                m_Graphics.GraphicsDevice.SetRenderTarget( 0, finalTarget  );
                // The glow layer is drawn on black into RT0: each world's bloom geometry and
                // sprites, plus both cards' hazard icons at bloom alpha.
                m_Graphics.GraphicsDevice.Clear( Color.Black );
                m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                foreach( GameWorld world in m_WorldList )
                {
                    world.DrawBloom( m_Graphics.GraphicsDevice, m_Paused, true );
                }

                m_SpriteBatch.Begin();
                foreach( GameWorld world in m_WorldList )
                {
                    world.DrawBloomSprites( m_SpriteBatch, true );
                }
                DrawCardAffectors( m_TeamCards[ 0 ], true, true );
                DrawCardAffectors( m_TeamCards[ 1 ], false, true );
                m_SpriteBatch.End();

                //Render into aux RTs to do out of fov blur
                RenderTarget2D fxTarget1 = RenderTargetManager.GetInstance().Target( RT.RT1 );
                RenderTarget2D fxTarget2 = RenderTargetManager.GetInstance().Target( RT.RT2 );
                RenderTarget2D fxTarget3 = RenderTargetManager.GetInstance().Target( RT.RT3 );
                RenderTarget2D fxTarget4 = RenderTargetManager.GetInstance().Target( RT.RT4 );


                m_PostProcess.m_Blend = SpriteBlendMode.None;
                // RT1 keeps a copy of the glow layer; the ray chains read from it and it is added
                // to the scene later.
                m_PostProcess.ImageCopy( finalTarget, fxTarget1, Color.White );

                bool Spec = false;
                // For each ambulance, a light point is placed 0.08 to its right and circles at
                // radius 0.05 as its life advances. It is projected by that team's camera and
                // divided by 1280 and 720 into screen fractions. Four radial blurs of rising
                // strength spread it, ending in RT4 for team 0 and RT3 for team 1, so team 1's
                // chain can use RT3 as scratch without losing team 0's result.
                for( int i = 0; i < m_AmbEntity.Count; i++ )
                {
                    if( m_AmbEntity[ i ] != null )
                    {
                        Spec = true;
                        Vector2 renderOffset = Entity.RightVector( m_AmbEntity[ i ].m_Direction );
                        Vector2 renderPos = m_AmbEntity[ i ].m_Position + renderOffset * 0.08f;

                        float timeStamp = m_AmbEntity[ i ].EntityLife() * 2.0f;
                        float sinTime = ( float )Math.Sin( timeStamp );
                        float cosTime = ( float )Math.Cos( timeStamp );

                        renderPos = renderPos + new Vector2( cosTime, sinTime ) * 0.05f;
                        //Work out where light is on screen 
                        Vector2 lightPosition2 = m_WorldList[ i ].GetCamera().WorldToClip( new Vector3( renderPos.X, 0f, renderPos.Y ) );
                        lightPosition2.X = lightPosition2.X / 1280.0f;
                        lightPosition2.Y = lightPosition2.Y / 720.0f;
                        m_PostProcessList[ i ].RadialBlur( fxTarget1, fxTarget2, 2.5f, 1.0f, lightPosition2 );
                        m_PostProcessList[ i ].RadialBlur( fxTarget2, fxTarget3, 3.0f, 1.0f, lightPosition2 );
                        m_PostProcessList[ i ].RadialBlur( fxTarget3, fxTarget2, 4.5f, 1.0f, lightPosition2 );
                        m_PostProcessList[ i ].m_Clear = true;
                        m_PostProcessList[ i ].RadialBlur( fxTarget2, i == 1 ? fxTarget3 : fxTarget4, 6.5f, 1.0f, lightPosition2 );
                    }
                }

                m_Graphics.GraphicsDevice.Viewport = Camera.FullViewPort;

                m_PostProcess.Blur2( fxTarget1, fxTarget2, 1.2f, 1.0f );
                m_PostProcess.Blur2( fxTarget1, fxTarget2, 1.2f, 1.0f );

                // Strip out default scene
                m_PostProcess.m_Blend = SpriteBlendMode.None;
                // RT0 is rebuilt from Main without blending, then the glow layer and, if any
                // ambulance was drawn, both ray targets are added on top.
                m_PostProcess.ImageCopy( sourceTarget, finalTarget, Color.White );

                // Add in our fancy rays
                m_PostProcess.m_Blend = SpriteBlendMode.Additive;
                m_PostProcess.ImageCopy( fxTarget1, finalTarget, Color.White );

              

                if (Spec == true )
                {
                    // Add in our fancy rays
                    m_PostProcess.m_Blend = SpriteBlendMode.Additive;
                    m_PostProcess.ImageCopy( fxTarget3, finalTarget, Color.White );

                    // Add in our fancy rays
                    m_PostProcess.m_Blend = SpriteBlendMode.Additive;
                    m_PostProcess.ImageCopy( fxTarget4, finalTarget, Color.White );

                }

                // Reset blend mode for next frame
                m_PostProcess.m_Blend = SpriteBlendMode.None;
                // The result returns to Main, and blending is left at None for the next frame's
                // copies.
                m_PostProcess.ImageCopy( finalTarget, sourceTarget, Color.White );
                
            }
        }


        /// <summary>
        /// Enters the two-second wave setup: it advances the wave number and takes that wave's car
        /// count and spawn interval from the wave table, resetting the spawn counter.
        /// </summary>
        private void StateWaveEnter()
        {
            AudioManager.GetInstance().PlayFX( "WaveStart" );
            m_StateTimer = new Timer( 2.0f );
            m_State = SurvivalState.WaveEnter;
            m_Wave++;

            //Setup Wave
            m_Cars = Wave( m_Wave ).Cars;
            m_SpawnTime = Wave( m_Wave ).SpawnTime;
            m_SpawnCounter = 0;

        }

        /// <summary>
        /// The 1000 s timer means the bonus normally ends through the ambulance logic in DoUpdate
        /// rather than by time.
        /// </summary>
        private void StateWaveBonus()
        {
            m_StateTimer = new Timer( 1000.0f );
            m_State = SurvivalState.WaveBonus;
            SpawnAmbs();

        }

        /// <summary>
        /// Spawns one ambulance in each world on the same route, cycling the route index; with 3
        /// routes it goes 0, 1, 2, 0. Both reward flags are raised, and the siren cue is kept so
        /// that a reward can stop it.
        /// </summary>
        void SpawnAmbs()
        {
            //Spawn a pair of Ambulances
            int wRoute = m_NextAmb;
            m_NextAmb++;
            m_NextAmb = m_NextAmb > m_WorldList[0].AmbulanceRouteCount() -1 ? 0 : m_NextAmb;

            m_AmbEntity.Add( m_WorldList[ 0 ].SpawnAmbulance( wRoute ) );
            m_AmbEntity.Add( m_WorldList[ 1 ].SpawnAmbulance( wRoute) );
            m_AmbValid[ 0 ] = true;
            m_AmbValid[ 1 ] = true;

            m_FxCue = AudioManager.GetInstance().PlayFXCue( "Siren" );
        }

        /// <summary>
        /// A three-second pause before the next wave; hospital feedback is removed from both
        /// worlds.
        /// </summary>
        private void StateWaveBonusCoolDown()
        {
            m_State = SurvivalState.WaveBonusCoolDown;
            m_StateTimer = new Timer( 3.0f );
            foreach( GameWorld GW in m_WorldList )
            {
                GW.RemoveHospitalFeedback();
            }
        }

        /// <summary>
        /// Ends the round. It clears both teams' hazards (reopening closed links), stops feedback
        /// and the siren, and marks game over. It then pushes the end-of-round screen, starts the 2
        /// s timer that slows the music, and records the result.
        /// </summary>
        private void EnterGameOver()
        {
            for( int i = 0; i < 2; i++ )
            {
                m_WorldList[ i ].CancelDisable();
                while( m_TeamCards[ i ].Affectors.Count > 0 )
                {
                    RemoveAffector( i, m_TeamCards[ i ].Affectors[ 0 ] );
                }
            }
            m_WorldList[ 0 ].TerminateFeedback();
            m_WorldList[ 1 ].TerminateFeedback();

            if( m_FxCue != null )
            {
                m_FxCue.Stop( AudioStopOptions.AsAuthored );
            }
            
            m_MenuMode = true;

            m_GameOver = true;

            Achievements.GetInstance().AddProgress( "game_over_vs", 1 );
            Achievements.GetInstance().ScheduleSave();

            GameStateEndRoundVS state = new GameStateEndRoundVS();
            state.Team0Win = ( m_TeamWon == 0 );

            GameStateStackRequest request;
            request.State = state;
            request.Action = GameStateAction.Push;
            GameStateStack.GetInstance().AddCommand( request );

            m_GameOverTimer = new Timer( 2.0f );

            // The winner gains a round, and the loser gets the map choice for the next one.
            TeamParty[ m_TeamWon ].Score++;

            TeamParty[ m_TeamWon ].MapSelector = false;
            TeamParty[ 1 - m_TeamWon ].MapSelector = true;

            // The log entry takes its time and car count from world 0's score card, while AmbCount
            // and Score stay 0.
            LogBookEntry entry = new LogBookEntry();
            entry.User = PlayerName();
            entry.When = DateTime.Now;
            entry.Duration = ( int )m_WorldList[ 0 ].ScoreCard.TotalTime;
            entry.Cars = m_WorldList[ 0 ].ScoreCard.SocredCars;
            entry.AmbCount = 0;
            entry.Score = 0;
            entry.GameType = ( int )GameType.GameType_SurvivalVS;
            entry.PlayerCount = PlayerParty.Count;
            entry.Map = SurvivalMapIndex;

            GLPMain.m_LogBook.AddEntry( entry );
        }
    };
}
