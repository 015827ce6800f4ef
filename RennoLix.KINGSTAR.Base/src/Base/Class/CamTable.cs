/*
 * Wraps one runtime cam table. SetTable splits the CamPoint list into the three parallel arrays
 * McCamTable carries and submits them, throwing at once on a reported error. It then waits for the
 * command to finish before copying the values into its own properties and raising PropertyChanged
 * for each.
 */
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// One cam table of the runtime, by its Index: what Axis.Cam and MotionCam couple an axis through.
    /// SetTable sends the points to the runtime; the properties follow only once it has taken them.
    /// </summary>
    public class CamTable : ICamTable
    {
        private readonly BaseSubsystem _subsystem;

        public CamTable(BaseSubsystem subsystem, int index)
        {
            _subsystem = subsystem;
            Index = index;
            // Starts with an empty array rather than null, so Points can be enumerated before any
            // table is set.
            Points = new CamPoint[0];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; private set; }
        public bool MasterAbsolute { get; private set; }
        public bool SlaveAbsolute { get; private set; }
        public bool Periodic { get; private set; }
        public McCamInterpolationType InterpolationType { get; private set; }
        public CamPoint[] Points { get; private set; }

        public async Task SetTable(bool masterAbsolute, bool slaveAbsolute, bool periodic, McCamInterpolationType interpolationType, CamPoint[] points)
        {
            KsCommandStatus status = _subsystem.motion.SetCamTable(Index, new McCamTable
            {
                MasterAbsolute = masterAbsolute,
                SlaveAbsolute = slaveAbsolute,
                Periodic = periodic,
                InterpolationType = interpolationType,
                MasterPositions = points.Select(p => p.MasterPosition).ToArray(),
                SlavePositions = points.Select(p => p.SlavePosition).ToArray(),
                PointParameters = points.Select(p => p.PointParameter).ToArray()
            });
            if (status.Error)
                throw new KsException("SetTable", status.ErrorId);
            // Waiting first keeps the properties from showing a table the runtime has not taken,
            // and a failed wait leaves them as they were; after ConfigureAwait(false) the events
            // may be raised off the caller's context.
            await new KsCommand(_subsystem, status).WaitAsync().ConfigureAwait(false);

            MasterAbsolute = masterAbsolute;
            SlaveAbsolute = slaveAbsolute;
            Periodic = periodic;
            InterpolationType = interpolationType;
            // The caller's array itself is stored, so editing its points later changes Points
            // without sending anything to the runtime.
            Points = points;
            foreach (string name in new[] { "MasterAbsolute", "SlaveAbsolute", "Periodic", "InterpolationType", "Points" })
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
