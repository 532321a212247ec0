/*
 * Names hierarchical state ids as constants. A child id is its parent's id, then the "::"
 * delimiter, then its own segment.
 */
namespace LORNEREX.Runtime.StateMachine.HSM
{
    public abstract class StateID
    {
        public const string ID1 = "n0";
        public const string ID2 = "n1";
        public const string ID3 = "n2";
        
        public const string ID1_1 = "n0::n0";
        public const string ID1_2 = "n0::n1";
        public const string ID1_3 = "n0::n2";
        
        public const string ID2_1 = "n1::n0";
        public const string ID2_2 = "n1::n1";
    }
}
