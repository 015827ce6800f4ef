/*
 * Expanded-section name: bindable current value, write-only default, and explicit setter method.
 */
using RennoLix.KINGSTAR.TuningCore;
using System.Runtime.CompilerServices;

namespace KsTuning
{
  public interface IExpanderVM
  {
    string CurrentExpandedForXamlBinding { get; set; }
    string DefaultExpandedItem { set; }
    void SetCurrentExpanded(string value);
  }
}
