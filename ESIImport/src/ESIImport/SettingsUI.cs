/*
 * Switches the settings area between device views, module views and hint messages. ShowDevice and
 * ShowModule hide all six views, bind the given view models to one set of three, and show that set
 * with the three tabs. HideAllTabs hides both the views and the tabs. The open-database and
 * select-device messages are computed at construction and again whenever SaveFileName changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESIBase;
using ESIParser;
using GalaSoft.MvvmLight.Command;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;

namespace ESIImport
{
	class SettingsUI
	{
		readonly PropertiesView _propertiesView;
		readonly CoeView _coeView;
		readonly ProcessDataView _processDataControl;

		readonly ModulePropertiesView _modulePropertiesView;
		readonly ModuleCoeView _moduleCoeView;
		readonly ModuleProcessDataView _moduleProcessDataView;

		readonly TabItem _propertiesTab;
		readonly TabItem _coeTab;
		readonly TabItem _processDataTab;
		readonly TextBlock _tbSelectOrAddDeviceMessage;
		readonly TextBlock _tbOpenDbMessage;

		readonly ImportListOwner _importListOwner;
		readonly Selection _selection;
		readonly ICurrentDBInfo _currentDBInfo;

		/// <summary>
		/// Lists all six views so each Show method can hide everything before revealing one set.
		/// </summary>
		readonly List<UserControl> _uiList;

		bool _hasImportItem;

		public SettingsUI(
			PropertiesView propertiesView,
			CoeView coeView,
			ProcessDataView processDataControl,
			ModulePropertiesView modulePropertiesView, 
			ModuleCoeView moduleCoeView,
			ModuleProcessDataView moduleProcessDataView,
			TabItem propertiesTab,
			TabItem coeTab,
			TabItem processDataTab,
			TextBlock tbSelectOrAddDeviceMessage,
			TextBlock tbOpenDbMessage,
			ImportListOwner importListOwner,
			ICurrentDBInfo currentDBInfo,
			Selection selection,
			Style coeCommandListItemStyle
		) {
			_currentDBInfo = currentDBInfo;

			_propertiesView = propertiesView;
			_coeView = coeView;
			_processDataControl = processDataControl;

			_modulePropertiesView = modulePropertiesView;
			_moduleCoeView = moduleCoeView;
			_moduleProcessDataView = moduleProcessDataView;

			_propertiesTab = propertiesTab;
			_coeTab = coeTab;
			_processDataTab = processDataTab;

			_tbSelectOrAddDeviceMessage = tbSelectOrAddDeviceMessage;
			_tbOpenDbMessage = tbOpenDbMessage;

			_importListOwner = importListOwner;
			_selection = selection;

			_uiList = new List<UserControl> { _propertiesView, _coeView, _processDataControl,

			_modulePropertiesView, _moduleCoeView, _moduleProcessDataView, };

			CoeCommandListItemStyle = coeCommandListItemStyle;

			RefreshSelectMessage();
			// Only SaveFileName notifications trigger this refresh.
			currentDBInfo.DoWhenPropertyChanged(RefreshSelectMessage, nameof(ICurrentDBInfo.SaveFileName));
		}

		public Style CoeCommandListItemStyle { get; }

		/// <summary>
		/// With no database open, only the open-database message shows. With one open, the select
		/// message shows unless a device or module is selected. Its text asks for a selection when
		/// the import list has entries, and otherwise gives the hint for adding devices from ESI.
		/// </summary>
		void RefreshSelectMessage() {
			_tbOpenDbMessage.Visibility =
				_currentDBInfo.NoSaveFileName ? Visibility.Visible : Visibility.Collapsed;

			_tbSelectOrAddDeviceMessage.Visibility =
				_currentDBInfo.NoSaveFileName ? Visibility.Collapsed
				: _selection.IsDeviceOrModuleSelected ? Visibility.Collapsed : Visibility.Visible;

			_tbSelectOrAddDeviceMessage.Text =
				_importListOwner.ImportList.Any() ? LAN.SELECT_DEVICE_OR_MODULE : SelectHint();

		}

		/// <summary>
		/// Builds three lines, the middle one empty, joined with Environment.NewLine.
		/// </summary>
		internal static string SelectHint() {
			var sb = new List<string> {
				"Add devices from ESI:",
				"",
				"• File → " + LAN.ADD_DEVICES_FROM_ESI,
			};
			return string.Join(Environment.NewLine, sb);
		}

		public void ShowDevice(ProcessDataVM processDataVM, PropertiesVM propertiesVM, CoeVM coeVM) {
			// In WPF, Hidden views still take layout space, unlike Collapsed ones.
			_uiList.ForEach(view => view.Visibility = Visibility.Hidden);

			_processDataControl.DataContext = processDataVM;
			_propertiesView.DataContext = propertiesVM;
			_coeView.DataContext = coeVM;

			// Only the device views are shown again; the module views stay hidden.
			_processDataControl.Visibility = Visibility.Visible;
			_propertiesView.Visibility = Visibility.Visible;
			_coeView.Visibility = Visibility.Visible;

			_propertiesTab.Visibility = Visibility.Visible;
			_coeTab.Visibility = Visibility.Visible;
			_processDataTab.Visibility = Visibility.Visible;
			// The select message is hidden whenever a device's settings are shown.
			_tbSelectOrAddDeviceMessage.Visibility = Visibility.Hidden;
		}

		public void ShowModule(ModuleProcessDataVM moduleProcessDataVM, ModulePropertiesVM modulePropertiesVM, ModuleCoeVM moduleCoeVM)
		{
			_uiList.ForEach(view => view.Visibility = Visibility.Hidden);

			_moduleProcessDataView.DataContext = moduleProcessDataVM;
			_modulePropertiesView.DataContext = modulePropertiesVM;
			_moduleCoeView.DataContext = moduleCoeVM;

			// Mirrors ShowDevice, but for the module views.
			_moduleProcessDataView.Visibility = Visibility.Visible;
			_modulePropertiesView.Visibility = Visibility.Visible;
			_moduleCoeView.Visibility = Visibility.Visible;

			_propertiesTab.Visibility = Visibility.Visible;
			_coeTab.Visibility = Visibility.Visible;
			_processDataTab.Visibility = Visibility.Visible;
			_tbSelectOrAddDeviceMessage.Visibility = Visibility.Hidden;
		}

		public void HideAllTabs() {

			_uiList.ForEach(view => view.Visibility = Visibility.Hidden);

			_propertiesTab.Visibility = Visibility.Hidden;
			_coeTab.Visibility = Visibility.Hidden;
			_processDataTab.Visibility = Visibility.Hidden;
			if (_hasImportItem)
				_tbSelectOrAddDeviceMessage.Visibility = Visibility.Visible;
		}
	}
}
