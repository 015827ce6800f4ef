/*
 * A filter dialogue's view model: a per-item bool predicate of the shape ICollectionView.Filter
 * takes, a refresh of the UI from the model, and a change event.
 */
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
  public interface IFilterDialogueVM
  {
    bool FilterCallback(object item);
    void UpdateUiByModel();

    event EventHandler<EventArgs> FilterConditionChanged;
  }
}
