/*
 * Holds the content of a barcode item. Code is a string property that defaults to empty, and
 * Symbology shares BarcodeProfessional's property. The static constructor points the default style
 * key at this type, so the template comes from the assembly's theme dictionary. The three models
 * are hidden from XAML; CanvasBL writes them out, and FromXml reads them back from the same
 * element.
 */
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;
using Neodynamic.WPF;

namespace DiagramDesigner
{
    /// <summary>
    /// The content of a barcode item. Its template, from the assembly's theme, holds a
    /// PELMEVIABarcode that shows Code in Symbology.
    /// </summary>
    public class BarcodeDesignerItem : DesignerItem
    {
        public static readonly DependencyProperty CodeProperty = DependencyProperty.Register("Code", typeof(string),
            typeof(BarcodeDesignerItem), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// AddOwner reuses the same property and its metadata, so this item and the barcode control
        /// share one Symbology key and default.
        /// </summary>
        public static readonly DependencyProperty SymbologyProperty = BarcodeProfessional.SymbologyProperty.AddOwner(typeof(BarcodeDesignerItem));

        static BarcodeDesignerItem()
        {
            // Without this override, the item would take ContentControl's style and would not get
            // the barcode template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BarcodeDesignerItem), new FrameworkPropertyMetadata(typeof(BarcodeDesignerItem)));
        }

        public string Code
        {
            get { return (string)GetValue(CodeProperty); }
            set { SetValue(CodeProperty, value); }
        }

        public Symbology Symbology
        {
            get { return (Symbology)GetValue(SymbologyProperty); }
            set { SetValue(SymbologyProperty, value); }
        }

        // The models stay out of the XAML; they travel through SerializeDesignerItems and FromXml.
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DynamicContentGeneratorModel DynamicContentGeneratorM { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataFormattingModel FormattingValueM { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataFormattingModel FormattingCaptionM { get; set; }

        public override void FromXml(XElement element, MappedTypeMode mappedType)
        {
            // The base call sets MappedType before the models are read.
            base.FromXml(element, mappedType);
            // Read returns null when the holder element is missing or empty. The XmlInclude list
            // on the base model lets derived types such as DynamicSerialNumberModel be read back
            // through this base type.
            DynamicContentGeneratorM = ModelXml.Read<DynamicContentGeneratorModel>(element, "DynamicContentGeneratorM");
            FormattingValueM = ModelXml.Read<DataFormattingModel>(element, "FormattingValueM");
            FormattingCaptionM = ModelXml.Read<DataFormattingModel>(element, "FormattingCaptionM");
        }
    }
}
