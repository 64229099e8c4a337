/*
 * Moves one pooled entity through the game graph and draws it. Update runs a small state machine.
 * In the link state the entity advances by distance along its link's curve and slows behind the
 * entity in front or short of the link end. Near the end it picks a next link and, if the node is
 * passable, crosses it on a cubic curve built in EndOfLink, then resumes on that link. A terminal
 * destination ends the trip, while an inactive link or ScheduleExpire makes it drift aside and
 * fade for five seconds. AttachTo, EndOfLink, EndOfNode, ExpireState and Shutdown keep the link
 * and node membership lists in step with the entity's state.
 */
using System;
using System.Linq;
using LorvoTec;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GreenLightProject.GameGraph
{
    class Entity
    {
        /// <summary>
        /// Length in seconds of the Expire fade; in that state m_CurveAdvance is reused as the
        /// timer.
        /// </summary>
        const float MaxExpireTime = 5.0f;
        /// <summary>
        /// When true, the link-state alpha blends from m_FromAlpha to m_ToAlpha along the link, so
        /// entities fade in after leaving a terminal and fade out approaching one.
        /// </summary>
        static public bool FadeOutOnExit = true;

        public Vector2 m_Position;
        public Vector2 m_Direction;

        /// <summary>
        /// Seconds after leaving the spawn node during which the entity fades in and its spawn tag
        /// is drawn.
        /// </summary>
        public const float BlipTime = 2.0f;

        /// <summary>
        /// m_EntityLife counts every updated second, while m_EntityLifeNonBlip only counts while
        /// the last node is not a spawn node (and again during Expire), so the blip period starts
        /// once the entity leaves the spawn.
        /// </summary>
        float m_EntityLife;
        float m_EntityLifeNonBlip;
        int m_Group;
        int m_EntityType;
        int m_EntityVariation;

        /// <summary>
        /// Distance travelled along the current link or node curve, compared with m_Link.m_Length
        /// and m_NodeCurveLen; in Expire it holds elapsed seconds instead.
        /// </summary>
        float m_CurveAdvance;
        /// <summary>
        /// Cubic path across a node, refilled by EndOfLink on each crossing; m_NodeCurveRemap
        /// converts distance into the curve parameter.
        /// </summary>
        Curve2 m_NodeCurve;
        CurveLenPWL m_NodeCurveRemap;
        float m_NodeCurveLen;

        float m_MaxSpeed;
        /// <summary>
        /// m_Speed eases toward m_DesiredSpeed each Update, and m_MaxSpeed depends on the type.
        /// </summary>
        float m_DesiredSpeed;
        float m_Speed;

        /// <summary>
        /// Alpha endpoints blended along the link; an m_ToAlpha of -0.5 reaches zero two thirds of
        /// the way along, since 1 - 1.5 × 0.667 ≈ 0.
        /// </summary>
        float m_FromAlpha;
        float m_ToAlpha;
        float m_VisualAlpha;


        /// <summary>
        /// The entity ahead on the same link, used to keep a gap; taken at attach time and replaced
        /// when that entity expires.
        /// </summary>
        Entity m_EntityInFront;
        /// <summary>
        /// Set by ScheduleExpire and acted on in the next link-state Update.
        /// </summary>
        bool m_ExpireScheduled;
        /// <summary>
        /// Stays within 0..1, rising while stopped and falling while moving; IsAngry and IsMoving
        /// threshold it and DrawAlt uses it as alpha.
        /// </summary>
        float m_NotMovingGauge;
        /// <summary>
        /// DistBetween is the following gap behind the entity in front; DistBeforeEnd is both the
        /// slowdown ramp length and how far before the link end the next link is chosen.
        /// </summary>
        public const float DistBetween = 0.1f;
        public const float DistBeforeEnd = 0.1f;

        /// <summary>
        /// Side used for the draw offset and the expire drift: left of the heading under left-hand
        /// drive, otherwise right.
        /// </summary>
        static public Vector2 RightVector(Vector2 At)
        {
            if (GameProfile.LeftHandDrive()) return MatrixHelp.Left2D(At);
            return MatrixHelp.Right2D(At);
        }

        /// <summary>
        /// Called on followers when WasEntity expires, so they follow whatever was ahead of it; the
        /// self check stops an entity from following itself.
        /// </summary>
        public void ReplaceFrontEntity(Entity WasEntity, Entity NewEntity)
        {
            if (NewEntity == this) return;
            if (m_EntityInFront == WasEntity) m_EntityInFront = NewEntity;
        }

        EntityMoveState m_MovementState;

        /// <summary>
        /// m_LastNode is the node left or being crossed, m_LastLink the link most recently
        /// finished, m_Link the current link and m_NextLink a candidate that Update clears after
        /// every selection attempt.
        /// </summary>
        GameNode m_LastNode;
        GameNodeLink m_LastLink;
        GameNodeLink m_Link;
        GameNodeLink m_NextLink;

        public GameNodeLink LastLink()
        {
            return m_LastLink;
        }

        public GameNodeLink NextLink()
        {
            return m_NextLink;
        }

        public GameNodeLink Link()
        {
            return m_Link;
        }

        public bool IsAngry()
        {
            // Stopped away from a terminal, the gauge rises 0.05 per second, so anger starts after
            // 15 seconds; after a terminal it rises 0.7 per second and takes about 1.1 seconds.
            return m_NotMovingGauge > 0.75f;
        }

        public bool IsMoving()
        {
            return m_NotMovingGauge < 0.01f;
        }

        /// <summary>
        /// Type 1 is faster, skips the light check in CanNavigateNode, ends its trip halfway down
        /// the final link and is drawn larger.
        /// </summary>
        public void SetType(int type)
        {
            m_EntityType = type;
            if (m_EntityType == 0)
            {
                m_MaxSpeed = 0.2f;
            }
            else
            {
                m_MaxSpeed = 0.3f;
            }
        }

        public void SetVariation(int var)
        {
            m_EntityVariation = var;
        }

        public int Type()
        {
            return m_EntityType;
        }

        public int Group()
        {
            return m_Group;
        }

        public EntityMoveState State()
        {
            return m_MovementState;
        }

        /// <summary>
        /// SpawnEntity allocates from this pool and EntityManager releases back into it after
        /// Shutdown, so instances are reused and Init must reset the trip state.
        /// </summary>
        public static PoolAllocator<Entity> Pool = new PoolAllocator<Entity>(256, 64);

        /// <summary>
        /// The curve objects are created once per instance and refilled on every node crossing
        /// rather than recreated.
        /// </summary>
        public Entity()
        {
            m_Position = new Vector2(0, 0);
            m_Direction = new Vector2(1, 0);
            m_NodeCurve = new Curve2();
            m_NodeCurveRemap = new CurveLenPWL(8);
        }

        /// <summary>
        /// Places the entity at the start of Link and registers it there, treating TermNode as the
        /// node it came from. A terminal origin sets m_FromAlpha to 0 so it fades in along the
        /// first link. Type is reset to 0, so callers set it afterwards, as SpawnEntity does.
        /// </summary>
        public void Init(GameNode TermNode, int Group, GameNodeLink Link)
        {
            m_Group = Group;
            m_EntityType = 0;
            m_LastNode = TermNode;
            m_Position = Link.m_Curve.GetPoint(0);
            m_Direction = Link.m_Curve.GetTangent(0);
            m_CurveAdvance = 0;
            m_NextLink = null;
            m_EntityVariation = 0;
            m_MovementState = EntityMoveState.NegotiateLink;

            m_MaxSpeed = 0.2f;
            m_DesiredSpeed = 0.2f;
            m_Speed = 0.0f;
            m_EntityLife = 0.0f;
            m_EntityLifeNonBlip = 0.0f;

            m_EntityInFront = null;

            m_FromAlpha = 1.0f;
            m_ToAlpha = 1.0f;

            m_ExpireScheduled = false;

            if (TermNode.IsTerminal())
            {
                m_FromAlpha = 0.0f;
            }

            m_NotMovingGauge = 0;

            AttachTo(Link);
        }

        /// <summary>
        /// Unregisters from the current link and from the node being crossed, and drops the
        /// references so a pooled instance keeps none; run before releasing to the pool.
        /// </summary>
        public void Shutdown()
        {
            if (m_Link != null)
            {
                m_Link.RemoveEntity(this);
                m_Link = null;
            }
            if (m_LastNode != null)
            {
                m_LastNode.RemoveEntity(this);
                m_LastNode = null;
            }

            m_LastLink = null;
            m_NextLink = null;
            m_EntityInFront = null;
        }

        /// <summary>
        /// Sets the distance along the current link and aims the heading along the curve tangent
        /// there; m_Link must be attached.
        /// </summary>
        public void SetAdvance(float val)
        {
            m_CurveAdvance = val;
            float fAdvance = m_Link.m_CurveRemap.Remap(m_CurveAdvance);
            m_Direction = m_Link.m_Curve.GetTangent(fAdvance);
        }

        public float EntityLife()
        {
            return m_EntityLife;
        }

        public float EntityLifeNonBlip()
        {
            return m_EntityLifeNonBlip;
        }

        /// <summary>
        /// At a terminal destination the trip ends and the entity leaves its link; otherwise the
        /// destination node picks the next link. Piggy is set for a type 0 entity on a hot link
        /// when the first type 1 entity listed there shares its group. Under the SecondBest profile
        /// it is also set during odd whole seconds of life, e.g. 3.4 s gives 3 % 2 = 1.
        /// </summary>
        void SelectNextLink()
        {
            if (m_Link.DestNode.IsTerminal())
            {
                m_MovementState = EntityMoveState.EndOfTrip;
                m_LastLink = m_Link;
                AttachTo(null);
            }
            else
            {
                bool Piggy = false;
                if (m_EntityType == 0)
                {
                    if (m_Link.IsHot())
                    {
                        foreach (Entity E in m_Link.Entities())
                        {
                            if (E.Type() == 1)
                            {
                                if (E.m_Group != m_Group) break;
                                Piggy = true;
                                break;
                            }
                        }
                    }
                }

                if (GameProfile.SecondBest())
                {
                    float mod2life = (float)((int)(m_EntityLife) % 2);
                    if (mod2life == 1.0f) Piggy = true;
                }

                m_NextLink = m_Link.DestNode.GetBestLinkFor(m_Group, m_LastNode, Piggy);
            }
        }

        /// <summary>
        /// Requires m_NextLink to be set and CanNavigateNode to have passed. The inner control
        /// points sit along the outgoing and incoming tangents, at half the gap projected on each.
        /// Example: from (0,0) heading (1,0) to a link starting at (1,1) heading (0,1), both
        /// distances are 0.5, giving P1 (0.5,0) and P2 (1,0.5).
        /// </summary>
        void EndOfLink()
        {
            m_MovementState = EntityMoveState.NegotiateNode;

            Vector2 CurrentPos = m_Position;
            Vector2 CurrentTangent = m_Link.m_Curve.GetTangent(1);
            Vector2 NextPos = m_NextLink.m_Curve.GetPoint(0);
            Vector2 NextTangent = -m_NextLink.m_Curve.GetTangent(0);
            // The entity stays listed on this node until EndOfNode but is already attached to the
            // next link, where LinkDistance reports 0 while it crosses, so CanNavigateNode sees
            // the spot as occupied.
            m_LastNode = m_Link.DestNode;
            m_FromAlpha = 1.0f;

            Vector2 NodeDir = NextPos - CurrentPos;
            float GapMult = 0.5f;
            float d1 = Vector2.Dot(CurrentTangent, NodeDir) * GapMult;
            float d2 = Vector2.Dot(NextTangent, -NodeDir) * GapMult;
            m_NodeCurve.m_P[0] = CurrentPos;
            m_NodeCurve.m_P[1] = CurrentPos + CurrentTangent * d1;
            m_NodeCurve.m_P[2] = NextPos + NextTangent * d2;
            m_NodeCurve.m_P[3] = NextPos;
            
            m_NodeCurveRemap.SetCurve(m_NodeCurve);
            m_NodeCurveLen = m_NodeCurve.GetLength(0, 1, 8);

            m_LastNode.AddEntity(this);
            m_LastLink = m_Link;
            AttachTo(m_NextLink);
            m_NextLink = null;

            // m_Link is now the next link; if it ends at a terminal the entity fades out along it.
            if (m_Link.DestNode.IsTerminal())
            {
                m_ToAlpha = -0.5f;
            }
        }

        void EndOfNode()
        {
            m_LastNode.RemoveEntity(this);
            m_MovementState = EntityMoveState.NegotiateLink;
        }

        /// <summary>
        /// Ramps the desired speed from full to zero over the last StopGap before LimitDistance.
        /// Example with limit 1.95 and max 0.2: the ramp starts at 1.85, and at 1.9 Delta is (1.9 -
        /// 1.85) / 0.1 = 0.5, giving 0.1. The result is never below ObstacleSpeed, and LimitSpeed
        /// is not read.
        /// </summary>
        void DesiredSpeedFrom(float LimitDistance, float LimitSpeed, float ObstacleSpeed)
        {
            float StopGap = DistBeforeEnd;
            float Distance = m_CurveAdvance;

            if (Distance > LimitDistance - StopGap)
            {
                float StepGap = StopGap / 1.0f;

                float Delta = (Distance - (LimitDistance - StopGap))
                              / StepGap;
                Delta = Delta < 0 ? 0 : Delta;
                Delta = Delta > 1 ? 1 : Delta;

                m_DesiredSpeed = m_MaxSpeed * (1 - Delta);
            }
            else
            {
                m_DesiredSpeed = m_MaxSpeed;
            }
            m_DesiredSpeed = MathHelper.Max(m_DesiredSpeed, ObstacleSpeed);
        }

        /// <summary>
        /// Only the link state limits speed; crossing a node aims for full speed, and other states
        /// leave the desired speed unchanged.
        /// </summary>
        void CalculateSpeed()
        {
            switch (m_MovementState)
            {
                default:
                    {
                    }
                    break;

                case EntityMoveState.NegotiateLink:
                    {
                        // Do we have an obstacle to check?
                        float LimitDistance = 10000.0f;
                        float LimitSpeed = 0;
                        float ObstacleSpeed = 0;

                        if (m_EntityInFront != null)
                        {
                            // The front entity stops counting once it starts crossing a node,
                            // leaves this link or expires.
                            if (!m_EntityInFront.IsOnLink(m_Link))
                            {
                                m_EntityInFront = null;
                            }
                            else
                            {
                                float Gap = DistBetween;
                                // When queued at a spawn node the gap is halved to 0.05.
                                if (m_LastNode.IsSpawn())
                                {
                                    Gap /= 2;
                                }
                                LimitDistance = m_EntityInFront.LinkDistance() - Gap;
                            }
                        }

                        // Update clears m_NextLink after every selection attempt, so here
                        // CanNavigateNode finds none and the entity is held just short of the link
                        // end; Update decides the crossing once within DistBeforeEnd.
                        if (m_EntityInFront == null)
                        {
                            bool CanNavigate = CanNavigateNode();
                            if (!CanNavigate)
                            {
                                LimitDistance = m_Link.m_Length - 0.05f;
                            }
                        }

                        DesiredSpeedFrom(
                              LimitDistance
                            , LimitSpeed
                            , ObstacleSpeed
                        );
                    }
                    break;

                case EntityMoveState.NegotiateNode:
                    {
                        m_DesiredSpeed = m_MaxSpeed;
                    }
                    break;
            }
        }

        /// <summary>
        /// Passable only with a chosen next link, a green light for the node the entity came from
        /// (type 1 skips this), a destination node free for this entity, and the last entity on the
        /// next link at least 0.05 along it.
        /// </summary>
        bool CanNavigateNode()
        {
            if (m_NextLink == null) return false;

            if (m_EntityType != 1)
            {
                bool nodeGreen = m_Link.DestNode.IsGreenForSource(m_LastNode);
                if (!nodeGreen) return false;
            }

            bool isFree = m_Link.DestNode.FreeFor(this);
            if (!isFree) return false;

            // is anyone occupying the spot?
            Entity LLF = m_NextLink.LocateLastInList();
            if (LLF != null)
            {
                if (LLF.LinkDistance() < 0.05f) return false;
            }
            
            return true;
        }

        public void ScheduleExpire()
        {
            m_ExpireScheduled = true;
        }

        /// <summary>
        /// Runs once on entering Expire: m_CurveAdvance becomes the fade timer, the entity leaves
        /// its link list, and followers on the link are pointed at its own front entity.
        /// </summary>
        void ExpireState()
        {
            if (m_MovementState != EntityMoveState.Expire)
            {
                m_CurveAdvance = 0;
                m_MovementState = EntityMoveState.Expire;

                m_Link.RemoveEntity(this);

                foreach (Entity E in m_Link.Entities())
                {
                    E.ReplaceFrontEntity(this, m_EntityInFront);
                }
            }
        }

        float Speed()
        {
            return m_Speed;
        }

        public EntityMoveState Update(float fDeltaTime)
        {
            float AngerTimeScale = m_EntityLife / 5.0f;
            AngerTimeScale = AngerTimeScale > 1.0f ? 1.0f : AngerTimeScale;

            CalculateSpeed();

            // Closes dt × 10 of the gap each frame, about a sixth at 60 frames a second; a
            // negative result is clamped to 0.
            m_Speed += (m_DesiredSpeed - m_Speed)
                       * fDeltaTime 
                       * 10.0f;
            m_Speed = m_Speed < 0 ? 0 : m_Speed;

            // Not moving gauge.
            if (m_Speed < 0.0001f)
            {
                float rateMult = 0.05f;
                // Waiting after a terminal fills the gauge 14 times faster.
                if (m_LastNode.IsTerminal())
                {
                    rateMult = 0.7f;
                }

                m_NotMovingGauge += fDeltaTime * rateMult;
                m_NotMovingGauge = m_NotMovingGauge > 1 ? 1 : m_NotMovingGauge;
            }
            else 
            {
                m_NotMovingGauge -= fDeltaTime;
                m_NotMovingGauge = m_NotMovingGauge < 0 ? 0 : m_NotMovingGauge;
            }
          
            m_EntityLife += fDeltaTime;
            if (!m_LastNode.IsSpawn())
            {
                m_EntityLifeNonBlip += fDeltaTime;
            }

            Vector2 Heading = m_Direction;

            switch (m_MovementState)
            {
                case EntityMoveState.Expire:
                    {
                        // Alpha is the squared remaining fraction, e.g. at 2.5 s (1 - 0.5)² =
                        // 0.25, and the sideways drift slows as alpha falls.
                        m_CurveAdvance += fDeltaTime;
                        m_EntityLifeNonBlip += fDeltaTime;
                        Vector2 TransDir = RightVector(m_Direction);
                        m_Position += TransDir * fDeltaTime * 0.05f * m_VisualAlpha;

                        if (m_CurveAdvance > MaxExpireTime)
                        {
                            m_MovementState = EntityMoveState.Expired;
                        }
                        else
                        {
                            m_VisualAlpha = 1.0f - m_CurveAdvance / MaxExpireTime;
                            m_VisualAlpha *= m_VisualAlpha;
                        }
                    }
                    break;

                case EntityMoveState.NegotiateLink:
                    {
                        m_CurveAdvance += m_Speed * fDeltaTime;

                        // The curve parameter for the distance travelled, used for position,
                        // heading and alpha.
                        float fAdvance = m_Link.m_CurveRemap.Remap(m_CurveAdvance);
                    
                        m_Position = m_Link.m_Curve.GetPoint(fAdvance);
                        Heading = m_Link.m_Curve.GetTangent(fAdvance);
                        // Type 1 ends its trip halfway along a link into a terminal, without
                        // reaching the node.
                        if (m_EntityType == 1 && m_Link.DestNode.IsTerminal() && fAdvance > 0.5f)
                        {
                            m_MovementState = EntityMoveState.EndOfTrip;
                            m_LastLink = m_Link;
                            AttachTo(null);
                        }
                        else
                        {
                            // Entity blip in and out.
                            if (m_EntityLifeNonBlip < BlipTime)
                            {
                                // Equals non-blip life divided by BlipTime, e.g. 0.5 s gives 0.25.
                                m_VisualAlpha = 1.0f - ((BlipTime - m_EntityLifeNonBlip) / BlipTime);
                            }
                            else
                            {
                                m_VisualAlpha = 1.0f;
                                if (FadeOutOnExit)
                                {
                                    m_VisualAlpha = (1 - fAdvance) * m_FromAlpha + fAdvance * m_ToAlpha;
                                    m_VisualAlpha = m_VisualAlpha < 0 ? 0 : m_VisualAlpha;
                                }
                            }

                            // ExpireState resets m_CurveAdvance to 0, so the end-of-link check
                            // below does not fire this frame on a link longer than DistBeforeEnd.
                            if (!m_Link.Active || m_ExpireScheduled)
                            {
                                ExpireState();
                            }

                            // Select the next link.
                            if (m_CurveAdvance > m_Link.m_Length - DistBeforeEnd)
                            {
                                // Select next link.
                                if (m_NextLink == null)
                                {
                                    SelectNextLink();

                                    // we can move to the next link.
                                    if (m_MovementState != EntityMoveState.EndOfTrip)
                                    {
                                        bool Navigable = CanNavigateNode();
                                        if (Navigable)
                                        {
                                            m_CurveAdvance = 0;

                                            EndOfLink();
                                        }
                                        else
                                        {
                                            m_NextLink = null;
                                        }
                                    }
                                    else
                                    {
                                        m_NextLink = null;
                                    }
                                }
                            }
                        }
                    }
                    break;

                case EntityMoveState.NegotiateNode:
                    {
                        m_CurveAdvance += m_Speed * fDeltaTime;

                        float fAdvance = m_NodeCurveRemap.Remap(m_CurveAdvance);

                        m_Position = m_NodeCurve.GetPoint(fAdvance);
                        Heading = m_NodeCurve.GetTangent(fAdvance);

                        // Distance past the end of the node curve is discarded when the link state
                        // resumes at 0.
                        if (m_CurveAdvance > m_NodeCurveLen)
                        {
                            m_CurveAdvance = 0;
                            EndOfNode();
                        }
                    }
                    break;
            }
            // Heading eases toward the curve tangent at rate dt × 10 and is renormalised to smooth
            // turns; in Expire, Heading equals m_Direction, so the entity does not turn.
            Vector2 dirDelta = Heading - m_Direction;
            m_Direction += dirDelta * fDeltaTime * 10.0f;
            m_Direction.Normalize();

            return m_MovementState;
        }

        public void Draw(EntityDraw sink, float MultAlpha)
        {
            // Anger shows only while the last node is a spawn node.
            float DrawAnger = m_NotMovingGauge;
            if (!m_LastNode.IsSpawn())
            {
                DrawAnger = 0;
            }

            // Assign type.
            int variant = (int)(((m_EntityLife * 10) % 4));

            if (m_Speed > 0.01f || m_MovementState == EntityMoveState.Expire)
            {
                m_EntityVariation = 0;
                variant = 0;
            }
            else 
            {
                // Mood grows over 120 s of life: at 60 s, 0.5 / 0.875 ≈ 0.57 gives variation 1;
                // only 120 s or more reaches 3.
                float moodFract = (m_EntityLife / (360f / 3f));
                moodFract = moodFract > 1 ? 1 : moodFract;
                moodFract = moodFract / (0.75f + 0.25f * moodFract);
                m_EntityVariation = (int)(((moodFract) * 3));
            }

            float ScaleAdd = 1.5f;
            float Alpha = m_VisualAlpha;

            
            if (m_EntityType != 1)
            {
                // The mood selects within a block of four and the frame selects the block, e.g.
                // variation 1 at frame 2 gives 9.
                variant = m_EntityVariation + variant * 4;
                
            }
            else
            {
                // Type 1 draws at twice the scale and fully opaque.
                ScaleAdd *= 2;
                if (m_EntityLife < 2)
                {
                    Alpha = 1.0f;
                }

                Alpha = 1.0f;
            }

            Alpha *= MultAlpha;
            // Offset 0.08 to the driving side of the path.
            sink.AddEntity(m_EntityType, m_Group, m_Position + RightVector(m_Direction) * 0.08f, m_Direction, 0.05f * ScaleAdd, Alpha, DrawAnger, variant);

            // We have a blip.
            if (m_EntityType != 1)
            {
                if (m_EntityLifeNonBlip < BlipTime)
                {
                    DrawBlip(sink);
                }
            }
        }

        /// <summary>
        /// Type 1 draws a copy with the complementary alpha. Other types draw a spawn tag that
        /// fades from 1 to 0 over the blip period and also fades in over the first BlipTime of
        /// life. The tag is tinted from white toward red by the link's m_ProblemFract; 0.5 gives
        /// (1, 0.5, 0.5).
        /// </summary>
        public void DrawBlip(EntityDraw sink)
        {
            if (m_EntityType == 1)
            {
                float ScaleAdd = 1.5f;
                sink.AddEntity(m_EntityType, m_Group, m_Position + RightVector(m_Direction) * 0.08f, m_Direction, 0.05f * ScaleAdd, 1 - m_VisualAlpha, 0, 0);
            }
            else
            {
                if (m_EntityLifeNonBlip < BlipTime)
                {
                    float Alpha = (BlipTime - m_EntityLifeNonBlip) / BlipTime;
                    if (m_EntityLife < BlipTime)
                    {
                        Alpha *= m_EntityLife / BlipTime;
                    }

                    float RedGreen = m_Link.m_ProblemFract;
                    
                    sink.AddBucketQuad(m_Position + RightVector(m_Direction) * 0.08f, m_Direction, 0.075f, EntityDrawType.SpawnTag, new Color(1, 1-RedGreen, 1-RedGreen, Alpha));
                }
            }
            
        }

        public void DrawAlt(EntityDraw sink, float Size, float Alpha)
        {
            // Opacity follows the not-moving gauge, so a moving entity's ring is invisible.
            sink.AddBucketQuad(m_Position + RightVector(m_Direction) * 0.05f, m_Direction, Size, EntityDrawType.RedRing, new Color(1, 0, 0, Alpha * m_NotMovingGauge));
        }

        /// <summary>
        /// Leaving the old link first keeps the entity on one link list at a time. The front entity
        /// is looked up before this one is added, so it is the entity that was last when this one
        /// joined; passing null detaches.
        /// </summary>
        void AttachTo(GameNodeLink link)
        {
            if (m_Link != null)
            {
                m_Link.RemoveEntity(this);
            }

            m_Link = link;

            if (m_Link != null)
            {
                m_EntityInFront = m_Link.LocateLastInList();
                m_Link.AddEntity(this);
            }
        }

        /// <summary>
        /// Only link travel counts; crossing a node and other states report 0, which the following
        /// and occupancy checks rely on.
        /// </summary>
        public float LinkDistance()
        {
            float Dist = 0;
            if (m_MovementState == EntityMoveState.NegotiateLink)
            {
                Dist = m_CurveAdvance;
            }
            return Dist;
        }

        public bool IsOnLink(GameNodeLink link)
        {
            return m_MovementState == EntityMoveState.NegotiateLink && link == m_Link;
        }
    }
}
