// Stands in for the EtherCAT runtime's kinematics of an axis group (SetKinTransform, GetKinTransform,
// SetCartesianTransform and GetCartesianTransform of 004's and 013's Motion): a group keeps the kinematic transform
// and the cartesian transform last set and answers them back. In the machine coordinate system the group's slots are
// the machine's coordinates: the kinematic transform maps the joints (the axes in the slots) to coordinates one to
// one, whatever its type; the robot models (delta, SCARA) are not rebuilt. In the product coordinate system the first
// three slots are X, Y and Z of the product frame, which the cartesian transform places in the machine's coordinates:
// moved by TransX, TransY and TransZ, and turned by RotAngle1 about X, then RotAngle2 about the turned Y, then
// RotAngle3 about the turned Z (degrees); the other slots are the machine's. A group move is laid in the coordinate
// system it names, with the transform set when it begins (Groups.cs); the group's positions, velocities and
// accelerations are answered in the coordinate system asked.
using System;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.Runtime
{
    internal partial class Bus
    {
        /// <summary>
        /// Maps slot values from the group's axes into a coordinate system (or back to the axes): positions, or
        /// vectors (velocities, accelerations), which turn without moving.
        /// </summary>
        public static Func<double[], double[]> CoordinateMap(Group group, McCoordSystem system, bool toAxes, bool vector = false)
        {
            if (system != McCoordSystem.mcProductCoordSystem)
                return values => values;
            double[] c = group.Cartesian, shift = vector ? new double[3] : new[] { c[0], c[1], c[2] };
            double[,] r = Rotation(c[3] * Math.PI / 180, c[4] * Math.PI / 180, c[5] * Math.PI / 180);
            return values =>
            {
                double[] result = (double[])values.Clone();
                for (int i = 0; i < 3; i++)
                    result[i] = toAxes
                        ? shift[i] + r[i, 0] * values[0] + r[i, 1] * values[1] + r[i, 2] * values[2]
                        : r[0, i] * (values[0] - shift[0]) + r[1, i] * (values[1] - shift[1]) + r[2, i] * (values[2] - shift[2]);
                return result;
            };
        }

        /// <summary>The rotation about X by a, then about the turned Y by b, then about the turned Z by c (radians).</summary>
        private static double[,] Rotation(double a, double b, double c)
        {
            double ca = Math.Cos(a), sa = Math.Sin(a), cb = Math.Cos(b), sb = Math.Sin(b), cc = Math.Cos(c), sc = Math.Sin(c);
            return new[,]
            {
                { cb * cc, -cb * sc, sb },
                { sa * sb * cc + ca * sc, ca * cc - sa * sb * sc, -sa * cb },
                { sa * sc - ca * sb * cc, ca * sb * sc + sa * cc, ca * cb },
            };
        }
    }
}
