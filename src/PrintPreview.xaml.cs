/*
 * Backs a print preview window whose buttons forward print and page navigation to the PrintEngine
 * set as its DataContext, while Close only closes the window. The engine is cached whenever
 * DataContext changes; if the new context is not a PrintEngine the cache becomes null and those
 * buttons do nothing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;

namespace Pelmevia.ZenviNix
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : Window
    {
        PrintEngine dataContext = null;

        public PrintPreview()
        {
            InitializeComponent();
            // Subscribing here catches a DataContext assigned after the window is built.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(PrintPreview_DataContextChanged);
        }

        void PrintPreview_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // "as" gives null for any other type, which each click handler checks before calling
            // the engine.
            dataContext = this.DataContext as PrintEngine;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.DoPrint();
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.GoToNextPage();
            }
        }

        private void Last_Click(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.GoToLastPage();
            }
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.GoToPrevPage();
            }
        }

        private void First_Click(object sender, RoutedEventArgs e)
        {
            if (dataContext != null)
            {
                dataContext.GoToFirstPage();
            }
        }
    }
}
