/*
 * Forwards WPF visibility and DataContext changes to a ValidatableViewModel as OnVisible and
 * awaited OnHidden calls. preContext remembers the last view model, so a swap while visible can
 * hide the old model before showing the new one. Both handlers return at once in design mode. The
 * constructor also replaces the validation error template with an empty ControlTemplate.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.TuningCore;
using System;
using System.Windows;
using System.Windows.Controls;

namespace KsTuning.Controls
{
    /// <summary>
    /// Base control that tells its ValidatableViewModel view model when it is shown or hidden,
    /// and hands over those calls when the DataContext is swapped while visible.
    /// </summary>
    public class KUserControl : UserControl
    {
        /// <summary>
        /// Last DataContext seen as a ValidatableViewModel, or null, kept because DataContext
        /// already points at the new model when the change event fires.
        /// </summary>
        private ValidatableViewModel preContext;

        public KUserControl()
        {
            this.IsVisibleChanged += KUserControl_IsVisibleChanged;
            this.DataContextChanged += KUserControl_DataContextChanged;
            // An empty template stops WPF drawing its default error adorner around this control.
            Validation.SetErrorTemplate(this, new ControlTemplate());
        }

        public ValidatableViewModel ViewModel
        {
            get
            {
                // Null when the DataContext is not a ValidatableViewModel, so every caller checks
                // it first.
                return DataContext as ValidatableViewModel;
            }
        }

        /// <summary>
        /// As an event handler this is async void, so WPF does not wait for OnHidden to finish.
        /// </summary>
        private async void KUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModelBase.IsInDesignModeStatic) { return; }

            if (null != this.ViewModel)
            {
                if (true == this.IsVisible)
                {
                    this.ViewModel.OnVisible();
                }
                else
                {
                    if (null != this.ViewModel)
                    {
                        await this.ViewModel.OnHidden();
                    }
                }
            }
        }

        private async void KUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (GalaSoft.MvvmLight.ViewModelBase.IsInDesignModeStatic) { return; }

            // While hidden no hand-over is needed, because the next IsVisible change calls
            // OnVisible on whatever model is current then.
            if (true == IsVisible)
            {
                if (null != this.preContext)
                {
                    await this.preContext.OnHidden();
                }

                if (null != this.ViewModel)
                {
                    this.ViewModel.OnVisible();
                }
            }

            // Set after the calls so the old model is still reachable during OnHidden; a context
            // of another type stores null.
            this.preContext = this.DataContext as ValidatableViewModel;
        }
    }
}
