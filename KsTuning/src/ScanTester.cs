/*
 * Builds a fixed, simulated EtherCAT scan result and can load it into a test subsystem in place of
 * a real bus scan. FakeScan fills two lists, one of IO entries in GalvoDor and one of axes, from
 * hard-coded identity data, then numbers them. FakeTuningScan awaits FakeScan and converts each
 * entry into a TestIo or TestAxis in the subsystem's internal collections, marking every slave as
 * being in the OP state. The private helpers only seed the IO lengths and the axis unit data that
 * each connected entry is built from.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.Base.Class;

namespace KsTuning
{
    public class ScanTester
    {
        /// <summary>
        /// Copies the scan result field by field rather than adding the scan objects themselves, so
        /// the subsystem receives TestIo and TestAxis instances. Index and SlaveId come from the
        /// numbering done at the end of FakeScan.
        /// </summary>
        public static async Task FakeTuningScan(TestSubsystem subsystem)
        {
            ScanResult result = await FakeScan();
            foreach (var io in result.GalvoDor)
            {
                // Each IO keeps its scanned identity and lengths, and SlaveState is forced to OP
                // whatever the scan reported.
                subsystem.GalvoDorInteral.Add(new TestIo
                {
                    Index = io.Index,
                    Name = io.Name,
                    VendorId = io.VendorId,
                    ProductCode = io.ProductCode,
                    RevisionNumber = io.RevisionNumber,
                    SerialNumber = io.SerialNumber,
                    EthercatAlias = io.EthercatAlias,
                    InputLength = io.InputLength,
                    OutputLength = io.OutputLength,
                    SlaveId = io.SlaveId,
                    SlaveState = EcatState.OP
                });
            }
            // Axes are added after all IO entries, which matches the order in which FakeScan
            // assigned slave IDs.
            foreach (var axis in result.Axes)
            {
                // Simulation is decided only from the name prefix. With the data below, only
                // "SimulatedAxis9" becomes a simulated axis. The IO entry named "Simulated IO 1"
                // gets no such flag, because TestIo is given no Simulation value here.
                subsystem.AxesInternal.Add(new TestAxis
                {
                    Index = axis.Index,
                    Name = axis.Name,
                    VendorId = axis.VendorId,
                    ProductCode = axis.ProductCode,
                    RevisionNumber = axis.RevisionNumber,
                    SerialNumber = axis.SerialNumber,
                    EthercatAlias = axis.EthercatAlias,
                    Resolution = (uint)axis.Resolution,
                    Simulation = axis.Name.StartsWith("Simulated"),
                    SlaveId = axis.SlaveId,
                    SlaveState = EcatState.OP
                });
            }
        }

        /// <summary>
        /// Returns seven IO entries and five axes. Each entry is built from a TestIo or TestAxis
        /// that carries its lengths or unit data, and the object initializer sets its name and
        /// identity values.
        /// </summary>
        public static async Task<ScanResult> FakeScan()
        {
            // Waits 20 ms before building the result, so callers always await a task that has not
            // yet completed.
            await Task.Delay(20);
            var result = new ScanResult();
            result.GalvoDor = new List<ConnectedIO>()
            {
                new ConnectedIO(getTestIo(16, 16))
                {
                    // Entries with equal identity values, such as the two that share one product
                    // code, are kept apart only by the Index and SlaveId assigned below.
                    Name="Beckhoff EL3008", VendorId=2, ProductCode=197144658, RevisionNumber=1114112, SerialNumber=537985297,
                    EthercatAlias=0
                },
                new ConnectedIO(getTestIo(128, 128))
                {
                    Name="Beckhoff EL4038", VendorId=2, ProductCode=264646738, RevisionNumber=1310720, SerialNumber=0,
                    EthercatAlias =0
                },
                new ConnectedIO(getTestIo(0, 128))
                {
                    Name="Beckhoff EL4038", VendorId=2, ProductCode=264646738, RevisionNumber=1310720, SerialNumber=0,
                    EthercatAlias=0
                },
                new ConnectedIO(getTestIo(8, 64))
                {
                    Name="Delta ESC-6022", VendorId=11, ProductCode=111,  RevisionNumber=1111, SerialNumber=11111,
                    EthercatAlias=0
                },
                new ConnectedIO(getTestIo(0, 32))
                {
                    Name="Advantech IAT-1210 Bus Coupler", VendorId=22, ProductCode=222, RevisionNumber=2222, SerialNumber=22222,
                    EthercatAlias=0
                },
                new ConnectedIO(getTestIo(32, 64))
                {
                    Name="advantech adam 5017", VendorId=33, ProductCode=333, RevisionNumber=3333, SerialNumber=33333,
                    EthercatAlias=0
                },
                new ConnectedIO(getTestIo(32, 64))
                {
                    Name="Simulated IO 1",
                    VendorId=0, ProductCode=0, RevisionNumber=0, SerialNumber=0,
                    EthercatAlias=0
                }
            };
            result.Axes = new List<ConnectedAxis>()
            {
                new ConnectedAxis(getTestAxis(771010, 100, 1000, 10000))
                {
                    // Two axes share the same identity values and differ only in EthercatAlias (6
                    // and 8). The simulated axis also uses alias 6.
                    Name="OMRON R88D-KN04H-ECT G5", VendorId=10, ProductCode=100, RevisionNumber=1000, SerialNumber=10000,
                    EthercatAlias=6
                },
                new ConnectedAxis(getTestAxis(771111, 111, 1111, 11111))
                {
                    Name="TECO JSDG2-E", VendorId=11, ProductCode=111, RevisionNumber=1111, SerialNumber=11111,
                    EthercatAlias=0
                },
                new ConnectedAxis(getTestAxis(772222, 222, 2222, 22222))
                {
                    Name="Panasonic MBDHT2510BD1", VendorId=22, ProductCode=222, RevisionNumber=2222,
                    SerialNumber=22222, EthercatAlias=0
                },
                new ConnectedAxis(getTestAxis(771010, 100, 1000, 10000))
                {
                    Name="OMRON R88D-KN04H-ECT G5", VendorId=10, ProductCode=100, RevisionNumber=1000,
                    SerialNumber=10000, EthercatAlias=8
                },
                new ConnectedAxis(getTestAxis(771010, 100, 1000, 10000))
                {
                    Name="SimulatedAxis9",
                    VendorId=0, ProductCode=0, RevisionNumber=0, SerialNumber=0,
                    EthercatAlias=6
                }
            };
            // One counter runs across both lists, so slave IDs are unique over IO and axes
            // together. The IO entries get Index 0–6 and SlaveId 0–6. The axes get Index 0–4 and
            // SlaveId 7–11.
            uint slaveId = 0;
            for (int i = 0; i < result.GalvoDor.Count; i++)
            {
                result.GalvoDor[i].Index = i;
                result.GalvoDor[i].SlaveId = slaveId;
                slaveId++;
            }
            for (int i = 0; i < result.Axes.Count; i++)
            {
                result.Axes[i].Index = i;
                result.Axes[i].SlaveId = slaveId;
                slaveId++;
            }
            return result;
        }

        /// <summary>
        /// Uses numerator as both the resolution and the Unit numerator. For example, (771010, 100,
        /// 1000, 10000) gives Resolution 771010, Unit 771010/100 and InternalUnit 1000/10000.
        /// </summary>
        private static TestAxis getTestAxis(int numerator, int denominator, int extraNumerator, int extradenominator)
        {
            return new TestAxis { Resolution = (uint)numerator,
                Unit = new UnitConversion() { Numerator = numerator, Denominator = denominator },
                InternalUnit = new UnitConversion() { Numerator = extraNumerator, Denominator = extradenominator } };
        }

        private static TestIo getTestIo(uint inputLength, uint outputLength)
        {
            return new TestIo() { InputLength = inputLength, OutputLength = outputLength };
        }
    }
}
