/*
 * Pairs a McKinType value with an array of double parameters for it.
 */
namespace RennoLix.KINGSTAR
{
    public class McKinRef
    {
        public McKinType KinType { get; set; }
        public double[] KinParameters { get; set; }
    }
}
