using System.Windows;
using System.Windows.Controls;

namespace PELMEVIA.WPF.Controls
{
    /// <summary>
    /// The text part of a text item: a TextBlock that also knows the data column it shows.
    /// </summary>
    public class EditableTextBlock : TextBlock
    {
        /// <summary>
        /// "None" means that no column is mapped.
        /// </summary>
        public static readonly DependencyProperty MappedColumnProperty = DependencyProperty.Register("MappedColumn",
            typeof(string), typeof(EditableTextBlock), new FrameworkPropertyMetadata("None"));

        public string MappedColumn
        {
            get { return (string)GetValue(MappedColumnProperty); }
            set { SetValue(MappedColumnProperty, value); }
        }
    }
}
