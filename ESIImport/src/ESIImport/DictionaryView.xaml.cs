/*
 * Code-behind that, each time the data context becomes a DictionaryVM, awaits that view model's
 * OnBoundToView, which may load the dictionary.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for DictionaryView.xaml
    /// </summary>
    public partial class DictionaryView : UserControl
    {
        public DictionaryView()
        {
            InitializeComponent();

            DataContextChanged += async (s, e) =>
            {
                if (!(DataContext is DictionaryVM viewModel))
                {
                    return;
                }

                await viewModel.OnBoundToView();
            };
        }
    }
}
