/*
 * Writes a batch of matched bus pairs into the project in two passes. In the first pass, SavePair
 * finds the project slave by its original index, or adds a new offline axis or I/O module parked
 * at a temporary index. It then copies identity data from the scanned slave when one was found,
 * creates I/O variables if asked, and records the module config with its target index. The second
 * pass assigns those target indexes, moving any module that already holds one out of the way
 * first, so two modules never share an index while the batch is applied.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Linq;

namespace KsTuning.RennoTo
{
    public class PairSaver
    {
        private readonly IModules _modules;
        private readonly IModulesAdder _modulesAdder;
        private readonly IGlobalVariableManager _globalVariableManager;
        private const int TEMP_INDEX = 5000;

        public PairSaver(IModules modules, IModulesAdder modulesAdder, IGlobalVariableManager globalVariableManager)
        {
            _modules = modules;
            _modulesAdder = modulesAdder;
            _globalVariableManager = globalVariableManager;
        }
        /// <summary>
        /// forAxes picks the axis collection or the I/O module collection, both when slaves are
        /// looked up or created and when index conflicts are checked.
        /// </summary>
        public void SavePairsToProject(IEnumerable<BusPair> pairs, bool forAxes)
        {
            List<IndexChangeInfo> changeList = new List<IndexChangeInfo>();

            // 创建，并修改配置参数
            foreach (var item in pairs)
            {
                IndexChangeInfo info = SavePair(item, forAxes);
                changeList.Add(info);
            }
            // 设置 Index
            foreach (var info in changeList)
            {
                // SingleOrDefault throws if two modules in the collection already share NewIndex.
                // A module holding the target index is shifted by 9999, e.g. from 3 to 10002. If
                // that module is itself a later entry in changeList, it gets its own target when
                // that entry is reached. If it already sits at its own target, it is moved and
                // then set straight back.
                IModuleCamp conflictModule = (forAxes ? _modules.Axes.Cast<IModuleCamp>() : _modules.IoModules).SingleOrDefault(a => a.Index == info.NewIndex);
                conflictModule?.ModuleConfig.Index.SetConfigAndInput(conflictModule.Index + 9999);
                info.ModuleConfig.Index.SetConfigAndInput(info.NewIndex);
            }
        }
        private IndexChangeInfo SavePair(BusPair pair, bool forAxes)
        {
            IModuleCamp axis = getExistingOrCreateNewProjectSlave(pair, forAxes);
            // Identity fields are overwritten only when the scan found a slave for this pair;
            // otherwise the saved settings stay as they are.
            if (pair.Found != null)
            {
                CopyDataFromFound(pair, axis.ModuleConfig);
            }

            // 创建变量
            if (pair.Saved.IsToCreateInputVariables)
            {
                CreateIoVariables(IoType.Input, axis, pair.Index, pair.Saved);
            }
            if (pair.Saved.IsToCreateOutputVariables)
            {
                CreateIoVariables(IoType.Output, axis, pair.Index, pair.Saved);
            }

            // Existing slaves keep their current index here and new ones sit at TEMP_INDEX;
            // pair.Index is applied only in the second pass.
            return new IndexChangeInfo() { ModuleConfig = axis.ModuleConfig, NewIndex = pair.Index };
        }

        /// <summary>
        /// Pairs a module config with its target index, so indexes are set only after every pair of
        /// the batch has been created.
        /// </summary>
        private struct IndexChangeInfo
        {
            public IModuleConfig ModuleConfig;
            public int NewIndex;
        }

        /// <summary>
        /// Both the input and output settings of the saved slave are passed, and type picks which
        /// set of variables is created. The cast to IoCamp throws InvalidCastException for any
        /// other module type.
        /// </summary>
        private void CreateIoVariables(IoType type, IModuleCamp moduleCamp, int pairIndex, BusSlave saved)
        {
            IoVariableCreator.CreateIoVariables(_globalVariableManager, saved.SelectedInputTypeVal, saved.SelectedOutputTypeVal, saved.InputLengthInBit, saved.OutputLengthInBit, saved.CustomName, pairIndex, ((IoCamp)moduleCamp).IoVarManager, type, RennoToLocator.IoVarFactory);
        }

        private IModuleCamp getExistingOrCreateNewProjectSlave(BusPair pair, bool forAxes)
        {
            // 找到对应的 slave: forAxes ? 轴 : I/O，否则，创建一个
            var slaves = forAxes ?
                _modules.Axes.Cast<IModuleCamp>() :
                _modules.IoModules.Cast<IModuleCamp>();
            IModuleCamp axis;

            if (pair.Saved.IsNewlyCreated)
            {
                // New axes are added in AxisMode.Manual; both branches take their identity fields
                // and custom name from the saved slave.
                axis = forAxes ?
                    _modulesAdder.AddOfflineAxis(AxisMode.Manual, pair.Saved.VendorId, pair.Saved.ProductCode, pair.Saved.RevisionNumber, pair.Saved.SerialNumber, pair.Saved.Name, pair.Saved.Simulation, pair.Saved.CustomName, null) :
                    _modulesAdder.AddOfflineIO(pair.Saved.VendorId, pair.Saved.ProductCode, pair.Saved.RevisionNumber, pair.Saved.SerialNumber, pair.Saved.Name, false, pair.Saved.CustomName);

                // 在这里设置为临时的序号，是为了避免在批量添加时，中间序号暂时重复，在批量添加完成之后，重新设置每个轴的序号
                axis.ModuleConfig.Index.SetConfigAndInput(TEMP_INDEX);
            }
            else
            {
                // Existing slaves are looked up by OriginalIndex. SingleOrDefault returns null
                // when nothing matches and throws when more than one module matches.
                axis = slaves.SingleOrDefault(a => a.Index == pair.Saved.OriginalIndex);
            }

            return axis;
        }

        private static void CopyDataFromFound(BusPair pair, IModuleConfig config)
        {
            // copy data from found slave
            config.VendorId.SetConfigAndInput(pair.Found.VendorId);
            config.ProductCode.SetConfigAndInput(pair.Found.ProductCode);
            config.RevisionNumber.SetConfigAndInput(pair.Found.RevisionNumber);
            config.SerialNumber.SetConfigAndInput(pair.Found.SerialNumber);
            config.AliasAddress.SetConfigAndInput(pair.Found.AliasAddress);
            config.ExplicitId.SetConfigAndInput(pair.Found.ExplicitId);
            config.Name.SetConfigAndInput(pair.Found.Name);

            // For axes, the numerator comes from the scanned slave only when CopyNumerator is set,
            // and the denominator always comes from the saved slave. The cast throws if the pair
            // is not a BusAxisPair.
            if (config.ModuleType == RennoLix.KINGSTAR.Base.ModuleType.Axis)
            {
                var axPair = (BusAxisPair)pair;
                var axCfg = (IAxisConfig)config;

                axCfg.Unit.Numerator.SetConfigAndInput(axPair.CopyNumerator ? axPair.Found.Numerator : axPair.Saved.Numerator);
                axCfg.Unit.Denominator.SetConfigAndInput(axPair.Saved.Denominator);
            }

            if (config.ModuleType == RennoLix.KINGSTAR.Base.ModuleType.IO)
            {
                // 找到的 slave 的数据较小，不复制长度过来
                var ioCfg = (IModuleIoConfig)config;
                // Each length keeps the larger of the configured value and the scanned one. For
                // example, configured 64 and scanned 32 keeps 64, while scanned 128 would raise it
                // to 128.
                ioCfg.InputLength.SetConfigAndInput(System.Math.Max(ioCfg.InputLength.ConfigValue, pair.Found.InputLengthInBit));
                ioCfg.OutputLength.SetConfigAndInput(System.Math.Max(ioCfg.OutputLength.ConfigValue, pair.Found.OutputLengthInBit));
            }
        }
    }
}
