using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace PELMEVIA.Common.Model
{
    /// <summary>
    /// The print settings of one job, and the totals the engine works out for the designer.
    /// A new job prints one copy, in rows, from the first cell of the page.
    /// </summary>
    public class PrintProperty : ObservableObject
    {
        public PrintProperty()
        {
            DynamicColumnValues = new List<int>();
            NumberOfCopies = 1;
            PrintOrderSelected = LabelOrder.Row;
            SelectedBeginningRow = 1;
            SelectedBeginningCol = 1;
        }

        public string PrinterName { get; set; }
        public bool IsDynamicColumn { get; set; }

        /// <summary>
        /// One copy count per data row, used when IsDynamicColumn is set.
        /// </summary>
        public List<int> DynamicColumnValues { get; set; }
        public int NumberOfCopies { get; set; }
        public bool AsConsecutiveLabels { get; set; }
        public LabelOrder PrintOrderSelected { get; set; }

        /// <summary>
        /// The cell, counted from 1, where printing starts; the cells before it stay blank.
        /// </summary>
        public int SelectedBeginningRow { get; set; }
        public int SelectedBeginningCol { get; set; }
        public bool SpecifyNumberOfLabelsIsChecked { get; set; }
        public int SpecifyNumberOfLabel { get; set; }
        public int TotalCopies { get; set; }
        public int TotalLabels { get; set; }
        public int TotalPages { get; set; }
        public int TotalPrints { get; set; }
        public double PageSizeWidth { get; set; }
        public double PageSizeHeight { get; set; }

        /// <summary>
        /// Tells the designer's bindings that the totals, page size and printer name have been
        /// set.
        /// </summary>
        public void UpdateUIPrinterProperty()
        {
            RaisePropertyChanged("TotalCopies");
            RaisePropertyChanged("TotalLabels");
            RaisePropertyChanged("TotalPages");
            RaisePropertyChanged("TotalPrints");
            RaisePropertyChanged("PageSizeWidth");
            RaisePropertyChanged("PageSizeHeight");
            RaisePropertyChanged("PrinterName");
        }
    }
}
