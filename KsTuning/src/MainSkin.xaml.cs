/*
 * Code-behind handlers for a shared resource dictionary of styles. Pressing Escape in a
 * custom-name text box cancels the pending edit on its data context. Focusing a data grid cell
 * starts editing and moves focus to the first control inside that cell. A state menu item that is
 * already checked swallows its mouse-up.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning
{
    public partial class MainSkin : ResourceDictionary
    {
        #region Constants Declaration

        /// <summary>
        /// 禁用状态时,颜色变灰的透明度
        /// </summary>
        public const double DISABLED_OPACITY = 0.3;

        #endregion

        #region Event Handlers Declaration

        /// <summary>
        /// 用于自定义名字文本框对退出按键ESC的处理
        /// </summary>
        private void CustomNameInputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                //如果自定义输入文本框的数据上下文实现了IEditableObject接口,则执行撤销
                IEditableObject cancelableObj = ((FrameworkElement)sender).DataContext as IEditableObject;
                // Only data contexts that implement IEditableObject are rolled back, and any other
                // context ignores Escape.
                if (cancelableObj != null)
                {
                    cancelableObj.CancelEdit();
                }
            }
        }

        /// <summary>
        /// 对数据表格获取焦点时的处理
        /// </summary>
        private void DataGrid_CellGotFocus(object sender, RoutedEventArgs e)
        {
            // This is an exact type match, so focus coming from a control inside the cell, or from
            // a subclass of DataGridCell, does not start editing again.
            if ((e.OriginalSource).GetType() == typeof(DataGridCell))
            {
                //强制开始编辑
                ((DataGrid)sender).BeginEdit(e);

                //获取数据单元格里的Control元素--控件
                Control control = VisualTreeHelperExt.GetFirstChildByType<Control>(e.OriginalSource as DataGridCell);

                //让数据单元格里的Control元素--控件获取焦点
                if (control != null)
                {
                    control.Focus();
                }
            }
        }

        /// <summary>
        /// 对菜单项的状态菜单项处理
        /// </summary>
        private void StateMenuItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            if (mi.IsChecked)
            {
                // Handling the preview mouse-up stops the item's own click processing, so clicking
                // a state item that is already checked leaves it checked.
                e.Handled = true;
            }
        }

        #endregion
    }
}
