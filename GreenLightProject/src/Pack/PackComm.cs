/*
 * Defines the pack operations and a command pairing an operation with an integer target and two
 * integer parameters.
 */
namespace GreenLightProject.Pack
{
    enum PackOps
    {
        Power,
        PowerMult,
        Mult,
        DblMult,
        Add,
        MaxOp
    }

    struct PackComm
    {
        public int Target;
        public PackOps Op;
        public int Param1;
        public int Param2;
    }
}
