/*
 * Builds a self-running traffic scene on top of GameStateGreen with menu mode on. DoInit loads one
 * GameWorld from m_MapName, switches its lights off, starts its backdrop and calls StartOver,
 * which starts music and spawns a tracked entity from the spawn terminal with ID 16. DoUpdate
 * slowly rotates the world transforms and spawns entities from the spawn terminals in turn each
 * time the spawn timer runs out. It also respawns the tracked entity where its trip ended, sets
 * the camera for the current FrontState and eases the road mesh alpha. Draw lays a full-screen
 * black overlay over the base output that fades out as GLPMain.FadeInTimer progresses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using GreenLightProject.GameGraph;
using NodeGraphNS;

namespace GreenLightProject.GameStates
{
    /// <summary>
    /// StartOver sets StateEntry and StartMenu sets StateMenu; DoUpdate chooses camera height and
    /// road fade from the state.
    /// </summary>
    enum FrontState
    {
        StateMenu,
        StateEntry
    }


    class GameStateGreenFront : GameStateGreen
    {
        /// <summary>
        /// Entity whose end of trip triggers a respawn; it is replaced each time.
        /// </summary>
        Entity m_InitialEntity;
        FrontState m_State;
        Timer m_StateTimer;
        Random m_Random;

        /// <summary>
        /// Index of the next spawn terminal; it wraps back to 0 after the last one.
        /// </summary>
        int m_SpawnTerm;
        Timer m_SpawnTimer;
        Timer m_InitialTimer;

        Texture2D m_Texture;
        /// <summary>
        /// Road mesh alpha, eased each update toward a state-dependent target.
        /// </summary>
        float m_MeshAlpha;

        /// <summary>
        /// Grows 0.01 radians per second and drives both world rotation matrices.
        /// </summary>
        float m_Angle;

        string m_MapName;

        /// <summary>
        /// Write-only; read only by DoInit, so it must be set before initialisation.
        /// </summary>
        public string MapName
        {
            set { m_MapName = value; }
        }

        public GameStateGreenFront()
        {
            // Menu mode makes the base class skip the HUD and route no input to the world.
            m_MenuMode = true;

            m_MapName = "Data\\Default";

            m_Angle = 0f;
        }

        protected override void DoInit()
        {
            // Set through the type, so it applies to every entity.
            Entity.FadeOutOnExit = true;

            GameWorld world = new GameWorld();
            world.Init(m_Graphics.GraphicsDevice,
                            m_Content,
                            m_MapName,
                            Camera.FullViewPort,
                            1f);

            world.TrafficLightsState(false); // Lights off intialy then we'll make them the desired colours
            world.BackdropInit();

            m_WorldList.Add(world);

            m_SpawnTerm = 0;
            m_Random = new Random();

            StartOver();

            m_MeshAlpha = 0f;

            m_Texture = TextureManager.GetInstance().Texture("Textures\\panel_base");

            base.DoInit();
        }

        protected override void StartMusic()
        {
            AudioManager.GetInstance().StartMusic("Music0");
            AudioManager.GetInstance().SetMusicDepth(0.0f);
            AudioManager.GetInstance().SetMusicPitch(1.00f);
        }

        private void StartOver()
        {
            StartMusic();

            GameWorld world = m_WorldList[0];

            GameNode srcNode = null;

            // Scans all spawn terminals; if more than one has ID 16, the last match is used.
            for (int i = 0; i < world.GameGraph.SpawnTerminalCount(); i++)
            {
                if (world.GameGraph.SpawnTerminal(i).ID() == 16)
                {
                     srcNode = world.GameGraph.SpawnTerminal(i);
                }
            }

            int colour = 3;
            m_InitialEntity = world.SpawnEntity(colour, srcNode, 1, srcNode.m_Links[0], 0);

            // Timers: 5 seconds for the state, the first extra spawn after 8 seconds, and the road
            // mesh held hidden for 17 seconds.
            m_StateTimer = new Timer(5f);
            m_State = FrontState.StateEntry;

            m_SpawnTimer = new Timer(8f);
            m_InitialTimer = new Timer(17f);

            world.CameraPos = new Vector3(m_InitialEntity.m_Position.X, 0f, m_InitialEntity.m_Position.Y);

            world.CameraPos = new Vector3(0f, 0f, 0f);
        }

        public void StartMenu()
        {
            m_State = FrontState.StateMenu;
        }

        private void Spawn()
        {
            GameNode srcNode = m_WorldList[0].GameGraph.SpawnTerminal(m_SpawnTerm);
            // Round robin: with 5 terminals the order is 0, 1, 2, 3, 4, 0 and so on.
            m_SpawnTerm++;
            if (m_SpawnTerm > m_WorldList[0].GameGraph.SpawnTerminalCount() - 1)
                m_SpawnTerm = 0;

            // Random.Next(4) yields a group from 0 to 3.
            int colour = m_Random.Next(4);

            m_WorldList[0].SpawnEntity(colour, srcNode, 0, srcNode.m_Links[0], m_Random.Next(4));
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();
        }

        protected override void DoUpdate(float fDeltaTime)
        {
            GLPMain.FadeInTimer.Update(fDeltaTime);

            GameWorld world = m_WorldList[0];

            m_Angle = m_Angle + fDeltaTime * 0.01f;

            // The world turns at 0.01 radians per second, and the reverse matrix at twice that
            // angle.
            Matrix matr = Matrix.CreateFromAxisAngle(new Vector3(0f, 1f, 0f), m_Angle);
            world.TransMatrix = matr;

            matr = Matrix.CreateFromAxisAngle(new Vector3(0f, 1f, 0f), m_Angle * 2f);
            world.TransMatrixRev = matr;

            m_StateTimer.Update(fDeltaTime);
            m_SpawnTimer.Update(fDeltaTime);
            m_InitialTimer.Update(fDeltaTime);

            // Spawn another new car
            if (m_SpawnTimer.IsFinished())
            {
                // The spawn interval is 0.3 seconds; above 180 entities it becomes 1.5 seconds
                // when SecondBest is true and 0.5 seconds otherwise.
                float at = 0.3f;
                if (world.EntityCount > 180)
                {
                    if (GameProfile.SecondBest() == true)
                    {
                        at = 1.5f;
                    }
                    else
                    {
                        at = 0.5f;
                    }
                }
                m_SpawnTimer = new Timer(at);
                Spawn();
            }


            // Restart the initial car
            if (m_InitialEntity.State() == EntityMoveState.EndOfTrip)
            {

                // The new entity starts from the node where the previous trip ended, continuing
                // the scene from there.
                GameNode dest = m_InitialEntity.LastLink().DestNode;

                int colour = m_Random.Next(4); 
                m_InitialEntity = world.SpawnEntity(colour, dest, 1, dest.m_Links[0],0);


            }

            float targAlpha = 0.7f;

            switch (m_State)
            {
                case FrontState.StateMenu:
                        world.CameraDesiredHeight = 1.5f;
                        world.CameraDesiredCentre = new Vector2(0f,0f);

                        world.CameraPos = new Vector3(0f, 3.5f, 0f);


                break;
                
                case FrontState.StateEntry:

                            world.CameraDesiredCentre = m_InitialEntity.m_Position;
                            world.CameraDesiredCentre = new Vector2(0f, 0f);

                            world.CameraPos = new Vector3(0f, 2.5f, 0f);


                            // Keeps the road mesh invisible until 17 seconds after StartOver.
                            if (!m_InitialTimer.IsFinished())
                            {
                                targAlpha = 0f;
                            }

                            world.CameraDesiredHeight = 2.5f;

                            if (m_StateTimer.Progress() > 1f) // When the timer has completed
                            {
                                 // For example, a progress of 1.2 gives a target of 1.4, which the
                                 // ease below approaches.
                                 targAlpha = (m_StateTimer.Progress() - 0.5f) * 2f;
                            }

                    break;
             }


            // Rate 2 per second: with dt 0.05 the alpha moves from 0 to 0.07 toward a target of
            // 0.7.
            m_MeshAlpha = m_MeshAlpha + (targAlpha - m_MeshAlpha) * fDeltaTime * 2f;

            Vector4 roadColour = world.RoadMeshColour;

            // Only the alpha changes; the road's RGB stays as the world set it.
            roadColour.W = m_MeshAlpha;

            world.RoadMeshColour = roadColour;

            base.DoUpdate(fDeltaTime);
        }


        public override void Draw()
        {
            // The base draws first, so this second batch puts the overlay above everything,
            // including the HUD.
            base.Draw();

            m_SpriteBatch.Begin();
         
                        float fadeAlpha = 1f;

                        // Overlay alpha is 1 minus progress: fully black at the start and clear
                        // when progress reaches 1.
                        fadeAlpha = GLPMain.FadeInTimer.Progress();

                        Rectangle sourceRect = new Rectangle(0, 0, m_Texture.Width, m_Texture.Height);
                        // A fixed 1280 by 720 rectangle, whatever the viewport size.
                        Rectangle destRect = new Rectangle(0, 0, 1280, 720);

                            m_SpriteBatch.Draw(m_Texture, destRect,
                                sourceRect,
                                new Color(0f, 0f, 0f, 1f - fadeAlpha));
            

            m_SpriteBatch.End();

        }
    }
}
