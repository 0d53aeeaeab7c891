/*
 * Builds a three-item label design in code, lays it out as a 3 by 4 sheet of 2 by 1 inch labels,
 * fills it from a four-row product table and opens the print engine's preview. Each item is a
 * DesignerItem holding a content item that carries its value and, for dynamic items, the model
 * that generates it. The canvas, page setup, data and print settings all go into one PrintEngine,
 * whose totals are written to the console before the preview is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Printing;
using System.Windows.Controls;
using DiagramDesigner;
using LabelEngineCommon;
using Pelmevia.ZenviNix;
using PELMEVIA.Common.Model;
using PELMEVIA.WPF.Controls;

namespace ZenviNix.Example
{
    /// <summary>
    /// Builds a label in code, as the designer would hand it over, and prints it through the
    /// engine's preview, as the command-line print does.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Prints to the queue named by the first argument, else to the default queue.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CanvasModel canvas = new CanvasModel();
            canvas.ChildItems.Add(CreateItem("ProductName", ElementType.StaticText, MappedTypeMode.Database, 0.1, 0.05,
                new StaticTextDesignerItem { Text = "Product", MappedColumn = "Name" }));
            // Code "1000" matches what the serial model gives for the first label: seed 1000 plus
            // index 0. Index 3 would give "1003".
            canvas.ChildItems.Add(CreateItem("SerialBarcode", ElementType.Barcode, MappedTypeMode.SerialNumber, 0.1, 0.3,
                new BarcodeDesignerItem { Code = "1000", DynamicContentGeneratorM = new DynamicSerialNumberModel { StartAtSeed = 1000 } }));

            // The pieces are joined in the order they are added, so "LOT-" comes before the
            // serial, and the first label reads "LOT-500", as the item's Text shows.
            DynamicStringBuilderModel lotText = new DynamicStringBuilderModel();
            lotText.MyStringBuilderItems.Add(new MyStringBuilder
            {
                SubStringName = "Prefix",
                SubStringType = SubStringType.StaticString,
                ElementType = ElementType.StaticText,
                DynamicStaticStringM = new DynamicStaticStringModel { DisplayValue = "LOT-" }
            });
            lotText.MyStringBuilderItems.Add(new MyStringBuilder
            {
                SubStringName = "Serial",
                SubStringType = SubStringType.SerialNumber,
                ElementType = ElementType.StaticText,
                DynamicSerialNumberM = new DynamicSerialNumberModel { StartAtSeed = 500 }
            });
            canvas.ChildItems.Add(CreateItem("LotText", ElementType.StaticText, MappedTypeMode.Concatenate, 0.1, 0.7,
                new StaticTextDesignerItem { Text = "LOT-500", DynamicContentGeneratorM = lotText }));

            PageSetup pageSetup = new PageSetup
            {
                SizeWidth = 2,
                SizeHeight = 1,
                LabelsAccross = 3,
                LabelsDown = 4,
                MarginLeft = 0.25,
                MarginTop = 0.5,
                SpaceHorizontal = 0.125,
                SpaceVertical = 0.125
            };

            DataTable products = new DataTable();
            products.Columns.Add("Name");
            // Each row fills the Name column, which the ProductName item maps through its
            // MappedColumn.
            foreach (string name in new[] { "Bolts", "Nuts", "Washers", "Screws" })
            {
                products.Rows.Add(name);
            }

            PrintProperty printProperty = new PrintProperty
            {
                NumberOfCopies = 2,
                SpecifyNumberOfLabelsIsChecked = true,
                SpecifyNumberOfLabel = 2,
                PrinterName = args.Length > 0 ? args[0] : LocalPrintServer.GetDefaultPrintQueue().Name
            };

            // "Example.lbl" is passed as the label's file name; nothing is read from or written to
            // it here.
            PrintEngine engine = new PrintEngine(canvas, pageSetup, products, printProperty, "Example.lbl");
            engine.LabelEngineMode = LabelEngineMode.Full;
            Console.WriteLine("Printer: {0}", printProperty.PrinterName);
            // These totals are read after LabelEngineMode is set, so they reflect the Full mode.
            Console.WriteLine("TotalPages: {0}", engine.TotalPages);
            Console.WriteLine("TotalPrints: {0}", engine.TotalPrints);
            Console.WriteLine("TotalPrompts: {0}", engine.TotalPrompts);
            engine.ShowPreview();
        }

        /// <summary>
        /// A designer item at a place on the label, in inches, holding its content.
        /// </summary>
        private static DesignerItem CreateItem(string name, ElementType itemType, MappedTypeMode mappedType,
            double leftInch, double topInch, DesignerItem content)
        {
            // Every item gets the same 150 by 40 size in device-independent units; only its
            // position varies.
            DesignerItem item = new DesignerItem
            {
                ObjectName = name,
                ItemType = itemType,
                MappedType = mappedType,
                Width = 150,
                Height = 40,
                Content = content
            };
            // The positions are given in inches, and DipHelper turns them into the units the
            // canvas uses before they are set.
            Canvas.SetLeft(item, DipHelper.InchToDip(leftInch));
            Canvas.SetTop(item, DipHelper.InchToDip(topInch));
            return item;
        }
    }
}
