/*
 * Drives the task manager's main WPF window. It publishes per-core text values (CPU, processors,
 * threads and handles for core indices 0 to 63) through INotifyPropertyChanged, feeds the selected
 * core's CPU value into a graph, and hosts the handlers for the process grid, the scheduled-task
 * grid and the menu commands. The constructor checks local-memory settings, validates the saved
 * column numbers, probes subsystem permissions and takes a named mutex, and it ends the process
 * when the memory, permission or mutex check fails. The Loaded handler queues dispatcher work that
 * restores the saved sort, creates the TaskListManager and points both grids at its collections,
 * so every handler that touches TaskListManager depends on that work having run. Settings.Default
 * is the shared state: sort order, column widths, refresh rate and column visibility are written
 * there and saved when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.Control;
using Logging;
using Microsoft.Win32;
using RTX64TaskManager.Properties;
using Trace = Logging.Trace;
using Subsystem = RennoLix.RTX64.Config.Subsystem;

namespace RTX64TaskManager
{

    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Bindable Properties

        /// <summary>
        /// Backing text for core 0's CPU reading. Every CoreNCpu field starts as "0 %", so a label
        /// bound to a core that has not been updated yet shows zero rather than an empty string.
        /// </summary>
        private string _core0Cpu = "0 %";
        /// <summary>
        /// The property name is also the binding path used by CpuListBox_OnLoaded and SetBindings,
        /// and OnNotifyPropertyChanged looks it up by reflection. Renaming it without changing
        /// those strings leaves the labels blank and the graph frozen, with no compile error.
        /// </summary>
        public string Core0Cpu
        {
            get { return _core0Cpu; }
            // The setter has no equality check, so every assignment raises PropertyChanged and
            // re-runs the graph update in OnNotifyPropertyChanged, even when the text has not
            // changed.
            set { _core0Cpu = value; OnNotifyPropertyChanged("Core0Cpu"); }
        }

        /// <summary>
        /// Same pattern as Core0Cpu, for core index 1. Neither the field nor the property validates
        /// the text; whatever string is assigned is what the bound label shows.
        /// </summary>
        private string _core1Cpu = "0 %";
        public string Core1Cpu
        {
            get { return _core1Cpu; }
            // OnNotifyPropertyChanged cuts this name to "1Cpu" and then to "1", so the graph takes
            // this value only while CpuListBox has index 1 selected.
            set { _core1Cpu = value; OnNotifyPropertyChanged("Core1Cpu");}
        }

        /// <summary>
        /// Cores 2 through 63 repeat the same backing-field-plus-notifying-setter shape in expanded
        /// form. Their behaviour is identical to cores 0 and 1.
        /// </summary>
        private string _core2Cpu = "0 %";
        public string Core2Cpu
        {
            get { return _core2Cpu; }
            set
            {
                // The value is stored as display text, not as a number. The graph path strips "%"
                // and parses the rest with the current culture, so text written with a different
                // decimal separator can parse to a different number or to 0.
                _core2Cpu = value;
                // The property name is raised as a string literal rather than with nameof. A
                // renamed property would keep raising the old name, and the binding and the graph
                // would both stop following it.
                OnNotifyPropertyChanged("Core2Cpu");
            }
        }
        /// <summary>
        /// Core index 3. Values reach this property from whatever code samples CPU load; the window
        /// itself only reads it back through bindings and reflection.
        /// </summary>
        private string _core3Cpu = "0 %";
        public string Core3Cpu
        {
            get { return _core3Cpu; }
            set
            {
                _core3Cpu = value;
                // When this setter runs on a thread other than the UI thread, WPF still marshals
                // the scalar property change to the bound label. The graph update in
                // OnNotifyPropertyChanged, however, blocks the setting thread in Dispatcher.Invoke
                // until the UI thread has run it.
                OnNotifyPropertyChanged("Core3Cpu");
            }
        }
        /// <summary>
        /// N in these names is the CpuListBox position, not a hardware index within a group.
        /// Windows processors come first, then the subsystem's processors. With 4 Windows
        /// processors, Core4Cpu is the first subsystem core.
        /// </summary>
        private string _core4Cpu = "0 %";
        public string Core4Cpu
        {
            get { return _core4Cpu; }
            set
            {
                _core4Cpu = value;
                OnNotifyPropertyChanged("Core4Cpu");
            }
        }
        /// <summary>
        /// Core index 5. A label bound to this name exists only when the Windows and subsystem
        /// processor counts together exceed 5; otherwise the value is kept but nothing displays it.
        /// </summary>
        private string _core5Cpu = "0 %";
        public string Core5Cpu
        {
            get { return _core5Cpu; }
            set
            {
                _core5Cpu = value;
                OnNotifyPropertyChanged("Core5Cpu");
            }
        }
        /// <summary>
        /// Core index 6. Its default "0 %" is what OnNotifyPropertyChanged would parse as 0 for the
        /// graph if it were raised before any real update.
        /// </summary>
        private string _core6Cpu = "0 %";
        public string Core6Cpu
        {
            get { return _core6Cpu; }
            set
            {
                _core6Cpu = value;
                OnNotifyPropertyChanged("Core6Cpu");
            }
        }
        /// <summary>
        /// Core index 7. As with every CoreNCpu property, the graph value is clamped to 0..100
        /// after parsing, so text such as "120 %" draws at 100 while the label still shows "120 %".
        /// </summary>
        private string _core7Cpu = "0 %";
        public string Core7Cpu
        {
            get { return _core7Cpu; }
            set
            {
                _core7Cpu = value;
                OnNotifyPropertyChanged("Core7Cpu");
            }
        }
        /// <summary>
        /// Core index 8. The name still starts with "core" and ends with "cpu" after lower-casing,
        /// which is the test OnNotifyPropertyChanged uses to decide whether to touch the graph.
        /// </summary>
        private string _core8Cpu = "0 %";
        public string Core8Cpu
        {
            get { return _core8Cpu; }
            set
            {
                _core8Cpu = value;
                OnNotifyPropertyChanged("Core8Cpu");
            }
        }
        private string _core9Cpu = "0 %";
        public string Core9Cpu
        {
            get { return _core9Cpu; }
            set
            {
                _core9Cpu = value;
                OnNotifyPropertyChanged("Core9Cpu");
            }
        }
        /// <summary>
        /// Two-digit core index. OnNotifyPropertyChanged removes "Core", leaving "10Cpu", then
        /// drops the last three characters, leaving "10", which parses to 10 and is compared with
        /// CpuListBox.SelectedIndex.
        /// </summary>
        private string _core10Cpu = "0 %";
        public string Core10Cpu
        {
            get { return _core10Cpu; }
            set
            {
                _core10Cpu = value;
                OnNotifyPropertyChanged("Core10Cpu");
            }
        }
        /// <summary>
        /// Core index 11. Only the single selected core drives CpuGraphElement; the small per-item
        /// graphs in the list box take their data from TaskListManager.Buckets, not from these
        /// strings.
        /// </summary>
        private string _core11Cpu = "0 %";
        public string Core11Cpu
        {
            get { return _core11Cpu; }
            set
            {
                _core11Cpu = value;
                OnNotifyPropertyChanged("Core11Cpu");
            }
        }
        private string _core12Cpu = "0 %";
        public string Core12Cpu
        {
            get { return _core12Cpu; }
            set
            {
                _core12Cpu = value;
                OnNotifyPropertyChanged("Core12Cpu");
            }
        }
        private string _core13Cpu = "0 %";
        public string Core13Cpu
        {
            get { return _core13Cpu; }
            set
            {
                _core13Cpu = value;
                OnNotifyPropertyChanged("Core13Cpu");
            }
        }
        private string _core14Cpu = "0 %";
        public string Core14Cpu
        {
            get { return _core14Cpu; }
            set
            {
                _core14Cpu = value;
                OnNotifyPropertyChanged("Core14Cpu");
            }
        }
        /// <summary>
        /// Core index 15. Setting it while core 15 is selected both refreshes the
        /// CpuUtilizationLable binding and pushes the parsed value into CpuGraphElement.TabulaData.
        /// </summary>
        private string _core15Cpu = "0 %";
        public string Core15Cpu
        {
            get { return _core15Cpu; }
            set
            {
                _core15Cpu = value;
                OnNotifyPropertyChanged("Core15Cpu");
            }
        }
        private string _core16Cpu = "0 %";
        public string Core16Cpu
        {
            get { return _core16Cpu; }
            set
            {
                _core16Cpu = value;
                OnNotifyPropertyChanged("Core16Cpu");
            }
        }
        private string _core17Cpu = "0 %";
        public string Core17Cpu
        {
            get { return _core17Cpu; }
            set
            {
                _core17Cpu = value;
                OnNotifyPropertyChanged("Core17Cpu");
            }
        }
        private string _core18Cpu = "0 %";
        public string Core18Cpu
        {
            get { return _core18Cpu; }
            set
            {
                _core18Cpu = value;
                OnNotifyPropertyChanged("Core18Cpu");
            }
        }
        /// <summary>
        /// Core index 19. Like all of these properties, it is public, so it can be written from
        /// outside the window and its PropertyChanged event can be observed there.
        /// </summary>
        private string _core19Cpu = "0 %";
        public string Core19Cpu
        {
            get { return _core19Cpu; }
            set
            {
                _core19Cpu = value;
                OnNotifyPropertyChanged("Core19Cpu");
            }
        }
        private string _core20Cpu = "0 %";
        public string Core20Cpu
        {
            get { return _core20Cpu; }
            set
            {
                _core20Cpu = value;
                OnNotifyPropertyChanged("Core20Cpu");
            }
        }
        private string _core21Cpu = "0 %";
        public string Core21Cpu
        {
            get { return _core21Cpu; }
            set
            {
                _core21Cpu = value;
                OnNotifyPropertyChanged("Core21Cpu");
            }
        }
        private string _core22Cpu = "0 %";
        public string Core22Cpu
        {
            get { return _core22Cpu; }
            set
            {
                _core22Cpu = value;
                OnNotifyPropertyChanged("Core22Cpu");
            }
        }
        /// <summary>
        /// Core index 23. There is no per-core storage other than this string field; the numeric
        /// history for the graphs lives in TaskListManager.Buckets.
        /// </summary>
        private string _core23Cpu = "0 %";
        public string Core23Cpu
        {
            get { return _core23Cpu; }
            set
            {
                _core23Cpu = value;
                OnNotifyPropertyChanged("Core23Cpu");
            }
        }
        private string _core24Cpu = "0 %";
        public string Core24Cpu
        {
            get { return _core24Cpu; }
            set
            {
                _core24Cpu = value;
                OnNotifyPropertyChanged("Core24Cpu");
            }
        }
        private string _core25Cpu = "0 %";
        public string Core25Cpu
        {
            get { return _core25Cpu; }
            set
            {
                _core25Cpu = value;
                OnNotifyPropertyChanged("Core25Cpu");
            }
        }
        private string _core26Cpu = "0 %";
        public string Core26Cpu
        {
            get { return _core26Cpu; }
            set
            {
                _core26Cpu = value;
                OnNotifyPropertyChanged("Core26Cpu");
            }
        }
        /// <summary>
        /// Core index 27. The "0 %" default includes a space before the percent sign. After "%" is
        /// stripped, the parser sees a trailing space, which double.TryParse accepts under its
        /// default number style.
        /// </summary>
        private string _core27Cpu = "0 %";
        public string Core27Cpu
        {
            get { return _core27Cpu; }
            set
            {
                _core27Cpu = value;
                OnNotifyPropertyChanged("Core27Cpu");
            }
        }
        private string _core28Cpu = "0 %";
        public string Core28Cpu
        {
            get { return _core28Cpu; }
            set
            {
                _core28Cpu = value;
                OnNotifyPropertyChanged("Core28Cpu");
            }
        }
        private string _core29Cpu = "0 %";
        public string Core29Cpu
        {
            get { return _core29Cpu; }
            set
            {
                _core29Cpu = value;
                OnNotifyPropertyChanged("Core29Cpu");
            }
        }
        private string _core30Cpu = "0 %";
        public string Core30Cpu
        {
            get { return _core30Cpu; }
            set
            {
                _core30Cpu = value;
                OnNotifyPropertyChanged("Core30Cpu");
            }
        }
        /// <summary>
        /// Core index 31. Bindings created in code use BindingMode.OneWay, so nothing in the window
        /// writes back into this property from a label.
        /// </summary>
        private string _core31Cpu = "0 %";
        public string Core31Cpu
        {
            get { return _core31Cpu; }
            set
            {
                _core31Cpu = value;
                OnNotifyPropertyChanged("Core31Cpu");
            }
        }
        private string _core32Cpu = "0 %";
        public string Core32Cpu
        {
            get { return _core32Cpu; }
            set
            {
                _core32Cpu = value;
                OnNotifyPropertyChanged("Core32Cpu");
            }
        }
        private string _core33Cpu = "0 %";
        public string Core33Cpu
        {
            get { return _core33Cpu; }
            set
            {
                _core33Cpu = value;
                OnNotifyPropertyChanged("Core33Cpu");
            }
        }
        private string _core34Cpu = "0 %";
        public string Core34Cpu
        {
            get { return _core34Cpu; }
            set
            {
                _core34Cpu = value;
                OnNotifyPropertyChanged("Core34Cpu");
            }
        }
        /// <summary>
        /// Core index 35. A machine needs at least 36 listed processors across both groups before a
        /// list-box item binds to this name.
        /// </summary>
        private string _core35Cpu = "0 %";
        public string Core35Cpu
        {
            get { return _core35Cpu; }
            set
            {
                _core35Cpu = value;
                OnNotifyPropertyChanged("Core35Cpu");
            }
        }
        private string _core36Cpu = "0 %";
        public string Core36Cpu
        {
            get { return _core36Cpu; }
            set
            {
                _core36Cpu = value;
                OnNotifyPropertyChanged("Core36Cpu");
            }
        }
        private string _core37Cpu = "0 %";
        public string Core37Cpu
        {
            get { return _core37Cpu; }
            set
            {
                _core37Cpu = value;
                OnNotifyPropertyChanged("Core37Cpu");
            }
        }
        private string _core38Cpu = "0 %";
        public string Core38Cpu
        {
            get { return _core38Cpu; }
            set
            {
                _core38Cpu = value;
                OnNotifyPropertyChanged("Core38Cpu");
            }
        }
        private string _core39Cpu = "0 %";
        public string Core39Cpu
        {
            get { return _core39Cpu; }
            set
            {
                _core39Cpu = value;
                OnNotifyPropertyChanged("Core39Cpu");
            }
        }

        /// <summary>
        /// Core index 40. From here to 63 the properties exist only so that larger machines have a
        /// name to bind to; smaller machines leave them at their defaults.
        /// </summary>
        private string _core40Cpu = "0 %";
        public string Core40Cpu
        {
            get { return _core40Cpu; }
            set
            {
                _core40Cpu = value;
                OnNotifyPropertyChanged("Core40Cpu");
            }
        }
        private string _core41Cpu = "0 %";
        public string Core41Cpu
        {
            get { return _core41Cpu; }
            set
            {
                _core41Cpu = value;
                OnNotifyPropertyChanged("Core41Cpu");
            }
        }
        private string _core42Cpu = "0 %";
        public string Core42Cpu
        {
            get { return _core42Cpu; }
            set
            {
                _core42Cpu = value;
                OnNotifyPropertyChanged("Core42Cpu");
            }
        }
        private string _core43Cpu = "0 %";
        public string Core43Cpu
        {
            get { return _core43Cpu; }
            set
            {
                _core43Cpu = value;
                OnNotifyPropertyChanged("Core43Cpu");
            }
        }
        /// <summary>
        /// Core index 44. Changes to it run through the same reflection path as every CoreNCpu
        /// property: GetType().GetProperty("Core44Cpu") and then GetValue on this window.
        /// </summary>
        private string _core44Cpu = "0 %";
        public string Core44Cpu
        {
            get { return _core44Cpu; }
            set
            {
                _core44Cpu = value;
                OnNotifyPropertyChanged("Core44Cpu");
            }
        }
        private string _core45Cpu = "0 %";
        public string Core45Cpu
        {
            get { return _core45Cpu; }
            set
            {
                _core45Cpu = value;
                OnNotifyPropertyChanged("Core45Cpu");
            }
        }
        private string _core46Cpu = "0 %";
        public string Core46Cpu
        {
            get { return _core46Cpu; }
            set
            {
                _core46Cpu = value;
                OnNotifyPropertyChanged("Core46Cpu");
            }
        }
        private string _core47Cpu = "0 %";
        public string Core47Cpu
        {
            get { return _core47Cpu; }
            set
            {
                _core47Cpu = value;
                OnNotifyPropertyChanged("Core47Cpu");
            }
        }
        private string _core48Cpu = "0 %";
        public string Core48Cpu
        {
            get { return _core48Cpu; }
            set
            {
                _core48Cpu = value;
                OnNotifyPropertyChanged("Core48Cpu");
            }
        }
        private string _core49Cpu = "0 %";
        public string Core49Cpu
        {
            get { return _core49Cpu; }
            set
            {
                _core49Cpu = value;
                OnNotifyPropertyChanged("Core49Cpu");
            }
        }
        /// <summary>
        /// Core index 50. The two-digit parse in OnNotifyPropertyChanged handles it the same way as
        /// index 10: "50Cpu" becomes "50".
        /// </summary>
        private string _core50Cpu = "0 %";
        public string Core50Cpu
        {
            get { return _core50Cpu; }
            set
            {
                _core50Cpu = value;
                OnNotifyPropertyChanged("Core50Cpu");
            }
        }
        private string _core51Cpu = "0 %";
        public string Core51Cpu
        {
            get { return _core51Cpu; }
            set
            {
                _core51Cpu = value;
                OnNotifyPropertyChanged("Core51Cpu");
            }
        }
        private string _core52Cpu = "0 %";
        public string Core52Cpu
        {
            get { return _core52Cpu; }
            set
            {
                _core52Cpu = value;
                OnNotifyPropertyChanged("Core52Cpu");
            }
        }
        private string _core53Cpu = "0 %";
        public string Core53Cpu
        {
            get { return _core53Cpu; }
            set
            {
                _core53Cpu = value;
                OnNotifyPropertyChanged("Core53Cpu");
            }
        }
        private string _core54Cpu = "0 %";
        public string Core54Cpu
        {
            get { return _core54Cpu; }
            set
            {
                _core54Cpu = value;
                OnNotifyPropertyChanged("Core54Cpu");
            }
        }
        private string _core55Cpu = "0 %";
        public string Core55Cpu
        {
            get { return _core55Cpu; }
            set
            {
                _core55Cpu = value;
                OnNotifyPropertyChanged("Core55Cpu");
            }
        }
        /// <summary>
        /// Core index 56. Raising it when CpuListBox has no selection (index -1) never matches, so
        /// the graph is left unchanged.
        /// </summary>
        private string _core56Cpu = "0 %";
        public string Core56Cpu
        {
            get { return _core56Cpu; }
            set
            {
                _core56Cpu = value;
                OnNotifyPropertyChanged("Core56Cpu");
            }
        }
        private string _core57Cpu = "0 %";
        public string Core57Cpu
        {
            get { return _core57Cpu; }
            set
            {
                _core57Cpu = value;
                OnNotifyPropertyChanged("Core57Cpu");
            }
        }
        private string _core58Cpu = "0 %";
        public string Core58Cpu
        {
            get { return _core58Cpu; }
            set
            {
                _core58Cpu = value;
                OnNotifyPropertyChanged("Core58Cpu");
            }
        }
        private string _core59Cpu = "0 %";
        public string Core59Cpu
        {
            get { return _core59Cpu; }
            set
            {
                _core59Cpu = value;
                OnNotifyPropertyChanged("Core59Cpu");
            }
        }
        /// <summary>
        /// Core index 60. If the subsystem reports more processors than these 64 names cover, the
        /// bindings to the extra names find no such property, and WPF leaves those labels without a
        /// value instead of throwing.
        /// </summary>
        private string _core60Cpu = "0 %";
        public string Core60Cpu
        {
            get { return _core60Cpu; }
            set
            {
                _core60Cpu = value;
                OnNotifyPropertyChanged("Core60Cpu");
            }
        }
        private string _core61Cpu = "0 %";
        public string Core61Cpu
        {
            get { return _core61Cpu; }
            set
            {
                _core61Cpu = value;
                OnNotifyPropertyChanged("Core61Cpu");
            }
        }
        private string _core62Cpu = "0 %";
        public string Core62Cpu
        {
            get { return _core62Cpu; }
            set
            {
                _core62Cpu = value;
                OnNotifyPropertyChanged("Core62Cpu");
            }
        }
        /// <summary>
        /// Highest CPU index with a backing property. Indices 64 and above have no property, so
        /// GetProperty in OnNotifyPropertyChanged and the label bindings both find nothing for
        /// them.
        /// </summary>
        private string _core63Cpu = "0 %";
        public string Core63Cpu
        {
            get { return _core63Cpu; }
            set
            {
                _core63Cpu = value;
                OnNotifyPropertyChanged("Core63Cpu");
            }
        }

        /// <summary>
        /// Backing text for the processor count shown for core 0. Processor, thread and handle
        /// fields start as "0" without a percent sign because they hold counts, not loads.
        /// </summary>
        private string _core0Processors = "0";
        /// <summary>
        /// Bound to ProcessorsLable only while core 0 is selected; SetBindings swaps the label's
        /// binding to the newly selected core's Processors property.
        /// </summary>
        public string Core0Processors
        {
            get { return _core0Processors; }
            // Names ending in "Processors" fail the "ends with cpu" test in
            // OnNotifyPropertyChanged, so setting this only notifies bindings and never touches
            // the graph.
            set { _core0Processors = value; OnNotifyPropertyChanged("Core0Processors"); }
        }

        /// <summary>
        /// Same pattern for core index 1. The four per-core families (Cpu, Processors, Threads,
        /// Handles) must keep the same "Core{N}" prefix because SetBindings builds all four paths
        /// from one index.
        /// </summary>
        private string _core1Processors = "0";
        public string Core1Processors
        {
            get { return _core1Processors; }
            set { _core1Processors = value; OnNotifyPropertyChanged("Core1Processors"); }
        }

        /// <summary>
        /// Cores 2 through 63 repeat this shape. None of the Processors setters compare old and new
        /// values, so each write raises a notification.
        /// </summary>
        private string _core2Processors = "0";
        public string Core2Processors
        {
            get { return _core2Processors; }
            set
            {
                _core2Processors = value;
                OnNotifyPropertyChanged("Core2Processors");
            }
        }
        private string _core3Processors = "0";
        public string Core3Processors
        {
            get { return _core3Processors; }
            set
            {
                _core3Processors = value;
                OnNotifyPropertyChanged("Core3Processors");
            }
        }
        private string _core4Processors = "0";
        public string Core4Processors
        {
            get { return _core4Processors; }
            set
            {
                _core4Processors = value;
                OnNotifyPropertyChanged("Core4Processors");
            }
        }
        private string _core5Processors = "0";
        public string Core5Processors
        {
            get { return _core5Processors; }
            set
            {
                _core5Processors = value;
                OnNotifyPropertyChanged("Core5Processors");
            }
        }
        private string _core6Processors = "0";
        public string Core6Processors
        {
            get { return _core6Processors; }
            set
            {
                _core6Processors = value;
                OnNotifyPropertyChanged("Core6Processors");
            }
        }
        private string _core7Processors = "0";
        public string Core7Processors
        {
            get { return _core7Processors; }
            set
            {
                _core7Processors = value;
                OnNotifyPropertyChanged("Core7Processors");
            }
        }
        /// <summary>
        /// Core index 8. The value is plain display text; nothing in the window parses it.
        /// </summary>
        private string _core8Processors = "0";
        public string Core8Processors
        {
            get { return _core8Processors; }
            set
            {
                _core8Processors = value;
                OnNotifyPropertyChanged("Core8Processors");
            }
        }
        private string _core9Processors = "0";
        public string Core9Processors
        {
            get { return _core9Processors; }
            set
            {
                _core9Processors = value;
                OnNotifyPropertyChanged("Core9Processors");
            }
        }
        private string _core10Processors = "0";
        public string Core10Processors
        {
            get { return _core10Processors; }
            set
            {
                _core10Processors = value;
                OnNotifyPropertyChanged("Core10Processors");
            }
        }
        private string _core11Processors = "0";
        public string Core11Processors
        {
            get { return _core11Processors; }
            set
            {
                _core11Processors = value;
                OnNotifyPropertyChanged("Core11Processors");
            }
        }
        private string _core12Processors = "0";
        public string Core12Processors
        {
            get { return _core12Processors; }
            set
            {
                _core12Processors = value;
                OnNotifyPropertyChanged("Core12Processors");
            }
        }
        private string _core13Processors = "0";
        public string Core13Processors
        {
            get { return _core13Processors; }
            set
            {
                _core13Processors = value;
                OnNotifyPropertyChanged("Core13Processors");
            }
        }
        private string _core14Processors = "0";
        public string Core14Processors
        {
            get { return _core14Processors; }
            set
            {
                _core14Processors = value;
                OnNotifyPropertyChanged("Core14Processors");
            }
        }
        private string _core15Processors = "0";
        public string Core15Processors
        {
            get { return _core15Processors; }
            set
            {
                _core15Processors = value;
                OnNotifyPropertyChanged("Core15Processors");
            }
        }
        private string _core16Processors = "0";
        public string Core16Processors
        {
            get { return _core16Processors; }
            set
            {
                _core16Processors = value;
                OnNotifyPropertyChanged("Core16Processors");
            }
        }
        private string _core17Processors = "0";
        public string Core17Processors
        {
            get { return _core17Processors; }
            set
            {
                _core17Processors = value;
                OnNotifyPropertyChanged("Core17Processors");
            }
        }
        private string _core18Processors = "0";
        public string Core18Processors
        {
            get { return _core18Processors; }
            set
            {
                _core18Processors = value;
                OnNotifyPropertyChanged("Core18Processors");
            }
        }
        private string _core19Processors = "0";
        public string Core19Processors
        {
            get { return _core19Processors; }
            set
            {
                _core19Processors = value;
                OnNotifyPropertyChanged("Core19Processors");
            }
        }
        private string _core20Processors = "0";
        public string Core20Processors
        {
            get { return _core20Processors; }
            set
            {
                _core20Processors = value;
                OnNotifyPropertyChanged("Core20Processors");
            }
        }
        private string _core21Processors = "0";
        public string Core21Processors
        {
            get { return _core21Processors; }
            set
            {
                _core21Processors = value;
                OnNotifyPropertyChanged("Core21Processors");
            }
        }
        /// <summary>
        /// Core index 22. The value is shown only through ProcessorsLable, and only while index 22
        /// is selected in CpuListBox.
        /// </summary>
        private string _core22Processors = "0";
        public string Core22Processors
        {
            get { return _core22Processors; }
            set
            {
                _core22Processors = value;
                OnNotifyPropertyChanged("Core22Processors");
            }
        }
        private string _core23Processors = "0";
        public string Core23Processors
        {
            get { return _core23Processors; }
            set
            {
                _core23Processors = value;
                OnNotifyPropertyChanged("Core23Processors");
            }
        }
        private string _core24Processors = "0";
        public string Core24Processors
        {
            get { return _core24Processors; }
            set
            {
                _core24Processors = value;
                OnNotifyPropertyChanged("Core24Processors");
            }
        }
        private string _core25Processors = "0";
        public string Core25Processors
        {
            get { return _core25Processors; }
            set
            {
                _core25Processors = value;
                OnNotifyPropertyChanged("Core25Processors");
            }
        }
        private string _core26Processors = "0";
        public string Core26Processors
        {
            get { return _core26Processors; }
            set
            {
                _core26Processors = value;
                OnNotifyPropertyChanged("Core26Processors");
            }
        }
        private string _core27Processors = "0";
        public string Core27Processors
        {
            get { return _core27Processors; }
            set
            {
                _core27Processors = value;
                OnNotifyPropertyChanged("Core27Processors");
            }
        }
        private string _core28Processors = "0";
        public string Core28Processors
        {
            get { return _core28Processors; }
            set
            {
                _core28Processors = value;
                OnNotifyPropertyChanged("Core28Processors");
            }
        }
        private string _core29Processors = "0";
        public string Core29Processors
        {
            get { return _core29Processors; }
            set
            {
                _core29Processors = value;
                OnNotifyPropertyChanged("Core29Processors");
            }
        }
        private string _core30Processors = "0";
        public string Core30Processors
        {
            get { return _core30Processors; }
            set
            {
                _core30Processors = value;
                OnNotifyPropertyChanged("Core30Processors");
            }
        }
        private string _core31Processors = "0";
        public string Core31Processors
        {
            get { return _core31Processors; }
            set
            {
                _core31Processors = value;
                OnNotifyPropertyChanged("Core31Processors");
            }
        }
        private string _core32Processors = "0";
        public string Core32Processors
        {
            get { return _core32Processors; }
            set
            {
                _core32Processors = value;
                OnNotifyPropertyChanged("Core32Processors");
            }
        }
        private string _core33Processors = "0";
        public string Core33Processors
        {
            get { return _core33Processors; }
            set
            {
                _core33Processors = value;
                OnNotifyPropertyChanged("Core33Processors");
            }
        }
        private string _core34Processors = "0";
        public string Core34Processors
        {
            get { return _core34Processors; }
            set
            {
                _core34Processors = value;
                OnNotifyPropertyChanged("Core34Processors");
            }
        }
        private string _core35Processors = "0";
        public string Core35Processors
        {
            get { return _core35Processors; }
            set
            {
                _core35Processors = value;
                OnNotifyPropertyChanged("Core35Processors");
            }
        }
        /// <summary>
        /// Core index 36. Like the CPU properties, this exists for every index up to 63 regardless
        /// of how many processors the machine has.
        /// </summary>
        private string _core36Processors = "0";
        public string Core36Processors
        {
            get { return _core36Processors; }
            set
            {
                _core36Processors = value;
                OnNotifyPropertyChanged("Core36Processors");
            }
        }
        private string _core37Processors = "0";
        public string Core37Processors
        {
            get { return _core37Processors; }
            set
            {
                _core37Processors = value;
                OnNotifyPropertyChanged("Core37Processors");
            }
        }
        private string _core38Processors = "0";
        public string Core38Processors
        {
            get { return _core38Processors; }
            set
            {
                _core38Processors = value;
                OnNotifyPropertyChanged("Core38Processors");
            }
        }
        private string _core39Processors = "0";
        public string Core39Processors
        {
            get { return _core39Processors; }
            set
            {
                _core39Processors = value;
                OnNotifyPropertyChanged("Core39Processors");
            }
        }
        private string _core40Processors = "0";
        public string Core40Processors
        {
            get { return _core40Processors; }
            set
            {
                _core40Processors = value;
                OnNotifyPropertyChanged("Core40Processors");
            }
        }
        private string _core41Processors = "0";
        public string Core41Processors
        {
            get { return _core41Processors; }
            set
            {
                _core41Processors = value;
                OnNotifyPropertyChanged("Core41Processors");
            }
        }
        private string _core42Processors = "0";
        public string Core42Processors
        {
            get { return _core42Processors; }
            set
            {
                _core42Processors = value;
                OnNotifyPropertyChanged("Core42Processors");
            }
        }
        private string _core43Processors = "0";
        public string Core43Processors
        {
            get { return _core43Processors; }
            set
            {
                _core43Processors = value;
                OnNotifyPropertyChanged("Core43Processors");
            }
        }
        private string _core44Processors = "0";
        public string Core44Processors
        {
            get { return _core44Processors; }
            set
            {
                _core44Processors = value;
                OnNotifyPropertyChanged("Core44Processors");
            }
        }
        private string _core45Processors = "0";
        public string Core45Processors
        {
            get { return _core45Processors; }
            set
            {
                _core45Processors = value;
                OnNotifyPropertyChanged("Core45Processors");
            }
        }
        private string _core46Processors = "0";
        public string Core46Processors
        {
            get { return _core46Processors; }
            set
            {
                _core46Processors = value;
                OnNotifyPropertyChanged("Core46Processors");
            }
        }
        private string _core47Processors = "0";
        public string Core47Processors
        {
            get { return _core47Processors; }
            set
            {
                _core47Processors = value;
                OnNotifyPropertyChanged("Core47Processors");
            }
        }
        private string _core48Processors = "0";
        public string Core48Processors
        {
            get { return _core48Processors; }
            set
            {
                _core48Processors = value;
                OnNotifyPropertyChanged("Core48Processors");
            }
        }
        private string _core49Processors = "0";
        public string Core49Processors
        {
            get { return _core49Processors; }
            set
            {
                _core49Processors = value;
                OnNotifyPropertyChanged("Core49Processors");
            }
        }
        /// <summary>
        /// Core index 50. A SetBindings call with index 50 binds ProcessorsLable to this property
        /// by the string "Core50Processors".
        /// </summary>
        private string _core50Processors = "0";
        public string Core50Processors
        {
            get { return _core50Processors; }
            set
            {
                _core50Processors = value;
                OnNotifyPropertyChanged("Core50Processors");
            }
        }
        private string _core51Processors = "0";
        public string Core51Processors
        {
            get { return _core51Processors; }
            set
            {
                _core51Processors = value;
                OnNotifyPropertyChanged("Core51Processors");
            }
        }
        private string _core52Processors = "0";
        public string Core52Processors
        {
            get { return _core52Processors; }
            set
            {
                _core52Processors = value;
                OnNotifyPropertyChanged("Core52Processors");
            }
        }
        private string _core53Processors = "0";
        public string Core53Processors
        {
            get { return _core53Processors; }
            set
            {
                _core53Processors = value;
                OnNotifyPropertyChanged("Core53Processors");
            }
        }
        private string _core54Processors = "0";
        public string Core54Processors
        {
            get { return _core54Processors; }
            set
            {
                _core54Processors = value;
                OnNotifyPropertyChanged("Core54Processors");
            }
        }
        private string _core55Processors = "0";
        public string Core55Processors
        {
            get { return _core55Processors; }
            set
            {
                _core55Processors = value;
                OnNotifyPropertyChanged("Core55Processors");
            }
        }
        private string _core56Processors = "0";
        public string Core56Processors
        {
            get { return _core56Processors; }
            set
            {
                _core56Processors = value;
                OnNotifyPropertyChanged("Core56Processors");
            }
        }
        private string _core57Processors = "0";
        public string Core57Processors
        {
            get { return _core57Processors; }
            set
            {
                _core57Processors = value;
                OnNotifyPropertyChanged("Core57Processors");
            }
        }
        private string _core58Processors = "0";
        public string Core58Processors
        {
            get { return _core58Processors; }
            set
            {
                _core58Processors = value;
                OnNotifyPropertyChanged("Core58Processors");
            }
        }
        private string _core59Processors = "0";
        public string Core59Processors
        {
            get { return _core59Processors; }
            set
            {
                _core59Processors = value;
                OnNotifyPropertyChanged("Core59Processors");
            }
        }
        private string _core60Processors = "0";
        public string Core60Processors
        {
            get { return _core60Processors; }
            set
            {
                _core60Processors = value;
                OnNotifyPropertyChanged("Core60Processors");
            }
        }
        private string _core61Processors = "0";
        public string Core61Processors
        {
            get { return _core61Processors; }
            set
            {
                _core61Processors = value;
                OnNotifyPropertyChanged("Core61Processors");
            }
        }
        private string _core62Processors = "0";
        public string Core62Processors
        {
            get { return _core62Processors; }
            set
            {
                _core62Processors = value;
                OnNotifyPropertyChanged("Core62Processors");
            }
        }
        /// <summary>
        /// Highest Processors index with a backing property; SetBindings with an index of 64 or
        /// more would name a missing property.
        /// </summary>
        private string _core63Processors = "0";
        public string Core63Processors
        {
            get { return _core63Processors; }
            set
            {
                _core63Processors = value;
                OnNotifyPropertyChanged("Core63Processors");
            }
        }

        /// <summary>
        /// Backing text for the thread count shown for core 0. The Threads family has the same
        /// 0..63 range as the other per-core families.
        /// </summary>
        private string _core0Threads = "0";
        /// <summary>
        /// Bound to ThreadsLable only while core 0 is selected; otherwise its changes notify no
        /// visible element in this window.
        /// </summary>
        public string Core0Threads
        {
            get { return _core0Threads; }
            // Raises by literal name. "Core0Threads" does not end with "cpu", so
            // OnNotifyPropertyChanged only raises PropertyChanged and skips the graph branch.
            set { _core0Threads = value; OnNotifyPropertyChanged("Core0Threads"); }
        }

        /// <summary>
        /// Thread count for core index 1, following the same pattern as Core0Threads.
        /// </summary>
        private string _core1Threads = "0";
        public string Core1Threads
        {
            get { return _core1Threads; }
            set { _core1Threads = value; OnNotifyPropertyChanged("Core1Threads"); }
        }

        /// <summary>
        /// Cores 2 through 63 use the expanded setter form with the same two steps: store the
        /// value, then raise the change by name.
        /// </summary>
        private string _core2Threads = "0";
        public string Core2Threads
        {
            get { return _core2Threads; }
            set
            {
                _core2Threads = value;
                OnNotifyPropertyChanged("Core2Threads");
            }
        }
        private string _core3Threads = "0";
        public string Core3Threads
        {
            get { return _core3Threads; }
            set
            {
                _core3Threads = value;
                OnNotifyPropertyChanged("Core3Threads");
            }
        }
        private string _core4Threads = "0";
        public string Core4Threads
        {
            get { return _core4Threads; }
            set
            {
                _core4Threads = value;
                OnNotifyPropertyChanged("Core4Threads");
            }
        }
        private string _core5Threads = "0";
        public string Core5Threads
        {
            get { return _core5Threads; }
            set
            {
                _core5Threads = value;
                OnNotifyPropertyChanged("Core5Threads");
            }
        }
        private string _core6Threads = "0";
        public string Core6Threads
        {
            get { return _core6Threads; }
            set
            {
                _core6Threads = value;
                OnNotifyPropertyChanged("Core6Threads");
            }
        }
        private string _core7Threads = "0";
        public string Core7Threads
        {
            get { return _core7Threads; }
            set
            {
                _core7Threads = value;
                OnNotifyPropertyChanged("Core7Threads");
            }
        }
        private string _core8Threads = "0";
        public string Core8Threads
        {
            get { return _core8Threads; }
            set
            {
                _core8Threads = value;
                OnNotifyPropertyChanged("Core8Threads");
            }
        }
        private string _core9Threads = "0";
        public string Core9Threads
        {
            get { return _core9Threads; }
            set
            {
                _core9Threads = value;
                OnNotifyPropertyChanged("Core9Threads");
            }
        }
        /// <summary>
        /// Core index 10. SetBindings(10) creates a fresh Binding to "Core10Threads" each time core
        /// 10 is selected.
        /// </summary>
        private string _core10Threads = "0";
        public string Core10Threads
        {
            get { return _core10Threads; }
            set
            {
                _core10Threads = value;
                OnNotifyPropertyChanged("Core10Threads");
            }
        }
        private string _core11Threads = "0";
        public string Core11Threads
        {
            get { return _core11Threads; }
            set
            {
                _core11Threads = value;
                OnNotifyPropertyChanged("Core11Threads");
            }
        }
        private string _core12Threads = "0";
        public string Core12Threads
        {
            get { return _core12Threads; }
            set
            {
                _core12Threads = value;
                OnNotifyPropertyChanged("Core12Threads");
            }
        }
        private string _core13Threads = "0";
        public string Core13Threads
        {
            get { return _core13Threads; }
            set
            {
                _core13Threads = value;
                OnNotifyPropertyChanged("Core13Threads");
            }
        }
        private string _core14Threads = "0";
        public string Core14Threads
        {
            get { return _core14Threads; }
            set
            {
                _core14Threads = value;
                OnNotifyPropertyChanged("Core14Threads");
            }
        }
        private string _core15Threads = "0";
        public string Core15Threads
        {
            get { return _core15Threads; }
            set
            {
                _core15Threads = value;
                OnNotifyPropertyChanged("Core15Threads");
            }
        }
        private string _core16Threads = "0";
        public string Core16Threads
        {
            get { return _core16Threads; }
            set
            {
                _core16Threads = value;
                OnNotifyPropertyChanged("Core16Threads");
            }
        }
        private string _core17Threads = "0";
        public string Core17Threads
        {
            get { return _core17Threads; }
            set
            {
                _core17Threads = value;
                OnNotifyPropertyChanged("Core17Threads");
            }
        }
        private string _core18Threads = "0";
        public string Core18Threads
        {
            get { return _core18Threads; }
            set
            {
                _core18Threads = value;
                OnNotifyPropertyChanged("Core18Threads");
            }
        }
        private string _core19Threads = "0";
        public string Core19Threads
        {
            get { return _core19Threads; }
            set
            {
                _core19Threads = value;
                OnNotifyPropertyChanged("Core19Threads");
            }
        }
        private string _core20Threads = "0";
        public string Core20Threads
        {
            get { return _core20Threads; }
            set
            {
                _core20Threads = value;
                OnNotifyPropertyChanged("Core20Threads");
            }
        }
        private string _core21Threads = "0";
        public string Core21Threads
        {
            get { return _core21Threads; }
            set
            {
                _core21Threads = value;
                OnNotifyPropertyChanged("Core21Threads");
            }
        }
        private string _core22Threads = "0";
        public string Core22Threads
        {
            get { return _core22Threads; }
            set
            {
                _core22Threads = value;
                OnNotifyPropertyChanged("Core22Threads");
            }
        }
        private string _core23Threads = "0";
        public string Core23Threads
        {
            get { return _core23Threads; }
            set
            {
                _core23Threads = value;
                OnNotifyPropertyChanged("Core23Threads");
            }
        }
        private string _core24Threads = "0";
        public string Core24Threads
        {
            get { return _core24Threads; }
            set
            {
                _core24Threads = value;
                OnNotifyPropertyChanged("Core24Threads");
            }
        }
        private string _core25Threads = "0";
        public string Core25Threads
        {
            get { return _core25Threads; }
            set
            {
                _core25Threads = value;
                OnNotifyPropertyChanged("Core25Threads");
            }
        }
        /// <summary>
        /// Core index 26. The text is shown unchanged; any formatting, such as thousands
        /// separators, must already be in the assigned string.
        /// </summary>
        private string _core26Threads = "0";
        public string Core26Threads
        {
            get { return _core26Threads; }
            set
            {
                _core26Threads = value;
                OnNotifyPropertyChanged("Core26Threads");
            }
        }
        private string _core27Threads = "0";
        public string Core27Threads
        {
            get { return _core27Threads; }
            set
            {
                _core27Threads = value;
                OnNotifyPropertyChanged("Core27Threads");
            }
        }
        private string _core28Threads = "0";
        public string Core28Threads
        {
            get { return _core28Threads; }
            set
            {
                _core28Threads = value;
                OnNotifyPropertyChanged("Core28Threads");
            }
        }
        private string _core29Threads = "0";
        public string Core29Threads
        {
            get { return _core29Threads; }
            set
            {
                _core29Threads = value;
                OnNotifyPropertyChanged("Core29Threads");
            }
        }
        private string _core30Threads = "0";
        public string Core30Threads
        {
            get { return _core30Threads; }
            set
            {
                _core30Threads = value;
                OnNotifyPropertyChanged("Core30Threads");
            }
        }
        private string _core31Threads = "0";
        public string Core31Threads
        {
            get { return _core31Threads; }
            set
            {
                _core31Threads = value;
                OnNotifyPropertyChanged("Core31Threads");
            }
        }
        private string _core32Threads = "0";
        public string Core32Threads
        {
            get { return _core32Threads; }
            set
            {
                _core32Threads = value;
                OnNotifyPropertyChanged("Core32Threads");
            }
        }
        private string _core33Threads = "0";
        public string Core33Threads
        {
            get { return _core33Threads; }
            set
            {
                _core33Threads = value;
                OnNotifyPropertyChanged("Core33Threads");
            }
        }
        private string _core34Threads = "0";
        public string Core34Threads
        {
            get { return _core34Threads; }
            set
            {
                _core34Threads = value;
                OnNotifyPropertyChanged("Core34Threads");
            }
        }
        private string _core35Threads = "0";
        public string Core35Threads
        {
            get { return _core35Threads; }
            set
            {
                _core35Threads = value;
                OnNotifyPropertyChanged("Core35Threads");
            }
        }
        private string _core36Threads = "0";
        public string Core36Threads
        {
            get { return _core36Threads; }
            set
            {
                _core36Threads = value;
                OnNotifyPropertyChanged("Core36Threads");
            }
        }
        private string _core37Threads = "0";
        public string Core37Threads
        {
            get { return _core37Threads; }
            set
            {
                _core37Threads = value;
                OnNotifyPropertyChanged("Core37Threads");
            }
        }
        private string _core38Threads = "0";
        public string Core38Threads
        {
            get { return _core38Threads; }
            set
            {
                _core38Threads = value;
                OnNotifyPropertyChanged("Core38Threads");
            }
        }
        private string _core39Threads = "0";
        public string Core39Threads
        {
            get { return _core39Threads; }
            set
            {
                _core39Threads = value;
                OnNotifyPropertyChanged("Core39Threads");
            }
        }
        /// <summary>
        /// Core index 40. It remains at "0" unless something assigns it.
        /// </summary>
        private string _core40Threads = "0";
        public string Core40Threads
        {
            get { return _core40Threads; }
            set
            {
                _core40Threads = value;
                OnNotifyPropertyChanged("Core40Threads");
            }
        }
        private string _core41Threads = "0";
        public string Core41Threads
        {
            get { return _core41Threads; }
            set
            {
                _core41Threads = value;
                OnNotifyPropertyChanged("Core41Threads");
            }
        }
        private string _core42Threads = "0";
        public string Core42Threads
        {
            get { return _core42Threads; }
            set
            {
                _core42Threads = value;
                OnNotifyPropertyChanged("Core42Threads");
            }
        }
        private string _core43Threads = "0";
        public string Core43Threads
        {
            get { return _core43Threads; }
            set
            {
                _core43Threads = value;
                OnNotifyPropertyChanged("Core43Threads");
            }
        }
        private string _core44Threads = "0";
        public string Core44Threads
        {
            get { return _core44Threads; }
            set
            {
                _core44Threads = value;
                OnNotifyPropertyChanged("Core44Threads");
            }
        }
        private string _core45Threads = "0";
        public string Core45Threads
        {
            get { return _core45Threads; }
            set
            {
                _core45Threads = value;
                OnNotifyPropertyChanged("Core45Threads");
            }
        }
        private string _core46Threads = "0";
        public string Core46Threads
        {
            get { return _core46Threads; }
            set
            {
                _core46Threads = value;
                OnNotifyPropertyChanged("Core46Threads");
            }
        }
        private string _core47Threads = "0";
        public string Core47Threads
        {
            get { return _core47Threads; }
            set
            {
                _core47Threads = value;
                OnNotifyPropertyChanged("Core47Threads");
            }
        }
        private string _core48Threads = "0";
        public string Core48Threads
        {
            get { return _core48Threads; }
            set
            {
                _core48Threads = value;
                OnNotifyPropertyChanged("Core48Threads");
            }
        }
        private string _core49Threads = "0";
        public string Core49Threads
        {
            get { return _core49Threads; }
            set
            {
                _core49Threads = value;
                OnNotifyPropertyChanged("Core49Threads");
            }
        }
        private string _core50Threads = "0";
        public string Core50Threads
        {
            get { return _core50Threads; }
            set
            {
                _core50Threads = value;
                OnNotifyPropertyChanged("Core50Threads");
            }
        }
        private string _core51Threads = "0";
        public string Core51Threads
        {
            get { return _core51Threads; }
            set
            {
                _core51Threads = value;
                OnNotifyPropertyChanged("Core51Threads");
            }
        }
        private string _core52Threads = "0";
        public string Core52Threads
        {
            get { return _core52Threads; }
            set
            {
                _core52Threads = value;
                OnNotifyPropertyChanged("Core52Threads");
            }
        }
        /// <summary>
        /// Core index 53. Raising PropertyChanged for it costs only the event invocation and the
        /// string comparisons at the top of the graph branch.
        /// </summary>
        private string _core53Threads = "0";
        public string Core53Threads
        {
            get { return _core53Threads; }
            set
            {
                _core53Threads = value;
                OnNotifyPropertyChanged("Core53Threads");
            }
        }
        private string _core54Threads = "0";
        public string Core54Threads
        {
            get { return _core54Threads; }
            set
            {
                _core54Threads = value;
                OnNotifyPropertyChanged("Core54Threads");
            }
        }
        private string _core55Threads = "0";
        public string Core55Threads
        {
            get { return _core55Threads; }
            set
            {
                _core55Threads = value;
                OnNotifyPropertyChanged("Core55Threads");
            }
        }
        private string _core56Threads = "0";
        public string Core56Threads
        {
            get { return _core56Threads; }
            set
            {
                _core56Threads = value;
                OnNotifyPropertyChanged("Core56Threads");
            }
        }
        private string _core57Threads = "0";
        public string Core57Threads
        {
            get { return _core57Threads; }
            set
            {
                _core57Threads = value;
                OnNotifyPropertyChanged("Core57Threads");
            }
        }
        private string _core58Threads = "0";
        public string Core58Threads
        {
            get { return _core58Threads; }
            set
            {
                _core58Threads = value;
                OnNotifyPropertyChanged("Core58Threads");
            }
        }
        private string _core59Threads = "0";
        public string Core59Threads
        {
            get { return _core59Threads; }
            set
            {
                _core59Threads = value;
                OnNotifyPropertyChanged("Core59Threads");
            }
        }
        private string _core60Threads = "0";
        public string Core60Threads
        {
            get { return _core60Threads; }
            set
            {
                _core60Threads = value;
                OnNotifyPropertyChanged("Core60Threads");
            }
        }
        private string _core61Threads = "0";
        public string Core61Threads
        {
            get { return _core61Threads; }
            set
            {
                _core61Threads = value;
                OnNotifyPropertyChanged("Core61Threads");
            }
        }
        private string _core62Threads = "0";
        public string Core62Threads
        {
            get { return _core62Threads; }
            set
            {
                _core62Threads = value;
                OnNotifyPropertyChanged("Core62Threads");
            }
        }
        /// <summary>
        /// Highest Threads index with a backing property.
        /// </summary>
        private string _core63Threads = "0";
        public string Core63Threads
        {
            get { return _core63Threads; }
            set
            {
                _core63Threads = value;
                OnNotifyPropertyChanged("Core63Threads");
            }
        }

        /// <summary>
        /// Backing text for the handle count shown for core 0, starting at "0" like the other count
        /// families.
        /// </summary>
        private string _core0Handles = "0";
        /// <summary>
        /// Bound to HandlesCountLable only while core 0 is selected, through the "Core0Handles"
        /// path built in SetBindings.
        /// </summary>
        public string Core0Handles
        {
            get { return _core0Handles; }
            // A name ending in "Handles" fails the graph test in OnNotifyPropertyChanged, so this
            // setter only refreshes the binding.
            set { _core0Handles = value; OnNotifyPropertyChanged("Core0Handles"); }
        }

        /// <summary>
        /// Handle count for core index 1, following the same pattern as Core0Handles.
        /// </summary>
        private string _core1Handles = "0";
        public string Core1Handles
        {
            get { return _core1Handles; }
            set { _core1Handles = value; OnNotifyPropertyChanged("Core1Handles"); }
        }

        /// <summary>
        /// Cores 2 through 63 repeat the expanded form; each raises its own literal name.
        /// </summary>
        private string _core2Handles = "0";
        public string Core2Handles
        {
            get { return _core2Handles; }
            set
            {
                _core2Handles = value;
                OnNotifyPropertyChanged("Core2Handles");
            }
        }
        private string _core3Handles = "0";
        public string Core3Handles
        {
            get { return _core3Handles; }
            set
            {
                _core3Handles = value;
                OnNotifyPropertyChanged("Core3Handles");
            }
        }
        private string _core4Handles = "0";
        public string Core4Handles
        {
            get { return _core4Handles; }
            set
            {
                _core4Handles = value;
                OnNotifyPropertyChanged("Core4Handles");
            }
        }
        private string _core5Handles = "0";
        public string Core5Handles
        {
            get { return _core5Handles; }
            set
            {
                _core5Handles = value;
                OnNotifyPropertyChanged("Core5Handles");
            }
        }
        private string _core6Handles = "0";
        public string Core6Handles
        {
            get { return _core6Handles; }
            set
            {
                _core6Handles = value;
                OnNotifyPropertyChanged("Core6Handles");
            }
        }
        private string _core7Handles = "0";
        public string Core7Handles
        {
            get { return _core7Handles; }
            set
            {
                _core7Handles = value;
                OnNotifyPropertyChanged("Core7Handles");
            }
        }
        private string _core8Handles = "0";
        public string Core8Handles
        {
            get { return _core8Handles; }
            set
            {
                _core8Handles = value;
                OnNotifyPropertyChanged("Core8Handles");
            }
        }
        private string _core9Handles = "0";
        public string Core9Handles
        {
            get { return _core9Handles; }
            set
            {
                _core9Handles = value;
                OnNotifyPropertyChanged("Core9Handles");
            }
        }
        private string _core10Handles = "0";
        public string Core10Handles
        {
            get { return _core10Handles; }
            set
            {
                _core10Handles = value;
                OnNotifyPropertyChanged("Core10Handles");
            }
        }
        private string _core11Handles = "0";
        public string Core11Handles
        {
            get { return _core11Handles; }
            set
            {
                _core11Handles = value;
                OnNotifyPropertyChanged("Core11Handles");
            }
        }
        private string _core12Handles = "0";
        public string Core12Handles
        {
            get { return _core12Handles; }
            set
            {
                _core12Handles = value;
                OnNotifyPropertyChanged("Core12Handles");
            }
        }
        private string _core13Handles = "0";
        public string Core13Handles
        {
            get { return _core13Handles; }
            set
            {
                _core13Handles = value;
                OnNotifyPropertyChanged("Core13Handles");
            }
        }
        private string _core14Handles = "0";
        public string Core14Handles
        {
            get { return _core14Handles; }
            set
            {
                _core14Handles = value;
                OnNotifyPropertyChanged("Core14Handles");
            }
        }
        private string _core15Handles = "0";
        public string Core15Handles
        {
            get { return _core15Handles; }
            set
            {
                _core15Handles = value;
                OnNotifyPropertyChanged("Core15Handles");
            }
        }
        /// <summary>
        /// Core index 16. Its value stays independent of the CPU, processor and thread values for
        /// the same index; each family is written separately.
        /// </summary>
        private string _core16Handles = "0";
        public string Core16Handles
        {
            get { return _core16Handles; }
            set
            {
                _core16Handles = value;
                OnNotifyPropertyChanged("Core16Handles");
            }
        }
        private string _core17Handles = "0";
        public string Core17Handles
        {
            get { return _core17Handles; }
            set
            {
                _core17Handles = value;
                OnNotifyPropertyChanged("Core17Handles");
            }
        }
        private string _core18Handles = "0";
        public string Core18Handles
        {
            get { return _core18Handles; }
            set
            {
                _core18Handles = value;
                OnNotifyPropertyChanged("Core18Handles");
            }
        }
        private string _core19Handles = "0";
        public string Core19Handles
        {
            get { return _core19Handles; }
            set
            {
                _core19Handles = value;
                OnNotifyPropertyChanged("Core19Handles");
            }
        }
        private string _core20Handles = "0";
        public string Core20Handles
        {
            get { return _core20Handles; }
            set
            {
                _core20Handles = value;
                OnNotifyPropertyChanged("Core20Handles");
            }
        }
        private string _core21Handles = "0";
        public string Core21Handles
        {
            get { return _core21Handles; }
            set
            {
                _core21Handles = value;
                OnNotifyPropertyChanged("Core21Handles");
            }
        }
        private string _core22Handles = "0";
        public string Core22Handles
        {
            get { return _core22Handles; }
            set
            {
                _core22Handles = value;
                OnNotifyPropertyChanged("Core22Handles");
            }
        }
        private string _core23Handles = "0";
        public string Core23Handles
        {
            get { return _core23Handles; }
            set
            {
                _core23Handles = value;
                OnNotifyPropertyChanged("Core23Handles");
            }
        }
        private string _core24Handles = "0";
        public string Core24Handles
        {
            get { return _core24Handles; }
            set
            {
                _core24Handles = value;
                OnNotifyPropertyChanged("Core24Handles");
            }
        }
        private string _core25Handles = "0";
        public string Core25Handles
        {
            get { return _core25Handles; }
            set
            {
                _core25Handles = value;
                OnNotifyPropertyChanged("Core25Handles");
            }
        }
        private string _core26Handles = "0";
        public string Core26Handles
        {
            get { return _core26Handles; }
            set
            {
                _core26Handles = value;
                OnNotifyPropertyChanged("Core26Handles");
            }
        }
        private string _core27Handles = "0";
        public string Core27Handles
        {
            get { return _core27Handles; }
            set
            {
                _core27Handles = value;
                OnNotifyPropertyChanged("Core27Handles");
            }
        }
        private string _core28Handles = "0";
        public string Core28Handles
        {
            get { return _core28Handles; }
            set
            {
                _core28Handles = value;
                OnNotifyPropertyChanged("Core28Handles");
            }
        }
        private string _core29Handles = "0";
        public string Core29Handles
        {
            get { return _core29Handles; }
            set
            {
                _core29Handles = value;
                OnNotifyPropertyChanged("Core29Handles");
            }
        }
        private string _core30Handles = "0";
        public string Core30Handles
        {
            get { return _core30Handles; }
            set
            {
                _core30Handles = value;
                OnNotifyPropertyChanged("Core30Handles");
            }
        }
        private string _core31Handles = "0";
        public string Core31Handles
        {
            get { return _core31Handles; }
            set
            {
                _core31Handles = value;
                OnNotifyPropertyChanged("Core31Handles");
            }
        }
        /// <summary>
        /// Core index 32. Raising PropertyChanged for this name while another core is selected
        /// reaches no visible label in this window.
        /// </summary>
        private string _core32Handles = "0";
        public string Core32Handles
        {
            get { return _core32Handles; }
            set
            {
                _core32Handles = value;
                OnNotifyPropertyChanged("Core32Handles");
            }
        }
        private string _core33Handles = "0";
        public string Core33Handles
        {
            get { return _core33Handles; }
            set
            {
                _core33Handles = value;
                OnNotifyPropertyChanged("Core33Handles");
            }
        }
        private string _core34Handles = "0";
        public string Core34Handles
        {
            get { return _core34Handles; }
            set
            {
                _core34Handles = value;
                OnNotifyPropertyChanged("Core34Handles");
            }
        }
        private string _core35Handles = "0";
        public string Core35Handles
        {
            get { return _core35Handles; }
            set
            {
                _core35Handles = value;
                OnNotifyPropertyChanged("Core35Handles");
            }
        }
        private string _core36Handles = "0";
        public string Core36Handles
        {
            get { return _core36Handles; }
            set
            {
                _core36Handles = value;
                OnNotifyPropertyChanged("Core36Handles");
            }
        }
        private string _core37Handles = "0";
        public string Core37Handles
        {
            get { return _core37Handles; }
            set
            {
                _core37Handles = value;
                OnNotifyPropertyChanged("Core37Handles");
            }
        }
        private string _core38Handles = "0";
        public string Core38Handles
        {
            get { return _core38Handles; }
            set
            {
                _core38Handles = value;
                OnNotifyPropertyChanged("Core38Handles");
            }
        }
        private string _core39Handles = "0";
        public string Core39Handles
        {
            get { return _core39Handles; }
            set
            {
                _core39Handles = value;
                OnNotifyPropertyChanged("Core39Handles");
            }
        }
        private string _core40Handles = "0";
        public string Core40Handles
        {
            get { return _core40Handles; }
            set
            {
                _core40Handles = value;
                OnNotifyPropertyChanged("Core40Handles");
            }
        }
        private string _core41Handles = "0";
        public string Core41Handles
        {
            get { return _core41Handles; }
            set
            {
                _core41Handles = value;
                OnNotifyPropertyChanged("Core41Handles");
            }
        }
        private string _core42Handles = "0";
        public string Core42Handles
        {
            get { return _core42Handles; }
            set
            {
                _core42Handles = value;
                OnNotifyPropertyChanged("Core42Handles");
            }
        }
        private string _core43Handles = "0";
        public string Core43Handles
        {
            get { return _core43Handles; }
            set
            {
                _core43Handles = value;
                OnNotifyPropertyChanged("Core43Handles");
            }
        }
        private string _core44Handles = "0";
        public string Core44Handles
        {
            get { return _core44Handles; }
            set
            {
                _core44Handles = value;
                OnNotifyPropertyChanged("Core44Handles");
            }
        }
        private string _core45Handles = "0";
        public string Core45Handles
        {
            get { return _core45Handles; }
            set
            {
                _core45Handles = value;
                OnNotifyPropertyChanged("Core45Handles");
            }
        }
        private string _core46Handles = "0";
        public string Core46Handles
        {
            get { return _core46Handles; }
            set
            {
                _core46Handles = value;
                OnNotifyPropertyChanged("Core46Handles");
            }
        }
        private string _core47Handles = "0";
        public string Core47Handles
        {
            get { return _core47Handles; }
            set
            {
                _core47Handles = value;
                OnNotifyPropertyChanged("Core47Handles");
            }
        }
        /// <summary>
        /// Core index 48. The label only follows it after SetBindings(48) has rebound
        /// HandlesCountLable.
        /// </summary>
        private string _core48Handles = "0";
        public string Core48Handles
        {
            get { return _core48Handles; }
            set
            {
                _core48Handles = value;
                OnNotifyPropertyChanged("Core48Handles");
            }
        }
        private string _core49Handles = "0";
        public string Core49Handles
        {
            get { return _core49Handles; }
            set
            {
                _core49Handles = value;
                OnNotifyPropertyChanged("Core49Handles");
            }
        }
        private string _core50Handles = "0";
        public string Core50Handles
        {
            get { return _core50Handles; }
            set
            {
                _core50Handles = value;
                OnNotifyPropertyChanged("Core50Handles");
            }
        }
        private string _core51Handles = "0";
        public string Core51Handles
        {
            get { return _core51Handles; }
            set
            {
                _core51Handles = value;
                OnNotifyPropertyChanged("Core51Handles");
            }
        }
        private string _core52Handles = "0";
        public string Core52Handles
        {
            get { return _core52Handles; }
            set
            {
                _core52Handles = value;
                OnNotifyPropertyChanged("Core52Handles");
            }
        }
        private string _core53Handles = "0";
        public string Core53Handles
        {
            get { return _core53Handles; }
            set
            {
                _core53Handles = value;
                OnNotifyPropertyChanged("Core53Handles");
            }
        }
        private string _core54Handles = "0";
        public string Core54Handles
        {
            get { return _core54Handles; }
            set
            {
                _core54Handles = value;
                OnNotifyPropertyChanged("Core54Handles");
            }
        }
        private string _core55Handles = "0";
        public string Core55Handles
        {
            get { return _core55Handles; }
            set
            {
                _core55Handles = value;
                OnNotifyPropertyChanged("Core55Handles");
            }
        }
        private string _core56Handles = "0";
        public string Core56Handles
        {
            get { return _core56Handles; }
            set
            {
                _core56Handles = value;
                OnNotifyPropertyChanged("Core56Handles");
            }
        }
        private string _core57Handles = "0";
        public string Core57Handles
        {
            get { return _core57Handles; }
            set
            {
                _core57Handles = value;
                OnNotifyPropertyChanged("Core57Handles");
            }
        }
        private string _core58Handles = "0";
        public string Core58Handles
        {
            get { return _core58Handles; }
            set
            {
                _core58Handles = value;
                OnNotifyPropertyChanged("Core58Handles");
            }
        }
        private string _core59Handles = "0";
        public string Core59Handles
        {
            get { return _core59Handles; }
            set
            {
                _core59Handles = value;
                OnNotifyPropertyChanged("Core59Handles");
            }
        }
        private string _core60Handles = "0";
        public string Core60Handles
        {
            get { return _core60Handles; }
            set
            {
                _core60Handles = value;
                OnNotifyPropertyChanged("Core60Handles");
            }
        }
        private string _core61Handles = "0";
        public string Core61Handles
        {
            get { return _core61Handles; }
            set
            {
                _core61Handles = value;
                OnNotifyPropertyChanged("Core61Handles");
            }
        }
        private string _core62Handles = "0";
        public string Core62Handles
        {
            get { return _core62Handles; }
            set
            {
                _core62Handles = value;
                OnNotifyPropertyChanged("Core62Handles");
            }
        }
        /// <summary>
        /// Highest Handles index with a backing property; no index above 63 has one in any of the
        /// four families.
        /// </summary>
        private string _core63Handles = "0";
        public string Core63Handles
        {
            get { return _core63Handles; }
            set
            {
                _core63Handles = value;
                OnNotifyPropertyChanged("Core63Handles");
            }
        }

        /// <summary>
        /// True when TaskListManager.ControlSubsystem reported SubsystemState.STARTED at the time
        /// the Loaded handler ran; false until then.
        /// </summary>
        private bool _subsystemIsStarted;

        /// <summary>
        /// Uses nameof for the notification, so a rename keeps the raised name in step. The name
        /// does not begin with "core", so the graph branch in OnNotifyPropertyChanged ignores it.
        /// </summary>
        public bool SubsystemIsStarted
        {
            get { return _subsystemIsStarted; }
            set { _subsystemIsStarted = value; OnNotifyPropertyChanged(nameof(SubsystemIsStarted)); }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Arrow glyphs written into the header sort-indicator TextBlocks by
        /// UpDateSortDirectionText and UpDateDetailsSortDirectionText; ascending uses the first,
        /// descending the second.
        /// </summary>
        private const string AscendingString = "▲";
        private const string DescendingString = "▼";

        public const string ChmHelpTopic = "::/PROJECTS/Utilities/Task_Manager.htm";
        private const byte GraphFill = 40;

        /// <summary>
        /// Named with the assembly GUID and acquired in the constructor, then released in the
        /// Closing handler. It is static, so a second window instance in the same process would
        /// share it.
        /// </summary>
        internal static Mutex SingleInstanceMutex;
        /// <summary>
        /// Holds the most recent StartTask dialog. Each start or add action replaces it with a new
        /// modal instance owned by this window.
        /// </summary>
        internal StartTask StartTaskWindow;
        /// <summary>
        /// Set in the constructor so that the static RebuildScheduledTasks can reach the scheduled
        /// grid and TaskListManager. Calling that method before the constructor has assigned it
        /// would dereference null.
        /// </summary>
        internal static MainWindow This;

        public static List<Expander> ExpandedExpanders = new List<Expander>();
        /// <summary>
        /// Set to true together by the Refresh command, which is executable only while
        /// RefreshRatePause is set. Nothing in this window sets them back to false.
        /// </summary>
        public static bool CpuRefresh;
        public static bool ProcessRefresh;
        public static ThemeManager ThemeMgr = new ThemeManager();

        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE that the constructor opens to read the
        /// IntMSpacePoolMinThreshold value.
        /// </summary>
        public static readonly string RTX64CurrentControlSetRegPath = @"SOFTWARE\RennoLix\RTX64";
        #endregion

        #region Public Properties
        /// <summary>
        /// Manages the process list and the scheduled task list.
        /// </summary>
        public TaskListManager TaskListManager { get; set; } = null;

        /// <summary>
        /// Processes shown in the task grid.
        /// </summary>
        private ObservableCollection<ProcessInfo> ProcessList { get; set; }

        /// <summary>
        /// Starts as an empty collection and is replaced in the Loaded handler by TaskListManager's
        /// own collection. Items added to this initial instance would not reach the manager.
        /// </summary>
        private ObservableCollection<ConfigScheduledProcess> _scheduledProcessList = new ObservableCollection<ConfigScheduledProcess>();

        /// <summary>
        /// Scheduled tasks shown in the scheduled task grid.
        /// </summary>
        private ObservableCollection<ConfigScheduledProcess> ScheduledProcessList
        {
            get { return _scheduledProcessList; }
            set
            {
                // Replacing the collection raises a change for "ScheduledProcessList". The
                // scheduled grid is pointed at the collection separately, through its DataContext
                // in the Loaded handler.
                _scheduledProcessList = value;
                OnNotifyPropertyChanged("ScheduledProcessList");
            }
        }

        /// <summary>
        /// Property to determine the layout when the Scheduled Task list is being edited
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        /// Property when not <c>null</c> the Scheduled 
        /// Task that has been selected.
        /// </summary>
        public ConfigScheduledProcess DraggedItem
        {
            // A dependency property, so the drag label's DraggedItem.FileName binding follows
            // each new drag.
            get { return (ConfigScheduledProcess)GetValue(DraggedItemProperty); }
            // SetValue goes through the dependency property system, so bindings on DraggedItem are
            // refreshed without a PropertyChanged call.
            set { SetValue(DraggedItemProperty, value); }
        }

        /// <summary>
        /// Property when <c>false</c> the Scheduled 
        /// TAsk cannot be dragged.
        /// </summary>
        public bool IsDragging { get; set; }

        /// <summary>
        /// Dependency property backing <see cref="DraggedItem"/>.
        /// </summary>
        public static readonly DependencyProperty DraggedItemProperty =
            DependencyProperty.Register("DraggedItem", typeof(ConfigScheduledProcess), typeof(MainWindow), new PropertyMetadata(null));

        /// <summary>
        /// Numeric help topic id converted to text once, when the type is initialised. It is passed
        /// to Help.LaunchHelp by both the help button and the Help command.
        /// </summary>
        public static readonly string HelpTopic = 4001018.ToString();

        #endregion

        #region Constructors

        /// <summary>
        /// Runs several start-up checks in sequence, and failing ones end the process before the
        /// window is ever shown. InitializeComponent sits between the memory check and the
        /// permission probe, so named elements exist only from that point on.
        /// </summary>
        public MainWindow() 
        {
            // The Trace object spans the whole constructor body and is disposed when the using
            // block ends, including on the early return.
            using (new Trace())
            {
                // Local-memory check: when EnableLocalMemory is set, the configured pool minimum
                // plus a registry threshold must reach Settings.Default.TaskManagerMinimumSize,
                // unless the pool is expandable.
                var subsystem = new Subsystem();
                if (subsystem.EnableLocalMemory)
                {
                    // User-configured minimum from the subsystem configuration; it is added
                    // directly to the registry value after that value has been divided by 1024.
                    var userMinMSpaces = subsystem.ProcessExtMSpacePoolMinimumSize;
                    double autoMinMSpaces = 0;
                    try
                    {
                        // OpenSubKey returns null when the key is missing, and GetValue returns
                        // null when the value is missing. In either case the following line
                        // throws, and the catch shows the message and ends the process. A
                        // non-numeric value throws FormatException and ends the same way.
                        var localMemoryRegKey = Registry.LocalMachine.OpenSubKey(RTX64CurrentControlSetRegPath);
                        // Worked example: a registry value of 2048 gives 2. With a configured
                        // minimum of 3 and a required size of 8, the check adds 3 + 2 = 5, which
                        // is below 8, and the application quits unless the pool is expandable.
                        autoMinMSpaces = Convert.ToDouble(localMemoryRegKey.GetValue("IntMSpacePoolMinThreshold").ToString()) / 1024;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "RTX64 Task Manager");
                        // Killing the current process ends it at once, so neither the Closing
                        // handler nor the Settings save runs.
                        Process.GetCurrentProcess().Kill();
                    }

                    // Both conditions must hold to quit. An expandable pool lets start-up continue
                    // even when the fixed sizes are too small.
                    if (userMinMSpaces + autoMinMSpaces < Settings.Default.TaskManagerMinimumSize && 
                        !subsystem.ProcessMSpacesPoolExpandable)
                    {
                        MessageBox.Show("The current RTX64 Local Memory settings will not allow Task Manager to run. Please change memory settings and restart the subsystem in order to use the Task Manager.",
                            Properties.Resources.ApplicationName);
                        Process.GetCurrentProcess().Kill();
                    }
                }

                // Validates the saved column numbers. There are nine slots; slot 0 starts at 1,
                // and each of the eight settings adds 1 to the slot it names. The layout is
                // accepted only when every slot ends at exactly 1, meaning the settings name 1..8
                // once each.
                var isDefaultColumn = new int[9];
                isDefaultColumn[0] = 1;
                // A setting value outside 0..8 indexes past the array and throws
                // IndexOutOfRangeException here, before any check can run.
                isDefaultColumn[Settings.Default.AffinityColumnNumber]++;
                isDefaultColumn[Settings.Default.AutoColumnNumber]++;
                isDefaultColumn[Settings.Default.CpuColumnNumber]++;
                isDefaultColumn[Settings.Default.IdealColumnNumber]++;
                isDefaultColumn[Settings.Default.PIDColumnNumber]++;
                isDefaultColumn[Settings.Default.StatusColumnNumber]++;
                isDefaultColumn[Settings.Default.TaskNameColumnNumber]++;
                isDefaultColumn[Settings.Default.TaskParametersColumnNumber]++;

                // Example: if two settings both name column 3, slot 3 reaches 2 and some other
                // slot stays at 0, so the check fails. A setting of 0 pushes slot 0 to 2 and also
                // fails. Reset restores every setting to its default, not only the column numbers.
                if (!isDefaultColumn.All(i => i==1)) Settings.Default.Reset();

                // Builds the XAML tree. Named elements such as TaskManagerDataGrid and CpuListBox
                // are null before this call.
                InitializeComponent();
                // With the window as DataContext, binding paths such as "Core3Cpu" and
                // "SubsystemIsStarted" resolve against this instance.
                DataContext = this; //it is in the TaskManagerDataGrid so scheduled task is visible

                This = this;
                // Raises the priority class of the whole process, not just the UI thread, for the
                // lifetime of the process.
                Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.High;

                Rtx64Exception.AttachUnhandledExceptions();

                // The permission probe needs its own Subsystem instance, which the using block
                // disposes right after WindowsProcessors has been read.
                using (var ss = new Subsystem())
                {
                    try
                    {
                        // Throws an exception if we have no permissions
                        // (this exception is caught below).
                        var _ = ss.WindowsProcessors;
                    }
                    catch (Exception ex)
                    {
                        // Logged before the message box so the failure is recorded even if the box
                        // is dismissed by ending the process. The return stops the constructor in
                        // case execution continues past Kill.
                        Log.Instance.Write(ex, "Exception", Log.Severity.Exception);
                        MessageBox.Show(this, ex.Message, Title);
                        Process.GetCurrentProcess().Kill();
                        return;
                    }
                }

                Help.RegisterForNetworkConnectivity();

                // Get the GUID of this assembly that is specified in AssemblyInfo.cs
                var attribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0] as GuidAttribute;
                // GetCustomAttributes returns an array; indexing [0] throws when the assembly has
                // no GuidAttribute, and that exception is outside the try below.
                var guid = attribute?.Value ?? "";

                // This ensures only one instance of this app per user session.
                try
                {
                    // Created without initial ownership, then WaitOne(0) tests the mutex without
                    // waiting. A false result means another instance in the same session already
                    // holds it.
                    SingleInstanceMutex = new Mutex(false, guid);
                    if (!SingleInstanceMutex.WaitOne(0))
                    {
                        // Throwing here sends the "already running" case through the same catch as
                        // a failure to create the mutex.
                        throw new Exception(Properties.Resources.FailedToGetMutex);
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Write(ex, "Exception", Log.Severity.Exception);

                    // Let the initial instance display.
                    try
                    {
                        // Looks up a window by this window's Title, which the running instance
                        // shares, brings it forward and then ends this process.
                        BringToFront(Title);
                        Process.GetCurrentProcess().Kill();
                    }
                    catch (Exception ex2)
                    {
                        // Reached only when bringing the other window forward or killing this
                        // process throws; the error is shown and the window is closed instead.
                        Rtx64Exception.DisplayException(ex2);
                    }

                    Close();
                }
            }
        }
        #endregion

        #region static Methods
        /// <summary>
        /// Find the window with the given title.
        /// If found bring that window to the foreground.
        /// </summary>
        /// <param name="title">window title</param>
        private static void BringToFront(string title)
        {
            // FindWindow with a null class name matches any top-level window whose title is
            // exactly the given text; the first match is used.
            var hWnd = NativeMethods.FindWindow(null, title);
            // No window with that title means nothing to activate; the caller still goes on to end
            // this process.
            if (hWnd == IntPtr.Zero) return;
            NativeMethods.SetForegroundWindow(hWnd);
        }
         #endregion

        #region Event Handlers

        /// <summary>
        /// The pool task only posts a delegate to the dispatcher with BeginInvoke, so the await
        /// completes once the delegate is queued, not after it has run. Everything below still
        /// executes on the UI thread.
        /// </summary>
        private async void Rtx64TaskManagerMainWindowLoadedAsync(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        SubsystemIsStarted = TaskListManager.ControlSubsystem.State == SubsystemState.STARTED;

                        // Restores the saved sort. ColumnSortOrder is a flat list of pairs [member
                        // path, direction, ...]; the index + 1 < Count test skips a trailing
                        // unpaired entry, so a list of 3 items applies only its first pair.
                        TaskManagerDataGrid.Items.SortDescriptions.Clear();
                        for (var index = 0; index + 1 < Settings.Default.ColumnSortOrder.Count; index += 2)
                        {
                            foreach (DataGridColumn column in TaskManagerDataGrid.Columns)
                            {
                                var s = Settings.Default.ColumnSortOrder[index];
                                // Member paths are matched against each column's SortMemberPath,
                                // ignoring case. A saved path that matches no column is skipped
                                // silently.
                                if (string.Compare(column.SortMemberPath, s, StringComparison.CurrentCultureIgnoreCase) == 0)
                                {
                                    ListSortDirection listSortDirection;
                                    // When the saved direction text does not parse, TryParse
                                    // leaves the default value, which is Ascending.
                                    Enum.TryParse(Settings.Default.ColumnSortOrder[index + 1], out listSortDirection);
                                    TaskManagerDataGrid.Items.SortDescriptions.Add(new SortDescription(s, listSortDirection));
                                    column.SortDirection = listSortDirection;
                                    // Each call clears all seven arrows, so after several restored
                                    // pairs only the last pair's arrow remains. A SortMemberPath
                                    // missing from UpDateSortDirectionText's switch throws here.
                                    UpDateSortDirectionText(s, listSortDirection);
                                }
                            }
                        }

                        // TaskListManager is first created here, inside the queued delegate.
                        // Handlers that use it and fire before this delegate runs see null.
                        TaskListManager = new TaskListManager(InitializingProgressBar);
                        ScheduledProcessList = TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection;
                        // The grid gets the manager's collection as its DataContext. The
                        // window-level DataContext set in the constructor still serves the
                        // window's other bindings.
                        ScheduledTaskDataGrid.DataContext = ScheduledProcessList;
                        // Disabled until a scheduled row is selected;
                        // ScheduledTaskDataGrid_OnSelectionChanged enables it.
                        RemoveButton.IsEnabled = false;

                        // Same handover for the process grid: ProcessList now refers to the
                        // manager's live collection rather than a copy.
                        ProcessList = TaskListManager.ProcessInfoListCollection.ProcessInfoCollection;
                        TaskManagerDataGrid.DataContext = ProcessList;


                    }));
                });
            }

        }

        /// <summary>
        /// Window closing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void Rtx64TaskManagerMainWindowClosing(object sender, CancelEventArgs e)
        {
            // Started without an await, so the rest of the shutdown continues while it runs.
            TaskListManager.RemoveProcessWatchersAsync();

            // A paused refresh rate is not persisted. If the window closes while paused, Medium is
            // saved instead, so the next start refreshes.
            if (Settings.Default.RefreshRatePause != false)
            {
                Settings.Default.RefreshRatePause = false;
                Settings.Default.RefreshRateMedium = true;
            }

            // Saves all settings, including the sort order, column widths and visibility written
            // by the other handlers during the session.
            Settings.Default.Save();

            // Sets the manager's done flag, then blocks the UI thread for 100 ms before Dispose
            // runs.
            TaskListManager.ProcessHandlersThreadDone = true;
            Thread.Sleep(100);

            TaskListManager.Dispose();

            // ReleaseMutex must be called on the thread that acquired the mutex. The constructor
            // and this handler both run on the UI thread. The null check covers a mutex that was
            // never created.
            SingleInstanceMutex?.ReleaseMutex();
        }




        /// <summary>
        /// Handles the Add and End task buttons
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private async Task ScheduleTaskClickAsync(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Cast throws if a selected item is not a ProcessInfo. Because of AsParallel
                // without AsOrdered, the list need not keep the grid's selection order.
                await TaskListManager.ScheduleProcessesAsync(
                    TaskManagerDataGrid.SelectedItems.Cast<ProcessInfo>().AsParallel().ToList());
            }
        }

        /// <summary>
        /// Handles the "End Task" button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private async void EndTaskClick(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Same queue-and-return pattern as the Loaded handler. The selection is read when
                // the dispatcher runs the delegate, not when the button was clicked.
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    TaskManagerDataGrid.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // The returned task is not awaited inside the delegate, so exceptions from
                        // termination are not observed here.
                        TaskListManager.TerminateProcessesAsync(
                    TaskManagerDataGrid.SelectedItems.Cast<ProcessInfo>().AsParallel().ToList());
                    }));
                });
            }
        }


        /// <summary>
        /// Handles the "Start Task" button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void StartTaskClick(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // ShowDialog blocks until the StartTask window closes; OpenScheduledTask keeps its
                // default here, unlike AddButtonOnClick.
                StartTaskWindow = new StartTask { Owner = this };
                StartTaskWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Resizes the document panel containing the detail tab.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void TaskManagerDetailtDocPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The pattern match returns early for any sender other than a DockPanel, which also
            // covers the case where BorderSizeChanged forwards a non-DockPanel child.
            if (!(sender is DockPanel element)) return;//doc panel is the listview
            // Example: a grid 800 pixels wide gives the panel 790. The panel width follows the
            // grid only when this size event fires.
            element.Width = TaskManagerDataGrid.ActualWidth - 10;//The dockpanel.width is linked to the datagrid.width minus the scroll bar
        }

        private void BorderSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Forwards the border's child; if the child is not a DockPanel, the called handler
            // does nothing.
            if (!(sender is Border element)) return; //lisview border of the datagrid row
            TaskManagerDetailtDocPanelSizeChanged(element.Child , e); //getting the listview size in the datagrid details
        }

        /// <summary>
        /// Handles the MouseUp event of the HelpButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void HelpButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Queued with BeginInvoke so the mouse handler returns before help is launched.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => Help.LaunchHelp(HelpTopic)));
        }

        /// <summary>
        /// Handles the KeyUp event of the Rtx64TaskManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void Rtx64TaskManagerKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Delete ends the selected tasks only while the End Task button is enabled, which
                // TaskManagerDataGridSelectionChanged turns off for any RTK selection, and while
                // the process grid is visible.
                case Key.Delete:
                    if (EndTaskButton.IsEnabled && TaskManagerDataGrid.IsVisible)
                    {
                        EndTaskClick(sender, new RoutedEventArgs());
                    }
                    // Marked handled whether or not tasks were ended, so Delete never travels
                    // further up the tree from here.
                    e.Handled = true;
                    break;
                case Key.F5:
                    // F5 reloads the scheduled list from configuration, whichever tab is showing.
                    RebuildScheduledTasks();
                    e.Handled = true;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Updates the sort direction text when column is sorted.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="sortDirection">The sort direction.</param>
        /// <exception cref="System.Exception">Invalid sort column  + columnName</exception>
        private void UpDateSortDirectionText(string columnName, ListSortDirection sortDirection)
        {
            // Clears all seven header arrows first, so only the column being sorted shows one.
            var s = sortDirection == ListSortDirection.Ascending ? AscendingString : DescendingString;
            TaskSortDirection.Text = "";
            StatusSortDirection.Text = "";
            CpuSortDirection.Text = "";
            IdealSortDirection.Text = "";
            AffinitySortDirection.Text = "";
            ProcessIdSortDirection.Text = "";
            AutoSortDirection.Text = "";

            // Paths are compared after ToLowerInvariant, so "ProcessId" and "processid" behave the
            // same. Both affinity paths light the same arrow.
            switch (columnName.ToLowerInvariant())
            {
                case "name":
                    TaskSortDirection.Text = s;
                    break;
                case "status":
                    StatusSortDirection.Text = s;
                    break;
                case "cpu":
                    CpuSortDirection.Text = s;
                    break;
                case "idealprocessor":
                    IdealSortDirection.Text = s;
                    break;
                case "affinity":
                    AffinitySortDirection.Text = s;
                    break;
                case "affinitybinary":
                    AffinitySortDirection.Text = s;
                    break;
                case "processid":
                    ProcessIdSortDirection.Text = s;
                    break;
                case "isscheduledtask":
                    AutoSortDirection.Text = s;
                    break;
                default:
                    // Any column whose SortMemberPath is not listed throws. Both this grid's
                    // Sorting handler and the restore in the Loaded handler reach this switch.
                    throw new Exception("Invalid sort column " + columnName);
            }
        }

        /// <summary>
        /// Called when [sorting].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DataGridSortingEventArgs"/> instance containing the event data.</param>
        private void TaskManagerDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            // The Sorting event fires before DataGrid applies its own toggle, which goes null to
            // Ascending, Ascending to Descending and Descending to Ascending. Setting a null
            // direction to Descending first makes the computed next direction Ascending, which
            // matches what the grid then applies.
            var column = e.Column;
            if (column.SortDirection == null)
            {
                column.SortDirection = ListSortDirection.Descending;
            }

            // Example: first click on Name gives null, then Descending, so the computed value is
            // Ascending and ▲ is shown. The next click sees Ascending and gives Descending.
            var sortDirection = column.SortDirection == ListSortDirection.Ascending ? 
                                                        ListSortDirection.Descending : 
                                                        ListSortDirection.Ascending;
            UpDateSortDirectionText(column.SortMemberPath, sortDirection);
            // Only one pair is stored, so a multi-column sort made with Shift-click is restored as
            // its last clicked column only.
            Settings.Default.ColumnSortOrder.Clear();
            Settings.Default.ColumnSortOrder.AddRange(new[] { column.SortMemberPath, sortDirection.ToString() });
        }

        /// <summary>
        /// Handles the Click event of the ScheduledTaskContextMenu control.
        /// Add to scheduled tasks.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public async void ScheduledTaskContextMenuClick(object sender, RoutedEventArgs e)
        {
            // Context-menu entry for "Add as scheduled task"; it acts on the grid's whole
            // selection, not just the row that was right-clicked.
            await ScheduleTaskClickAsync(sender, e);
        }

        /// <summary>
        /// Handles the Click event of the EndTaskContextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public void EndTaskContextMenuClick(object sender, RoutedEventArgs e)
        {
            // Context-menu entry for "End task"; like the Delete key, it goes through EndTaskClick
            // and therefore acts on all selected rows.
            EndTaskClick(sender, e);
        }



        /// <summary>
        /// Handles the SelectionChanged event of the TaskManagerDataGrid control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void TaskManagerDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any RTK process in the selection disables End Task at once. Otherwise the button is
            // enabled when at least one row is selected. Example: two Windows rows enable it; one
            // Windows row plus one RTK row disables it.
            var selectedItemsCount = 0;
            foreach (var item in TaskManagerDataGrid.SelectedItems.Cast<ProcessInfo>())
            {
                if (item.ProcessType == ProcessKind.RTK)
                {
                    EndTaskButton.IsEnabled = false;
                    return;
                }
                selectedItemsCount += 1;
            }
            EndTaskButton.IsEnabled = selectedItemsCount > 0;
        }

        /// <summary>
        /// Handles the PreviewKeyDown event of the TaskManagerDataGrid control.
        /// This stops the windows tool tip from showing when the name is selected and the delete button is pressed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void TaskManagerDataGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking Delete as handled on the preview pass stops the DataGrid's own Delete
            // handling. KeyUp is a separate event, so the window's KeyUp handler still ends the
            // tasks.
            if (e.Key != Key.Delete) return;
            e.Handled = true;
        }

        /// <summary>
        /// Used to make a more verbose exception message.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>a verbose message</returns>
        public static string GetExtendedExceptionMessage(Exception ex)
        {
            var sb = new StringBuilder();
            // GetBaseException walks to the innermost exception. The access checks look only at
            // that message, ignoring case after ToLower.
            var exInner = ex.GetBaseException();
            var message = exInner.Message.ToLower();
            // Example: "Access to the path 'x' is denied." lower-cases to a string that starts
            // with "access to " and ends with "is denied.", so the group-membership hint is
            // returned instead of the full chain.
            if (message.Contains("access is denied") || message.Contains("access is not allowed") || (message.StartsWith("access to ") && message.EndsWith("is denied.")))
            {
                sb.AppendLine(exInner.Message);
                sb.AppendLine();
                sb.AppendLine("Please check your RTX64 group membership.");
                return sb.ToString();
            }

            // Otherwise the messages are listed from the outer exception inward, separated by
            // blank lines.
            sb.AppendLine(ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                sb.AppendLine();
                sb.AppendLine(ex.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Handles the row or column being selected and a context menu requested.
        /// </summary> 
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DataGridRowEventArgs"/> instance containing the event data.</param>
        private void TaskManagerDataGridLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows are recycled as the grid scrolls, and a row that already has a menu keeps it;
            // menus are built only when the row has none.
            if (!(e.Row.Item is ProcessInfo processInfo)) return;
            // The handler already runs on the UI thread, so Invoke executes the delegate
            // synchronously.
            Dispatcher.Invoke(() =>
            {
                switch (processInfo.ProcessType)
                {
                    // Unknown and RTK rows get no menu, so right-clicking them shows nothing.
                    case ProcessKind.Unknown:
                        e.Row.ContextMenu = null;
                        break;
                    case ProcessKind.RTK:
                        e.Row.ContextMenu = null; 
                        break;

                    // Rtss rows get both "add as scheduled" and "end task"; Windows rows get only
                    // "end task". Both handlers act on the grid's selection.
                    case ProcessKind.Rtss:
                        if (e.Row.ContextMenu == null)
                        {
                            var contextMenu = new ContextMenu();
                            var miScheduledTaskEnable = new MenuItem { Header = "Add as scheduled task" };
                            miScheduledTaskEnable.Click += (ScheduledTaskContextMenuClick);

                            var miEndTaskEnable = new MenuItem { Header = "End task" };
                            miEndTaskEnable.Click += (EndTaskContextMenuClick);

                            contextMenu.Items.Add(miScheduledTaskEnable);
                            contextMenu.Items.Add(miEndTaskEnable);
                            e.Row.ContextMenu = contextMenu;
                        }
                        break;

                    case ProcessKind.Windows:
                        if (e.Row.ContextMenu == null)
                        {
                            var contextMenu = new ContextMenu();
                            var miEndTaskEnable = new MenuItem { Header = "End task" };
                            miEndTaskEnable.Click += (EndTaskContextMenuClick);

                            contextMenu.Items.Add(miEndTaskEnable);
                            e.Row.ContextMenu = contextMenu;
                        }
                        break; 
                }
            });
        }
        #endregion
        #region Scheduled Tasks

        /// <summary>
        /// Set after each rebuild completes on the dispatcher; nothing in this window sets it back
        /// to false.
        /// </summary>
        public static bool ScheduledTaskHaveBeenRebuilt = false;

        /// <summary>
        /// Queued with BeginInvoke, so the caller returns before the list is rebuilt. It relies on
        /// This and This.TaskListManager already being set.
        /// </summary>
        public static void RebuildScheduledTasks()
        {
            This.ScheduledTaskDataGrid.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Clears and refills the manager's collection in place, so the grids bound to that
                // same collection instance see the change.
                This.TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.Clear();
                var configScheduledProcesses = TaskListManager.ConfigSubsystem.GetArrayOfScheduledProcesses();
                // Order numbers follow the array position: three configured entries are added with
                // 0, 1 and 2.
                uint order = 0;
                foreach (var configScheduledProcess in configScheduledProcesses)
                {
                    This.TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.Add(
                        ConfigScheduledProcessTypeConverter.ToConfigScheduledProcess(configScheduledProcess, order++));
                }
                ScheduledTaskHaveBeenRebuilt = true;
            }));
        }
        #endregion
        #region NotifyPropertiesChanged

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This call when a property is being changed and updates the WPF binding.
        /// </summary>
        /// <param name="name">Name of the property.</param>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            // Raised first for every property name; the graph branch below runs only for names
            // shaped like "Core{N}Cpu".
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

            // If the cpu for a core has changed and the CpuListBox is on the same core number it will update the CPU Graph
            if (name.ToLower().StartsWith("core") && name.ToLower().EndsWith("cpu"))
            {

                // Any failure in the graph update, including one thrown inside the dispatcher
                // callback, is swallowed, so a bad value never reaches the setter's caller.
                try
                {
                    // Invoke is synchronous: a setter called from a background thread waits here
                    // until the UI thread has updated the graph.
                    CpuListBox.Dispatcher.Invoke((Action)(() =>
                    {
                        // Worked example: "Core12Cpu" minus "Core" gives "12Cpu"; removing the
                        // last three characters gives "12", which parses to 12.
                        var coreName = name.Remove(0, 4);
                        if (!int.TryParse(coreName.Remove(coreName.Length - 3, 3), out int coreNumber)) return;
                        // Only the selected core feeds the large graph; updates for other cores
                        // stop here.
                        if (CpuListBox.SelectedIndex != coreNumber) return;
                        var property = GetType().GetProperty(name);
                        if (property == null)
                            return;
                        // "37.5 %" becomes "37.5 " after "%" is removed and parses to 37.5 in a
                        // culture that uses "." as the decimal separator. Text that fails to parse
                        // leaves the value at 0.
                        double.TryParse(property.GetValue(this, null).ToString().Replace("%", ""), out double value);
                        // Clamped to 0..100 before being passed to the graph, so "-3 %" draws as 0
                        // and "140 %" as 100.
                        value = Math.Min(value, 100);
                        value = Math.Max(0, value);
                        CpuGraphElement.TabulaData = value;
                    }));
                }
                catch (Exception)
                {
                    // ignored
                }

            }
        }
        #endregion

        #region Event handler for layout changes of the task
        ///<summary>
        /// Hooks the column width change events and sets the popups' data context.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void TaskManagerDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Width changes on a DataGridColumn raise no ordinary event, so a value-changed
            // callback is attached to each column's Width property through the descriptor.
            var dpd = DependencyPropertyDescriptor.FromProperty(DataGridColumn.WidthProperty, typeof(DataGridColumn));
            foreach (DataGridColumn column in TaskManagerDataGrid.Columns)
            {
                dpd.AddValueChanged(column, ColumnWidthChanged);
            }

            // The drag popup is not part of the grid's visual tree, so it is given the window as
            // its DataContext explicitly.
            Popup1.DataContext = this; //it is in the TaskManagerDataGrid
            GraphHelpPopUp.DataContext = this;
        }

        /// <summary>
        /// Handles the event to save the new column width when changed
        /// </summary> 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ColumnWidthChanged(object sender, EventArgs e)
        {
            // Any width change stores all seven widths by collection position 1..7, so the grid
            // must keep at least eight columns in that order. Column 0's width is not saved.
            Settings.Default.TaskNameColumnWidth = TaskManagerDataGrid.Columns[1].Width.ToString();
            Settings.Default.StatusColumnWidth = TaskManagerDataGrid.Columns[2].Width.ToString();
            Settings.Default.CpuColumnWidth = TaskManagerDataGrid.Columns[3].Width.ToString();
            Settings.Default.IdealColumnWidth = TaskManagerDataGrid.Columns[4].Width.ToString();
            Settings.Default.AffinityColumnWidth = TaskManagerDataGrid.Columns[5].Width.ToString();
            Settings.Default.PIDColumnWidth = TaskManagerDataGrid.Columns[6].Width.ToString();
            Settings.Default.AutoColumnWidth = TaskManagerDataGrid.Columns[7].Width.ToString();
        }


        /// <summary>
        /// Handles the tab selection change and checks the selected index.
        /// </summary> 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private async void TabSelector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same queue-and-return pattern. Indices 0 to 2 are accepted and do nothing, and any
            // other index throws inside the dispatcher callback.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    if (!(sender is TabControl tabControlInfo1)) return;
                    switch (tabControlInfo1.SelectedIndex)
                    {
                        case 0:
                        {
                            break;
                        }

                        case 1:
                        {
                            break;
                        }

                        case 2:
                        {
                            break;
                        }

                        default:
                            throw new Exception(String.Format("Internal error changing tabs. Seleted index out of range {0}", tabControlInfo1.SelectedIndex));
                    }
                }));
            });
        }

        private void OnBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Starting a cell edit cancels a drag in progress, closing the popup and making the
            // grid editable again.
            IsEditing = true;
            if (IsDragging) ResetDragDrop();
        }

        /// <summary>
        /// Only clears the flag; the drag is not resumed after editing ends.
        /// </summary>
        private void OnEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            IsEditing = false;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only from a cell in display column 0 of a row that is not being
            // edited; clicks anywhere else leave IsDragging false.
            var pos = e.GetPosition(ScheduledTaskDataGrid);
            var row = UiHelpers.TryFindFromPoint<DataGridRow>(sender, pos);
            var cell = UiHelpers.TryFindFromPoint<DataGridCell>(sender, pos);
            if (row == null || row.IsEditing || cell == null || cell.Column.DisplayIndex != 0) return;
            IsDragging = true;
            // The row under the pointer becomes the dragged item. The drag marker is set by
            // SelectedIndex as it stands during this mouse-down.
            DraggedItem = (ConfigScheduledProcess)row.Item;
            var index = ScheduledTaskDataGrid.SelectedIndex;
            var n = 0;
            foreach (var item in TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection)
            {
                // Exactly one item, the one at the selected index, gets ShowDrag; the rest are
                // cleared. With no selection (index -1), none is marked.
                item.ShowDrag = n == index;
                n++;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Despite their names, index is the drop target (the current selection, which
            // OnMouseMove keeps on the row under the pointer) and indexDestination is the dragged
            // item's current position.
            if (!IsDragging)  return;
            var selectedItem = (ConfigScheduledProcess)ScheduledTaskDataGrid.SelectedItem;
            var index = TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.IndexOf(selectedItem);
            // Reset happens before the remaining checks, so the popup closes and the grid becomes
            // editable on every exit path below.
            ResetDragDrop();
            if (index < 0) return;
            var indexDestination = TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.IndexOf(DraggedItem);
            var pos = e.GetPosition(ScheduledTaskDataGrid);
            var destinationRow = UiHelpers.TryFindFromPoint<DataGridRow>(ScheduledTaskDataGrid, pos);
            var destinationRowIndex = destinationRow?.GetIndex() ?? -1;
            // A drop below the last row sends the item to the end. Example: with A, B, C, D,
            // dragging B gives index 4 and n = -1; after removal the list is A, C, D, and
            // inserting at 3 appends B.
            if (destinationRowIndex < 0) 
            {
                index = ScheduledTaskDataGrid.Items.Count;
            }

            // If the just dragged item has been dragged onto another item, it does nothing.
            if (selectedItem != null && DraggedItem == selectedItem) return;

            // Removing the dragged item shifts later positions down by one, hence -1 when it came
            // from above the target. Example: dragging A (0) onto C (2) removes A, then inserts at
            // 1, giving B, A, C, D; dragging D (3) onto B (1) gives A, D, B, C. The item lands
            // just before the target either way.
            var n = indexDestination < index ? -1 : 0;
            TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.RemoveAt(indexDestination);
            TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.Insert(index + n, DraggedItem);

            for (var i = 0; i < TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection.Count; i++)//table sort by view does not show new order 
            {
                // Renumbers every item 0..Count-1 so each item's order matches its new position.
                TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection[i].SetNewOrder(i);
            }
            // Reselects the moved item so the selection follows it to its new place.
            ScheduledTaskDataGrid.SelectedItem = DraggedItem;
        }

        private void ResetDragDrop()
        {
            // Shared by drop, edit start and early exits: it clears the drag flag, hides the
            // popup, restores editing and returns focus to the grid.
            IsDragging = false;
            Popup1.IsOpen = false;
            ScheduledTaskDataGrid.IsReadOnly = false;
            ScheduledTaskDataGrid.Focus();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Acts only during a drag with the left button still down; a move after the button was
            // released elsewhere does nothing.
            if (!IsDragging || e.LeftButton != MouseButtonState.Pressed)  return;

            if (!Popup1.IsOpen)
            {
                // Made read-only on the first move so cells cannot enter edit mode while the popup
                // is shown.
                ScheduledTaskDataGrid.IsReadOnly = true;
                Popup1.IsOpen = true;
            }

            var popupSize = new Size(Popup1.ActualWidth, Popup1.ActualHeight);
            var position = e.GetPosition(this);
            var sourceItemRelativePosition = e.GetPosition(ScheduledTaskDataGrid);
            // The popup is placed at the pointer's height but pinned 5 pixels from the window's
            // left edge.
            position.X = 5;
            Popup1.PlacementRectangle = new Rect(position, popupSize);

            var row = UiHelpers.TryFindFromPoint<DataGridRow>(ScheduledTaskDataGrid, sourceItemRelativePosition);

            if (row != null)
            {
                // Moving the selection is what lets OnMouseLeftButtonUp find the drop target; the
                // selection handler ignores these changes while the popup is open.
                ScheduledTaskDataGrid.SelectedItem = row.Item;
            }
        }

        private void AddButtonOnClick(object sender, RoutedEventArgs e)
        {
            using (new Trace(sender, e))
            {
                // Opens the same StartTask dialog with OpenScheduledTask set, modal and owned by
                // this window.
                StartTaskWindow = new StartTask { Owner = this, OpenScheduledTask = true };
                StartTaskWindow.ShowDialog();
            }
        }

        private void RemoveButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The grid index is used as the index into both the bound list and the configuration,
            // so both must hold the entries in the same order.
            var selectedRowIndex = ScheduledTaskDataGrid.SelectedIndex;
            if (selectedRowIndex == -1) return;
            if (MessageBox.Show(this, "Are you sure you want to remove this scheduled task from the Subsystem startup routine?", Title, MessageBoxButton.YesNo) !=
                MessageBoxResult.Yes)
                return;
            try
            {
                // Removes from the displayed list, then from configuration by the same index, then
                // reloads the list from configuration so order numbers are reassigned from 0.
                ScheduledProcessList.RemoveAt(selectedRowIndex);
                TaskListManager.ConfigSubsystem.RemoveScheduledProcess(selectedRowIndex);
                RebuildScheduledTasks();
            }
            catch (Exception ex)
            {
                // Failures are written to the console and shown to the user; the displayed list is
                // not restored if removal from configuration fails.
                Console.WriteLine(ex);
                Rtx64Exception.DisplayException(ex);
            }
        }

        private void ScheduledTaskDataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // While the drag popup is open the selection follows the pointer, so the Remove button
            // and the drag markers are left untouched.
            if (Popup1.IsOpen) return;
            var rowIndex = ScheduledTaskDataGrid.SelectedIndex;
            // Remove is enabled exactly when a row is selected.
            if (rowIndex < 0)
            {
                RemoveButton.IsEnabled = false;
            }
            else
            {
                RemoveButton.IsEnabled = true;
            }

            var n = 0;
            foreach (var item in TaskListManager.ScheduledProcessCollection.ScheduledProcessCollection)
            {

                // Marks only the selected item for the drag indicator; index -1 marks none.
                item.ShowDrag = n == rowIndex;
                n++;
            }
        }

        private void ScheduledTaskDataGrid_OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Only rows whose item implements IConfigScheduledProcess get a menu, and an existing
            // menu on a recycled row is kept.
            if (!(e.Row.Item is IConfigScheduledProcess configScheduledProcess)) return;
            Dispatcher.Invoke(() =>
            {
                if (e.Row.ContextMenu == null)
                {
                    var contextMenu = new ContextMenu();
                    var miRemoveScheduledTaskEnable = new MenuItem { Header = "Remove scheduled task" };
                    miRemoveScheduledTaskEnable.Click += (RemoveTaskMenuItemOnClick);
                    contextMenu.Items.Add(miRemoveScheduledTaskEnable);
                    e.Row.ContextMenu = contextMenu;
                }
            });
        }

        private void RemoveTaskMenuItemOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Acts on the grid's selected row, not necessarily the row that was right-clicked.
            var selectedRowIndex = ScheduledTaskDataGrid.SelectedIndex;
            if (MessageBox.Show(this, "Are you sure you want to remove this scheduled task from the Subsystem startup routine?", Title, MessageBoxButton.YesNo) !=
                MessageBoxResult.Yes)
                return;
            try
            {
                // Unlike RemoveButtonOnClick, this path does not call RebuildScheduledTasks, so
                // the remaining items keep their previous order numbers.
                ScheduledProcessList.RemoveAt(selectedRowIndex);
                TaskListManager.ConfigSubsystem.RemoveScheduledProcess(selectedRowIndex);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Rtx64Exception.DisplayException(ex);
            }
        }

        #endregion

        #region Details

        private void UpDateDetailsSortDirectionText(FrameworkElement parent, string columnName, ListSortDirection sortDirection)
        {
            // The four arrow TextBlocks are looked up by name in the namescope of the details grid
            // that raised the sort. If any one of them is missing, the method returns without
            // changing anything.
            var td = parent.FindName("ThreadTidSort") as TextBlock;
            var tc = parent.FindName("ThreadCpuSort") as TextBlock;
            var ta = parent.FindName("ThreadAffinitySort") as TextBlock;
            var ts = parent.FindName("ThreadStatusSort") as TextBlock;
            if (td == null || tc == null || ta == null || ts == null)
                return;
            var s = sortDirection == ListSortDirection.Ascending ? AscendingString : DescendingString;
            td.Text = "";
            tc.Text = "";
            ta.Text = "";
            ts.Text = "";

            // Accepted paths are tid, cpu, affinity and threadstatus, compared after lower-casing;
            // any other path throws.
            switch (columnName.ToLowerInvariant())
            {
                case "tid":
                    td.Text = s;
                    break;
                case "cpu":
                    tc.Text = s;
                    break;
                case "affinity":
                    ta.Text = s;
                    break;
                case "threadstatus":
                    ts.Text = s;
                    break;
                default:
                    throw new Exception("Invalid sort column " + columnName);
            }
        }

        private void DetailsDataGridSorting(object sender, DataGridSortingEventArgs e)
        {
            var column = e.Column;
            // The same toggle logic as the main grid, but nothing is written to Settings, so
            // details-grid sorts are not restored at the next start.
            if (e.Column == null) return;
            if (column.SortDirection == null)
            {
                column.SortDirection = ListSortDirection.Descending;
            }

            var sortDirection = column.SortDirection == ListSortDirection.Ascending ?
                ListSortDirection.Descending :
                ListSortDirection.Ascending;
            UpDateDetailsSortDirectionText(sender as FrameworkElement, column.SortMemberPath, sortDirection);
        }

        /// <summary>
        /// Picks up the preview mouse down that is needed to open the details.
        /// And need to override the expanded default highlighted and set to WhiteSmoke.
        /// //https://msdn.microsoft.com/en-us/library/bb613547(v=vs.110).aspx
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ShowDetailsOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the clicked row's details by flipping its selection. open is the opposite of
            // the item's IsSelected flag, which TaskManagerDataGrid_OnRowDetailsVisibilityChanged
            // keeps in step with whether the details are visible.
            var pos = e.GetPosition(TaskManagerDataGrid);
            var row = UiHelpers.TryFindFromPoint<DataGridRow>(TaskManagerDataGrid, pos);

            var processInfo = row.Item as ProcessInfo;
            if (processInfo == null) return;
            var open = !processInfo.IsSelected;
            // Nothing changes when the row's selection already matches the wanted state.
            if (row.IsSelected == open) return;

            // If we are not closing (it is the same row) we want
            // to prevent the mouse handler from deselecting the row
            if (!open)
                e.Handled = true;

            // The row.Focus call must be done before selecting the row.
            // The async DataGridRow.IsSelected binding messes things up.
            row.Focus();
            row.IsSelected = open;
            // Forces a redraw so the row's highlight reflects the new selection straight away.
            InvalidateVisual();
        }

        private void TaskManagerDataGrid_OnRowDetailsVisibilityChanged(object sender, DataGridRowDetailsEventArgs e)
        {
            // Keeps ProcessInfo.IsSelected equal to the row's details visibility, which is the
            // flag ShowDetailsOnPreviewMouseDown reads on the next click.
            var pi = e.Row.Item as ProcessInfo;
            if (pi == null) return;
            var v = e.Row.DetailsVisibility;
            pi.IsSelected = v == Visibility.Visible;
        }

        #endregion

        #region Events from Tool
        
            private void RefreshCommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {     
                // Manual refresh is offered only while the refresh rate is paused.
                e.CanExecute = Settings.Default.RefreshRatePause;
            }

            private void RefreshCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Raises both request flags; whatever reads CpuRefresh and ProcessRefresh does the
                // actual refresh.
                CpuRefresh = true;
                ProcessRefresh = true;
            }

            private void CloseCommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }

            private void CloseCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Closing this way runs the Closing handler, which saves the settings and releases
                // the mutex.
                Close();
            }

            private void HelpCommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }

            private void HelpCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Same queued help launch as the help button.
                Application.Current.Dispatcher.BeginInvoke((Action)(() => Help.LaunchHelp(HelpTopic)));
            }

            private void AboutCommanBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }

            private void StartTaskCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                using (new Trace(sender, e))
                {
                    // OpenScheduledTask is true only when the command parameter's text is "false",
                    // compared ignoring case; any other parameter text leaves it false.
                    StartTaskWindow = new StartTask { Owner = this, OpenScheduledTask = string.Compare(e.Parameter.ToString(), "false", StringComparison.CurrentCultureIgnoreCase) == 0 };
                    StartTaskWindow.ShowDialog();
                }
            }

            private void SetRefreshRateCommanBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }

            private void SetRefreshRateCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Exactly one of the four rate flags ends up true when the parameter names a rate
                // (compared ignoring case); an unrecognised parameter leaves all four false.
                var originalSetting = Settings.Default.RefreshRatePause;
                Settings.Default.RefreshRateHigh = string.Compare(e.Parameter.ToString(), "High", StringComparison.CurrentCultureIgnoreCase) == 0;
                Settings.Default.RefreshRateMedium = string.Compare(e.Parameter.ToString(), "Medium", StringComparison.CurrentCultureIgnoreCase) == 0;
                Settings.Default.RefreshRateLow = string.Compare(e.Parameter.ToString(), "Low", StringComparison.CurrentCultureIgnoreCase) == 0;
                Settings.Default.RefreshRatePause = string.Compare(e.Parameter.ToString(), "Pause", StringComparison.CurrentCultureIgnoreCase) == 0;

                // The label changes only when the pause state flips: pausing shows "Paused", and
                // leaving pause shows "60 seconds" whichever rate was chosen.
                if (originalSetting != Settings.Default.RefreshRatePause)
                {
                    PauseLable.Content = Settings.Default.RefreshRatePause ? "Paused" : "60 seconds";
                }
            }

            private void StartTaskCommanBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }

            private void AboutCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {   
                // Modal About dialog owned by this window.
                new About { Owner = this }.ShowDialog();
            }

           private void LaunchSetColumnsCommandBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = true;
            }


           private void LaunchSetColumnsCommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // The dialog is preloaded with the current visibility settings, and they are
                // copied back only when it returns true.
                var dlg = new SelectColumns
                {
                    ShowCpu = Settings.Default.CpuVisibility,
                    ShowAffinity = Settings.Default.AfinityVisibility,
                    ShowPid = Settings.Default.PidVisibility,
                    ShowScheduled = Settings.Default.ScheduledVisibility, 
                    Owner = this
                };
                var result = dlg.ShowDialog();
                // A cancelled or closed dialog, giving false or null, leaves every visibility
                // setting unchanged.
                if (result == null || !(bool) result) return;
                Settings.Default.CpuVisibility = dlg.ShowCpu;
                Settings.Default.AfinityVisibility = dlg.ShowAffinity;
                Settings.Default.PidVisibility = dlg.ShowPid;
                Settings.Default.ScheduledVisibility = dlg.ShowScheduled;
            }

            private void AlwaysOnTopMenuItem_OnChecked(object sender, RoutedEventArgs e)
            {
                // Only the setting is changed here; the checked and unchecked handlers set it true
                // and false respectively.
                Settings.Default.AlwaysOnTop = true;
            }

            private void AlwaysOnTopMenuItem_OnUnchecked(object sender, RoutedEventArgs e)
            {
                Settings.Default.AlwaysOnTop = false;
            }

        #endregion

        #region Select Buckets

            private void CpuListBox_OnLoaded(object sender, RoutedEventArgs e)
            {
                // Rebuilds the list on each Loaded, so loading it again replaces the items rather
                // than appending to them.
                CpuListBox.SelectionMode = SelectionMode.Single;
                CpuListBox.Items.Clear();
                int windowsProcessors;
                int rtx64Processors;
                // Processor counts come from a short-lived Subsystem instance, disposed as soon as
                // both counts have been read.
                using (var ss = new Subsystem())
                {
                    windowsProcessors = (int)ss.WindowsProcessors;
                    rtx64Processors = (int)ss.RtssProcessorsActual;
                }
                // Add Windows processors to the list
                for (var i = 0; i < windowsProcessors; i++)
                {
                    // One item per Windows processor, each holding a 60-pixel graph beside two
                    // stacked labels.
                    var lbi = new ListBoxItem
                    {
                        Cursor = Cursors.Hand,
                        Margin = new Thickness(5, 5, 5, 5)
                    };
                    // Create a new grid that will be the container for the graph and label.
                    var containerGrid = new Grid();
                    // Define two columns, First for the Graph and second for the text label.
                    containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                    // The second column takes the remaining width for the core name and CPU
                    // labels.
                    containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // Define one row that will hold the label and can be pushed down
                    containerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // Create the graph and fill it with the default CPU color to represent a default CPU of 0%
                    var graph = new Graph
                    {
                        Fill = new SolidColorBrush(Color.FromArgb(0x28, 0x01, 0x78, 0xD6)),
                        Stroke = new SolidColorBrush(Color.FromRgb(0x01, 0x78, 0xD6)),
                        DrawGrid = false
                    };
                    // Add the graph to the container grid.
                    containerGrid.Children.Add(graph);
                    // Tell the container grid where to place the graph (column 0)
                    Grid.SetColumn(graph, 0);
                    // Create a grid to house the core label and the cpu label.
                    var linebreakGrid = new Grid();
                    // Add the grid to the container grid
                    containerGrid.Children.Add(linebreakGrid);
                    // Tell the container grid where to place the grid (column 1)
                    Grid.SetColumn(linebreakGrid, 1);
                    // Define two rows to hold the core label and the cpu label
                    linebreakGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    // The second row has a fixed 20-pixel height for the CPU percentage label.
                    linebreakGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                    // Add the label that explains what core this graph represents.
                    var cpuCoreLabel = new Label
                    {
                        FontSize = 16,
                        FontWeight = FontWeights.Normal,
                        Content = $"Core {i} (Windows)",
                        // Set the vertical alignment of the text to top.
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    // Add the label to the line break grid
                    linebreakGrid.Children.Add(cpuCoreLabel);
                    // Set the rown (0) where the label will be placed
                    Grid.SetRow(cpuCoreLabel, 0);
                    // Create a new label for showing the cpu percentage
                    var cpuLabel = new Label
                    {
                        FontSize = 14,
                        FontWeight = FontWeights.Normal,
                        // Again move the text to the top
                        VerticalAlignment = VerticalAlignment.Top,
                        // A negative top margin pulls it up a little.
                        Margin = new Thickness(0, -10, 0, 0)
                    };
                    // Create a binding to the correct Core<number>Cpu property object.
                    var binding = new Binding($"Core{i}Cpu")
                    {
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    // Assign this binding to the label
                    cpuLabel.SetBinding(ContentProperty, binding);
                    // Add the label to the second row of the stacker
                    linebreakGrid.Children.Add(cpuLabel);
                    // Tell the second grid where to place the label (row 1)
                    Grid.SetRow(cpuLabel, 1);
                    // Set the container grid to the content of the item in the list box.
                    lbi.Content = containerGrid;
                    // Add the item to the list of Core items in the list box
                    CpuListBox.Items.Add(lbi);
                    // Grab the reference to the CPU array from the TaskListManager
                    // And make sure we still have values in the list.
                    if (TaskListManager.Buckets.Count > i)
                    {
                        // Add the array to the graphing engine
                        graph.TabulaList = TaskListManager.Buckets[i];
                    }
                }

                // Add RTX64 subsystem processors to the list
                for (var i = 0; i < rtx64Processors; i++)
                {
                    // Subsystem processors follow the Windows ones. Example: with 4 Windows
                    // processors and 2 more, items 4 and 5 are labelled "Core 4" and "Core 5" and
                    // bound to Core4Cpu and Core5Cpu.
                    var lbi = new ListBoxItem
                    {
                        Cursor = Cursors.Hand,
                        Margin = new Thickness(5, 5, 5, 5)
                    };
                    var containerGrid = new Grid();
                    containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                    containerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    containerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    var graph = new Graph
                    {
                        Fill = new SolidColorBrush(Color.FromArgb(0x28, 0xbf, 0x2e, 0x1a)),
                        Stroke = new SolidColorBrush(Color.FromRgb(0xbf, 0x2e, 0x1a)),
                        DrawGrid = false
                    };
                    containerGrid.Children.Add(graph);
                    Grid.SetColumn(graph, 0);
                    // Only the subsystem graphs are reset before a data list is attached.
                    graph.ResetData();
                    var linebreakGrid = new Grid();
                    containerGrid.Children.Add(linebreakGrid);
                    Grid.SetColumn(linebreakGrid, 1);
                    linebreakGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    linebreakGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                    var cpuCoreLabel = new Label
                    {
                        FontSize = 16,
                        FontWeight = FontWeights.Normal,
                        Content = $"Core {windowsProcessors + i} (RTX64)",
                        VerticalAlignment = VerticalAlignment.Top
                    };

                    linebreakGrid.Children.Add(cpuCoreLabel);
                    Grid.SetRow(cpuCoreLabel, 0);

                    var cpuLabel = new Label
                    {
                        FontSize = 14,
                        FontWeight = FontWeights.Normal,
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(0, -10, 0, 0)
                    };
                    
                    // The binding index continues past the Windows processors, so CoreNCpu names
                    // stay unique across both groups.
                    var binding = new Binding($"Core{windowsProcessors + i}Cpu")
                    {
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    cpuLabel.SetBinding(ContentProperty, binding);
                    linebreakGrid.Children.Add(cpuLabel);
                    Grid.SetRow(cpuLabel, 1);

                    lbi.Content = containerGrid;
                    CpuListBox.Items.Add(lbi);

                    // Buckets is indexed the same way as the list, and a graph gets data only when
                    // TaskListManager already holds a bucket for that index. TaskListManager must
                    // exist before the list box loads.
                    if (TaskListManager.Buckets.Count > windowsProcessors + i)
                    {
                        graph.TabulaList = TaskListManager.Buckets[windowsProcessors + i];
                    }
                }

                // After Clear the selection is -1, so setting 0 raises SelectionChanged. The
                // explicit SetBindings call binds the labels even when no bucket exists for core
                // 0.
                CpuListBox.SelectedIndex = 0;
                SetBindings(CpuListBox.SelectedIndex);
            }

            /// <summary>
            /// Used to bind the core counters when a cpu is selected which does not have a binding
            /// </summary>
            /// <param name="index"></param>
            private void SetBindings(int index)
            {
                // Rebinds the four detail labels to the given core's Cpu, Processors, Threads and
                // Handles properties. An index of 64 or more names properties that do not exist.
                var binding = new Binding($"Core{index}Cpu")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // Each call creates a new Binding object, which replaces the label's earlier
                // binding and any value set directly on it.
                CpuUtilizationLable.SetBinding(ContentProperty, binding);

                binding = new Binding($"Core{index}Processors")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                ProcessorsLable.SetBinding(ContentProperty, binding);

                binding = new Binding($"Core{index}Threads")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                ThreadsLable.SetBinding(ContentProperty, binding);

                binding = new Binding($"Core{index}Handles")
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                HandlesCountLable.SetBinding(ContentProperty, binding);


            }

            private void CpuListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // Opens a Subsystem on every selection change to decide which group the selected
                // index falls in.
                int windowsProcessors;
                using (var ss = new Subsystem())
                {
                    windowsProcessors = (int)ss.WindowsProcessors;
                }
                var index = CpuListBox.SelectedIndex;
                // The big graph is cleared before it is recoloured and given the new core's data
                // list.
                CpuGraphElement.ResetData();
                // if the selected index hasn't been destroyed
                if (index >= 0)
                {
                    string text;
                    // An index at or past the Windows processor count belongs to the subsystem
                    // group and gets the second colour scheme.
                    if (index >= windowsProcessors)
                    {
                        // This is RTX64
                        text = "RTX64";
                        // Set the CPU color to a red color
                        CpuGraphElement.Fill = new SolidColorBrush(Color.FromArgb(0x28, 0xbf, 0x2e, 0x1a));
                        CpuGraphElement.Stroke = new SolidColorBrush(Color.FromRgb(0xbf, 0x2e, 0x1a));
                    }
                    else
                    {
                        // This is Windows
                        text = "Windows";
                        // Set the CPU color to a blue color
                        CpuGraphElement.Fill = new SolidColorBrush(Color.FromArgb(0x28, 0x01, 0x78, 0xD6));
                        CpuGraphElement.Stroke = new SolidColorBrush(Color.FromRgb(0x01, 0x78, 0xD6));
                    }

                    // Invalidate the graph to make sure the graph stays with max spikes, connecting to the end of the stack.
                    CpuGraphElement.InvalidateVisual();

                    // Display the Core number
                    var newText = $"Core {index} ({text})";
                    // Example: index 5 with 4 Windows processors shows "Core 5 (RTX64)".
                    CoreGraphTextBlock.Text = newText;

                    // Set the collection into the graph
                    if (TaskListManager.Buckets != null && TaskListManager.Buckets.Count > index)
                    {
                        // The labels are rebound only when a bucket exists for this index;
                        // otherwise they stay on the previous core's properties.
                        CpuGraphElement.TabulaList = TaskListManager.Buckets[index];
                        SetBindings(index);
                    }

                }
                else
                {
                    // Clear the Core Block and Graph object since it is not longer considered valid.
                    CoreGraphTextBlock.Text = "";
                    // Assigning Content directly replaces the label's binding, and the next
                    // SetBindings call restores it.
                    CpuUtilizationLable.Content = "0 %";
                }

            }

            /// <summary>
            /// Raises a change for "CpuGraphText"; the name does not end with "cpu", so the graph
            /// branch in OnNotifyPropertyChanged skips it.
            /// </summary>
            public string CpuGraphText
            {
                get { return _cpuGraphText; }
                set
                {
                    _cpuGraphText = value;
                    OnNotifyPropertyChanged("CpuGraphText");
                }
            }
            /// <summary>
            /// Backing text for CpuGraphText, starting as an empty string.
            /// </summary>
            private string _cpuGraphText = "";

            #endregion
    }
}
