/*
 * Provides small WPF helpers: adding and starting to edit a new DataGrid row, cancelling pending
 * edits on an editable row object, and reading an attribute from an enum member.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;


namespace KsTuning
{
    public class DataGridHelper
    {

        /// <summary>
        /// Clears sorting before calling addItem, so the new item stays at the bottom. The sort
        /// order that was in place is passed to the callback, and it is the default SortDescription
        /// when none was set. After the call, the last row and its first column are selected and
        /// edited, so the grid must contain at least one item and one column.
        /// </summary>
        public static void AddItemToGridBottom(DataGrid grid, System.Action<SortDescription> addItem)
        {
            //获取现在的排序方式
            SortDescription currentSortDescription = grid.Items.SortDescriptions.FirstOrDefault();
            grid.Items.SortDescriptions.Clear();
            //清除列头的排序图标
            foreach (DataGridColumn column in grid.Columns) column.SortDirection = null;

            addItem(currentSortDescription);

            //重新获取焦点
            grid.Focus();
            //获取并选中创建的新元素
            int newIndex = grid.Items.Count - 1;
            grid.SelectedIndex = newIndex;
            //使用索引,选中第一列
            grid.CurrentCell = new DataGridCellInfo(grid.Items[newIndex], grid.Columns[0]);
            //开始编辑
            grid.BeginEdit();
        }

        /// <summary>
        /// Acts only when the editing element is a ContentControl whose Content implements
        /// IEditableObject, and calls CancelEdit on that content. It does nothing in all other
        /// cases.
        /// </summary>
        public static void CellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            if (!(e.EditingElement is ContentControl)) return;
            if (!(((ContentControl)e.EditingElement).Content is IEditableObject)) return;

            ((IEditableObject)((ContentControl)e.EditingElement).Content).CancelEdit();
        }
    }

    public class EnumHelper
    {
        /// <summary>
        /// Finds the member through the value's ToString name and returns the first TAttribute
        /// declared on it, or null if there is none. The value must name a single declared member.
        /// </summary>
        public static TAttribute GetEnumAttribute<TAttribute>(System.Enum enumVal) where TAttribute : System.Attribute
        {
            MemberInfo[] memberInfo = enumVal.GetType().GetMember(enumVal.ToString());
            object[] attributes = memberInfo[0].GetCustomAttributes(typeof(TAttribute), false);
            TAttribute descriptionAttribute = attributes.OfType<TAttribute>().FirstOrDefault();
            return descriptionAttribute;
        }

    }
}
