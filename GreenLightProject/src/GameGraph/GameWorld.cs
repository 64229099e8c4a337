/*
 * Owns one playable map. It loads a node graph from a property document and turns it into a road
 * mesh and game graph, then wires the traffic lights, entities, feedback markers and score card
 * around that graph. Init must run after construction and before any update or draw. CreateQueues,
 * LoadCameras and LoadAmbulance then adjust spawning, camera modes and ambulance routes. Each
 * frame the caller runs UpdateCamera to choose a camera target, Update to move the managers and
 * ease the camera toward that target, and then the Draw, DrawBloom and sprite passes. A link can
 * be disabled at once, or deferred until a zoom finishes, after which the camera plays a short
 * upward recoil.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
#endregion

namespace GreenLightProject.GameGraph
{
    /// <summary>
    /// The map transform m_TransMatrix is applied when Update builds the view and when traffic
    /// lights are drawn, so the whole scene is shown through that transform while the graph keeps
    /// its own coordinates.
    /// </summary>
    internal class GameWorld
    {
        // Level setup
        private NodeGraphNS.NodeGraph m_VanillaGraph;
        /// <summary>
        /// Built from m_VanillaGraph by m_Mesh.Generate in Init and null until then, so every
        /// gameplay method depends on Init having run.
        /// </summary>
        private GameNodeGraph m_GameGraph;
        private GameGraphMesh m_Mesh;

        // Merics and stats
        private ScoreCard m_ScoreCard;

        // The Camera
        private Camera m_Camera;
        /// <summary>
        /// Actual eased camera position. Update moves it a fraction of the way toward the target
        /// each frame, and the CameraPos setter can snap it.
        /// </summary>
        private Vector3 m_CameraPos;
        private Vector3 m_CameraPosAt;
        private Vector3 m_CameraRight;
        private List<CameraMode> m_CameraModes;
        /// <summary>
        /// Index into m_CameraModes. IncCameraMode and DecCameraMode keep it inside the list, and
        /// LoadCameras resets it to the middle entry.
        /// </summary>
        private int m_CameraMode;
        /// <summary>
        /// Target written by UpdateCamera and read by Update. It is in map space, and Update
        /// applies the inverse of m_TransMatrix to it before use.
        /// </summary>
        private Vector2 m_CameraDesiredCentre;
        private float m_CameraDesiredHeight;
        /// <summary>
        /// Added to the eye position after easing and recoil, so it shifts the view at once without
        /// being smoothed.
        /// </summary>
        public Vector3 ConstCameraOffset = new Vector3(0, 0, 0);

        // Transformation for assymetric ramps
        Matrix m_TransMatrix;
        /// <summary>
        /// Read only by Draw, and only when the backdrop is reversed.
        /// </summary>
        Matrix m_TransMatrixRev;

        // Level Backdrop
        private Vector4 m_BackDropColour;
        private Vector4 m_RoadMeshColor;
        /// <summary>
        /// Set by BackdropInit. When true, the backdrop quad takes its facing from m_TransMatrixRev
        /// instead of the fixed (0, 1) direction.
        /// </summary>
        private bool m_BackDropReverse;

        // Feedback
        private FeedbackManager m_FeedbackManager;

        //Traffic Lights
        private TrafficLightManager m_TrafficLightManager;

        // Entites
        private EntityManager m_EntityManager;

        //Score Feedback
        private ScoreFeedback m_ScoreFeedback;

        // For rendering
        private EntityDraw m_EntityDraw;
        /// <summary>
        /// A separate batch for the bloom pass, so its quads are collected and reset apart from the
        /// normal pass.
        /// </summary>
        private EntityDraw m_EntityDrawShine;

        // Queues
        private List<SpawnQueue> m_Queues;

        // Disabling links
        private List<GameNodeLink> m_DisabledLinks;

        // Seeding
        private List<GameNodeLink> m_SeedLinks;
        /// <summary>
        /// Parallel to m_SeedLinks: entry k is the node that owns link k. Both lists are added to
        /// together and share one index.
        /// </summary>
        private List<GameNode> m_SeedLinkNodes;

        // FeedbackDisabled
        private List<FeedbackLinkDisabled> m_DisabledFeedback;

        //Ambulance
        private List<AmbulanceRoute> m_AmbRoutes;
        /// <summary>
        /// Round-robin index into m_Queues used by SpawnToQueue. CreateQueues resets it to 0.
        /// </summary>
        private int m_SpawnNode;

        /// <summary>
        /// Hospital markers created by SpawnAmbulance, kept so that RemoveHospitalFeedback can take
        /// them back out of the feedback manager.
        /// </summary>
        List<FeedbackLinkHospital> m_HospitalFeedbacks;

        // Zoom Effect
        private Timer m_ZoomTimer;
        private Vector2 m_ZoomPos;
        private Vector2 m_ZoomDir;
        /// <summary>
        /// True while a zoom started by SetZoom runs. UpdateCamera clears it when m_ZoomTimer
        /// finishes, and Draw shows the no-entry marker while it is set.
        /// </summary>
        private bool m_Zoom;
        private Noise m_ZoomNoise;

        // Camera Updraft effect. 
        private bool m_CameraRecoil;
        /// <summary>
        /// While m_CameraRecoil is set, UpdateCamera pins the target to the zoom spot and Update
        /// lifts the eye along a bump driven by this timer.
        /// </summary>
        private Timer m_CameraRecoilTimer;
                        
        // Deferred Disable
        private bool m_DisableOnZoom;
        /// <summary>
        /// Link endpoints stored by ScheduleDisable. UpdateCamera uses them once the zoom ends, so
        /// the link is only cut after the camera has arrived.
        /// </summary>
        private int m_DisableNodeFrom;
        private int m_DisableNodeTo;

        #region Construction and general management
        /// <summary>
        /// Only creates containers and defaults; the graph, mesh and buffers do not exist until
        /// Init. The single default camera mode has height 2.6 and follow factor 0. Until
        /// LoadCameras replaces it, the camera therefore stays centred on the origin whatever light
        /// is selected.
        /// </summary>
        public GameWorld()
        {
            m_VanillaGraph = new NodeGraphNS.NodeGraph();
            
            
            m_EntityDraw = new EntityDraw();
            m_EntityDrawShine = new EntityDraw();

            m_Camera = new Camera();

            m_Queues = new List<SpawnQueue>();
            m_DisabledLinks = new List<GameNodeLink>();
            m_DisabledFeedback = new List<FeedbackLinkDisabled>();

            m_SeedLinks = new List<GameNodeLink>();
            m_SeedLinkNodes = new List<GameNode>();
            m_AmbRoutes = new List<AmbulanceRoute>();
            m_HospitalFeedbacks = new List<FeedbackLinkHospital>();

            

            m_FeedbackManager = new FeedbackManager();
            m_BackDropReverse = false;

            m_ScoreFeedback = new ScoreFeedback(m_Camera);
            // The score card and the score markers share one ScoreFeedback, and the entity manager
            // reports into the same score card, so scoring from entities reaches the on-screen
            // markers.
            m_ScoreCard = new ScoreCard(m_ScoreFeedback);
            m_EntityManager = new EntityManager();
            m_EntityManager.m_Score = m_ScoreCard;

            m_TrafficLightManager = new TrafficLightManager();

            m_RoadMeshColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            m_CameraPos = new Vector3(0.0f, 0.2f, 0.0f);
            m_CameraPosAt = new Vector3(0, 0, 0);
            m_TransMatrix = Matrix.Identity;
            m_TransMatrixRev = Matrix.Identity;
            m_CameraRight = new Vector3(0.0f, 0.0f, 1.0f);
            m_CameraDesiredHeight = 3.2f;
            m_CameraDesiredCentre = new Vector2(0, 0);
            m_BackDropColour = new Vector4(0, 0.5f, 0.0f, 1.0f);

            m_CameraModes = new List<CameraMode>(3);
            m_CameraMode = 0;
            CameraMode def = new CameraMode();
            def.Height = 2.6f;
            def.FollowFactor = 0.0f;
            m_CameraModes.Add(def);

            m_DisableOnZoom = false;
            m_Zoom = false;
            m_ZoomNoise = new Noise();
            m_ZoomPos = new Vector2(0, 0);

            m_CameraRecoil = false;
            m_CameraRecoilTimer = new Timer(0.5f);

        }

        /// <summary>
        /// Order matters. The graph must be loaded before the mesh generates the game graph, and
        /// the traffic lights and navigation data need that game graph. Seed links must exist
        /// before ambulance routes are generated. If the map has no NodeList child, the mesh is
        /// generated from the vanilla graph as constructed.
        /// </summary>
        public void Init(GraphicsDevice Device, 
                         ContentManager Content, 
                         string MapName, 
                         Viewport port,
                         float CurveBias)
        {
            PropertyDoc graphdoc = PropertyDocCache.GetInstance().PropertyDoc(MapName);
            
            PropertyNode mainnode = graphdoc.GetRoot();
            PropertyNode nodelist = mainnode.FindChildByName("NodeList");
            if (nodelist != null)
            {
                m_VanillaGraph.Load(nodelist);
            }

            m_Mesh = new GameGraphMesh();
            m_Mesh.CurveBias = CurveBias;

            // Turn our graph into a mesh, and a series of NodeLinks
            m_GameGraph = m_Mesh.Generate(m_VanillaGraph);

            // Generate traffic lights from all the discovered Nodes
            m_GameGraph.CreateTrafficLights(m_TrafficLightManager);

            // This is so that the control stick always applies to the viewport
            m_TrafficLightManager.SetCamera(m_Camera);

            // Now Create vbo and ibos etc for rendering
            m_Mesh.CreateBuffers(Device, Content);

            // Calculate navigation routes etc
            NavData navdata = new NavData();
            navdata.Calculate(m_GameGraph);

            // Initial top-down view from height 4 above the origin. Update replaces this matrix on
            // its first frame.
            m_Camera.SetCameraMatrix(MatrixHelp.LookAt(new Vector3(0, 4, 0.0f),
                                                       new Vector3(0, -1.0f, 0.0f),
                                                       new Vector3(0, 0, 1.0f)));
            m_Camera.Viewport = port;

            m_EntityDraw.Initialise(Device, Content);
            m_EntityDrawShine.Initialise(Device, Content);

            CreateSeedLinks();

            //Do this after CreateSeedLinks
            GenerateAmbulance();

            // Starts the eased camera at the selected mode's height, so the first frames do not
            // glide in from the constructor's 0.2.
            m_CameraPos.Y = m_CameraModes[m_CameraMode].Height;
        }
       
        /// <summary>
        /// Reads achievement state. It only affects how Draw orients the backdrop.
        /// </summary>
        public void BackdropInit()
        {
         
            // Info dependant upon achievements
            m_BackDropReverse = Achievements.GetInstance().AreAllActive();
        }

        /// <summary>
        /// Collects every link that runs between two non-terminal nodes, together with its owning
        /// node. SeedGraphCount picks from these lists at random.
        /// </summary>
        private void CreateSeedLinks()
        {
            foreach (GameNode node in m_GameGraph.Nodes())
            {
                if (node.IsTerminal())
                    continue;

                foreach (GameNodeLink link in node.m_Links)
                {
                    if (!link.DestNode.IsTerminal())
                    {
                        m_SeedLinks.Add(link);
                        m_SeedLinkNodes.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the same pan to both sound sources, the feedback cues and the score sounds.
        /// </summary>
        public void SetSoundPan(int Pan)
        {
            m_FeedbackManager.SetSoundPan(Pan);
            m_ScoreCard.SetSoundPan(Pan);
            
        }
        #endregion
        
        /// <summary>
        /// Replaces all camera modes with those under camnode and selects the middle one: 3 modes
        /// select index 1, 4 modes select index 2. Mode 0 also caps the height in UpdateCamera, so
        /// the order of modes in the data matters.
        /// </summary>
        public void LoadCameras(PropertyNode camnode)
        {
            m_CameraModes.Clear();

            foreach (PropertyNode cammode in camnode.Children())
            {
                CameraMode newmode = new CameraMode();
                newmode.Load(cammode);
                m_CameraModes.Add(newmode);

            }
            m_CameraMode = m_CameraModes.Count / 2;
        }
        
        /// <summary>
        /// For each spawn terminal, picks the destination terminal farthest from it in
        /// straight-line distance and targets that terminal's group. A later destination wins only
        /// if it is strictly farther, so ties keep the earlier one; with no destination terminals
        /// the group stays 0. Example: a spawn at (0,0), with destinations at (3,4) in group 1 and
        /// at (1,0) in group 2, gives distances 5 and 1, so group 1.
        /// </summary>
        private void GenerateAmbulance()
        {
            m_AmbRoutes.Clear();
            // Generate our ambulance routes
            for (int i = 0; i < m_GameGraph.SpawnTerminalCount(); ++i)
            {
                GameNode spawnnode = m_GameGraph.SpawnTerminal(i);
                float longest = 0;
                int endgroup = 0;
                foreach (GameNode endnode in m_GameGraph.DestTerminals)
                {
                    Vector2 dist = endnode.Position() - spawnnode.Position();
                    if (dist.Length() > longest)
                    {
                        endgroup = endnode.TerminalGroup();
                        longest = dist.Length();
                    }
                }

                AmbulanceRoute newroute = new AmbulanceRoute();
                newroute.SpawnNodeID = spawnnode.ID();
                newroute.TargetGroup = endgroup;
                m_AmbRoutes.Add(newroute);
            }


        }

        /// <summary>
        /// Overrides the generated routes with explicit ones. A route whose SpawnNodeID or
        /// TargetGroup child is missing keeps 0 for that value.
        /// </summary>
        public void LoadAmbulance(PropertyNode ambnode)
        {
            m_AmbRoutes.Clear();
            foreach (PropertyNode node in ambnode.Children())
            {
                AmbulanceRoute route = new AmbulanceRoute();
                route.SpawnNodeID = 0;
                route.TargetGroup = 0;

                PropertyNode child = node.FindChildByName("SpawnNodeID");
                if(child!=null)
                {
                    route.SpawnNodeID = child.GetInt();
                }
                child = node.FindChildByName("TargetGroup");
                if(child!=null)
                {
                    route.TargetGroup = child.GetInt();
                }
                m_AmbRoutes.Add(route);
            }
        }
        
        /// <summary>
        /// Orders the spawn terminals by sweeping around the origin, starting from the +Y
        /// direction. It creates one SpawnQueue and one queue-condition marker per terminal in that
        /// order, so queue indices follow position around the map rather than graph order. When
        /// OffscreenMarkers is set, every destination terminal also gets an off-screen marker.
        /// FieldShift and ShiftInside are copied onto each marker.
        /// </summary>
        public void CreateQueues(bool OffscreenMarkers, 
                                 Vector2 FieldShift, 
                                 bool ShiftInside)
        {
            Vector2 lastpos = new Vector2(0, 1);
            GameNode lastnode = null;
            // Find positions in clockwise fashion - highest to lowest
            for (int i = 0; i < m_GameGraph.SpawnTerminalCount(); ++i)
            {
                GameNode thenode = null;
                float dot = -1.0f;
                // find the next terminal minimum angle clockwise from the last.. 
                for (int j = 0; j < m_GameGraph.SpawnTerminalCount(); ++j)
                {
                    GameNode thistnode = m_GameGraph.SpawnTerminal(j);
                    // Skips the terminal chosen on the previous pass.
                    if (thistnode != lastnode)
                    {
                        Vector3 testpos = new Vector3(thistnode.Position().X,
                                                      0, thistnode.Position().Y);

                        // Only terminals on one side of the last direction are candidates. With
                        // lastpos (0,1), a terminal at (1,0) gives cross.Y = -1 and qualifies with
                        // dot 0, while one at (-1,0) gives cross.Y = 1 and is skipped. Among the
                        // candidates, the largest dot wins.
                        Vector3 cross = Vector3.Cross(testpos, new Vector3(lastpos.X, 0, lastpos.Y));

                        float testdot = -1;
                        if (cross.Y < 0)
                            testdot = Vector2.Dot(lastpos, thistnode.Position());

                        if (testdot > dot)
                        {
                            dot = testdot;
                            thenode = thistnode;
                        }

                    }
                }

                lastnode = thenode;
                lastpos = thenode.Position();
                // Normalised, so the next pass compares candidates against a unit direction.
                lastpos.Normalize();

                SpawnQueue q = new SpawnQueue();
                q.Index = thenode.TerminalGroup();
                // The spawn terminal's first link is used as the road that queued cars enter on.
                q.EntryLink = thenode.m_Links[0];
                q.EntryNode = thenode;
                m_Queues.Add(q);
                FeedbackQueueCondition fqc = new FeedbackQueueCondition(q, 3, 8);
                fqc.m_FieldShift = FieldShift;
                fqc.m_ShiftIn = ShiftInside;
                m_FeedbackManager.AddFeedback(fqc);
            }

            if (OffscreenMarkers)
            {
                foreach (GameNode node in m_GameGraph.DestTerminals)
                {
                    FeedbackOffscreen fos = new FeedbackOffscreen(node.Position(), node.TerminalGroup());
                    fos.m_FieldShift = FieldShift;
                    fos.m_ShiftIn = ShiftInside;
                    m_FeedbackManager.AddFeedback(fos);
                }
            }

            // Spawning restarts with the first queue in sweep order.
            m_SpawnNode = 0;
                        
        }

        public void Shutdown()
        {
            m_EntityManager.Shutdown();
        }


        #region Camera Controls
        /// <summary>
        /// Steps to the next camera mode. At the last mode it stays put and plays a tick sound
        /// instead.
        /// </summary>
        public void IncCameraMode()
        {
            if (m_CameraMode < m_CameraModes.Count - 1)
                m_CameraMode++;  
            else
                AudioManager.GetInstance().PlayFX("LimitTick");
            Debug.GetInstance().AddText("Camera " + m_CameraMode.ToString());
        }

        public void DecCameraMode()
        {
            if (m_CameraMode > 0)
                m_CameraMode--;
            else
                AudioManager.GetInstance().PlayFX("LimitTick");
            Debug.GetInstance().AddText("Camera " + m_CameraMode.ToString());
        }

        public Camera GetCamera()
        {
            return m_Camera;
        }

        /// <summary>
        /// Works out where the camera wants to be but does not move it; Update eases toward the
        /// result. The selected light's value is scaled by 2.2, the mode's height is raised to it,
        /// and the result is capped by mode 0's height. Example: mode 0 at 3.0, current mode at 1.5
        /// and a light value of 1.0 give max(1.5, 2.2) = 2.2, then min(3.0, 2.2) = 2.2. The centre
        /// is the light position scaled by the mode's follow factor, so 0 keeps the origin and 1
        /// tracks the light.
        /// </summary>
        public void UpdateCamera(float fDeltaTime)
        {            
            // Locate on the currently selected traffic light
            Vector2 targ = new Vector2(0, 0);
            float nearlights = 0;
            targ = m_TrafficLightManager.GetSelectedPos(out nearlights);
            nearlights *= 2.2f;
            float interpamt = 0;
            m_CameraDesiredHeight = MathHelper.Max(m_CameraModes[m_CameraMode].Height,
                                                              nearlights);
            interpamt = (m_CameraModes[m_CameraMode].FollowFactor);

            // We only want to get closer.
            m_CameraDesiredHeight = MathHelper.Min(m_CameraModes[0].Height, m_CameraDesiredHeight);
            m_CameraDesiredCentre = targ * interpamt;

            // Perform zoom if needed..
            float ZOOMHEIGHT = 1.5f;
            // During a zoom, the target blends from the normal target toward height 1.5 over the
            // zoom spot as the timer progresses.
            if (m_Zoom)
            {
                m_ZoomTimer.Update(fDeltaTime);
                if (!m_ZoomTimer.IsFinished())
                {
                    float zp = m_ZoomTimer.Progress();
                    // smooth = 1 - (1 - zp)^2 eases out: zp 0.5 gives 0.75. The noise shake
                    // therefore ramps up quickly and reaches full weight at the end.
                    float smooth = 1.0f - zp;
                    smooth *= smooth;
                    smooth = 1.0f - smooth;

                    // The two noise samples are taken at offset positions, giving separate x and y
                    // shake.
                    float u = m_ZoomNoise.SampleFMB(m_ZoomTimer.Progress() * 68.0f, 3);
                    float v = m_ZoomNoise.SampleFMB(45.0f + m_ZoomTimer.Progress() * 68.0f, 4);
                    Vector2 noiseoffs = new Vector2(u, v);

                    m_CameraDesiredHeight = m_CameraDesiredHeight * (1.0f - zp) + ZOOMHEIGHT * zp;
                    m_CameraDesiredCentre = m_CameraDesiredCentre * (1.0f - zp) + m_ZoomPos * zp + noiseoffs * smooth;
                }
                else
                {
                    m_Zoom = false;
                    // The deferred disable happens here, once the zoom has ended, and it starts
                    // the recoil with a new 0.5 timer.
                    if (m_DisableOnZoom)
                    {
                        DisableLink(m_DisableNodeFrom, m_DisableNodeTo);
                        m_DisableOnZoom = false;
                        m_CameraRecoil = true;
                        m_CameraRecoilTimer = new Timer(0.5f);

                    }
                }
            }

            // During recoil the target is held at zoom height over the zoom spot, overriding the
            // target computed above.
            if(m_CameraRecoil)
            {
                m_CameraDesiredHeight = ZOOMHEIGHT;
                m_CameraDesiredCentre = m_ZoomPos;                
            }

        }

        /// <summary>
        /// Feedback stops updating once the game is over, but lights, entities and score markers
        /// keep animating. The camera part takes the desired centre out of map space with the
        /// inverse of m_TransMatrix, eases toward it, and rebuilds the view with m_TransMatrix
        /// applied after the look-at.
        /// </summary>
        public void Update(float fDeltaTime, bool GameOver)
        {   
            if(!GameOver)
            {                
                m_FeedbackManager.Update(fDeltaTime);
            }
            m_TrafficLightManager.Update(fDeltaTime);
            m_EntityManager.Update(fDeltaTime);
            m_ScoreFeedback.Update(fDeltaTime);

            Vector3 camPos = new Vector3(m_CameraDesiredCentre.X, 0.0f, m_CameraDesiredCentre.Y);
            camPos = Vector3.Transform(camPos, Matrix.Invert(m_TransMatrix));
            float camheight = m_CameraDesiredHeight;
            Vector3 camPosTarg = new Vector3(camPos.X, camheight, camPos.Z);
            Vector3 camPosAtTarg = new Vector3(camPos.X, 0.0f, camPos.Z);

            // Interpolate
            Vector3 camDelta = camPosTarg - m_CameraPos;
            // Each frame closes a fraction dt * 1.5 of the gap: with dt 0.1, a height of 3.0
            // heading for 2.0 drops by 0.15 to 2.85. The look-at point eases faster, at rate 2.0.
            m_CameraPos += camDelta * fDeltaTime * 1.5f;
            m_CameraPosAt += (camPosAtTarg - m_CameraPosAt) * fDeltaTime * 2.0f;

            Vector3 up = new Vector3(0, -1.0f, 0);
            up.Normalize();

            //For Camera Recoil Effect. 
            Vector3 up2 = new Vector3(0, 0, 0);

            float tval;
            if(m_CameraRecoil)
            {
                m_CameraRecoilTimer.Update(fDeltaTime);

                if(m_CameraRecoilTimer.IsFinished())
                {
                    m_CameraRecoil = false;
                }
                else
                {
                    tval = m_CameraRecoilTimer.Progress();
                    // Maps progress 0..1 to -1..1 and then to 1 - t^2, a bump that is 0 at both
                    // ends and 1 halfway. Halfway through, with camheight 1.5, the eye rises by
                    // 0.25 * 1.5 = 0.375.
                    tval = (tval - 0.5f) * 2.0f;
                    tval = 1.0f - (tval * tval);
                    up2.Y = up2.Y + tval * 0.25f * camheight;
                }
            }

            Matrix theview = MatrixHelp.LookAt(m_CameraPos + up2 + ConstCameraOffset,
                                               up,
                                               new Vector3(0, 0, 1.0f));
            // m_TransMatrix is applied after the look-at, so the view sees the map in its
            // transformed space.
            m_Camera.SetCameraMatrix(theview * m_TransMatrix);
            m_Camera.Calculate();

            // Score time keeps accumulating even when GameOver is true.
            m_ScoreCard.AddTime(fDeltaTime);
        }


        #endregion

        /// <summary>
        /// Draws in layers. The backdrop is drawn immediately, then the road mesh and the disabled
        /// links in grey over it. Quads for entities, destinations, the zoom marker, lights and
        /// feedback are queued and flushed by one Draw and Reset at the end. The viewport is set to
        /// the camera's on entry and restored to full screen on exit.
        /// </summary>
        public void Draw(GraphicsDevice Device, bool Paused, bool Feedback)
        {
                        
            Device.Viewport = m_Camera.Viewport;
            Matrix ViewProj = m_Camera.m_ViewProj;

            Vector2 realright = new Vector2(0, 1.0f);
            if (m_BackDropReverse)
            {
                realright = new Vector2(m_TransMatrixRev.Right.X, m_TransMatrixRev.Right.Z);
            }
            
             // Add Backdrop
             m_EntityDraw.AddBucketQuad(new Vector2(0, 0),
                                        realright, 4.0f, 
                                        EntityDrawType.BackDrop,
                                        new Color(m_BackDropColour));
             m_EntityDraw.DrawImmediate(Device, ViewProj, EntityDrawType.BackDrop, Vector4.One);
            
           
            // MESH
            m_Mesh.Draw(Device, m_Camera.m_ViewProj, m_RoadMeshColor, 0, 0, 100.0f, false);

            
            // Each disabled link is redrawn over the road in grey, using only its own index range
            // (StartIndex, PrimCount).
            foreach (GameNodeLink link in m_DisabledLinks)
            {
                m_Mesh.Draw(Device, m_Camera.m_ViewProj, new Vector4(0.5f, 0.5f, 0.5f, 1.0f),
                            link.StartIndex, link.PrimCount, 1000.0f, true);
            }

            // Draw non shiny bits
            if (!Paused)
            {
                m_EntityManager.Draw(m_EntityDraw);

                foreach (GameNode destterm in m_GameGraph.DestTerminals)
                {
                    int group = destterm.TerminalGroup();
                    // Markers are pushed 0.05 along the tangent at the start of the terminal's
                    // first link, so they sit just off the terminal point, and are coloured by
                    // group.
                    Vector2 forw = destterm.m_Links[0].m_Curve.GetTangent(0);
                    m_EntityDraw.AddBucketQuad(destterm.Position() + forw * 0.05f, forw,
                                               0.2f, EntityDrawType.Destination, new Color(GameProfile.GroupColor(group)));
                }
            }

            // Zoom thingy
            if (m_Zoom)
            {
                float zp = m_ZoomTimer.Progress();
                float smooth = 1.0f - zp;
                smooth *= smooth;
                smooth = 1.0f - smooth;

                float u = m_ZoomNoise.SampleFMB(m_ZoomTimer.Progress() * 5.0f, 3);
                float v = m_ZoomNoise.SampleFMB(35 + m_ZoomTimer.Progress() * 58.0f, 4);
                Vector2 noiseoffs = new Vector2(u, v);

                Color c = Color.White;
                // Alpha grows as zp squared: zp 0.5 gives 0.25 * 255 = 63.
                c.A = (byte)(zp * zp * 255);

                // TheY lifts the marker from 2 at the start of the zoom down to 0 at its end. It
                // is reset to 0 right after, so later quads are not raised.
                m_EntityDraw.TheY = (1 - zp * zp) * 2.0f;
                m_EntityDraw.AddBucketQuad(m_ZoomPos, m_ZoomDir, 0.1f , EntityDrawType.NoEntry, c);
                m_EntityDraw.TheY = 0;
            }                                    

            // More Non Shiny bits
            if (Feedback && !Paused)
            {
                m_TrafficLightManager.Draw(m_EntityDraw, m_TransMatrix);
                m_FeedbackManager.Draw(m_EntityDraw, false, false);
            }

            m_EntityDraw.Draw(Device, ViewProj, Vector4.One);
            m_EntityDraw.Reset();

            Device.Viewport = Camera.FullViewPort;
        }

        public Viewport Viewport
        {
            get
            {
                return m_Camera.Viewport; 
            }
        }

        /// <summary>
        /// Collects the glowing parts into a separate batch and draws it with a colour scale of 5.
        /// Like Draw, it sets and restores the viewport. Paused and Feedback are not read here.
        /// </summary>
        public void DrawBloom(GraphicsDevice Device, bool Paused, bool Feedback)
        {
            
            Device.Viewport = m_Camera.Viewport;
            // Shiny bits
            Matrix ViewProj = m_Camera.m_ViewProj;

            m_EntityManager.DrawBloom(m_EntityDrawShine);
            m_FeedbackManager.Draw(m_EntityDrawShine, true, false);
            m_TrafficLightManager.DrawSelected(m_EntityDrawShine, m_TransMatrix);

            m_EntityDrawShine.Draw(Device, ViewProj, new Vector4(5, 5, 5, 5));
            m_EntityDrawShine.Reset();

            Device.Viewport = Camera.FullViewPort;
        }

        /// <summary>
        /// Feedback sprites drawn before the HUD. The flag pair passed differs from the one in
        /// DrawSpritesAfterHUD.
        /// </summary>
        public void DrawSprites(SpriteBatch batch, bool Feedback)
        {
            if(Feedback)
                m_FeedbackManager.Draw(batch, m_Camera, false, true);
        }

        public void DrawSpritesAfterHUD(SpriteBatch batch, bool Feedback)
        {
            if (Feedback)
            {
                // Danger markers, after the HUD
                m_FeedbackManager.Draw(batch, m_Camera, true, false);
                // Score Markers
                m_ScoreFeedback.Draw(batch, 0.5f);
            }
        }

        /// <summary>
        /// Score markers at full strength (1.0 against 0.5 in DrawSpritesAfterHUD), plus the same
        /// feedback sprites as DrawSprites, drawn whatever the Feedback flag says.
        /// </summary>
        public void DrawBloomSprites(SpriteBatch batch, bool Feedback)
        {
            // Score Markers
            m_ScoreFeedback.Draw(batch, 1.0f);          
            m_FeedbackManager.Draw(batch, m_Camera, false, true);
        }

        #region Manipulation - Lights, Cars
        /// <summary>
        /// Sets every light inactive. When Flag is false, every node is also set green for all,
        /// leaving traffic free-flowing.
        /// </summary>
        public void TrafficLightsState(bool Flag)
        {
            for (int i = 0; i < m_TrafficLightManager.LightCount(); ++i)
            {
                TrafficLight light = m_TrafficLightManager.GetLight(i);
                light.SetActive(false);
            }

            if (!Flag)
            {
                foreach (GameNode n in m_GameGraph.Nodes())
                {
                    n.SetGreenForAll(true);
                }
            }
        }

        /// <summary>
        /// Spawns up to Count cars on the link From to To. Each car is advanced to 0.11 short of
        /// the first entity found on the link, or 0.1 short of the link end when none is found. It
        /// stops early once that distance falls under 0.1. Groups cycle 0, 1, 2, 3, 0, so colours
        /// alternate. Example: on an empty link of length 1.0, the first car is advanced to 0.9.
        /// </summary>
        public void SeedGraphLink(int From, int To, int Count, Random rand)
        {
            GameNode eNode = m_GameGraph.FindByID(From);
            GameNode eNode2 = m_GameGraph.FindByID(To);
            GameNodeLink link = eNode.GetLinkTo(eNode2);

            int group = 0;
            for (int i = 0; i < Count; ++i)
            {
                Entity first = link.LocateFirstAfter(-1);
                float maxdist = link.m_Length - 0.1f;
                if (first != null)
                {
                    maxdist = first.LinkDistance() - 0.1f - 0.01f;
                }

                if (maxdist < 0.1f)
                    return;


                Entity newe = m_EntityManager.SpawnEntity(group, eNode, 0, link, rand.Next(4));
                newe.SetAdvance(maxdist);

                ++group;
                if (group > 3)
                    group = 0;

            }
        }

        /// <summary>
        /// Fills each link between two non-terminal nodes up to percent of its slots, one slot per
        /// 0.1 of length. Example: length 2.0 gives 20 slots, and percent 0.25 allows 5 cars. Each
        /// new car is placed as in SeedGraphLink, and the link is left once there is less than 0.1
        /// of room.
        /// </summary>
        public void SeedGraph(float percent, Random rand)
        {
            // Seed 
            foreach (GameNode node in m_GameGraph.Nodes())
            {
                if (node.IsTerminal())
                    continue;
                foreach (GameNodeLink link in node.m_Links)
                {
                    if (link.DestNode.IsTerminal())
                        continue;

                    float length = link.m_Length / 0.1f;

                    int maxnumber = (int)(percent * length);

                    for (int i = 0; i < maxnumber; ++i)
                    {
                        // Population is checked on every pass, so cars already on the link count
                        // toward the cap.
                        if (link.Population() < maxnumber)
                        {
                            Entity first = link.LocateFirstAfter(-1);
                            float maxdist = link.m_Length - 0.1f;
                            if (first != null)
                            {
                                maxdist = first.LinkDistance() - 0.1f - 0.01f;
                            }

                            if (maxdist < 0.1f)
                                break;

                            int group = rand.Next(4);
                            Entity newe = m_EntityManager.SpawnEntity(group, node, 0, link, rand.Next(4));
                            newe.SetAdvance(maxdist);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Tries CarsCount times to add a car to a random active seed link. A link at or over its
        /// slot count (length / 0.1) just skips that try, so fewer cars than requested may appear.
        /// Unlike SeedGraph, no advance is set on the new car.
        /// </summary>
        public void SeedGraphCount(int CarsCount, Random rand)
        {
            //1) Loop
            for (int i = 0; i < CarsCount; ++i)
            {
                //2) Select
                int rnd = rand.Next(m_SeedLinks.Count);
                while (!m_SeedLinks[rnd].Active)
                {
                    rnd = rand.Next(m_SeedLinks.Count);
                }
                GameNodeLink link = m_SeedLinks[rnd];
                
                //3) Check Density
                float length = link.m_Length / 0.1f;

                if (link.Population() < length)
                {
                    int newgroup = rand.Next(4);
                    // The same index rnd into m_SeedLinkNodes gives the node that owns the chosen
                    // link.
                    m_EntityManager.SpawnEntity(newgroup, m_SeedLinkNodes[rnd], 0, link, rand.Next(4));
                }
            }

        }

        /// <summary>
        /// Expires about Percent of the cars on each link between two non-terminal nodes, spread
        /// evenly by an accumulator that restarts on every link. Example with Percent 0.4 and five
        /// cars: the totals run 0.4, 0.8, 1.2 (expire, back to 0.2), 0.6, 1.0 (expire), so the
        /// third and fifth cars go.
        /// </summary>
        public void NukeCars(float Percent)
        {
            foreach (GameNode node in m_GameGraph.Nodes())
            {
                if (node.IsTerminal())
                    continue;

                foreach (GameNodeLink link in node.m_Links)
                {
                    if (link.DestNode.IsTerminal())
                        continue;

                    float maxnumber = 0;
                    foreach (Entity ent in link.Entities())
                    {
                        maxnumber += Percent;

                        if (maxnumber >= 1.0f)
                        {
                            ent.ScheduleExpire();
                            --maxnumber;
                        }
                        
                    }
                }
            }
        }

        public Entity SpawnEntity(int myGroup, GameNode TermNode, int Type, GameNodeLink Link, int Variant)
        {
            return m_EntityManager.SpawnEntity(myGroup, TermNode, Type, Link, Variant);
        }

        /// <summary>
        /// Adds one waiting car to the current queue and moves to the next, wrapping after the
        /// last, so spawns rotate around the terminals.
        /// </summary>
        public void SpawnToQueue()
        {
            m_Queues[m_SpawnNode].WaitQueue++;
            ++m_SpawnNode;
            if (m_SpawnNode > m_Queues.Count - 1)
            {
                m_SpawnNode = 0;
            }
        }

        /// <summary>
        /// Releases at most one waiting car per queue per call. A car is released only when the
        /// entry link is empty or its last car is more than 0.05 along. The new car's group is
        /// redrawn until it differs from the queue's own terminal group.
        /// </summary>
        public void SpawnFlush(Random rand)
        {
            foreach (SpawnQueue q in m_Queues)
            {
                if (q.WaitQueue > 0)
                {
                    Entity last = q.EntryLink.LocateLastInList();
                    if (last == null || last.LinkDistance() > 0.05f)
                    {
                        q.WaitQueue--;
                        int group = rand.Next(4);
                        while (q.Index == group)
                            group = rand.Next(4);

                        m_EntityManager.SpawnEntity(group, q.EntryNode, 0, q.EntryNode.m_Links[0], rand.Next(4));
                    }
                }
            }
        }

        public int AmbulanceRouteCount()
        {
            return m_AmbRoutes.Count;
        }

        /// <summary>
        /// NextId indexes m_AmbRoutes directly, so it must be below AmbulanceRouteCount. Every
        /// destination terminal in the target group gets a hospital marker on the link leading into
        /// it. The spawn link is then cleared by scheduling its cars to expire, and the ambulance
        /// is spawned as type 1, variant 0, with the target group as its group.
        /// </summary>
        public Entity SpawnAmbulance(int NextId)
        {
            // Locate nodes and terminal groups (destinations)
            AmbulanceRoute route = m_AmbRoutes[NextId];
            GameNode spawnnode = m_GameGraph.FindByID(route.SpawnNodeID);
            int targ = route.TargetGroup;
            foreach (GameNode destnode in m_GameGraph.DestTerminals)
            {
                if (destnode.TerminalGroup() == targ)
                {
                    // Create hospital markers
                    GameNodeLink ln = destnode.m_Links[0].DestNode.GetLinkTo(destnode);
                    // ln is the link from the node that the terminal's first link reaches back to
                    // the terminal, so the marker sits on the road into the terminal.
                    FeedbackLinkHospital hfl = new FeedbackLinkHospital(ln);
                    m_FeedbackManager.AddFeedback(hfl);
                    m_HospitalFeedbacks.Add(hfl);
                }
            }

            GameNodeLink spawnlink = spawnnode.m_Links[0];

            // Clear the spawn link
            foreach (Entity e in spawnlink.Entities())
            {
                e.ScheduleExpire();
            }

            // Spawn ambulance
            return m_EntityManager.SpawnEntity(targ, spawnnode, 1, spawnlink, 0);

        }

        /// <summary>
        /// Removes every marker added by SpawnAmbulance, across all earlier calls.
        /// </summary>
        public void RemoveHospitalFeedback()
        {
            foreach (FeedbackLinkHospital fl in m_HospitalFeedbacks)
            {
                m_FeedbackManager.RemoveFeedback(fl);
            }
            m_HospitalFeedbacks.Clear();
        }

        /// <summary>
        /// Reverses DisableLink: it re-enables the link, removes its warning marker, recalculates
        /// navigation and takes the link out of the grey overlay. The lights at both ends are
        /// notified before and after these steps.
        /// </summary>
        public void EnableLink(int NodeFromID, int NodeToID)
        {
            GameNode fromnode = m_GameGraph.FindByID(NodeFromID);
            GameNode destnode = m_GameGraph.FindByID(NodeToID);
            GameNodeLink onlylink = fromnode.GetLinkTo(destnode);

            fromnode.SetLinkEnable(onlylink, true);
            m_TrafficLightManager.NotifyNodeChange(fromnode);
            m_TrafficLightManager.NotifyNodeChange(destnode);

            // Remove disabling feedback..
            FeedbackLinkDisabled fld = null;
            foreach (FeedbackLinkDisabled feed in m_DisabledFeedback)
            {
                if (feed.Link == onlylink)
                    fld = feed;
            }
            m_FeedbackManager.RemoveFeedback(fld);

            NavData navdata = new NavData();
            navdata.Calculate(m_GameGraph);

            // Remove it from the drawy thingies.. 
            if (onlylink.PrimCount != 0)
            {
                m_DisabledLinks.Remove(onlylink);
            }
            else
            {
                // The choice of link must match the one made in DisableLink, or the grey overlay
                // entry would stay.
                GameNodeLink rev = destnode.GetLinkTo(fromnode);
                m_DisabledLinks.Remove(rev);

            }

            // Recheck Intersections
            m_TrafficLightManager.NotifyNodeChange(fromnode);
            m_TrafficLightManager.NotifyNodeChange(destnode);
        }

        /// <summary>
        /// Cuts the link From to To. Both ends are notified, and a warning marker is added and
        /// recorded in m_DisabledFeedback so EnableLink can find it. Navigation is then
        /// recalculated with the link disabled. UpdateCamera calls this after a zoom when
        /// ScheduleDisable was used.
        /// </summary>
        public void DisableLink(int NodeFromID, int NodeToID)
        {
            GameNode fromnode = m_GameGraph.FindByID(NodeFromID);
            GameNode destnode = m_GameGraph.FindByID(NodeToID);
            GameNodeLink onlylink = fromnode.GetLinkTo(destnode);

            fromnode.SetLinkEnable(onlylink, false);
            m_TrafficLightManager.NotifyNodeChange(fromnode);
            m_TrafficLightManager.NotifyNodeChange(destnode);

            // Create warning marker
            FeedbackLinkDisabled fld = new FeedbackLinkDisabled(onlylink);
            m_DisabledFeedback.Add(fld);
            m_FeedbackManager.AddFeedback(fld);

            // Redo navigation
            NavData navdata = new NavData();
            navdata.Calculate(m_GameGraph);

            // Add it to the drawy thingies.. 
            if (onlylink.PrimCount != 0)
            {
                // A link with PrimCount 0 has no geometry of its own, so the reverse link's range
                // is greyed instead. EnableLink removes the entry by the same rule.
                m_DisabledLinks.Add(onlylink);
            }
            else
            {
                GameNodeLink rev = destnode.GetLinkTo(fromnode);
                m_DisabledLinks.Add(rev);

            }
        }



        /// <summary>
        /// Starts a zoom toward Pos; Dir orients the no-entry marker. A new call restarts the
        /// timer.
        /// </summary>
        public void SetZoom(float Time, Vector2 Pos, Vector2 Dir)
        {
            m_ZoomTimer = new Timer(Time);
            m_ZoomPos = Pos;
            m_ZoomDir = Dir;
            m_Zoom = true;
        }

        /// <summary>
        /// Stops the zoom and drops any pending disable, so no link is cut and no recoil plays.
        /// </summary>
        public void CancelDisable()
        {
            m_Zoom = false;
            m_DisableOnZoom = false;
        }

        /// <summary>
        /// Only records the link. Nothing happens until UpdateCamera sees the zoom timer finish, so
        /// SetZoom must also be called for the disable to take effect.
        /// </summary>
        public void ScheduleDisable(int From, int To)
        {
            m_DisableNodeFrom = From;
            m_DisableNodeTo = To;
            m_DisableOnZoom = true;
        }

        /// <summary>
        /// Total slots on the disabled links, one per 0.1 of length, summed as floats and truncated
        /// once. Lengths 0.35 and 0.5 give 3.5 + 5 = 8.5, returned as 8.
        /// </summary>
        public int CalculateDisabledSlots()
        {
            float res = 0;
            foreach (GameNodeLink link in m_DisabledLinks)
            {
                res += link.m_Length / 0.1f;
            }
            return (int)res;
        }

        #endregion

        #region Game Play state - game over, etc

        /// <summary>
        /// Stops scoring and suspends feedback. The end-game queries below still read the feedback
        /// manager.
        /// </summary>
        public void TerminateFeedback()
        {
            m_ScoreCard.SetActive(false);
            m_FeedbackManager.SetSuspend(true);
        }

        /// <summary>
        /// The game ends when the feedback manager reports a danger failure. EndGameTime and
        /// EndGamePulse pass on its time left and pulse.
        /// </summary>
        public Boolean EndGameCondition()
        {
                return m_FeedbackManager.DangerFail();
        }

        public float EndGameTime()
        {
            return m_FeedbackManager.DangerTimeLeft();
        }

        public float EndGamePulse()
        {
            return m_FeedbackManager.DangerPulse();
        }



        #endregion

        #region Properties
        public int EntityCount
        {
            get 
            {
                return m_EntityManager.Count();
            }
        }

        public GameNodeGraph GameGraph
        {
            get
            {
                return m_GameGraph;
            }
        }        

        /// <summary>
        /// Write-only. It snaps the eased camera position, and Update continues easing from there.
        /// </summary>
        public Vector3 CameraPos
      { 
            set  
            {
                m_CameraPos = value;
            } 
      }
        /// <summary>
        /// A value set here lasts only until the next UpdateCamera, which recomputes the target.
        /// </summary>
        public Vector2 CameraDesiredCentre
        {
            get
            {
                return m_CameraDesiredCentre;
            }
            set
            {
                m_CameraDesiredCentre = value;
            }
        }

        /// <summary>
        /// Like CameraDesiredCentre, overwritten by the next UpdateCamera.
        /// </summary>
        public float CameraDesiredHeight
        {
            get
            {
                return m_CameraDesiredHeight;
            }
            set
            {
                m_CameraDesiredHeight = value;
            }
        }


        /// <summary>
        /// Tint for the whole road mesh in Draw. Disabled links use a fixed grey instead.
        /// </summary>
        public Vector4 RoadMeshColour
        {
            get
            {
                return m_RoadMeshColor;
            }
            set
            {
                m_RoadMeshColor = value;
            }

        }
        public ScoreCard ScoreCard
        {
            get
            {
                return m_ScoreCard;
            }
        }

        public ScoreFeedback ScoreFeedback
        {
            get
            {
                return m_ScoreFeedback;
            }
        }

        public TrafficLightManager TrafficManager
        {
            get
            {
                return m_TrafficLightManager;
            }
        }

        /// <summary>
        /// Write-only. Update and the traffic light draws read it every frame, so a change shows on
        /// the next frame.
        /// </summary>
        public Matrix TransMatrix
        {
            set
            {
                m_TransMatrix = value;
            }
        }

        /// <summary>
        /// Write-only. It is read only by Draw when the backdrop is reversed.
        /// </summary>
        public Matrix TransMatrixRev
        {
            set
            {
                m_TransMatrixRev = value;
            }
        }

        /// <summary>
        /// Colour of the backdrop quad in Draw. The constructor's default is (0, 0.5, 0, 1).
        /// </summary>
        public Vector4 BackDropColour
        {
            set
            {
                m_BackDropColour = value;
            }
        }
        #endregion

    }
}
