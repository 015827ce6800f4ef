/*
 * Code-behind for a callout control. It exposes its text as the CalloutText dependency property,
 * which defaults to an empty string, and keeps a named rectangle geometry sized to the text panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace RennoLix.KINGSTAR.AppCore
{
  /// <summary>
  /// Interaction logic for Callout.xaml
  /// </summary>
  public partial class Callout : UserControl
  {
    public static readonly DependencyProperty CalloutTextProperty = DependencyProperty.Register("CalloutText", typeof(string), typeof(Callout),
      new PropertyMetadata(""));

    public Callout()
    {
      InitializeComponent();
    }

    private void textPanel_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Pads the text panel by 20 horizontally and 16 vertically, so a 100x30 panel gives a 120x46
      // rectangle at the origin.
      Rectangle.Rect = new Rect(new Size(textPanel.ActualWidth + 20, textPanel.ActualHeight + 16));
    }

    public string CalloutText
    {
      get => (string)GetValue(CalloutTextProperty);
      set => SetValue(CalloutTextProperty, value);
    }
  }
}
