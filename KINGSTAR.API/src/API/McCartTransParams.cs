using System;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// A structure containing the parameters for a cartesian transformation
    /// </summary>
    public class McCartTransParams
    {
        /// <summary>
        /// Origin's x-position with respect to the cartesian coordinate system (e.g. 0 means no shift in x-direction)
        /// </summary>
        public Double TransX
        {
            // Only this assembly sets these values; other callers can only read them.
            get;
            internal set;
        }
        /// <summary>
        /// Origin's y-position with respect to the cartesian coordinate system (e.g. 0 means no shift in y-direction)
        /// </summary>
        public Double TransY
        {
            get;
            internal set;
        }
        /// <summary>
        /// Origin's z-position with respect to the cartesian coordinate system (e.g. 0 means no shift in z-direction)
        /// </summary>
        public Double TransZ
        {
            get;
            internal set;
        }
        /// <summary>
        /// Rotation angle to the cartesian coordinate system (e.g. 0 means no rotation aroung x-axis)
        /// </summary>
        public Double RotAngle1
        {
            get;
            internal set;
        }
        /// <summary>
        /// Rotation angle to the cartesian coordinate system (e.g. 0 means no rotation aroung y-axis)
        /// </summary>
        public Double RotAngle2
        {
            get;
            internal set;
        }
        /// <summary>
        /// Rotation angle to the cartesian coordinate system (e.g. 0 means no rotation aroung z-axis)
        /// </summary>
        public Double RotAngle3
        {
            get;
            internal set;
        }
    }
}
