/*
 * Shows and closes a progress dialog; subscribers learn of an abort through OnAborted.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace KsTuning
{
  public interface ITuningProgressDialogService
  {
    void Show();

    void Close();

    event EventHandler OnAborted;
  }
}
