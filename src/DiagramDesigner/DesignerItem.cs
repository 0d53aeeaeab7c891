using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using PELMEVIA.WPF.Controls;

namespace DiagramDesigner
{
    /// <summary>
    /// One item of a label design, placed on the label canvas. Its content is itself a designer
    /// item, of the type that shows the value: BarcodeDesignerItem, StaticTextDesignerItem or
    /// PictureDesignerItem.
    /// </summary>
    public class DesignerItem : ContentControl
    {
        #region Dependency properties

        /// <summary>
        /// The data column a content shows; "None" means that no column is mapped.
        /// </summary>
        public static readonly DependencyProperty MappedColumnProperty = EditableTextBlock.MappedColumnProperty.AddOwner(typeof(DesignerItem));

        #endregion

        #region Constructor

        /// <summary>
        /// A new item has an ID of its own and is shown on print.
        /// </summary>
        public DesignerItem()
        {
            ID = Guid.NewGuid();
            ObjectName = string.Empty;
            DisplayOnPrint = true;
        }

        #endregion

        #region Properties

        public Guid ID { get; set; }
        public string ObjectName { get; set; }
        public ElementType ItemType { get; set; }
        public MappedTypeMode MappedType { get; set; }
        public bool DisplayOnPrint { get; set; }
        public AutoSizeType AutoSize { get; set; }

        /// <summary>
        /// Rotation in degrees, about the top-left corner.
        /// </summary>
        public double Degrees { get; set; }
        public ItemResizeMode ResizeMode { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public bool IsNew { get; set; }
        public bool IsSelected { get; set; }
        public bool HasError { get; set; }

        /// <summary>
        /// What the designer's property grid edits for this item.
        /// </summary>
        public object PropertyObject { get; set; }

        public string MappedColumn
        {
            get { return (string)GetValue(MappedColumnProperty); }
            set { SetValue(MappedColumnProperty, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The rectangle the item takes on the label: its place on the canvas and its size, turned
        /// by Degrees.
        /// </summary>
        public Rect GetObjectRect()
        {
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            Rect rect = new RotateTransform(Degrees).TransformBounds(new Rect(0, 0, width, height));
            rect.Offset(CanvasLeft, CanvasTop);
            return rect;
        }

        /// <summary>
        /// Moves the item so that the point that ResizeMode names stays where it was when the item
        /// had oldSize. Example: BottomRight, 100 x 40 shrunk to 80 x 30, moves it 20 right and 10
        /// down.
        /// </summary>
        public void SetPosition(Size newSize, Size oldSize)
        {
            double widthChange = oldSize.Width - newSize.Width;
            double heightChange = oldSize.Height - newSize.Height;
            if (double.IsNaN(widthChange) || double.IsNaN(heightChange))
            {
                return;
            }

            double shareX = 0, shareY = 0;
            switch (ResizeMode)
            {
                case ItemResizeMode.MiddleLeft:
                    shareY = 0.5;
                    break;
                case ItemResizeMode.BottomMiddle:
                    shareX = 0.5;
                    shareY = 1;
                    break;
                case ItemResizeMode.BottomRight:
                    shareX = 1;
                    shareY = 1;
                    break;
                case ItemResizeMode.MiddleRight:
                    shareX = 1;
                    shareY = 0.5;
                    break;
                case ItemResizeMode.TopRight:
                    shareX = 1;
                    break;
                default:  //keeps top left
                    break;
            }

            Left = CanvasLeft + widthChange * shareX;
            Top = CanvasTop + heightChange * shareY;
            Canvas.SetLeft(this, Left);
            Canvas.SetTop(this, Top);
        }

        /// <summary>
        /// Reads the settings that the copy of an item does not carry in its XAML from the element
        /// that CanvasBL.SerializeDesignerItems wrote. Here: the mapping type it is read for.
        /// </summary>
        public virtual void FromXml(XElement element, MappedTypeMode mappedType)
        {
            MappedType = mappedType;
        }

        #endregion

        #region Private members

        private double CanvasLeft
        {
            get { return double.IsNaN(Canvas.GetLeft(this)) ? 0 : Canvas.GetLeft(this); }
        }

        private double CanvasTop
        {
            get { return double.IsNaN(Canvas.GetTop(this)) ? 0 : Canvas.GetTop(this); }
        }

        #endregion
    }
}
