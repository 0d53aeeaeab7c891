/*
 * Holds the content of a picture item, with an ImageSource that defaults to null and a style taken
 * from the theme. FromXml restores the mapped column that CanvasBL writes as an attribute.
 */
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace DiagramDesigner
{
    /// <summary>
    /// The content of a picture item. Its template, from the assembly's theme, holds an Image that
    /// shows Source.
    /// </summary>
    public class PictureDesignerItem : DesignerItem
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource),
            typeof(PictureDesignerItem), new FrameworkPropertyMetadata(null));

        static PictureDesignerItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PictureDesignerItem), new FrameworkPropertyMetadata(typeof(PictureDesignerItem)));
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public override void FromXml(XElement element, MappedTypeMode mappedType)
        {
            base.FromXml(element, mappedType);
            // The string cast of a missing attribute yields null, so an element without
            // MappedColumn sets MappedColumn to null.
            MappedColumn = (string)element.Attribute("MappedColumn");
        }
    }
}
