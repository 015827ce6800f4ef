/*
 * One spline point: a coordinate array and an auxiliary parameter array, plus velocity,
 * acceleration, deceleration and jerk values.
 */
namespace RennoLix.KINGSTAR
{
    public class McSplineData
    {
        public double[] Point { get; set; }

        public double[] AuxParam { get; set; }

        public double Velocity { get; set; }

        public double Acceleration { get; set; }

        public double Deceleration { get; set; }

        public double Jerk { get; set; }
    }
}
