/*
 * Shows the destination dialog modally over the main window and maps its outcome to a destination:
 * Cancel unless it returned true, otherwise UserDB or NewDB from IsAddingToUserDB.
 */
using System.Windows;
using ESIBase;

namespace ESIImport
{
   public class AddDeviceDestinationDialogService : IAddDeviceDestinationDialogService
   {

      #region IAddDeviceDestinationDialogService Members

      public AddDeviceDestination AskAddDeviceDestination()
      {
         var sel = new AddDeviceDestinationDialog();
         sel.Owner = Application.Current.MainWindow;
         bool? result = sel.ShowDialog();

         // A null result counts as cancel, like false.
         if (result != true)
         {
            return AddDeviceDestination.Cancel;
         }

         if (sel.IsAddingToUserDB == false)
         {
            return AddDeviceDestination.NewDB;
         }

         return AddDeviceDestination.UserDB;
      }

      #endregion
   }
}
