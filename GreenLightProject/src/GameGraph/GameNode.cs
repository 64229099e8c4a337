namespace GreenLightProject.GameGraph
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using NodeGraphNS;
    using LorvoTec;

    /// <summary>
    /// A class encapsulating the out link of a graph, tracking the entities on that
    /// link.
    /// </summary>
    internal class GameNodeLink
    {
        /// <summary>
        /// Whether this link is enabled.
        /// </summary>
        public bool Active;

        /// <summary>
        /// The node at the end of the link.
        /// </summary>
        public GameNode DestNode;
        
        /// <summary>
        /// The node index of the first node in the link
        /// </summary>
        public int StartIndex;

        /// <summary>
        /// The number of primitive curves that make up this link.
        /// </summary>
        public int PrimCount;

        /// <summary>
        /// Curvilinear approximation of the node link.
        /// </summary>
        public Curve2 m_Curve;

        /// <summary>
        /// The remapping factor for this link.
        /// </summary>
        public CurveLenPWL m_CurveRemap;
        
        /// <summary>
        /// The distance along this link to the destination node.
        /// </summary>
        public float m_Length;
        
        /// <summary>
        /// A list of all entities currently on this link.
        /// </summary>
        private List<Entity> m_Entities;

        /// <summary>
        /// A pointer to the last vehicle on this link; speeds up checks for start tween.
        /// </summary>
        private Entity m_LastInLine;
        
        /// <summary>
        /// A problem fraction value for this link.
        /// </summary>
        public float m_ProblemFract;
        
        /// <summary>
        /// The distances for each group, indexed by group.
        /// </summary>
        public float[] m_GroupDistance;

        /// <summary>
        /// Whether there is a hot entity on this link.        
        /// </summary>
        private bool m_Hot;

        /// <summary>
        /// True while any bad car (type 1) is on this link.
        /// </summary>
        public bool IsHot()
        {
            return m_Hot;
        }

        public List<Entity> Entities()
        {
            return m_Entities;
        }

        public GameNodeLink()
        {
            Active = false;
            StartIndex = 0;
            PrimCount = 0;
            m_Hot = false;
            m_Curve = new Curve2();
            m_Entities = new List<Entity>(8);
            m_GroupDistance = new float[4];
            m_ProblemFract = 0f;
        }

        /// <summary>
        /// Adds an entity to the active entity list for this link.
        /// </summary>
        /// <param name="ent">The entity to add.</param>
        public void AddEntity(Entity ent)
        {
            m_Entities.Add(ent);
            m_Hot = false;
            // The hot flag is recomputed from all entities, not just the one added.
            foreach (Entity carChek in Entities())
            {
                if (carChek.Type() == 1)
                {
                    m_Hot = true;
                }
            }
            // The newest entity added is taken as last in line.
            m_LastInLine = ent;
        }

        /// <summary>
        /// Removes an entity from the active entites list for this link.
        /// </summary>
        /// <param name="ent">The entity to remove.</param>
        public void RemoveEntity(Entity ent)
        {
            m_Entities.Remove(ent);
            m_Hot = false;
            foreach (Entity carChek in Entities())
            {
                if (carChek.Type() == 1)
                {
                    m_Hot = true;
                }
            }
            if( m_LastInLine == ent)
            {
                if (m_Entities.Count == 0)
                {
                    m_LastInLine = null;
                }
                else
                {
                    // After removal, the entity with the smallest link distance above -1 becomes
                    // last in line; distances of 100 or more are never picked.
                    m_LastInLine = LocateFirstAfter(-1);
                }
            }
        }

        /// <summary>
        /// Used to find the entity on a link closest to but exceeding a certain point on the linear distance.
        /// </summary>
        /// <param name="Dist">New linear distance to test with.</param>
        /// <returns>Closet entity to the supplied distance value.</returns>
        public Entity LocateFirstAfter(float Dist)
        {
            Entity RetVal = null;
            float BestDist = 100f;
            foreach (Entity chkEnt in m_Entities)
            {
                if (chkEnt.LinkDistance() > Dist && chkEnt.LinkDistance() < BestDist)
                {
                    RetVal = chkEnt;
                    BestDist = RetVal.LinkDistance();
                }
            }
            return RetVal;
        }
        
        /// <summary>
        /// Gets he last entity in the entity list for this link.
        /// </summary>
        /// <returns>The last entity else null.</returns>
        public Entity LocateLastInList()
        {
            return m_LastInLine;
        }

        /// <summary>
        /// Gets the number of cars occupying this link.
        /// </summary>
        /// <returns>The count value.</returns>
        public int Population()
        {
            return m_Entities.Count;
        }
    }

    /// <summary>
    /// An entrance to a node that does not correspond to a game play node,
    /// but rather a graphical node; used to point to which node is the beginning of
    /// a game link.
    /// </summary>
    internal class GameNodeEntrance
    {
        /// <summary>
        /// The graphical node used to begin a link.
        /// </summary>
        public GameNode From;

        /// <summary>
        /// The compass direction of this entrance.
        /// </summary>
        public Vector2 Direction;
    }

    /// <summary>
    /// Encapsulates a node on the graph that is required to track its own spawned entities.
    /// </summary>
    internal class GameNode
    {
        /// <summary>
        /// The tyep of this node.
        /// </summary>
        private GameNodeType m_Type;

        /// <summary>
        /// Indicates whether this node is a game spawn node.
        /// </summary>
        private bool m_Spawn;
        
        /// <summary>
        /// A unique identifier for each node.
        /// </summary>
        private int m_ID;
        
        /// <summary>
        /// The group served by this node if it is a terminal node.
        /// </summary>
        private int m_TerminalGroup;
        
        /// <summary>
        /// The physical position of this node.
        /// </summary>
        private Vector2 m_Position;

        /// <summary>
        /// Euler distance from centre of graph for this node.
        /// </summary>
        private float m_DistanceToCentre;

        public float DistCentre
        {
            get
            {
                return m_DistanceToCentre;
            }
            set
            {
                m_DistanceToCentre = value;
            }
        }

        public void SetGreenForAll(bool val) 
        {
            m_GreenForAll = val;
        }

        private bool m_GreenForAll;
        private GameNodeEntrance m_GreenEntrance;
        private List<GameNodeEntrance> m_Entrance;

        /// <summary>
        /// Used to store the destination Euclidean distance for spawning.
        /// </summary>
        public float m_TempDist;
        
        /// <summary>
        /// The entities currently on this node.
        /// </summary>
        private List<Entity> m_Entities;

        /// <summary>
        /// The links emanating from this node.
        /// </summary>
        public GameNodeLink[] m_Links;

        public void AddEntity(Entity ent)
        {
            m_Entities.Add(ent);
        }

        public void RemoveEntity(Entity ent)
        {
            m_Entities.Remove(ent);
        }

        /// <summary>
        /// Free only if every entity on the node is heading from this car's next link and came from
        /// this car's current link; an empty node is always free.
        /// </summary>
        public bool FreeFor(Entity ent)
        {
            foreach (Entity chkEnt in m_Entities)
            {
                if (ent.NextLink() != chkEnt.Link())
                {
                    return false;
                }
                if (ent.Link() != chkEnt.LastLink())
                {
                    return false;
                }
            }
            return true;
        }

        public int ID()
        {
            return m_ID;
        }
        
        public Vector2 Position()
        {
            return m_Position;
        }
        
        public int TerminalGroup()
        {
            return m_TerminalGroup;
        }

        public bool IsTerminal()
        {
            return m_Type == GameNodeType.Terminal;
        }

        public bool IsSpawn()
        {
            return m_Spawn;
        }

        public GameNode(Node node, GameNodeType Type, int Group, bool Spawn)
        {
            m_ID = node.ID;
            m_Position = node.Position;
            m_Type = Type;
            m_TerminalGroup = Group;
            m_Spawn = Spawn;
            m_GreenEntrance = null;
            m_Entities = new List<Entity>(4);
            // One link slot per source link, filled later by SetLink; until then, entries are null
            // and the link loops will fail on them.
            m_Links = new GameNodeLink[node.Links().Count];
            m_Entrance = new List<GameNodeEntrance>(node.Links().Count);
            m_GreenForAll = false;
            m_DistanceToCentre = 0;
        }

        public void SetLink(int index, GameNodeLink link)
        {
            m_Links[index] = link;
        }

        public void SetEntrance(GameNodeEntrance ent)
        {
            // The most recently added entrance becomes the green one.
            m_GreenEntrance = ent;
            m_Entrance.Add(ent);
        }

        public GameNodeLink GetLinkTo(GameNode node)
        {
            foreach (GameNodeLink chkLink in m_Links)
            {
                if (chkLink.DestNode == node)
                {
                    return chkLink;
                }
            }
            return null;
        }

        public bool IsGreenForSource(GameNode node)
        {
            // A node green for all needs no entrance set.
            if (m_GreenForAll || (node == m_GreenEntrance.From))
            {
                return true;
            }
            return false;
        }

        public GameNodeEntrance GreenEntrance()
        {
            return m_GreenEntrance;
        }

        public bool SetGreenEntrance(Vector2 dir)
        {
            foreach(GameNodeEntrance ge in m_Entrance)
            {
                // The dot product must exceed 0.91, which for unit vectors is within about 24
                // degrees; the first match wins.
                if (Vector2.Dot(dir, ge.Direction) > 0.91f)
                {
                    m_GreenEntrance = ge;
                    return true;
                }
            }
            return false;
        }

        // Get closest to destination not leading back to sender.
        public GameNodeLink GetBestLinkFor(int Group, GameNode Source, bool SecondBest)
        {
            float bestD = 10000f;
            GameNodeLink retVal = null;
            GameNodeLink secondBest = null;
            foreach(GameNodeLink link in m_Links)
            {
                if (link.Active == false)
                {
                    continue;
                }
                if (link.DestNode == Source)
                {
                    continue;
                }
                if (link.m_GroupDistance[Group] < bestD)
                {
                    if (!link.DestNode.IsTerminal() || link.DestNode.TerminalGroup() == Group)
                    {
                        // Capacity is one car per 0.1 of length after a 0.09 margin, e.g. length
                        // 0.5 allows 4 cars.
                        int maxpop = (int)((link.m_Length - 0.09f) / 0.1f);
                        if (link.Population() < maxpop)
                        {
                            bestD = link.m_GroupDistance[Group];
                            // The second best is only the previous leader as the loop goes, not a
                            // full second-place ranking.
                            secondBest = retVal;
                            retVal = link;
                        }
                    }
                }
            }
            if (SecondBest && secondBest != null)
            {
                return secondBest;
            }
            return retVal;
        }

        public void SetLinkEnable(GameNodeLink Link, bool Active)
        {
            bool Local = false;
            foreach (GameNodeLink chkLink in m_Links)
            {
                if (Link == chkLink)
                {
                    Local = true;
                    break;
                }
            }
            if (!Local)
            {
                return;
            }

            // Enabling or disabling a link also sets the reverse link, if there is one; links not
            // owned by this node are ignored.
            GameNodeLink Back = Link.DestNode.GetLinkTo(this);
            Link.Active = Active;
            if (Back != null)
            {
                Back.Active = Active;
            }
        }

        public int CountValidLinks()
        {
            int retVal = 0;
            foreach (GameNodeLink chkLink in m_Links)
            {
                if ( chkLink.Active )
                {
                    ++retVal;
                }
            }
            return retVal;
        }

        public void DebugDraw(SpriteBatch batch, Camera cam)
        {
            SpriteFont font = FontManager.GetInstance().Font(FontEnum.DEBUG);

            Vector2 centre;
            foreach (GameNodeLink link in m_Links)
            {
                centre = link.m_Curve.GetPoint(0f);
                centre = cam.WorldToClip( new Vector3(centre.X, 0f, centre.Y));
                batch.DrawString(font, link.m_GroupDistance[0].ToString(), centre, Color.White);
            }
        }
    }
}
