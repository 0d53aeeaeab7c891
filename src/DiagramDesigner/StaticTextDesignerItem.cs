using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;

namespace DiagramDesigner
{
    /// <summary>
    /// The content of a text item. Its template, from the assembly's theme, holds an
    /// EditableTextBlock that shows Text in the item's font.
    /// </summary>
    public class StaticTextDesignerItem : DesignerItem
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(StaticTextDesignerItem), new FrameworkPropertyMetadata(string.Empty));

        static StaticTextDesignerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StaticTextDesignerItem), new FrameworkPropertyMetadata(typeof(StaticTextDesignerItem)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // The models stay out of the XAML; they travel through SerializeDesignerItems and FromXml.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DynamicContentGeneratorModel DynamicContentGeneratorM { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataFormattingModel FormattingValueM { get; set; }

        public override void FromXml(XElement element, MappedTypeMode mappedType)
        {
            base.FromXml(element, mappedType);
            DynamicContentGeneratorM = ModelXml.Read<DynamicContentGeneratorModel>(element, "DynamicContentGeneratorM");
            FormattingValueM = ModelXml.Read<DataFormattingModel>(element, "FormattingValueM");
        }
    }
}
