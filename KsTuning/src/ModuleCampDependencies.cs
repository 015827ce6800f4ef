/*
 * Holds the module currently being resolved, which is either an axis pair or an IO pair. Each
 * SetDependencies overload nulls the other pair, so Module and ModuleConfig fall back to whichever
 * pair is set. Both overloads return a cleaner whose Dispose calls Clear, so a using block empties
 * the holder when the work ends.
 */
namespace KsTuning {
    using System;

    using RennoLix.KINGSTAR.TuningCore;

    public class ModuleCampDependencies {
        public IAxisModel Axis { get; private set; }
        public IAxisConfig AxisConfig { get; private set; }
        public IIoModel IO { get; private set; }
        public IIoConfig IoConfig { get; private set; }

        /// <summary>
        /// Returns Axis when it is set, otherwise IO cast to IModuleModel, and null when neither is
        /// set.
        /// </summary>
        public IModuleModel Module => Axis ?? (IModuleModel)IO;
        public IModuleConfig ModuleConfig => AxisConfig ?? (IModuleConfig)IoConfig;

        public ModuleCampDependenciesCleaner SetDependencies(
            IAxisModel axis,
            IAxisConfig axisConfig) {
            this.IO = null;
            this.IoConfig = null;
            this.Axis = axis;
            this.AxisConfig = axisConfig;
            return new ModuleCampDependenciesCleaner(this);
        }

        public ModuleCampDependenciesCleaner SetDependencies(
            IIoModel io,
            IIoConfig ioConfig) {
            this.IO = io;
            this.IoConfig = ioConfig;
            this.Axis = null;
            this.AxisConfig = null;
            return new ModuleCampDependenciesCleaner(this);
        }

        public void Clear() {
            this.IO = null;
            this.IoConfig = null;
            this.Axis = null;
            this.AxisConfig = null;
        }
    }

    public sealed class ModuleCampDependenciesCleaner : IDisposable {
        private readonly ModuleCampDependencies _moduleCampDependencies;

        public ModuleCampDependenciesCleaner(ModuleCampDependencies moduleCampDependencies) {
            this._moduleCampDependencies = moduleCampDependencies;
        }

        /// <summary>
        /// Clears whatever pairs are set at the moment of disposal, including ones stored by a
        /// later SetDependencies call.
        /// </summary>
        public void Dispose() {
            this._moduleCampDependencies.Clear();
        }
    }
}
