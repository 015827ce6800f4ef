/*
 * A DataGrid column that pairs the column's Binding with data templates. Each cell, whether shown
 * or being edited, becomes a ContentControl. Its content comes from the Binding, and its look
 * comes from CellTemplate or CellEditingTemplate.
 */
namespace RennoLix.KINGSTAR.AppCore
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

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
            var presenter = new ContentControl() { ContentTemplate = template, Content = dataItem };
            // Setting the error template to null stops the presenter from drawing its own
            // validation adorner.
            Validation.SetErrorTemplate(presenter, null);
            // This binding replaces the Content set above with the bound value, resolved against
            // the cell's data context.
            BindingOperations.SetBinding(presenter, ContentControl.ContentProperty, Binding);
            return presenter;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return Generate(dataItem, CellTemplate);
        }
    }
}
