/*
 * Holds the table of well-known PDO objects. The assignment and PDO configuration updaters match
 * entries against it by object index or by name, ignoring case. Each PDOLookUp gives an index, a
 * name, and optionally a sub-index and a bit length. The static constructor also indexes the items
 * by object index in LookupMappings, leaving out the custom items that share index 65535.
 */
using System.Collections.Generic;
using System.Linq;

namespace ESI42
{
    public class PDOLookUp
    {
        /// <summary>
        /// Compared with entry and object indexes; 65535 marks the custom items, which have no
        /// fixed index.
        /// </summary>
        public uint Index;

        /// <summary>
        /// The name under which assignment and configuration entries are stored and looked up. It
        /// is also compared, ignoring case, with entry and object names.
        /// </summary>
        public string Name;

        /// <summary>
        /// Copied into the PDO configuration entry; 0 unless set.
        /// </summary>
        public uint SubIndex;

        /// <summary>
        /// A value of 0 means the PDO configuration takes the bit size from the dictionary object.
        /// </summary>
        public int BitLen;
    }

    public static class PdoLookUps
    {
        public static Dictionary<uint, PDOLookUp> LookupMappings { get; }

        /// <summary>
        /// C# runs the PDO_LOOKUPS field initializer before this body, even though the field is
        /// written below, so the list is ready here. Dictionary.Add throws on a repeated key, which
        /// is why the custom items, all at 65535, are filtered out. Any other index added twice
        /// would make the type fail to initialize.
        /// </summary>
        static PdoLookUps()
        {
            LookupMappings = new Dictionary<uint, PDOLookUp>();
            foreach (var item in PDO_LOOKUPS.Where((val) => val.Index != 65535u))
            {
                LookupMappings.Add(item.Index, item);
            }
        }

        /// <summary>
        /// The updaters loop over this list in order. One entry can match more than one item, one
        /// by index and another by name.
        /// </summary>
        public static readonly List<PDOLookUp> PDO_LOOKUPS = new List<PDOLookUp>
        {
            new PDOLookUp
            {
                Index = 0x6040U,
                Name = "Control Word",
            },
            new PDOLookUp
            {
                Index = 0x607AU,
                Name = "Target Position",
            },
            new PDOLookUp
            {
                Index = 0x60FFU,
                Name = "Target Velocity",
            },
            new PDOLookUp
            {
                Index = 0x6071U,
                Name = "Target Torque",
            },
            new PDOLookUp
            {
                Index = 0x60FEU,
                Name = "Digital Outputs",
                SubIndex = 1U,
                BitLen = 32,
            },
            new PDOLookUp
            {
                Index = 0x60B2U,
                Name = "Torque Offset",
            },
            new PDOLookUp
            {
                Index = 0x6060U,
                Name = "Modes of Operation",
            },
            new PDOLookUp
            {
                Index = 0x6098U,
                Name = "Homing Method",
            },
            new PDOLookUp
            {
                Index = 0x6041U,
                Name = "Status Word",
            },
            new PDOLookUp
            {
                Index = 0x6064U,
                Name = "Position Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x606CU,
                Name = "Velocity Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x6077U,
                Name = "Torque Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x6078U,
                Name = "Current Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x60FDU,
                Name = "Digital Inputs",
            },
            new PDOLookUp
            {
                Index = 0x6061U,
                Name = "Modes of Operation Display",
            },
            new PDOLookUp
            {
                Index = 0x60B8U,
                Name = "Touch Probe Function",
            },
            new PDOLookUp
            {
                Index = 0x60B9U,
                Name = "Touch Probe Status",
            },
            new PDOLookUp
            {
                Index = 0x6063U,
                Name = "Additional Position Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x6072U,
                Name = "Max Torque",
            },
            new PDOLookUp
            {
                Index = 0x6073U,
                Name = "Max Current",
            },
            new PDOLookUp
            {
                Index = 0x6081U,
                Name = "Profile Velocity",
            },
            new PDOLookUp
            {
                Index = 0x6083U,
                Name = "Profile Acceleration",
            },
            new PDOLookUp
            {
                Index = 0x6084U,
                Name = "Profile Deceleration",
            },
            new PDOLookUp
            {
                Index = 0x60F4U,
                Name = "Following Error Actual Value",
            },
            new PDOLookUp
            {
                Index = 0x60BAU,
                Name = "Touch probe 1 positive edge",
            },
            new PDOLookUp
            {
                Index = 0x60BBU,
                Name = "Touch probe 1 negative edge",
            },
            new PDOLookUp
            {
                Index = 65535u,
                Name = "Custom Input 1"
            },
            new PDOLookUp
            {
                Index = 65535u,
                Name = "Custom Input 2"
            },
            new PDOLookUp
            {
                Index = 65535u,
                Name = "Custom Output 1"
            },
            new PDOLookUp
            {
                Index = 65535u,
                Name = "Custom Output 2"
            }
        };
    }
}
