using RennoLix.KINGSTAR.Base;
using System.Xml.Serialization;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents axis motion profile settings
    /// </summary>
    public class MotionProfileData
    {
        /// <summary>
        /// Acceleration limit of the motion profile
        /// </summary>
        public double Acceleration { get; set; }

        /// <summary>
        /// Deceleration limit of the motion profile
        /// </summary>
        public double Deceleration { get; set; }

        /// <summary>
        /// Specify jerk value of the motion profile when profile type is mcProfileJerk
        /// </summary>
        public double Jerk { get; set; }

        /// <summary>
        /// Specify jolt value of the motion profile when profile type is mcProfileJolt
        /// </summary>
        public double Jolt { get; set; }

        /// <summary>
        /// Sets maximum axis velocity value to check the given velocity parameter of the SK motion functions violates this limit. If it does not it wont be applied
        /// </summary>
        public double MaximumVelocity { get; set; }

        /// <summary>
        /// Specify to jerk filtered motion profile when value is mcProfileJerk
        /// </summary>
        public McProfileType ProfileType { get; set; }

        /// <summary>
        /// Specify minimum position difference between desired position and actual position to check while axis is in motion.This parameter will be active only when profile type is set to mcProfileTable
        /// </summary>
        public double MinimumFollowingError { get; set; }

        /// <summary>
        /// Specify maximum position difference between desired position and actual position to check while axis is in motion.This parameter will be active only when profile type is set to mcProfileTable
        /// </summary>
        public double MaximumFollowingError { get; set; }
    }
}
