/*
 * Edits one CoE init command. Assigning InitCommand spreads the command's comment, index,
 * subindex, data bytes, adapt flag and access mode into bindable properties, and SaveInitCommand
 * later parses those properties back into the same command object. Each property setter raises
 * PropertyChanging, pushes an undo entry and marks Dirty before storing, then raises
 * PropertyChanged. The control is its own DataContext, so bindings in its markup resolve against
 * these properties. The command name switches to an edit box on click, and a dialog edits the
 * access mode.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESIBase;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for COECommandUserControl.xaml
    /// </summary>
    public partial class COECommandUserControl : UserControl, INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Set to true by both notification helpers, so any property assignment marks the control
        /// changed, loading a command included; nothing here sets it back to false.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Kept in step by the AccessModeValue setter; assigning this string directly leaves
        /// _accessMode as it was.
        /// </summary>
        private string _accessModeString;
        public string AccessModeString
        {

            get
            {
                return _accessModeString;
            }

            set
            {
                OnNotifyPropertyChanging(value);
                _accessModeString = value;
                OnNotifyPropertyChanged();
            }
        }

        private AccessModeType _accessMode;
        public AccessModeType AccessModeValue
        {
            get
            {
                return _accessMode;
            }

            set
            {

                OnNotifyPropertyChanging(value);
                _accessMode = value;

                // Goes through the AccessModeString setter, so one access mode change pushes two
                // undo entries.
                AccessModeString = _accessMode.ToString();

                OnNotifyPropertyChanged();
            }
        }

        private bool _adaptAutomatically;
        public bool AdaptAutomatically
        {

            get
            {
                return _adaptAutomatically;
            }

            set
            {
                OnNotifyPropertyChanging(value);
                _adaptAutomatically = value;
                OnNotifyPropertyChanged();
            }

        }

        private string _index;
        public string Index
        {
            get
            {
                return _index;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        private string _subIndex;
        public string SubIndex
        {
            get
            {
                return _subIndex;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _subIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        private string _data;
        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                OnNotifyPropertyChanging(value);
                _data = value;
                OnNotifyPropertyChanged();

            }
        }

        private string _initCommandName;
        public string InitCommandName
        {
            get
            {
                return _initCommandName;
            }

            set
            {
                OnNotifyPropertyChanging(value);
                _initCommandName = value;
                OnNotifyPropertyChanged();
            }

        }
        /// <summary>
        /// SaveInitCommand writes into the object held here and dereferences it without a null
        /// check, so InitCommand must be assigned before saving.
        /// </summary>
        private ESIParser.KSCoEInitCommand _initCommand;
        public ESIParser.KSCoEInitCommand InitCommand
        {
            get
            {
                return _initCommand;
            }
            // Each derived property below is set through its own setter, so loading a command
            // pushes one undo entry for InitCommand plus one for each of those properties.
            set
            {
                OnNotifyPropertyChanging(value);
                _initCommand = value;
                InitCommandName = _initCommand.Comment;
                Index = _initCommand.Index.ToHexString();
                SubIndex = _initCommand.SubIndex.ToHexString();
                // Bytes become "#x" followed by two hex digits each: { 0x0A, 0xFF } gives
                // "#x0AFF". A missing container or byte list gives "", which SaveInitCommand takes
                // as "leave the bytes alone".
                if (_initCommand.Data != null && _initCommand.Data.Data != null)
                {
                    StringBuilder sb = new StringBuilder("#x");
                    foreach (var item in _initCommand.Data.Data)
                    {
                        sb.AppendFormat("{0:X2}", item);
                    }

                    Data = sb.ToString();
                }
                else
                    Data = "";

                // With no Data container, AdaptAutomatically keeps whatever value the previous
                // command left.
                if (_initCommand.Data != null)
                    AdaptAutomatically = _initCommand.Data.AdaptAutomatically;

                // Wraps the command's raw access mode; SaveInitCommand writes it back through Val.
                AccessModeValue = new AccessModeType(_initCommand.AccessMode);

                OnNotifyPropertyChanged();
            }
        }

        public void SaveInitCommand()
        {
            _initCommand.Comment = InitCommandName;
            _initCommand.Index = Index.ReadHexDecValue();
            _initCommand.SubIndex = SubIndex.ReadHexDecValue();
            // Created here so AdaptAutomatically has somewhere to be stored even when no bytes are
            // parsed.
            if (_initCommand.Data == null)
                _initCommand.Data = new ESIParser.CoEInitCmdData();
            _initCommand.Data.AdaptAutomatically = AdaptAutomatically;

            _initCommand.AccessMode = AccessModeValue.Val;

            // With an empty Data string, or one holding anything but hex digits after its leading
            // '#', ' ' and 'x', the command's existing bytes are left as they were.
            if (Data.Length > 0 && System.Text.RegularExpressions.Regex.IsMatch(Data, @"^[# x]*[0-9A-Fa-f]*\z"))
            {
                if (_initCommand.Data.Data == null)
                    _initCommand.Data.Data = new System.Collections.ObjectModel.ObservableCollection<byte>();

                // Strips any leading mix of '#', ' ' and 'x', so "#x0A1B" leaves "0A1B" for the
                // byte loop.
                string parse = Data.TrimStart(new char[3] { '#', ' ', 'x' });
                // Cleared before refilling so bytes from the earlier value don't survive a shorter
                // new string.
                _initCommand.Data.Data.Clear();
                // Reads two hex digits per byte: "0A1B" gives 0x0A, 0x1B. With an odd count, the
                // last one-digit chunk falls to the second parse, so "0A1" gives 0x0A, 0x01.
                for (int p = 0; p < parse.Length; p += 2)
                {
                    // Stays 0 if both parses below fail, and that 0 is still added as a byte.
                    byte num = 0;
                    try
                    {
                        num = byte.Parse(parse.Substring(p, 2), System.Globalization.NumberStyles.HexNumber);
                    }
                    catch
                    {
                        try
                        {
                            num = byte.Parse(parse.Substring(p), System.Globalization.NumberStyles.HexNumber);
                        }
                        catch { }
                    }
                    _initCommand.Data.Data.Add(num);
                }
            }

        }


        /// <summary>
        /// DataContext is this control, so its markup binds to the properties above.
        /// </summary>
        public COECommandUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Swaps the read-only name for the edit box, filled with the current name and focused so
        /// typing starts at once.
        /// </summary>
        private void CommandName_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CommandNameEdit.Text = CommandName.Text;
            CommandName.Visibility = Visibility.Hidden;
            CommandNameEdit.Visibility = Visibility.Visible;
            CommandNameEdit.Focus();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Return commits the name; losing focus commits it as well, so both paths end in the same
        /// method.
        /// </summary>
        private void CommandNameEdit_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                CopyEditCommandNameToCommandName();
        }

        private void CommandNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            CopyEditCommandNameToCommandName();
        }

        private void CopyEditCommandNameToCommandName()
        {
            // An empty edit box keeps the previous name while still switching back to the
            // read-only view.
            if (!string.IsNullOrEmpty(CommandNameEdit.Text))
                CommandName.Text = CommandNameEdit.Text;
            CommandName.Visibility = Visibility.Visible;
            CommandNameEdit.Visibility = Visibility.Hidden;
            this.InvalidateVisual();
        }

        /// <summary>
        /// The dialog starts from the current access mode. ShowDialog returns bool?, and only true
        /// stores the result, through the setter so it is undoable; null or false leaves the mode
        /// unchanged.
        /// </summary>
        private void CustomAccess_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            COECustomAccessModes cam = new COECustomAccessModes();
            cam.Owner = MainWindow._this;
            cam.AccessMode = AccessModeValue;
            var result = cam.ShowDialog();
            if (result != null)
                if ((bool)result)
                    AccessModeValue = cam.AccessMode;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        /// <summary>
        /// CallerMemberName fills in the calling property's name. The handler is copied to a local
        /// so the null check and the call use the same delegate.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
            Dirty = true;
        }

        /// <summary>
        /// Called before the field changes. The undo entry records this control, the property name
        /// and the incoming value.
        /// </summary>
        protected virtual void OnNotifyPropertyChanging(object newValue = null, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (handler != null)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }

            UndoRedo.UndoPush(new UndoElement(this, propertyName, newValue));
            Dirty = true;
        }

        private void CoEInitCommandLoaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
