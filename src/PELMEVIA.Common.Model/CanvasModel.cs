using System.Collections.Generic;
using System.Windows;

namespace PELMEVIA.Common.Model
{
    /// <summary>
    /// Order in which labels fill a page: across the rows first, or down the columns first.
    /// </summary>
    public enum LabelOrder
    {
        Row,
        Column
    }

    /// <summary>
    /// One label design: its designer items, in canvas order.
    /// </summary>
    public class CanvasModel
    {
        public CanvasModel()
        {
            ChildItems = new List<UIElement>();
        }

        public List<UIElement> ChildItems { get; set; }
    }
}
