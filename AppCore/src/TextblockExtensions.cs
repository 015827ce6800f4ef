/*
 * Measures the width and height a string would need in a TextBlock's font family, style, weight,
 * stretch and size. The text is laid out left to right in the current culture at 1.0 pixels per
 * DIP.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class TextblockExtensions
    {
        /// <summary>
        /// 計算某Call在textblock內的文字範圍
        /// </summary>
        /// <param name="textBlock">要量測的Textblock</param>
        /// <param name="content">量測的類容</param>

        public static Size GetExpectedSizeForText(this TextBlock textBlock, string content)
        {
            // No maximum width is set, so the text is not wrapped. The brush does not affect the
            // measured size.
            var formattedText = new FormattedText
                (   content,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface
                        (   textBlock.FontFamily,
                            textBlock.FontStyle,
                            textBlock.FontWeight,
                            textBlock.FontStretch
                        ),
                    textBlock.FontSize,
                    Brushes.Black,
                    new NumberSubstitution(),
                    1.0
                );
            // FormattedText.Width leaves out trailing whitespace, and the TextBlock's padding is
            // not added to either dimension.
            return  new Size(formattedText.Width, formattedText.Height);
        }
    }
}
