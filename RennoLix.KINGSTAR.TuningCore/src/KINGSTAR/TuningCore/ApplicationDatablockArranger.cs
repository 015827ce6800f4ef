/*
 * Keeps the framework's application datablocks in step with the I/O module configuration. Each
 * arrange pass adds an input block and an output block for every module whose length in that
 * direction is above zero, sized by GetByteLength_AfterWordAlignment. It then removes the blocks
 * that the previous pass recorded and this pass did not add. allocatedDbs carries that record from
 * one pass to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class ApplicationDatablockArranger : IApplicationDatablockArranger
    {
        private readonly AlFramework _alFramework;
        private readonly IModules _modules;

        /// <summary>
        /// Blocks added by the last completed pass, keyed by module index and direction; the next
        /// pass removes whichever of them it does not add again.
        /// </summary>
        private List<DataBlockInfo> allocatedDbs = new List<DataBlockInfo>();

        public ApplicationDatablockArranger(AlFramework alFramework, IModules modules)
        {
            _alFramework = alFramework;
            _modules = modules;
        }

        public void ArrangeApplicationDatablockForIoDevices()
        {
            var result = new List<DataBlockInfo>();

            var ioConfigs = _modules.IoModules.Select(a => a.IoConfig);

            foreach (var ioConfig in ioConfigs)
            {
                // A length of zero adds no block for that direction, so a module with both lengths
                // zero gets none.
                if (ioConfig.InputLength.ConfigValue > 0)
                {
                    if (!_alFramework.AddApplicationDB(ioConfig.Index.ConfigValue, DatablockType.I, DbElementType.B,
                        GetByteLength_AfterWordAlignment(ioConfig.InputLength.ConfigValue), DbReadWriteMode.ReadWrite))
                    {
                        throw new Exception("add application datablock failed");
                    }
                    result.Add(new DataBlockInfo(ioConfig.Index.ConfigValue, DatablockType.I));
                }

                if (ioConfig.OutputLength.ConfigValue > 0)
                {
                    if (!_alFramework.AddApplicationDB(ioConfig.Index.ConfigValue, DatablockType.O, DbElementType.B,
                        GetByteLength_AfterWordAlignment(ioConfig.OutputLength.ConfigValue), DbReadWriteMode.ReadWrite))
                    {
                        throw new Exception("add application datablock failed");
                    }

                    result.Add(new DataBlockInfo(ioConfig.Index.ConfigValue, DatablockType.O));
                }
            }


            // A recorded block survives only if the same index and direction were added this pass,
            // so a dropped module or an output length that became zero leads to removal.
            var toBeRemoved = allocatedDbs.Except(result);

            foreach (var dbNum in toBeRemoved)
            {if (!_alFramework.RemoveApplicationDB(dbNum.Index, dbNum.DatablockType))
                {
                    throw new Exception("remove application datablock failed");
                }
            }

            // Reached only when every add and remove succeeded; after an exception the previous
            // record stays.
            allocatedDbs = result;
        }

        /// <summary>
        /// Only forgets the record and removes nothing from the framework, so the next pass will
        /// not remove blocks added before the reset.
        /// </summary>
        public void Reset()
        {
            allocatedDbs.Clear();
        }

        /// <summary>
        /// Zero bits gives zero bytes. Otherwise the result is floor((bits + 15) / 16) * 2, for example
        /// 1 bit gives 2 bytes and 8 bits gives 2 bytes.
        /// </summary>
        public static int GetByteLength_AfterWordAlignment(uint bitLength)
        {
            if (bitLength == 0)
            {
                return 0;
            }
            // 17 bits gives (17 + 15) / 16 = 2 words, so 4 bytes; 16 bits gives 31 / 16 = 1.9375,
            // floored to 1 word, so 2 bytes.
            return (int)Math.Floor((bitLength + 15) / 16d) * 2;
        }

        /// <summary>
        /// Uses the default field-wise struct equality, which the Except call above depends on.
        /// </summary>
        private struct DataBlockInfo
        {
            public DataBlockInfo(int index, DatablockType type) : this()
            {
                Index = index;
                DatablockType = type;
            }

            public int Index { get; set; }

            public DatablockType DatablockType { get; set; }
        }
    }
}
