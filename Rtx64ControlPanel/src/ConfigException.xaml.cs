/*
 * Shows and edits the exception-handling settings held in RoutedCommands.ConfigSubsystem. On load
 * it registers the page, sets its help topic, draws the radio buttons from the stored settings and
 * sets which controls are enabled. Each radio or checkbox handler runs a RoutedCommand only when
 * the stored value differs from the choice, then calls UpdateGUI. UpdateGUI re-reads the settings
 * and redraws the checks, so the buttons always show what the commands actually stored.
 */
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ServiceProcess;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Rtx64ControlPanel
{
  /// <summary>
  /// Interaction logic for ConfigException.xaml
  /// </summary>
  public partial class ConfigException : System.Windows.Controls.Page
  {
  public ConfigException()
  {
  this.InitializeComponent();
}
  private void ConfigExceptionPageLoaded(object sender, RoutedEventArgs e)
  {
  this.SetCurrentPage();
  this.SetHelpTopic(((int)RennoLix.RTX64.Utility.HelpTopic.control_panel_exception).ToString(System.Globalization.CultureInfo.CurrentCulture));
  this.UpdateGUI();
  this.EnableDisableControls();
}

  public void EnableDisableControls()
  {
// All three controls follow one CanExecute result of the stop-at-first-exception command, queued
// on the page's dispatcher rather than run inline.
this.Dispatcher.InvokeAsync(() =>
    {
  this.UseStructuredExceptionHandling.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
  this.ConfigureExceptionRadioStackPanel.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
  this.ConfigureExceptionBehaviorLabel.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
    });
}

  private void UpdateGUI()
  {
  this.UseStructuredExceptionHandling.IsChecked = RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling;
  // A null IsChecked counts as unchecked, so halt stays enabled unless structured handling is
  // definitely on.
  this.HaltSystemandDumpMemory.IsEnabled = !(this.UseStructuredExceptionHandling.IsChecked ?? false);
  // If structured handling is on and ExceptionBehavior is true, halt is disabled, so this falls to
  // the else branch and shows the freeze or terminate choice instead.
  if (this.HaltSystemandDumpMemory.IsEnabled && RoutedCommands.ConfigSubsystem.ExceptionBehavior)
  {
  this.HaltSystemandDumpMemory.IsChecked = true;
  this.FreezeFaultingProcess.IsChecked = false;
  this.TerminiateFaultingProcess.IsChecked = false;
}
else
  {
  this.HaltSystemandDumpMemory.IsChecked = false;
  this.FreezeFaultingProcess.IsChecked = RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException;
  // Terminate is always the negation of freeze, so exactly one of the pair is checked here.
  this.TerminiateFaultingProcess.IsChecked = !this.FreezeFaultingProcess.IsChecked;
}
}

  private void TerminiateFaultingProcessChecked(object sender, RoutedEventArgs e)
  {
  // Choosing terminate first turns off halt behavior if it is set.
  if(RoutedCommands.ConfigSubsystem.ExceptionBehavior)
  {
  RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(false, RoutedCommands.BoundWindow);
}
  // The command runs with true only while the freeze setting is on; if freeze is already off,
  // nothing is sent.
  if (RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException)
  {
  RoutedCommands.TerminateFaultingProcessOnExceptionCmd.Execute(true, RoutedCommands.BoundWindow);
}
  this.UpdateGUI();
}

  private void FreezeFaultingProcessChecked(object sender, RoutedEventArgs e)
  {
  if(RoutedCommands.ConfigSubsystem.ExceptionBehavior)
  {
  RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(false, RoutedCommands.BoundWindow);

}
  // Like the terminate handler: the command runs with false only while freeze is off; otherwise
  // nothing is sent.
  if(!RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException)
  {
  RoutedCommands.TerminateFaultingProcessOnExceptionCmd.Execute(false, RoutedCommands.BoundWindow);
}
  this.UpdateGUI();
}
  private void HaltSystemandDumpMemoryChecked(object sender, RoutedEventArgs e)
  {
  // Skipped when halt behavior is already on, so re-checking sends nothing.
  if(!RoutedCommands.ConfigSubsystem.ExceptionBehavior)
  {
  RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(true, RoutedCommands.BoundWindow);
}
  this.UpdateGUI();
}

  private void UseStructuredExceptionHandlingChecked(object sender, RoutedEventArgs e)
  {
  if(!RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling)
  {
  RoutedCommands.UseStructuredExceptionHandlingCmd.Execute(true, RoutedCommands.BoundWindow);
}
  this.UpdateGUI();
}

  private void UseStructuredExceptionHandlingUnchecked(object sender, RoutedEventArgs e)
  {
  // Only a real change from the stored value runs the command.
  if(RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling)
  {
  RoutedCommands.UseStructuredExceptionHandlingCmd.Execute(false, RoutedCommands.BoundWindow);
}
  this.UpdateGUI();
}
}
}
