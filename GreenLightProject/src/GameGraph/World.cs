/*
 * Declares the shared value types of the game graph: marker rotation modes, the draw categories
 * for entities, traffic lights, light selections, control slots and signs, a three-step
 * performance state, ambulance routes, entity movement states and node kinds. The code is data
 * only, with no behavior.
 */
using LorvoTec.Hud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using GreenLightProject.GameStates;

namespace GreenLightProject.GameGraph
{
    internal enum MarkerRotate
    {
        Rotate,
        Direction,
        Screen
    }

    internal enum EntityDrawType
    {
        EntityType0,
        EntityType1,
        EntityType2,
        EntityType3,
        EntityType4,
        EntityType5,
        EntityType6,
        EntityType7,
        TrafficLight,
        TLSelection0,
        TLSelection1,
        TLSelection2,
        TLSelection3,
        TLSelectionGen,
        CtrlSlot0,
        CtrlSlot1,
        CtrlSlot2,
        CtrlSlot3,
        Destination,
        Hospital,
        NoEntry,
        BackDrop,
        QueueSign,
        RedRing,
        SpawnTag
    }

    internal enum PerformanceState
    {
        Idle,
        Activated,
        Execute
    }

    /// <summary>
    /// Pairs a spawn node ID with a target group number; neither is range-checked here.
    /// </summary>
    struct AmbulanceRoute
    {
        public int SpawnNodeID;
        public int TargetGroup;
    }

    enum EntityMoveState
    {
        EndOfTrip,
        Expire,
        Expired,

        NegotiateLink,
        NegotiateNode
    }

    enum GameNodeType
    {
        Normal,
        Terminal
    }
}
