/*
 * Builds the WPF view for one I/O module. It picks the module by the index that
 * ElementPath.GetItemModelIndex reads from the static LogicLabControlBase.ElementPath, pairs it
 * with a new AfIoVM in an AfIoVMContainer as DataContext, and shows toast messages from the
 * default messenger.
 */
using KsTuning.Controls;
using System.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Interaction logic for AfIoView.xaml
    /// </summary>
    public partial class AfIoView : KUserControl
    {
        public AfIoView()
        {
            this.InitializeComponent();

            AfIoVMContainer dataContext = new AfIoVMContainer();
            var ioCamp = Locator.Modules.IoModules[ElementPath.GetItemModelIndex(LogicLabControlBase.ElementPath)];
            dataContext.ModuleCamp = ioCamp;
            dataContext.AfIoVM = new AfIoVM(ioCamp, Locator.Modules, RennoToLocator.AlFramework, RennoToLocator.IoVarFactory);
            this.DataContext = dataContext;
            // Every ToastMessage sent through Messenger.Default is shown in toastMessageView for
            // its own duration.
            Messenger.Default.Register<ToastMessage>(this, (msg) => { this.toastMessageView.ShowToastMessage(msg.Message, msg.MessageDuration); });
        }
    }

    /// <summary>
    /// Holds the module and its view model side by side so the XAML can bind to both from one
    /// DataContext.
    /// </summary>
    public class AfIoVMContainer
    {
        public IModuleCamp ModuleCamp { get; set; }
        public AfIoVM AfIoVM { get; set; }
    }
}
