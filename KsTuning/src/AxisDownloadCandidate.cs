using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Windows;
using System.Windows.Threading;
using KsLanguage;
using MvvmValidation;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.Class;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    /// <summary>
    /// Class that contains info about the axis that can be downloaded.
    /// </summary>
    /// <seealso cref="RennoLix.KINGSTAR.AppCore.PropertyChangedBase" />
    public class AxisDownloadCandidate : PropertyChangedBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AxisDownloadCandidate"/> class.
        /// </summary>
        /// <param name="axis">The axis.</param>
        public AxisDownloadCandidate(AxisCamp axis)
        {
            // Index and CustomName are read once here and cannot change afterwards; later config
            // changes are not reflected. A null axis throws.
            Index = axis.AxisConfig.IndexConfigVal;
            CustomName = axis.AxisConfig.CustomNameConfigVal;
            Axis = axis;
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return __isSelected; }
            set
            {
                if (__isSelected == value) return;
                __isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        /// <summary>
        /// Candidates start selected, so every axis is included unless it is deselected.
        /// </summary>
        private bool __isSelected = true;


        /// <summary>
        /// Gets the axis index.
        /// </summary>
        public int Index { get; }


        /// <summary>
        /// Gets the custom name.
        /// </summary>
        public string CustomName { get; }


        /// <summary>
        /// Gets the axis.
        /// </summary>
        public AxisCamp Axis { get; }
    }
}
