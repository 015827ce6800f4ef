/*
 * A DataGrid column that shows each cell through a data template yet keeps the column's Binding:
 * every cell is a new ContentControl whose content is bound, with CellTemplate for display and
 * CellEditingTemplate in edit mode.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace KsTuning.Controls
{
    public class DataGridBoundTemplateColumn : DataGridBoundColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return Generate(dataItem, CellEditingTemplate);
        }

        private FrameworkElement Generate(object dataItem, DataTemplate template)
        {
            var toBeBinded = new ContentControl
            {
                ContentTemplate = template,
                Content = dataItem
            };

            // Clearing the error template stops the host from drawing the default validation
            // border, leaving any error display to the template.
            Validation.SetErrorTemplate(toBeBinded, null);

            // The binding replaces the row item set as Content above, so the templates receive the
            // bound value rather than the whole row.
            BindingOperations.SetBinding(toBeBinded, ContentControl.ContentProperty, Binding);

            return toBeBinded;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return Generate(dataItem, CellTemplate);
        }
    }
}
