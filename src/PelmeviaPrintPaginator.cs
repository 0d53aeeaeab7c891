/*
 * Supplies WPF print pages by asking a PrintEngine to build each page as a Grid, laying it out at
 * the page size and reporting progress and a time estimate as it goes. The page count is read from
 * the engine once, then shortened when printing is cancelled or a page fails, so the writer sees
 * the document end early. Callers pass zero-based page indices, and each is turned into the
 * engine's one-based page number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Pelmevia.ZenviNix
{
    public class PelmeviaPrintPaginator : DocumentPaginator
    {

        #region "Data Variable"

        Size _PageSize;
        int _pageCount;
        PrintEngine printEngine;

        #endregion

        #region "Constructor"

        public PelmeviaPrintPaginator(PrintEngine print, Size pageSize)
        {
            // Read once here, so later changes to the engine's TotalPages are not seen by this
            // paginator.
            _pageCount = print.TotalPages;
            PageSize = pageSize;
            printEngine = print;
            PELMEVIA.Common.BL.Logger.Log(Pelmevia.Utility.WtLogLevel.Debug, "PelmeviaPrintPaginator Created");
        }

        #endregion

        #region "Public Method"

        public override DocumentPage GetPage(int pageNumber)
        {
            try
            {
                PELMEVIA.Common.BL.Logger.Log(Pelmevia.Utility.WtLogLevel.Debug, string.Format("PelmeviaPrintPaginator >> Getting Page: {0}", pageNumber));
                int min = 1;
                int max = _pageCount;
                // Index 0 becomes engine page 1.
                pageNumber = pageNumber + 1;
                // Only before the first page is built is progress shown; with min 1, max 4 and
                // page 1 the percent is 1*100/4 = 25.
                if (pageNumber == 1)
                    printEngine.ShowPrintProgess(false, min, max, pageNumber, ((pageNumber - min + 1) * 100) / (max - min + 1), 0, 0);

                DateTime prevTime = DateTime.Now;

                Grid pageGrid = this.printEngine.GeneratePrintPage(false, pageNumber);
                PELMEVIA.Common.BL.Logger.Log(Pelmevia.Utility.WtLogLevel.Debug, string.Format("PelmeviaPrintPaginator >> Page {0} was generated.", pageNumber));
                // Measure and Arrange give the grid its size and layout at the full page size
                // before it is handed over as the page's visual.
                pageGrid.Measure(PageSize);
                pageGrid.Arrange(new Rect(new Point(), PageSize));

                DateTime curTime = DateTime.Now;
                double diff = (curTime - prevTime).TotalMilliseconds;
                // Time taken by this page times the pages left, e.g. 200 ms with PageCount 10 on
                // page 3 gives 1400 ms.
                double estimateTime = diff * (PageCount - pageNumber);
                printEngine.ShowPrintProgess(false, min, max, pageNumber, ((pageNumber - min + 1) * 100) / (max - min + 1), 0, (int)estimateTime);

                // && binds tighter than ||, so the global cancel flag stops printing on its own,
                // while the boundary-warning stop needs all three engine conditions.
                if (printEngine.LabelEngineMode == LabelEngineCommon.LabelEngineMode.Full
                    && printEngine.IsWarned
                    && !printEngine.IsContinueOnOutBoundaryOnPrint
                    || PELMEVIA.Common.Model.Global.Global.CancelPrinting)
                {
                    PELMEVIA.Common.BL.Logger.Log(Pelmevia.Utility.WtLogLevel.Debug, string.Format("PelmeviaPrintPaginator >> Print cancels at Page: {0}.", pageNumber));
                    // Stopping at page 3 leaves PageCount at 2; this page is still returned below.
                    StopAtPage(pageNumber);
                    printEngine.CancelPrintProgressBar();
                }


                // The same full-page rect is used as both bleed box and content box, so no margin
                // is reserved.
                var rect = new Rect(PageSize);
                return new DocumentPage(pageGrid, PageSize, rect, rect);
            }
            catch (Exception ex)
            {
                // Logs the stack trace, then ends the page count and the progress bar before
                // rethrowing.
                PELMEVIA.Common.BL.Logger.Log(Pelmevia.Utility.WtLogLevel.Debug, "PelmeviaPrintPaginator", "GetPage", string.Format("PelmeviaPrintPaginator >> Error at Page: {0}.", pageNumber), ex.StackTrace.ToString());
                StopAtPage(pageNumber);
                printEngine.CancelPrintProgressBar();
                // The print fails with the error, rather than handing the writer no page.
                throw;
            }
        }

        #endregion

        #region "Private Method"

        private void StopAtPage(int pageNumber)
        {
            // Makes PageCount the number of pages before this one.
            _pageCount = pageNumber - 1;
        }

        #endregion

        #region "Public Properties"

        public override bool IsPageCountValid
        {
            get
            {
                // Reported valid from the start, so PageCount is taken as final and shrinking it
                // is what ends the job early.
                return true;
            }
        }

        public override int PageCount
        {
            get
            {
                return _pageCount;
            }
        }

        public override Size PageSize
        {
            get
            {
                return _PageSize;
            }
            set
            {
                _PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            // No source document exists; pages come only from GetPage.
            get { return null; }
        }

        #endregion

    }
}
