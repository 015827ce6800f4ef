/*
 * Edits the basic settings of an imported device: the sync signal generation mode, and the LRW and
 * mailbox protocol flags. The mode is held as a BindingItem and written back to the DC model. The
 * flags pass straight through to the device and mailbox models. A helper class turns
 * SyncEventsGeneration values into display labels and binding items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESIParser;
using GalaSoft.MvvmLight;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class BasicSettingsVM : PropertyChangedBase
    {
        readonly MailboxModel _mailboxModel;
        readonly DeviceModel _deviceModel;
        public BasicSettingsVM(DcModel dcModel, MailboxModel mailboxModel, DeviceModel deviceModel)
        {
            _mailboxModel = mailboxModel;
            _deviceModel = deviceModel;
            // The initial selection comes from the DC model and is set before the write-back below
            // is registered; later changes copy the enum into dcModel.SyncSignalGenerationStatus.
            SelectedDc = dcModel.SyncSignalGenerationStatus.ToBindingItem();
            this.DoWhenPropertyChanged(() => {
                dcModel.SyncSignalGenerationStatus = SelectedDcValue;
            }, nameof(SelectedDc));
        }
        BindingItem _selectedDc;
        public BindingItem SelectedDc
        {
            get { return _selectedDc; }
            set
            {
                if (EqualityComparer<BindingItem>.Default.Equals(_selectedDc, value))
                    return;

                _selectedDc = value;

                // The derived enum value is announced with the selection so bindings on either
                // refresh.
                RaisePropertyChanged(nameof(SelectedDcValue));
                RaisePropertyChanged();
            }
        }

        public SyncEventsGeneration SelectedDcValue => (SyncEventsGeneration) SelectedDc.Value;
        /// <summary>
        /// Builds new items on every read, one per SyncEventsGeneration value, in enum order.
        /// </summary>
        public IEnumerable<BindingItem> DcValues
        {
            get
            {
                var synEvents = Enum.GetValues(typeof(SyncEventsGeneration)).OfType<SyncEventsGeneration>();
                return synEvents.Select(a => a.ToBindingItem());
            }
        }

        /// <summary>
        /// This and the mailbox flags below skip equal values and otherwise write straight to their
        /// model, which holds the state; the view model stores none of its own.
        /// </summary>
        public bool MustUseLrwCommand
        {
            get { return _deviceModel.MustUseLrwCommand; }
            set
            {
                if (MustUseLrwCommand == value)
                    return;

                _deviceModel.MustUseLrwCommand = value;
                RaisePropertyChanged();
            }
        }
        public bool IsAoeSupported
        {
            get { return _mailboxModel.IsAoeSupported; }
            set
            {
                if (IsAoeSupported == value)
                    return;

                _mailboxModel.IsAoeSupported = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEoeSupported
        {
            get { return _mailboxModel.IsEoeSupported; }
            set
            {
                if (IsEoeSupported == value)
                    return;

                _mailboxModel.IsEoeSupported = value;
                RaisePropertyChanged();
            }
        }

        public bool IsFoeSupported
        {
            get { return _mailboxModel.IsFoeSupported; }
            set
            {
                if (IsFoeSupported == value)
                    return;

                _mailboxModel.IsFoeSupported = value;
                RaisePropertyChanged();
            }
        }
    }

    public static class SyncEventsGenerationExtensions
    {
        public static string ToTranslation(this SyncEventsGeneration value)
        {
            switch (value)
            {
                case SyncEventsGeneration.None:
                    return "No clock";
                case SyncEventsGeneration.Sync0:
                    return "Sync 0";
                case SyncEventsGeneration.Sync1:
                    return "Sync 1";
                case SyncEventsGeneration.Sync0And1:
                    return "Sync 0 & 1";
                // An unmapped value calls the debugger helper and then falls back to the enum's
                // name.
                default:
                    KDebugger.ThrowExceptionIfDebugOrUnitTest();
                    return value.ToString();
            }
        }

        /// <summary>
        /// Text and tooltip use the enum name, not ToTranslation, so Sync0And1 is shown as
        /// Sync0And1 rather than "Sync 0 &amp; 1".
        /// </summary>
        public static BindingItem ToBindingItem(this SyncEventsGeneration value)
        {
            return new BindingItem
            {
                Text = value.ToString(),
                ToolTip = value.ToString(),
                Value = value
            };
        }
    }
}
