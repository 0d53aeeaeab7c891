using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DiagramDesigner;
using PELMEVIA.Common.Model;

namespace PELMEVIA.Common.BL
{
    /// <summary>
    /// Turns a label design into XML.
    /// </summary>
    public static class CanvasBL
    {
        /// <summary>
        /// An element DesignerItems with one DesignerItem child per item, holding one element
        /// named for the content's type (Barcode, StaticText or Picture) with what XamlWriter does
        /// not carry: the models of barcodes and texts, and the mapped column of pictures. The
        /// content XAML in dictContentXaml, and the canvas, are carried by XamlWriter, so they
        /// are not written here.
        /// </summary>
        public static XElement SerializeDesignerItems(IEnumerable<DesignerItem> items, CanvasModel canvas,
            Dictionary<Guid, string> dictContentXaml)
        {
            XElement designerItems = new XElement("DesignerItems");
            foreach (DesignerItem item in items)
            {
                XElement designerItem = new XElement("DesignerItem", new XAttribute("ID", item.ID));
                XElement content = SerializeContent(item.Content as DesignerItem);
                if (content != null)
                {
                    designerItem.Add(content);
                }
                designerItems.Add(designerItem);
            }
            return designerItems;
        }

        private static XElement SerializeContent(DesignerItem content)
        {
            BarcodeDesignerItem barcode = content as BarcodeDesignerItem;
            if (barcode != null)
            {
                return new XElement("Barcode",
                    ModelXml.Write("DynamicContentGeneratorM", barcode.DynamicContentGeneratorM),
                    ModelXml.Write("FormattingValueM", barcode.FormattingValueM),
                    ModelXml.Write("FormattingCaptionM", barcode.FormattingCaptionM));
            }

            StaticTextDesignerItem staticText = content as StaticTextDesignerItem;
            if (staticText != null)
            {
                return new XElement("StaticText",
                    ModelXml.Write("DynamicContentGeneratorM", staticText.DynamicContentGeneratorM),
                    ModelXml.Write("FormattingValueM", staticText.FormattingValueM));
            }

            PictureDesignerItem picture = content as PictureDesignerItem;
            if (picture != null)
            {
                return new XElement("Picture", new XAttribute("MappedColumn", picture.MappedColumn));
            }
            return null;
        }
    }
}
