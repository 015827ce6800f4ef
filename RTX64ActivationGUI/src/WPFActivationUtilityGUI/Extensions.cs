using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace WPFActivationUtilityGUI
{
    /// <summary>
    /// The Extensions class provides a number of functions to extend other classes.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// 		ToMonthNumber
        /// 		Brief:  	Accepts a month name and converts it to a month position
        /// 		Details:    Returns -1 if not found
        /// </summary>
        /// <param name="month"></param>
        /// <returns></returns>
        public static int ToMonthNumber(this string month)
        {
            if (string.IsNullOrEmpty(month))
            {
                return -1;
            }
            var count = 0;
            var lowerCase = month.Trim().ToLower();
            // Index 0 is the empty entry, so "jan" gives 1 and "dec" gives 12. Whitespace-only
            // input trims to "" and gives 0, not -1. Only three-letter names match, so "June"
            // gives -1.
            foreach (var m in MonthNames)
            {
                if (0 == string.Compare(lowerCase, m, StringComparison.CurrentCultureIgnoreCase))
                {
                    return count;
                }
                count++;
            }
            return -1;
        }

        /// <summary>
        /// Date is a string of dash separated parts, e.g. "17-jun-2015".
        /// Brief: Capitalize the month name (the second part) and keep the first three parts.
        /// "none" (any case) is returned capitalized as "None".
        /// If the date is empty or has fewer than three parts "none" is returned.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string SanitizedDate(this string date)
        {
            try
            {
                if (string.IsNullOrEmpty(date))
                {
                    return "none";
                }
                var sb = new StringBuilder();
                // Only the first letter is uppercased and the rest keeps its case, so "none" gives
                // "None" and "nONE" gives "NONE".
                if (0 == string.Compare(date, "none", StringComparison.CurrentCultureIgnoreCase))
                {
                    sb.Append(string.Format("{0}{1}", char.ToUpperInvariant(date[0]), date.Substring(1)));
                }
                else
                {
                    // Empty parts are dropped and parts after the third are ignored, so
                    // "17--jun-2015-x" gives "17-Jun-2015". Empty input returns lowercase "none".
                    var parts = date.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 3)
                        return "none";
                    sb.Append(string.Format("{0}-{1}{2}-{3}", parts[0], char.ToUpperInvariant(parts[1][0]), parts[1].Substring(1), parts[2]));
                }
                return sb.ToString();
            }
            catch
            {
                // The message includes the input so the failing value can be seen.
                throw new Exception("The Date given could not be parsed.  string of date: " + date);
            }
        }
        /// <summary>
        /// Masks stat:dt in the Tag property and is the true Tag value
        /// The tag value is just the full activation key.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetLicKey(this FrameworkElement element)
        {
            var tagstring = element.Tag.ToString();

            // Only the first "stat:", matched in any case, is removed, up to and including the
            // next "|". For example, "AAAA|stat:17-jun-2015|BBBB" gives "AAAA|BBBB". A null Tag
            // throws here.
            var datepos = tagstring.IndexOf("stat:", StringComparison.CurrentCultureIgnoreCase);

            if (datepos < 0)
                return tagstring;

            //find the end of the data command; end of subtag
            var loc = tagstring.IndexOf("|", datepos, StringComparison.CurrentCultureIgnoreCase);

            // With no "|" after it, everything from "stat:" to the end goes, so "KEY|stat:x" gives
            // "KEY|".
            if (loc < 0)    //if nothing found set it to the length to find the whole string.
                loc = tagstring.Length - 1;

            //We found the start of our tag in the string and now loc is the end of our data
            //remove the stat:data sub string
            tagstring = tagstring.Remove(datepos, loc + 1 - datepos);

            return tagstring;
        }

        /// <summary>
        /// Finds the center of a Rectangle given the size of a object that you'll be centering in that rectangle
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <returns>A point that is the screen placement of an objects top and left corner so that it will appear centered in the parent rectangle.</returns>
        public static Point Center(this Rect rect, double height, double width)
        {
            // Math.Max pins the point to the rectangle's left or top edge when the object is
            // larger. With Left 100 and Width 400, a 200-wide object gives 200, while a 600-wide
            // one gives 0, clamped to 100. Height comes before width in the parameters.
            var left = Math.Max((rect.Width - width) / 2 + rect.Left, rect.Left);
            var top = Math.Max((rect.Height - height) / 2 + rect.Top, rect.Top);
            return new Point(left, top);
        }

        //extension methods follow

        #region UI extensions
        /// <summary>
        /// Used to add a portion of a list that implements IEnumerable, used for ColumnDefinitions.
        /// </summary>
        /// <param name="columnDefinitionList">List to append to.</param>
        /// <param name="columns">The set of new columns.</param>
        public static void AddRange(this ColumnDefinitionCollection columnDefinitionList, IEnumerable columns)
        {
            // Each item is cast to ColumnDefinition, so any other item type throws.
            foreach (ColumnDefinition column in columns)
            {
                columnDefinitionList.Add(column);
            }
        }

        /// <summary>
        /// Used to add a portion of a list that implements IEnumerable, used for RowDefinitions.
        /// </summary>
        /// <param name="rowDefinitionList">List to append to.</param>
        /// <param name="rows">The set of new rows.</param>
        public static void AddRange(this RowDefinitionCollection rowDefinitionList, IEnumerable rows)
        {
            // Each item is cast to RowDefinition, so any other item type throws.
            foreach (RowDefinition row in rows)
            {
                rowDefinitionList.Add(row);
            }
        }

        /// <summary>
        /// Extends the Grid.SetRow method because that method cannot work with XAML references.
        /// </summary>
        /// <param name="element">UIElement to set the row on.</param>
        /// <param name="row">Row number to move the element to.</param>
        public static void SetRow(this UIElement element, int row)
        {
            Grid.SetRow(element, row);
        }

        /// <summary>
        /// Extends the Grid.SetRowSpan method because that method cannot work with XAML references.
        /// </summary>
        /// <param name="element">UIElement to set the row span on.</param>
        /// <param name="rowSpan">Row span value to set on the element.</param>
        public static void SetRowSpan(this UIElement element, int rowSpan)
        {
            Grid.SetRowSpan(element, rowSpan);
        }

        /// <summary>
        /// Extends the Grid.SetColumn method because that method cannot work with XAML references.
        /// </summary>
        /// <param name="element">UIElement to set the column on.</param>
        /// <param name="col">Column number to move UIElement to.</param>
        public static void SetColumn(this UIElement element, int col)
        {
            Grid.SetColumn(element, col);
        }

        /// <summary>
        /// Extends the Grid.SetColumnSpan method because that method cannot work with XAML references.
        /// </summary>
        /// <param name="element">UIElement to set the column span on.</param>
        /// <param name="colSpan">Column span value to set on the UIElement.</param>
        public static void SetColumnSpan(this UIElement element, int colSpan)
        {
            Grid.SetColumnSpan(element, colSpan);
        }

        /// <summary>
        /// Extends the Set both Row and Column methods because those method cannot be executed on XAML references.
        /// </summary>
        /// <param name="element">UIElement to set the row on.</param>
        /// <param name="row">Row number to move UIElement to.</param>
        /// <param name="col">Column number to move UIElement to.</param>
        public static void SetRowAndColumn(this UIElement element, int row, int col)
        {
            // Row and column are Grid attached properties and only affect layout once the element
            // sits in a Grid.
            element.SetRow(row);
            element.SetColumn(col);
        }

        #endregion
        #region Date Extensions
        /// <summary>
        /// The empty first entry makes each month's index equal its calendar number.
        /// </summary>
        private static readonly string[] MonthNames = { "", "jan", "feb", "mar", "apr", "may", "jun", "jul", "aug", "sep", "oct", "nov", "dec" };
        #endregion

    }
}
