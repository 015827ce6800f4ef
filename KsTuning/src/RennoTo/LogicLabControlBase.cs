/*
 * Hosts a WPF user control inside a COM-visible WinForms control driven by the host application.
 * The constructor creates a fill-docked ElementHost, a subclass places it with SetWpfElementHost,
 * Init initializes the shared framework and copies service references from the static locators,
 * and SetData records the current tree element path and attaches a new child from
 * GetNewWpfUserControl. Event and method calls then reach that child by reflection, and OnClose
 * disposes the control. Init must precede SetData. The constructor and every method but
 * ResolveDependencies show, log and rethrow any exception.
 */
using RennoLix.KINGSTAR.AppCore;
using log4net;
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using RennoLix.KINGSTAR.TuningCore;
using SimpleInjector;
using KsTuning.RennoTo;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// Abstract: subclasses supply the WPF content through GetNewWpfUserControl.
    /// </summary>
    [ComVisible(true)]
    public abstract class LogicLabControlBase : System.Windows.Forms.UserControl
    {
        // Provides the host element for the WPF UserControl
        private readonly System.Windows.Forms.Integration.ElementHost _ctrlHost;

        /// <summary>
        /// Static, so every instance shares it; each SetData on any instance overwrites it.
        /// </summary>
        public static string ElementPath;

        /// <summary>
        /// Under unit testing it returns early, leaving _ctrlHost null.
        /// </summary>
        protected LogicLabControlBase()
        {
            if (KDebugger.IsUnitTesting)
                return;
            try
            {
                _ctrlHost = new ElementHost
                {
                    Dock = System.Windows.Forms.DockStyle.Fill
                };
            }
            catch (Exception err)
            {
                // MessageBox.Show blocks, so logging waits until the user closes the box; the bare
                // throw keeps the original stack trace. Each catch below repeats this pattern.
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Adds only the empty host to the panel; its WPF child arrives later in SetData.
        /// </summary>
        protected void SetWpfElementHost(System.Windows.Forms.Panel parentPanelOfTheElementHost)
        {
            try { 
            parentPanelOfTheElementHost.Controls.Add(_ctrlHost);
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        protected abstract System.Windows.Controls.UserControl GetNewWpfUserControl();
        private void SetUserControl()
        {
            try { 
            _ctrlHost.Child = GetNewWpfUserControl();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Null before the first SetData, or when the child is not a WPF UserControl, because of
        /// the 'as' cast.
        /// </summary>
        private System.Windows.Controls.UserControl GetUserControl()
        {
            try { 
            return _ctrlHost.Child as System.Windows.Controls.UserControl;
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        // RennoTo will call this member when loading a RennoTo Main Engine extension
        public void Init(object intf)
        {
            try { 
            // The framework must be initialized before ResolveDependencies, because that method
            // reads RennoToLocator.AlFramework.
            RennoToLocator.AlFramework.Initialize(intf);
            ResolveDependencies();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Has no catch of its own; failures surface through Init's catch when called from there.
        /// </summary>
        public void ResolveDependencies()
        {
            AlFramework = RennoToLocator.AlFramework;
            VariableNameValidator = KsTuning.Locator.VariableNameValidator;
            Modules = KsTuning.Locator.Modules;
            ModulesAdder = KsTuning.Locator.SlavesAdder;
            ModulesRemover = KsTuning.Locator.SlavesRemover;
            ModuleUsageChecker = KsTuning.Locator.SlaveUsageChecker;
            CamObjectAdder = KsTuning.Locator.CamObjectAdder;
            CamObjectRepository = KsTuning.Locator.CamObjectRepository;
            StProcessor = KsTuning.RennoTo.RennoToLocator.StProcessor;
        }

        /// <summary>
        /// Null until ResolveDependencies runs; SetData reads it for the element path.
        /// </summary>
        protected AlFramework AlFramework { get; private set; }

        protected IVariableNameValidator VariableNameValidator { get; private set; }

        protected IModules Modules { get; private set; }

        protected IModulesAdder ModulesAdder { get; private set; }

        protected IModulesRemover ModulesRemover { get; private set; }

        protected IModuleUsageChecker ModuleUsageChecker { get; private set; }

        protected ICamObjectAdder CamObjectAdder { get; private set; }

        protected ICamObjectRepository CamObjectRepository { get; private set; }

        /// <summary>
        /// Protected setter, yet each ResolveDependencies call resets it to the locator's value.
        /// </summary>
        protected IStProcessor StProcessor { get; set; }


        // RennoTo will call this member to open your UI
        public void SetData(object data)
        {
            try { 
            ElementPath = AlFramework.HMIGetCurElementPath(RennoLix.KINGSTAR.TuningCore.ElementDef.tree1);
            SetUserControl();
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        // RennoTo will call this member when closing your UI
        public bool OnClose(string winName)
        {
            try { 
            var userCtrl = GetUserControl();
            if (userCtrl != null)
                userCtrl.Focus();
            // Disposed on close, so the instance is done afterwards; true is the only result,
            // failures being rethrown.
            Dispose();
            return true;
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        public object CreateRoutedEvent2JSFuncHandler(object jsfunc)
        {
            try { 
            // InvokeMember with an empty name calls the script object's default member with only
            // the sender; event arguments are dropped, and errors raised then fall outside this
            // try.
            return new System.Windows.RoutedEventHandler((sender, e) => jsfunc.GetType().InvokeMember("", BindingFlags.InvokeMethod, null, jsfunc, new object[] {sender}));
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns false when there is no WPF child, no element named ctrlname, or no public event
        /// named eventname; an empty ctrlname targets the user control itself. Example: ('btnRun',
        /// 'Click', h) finds btnRun via FindName and attaches h to its Click event.
        /// </summary>
        public bool AddCtrlEventHandler(string ctrlname, string eventname, object handler)
        {
            try { 
            System.Windows.Controls.UserControl userCtrl = GetUserControl();
            if (userCtrl == null)
                return false;
            object fe;
            if (string.IsNullOrEmpty(ctrlname))
                fe = userCtrl;
            else
                fe = userCtrl.FindName(ctrlname);
            if (fe == null)
                return false;
            System.Reflection.EventInfo eventInfo = fe.GetType().GetEvent(eventname);
            if (eventInfo == null)
                return false;
            eventInfo.AddEventHandler(fe, (Delegate)handler);
            return true;
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns null without a WPF child, and a void method also yields null; an unknown method
        /// name throws MissingMethodException into the catch.
        /// </summary>
        public object InvokeCtrlMethod(string methodName, params object[] parameters)
        {
            try { 
            var userCtrl = GetUserControl();
            if (userCtrl == null)
                return null;
            return (object)userCtrl.GetType().InvokeMember(methodName, System.Reflection.BindingFlags.InvokeMethod, null, userCtrl, parameters);
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.ToString());
                _logger.Error(err.ToString());
                throw;
            }
        }

        /// <summary>
        /// Named after this class, since GetCurrentMethod runs in its static initializer.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
