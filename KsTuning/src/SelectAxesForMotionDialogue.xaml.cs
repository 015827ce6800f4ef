/*
 * Shows the axes as checkable candidates and allows OK only while the number checked is within the
 * licensed count. Candidates past the licensed count start unchecked. Every candidate change
 * reruns the UI update, so the counter text, its colour and the OK button follow each toggle. The
 * caller reads DialogResult and the selection state in Candidates.
 */
using System.Collections.Generic;
using System.Linq;
using Kst = RennoLix.KINGSTAR.TuningCore;
using System.Windows;
using System.Collections.ObjectModel;

namespace KsTuning
{
    /// <summary>
    /// motion用に、軸のリストから複数の軸を選択させるための画面
    /// </summary>
    public partial class SelectAxesForMotionDialogue : Window
    {
        private readonly int _licensedAxes;

        // ユーザー選択用の候補
        public ObservableCollection<Kst.AxisSelectionCandidate> Candidates { get; }

        /// <summary>
        /// Recounts the checked candidates each time it is read.
        /// </summary>
        private int SelectedCount => Candidates.Count(a => a.IsSelected);


        /// <param name="axes">KINGSTARからロードして作ったAxisCamp</param>
        /// <param name="licensedAxes">現在使用中のライセンスに基づきサーボ軸接続数として使用可能な台数</param>
        public SelectAxesForMotionDialogue( IEnumerable<Kst.AxisCamp> axes, int licensedAxes )
        {
            InitializeComponent();
            Candidates = new ObservableCollection<Kst.AxisSelectionCandidate>(
                axes.Select(a => new Kst.AxisSelectionCandidate( a )).ToList()
            );
            // For example, 5 axes with licensedAxes 3 unchecks the 4th and 5th. The first three
            // keep the state given by their candidate wrapper.
            foreach(var packed in Candidates.Skip( licensedAxes ) )
            {
                // 使用できない軸は選択を解除する
                packed.IsSelected = false;
            }
      
            _licensedAxes = licensedAxes;
            this.listAxes.ItemsSource = Candidates;

            tbSendConfigToAxis.Text = string.Format( KsLanguage.LAN.SELECT_AXIS_FOR_MOTION, _licensedAxes );

            // Called once before the handlers are attached, so the counter is correct when the
            // window opens.
            updateUiBySelection();
            foreach( var axis in Candidates )
            {
                axis.PropertyChanged += ( s, e ) => updateUiBySelection();
            }

        }


        private void updateUiBySelection()
        {
            // For example, 4 checked with 3 licensed disables OK and turns the counter red.
            this.btnOK.IsEnabled = SelectedCount <= _licensedAxes;
            this.tbSelectedTarget.Foreground = this.btnOK.IsEnabled ? System.Windows.Media.Brushes.Black : System.Windows.Media.Brushes.Red;
            this.tbSelectedTarget.Text = string.Format( KsLanguage.LAN.SELECT_AND_MAX, SelectedCount, _licensedAxes );
        }

        private void btnOK_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
            Close();
        }

        private void btnSelectAll_Click( object sender, RoutedEventArgs e )
        {
            // Checking every axis can go over the license. OK then stays disabled until enough
            // axes are unchecked.
            foreach(var packed in Candidates )
            {
                packed.IsSelected = true;
            }
        }

        private void btnUnselectAll_Click( object sender, RoutedEventArgs e )
        {
            foreach(var packed in Candidates )
            {
                packed.IsSelected = false;
            }
        }
    }
}
