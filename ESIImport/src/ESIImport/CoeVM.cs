/*
 * Presents a device's default and user CoE init commands as an editable list of KSCmdEditVM rows
 * and keeps that list in step with the device's command collection. The constructor wraps the
 * existing commands, then listens to the collection's ItemAddedRemoved event so model additions
 * and removals add or drop rows. Adding and removing go to the model first and reach Commands
 * through that handler. SortCmdsByEditVMs works the other way, rewriting the model in row order
 * while _isSorting mutes the handler.
 */
using System.Linq;
using RennoLix.KINGSTAR.AppCore;
using ESIParser;
using GalaSoft.MvvmLight.Command;

namespace ESIImport
{
    public class CoeVM : PropertyChangedBase
    {
        private readonly KSDeviceInfo _ksDevice;
        private readonly IUserInitCmdAdder _userInitCmdAdder;
        /// <summary>
        /// True only while SortCmdsByEditVMs clears and refills the model, so the change handler
        /// does not rebuild rows meanwhile.
        /// </summary>
        private bool _isSorting;

        private SmartCollection<KSCmdEditVM> _commands = new SmartCollection<KSCmdEditVM>();
        private RelayCommand<object> _removeCommand;

        public CoeVM(ICoeModel coeModel, KSDeviceInfo ksDevice, IUserInitCmdAdder userInitCmdAdder, DictionaryVM dictionaryVM)
        {
            CoeModel = coeModel;
            _ksDevice = ksDevice;
            _userInitCmdAdder = userInitCmdAdder;
            DictionaryVM = dictionaryVM;

            // Create view models
            ksDevice.DefaultAndUserInitCmds.Select(cmd => new KSCmdEditVM(cmd, Commands)).ForEach(editVM => Commands.Add(editVM));

            // New commands are appended to the end of Commands whatever their model index; removed
            // ones are found by checking each row's Model against e.OldItems.
            ksDevice.DefaultAndUserInitCmds.ItemAddedRemoved += (s, e) =>
            {
                if (_isSorting)
                {
                    return;
                }

                foreach (KSCoEInitCommand newCmd in e.NewItems)
                {
                    Commands.Add(new KSCmdEditVM(newCmd, Commands));
                }

                var removeVms = Commands.Where(cmd => e.OldItems.Contains(cmd.Model)).ToList();
                Commands.RemoveRange(removeVms);
            };
        }

        public ICoeModel CoeModel { get; }
        public DictionaryVM DictionaryVM { get; }

        public SmartCollection<KSCmdEditVM> Commands
        {
            get { return _commands; }
            private set
            {
                if (Equals(_commands, value))
                {
                    return;
                }

                _commands = value;
                RaisePropertyChanged("Commands");
            }
        }

        public void SortCmdsByEditVMs()
        {
            _isSorting = true;
            // Clearing and re-adding in row order makes the model's order match the list, for
            // example after rows are reordered. Without the flag, each Clear and Add would drop
            // and re-append rows and scramble Commands.
            _ksDevice.DefaultAndUserInitCmds.Clear();
            foreach (var editVM in Commands)
            {
                _ksDevice.DefaultAndUserInitCmds.Add(editVM.KSCmd);
            }

            _isSorting = false;
        }

        public void AddInitCommand()
        {
            // Adds a command with an empty text and two zero values through the adder; no row is
            // created here, since Commands only changes through the collection handler.
            _userInitCmdAdder.AddInitCommand("", 0, 0);
        }

        /// <summary>
        /// Created lazily once; the argument is taken as a KSCmdEditVM row, and removing its
        /// command from the model lets the handler drop the row.
        /// </summary>
        public RelayCommand<object> RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand<object>(arg =>
        {
            var editVM = arg as KSCmdEditVM;
            _ksDevice.DefaultAndUserInitCmds.Remove(editVM.KSCmd);
        }));
    }
}
