/*
 * Turns a designed label canvas, a data table and print settings into sheets of labels, for an
 * on-screen preview and for a WPF print queue. The full constructor orders the canvas items so
 * that bind targets come first, serializes each item's content and selects the printer.
 * GeneratePrintPage counts blanks and labels for one sheet, derives each label's row, copy and
 * prompt indexes in CalculateNumbers, and fills deep copies of the items in BuildOneLabel.
 * PrintToPrinter prepares the dialog's ticket and prints through PelmeviaPrintPaginator. Serial
 * indexes recorded while pages are built reach the canvas models only after a job prints.
 */
namespace Pelmevia.ZenviNix
{
    using DiagramDesigner;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using LabelEngineCommon;
    using Neodynamic.WPF;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Printing.Interop;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml;
    using System.Xml.Linq;
    using Pelmevia.Utility;
    using PELMEVIA.Common;
    using PELMEVIA.Common.BL;
    using PELMEVIA.Common.Model;
    using PELMEVIA.Common.Model.Global;
    using PELMEVIA.WPF.Controls;

    /// <summary>
    /// A view model for the preview window. ShowPreview makes it the window's DataContext, so the
    /// page commands, CurrentPage, PreviewContent and the totals are read through bindings. Every
    /// totals property recomputes its value on each read.
    /// </summary>
    public class  PrintEngine :  ViewModelBase
    {
        #region fields
        private PageSetup _pageSetup;
        private PrintProperty _printerproperty;
        private DataTable _dataSourceTable;
        private CanvasModel _canvas;
        /// <summary>
        /// Serial row indexes gathered while labels are built, one entry per item ID and piece name
        /// (empty for a whole-item serial). AddLastPrintNumber overwrites an entry, so it holds the
        /// index of the latest label built. PrintToPrinter's finally block applies the list after a
        /// successful job and then clears it.
        /// </summary>
        private List<LastPrintNumber> _lastPrintIndexNumbers = new List<LastPrintNumber>();
        private string _labelHeader;
        /// <summary>
        /// Cache of each item's XAML, keyed by item ID and filled by XamlDeepCopy on first use. An
        /// item is serialized once per engine, so copies made after its first one do not see later
        /// edits to the canvas item.
        /// </summary>
        private Dictionary<Guid, string> _htXamlForPrint = new Dictionary<Guid, string>();

        /// <summary>
        /// Text sent with the LastLabelOutOfEdge message when a label being printed has an object
        /// outside its edges.
        /// </summary>
        private string strOutOfEdgeWarning = "WARNING: One or more objects lie outside the edges of the current label's boundary. Do you wish to ignore this warning and continue?";

        /// <summary>
        /// XAML of each sorted item's Content, keyed by ID. It is built once in the constructor and
        /// handed to CanvasBL.SerializeDesignerItems for every deep copy, and it is null when no
        /// sorted list exists.
        /// </summary>
        private Dictionary<Guid, string> m_dictContentXaml;
        /// <summary>
        /// Page shown or built, counted from 1. GeneratePrintPage writes this field directly, which
        /// skips the change notification and the SetPreviewContent call that the CurrentPage setter
        /// makes.
        /// </summary>
        private int m_currentPage;
        private bool m_IsBusy;
        private int m_ProgressValue;
        private PrintMode m_printMode;
        private PrintDialog _labelPrintDialog;
        private LabelOrder _printLabelOrder;
        private bool _isCommandPrint;
        private string _sPrinterName;
        /// <summary>
        /// Decides whether the dialog shows, whether boundary checks run, whether totals are pushed
        /// to the printer property, and how copies are placed on the label canvas.
        /// </summary>
        private LabelEngineMode m_labelEngineMode;
        private int _commandPrintLabels;
        private int _commandPrintCopies;
        private bool _isQuietMode;
        private Grid m_previewContent;
        /// <summary>
        /// Canvas items in build order: bind targets first, then the rest. BuildOneLabel copies
        /// them in this order, so a BindToObject or Concatenate item finds its target's copy
        /// already filled in the list of earlier copies.
        /// </summary>
        private List<DesignerItem> _listOfSortedObject;
        private PrintPreview m_PreviewWindow;
        #endregion fields
        #region properties
        public RelayCommand FirstPageCommand { get; set; }

        public RelayCommand PrevPageCommand { get; set; }

        public RelayCommand NextPageCommand { get; set; }

        public RelayCommand LastPageCommand { get; set; }

        public RelayCommand PrintCommand { get; set; }

        public RelayCommand CloseCommand { get; set; }
        /// <summary>
        /// False when no printer property was given. When true, each data row has its own copy
        /// count taken from DynamicColumnValues, instead of one NumberOfCopies for all rows.
        /// </summary>
        public bool IsDynamicColumn
        {
            get
            {
                if (_printerproperty == null)
                {
                    return false;
                }
                return _printerproperty.IsDynamicColumn;
            }
        }

        /// <summary>
        /// Copy counts per data row in dynamic column mode, with index i for row i; the print
        /// ranges, prompt numbers and copy totals all derive from it. Without a printer property,
        /// callers get a fresh empty list rather than null.
        /// </summary>
        public List<int> DynamicColumnValues
        {
            get
            {
                if (_printerproperty == null)
                {
                    return new List<int>();
                }

                return _printerproperty.DynamicColumnValues;
            }
        }

        /// <summary>
        /// The totals below recompute on each read. TotalPages calls TotalPrints, which calls
        /// TotalCopies and TotalLabels and scans the canvas for data-source bindings, so reading
        /// them inside loops repeats that work.
        /// </summary>
        public int TotalPages
        {
            get { return GetTotalPages(); }
        }

        public int TotalPrints
        {
            get { return GetTotalPrintings(); }
        }

        public int TotalPrompts
        {
            get { return GetTotalPrompts(); }
        }

        public int TotalBlanks
        {
            get { return GetTotalBlanks(); }
        }

        public int TotalCopies
        {
            get { return GetTotalCopies(); }
        }

        public int TotalLabels
        {
            get { return GetTotalLabels(); }
        }

        /// <summary>
        /// Changing the page rebuilds PreviewContent through SetPreviewContent; assigning the
        /// current value again does nothing. Out-of-range values are not rejected here; the
        /// navigation methods keep the page within bounds.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return m_currentPage;
            }
            set
            {
                if (m_currentPage != value)
                {
                    m_currentPage = value;
                    base.RaisePropertyChanged("CurrentPage");
                    SetPreviewContent();
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return m_IsBusy;
            }
            set
            {
                if (m_IsBusy != value)
                {
                    m_IsBusy = value;
                    base.RaisePropertyChanged("IsBusy");
                }
            }
        }
        /// <summary>
        /// Percent of pages reached, written by UpdatePrintTotal.
        /// </summary>
        public int ProgressValue
        {
            get
            {
                return m_ProgressValue;
            }
            set
            {
                if (m_ProgressValue != value)
                {
                    m_ProgressValue = value;
                    base.RaisePropertyChanged("ProgressValue");
                }
            }
        }
        /// <summary>
        /// Dialog whose queue and ticket PrintToPrinter rewrites. UpdatePrintTotal reads its
        /// PrintQueue, so in LabelerMain the dialog has to exist before GeneratePrintPage runs.
        /// </summary>
        public PrintDialog LabelPrintDialog { get { return _labelPrintDialog; } set { _labelPrintDialog = value; RaisePropertyChanged("LabelPrintDialog"); } }
        public LabelOrder PrintLabelOrder
        {
            get
            {
                return _printLabelOrder;
            }
            set
            {
                if (_printLabelOrder != value)
                {
                    _printLabelOrder = value;
                    base.RaisePropertyChanged("PrintLabelOrder");
                }
            }
        }
        /// <summary>
        /// When set, GetTotalLabels and GetTotalCopies use CommandPrintLabels and
        /// CommandPrintCopies, and PrintToPrinter skips the dialog and prints to PrinterName.
        /// </summary>
        public bool IsCommandPrint { get { return _isCommandPrint; } set { _isCommandPrint = value; } }

        /// <summary>
        /// Name of the target queue. The full constructor copies it from the printer property when
        /// that property names one. Outside LabelerMain, and in command printing, PrintToPrinter
        /// matches it against queue names or full names.
        /// </summary>
        public string PrinterName
        {
            get { return _sPrinterName; }
            set { _sPrinterName = value; }
        }

        public LabelEngineMode LabelEngineMode
        {
            get
            {
                return m_labelEngineMode;
            }
            set
            {
                m_labelEngineMode = value;
                base.RaisePropertyChanged("LabelEngineMode");
            }
        }

        /// <summary>
        /// Label and copy counts read by GetTotalLabels and GetTotalCopies while IsCommandPrint is
        /// set; the copy count is ignored in dynamic column mode.
        /// </summary>
        public int CommandPrintLabels { get { return _commandPrintLabels; } set { _commandPrintLabels = value; } }
        public int CommandPrintCopies { get { return _commandPrintCopies; } set { _commandPrintCopies = value; } }
        /// <summary>
        /// In LabelerMain, quiet mode skips the print dialog when a printer name is set. In every
        /// mode it skips the out-of-edge check in GeneratePrintPage.
        /// </summary>
        public bool IsQuietMode { get { return _isQuietMode; } set { _isQuietMode = value; } }

        /// <summary>
        /// Page grid shown by the preview; SetPreviewContent replaces it with a newly built grid on
        /// every page change.
        /// </summary>
        public Grid PreviewContent
        {
            get { return m_previewContent; }
            set
            {
                if (m_previewContent != value)
                {
                    m_previewContent = value;
                    base.RaisePropertyChanged("PreviewContent");
                }
            }
        }

        /// <summary>
        /// Created on first read, so ShowPreview and Close work without a window having been
        /// assigned.
        /// </summary>
        public PrintPreview PreviewWindow
        {
            get
            {
                if (m_PreviewWindow == null)
                {
                    m_PreviewWindow = new PrintPreview();
                }
                return m_PreviewWindow;
            }
            set
            {
                if (m_PreviewWindow != value)
                {
                    m_PreviewWindow = value;
                    base.RaisePropertyChanged("PreviewWindow");
                }
            }
        }
        /// <summary>
        /// Prompt answers per prompt number: entry n holds the values for the labels whose
        /// CalculateNumbers promptNumber is n, matched by object name. Only builds for printing
        /// read it; the preview keeps design values.
        /// </summary>
        public List<List<PelmeviaPrompt>> PromptValues { get; set; }
        /// <summary>
        /// Set after the out-of-edge warning is sent; while it is set, GeneratePrintPage sends no
        /// further warning. This class never clears it.
        /// </summary>
        public bool IsWarned;
        /// <summary>
        /// Answer to the out-of-edge question. UserAnswerIsContinueOnOutBoundaryOnPrint writes it,
        /// and GeneratePrintPage sets it to true outside LabelerMain.
        /// </summary>
        public bool IsContinueOnOutBoundaryOnPrint;
        /// <summary>
        /// Path of the data source file. GetDataSourcePath swaps its last segment for a picture
        /// file name when a picture column holds a name that was not found elsewhere.
        /// </summary>
        public string DataSourceFileName
        {
            get
            {
                return _dataSourceFileName;
            }

            set
            {
                _dataSourceFileName = value;
            }
        }
        #endregion properties

        private string _dataSourceFileName;
        /// <summary>
        /// Every other constructor chains to this one, so each engine assigns the barcode library's
        /// license to its static properties, which hold for the whole process.
        /// </summary>
        public PrintEngine()
        {
            BarcodeProfessional.LicenseKey = "<barcode-license-key>";
            BarcodeProfessional.LicenseOwner = "<barcode-license-owner>";
        }

        /// <summary>
        /// The steps run in order: the sorted item list must exist before GenerateEachContentXaml
        /// walks it, and SetSelectedPrinter needs the name copied from the printer property. An
        /// exception is logged and not rethrown, and the steps after the failing one do not run.
        /// </summary>
        public PrintEngine(CanvasModel canvas, PageSetup pageSetup, DataTable dataSourceTable,
            PrintProperty printerproperty, string labelHeader)
            : this()
        {
            try
            {
                LabelEngineLogger.Log(WtLogLevel.Debug, "Entering PrintEngine");
                this._labelHeader = labelHeader;
                _canvas = canvas;
                _pageSetup = pageSetup;
                _printerproperty = printerproperty;
                _dataSourceTable = dataSourceTable;
                _listOfSortedObject = GetSortedObjects();
                // A null name in the property leaves PrinterName at its current value, which is
                // null on a new engine.
                if (_printerproperty.PrinterName != null)
                {
                    PrinterName = _printerproperty.PrinterName;
                }
                GenerateEachContentXaml();
                // With no name, no dialog is created here. PrintToPrinter then creates one if none
                // was given, and shows it because it has no printer name to print to directly.
                if (!string.IsNullOrEmpty(PrinterName))
                {
                    SetSelectedPrinter(PrinterName);
                }
                // Commands are created last, so a failure earlier in this constructor leaves them
                // null.
                RegisterCommands();
                LabelEngineLogger.Log(WtLogLevel.Debug, "Exiting PrintEngine");
            }
            catch (Exception ex)
            {
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
            }

        }

        /// <summary>
        /// The five-argument constructor runs first, so a dialog that SetSelectedPrinter created
        /// there is replaced, along with its queue, by the one given here.
        /// </summary>
        public PrintEngine(CanvasModel canvas, PageSetup pageSetup, DataTable dataSourceTable,
            PrintProperty printerproperty, string labelHeader, PrintDialog printDialog)
            : this(canvas, pageSetup, dataSourceTable, printerproperty, labelHeader)
        {
            try
            {
                LabelEngineLogger.Log(WtLogLevel.Debug, "Entering PrintEngine");
                LabelPrintDialog = printDialog;
                LabelEngineLogger.Log(WtLogLevel.Debug, "Exiting PrintEngine");
            }
            catch (Exception ex)
            {
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Listens for MainViewModelEventArgs so that the answer to the out-of-edge warning reaches
        /// this engine; GeneratePrintPage registers just before it sends the warning.
        /// </summary>
        private void RegisterMessengers()
        {
            Messenger.Default.Register<MainViewModelEventArgs>(this, (actionToExecute) => this.UserAnswerIsContinueOnOutBoundaryOnPrint(actionToExecute));
        }

        /// <summary>
        /// Removes every Messenger registration that this engine holds.
        /// </summary>
        private void UnregisterMessengers()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Blocks in ShowDialog until the preview window closes. When the page is 0, the setter
        /// already builds page 1 and the call below builds it again; on later calls the page last
        /// viewed is shown.
        /// </summary>
        public void ShowPreview()
        {
            try
            {
                LabelEngineLogger.Log(WtLogLevel.Debug, "Entering ShowPreview");
                if (CurrentPage == 0)
                {
                    CurrentPage = 1;
                }
                m_printMode = PrintMode.Preview;
                SetPreviewContent();
                PreviewWindow.DataContext = this;
                PreviewWindow.ShowDialog();
                LabelEngineLogger.Log(WtLogLevel.Debug, "Exiting ShowPreview");
            }
            catch (Exception ex)
            {
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
            }
        }

        public static string GetPrintTicketFeature(System.Printing.PrintTicket ticket, string featureName)
        {
            string sValue = string.Empty;
            try
            {

                if (ticket == null)
                {
                    return string.Empty;
                }

                System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                // With no resolver, loading fetches no external DTDs or entities that the ticket
                // XML refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(ticket.GetXmlStream());
                System.Xml.XmlNamespaceManager nsMgr = new System.Xml.XmlNamespaceManager(xmlDocument.NameTable);
                // Only the root element's prefix is registered, and the XPath below uses psf, so
                // it resolves only when the root carries that prefix. Otherwise SelectSingleNode
                // throws for the unknown prefix, and the catch returns an empty string.
                nsMgr.AddNamespace(xmlDocument.DocumentElement.Prefix, xmlDocument.DocumentElement.NamespaceURI);
                string xpath = string.Format("//psf:Feature[@name='{0}']/psf:Option", featureName);
                System.Xml.XmlNode element = xmlDocument.SelectSingleNode(xpath, nsMgr);
                if (element != null)
                {
                    sValue = element.Attributes["name"].Value;
                }

            }
            catch (Exception ex)
            {
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
            }

            return sValue;
        }

        /// <summary>
        /// Writes newValue into the name attribute of the first Option under the named feature,
        /// then builds a new ticket from the edited XML. A null ticket comes back as it is, a
        /// missing feature gives an unchanged copy, and any exception gives null. PrintToPrinter
        /// assigns the result straight to the dialog's ticket.
        /// </summary>
        public static System.Printing.PrintTicket ModifyPrintTicket(System.Printing.PrintTicket ticket, string featureName, string newValue)
        {
            System.Printing.PrintTicket newTicket = null;
            try
            {
                if (ticket == null)
                {
                    return ticket;
                }
                System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(ticket.GetXmlStream());
                System.Xml.XmlNamespaceManager nsMgr = new System.Xml.XmlNamespaceManager(xmlDocument.NameTable);
                nsMgr.AddNamespace(xmlDocument.DocumentElement.Prefix, xmlDocument.DocumentElement.NamespaceURI);
                string xpath = string.Format("//psf:Feature[@name='{0}']/psf:Option", featureName);
                System.Xml.XmlNode element = xmlDocument.SelectSingleNode(xpath, nsMgr);
                if (element != null)
                {
                    element.Attributes["name"].Value = newValue;
                }
                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                xmlDocument.Save(memoryStream);
                // Rewinds the stream before the PrintTicket constructor reads it, because Save
                // leaves the position at the end.
                memoryStream.Position = 0;
                newTicket = new System.Printing.PrintTicket(memoryStream);
            }
            catch (Exception ex)
            {
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
            }

            return newTicket;
        }

        /// <summary>
        /// Prints every page through PelmeviaPrintPaginator. Returns false when the dialog is cancelled
        /// or printing fails. In LabelerMain a failure is only logged; other modes rethrow it. The
        /// finally block runs on every path, including a cancelled dialog.
        /// </summary>
        public bool PrintToPrinter()
        {
            // Decides the finally block's work: serial numbers are written back only when this is
            // true.
            bool isPrinted = false;
            try
            {
                LabelEngineLogger.Log(WtLogLevel.Debug, "Entering PrintToPrinter");

                bool settingChanged = false;

                bool bPrint = false;
                // No dialog exists when neither a constructor nor SetSelectedPrinter made one.
                if (LabelPrintDialog == null)
                {
                    LabelPrintDialog = new PrintDialog();
                }
                // The user cannot choose a page range, so the paginator's whole document prints.
                LabelPrintDialog.UserPageRangeEnabled = false;

                // Command print and command export never show the dialog.
                if (IsCommandPrint || LabelEngineMode == LabelEngineMode.CommandPrint || LabelEngineMode == LabelEngineMode.CommandExport)
                {
                    bPrint = true;
                }
                else
                {
                    // The dialog shows in LabelerMain unless quiet mode is on, and in the other
                    // non-command modes only when no printer name is set. Example: LabelerMain
                    // with quiet mode and a name set prints directly, while a non-command mode
                    // with a blank name asks. A cancelled dialog leaves bPrint false, and the
                    // method returns false.
                    if ((LabelEngineMode == LabelEngineMode.LabelerMain && IsQuietMode == false) || (PrinterName == null || PrinterName.Trim().Length == 0))
                    {
                        bool? result = LabelPrintDialog.ShowDialog();
                        if (result == true)
                        {
                            bPrint = true;
                        }
                    }
                    else
                    {
                        bPrint = true;
                    }
                }

                if (bPrint == true)
                {
                    if (LabelEngineMode == LabelEngineMode.LabelerMain)
                    {
                        // Tells the main view model which queue the user picked.
                        Messenger.Default.Send<MainViewModelEventArgs>(new MainViewModelEventArgs(MainViewModelEventType.ChangePrintPath, LabelPrintDialog.PrintQueue.Name));
                    }

                    //save label print ticket setting and apply it back after print
                    
                    int? nPreCopyCount = LabelPrintDialog.PrintTicket.CopyCount;
                    // Copy count, orientation and input bin are saved from the dialog ticket
                    // because the next step replaces that ticket with the queue's user ticket.
                    // Putting them back keeps these user choices, while every other setting comes
                    // from the queue.
                    PageOrientation? pageOrientation = LabelPrintDialog.PrintTicket.PageOrientation;
                    string sPreTicketInputBin = GetPrintTicketFeature(LabelPrintDialog.PrintTicket, "psk:JobInputBin");
                    // The queue's own input bin, compared with the dialog's below.
                    string sPoolTicketInputBin = GetPrintTicketFeature(LabelPrintDialog.PrintQueue.UserPrintTicket, "psk:JobInputBin");

                    LabelPrintDialog.PrintTicket = LabelPrintDialog.PrintQueue.UserPrintTicket;
                    LabelPrintDialog.PrintTicket.CopyCount = nPreCopyCount;
                    LabelPrintDialog.PrintTicket.PageOrientation = pageOrientation;
                    // The XML rewrite runs only when the bins differ. GetPrintTicketFeature
                    // returns empty text when the feature is absent, so a ticket that lacks the
                    // feature on both sides is left alone.
                    if (sPreTicketInputBin != sPoolTicketInputBin)
                    {
                        LabelPrintDialog.PrintTicket = ModifyPrintTicket(LabelPrintDialog.PrintTicket, "psk:JobInputBin", sPreTicketInputBin);
                    }

                    // Printable area of the dialog's device in 1/96-inch units, used below as the
                    // media size.
                    Size printPageSize = new Size(LabelPrintDialog.PrintableAreaWidth, LabelPrintDialog.PrintableAreaHeight);
                    // Sheet size from the label layout; the paginator is built with this size, not
                    // with the printable area.
                    Size aPageSize = GetPageSizeByLabelPageLayout();
                    PelmeviaPrintPaginator currentPrintPaginator = new PelmeviaPrintPaginator(this, aPageSize);
                    string sPrinterName = string.Empty;
                    // Outside LabelerMain, and in command printing, the configured PrinterName
                    // decides the queue; in LabelerMain the user's dialog choice does.
                    if (LabelEngineMode != LabelEngineMode.LabelerMain || IsCommandPrint)
                    {
                        sPrinterName = PrinterName;
                    }
                    else
                    { 
                        sPrinterName = LabelPrintDialog.PrintQueue.Name;
                    }
                    PrintQueue printQueue = null;

                    // Lists the local and connected queues on the local print server.
                    PrintServer localServer = new PrintServer();
                    System.Printing.PrintQueueCollection queueCollection = localServer.GetPrintQueues(
                        new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });

                    // This throw is inside the try, so LabelerMain only logs it and the other
                    // modes rethrow it.
                    if (sPrinterName == null)
                    {
                        throw new Exception("Label printer name is not set properly. Labeler print engine failed to print.");
                    }
                    // Matches the short or full queue name without regard to case; the first match
                    // wins.
                    printQueue = queueCollection.Where(q => q.Name.ToLower() == sPrinterName.ToLower() || q.FullName.ToLower() == sPrinterName.ToLower()).FirstOrDefault();
                    // When nothing matches, the local default queue is used, so an unknown name
                    // still prints, on the default printer.
                    if (printQueue == null)
                    {
                        printQueue = new LocalPrintServer().DefaultPrintQueue;
                    }
                    // Outside LabelerMain, the queue is opened again by name, and its user
                    // ticket's orientation replaces the one restored from the dialog above. If
                    // opening fails, the error is logged and the restored orientation stays.
                    if (LabelEngineMode != LabelEngineMode.LabelerMain)
                    {
                        //Because the printqueue from the dialog is connect to the network printer, cannot get print page orientation from notconnected network printer real ticket
                        //and cannot change local ticket according to dialog printer ticket, so create new printer queue
                        PrintQueue pqQueue = null;
                        try
                        {
                            pqQueue = new PrintQueue(new PrintServer(), printQueue.Name);
                        }
                        catch (Exception)
                        {
                            LabelEngineLogger.Log(WtLogLevel.Error, string.Format("Create  printqueue by printer name {0} failed. Not print from Labeler, and unable to retrieve printer queue by name, most likely because of printer is network printer but not default printer, it will not able to retrieve PageOrientation.", printQueue.Name));
                        }
                        if (pqQueue != null)
                        {
                            LabelPrintDialog.PrintTicket.PageOrientation = pqQueue.UserPrintTicket.PageOrientation;
                            // The temporary queue is released at once; only its orientation was
                            // needed.
                            pqQueue.Dispose();
                        }
                    }
                    //ensure the pagemediasize set correctly. Some times there are some subtle unit difference cause input different than chooseable size

                    PageMediaSize pm = new PageMediaSize(printPageSize.Width, printPageSize.Height);
                    // PageMediaSize takes 1/96-inch units, the same as the printable area above.
                    // It is set on the dialog's ticket, the one PrintDocument prints the job with.
                    LabelPrintDialog.PrintTicket.PageMediaSize = pm;
                    // Converts the prepared ticket to a DEVMODE for the chosen queue's full name,
                    // using the highest Print Schema version the converter supports.
                    PrintTicket defaultPT = LabelPrintDialog.PrintTicket;
                    PrintTicketConverter defaultPrintTicketConverter =
                        new PrintTicketConverter(printQueue.FullName,
                            PrintTicketConverter.MaxPrintSchemaVersion);
                    byte[] ptContent =
                        defaultPrintTicketConverter.ConvertPrintTicketToDevMode(defaultPT,
                            BaseDevModeType.PrinterDefault);

                    // Pinning keeps the byte array at a fixed address while Marshal copies it into
                    // the DEVMODE structure; the handle is freed right after.
                    GCHandle pinnedPrintTicket = GCHandle.Alloc(ptContent, GCHandleType.Pinned);
                    IntPtr pDevModeDefaultSetting = pinnedPrintTicket.AddrOfPinnedObject();
                    DEVMODE defaultDevMode =
                        (DEVMODE)Marshal.PtrToStructure(pDevModeDefaultSetting, typeof(DEVMODE));
                    pinnedPrintTicket.Free();
                    // The queue is set after its ticket is prepared; PrintDocument prints to this
                    // queue with the dialog's ticket.
                    LabelPrintDialog.PrintQueue =printQueue; 
                    // The paginator supplies every page; the second argument is the job
                    // description shown in the print queue.
                    LabelPrintDialog.PrintDocument(currentPrintPaginator, "PelmeviaLabeler V7 print");
                    // The dialog's ticket keeps this size for later jobs from this dialog.
                    LabelPrintDialog.PrintTicket.PageMediaSize = new PageMediaSize(printPageSize.Width, printPageSize.Height);

                    defaultPT = null;
                    // The converter is disposable and is released here once the job is sent.
                    defaultPrintTicketConverter.Dispose();
                    defaultPrintTicketConverter = null;
                    ptContent = null;
                    if (settingChanged == true)
                    {
                        Messenger.Default.Send<MainViewModelEventArgs>(new MainViewModelEventArgs(MainViewModelEventType.PrintSettingCahnged,true));  
                    }
                    // Reached only when PrintDocument returned without throwing.
                    isPrinted = true;
                    LabelEngineLogger.Log(WtLogLevel.Debug, "Done PrintToPrinter");
                }
            }
            catch (Exception ex)
            {
                isPrinted = false;
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());

                if (LabelEngineMode != LabelEngineMode.LabelerMain)
                { throw ex; }
            }
            finally
            {
                // Folds the last-printed serial indexes gathered while building pages into the
                // serial models only when the job printed, then forgets them, so that a later job
                // does not apply them again.
                if (isPrinted)
                {
                    UpdateLastPrintIndexNumber();
                }
                _lastPrintIndexNumbers.Clear();
                // Two forced full collections, with a wait for finalizers between them, run after
                // every attempt, whether it printed or not.
                GC.Collect(2, GCCollectionMode.Forced);
                GC.WaitForPendingFinalizers();
                GC.Collect(2, GCCollectionMode.Forced);

            }
            return isPrinted;
        }

        #region Commands

        // Performs the creation of our WPF command by linking them to the 
        // methods giving the actual functionality
        private void RegisterCommands()
        {

            // Each command is created without a CanExecute test, so bound buttons stay enabled;
            // SetCurrentPrintPage keeps navigation within the page bounds.
            FirstPageCommand = new RelayCommand(() => GoToFirstPage());
            PrevPageCommand = new RelayCommand(() => GoToPrevPage());
            NextPageCommand = new RelayCommand(() => GoToNextPage());
            LastPageCommand = new RelayCommand(() => GoToLastPage());
            // Prints, then closes the window whatever PrintToPrinter returns.
            PrintCommand = new RelayCommand(() => DoPrint());
            CloseCommand = new RelayCommand(() => Close());
        }
        /// <summary>
        /// First, Prev, Next and Last all route to SetCurrentPrintPage, whose page changes rebuild
        /// the preview.
        /// </summary>
        public void GoToFirstPage()
        {
            SetCurrentPrintPage(LabelEngineCommon.PrintNavigte.First);
        }

        public void GoToPrevPage()
        {
            SetCurrentPrintPage(LabelEngineCommon.PrintNavigte.Previous);
        }

        public void GoToNextPage()
        {
            SetCurrentPrintPage(LabelEngineCommon.PrintNavigte.Next);
        }

        public void GoToLastPage()
        {
            SetCurrentPrintPage(LabelEngineCommon.PrintNavigte.Last);
        }

        /// <summary>
        /// Outside LabelerMain, PrintToPrinter rethrows a print failure, and in that case the
        /// window is not closed here.
        /// </summary>
        public void DoPrint()
        {
            PrintToPrinter();
            Close();
        }

        private void Close()
        {
            PreviewWindow.Close();
        }

        #endregion

        #region Others

        /// <summary>
        /// True when the object's rectangle lies wholly inside a rectangle at the origin that is
        /// the size of one label; Rect.Contains counts touching edges as inside. Example: with a
        /// label 192 DIPs wide, an object starting at x 180 with width 20 ends at 200 and fails.
        /// </summary>
        private bool IsObjectInCanvasBoundary(DesignerItem copyObject)
        {
            Rect rectCanvas = new Rect(new Size(DipHelper.InchToDip(_pageSetup.SizeWidth),
                DipHelper.InchToDip(_pageSetup.SizeHeight)));
            Rect rectObject = copyObject.GetObjectRect();

            return rectCanvas.Contains(rectObject);
        }

        /// <summary>
        /// Builds the copy order: items named in the bind-target list come first, in that list's
        /// order, then every other item in canvas order. Names with no matching item are skipped.
        /// Example: canvas A (bound to C), B, C gives C, A, B.
        /// </summary>
        private List<DesignerItem> GetSortedObjects()
        {
            List<string> bindToObjectNames = GetBindToObjectNameList();
            List<DesignerItem> items = new List<DesignerItem>();
            foreach (string bName in bindToObjectNames)
            {
                List<DesignerItem> itemColl = _canvas.ChildItems.Cast<DesignerItem>().ToList();
                DesignerItem designerItem = itemColl.Where(p => p.ObjectName == bName).FirstOrDefault();
                if (designerItem != null)
                {
                    items.Add(designerItem);
                }
            }

            foreach (DesignerItem designerItem in _canvas.ChildItems.Cast<DesignerItem>().ToList())
            {
                if (!bindToObjectNames.Contains(designerItem.ObjectName))
                {
                    items.Add(designerItem);
                }
            }

            return items;
        }

        /// <summary>
        /// Lists the object names that other items read from. Ordering by a bool in descending
        /// order puts Concatenate items first and otherwise keeps canvas order, so their pieces'
        /// targets lead the list.
        /// </summary>
        private List<string> GetBindToObjectNameList()
        {
            List<string> objectNameList = new List<string>();

            List<UIElement> itemsList = _canvas.ChildItems.OrderByDescending(i => ((DesignerItem)i).MappedType == MappedTypeMode.Concatenate).ToList<UIElement>();
            foreach (DesignerItem designerItem in itemsList)
            {
                if (designerItem.MappedType == MappedTypeMode.BindToObject)
                {
                    string objName = "";
                    if (designerItem.ItemType == ElementType.Barcode)
                    {
                        DynamicBindToObjectModel bindObjectModel = (designerItem.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicBindToObjectModel;
                        objName = bindObjectModel.ObjectNameToBindTo;
                    }
                    else if (designerItem.ItemType == ElementType.StaticText)
                    {
                        DynamicBindToObjectModel staticBindObjectModel = (designerItem.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicBindToObjectModel;
                        objName = staticBindObjectModel.ObjectNameToBindTo;
                    }

                    // A target name is added only once, however many items read from it.
                    if (!objectNameList.Contains(objName))
                    {
                        objectNameList.Add(objName);
                    }
                }
                else if (designerItem.MappedType == MappedTypeMode.Concatenate)
                {
                    DynamicStringBuilderModel stringBuilderModel = null;
                    if (designerItem.ItemType == ElementType.Barcode)
                    {
                        stringBuilderModel = (designerItem.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                    }
                    else if (designerItem.ItemType == ElementType.StaticText)
                    {
                        stringBuilderModel = (designerItem.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                    }

                    // Only BindToObject pieces of a concatenation name a target.
                    if (stringBuilderModel != null && stringBuilderModel.MyStringBuilderItems.Count > 0)
                    {
                        foreach (MyStringBuilder subItem in stringBuilderModel.MyStringBuilderItems)
                        {
                            if (subItem.SubStringType == SubStringType.BindToObject && !objectNameList.Contains(subItem.DynamicBindToObjectM.ObjectNameToBindTo))
                            {
                                objectNameList.Add(subItem.DynamicBindToObjectM.ObjectNameToBindTo);
                            }
                        }
                    }
                }
            }
            return objectNameList;
        }

        /// <summary>
        /// Runs the raw value through the item's value formatting when a barcode or static text
        /// reports a formatting string. Other types, and items without a formatting string, return
        /// the value unchanged.
        /// </summary>
        private string GetFormattedValue(DesignerItem item, string sObjectValue)
        {
            string formattedValue = sObjectValue;
            BarcodeDesignerItem barcodeDesignerItem = null;
            StaticTextDesignerItem staticTextDesignerItem = null;
            bool hasFormattingString = false;
            if (item.ItemType == ElementType.Barcode)
            {
                barcodeDesignerItem = item.Content as BarcodeDesignerItem;
                hasFormattingString = barcodeDesignerItem != null && barcodeDesignerItem.FormattingValueM != null &&
                    barcodeDesignerItem.FormattingValueM.HasFormattingString;
                if (hasFormattingString)
                {
                    formattedValue = barcodeDesignerItem.FormattingValueM.GetFormattedString(sObjectValue);
                }
            }
            else if (item.ItemType == ElementType.StaticText)
            {
                staticTextDesignerItem = item.Content as StaticTextDesignerItem;
                hasFormattingString = (staticTextDesignerItem != null &&
                    staticTextDesignerItem.FormattingValueM != null && staticTextDesignerItem.FormattingValueM.HasFormattingString);

                if (hasFormattingString)
                {
                    formattedValue = staticTextDesignerItem.FormattingValueM.GetFormattedString(sObjectValue);
                }
            }

            return formattedValue;
        }

        /// <summary>
        /// Adds a prefix and a suffix character given as decimal character codes, each only when
        /// its flag is on and its code parses to a positive number. Example: AddBeforeChar 65 with
        /// AddBefore on turns 12 into A12. Text that does not parse, or 0, adds nothing; in the
        /// default unchecked context, the char cast keeps only the low 16 bits of larger numbers.
        /// </summary>
        private string ApplyStringBuilderProperties(MyStringBuilder stringBuilder, string sValue)
        {
            if (stringBuilder.AddBefore && !string.IsNullOrEmpty(stringBuilder.AddBeforeChar))
            {
                string sAddingBeforeCharNumber = stringBuilder.AddBeforeChar;
                if (!string.IsNullOrEmpty(sAddingBeforeCharNumber))
                {
                    int nCharNumber = 0;
                    int.TryParse(sAddingBeforeCharNumber, out nCharNumber);
                    if (nCharNumber > 0)
                    {
                        sValue = ((char)nCharNumber).ToString() + sValue;
                    }
                }
            }

            if (stringBuilder.AddAfter && !string.IsNullOrEmpty(stringBuilder.AddAfterChar))
            {
                string sAddingAfterCharNumber = stringBuilder.AddAfterChar;
                if (!string.IsNullOrEmpty(sAddingAfterCharNumber))
                {
                    int nCharNumber = 0;
                    int.TryParse(sAddingAfterCharNumber, out nCharNumber);
                    if (nCharNumber > 0)
                    {
                        sValue += ((char)nCharNumber).ToString();
                    }
                }
            }

            return sValue;
        }

        /// <summary>
        /// Value that another item reads through a binding. For a barcode it is the raw value its
        /// setter stored in Tag; for static text it is Tag when the item prints, otherwise the text
        /// in its template. Other types, and a null Tag, give an empty string.
        /// </summary>
        private string GetDesignerItemValue(DesignerItem desItem)
        {
            string sValue = "";
            switch (desItem.ItemType)
            {
                case ElementType.Barcode:
                    {
                        ContentControl label = (desItem.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME,
                           desItem.Content as ContentControl)
                           as ContentControl;
                        if (desItem.Tag != null)
                        {
                            sValue = desItem.Tag.ToString();
                        }
                    }
                    break;
                case ElementType.StaticText:
                    {
                        EditableTextBlock staticText = (desItem.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME,
                            desItem.Content as ContentControl)
                            as EditableTextBlock;
                        if (desItem.DisplayOnPrint)
                        {
                            if (desItem.Tag != null)
                            {
                                sValue = desItem.Tag.ToString();
                            }
                        }
                        else
                        {
                            sValue = staticText.Text;
                        }
                    }
                    break;
                default:
                    break;
            }
            return sValue;
        }

        /// <summary>
        /// Serializes an item with XamlWriter, holding PropertyObject at null during the save so
        /// that it is left out of the XAML, and then restores it. The result is cached by item ID
        /// in _htXamlForPrint.
        /// </summary>
        private string XamlDeepCopy(DesignerItem item)
        {
            string copy = null;

            if (_htXamlForPrint.ContainsKey(item.ID))
            {
                copy = _htXamlForPrint[item.ID].ToString();
            }
            else
            {
                object originalPropertyObject = item.PropertyObject;
                item.PropertyObject = null;
                copy = XamlWriter.Save(item);
                _htXamlForPrint.Add(item.ID, copy);
                item.PropertyObject = originalPropertyObject;
            }

            return copy;
        }

        /// <summary>
        /// Makes a print copy of an item. A XAML round trip builds a fresh visual tree, and the
        /// content template is applied so that its named parts can be found. The original is then
        /// serialized with CanvasBL.SerializeDesignerItems and loaded into the copy's content with
        /// FromXml. Serial and concatenated copies finally get start seeds from their originals.
        /// </summary>
        private DesignerItem DeepCopyDesignerItem(DesignerItem item, Dictionary<Guid, string> dictContentXaml)
        {
            DesignerItem deepItem = new DesignerItem();

            #region deep copy mapping type and  data model setting
            deepItem.ID = item.ID;
            string xaml = XamlDeepCopy(item);

            StringReader stringReader = new StringReader(xaml);
            XmlReader xmlReader = XmlReader.Create(stringReader);
            deepItem = XamlReader.Load(xmlReader) as DesignerItem;
            #endregion deep copy

            (deepItem.Content as ContentControl).ApplyTemplate();

            #region use our Xml serialization mechansim  to set all deep copy properties
            // FindName below needs the template applied above; without it the named parts do not
            // exist yet.
            XElement root = new XElement("Root");
            // The copy's content, of the same type as the original's.
            DesignerItem copiedContent = (deepItem.Content as DesignerItem);
            List<DesignerItem> itemList = new List<DesignerItem>();
            itemList.Add(item);//only need original item
            // Only the original item is serialized. The XML holds a DesignerItems element, whose
            // first DesignerItem is read next.
            root.Add(CanvasBL.SerializeDesignerItems(itemList, _canvas, dictContentXaml));


            XElement designerItems = root.Elements("DesignerItems")
                    .Elements("DesignerItem").ToList().FirstOrDefault();

            // Chooses the child element by the copy's content type; an oval's settings are stored
            // under Ellipse. Other content types keep only what the XAML carried.
            switch (copiedContent.GetType().Name)
            {
                case "BarcodeDesignerItem":
                   (deepItem.Content as DesignerItem).FromXml(designerItems.Element("Barcode"), item.MappedType);
                    break;
                case "RectangleDesignerItem":
                    (deepItem.Content as DesignerItem).FromXml(designerItems.Element("Rectangle"), item.MappedType);
                    break;
                case "LineDesignerItem":
                    (deepItem.Content as DesignerItem).FromXml(designerItems.Element("Line"), item.MappedType);
                    break;
                case "OvalDesignerItem":
                    (deepItem.Content as DesignerItem).FromXml(designerItems.Element("Ellipse"), item.MappedType);
                    break;
                case "StaticTextDesignerItem":
                    (deepItem.Content as DesignerItem).FromXml(designerItems.Element("StaticText"), item.MappedType);

                    EditableTextBlock editTextBlock = (deepItem.Content as ContentControl).Template.FindName(Global.STATICTEXTTEMPLATENAME,
                        deepItem.Content as ContentControl)
                        as EditableTextBlock;
                    // A text copy wraps only when it grows in all directions; otherwise it stays
                    // on one line.
                    if (item.AutoSize ==  AutoSizeType.YesAllDirection)
                    {
                        editTextBlock.TextWrapping = TextWrapping.WrapWithOverflow;
                    }
                    else
                    {
                        editTextBlock.TextWrapping = TextWrapping.NoWrap;
                    }

                    break;
                case "PictureDesignerItem":
                    (deepItem.Content as DesignerItem).FromXml(designerItems.Element("Picture"), item.MappedType);
                    //when deep copy, keep the original picture size if set as no resize
                    //this work around also work in preview
                    Image image = (deepItem.Content as ContentControl).Template.FindName(Global.PICTURETEMPLATENAME,
                      deepItem.Content as ContentControl)
                      as Image;
                    if (image.Source != null)
                    {
                        // With no resizing, the copy takes the picture's own size, read through
                        // BitmapSource, the base of a BitmapImage and of XamlReader's BitmapFrame.
                        if (item.AutoSize ==  AutoSizeType.None)
                        {
                            // BitmapSource Width and Height are in device-independent units, so an
                            // image whose DPI differs from 96 gets a size other than its pixel
                            // count.
                            BitmapSource sourceBMap = image.Source as BitmapSource;
                            deepItem.Width = sourceBMap.Width;
                            deepItem.Height = sourceBMap.Height;
                        }
                    }
                    break;

                default:
                    break;
            }

            #endregion
            // Serial and concatenated copies take their start from the original's last printed
            // number, through SetCopyObjectStartSeed.
            if (deepItem.MappedType == MappedTypeMode.SerialNumber ||
                deepItem.MappedType == MappedTypeMode.SerialAlpha ||
                deepItem.MappedType == MappedTypeMode.Concatenate)
            {
                SetCopyObjectStartSeed(deepItem);
            }
            return deepItem;
        }
        private void AddPromptAtPrintObject(PromptAtPrintModel newPromptAtPrintM, bool isImage)
        {
        }

        /// <summary>
        /// True when any item maps to a database column, either directly or through a Database
        /// piece of a concatenation. When this is true, the totals multiply by the row count and
        /// CalculateNumbers uses the row-based formulas.
        /// </summary>
        private bool AreAnyObjectsBoundToDataSource()
        {
            bool rValue = false;
            foreach (DesignerItem designerItem in _canvas.ChildItems)
            {
                if (designerItem.MappedType == MappedTypeMode.Database)
                {
                    rValue = true;
                    break;
                }
                else if (designerItem.MappedType == MappedTypeMode.Concatenate)
                {
                    DynamicStringBuilderModel stringBuilderModel = null;
                    if (designerItem.ItemType == ElementType.Barcode)
                    {
                        stringBuilderModel = (designerItem.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                    }
                    else if (designerItem.ItemType == ElementType.StaticText)
                    {
                        stringBuilderModel = (designerItem.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                    }
                    if (stringBuilderModel != null && stringBuilderModel.MyStringBuilderItems.Count > 0)
                    {
                        foreach (MyStringBuilder subItem in stringBuilderModel.MyStringBuilderItems)
                        {
                            if (subItem.SubStringType == SubStringType.Database)
                            {
                                rValue = true;
                                break;
                            }
                        }
                    }
                }
            }

            return rValue;
        }

        /// <summary>
        /// Previous stops at page 1 and Next at the last page.
        /// </summary>
        private void SetCurrentPage(LabelEngineCommon.PrintNavigte dir)
        {
            switch (dir)
            {
                case PrintNavigte.First:
                    CurrentPage = 1;
                    break;
                case PrintNavigte.Previous:
                    if (CurrentPage > 1)
                    {
                        CurrentPage--;
                    }
                    break;
                case PrintNavigte.Next:
                    if (CurrentPage < TotalPages)
                    {
                        CurrentPage++;
                    }
                    break;
                case PrintNavigte.Last:
                    CurrentPage = TotalPages;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the current page as a preview, with borders and a white background, and hands it
        /// to the preview binding.
        /// </summary>
        private void SetPreviewContent()
        {
            Grid labels = GeneratePrintPage(true, CurrentPage);
            labels.Background = new SolidColorBrush(Colors.White);
            PreviewContent = labels;
        }

        /// <summary>
        /// Applies every recorded serial index to the canvas models; PrintToPrinter's finally block
        /// calls it only after a job printed.
        /// </summary>
        private void UpdateLastPrintIndexNumber()
        {
            foreach (LastPrintNumber lastPrintNumber in _lastPrintIndexNumbers)
            {
                UpdateLastPrintIndexNumber(lastPrintNumber.Id, lastPrintNumber.ObjectName, lastPrintNumber.LastPrintedNumber);
            }
        }

        /// <summary>
        /// Advances the stored start of a serial that continues from its last value: the recorded
        /// 0-based row index plus one is added to LastValueAsNextPrintNumber. Example: a stored 0
        /// and a last index of 9 after ten labels give 10, from which later copies are seeded.
        /// Concatenations match the piece by SubStringName. The return value is always 0.
        /// </summary>
        private int UpdateLastPrintIndexNumber(Guid id, string objectName, int nLastPrintIndexNumber)
        {
            // Finds the canvas original by ID; an ID with no item is skipped.
            DesignerItem item = _canvas.ChildItems.Cast<DesignerItem>().Where(p => p.ID == id).FirstOrDefault();
            if (item != null)
            {
                switch (item.MappedType)
                {
                    case MappedTypeMode.SerialNumber:
                        DynamicSerialNumberModel serialNumberModel = item.ItemType == ElementType.Barcode ? (item.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel :
                            item.ItemType == ElementType.StaticText ? (item.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel : null;
                        if (serialNumberModel != null && serialNumberModel.LastValueAsNextPrint)
                        {
                            serialNumberModel.LastValueAsNextPrintNumber += ++nLastPrintIndexNumber;
                        }
                        break;
                    case MappedTypeMode.SerialAlpha:
                        DynamicSerialAlphaModel serialAlphaModel = item.ItemType == ElementType.Barcode ? (item.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel:
                            item.ItemType == ElementType.StaticText ? (item.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel : null;
                        if (serialAlphaModel != null && serialAlphaModel.LastValueAsNextPrint)
                        {
                            serialAlphaModel.LastValueAsNextPrintNumber += ++nLastPrintIndexNumber;
                        }
                        break;
                    case MappedTypeMode.Concatenate:
                        DynamicStringBuilderModel stringBuilderModel = item.ItemType == ElementType.Barcode ? (item.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel :
                            item.ItemType == ElementType.StaticText ? (item.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel : null;
                        if (stringBuilderModel != null && stringBuilderModel.MyStringBuilderItems.Count > 0)
                        {
                            foreach (MyStringBuilder subItem in stringBuilderModel.MyStringBuilderItems)
                            {
                                if (subItem.SubStringName == objectName)
                                {
                                    if (subItem.SubStringType == SubStringType.SerialNumber && subItem.DynamicSerialNumberM != null && subItem.DynamicSerialNumberM.LastValueAsNextPrint)
                                    {
                                        subItem.DynamicSerialNumberM.LastValueAsNextPrintNumber += ++nLastPrintIndexNumber;
                                    }
                                    else if (subItem.SubStringType == SubStringType.SerialAlpha && subItem.DynamicSerialAlphaM != null && subItem.DynamicSerialAlphaM.LastValueAsNextPrint)
                                    {
                                        subItem.DynamicSerialAlphaM.LastValueAsNextPrintNumber += ++nLastPrintIndexNumber;
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Seeds a copy from its original, found by ID, according to the original's mapping type.
        /// Prompts, label totals and other types need no seed, and a copy whose original is not
        /// found is left as it is.
        /// </summary>
        private void SetCopyObjectStartSeed(DesignerItem copyObject)
        {
            DesignerItem originalObject = _canvas.ChildItems.Cast<DesignerItem>().Where(p => p.ID == copyObject.ID).FirstOrDefault();
            if (originalObject != null)
            {
                switch (originalObject.MappedType)
                {
                    case MappedTypeMode.Prompt:
                    case MappedTypeMode.TotalLabels:

                        break;
                    case MappedTypeMode.SerialNumber:
                        SetCopyObjectStartSeedSerialNumber(copyObject, originalObject);
                        break;
                    case MappedTypeMode.SerialAlpha:
                        SetCopyObjectStartSeedSerialAlpha(copyObject, originalObject);
                        break;
                    case MappedTypeMode.Concatenate:
                        SetCopyObjectStartSeedStringBuilder(copyObject, originalObject);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// For each serial piece of the original that continues from its last value and has a
        /// positive stored number, the generated text for that number becomes the start of the
        /// same-named piece in the copy. A serial-number text must parse as an int, or the seed
        /// stays as it was; an alpha text is used as it is.
        /// </summary>
        private static void SetCopyObjectStartSeedStringBuilder(DesignerItem copyObject, DesignerItem originalObject)
        {
            DynamicStringBuilderModel stringBuilderModelOrg = originalObject.ItemType == ElementType.Barcode ? (originalObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel :
                originalObject.ItemType == ElementType.StaticText ? (originalObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel : null;
            DynamicStringBuilderModel stringBuilderModel = copyObject.ItemType == ElementType.Barcode ? (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel :
                copyObject.ItemType == ElementType.StaticText ? (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel : null;

            if (stringBuilderModelOrg != null && stringBuilderModelOrg.MyStringBuilderItems.Count > 0)
            {
                foreach (MyStringBuilder subItemOrig in stringBuilderModelOrg.MyStringBuilderItems)
                {
                    // Copy pieces are matched to original pieces by SubStringName.
                    MyStringBuilder subItem = stringBuilderModel.MyStringBuilderItems.Where(p => p.SubStringName == subItemOrig.SubStringName).FirstOrDefault();
                    if (subItemOrig.SubStringType == SubStringType.SerialNumber && subItemOrig.DynamicSerialNumberM != null && subItemOrig.DynamicSerialNumberM.LastValueAsNextPrint)
                    {
                        if (subItem != null && subItemOrig.DynamicSerialNumberM.LastValueAsNextPrintNumber > 0 && subItemOrig.DynamicSerialNumberM.LastValueAsNextPrintNumber > 0)
                        {
                            int nStartNumber = 0;
                            string sStartValue = subItemOrig.DynamicSerialNumberM.GetContentGenerated(subItemOrig.DynamicSerialNumberM.LastValueAsNextPrintNumber);
                            if (!string.IsNullOrEmpty(sStartValue) && int.TryParse(sStartValue, out nStartNumber))
                            {
                                subItem.DynamicSerialNumberM.StartAtSeed = nStartNumber;
                            }
                        }
                    }
                    else if (subItemOrig.SubStringType == SubStringType.SerialAlpha && subItemOrig.DynamicSerialAlphaM != null && subItemOrig.DynamicSerialAlphaM.LastValueAsNextPrint)
                    {
                        if (subItem != null && subItemOrig.DynamicSerialAlphaM.LastValueAsNextPrintNumber > 0)
                        {
                            subItem.DynamicSerialAlphaM.StartAtSeed = subItemOrig.DynamicSerialAlphaM.GetContentGenerated((long)subItemOrig.DynamicSerialAlphaM.LastValueAsNextPrintNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Alpha variant: the generated text for the stored number becomes the copy's start seed
        /// when it is not empty. A stored number of 0 leaves the seed unchanged.
        /// </summary>
        private static void SetCopyObjectStartSeedSerialAlpha(DesignerItem copyObject, DesignerItem originalObject)
        {
            DynamicSerialAlphaModel serialAlphaModelOrg = originalObject.ItemType == ElementType.Barcode ? (originalObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel :
                originalObject.ItemType == ElementType.StaticText ? (originalObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel : null;
            DynamicSerialAlphaModel serialAlphaModel = copyObject.ItemType == ElementType.Barcode ? (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel :
                copyObject.ItemType == ElementType.StaticText ? (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel : null;
            if (serialAlphaModelOrg != null && serialAlphaModelOrg.LastValueAsNextPrint)
            {
                if (serialAlphaModel != null && serialAlphaModelOrg.LastValueAsNextPrintNumber > 0)
                {
                    var content = serialAlphaModelOrg.GetContentGenerated((long)serialAlphaModelOrg.LastValueAsNextPrintNumber);
                    if (!string.IsNullOrEmpty(content))
                    {
                        serialAlphaModel.StartAtSeed = content;
                    }
                }
            }
        }

        /// <summary>
        /// Numeric variant: the generated text for the stored number becomes the copy's start seed
        /// only when int.TryParse accepts it; a stored number of 0 leaves the seed unchanged.
        /// </summary>
        private static void SetCopyObjectStartSeedSerialNumber(DesignerItem copyObject, DesignerItem originalObject)
        {
            DynamicSerialNumberModel serialNumberModelOrg = originalObject.ItemType == ElementType.Barcode ? 
                (originalObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel :
                originalObject.ItemType == ElementType.StaticText ? (originalObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel : null;
            DynamicSerialNumberModel serialNumberModel = copyObject.ItemType == ElementType.Barcode ? (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel :
                copyObject.ItemType == ElementType.StaticText ? (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel : null;
            if (serialNumberModelOrg != null && serialNumberModelOrg.LastValueAsNextPrint)
            {
                if (serialNumberModel != null && serialNumberModelOrg.LastValueAsNextPrintNumber > 0)
                {
                    int nStartNumber = 0;
                    var content = serialNumberModelOrg.GetContentGenerated(serialNumberModelOrg.LastValueAsNextPrintNumber);
                    if (!string.IsNullOrEmpty(content) && int.TryParse(content, out nStartNumber))
                    {
                        serialNumberModel.StartAtSeed = nStartNumber;
                    }
                }
            }
        }

        /// <summary>
        /// Sheet size in 1/96-inch units: the left margin plus the label widths plus the gaps
        /// between them, and the same downward. Example: margin 0.2, width 2, three across and a
        /// gap of 0.1 give 96 x (0.2 + 6 + 0.2) = 614.4. No right or bottom margin is added.
        /// </summary>
        private Size GetPageSizeByLabelPageLayout()
        {
            const double dipPerInch = 96D;
            return new Size()
            {
                Width = dipPerInch * (_pageSetup.MarginLeft + _pageSetup.SizeWidth * _pageSetup.LabelsAccross +
                _pageSetup.SpaceHorizontal * (_pageSetup.LabelsAccross - 1)),
                Height = dipPerInch * (_pageSetup.MarginTop + _pageSetup.SizeHeight * _pageSetup.LabelsDown +
                _pageSetup.SpaceVertical * (_pageSetup.LabelsDown - 1))
            };
        }

        #region print and card progress bar

        /// <summary>
        /// Sends a PrintProgress message with its cancel flag set, to whichever view listens for
        /// progress.
        /// </summary>
        public void CancelPrintProgressBar()
        {
            PrintProgress progress = new PrintProgress();
            progress.CancelProgressBar = true;

            Messenger.Default.Send<PrintProgress>(progress);
        }

        /// <summary>
        /// Sends progress only in LabelerMain. A print run reports page percent and a preview run
        /// reports label percent, leaving the other value at its default.
        /// </summary>
        public void ShowPrintProgess(bool isPreview, int pageFrom, int pageTo, int pageCurrent, int pagePct, int labelPct, int timeRemain)
        {
            if (LabelEngineMode == LabelEngineMode.LabelerMain)
            {
                PrintProgress progress = new PrintProgress();
                progress.IsPreview = isPreview;
                progress.PageFrom = pageFrom;
                progress.PageTo = pageTo;
                progress.PageCurrent = pageCurrent;
                progress.PageTotal = TotalPages;
                progress.TimeRemain = timeRemain;
                if (!isPreview)
                {
                    progress.PagePercent = pagePct;
                }
                else
                {
                    progress.LabelPercent = labelPct;
                }

                Messenger.Default.Send<PrintProgress>(progress);
            }
        }
        #endregion print and card progress bar

        #region Print

        /// <summary>
        /// Builds the empty sheet: one grid row per label down and one column per label across,
        /// each cell holding a label-sized canvas. The first column and row take the sheet margins
        /// as left and top margins, and the others take the gaps. With showContent, a border
        /// outlines each label; rounded corners use a radius of one twelfth of the shorter side,
        /// 1/12 inch on a 2 by 1 inch label.
        /// </summary>
        private Grid EmptyLabels(bool showContent)
        {
            Grid gridLabel = new Grid();

            RowDefinition rowDefinition;
            ColumnDefinition columnDefinition;

            Canvas canvasLabel;

            int nCount = 0;
            for (int nRows = 0; nRows < _pageSetup.LabelsDown; nRows++)
            {
                rowDefinition = new RowDefinition();
                gridLabel.RowDefinitions.Add(rowDefinition);

                // nCount restarts at 0 after each row, further down.
                for (; nCount < _pageSetup.LabelsAccross; nCount++)
                {
                    canvasLabel = new Canvas()
                     {
                         VerticalAlignment = VerticalAlignment.Top,
                         HorizontalAlignment = HorizontalAlignment.Left,
                         Width = DipHelper.InchToDip(_pageSetup.SizeWidth),
                         Height = DipHelper.InchToDip(_pageSetup.SizeHeight),
                         Margin = new Thickness(nCount == 0 ? DipHelper.InchToDip(_pageSetup.MarginLeft) : DipHelper.InchToDip(_pageSetup.SpaceHorizontal),
                                          nRows == 0 ? DipHelper.InchToDip(_pageSetup.MarginTop) : DipHelper.InchToDip(_pageSetup.SpaceVertical), 0, 0)

                     };

                    if (showContent)
                    {
                        Border border = new Border();
                        border.BorderThickness = new Thickness(1);
                        border.BorderBrush = new SolidColorBrush(Colors.Black);
                        border.Width = DipHelper.InchToDip(_pageSetup.SizeWidth);
                        border.Height = DipHelper.InchToDip(_pageSetup.SizeHeight);
                        if (_pageSetup.RoundedBorder)
                        {
                            double dCornerRadius = Math.Min(_pageSetup.SizeWidth, _pageSetup.SizeHeight) / 12;
                            border.CornerRadius = new CornerRadius(DipHelper.InchToDip(dCornerRadius));
                        }
                        canvasLabel.Children.Add(border);
                    }

                    // Column widths come from the first row only, and each includes its own left
                    // margin.
                    if (nRows == 0)
                    {
                        columnDefinition = new ColumnDefinition();
                        columnDefinition.Width = new GridLength(canvasLabel.Width + canvasLabel.Margin.Left + canvasLabel.Margin.Right);
                        gridLabel.ColumnDefinitions.Add(columnDefinition);
                    }

                    Grid.SetRow(canvasLabel, nRows);
                    Grid.SetColumn(canvasLabel, nCount);
                    canvasLabel.VerticalAlignment = VerticalAlignment.Top;
                    canvasLabel.HorizontalAlignment = HorizontalAlignment.Left;

                    gridLabel.Children.Add(canvasLabel);
                    // Row height includes the row's top margin.
                    gridLabel.RowDefinitions[nRows].Height = new GridLength(canvasLabel.Margin.Top + canvasLabel.Height + canvasLabel.Margin.Bottom);
                }
                nCount = 0;
            }

            return gridLabel;
        }

        /// <summary>
        /// Builds one sheet. Labels are numbered from 1 across the whole job, and blanks take the
        /// first numbers. Example: a 3 by 2 sheet holds 6, so page 2 covers labels 7 to 12, cut off
        /// at TotalPrints. Each non-blank label gets its print number (the label number minus the
        /// blanks) and the indexes from CalculateNumbers.
        /// </summary>
        public Grid GeneratePrintPage(bool IsPrintPreview, int printPageNumber)
        {

            // Writes the field, not the property, so there is no notification and no preview
            // rebuild from here.
            m_currentPage = printPageNumber;

            if (m_labelEngineMode == LabelEngineMode.LabelerMain)
            {
                // In LabelerMain, the totals and the queue's page size are pushed to the printer
                // property first. This reads LabelPrintDialog.PrintQueue, so the dialog must be
                // set.
                UpdatePrintTotal();    
            }
            // PrintLabelOrder is refreshed for the preview binding.
            PrintLabelOrder = GetCurrentLabelOrder();

            Grid labelTable = new Grid();
            try
            {
                labelTable = new Grid();
                Canvas label = new Canvas();

                // Includes blanks, as the page count does.
                int nTotalPrints = TotalPrints;
                LabelOrder labelOrder = GetCurrentLabelOrder();

                labelTable = EmptyLabels(IsPrintPreview);

                int maxLabelsInPage = _pageSetup.LabelsDown * _pageSetup.LabelsAccross;
                int blankLabels = GetTotalBlanks();


                // Both ends are 1-based and inclusive.
                int nPageLabelStartIndex = (printPageNumber - 1) * maxLabelsInPage + 1;
                int nPageLabelEndIndex = maxLabelsInPage * printPageNumber;
                if (nPageLabelEndIndex > nTotalPrints)
                {
                    nPageLabelEndIndex = nTotalPrints;
                }

                //at the biggnning for print at server side, the default is not printed on boundary, so we wall skip boundary check,until we have the option
                if ( LabelEngineMode!= LabelEngineCommon.LabelEngineMode.LabelerMain)
                {
                    // Outside LabelerMain, the out-of-edge check is switched off for this page and
                    // later ones.
                    IsContinueOnOutBoundaryOnPrint = true;
                }

                for (int labelNumber = nPageLabelStartIndex; labelNumber <= nPageLabelEndIndex; labelNumber++)
                {
                    KeyValuePair<bool, Canvas> buildPreviewResult = new KeyValuePair<bool, Canvas>();
                    // A blank slot gets a positioned empty canvas that is not added to the grid,
                    // so the cell shows only what EmptyLabels drew.
                    if (labelNumber <= blankLabels)
                    {
                        label = CreateAnEmptyLabel();
                        PositionCanvasInGrid(labelOrder, label, labelTable, labelNumber - nPageLabelStartIndex);//because start text at first label , no need to -1
                    }
                    else
                    {
                        //calculate index after blank  copy
                        int nSNRowNumber = 0, nISNRowNumber = 0, nDSRowNumber = 0, nLabelCounter = 1, nLabelTotal = 1, nCopyCounter = 1, nCopyTotal = 1, nPromptNumber = 0;
                        // Print numbers start at 1 after the blanks; the counters keep their
                        // defaults wherever CalculateNumbers does not set them.
                        CalculateNumbers(labelNumber - blankLabels, ref nSNRowNumber, ref nISNRowNumber, ref nDSRowNumber, ref nLabelCounter, ref nLabelTotal, ref nCopyCounter, ref nCopyTotal, ref nPromptNumber);

                        buildPreviewResult = BuildOneLabel(IsPrintPreview, nSNRowNumber, nISNRowNumber, nDSRowNumber, nLabelCounter, nLabelTotal, nCopyCounter, nCopyTotal, nPromptNumber, labelNumber - blankLabels);

                        // A label that failed as a whole is replaced by the error canvas, which
                        // still takes its slot.
                        if (!buildPreviewResult.Key)
                        {
                            label = CreateErrorContent();
                        }
                        else
                        {
                            label = buildPreviewResult.Value;
                        }

                        if (label != null)
                        {
                            labelTable.Children.Add(label);
                        }

                        // Slot within the page, counted from 0: label 8 on page 2 of a 6-label
                        // sheet is slot 1.
                        PositionCanvasInGrid(labelOrder, label, labelTable, labelNumber - nPageLabelStartIndex);
                    }
                    
                    // The out-of-edge check runs only when printing, only outside quiet mode, only
                    // before any warning, and only while the user has not agreed to continue.
                    if (!IsPrintPreview && 
                        !IsQuietMode && !IsWarned && !IsContinueOnOutBoundaryOnPrint && 
                        !AreLabelObjectInBoundary(label))
                    {
                        // The answer handler is registered before the warning goes out, so an
                        // answer sent back during that Send call sets
                        // IsContinueOnOutBoundaryOnPrint. Without a yes, the loop stops and the
                        // rest of the page is not built; with one, the handler is removed and
                        // building goes on.
                        RegisterMessengers();
                        CancelPrintProgressBar();
                        
                        Messenger.Default.Send<MainViewModelEventArgs>(
                        new MainViewModelEventArgs(MainViewModelEventType.LastLabelOutOfEdge,
                        strOutOfEdgeWarning));
                        
                        IsWarned = true;
                        if (!IsContinueOnOutBoundaryOnPrint)
                        {
                            break;
                        }

                        UnregisterMessengers();                        
                    }
                }

                // Outside LabelerMain, a grid with no resources of its own takes the
                // DesignerItem.xaml dictionary from the ZenviNix assembly, so its children can
                // find those resources there.
                if (LabelEngineMode != LabelEngineMode.LabelerMain)
                {
                    if (labelTable != null && labelTable.Resources.Count == 0)
                    {
                        labelTable.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/ZenviNix;component/DesignerItem.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary);
                    }    
                }
            }
            catch (Exception ex)
            {
                // A page that fails to build is not passed off as valid: printing stops with the
                // error, and the preview shows the error label in place of the page.
                LabelEngineLogger.Log(WtLogLevel.Error, ex.Message, ex.StackTrace.ToString());
                if (!IsPrintPreview)
                {
                    throw;
                }
                labelTable = new Grid();
                labelTable.Children.Add(CreateErrorContent());
            }
            return labelTable;
        }

        /// <summary>
        /// Only AnswerContinueOnOutBoundaryOnPrint messages with a payload change the flag; the
        /// payload is cast to bool.
        /// </summary>
        private void UserAnswerIsContinueOnOutBoundaryOnPrint(MainViewModelEventArgs args)
        {
            if (args.MessengerType == MainViewModelEventType.AnswerContinueOnOutBoundaryOnPrint)
            {
                if (args.EventArgs != null)
                {
                    IsContinueOnOutBoundaryOnPrint = (bool)args.EventArgs;
                }
            }
        }

        /// <summary>
        /// Puts the queue whose short name matches, regardless of case, on the dialog, creating the
        /// dialog if needed. Unlike PrintToPrinter, it does not compare full names. No match leaves
        /// the dialog as it was, and errors are logged.
        /// </summary>
        private void SetSelectedPrinter(string printerName)
        {
            try
            {
                PrintServer printServer = new PrintServer();
                PrintQueueCollection printQueuesOnLocalServer = printServer.GetPrintQueues(
                    new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });

                PrintQueue pq = printQueuesOnLocalServer.Where(q => q.Name.ToLower() == printerName.ToLower()).FirstOrDefault();
                if (pq != null)
                {
                    if (LabelPrintDialog == null)
                    {
                        LabelPrintDialog = new PrintDialog();
                    }
                    LabelPrintDialog.PrintQueue = pq;
                }
            }
            catch (Exception exp)
            {
                Logger.Log(WtLogLevel.Error, "MainViewModel", "SetSelectedPrinter", exp.Message, exp.StackTrace);
            }
        }

        /// <summary>
        /// Copies the totals onto the printer property, then sets the page size from the queue's
        /// imageable area, in 1/96-inch units, as the extent plus the origin counted on both sides.
        /// </summary>
        private void UpdatePrintTotal()
        {
            //update printerproperty fields and raise events

            _printerproperty.TotalCopies = TotalCopies;
            _printerproperty.TotalLabels = TotalLabels;
            _printerproperty.TotalPages = TotalPages;
            _printerproperty.TotalPrints = TotalPrints;

            PrintCapabilities capabilities = LabelPrintDialog.PrintQueue.GetPrintCapabilities();
            if (capabilities != null)
            {
                // Example: an origin of 10 and an extent of 380 give a height of 400.
                _printerproperty.PageSizeHeight = capabilities.PageImageableArea.ExtentHeight + 2 * capabilities.PageImageableArea.OriginHeight;
                _printerproperty.PageSizeWidth = capabilities.PageImageableArea.ExtentWidth + 2 * capabilities.PageImageableArea.OriginWidth;
            }

            _printerproperty.PrinterName = LabelPrintDialog.PrintQueue.Name;
            // UpdateUIPrinterProperty runs after every field has been set.
            _printerproperty.UpdateUIPrinterProperty();

            // Percent of the pages reached, from the page total set above: page 3 of 5 gives 60; no
            // pages gives 0.
            ProgressValue = _printerproperty.TotalPages > 0 ? CurrentPage * 100 / _printerproperty.TotalPages : 0;
        }

        /// <summary>
        /// Checks only DesignerItem children, so error texts added by barcodes do not count. The
        /// first object found outside stops the scan, and a label with no items passes.
        /// </summary>
        private bool AreLabelObjectInBoundary(Canvas canvasLabel)
        {
            bool rValue = true;

            foreach (object canvasObject in canvasLabel.Children)
            {
                if (canvasObject is DesignerItem)
                {
                    DesignerItem designerItem = canvasObject as DesignerItem;
                    if (designerItem != null)
                    {
                        if (!IsObjectInCanvasBoundary(designerItem))
                        {
                            rValue = false;
                            break;
                        }
                    }
                    
                }
            }

            return rValue;
        }

        /// <summary>
        /// Any order other than Row is treated as Column.
        /// </summary>
        private LabelOrder GetCurrentLabelOrder()
        {
            if (_printerproperty.PrintOrderSelected == LabelOrder.Row)
            {
                return LabelOrder.Row;
            }

            return LabelOrder.Column;
        }

        /// <summary>
        /// Derives the indexes for one label from its 1-based print number after the blanks.
        /// snRowNumber drives sequential, serial and list generators, iSNRowNumber drives serials
        /// that continue from the last job, dsRowNumber picks the data row, promptNumber picks the
        /// PromptValues entry, and the counters feed concatenated text. Outputs that a path does
        /// not set keep the values the caller passed in.
        /// </summary>
        private void CalculateNumbers(int printNumber, ref int snRowNumber, ref int iSNRowNumber,
            ref int dsRowNumber, ref int labelCounter, ref int labelTotal, ref int copyCounter,
            ref int copyTotal, ref int promptNumber)
        {
            int copies = TotalCopies;
            bool consecutive = _printerproperty.AsConsecutiveLabels;
            int blanks = GetTotalBlanks();
            int printedLabels = (TotalPrints - blanks);
            snRowNumber = 0;
            dsRowNumber = 0;

            if (!IsDynamicColumn)
            {

                // Without dynamic columns, every label has the same copy count, and labelTotal
                // counts labels per copy over all rows.
                copyTotal = copies;
                labelTotal = printedLabels / copies;

                bool isBindToDataSource = AreAnyObjectsBoundToDataSource();
                if ((printedLabels > 0))
                {
                    if (!isBindToDataSource)
                    {
                        if (printedLabels > 0)//_dataSourceTable is not null
                        {
                            // Collated, no data source. Example: copies 2 and 6 printed labels
                            // give labelTotal 3. Prints 1..6 then get snRowNumber 0,1,2,0,1,2,
                            // labelCounter 1,2,3,1,2,3 and copyCounter 1,1,1,2,2,2, so the whole
                            // set prints once and then again.
                            if (!consecutive)
                            {
                                //counters for sn objects
                                snRowNumber = (printNumber - 1) % (printedLabels / copies);

                                //stuff you need for the square bracket variabes
                                labelCounter = ((printNumber - 1) % labelTotal) + 1;
                                copyCounter = ((printNumber - 1) / labelTotal) + 1;
                            }
                            else
                            {
                                //counters for sn objects
                                snRowNumber = (printNumber - 1) / copies;

                                //stuff you need for the square bracket variabes
                                copyCounter = ((printNumber - 1) % copies) + 1;
                                // Consecutive, no data source. Example: 2 copies and 6 printed
                                // labels give prints 1 to 6 the snRowNumber values 0,0,1,1,2,2,
                                // copyCounter 1,2,1,2,1,2 and labelCounter 1,1,2,2,3,3, so each
                                // label's copies print together.
                                labelCounter = ((printNumber - 1) / copies) + 1;
                            }
                            // Without a data source, the continuing-serial and prompt indexes
                            // follow the serial row.
                            iSNRowNumber = snRowNumber;
                            promptNumber = snRowNumber;
                            return;
                        }
                    }
                    else
                    {
                        // With a data source, printedLabels is copies x labels x rows. A table
                        // with zero rows keeps labelTotal at printedLabels / copies.
                        int nTotalItems = _dataSourceTable.Rows.Count;
                        // With an empty table nothing is set here, so the data row and serial row
                        // stay 0 and the counters keep their defaults.
                        if ((printedLabels > 0) && (nTotalItems > 0))//_dataSourceTable is not null
                        {
                            labelTotal = (printedLabels / copies) / nTotalItems;
                            if (!consecutive)
                            {
                                // Collated, with a data source. Example: 2 copies, 3 labels and 2
                                // rows give 12 prints and nRangePerDBItem 3. Prints 1 to 3 are
                                // labels 1 to 3 of row 0, prints 4 to 6 the same for row 1, and
                                // prints 7 to 12 repeat both as copy 2; promptNumber and
                                // iSNRowNumber run from 0 to 5 twice.
                                int nRangePerDBItem = printedLabels / (copies * nTotalItems);
                                //counters for sn objects
                                snRowNumber = (printNumber - 1) % (nRangePerDBItem );

                                //counter mainly for database objects
                                dsRowNumber = ((printNumber - 1) / nRangePerDBItem) % nTotalItems;

                                //stuff you need for the square bracket variabes
                                labelCounter = ((printNumber - 1) % nRangePerDBItem) + 1;
                                copyCounter = ((printNumber - 1) / (nTotalItems * nRangePerDBItem)) + 1;

                                promptNumber = (printNumber - 1) % (printedLabels / copies);

                                iSNRowNumber = (printNumber - 1) % ( nTotalItems * nRangePerDBItem );
                                return;
                            }
                            else
                            {
                                // Consecutive, with a data source. Example: the same 2 copies, 3
                                // labels and 2 rows give nRangePerDBItem 6. Prints 1 to 6 are row
                                // 0, with each label's two copies together (labelCounter
                                // 1,1,2,2,3,3), and prints 7 to 12 are row 1; promptNumber and
                                // iSNRowNumber run from 0 to 5 once.
                                int nRangePerDBItem = printedLabels / nTotalItems;
                                //counter mainly for database objects
                                dsRowNumber = (printNumber - 1) / nRangePerDBItem;
                                //counters for sn objects
                                snRowNumber = ((printNumber - 1) / copies) % (nRangePerDBItem / copies);

                                //stuff you need for the square bracket variabes
                                labelCounter = (((printNumber - 1) % nRangePerDBItem) / copies) + 1;
                                copyCounter = ((printNumber - 1) % copies) + 1;

                                promptNumber = (printNumber - 1) / copies;
                                iSNRowNumber = (printNumber - 1) /copies;
                                return;

                            }
                        }
                    }
                }
            }
            else
            {
                // Dynamic columns. Example: DynamicColumnValues 2 and 3 with TotalLabels 2 give
                // print ranges 1 to 4 for row 0 and 5 to 10 for row 1. Print 6 falls in row 1 with
                // nRangeMin 4, which gives snRowNumber (5 - 4) / 3 = 0, labelCounter 1,
                // copyCounter 2 of copyTotal 3, and promptNumber 2 (the two labels of row 0 plus
                // 0).
                int nRangeMin =0, nRangeMax=0;
                 dsRowNumber = GetDynamicColumnDSRowNumber(printNumber, out nRangeMin, out nRangeMax);

                 snRowNumber = (printNumber - 1 - nRangeMin) / DynamicColumnValues[dsRowNumber];
                 labelCounter = snRowNumber + 1;
                 labelTotal = TotalLabels;
                 copyCounter = (printNumber - 1 - nRangeMin) % DynamicColumnValues[dsRowNumber] + 1;
                 copyTotal = DynamicColumnValues[dsRowNumber];

                 promptNumber =GetDynamicColumnPromptNumber(printNumber, dsRowNumber);

                 iSNRowNumber = promptNumber;
            }
        }

        /// <summary>
        /// Counts the labels before this print: TotalLabels for each earlier row with a positive
        /// copy count, plus the label index inside the current row. Rows with a count of 0 add
        /// nothing, which matches GetTotalPrompts counting only positive rows; a current row with a
        /// count of 0 stops the sum.
        /// </summary>
        private int GetDynamicColumnPromptNumber(int printNumber, int dsRowNumber)
        {
            int promptNumber = 0;
            int nMin=0;
            int nMax=0;
             for (int i =0; i< DynamicColumnValues.Count; i++)
             {
                 if (i==0)
                 {
                     nMin=0;
                     nMax=DynamicColumnValues[i] * TotalLabels;                 
                 }
                 else
                 {
                      nMin = nMax;
                      nMax += DynamicColumnValues[i] * TotalLabels;

                 }
                 if (i < dsRowNumber)
                 {
                     if (DynamicColumnValues[i] > 0)
                     {
                         promptNumber += (nMax - nMin) / DynamicColumnValues[i];
                     
                     }
                 }
                 else 
                 {
                     if (DynamicColumnValues[i] > 0)
                     {
                         promptNumber += (printNumber-1 - nMin) / DynamicColumnValues[i];
                         break;
                     }
                     else
                     {
                         break;
                     }
                 }
             }

             return promptNumber;
        }

        /// <summary>
        /// Finds the data row whose print range holds printNumber. Ranges are half-open, (min,
        /// max], and each is copies x TotalLabels long, so a row with 0 copies has an empty range
        /// and is never chosen. nRangeMin returns the number of prints before the chosen row.
        /// </summary>
        private int GetDynamicColumnDSRowNumber(int printNumber, out int nRangeMin, out int nRangeMax)
        {
            int dsRow = 0;
            nRangeMin=0;
            nRangeMax=0;

            for (int i =0; i< DynamicColumnValues.Count; i++)
            {
                if (i==0)
                {
                    nRangeMin=0;
                    nRangeMax=DynamicColumnValues[i] * TotalLabels;                 
                }
                else
                {
                     nRangeMin = nRangeMax;
                     nRangeMax += DynamicColumnValues[i] * TotalLabels;

                }
                if ((printNumber >nRangeMin) && (printNumber <= nRangeMax)) 
                {
                    dsRow = i;
                    break;
                }
            }

            return dsRow;
        }

        /// <summary>
        /// Copies per label: the command print count, or NumberOfCopies, or in dynamic column mode
        /// the sum over all rows (2 and 3 give 5).
        /// </summary>
        public int GetTotalCopies()
        {
            if (!_printerproperty.IsDynamicColumn)
            {
                if (IsCommandPrint)
                {
                    return CommandPrintCopies;
                }
                else
                {
                    return _printerproperty.NumberOfCopies;
                }
            }
            else
            {
                int sumOfCopies =0;
                DynamicColumnValues.ForEach(p=>sumOfCopies += p);
                return sumOfCopies;
            }
        }

        /// <summary>
        /// Slots skipped before the first label, from the chosen start row and column, both
        /// 1-based. Row order, 4 across, start at row 2, column 3: 1 x 4 + 2 = 6. Column order, 3
        /// down, start at column 3, row 2: 2 x 3 + 1 = 7.
        /// </summary>
        public int GetTotalBlanks()
        {
            LabelOrder lblOrdering = GetCurrentLabelOrder();
            if (lblOrdering == LabelOrder.Row)
            {
                return ((_printerproperty.SelectedBeginningRow - 1) * _pageSetup.LabelsAccross + (_printerproperty.SelectedBeginningCol - 1));
            }
            else if (lblOrdering == LabelOrder.Column)
            {
                return ((_printerproperty.SelectedBeginningCol - 1) * _pageSetup.LabelsDown + (_printerproperty.SelectedBeginningRow - 1));
            }
            return 0;
        }

        /// <summary>
        /// Number of prompt sets: outside dynamic mode, the labels per copy; in dynamic mode, the
        /// rows with a positive count times TotalLabels.
        /// </summary>
        private int GetTotalPrompts()
        {
            if (!IsDynamicColumn)
            {
                return (TotalPrints - TotalBlanks) / TotalCopies;
            }
            else
            {
                int dsRows = DynamicColumnValues.Where(p => p > 0).Count();

                return dsRows * TotalLabels;
            }
        }

        /// <summary>
        /// Slots the job uses: copies x labels, times the row count when data is bound outside
        /// dynamic mode (an empty table counts as one row), plus the blanks. Example: 2 copies, 3
        /// labels, 4 rows and 6 blanks give 30.
        /// </summary>
        private int GetTotalPrintings()
        {
            int nTotalPrintings = 0;
            int nCopies = TotalCopies;
            int nLabelCounter = TotalLabels;
            nTotalPrintings = nCopies * nLabelCounter;
            bool isBindToDataSource = AreAnyObjectsBoundToDataSource();
            if (isBindToDataSource && !IsDynamicColumn)
            {
                int nRecordCount = (_dataSourceTable.Rows.Count > 0) ? (_dataSourceTable.Rows.Count) : 1;
                nTotalPrintings = nCopies * nLabelCounter * nRecordCount;
            }
            int blanks = TotalBlanks;
            return (nTotalPrintings + blanks);
        }

        /// <summary>
        /// Sheets needed, rounded up: 30 slots on a 6-label sheet take 5 pages, and 31 take 6.
        /// </summary>
        private int GetTotalPages()
        {
            int labelsOnPage = _pageSetup.LabelsAccross * _pageSetup.LabelsDown;
            return (int)Math.Ceiling((double)TotalPrints / labelsOnPage);
        }

        /// <summary>
        /// Labels per copy: the command count in command printing; SpecifyNumberOfLabel outside
        /// LabelerMain, or when a positive count is checked; otherwise one full sheet.
        /// </summary>
        private int GetTotalLabels()
        {
            int labels = 0;
            if (IsCommandPrint)
            {
                labels = CommandPrintLabels;
            }
            else if (LabelEngineMode != LabelEngineMode.LabelerMain ||
                (_printerproperty.SpecifyNumberOfLabelsIsChecked && _printerproperty.SpecifyNumberOfLabel > 0))
            {
                labels = _printerproperty.SpecifyNumberOfLabel;
            }
            else
            {
                labels = _pageSetup.LabelsDown * _pageSetup.LabelsAccross;
            }
            return labels;
        }

        /// <summary>
        /// Maps a 0-based slot to a cell. Row order with 4 across puts slot 5 at row 1, column 1;
        /// column order with 3 down puts slot 5 at column 1, row 2.
        /// </summary>
        private void PositionCanvasInGrid(LabelOrder labelOrder, Canvas canvas, Grid grid, int printingLabelNumber)
        {
            int nRow = 0;
            int nCol = 0;

            if (labelOrder == LabelOrder.Row)
            {
                nRow = printingLabelNumber / _pageSetup.LabelsAccross;
                nCol = printingLabelNumber % _pageSetup.LabelsAccross;
            }
            else if (labelOrder == LabelOrder.Column)
            {
                nCol = printingLabelNumber / _pageSetup.LabelsDown;
                nRow = printingLabelNumber % _pageSetup.LabelsDown;
            }

            SetLabelLayout(grid, canvas, nCol, nRow);
        }

        /// <summary>
        /// Uses the same margin rule as EmptyLabels, so a label canvas lands exactly on its empty
        /// cell.
        /// </summary>
        private void SetLabelLayout(Grid grid, Canvas label, int cols, int rows)
        {
            Grid.SetRow(label, rows);
            Grid.SetColumn(label, cols);
            label.VerticalAlignment = VerticalAlignment.Top;
            label.HorizontalAlignment = HorizontalAlignment.Left;
            label.Margin = new Thickness(cols == 0 ? DipHelper.InchToDip(_pageSetup.MarginLeft) : DipHelper.InchToDip(_pageSetup.SpaceHorizontal),
                   rows == 0 ? DipHelper.InchToDip(_pageSetup.MarginTop) : DipHelper.InchToDip(_pageSetup.SpaceVertical), 0, 0);
        }

        /// <summary>
        /// Label-sized canvas with an error message, used when a label cannot be built or a preview
        /// page fails.
        /// </summary>
        private Canvas CreateErrorContent()
        {
            Canvas rValue = new Canvas();
            rValue.Width = DipHelper.InchToDip(_pageSetup.SizeWidth);
            rValue.Height = DipHelper.InchToDip(_pageSetup.SizeHeight);
            TextBlock tb = new TextBlock();
            tb.Text = "Invalid data source defined. Please select a valid data source from the Data tab.";
            tb.Foreground = System.Windows.Media.Brushes.DarkRed;
            tb.TextAlignment = TextAlignment.Center;
            rValue.Children.Add(tb);
            return rValue;
        }

        private Canvas CreateAnEmptyLabel()
        {
            return new Canvas();
        }

        /// <summary>
        /// Serializes each sorted item's content once, for the deep copies. Dictionary.Add throws
        /// on a repeated ID, which the constructor's catch logs.
        /// </summary>
        private void GenerateEachContentXaml()
        {
            if (_listOfSortedObject !=null )
            {
                m_dictContentXaml = new Dictionary<Guid, string>();
                foreach (DesignerItem designerItem in _listOfSortedObject)
                {
                    m_dictContentXaml.Add(designerItem.ID, XamlWriter.Save(designerItem.Content));
                }
            }
            else
            {
                m_dictContentXaml = null;
            }
        }

        /// <summary>
        /// Builds one label from fresh deep copies of every sorted item, filling each one by its
        /// type and mapping. Items hidden on print are copied too and kept in copyObjects, so
        /// bindings can still read them. A setter that returns false leaves its item off the label;
        /// a setter that sets result's key to false, or any exception, makes the whole label fail.
        /// </summary>
        private KeyValuePair<bool, Canvas> BuildOneLabel(bool IsPrintPreview, int snRowNumber,
            int iSNRowNumber, int dsRowNumber, int labelCounter, int labelTotal, int copyCounter, int copyTotal,
            int promptNumber, int printingNumber)
        {
            Canvas labelCanvas = null;
            KeyValuePair<bool, Canvas> result = new KeyValuePair<bool, Canvas>(true, labelCanvas);
            PromptAtPrintModel promptAtPrintM = null;
            try
            {
                labelCanvas = new Canvas();
                bool setValueSuccessfully = true;

                List<UIElement> copyObjects = new List<UIElement>();
                foreach (DesignerItem origItem in _listOfSortedObject)
                {
                    DesignerItem copyObject = DeepCopyDesignerItem(origItem, m_dictContentXaml);

                    // Both the original and its copy must be set to print.
                    if (origItem != null && origItem.DisplayOnPrint && copyObject.DisplayOnPrint)
                    {
                        bool success = true;
                        bool isImage = false;

                        copyObject.IsSelected = false;
                        if (copyObject.ItemType == ElementType.Barcode)
                        {
                            // A barcode that fails validation adds an error text to labelCanvas
                            // and returns false.
                            success = SetBarcodeObjectPrintValue(snRowNumber,
                                iSNRowNumber, dsRowNumber, promptNumber, IsPrintPreview, printingNumber,
                                labelCanvas, ref result, ref promptAtPrintM, copyObjects, copyObject);
                        }
                        else if (copyObject.ItemType == ElementType.StaticText)
                        {
                            success = SetTextObjectPrintValue(snRowNumber, iSNRowNumber, dsRowNumber,
                                promptNumber, labelCounter, labelTotal, copyCounter, copyTotal,
                                IsPrintPreview, printingNumber,
                                ref result, copyObjects, copyObject);
                        }
                        else if (copyObject.ItemType == ElementType.Picture)
                        {
                            success = SetImageObjectPrintValue(dsRowNumber, promptNumber, IsPrintPreview,
                                ref result, ref promptAtPrintM, origItem, copyObject, ref isImage);
                        }


                        bool ignoreLastPrintNumber = false;
                        if (success)
                        {
                            copyObject.IsSelected = false;
                            copyObject.Focusable = false;
                            copyObject.IsEnabled = false; //so will not be interurp by mouse over and trigger tool bar controls
                            // In LabelerMain, the copy is placed as loaded.
                            if (LabelEngineMode == LabelEngineCommon.LabelEngineMode.LabelerMain)
                            {
                                labelCanvas.Children.Add(copyObject);
                            }
                            else if (ignoreLastPrintNumber)
                            {
                                ContentControl clonedContent = copyObject.Content as ContentControl;
                                copyObject.Content = null;

                                clonedContent.Width = copyObject.Width;
                                clonedContent.Height = copyObject.Height;
                                double nLeft = Canvas.GetLeft(copyObject);
                                double nTop = Canvas.GetTop(copyObject);
                                if (copyObject.Degrees != 0)
                                {
                                    //add adjust value for rotate transform
                                    nLeft += (Math.Abs((copyObject.Width + copyObject.Height) / 2  * Math.Sin(copyObject.Degrees * Math.PI / 180)));
                                    nTop -= (Math.Abs((copyObject.Width - copyObject.Height) / 2 * Math.Sin(copyObject.Degrees * Math.PI / 180)));
                                }
                                switch (copyObject.ResizeMode)
                                {
                                    case ItemResizeMode.MiddleLeft:
                                        nTop += (origItem.Height - clonedContent.Height) / 2;
                                        break;
                                    case ItemResizeMode.BottomMiddle:
                                        nLeft += (origItem.Width - clonedContent.Width) / 2;
                                        nTop += (origItem.Height - clonedContent.Height) / 2;
                                        break;
                                    case ItemResizeMode.BottomRight:
                                        nLeft += (origItem.Width - clonedContent.Width);
                                        nTop += (origItem.Height - clonedContent.Height);
                                        break;
                                    case ItemResizeMode.MiddleRight:
                                        nLeft += (origItem.Width - clonedContent.Width) / 2;
                                        break;
                                    case ItemResizeMode.TopRight:
                                        nTop += (origItem.Height - clonedContent.Height);
                                        nLeft += (origItem.Width - clonedContent.Width) / 2;
                                        break;

                                    default:  //keeps top left
                                        break;
                                }

                                Canvas.SetLeft(clonedContent, nLeft);
                                Canvas.SetTop(clonedContent, nTop);
                                clonedContent.RenderTransform = new RotateTransform(copyObject.Degrees);
                                clonedContent.InvalidateMeasure();
                                clonedContent.UpdateLayout();
                                labelCanvas.Children.Add(clonedContent);

                            }
                            else
                            {
                                // Outside LabelerMain, the copy's Left and Top are taken from its
                                // canvas position, and its rotation is applied as a
                                // RenderTransform before layout.
                                copyObject.Left = Canvas.GetLeft(copyObject);
                                copyObject.Top = Canvas.GetTop(copyObject);
                                copyObject.IsNew = false; //will impact visiablity of designer item for this element
                                copyObject.RenderTransform = new RotateTransform(copyObject.Degrees);
                                copyObject.InvalidateMeasure();
                                copyObject.UpdateLayout();
                                labelCanvas.Children.Add(copyObject);
                            }

                            if (ignoreLastPrintNumber)
                            {
                                if (LabelEngineMode == LabelEngineCommon.LabelEngineMode.LabelerMain &&
                                        (copyObject.ItemType == ElementType.Barcode || copyObject.ItemType == ElementType.StaticText))
                                {
                                    copyObject.SetPosition(new Size(copyObject.Width, copyObject.Height),
                                        new Size(origItem.Width, origItem.Height));
                                }
                            }
                            else
                            {
                                // Barcodes and texts are positioned from their new size and the
                                // original's size.
                                if (copyObject.ItemType == ElementType.Barcode || copyObject.ItemType == ElementType.StaticText)
                                {
                                    copyObject.SetPosition(new Size(copyObject.Width, copyObject.Height),
                                        new Size(origItem.Width, origItem.Height));
                                }
                            }
                        }
                    }
                    // Every copy, shown or not, joins the list in sorted order, so later items can
                    // bind to it.
                    if (!copyObjects.Contains(copyObject))
                        copyObjects.Add(copyObject);
                }
                // A failure that a setter reported through result stays, so the error label shows.
                result = new KeyValuePair<bool, Canvas>(setValueSuccessfully && result.Key, labelCanvas);
            }
            catch (Exception)
            {
                // Any exception turns the label into the error canvas.
                result = new KeyValuePair<bool, Canvas>(false, null);
            }
            return result;
        }

        /// <summary>
        /// Fills a picture copy. For a database column, bytes are decoded and re-encoded as BMP
        /// into a BitmapImage. A value that is not bytes, or fails to decode, is taken as a file
        /// path and tried as it is, then in the label file's folder, then beside the data source
        /// file. A prompt loads the typed URI when printing, and a data row index past the table
        /// leaves the picture off.
        /// </summary>
        private bool SetImageObjectPrintValue(int rowNumber, int promptNumber, bool IsPrintPreview,
            ref KeyValuePair<bool, Canvas> result, ref PromptAtPrintModel promptAtPrintM,
            DesignerItem item, DesignerItem copyObject, ref bool DatabaseSource)
        {
            bool success = true;
            Image obj = (copyObject.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME,
                           copyObject.Content as ContentControl) as Image;

            switch (copyObject.MappedType)
            {
                case MappedTypeMode.Database:
                    // A mapped column of None keeps the design-time picture.
                    if ((copyObject.Content as PictureDesignerItem).MappedColumn.Equals("None"))
                        break;
                    int nDBColumnIndex = _dataSourceTable.Columns.IndexOf((copyObject.Content as PictureDesignerItem).MappedColumn);
                    if (nDBColumnIndex == -1)
                        break;

                    if (_dataSourceTable.Rows.Count > 0 && rowNumber < _dataSourceTable.Rows.Count)
                    {
                        try
                        {
                            byte[] img = null;

                            try
                            {
                                img = _dataSourceTable.Rows[rowNumber][nDBColumnIndex] as byte[];
                                // This exception sends a cell that is not a byte array to the path
                                // fallback below.
                                if (img == null)
                                { throw new InvalidDataException(); }
                                MemoryStream ms = new MemoryStream();
                                ms.Write(img, 0, img.Length);
                                ms.Position = 0;

                                // System.Drawing decodes the stored bytes, and re-encoding them as
                                // BMP hands WPF a format it decodes.
                                System.Drawing.Image simg = System.Drawing.Image.FromStream(ms);

                                BitmapImage bi = new BitmapImage();
                                bi.BeginInit();
                                MemoryStream stream = new MemoryStream();
                                simg.Save(stream, ImageFormat.Bmp);
                                simg.Dispose();
                                ms.Dispose();
                                stream.Seek(0, SeekOrigin.Begin);
                                bi.StreamSource = stream;
                                bi.EndInit();
                                DatabaseSource = true;
                                obj.Source = bi;
                            }
                            catch
                            {

                                var picPath = _dataSourceTable.Rows[rowNumber][nDBColumnIndex].ToString();
                                var picActualPath = picPath;
                                var isLoaded = false;
                                if (!string.IsNullOrEmpty(picPath))
                                {
                                    if (!File.Exists(picPath))
                                    {
                                        // The label file's folder is _labelHeader with its file
                                        // name removed; for dir\label.ext this gives dir\, to
                                        // which the picture name is appended.
                                        var picPathPathOnly = _labelHeader.Replace(Path.GetFileName(_labelHeader), "");
                                        picActualPath = picPathPathOnly + picPath;
                                        if (!File.Exists(picActualPath))
                                        {
                                            // Last try: the data source file's folder.
                                            picActualPath = GetDataSourcePath(DataSourceFileName, picPath);
                                            isLoaded = File.Exists(picActualPath);
                                        }
                                        else
                                        {
                                            isLoaded = true;
                                        }
                                    }
                                    else
                                    {
                                        isLoaded = true;
                                    }
                                }

                                if (isLoaded)
                                {
                                    BitmapImage bi = new BitmapImage();
                                    bi.BeginInit();
                                    // UriKind.Absolute rejects a relative path even when
                                    // File.Exists found it; the outer catch then shows the
                                    // invalid-file picture.
                                    bi.UriSource = new Uri(picActualPath, UriKind.Absolute);
                                    bi.EndInit();
                                    DatabaseSource = true;
                                    obj.Source = bi;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            string wpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            BitmapImage brs = new BitmapImage();
                            brs.BeginInit();
                            // Placeholder picture next to the running assembly.
                            brs.UriSource = new Uri(System.IO.Path.Combine(wpath, "Resources/InvalidFile.png"));
                            brs.EndInit();
                            DatabaseSource = true;
                            obj.Source = brs;
                        }

                        break;
                    }

                    //modify for no data record printable case 
                    success = false;
                    // Reached only when the table has no row for this index.
                    break;
                case MappedTypeMode.Prompt:
                    // The preview keeps the design-time picture.
                    if (!IsPrintPreview)
                    {
                        try
                        {
                            if (promptNumber < PromptValues.Count)
                            {
                                List<PelmeviaPrompt> promptList = PromptValues[promptNumber];
                                if (promptList != null)
                                {
                                    PelmeviaPrompt pelmeviaPrompt = promptList.Where(p => p.ObjectName == copyObject.ObjectName).FirstOrDefault();
                                    if (pelmeviaPrompt != null)
                                    {
                                        BitmapImage bi = new BitmapImage();
                                        bi.BeginInit();
                                        bi.UriSource = new Uri(pelmeviaPrompt.ObjectValue);
                                        // Decoding is limited to the element's size when one is
                                        // set; an auto size is NaN and leaves the full size.
                                        if (!double.IsNaN(obj.Width))
                                        { bi.DecodePixelWidth = (int)obj.Width; }
                                        if (!double.IsNaN(obj.Height))
                                        { bi.DecodePixelHeight = (int)obj.Height; }
                                        bi.EndInit();
                                        DatabaseSource = true;
                                        obj.Source = bi;
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // The key stays true, so BuildOneLabel still returns the built canvas,
                            // and the picture keeps whatever source it had.
                            result = new KeyValuePair<bool, Canvas>(true, null);
                        }
                    }

                    break;
                case MappedTypeMode.StaticText:
                default:
                    break;
            }

            return success;
        }

        /// <summary>
        /// Replaces the last segment of the data source path with the picture name. Example:
        /// dir/data.csv and p.png give dir\p.png on Windows. An empty file name gives an empty
        /// string.
        /// </summary>
        private string GetDataSourcePath(string dataSourceFileName, string pictureName)
        {
            string rValue = string.Empty;
            if (!string.IsNullOrEmpty(dataSourceFileName))
            {
                dataSourceFileName = dataSourceFileName.Replace('/', Path.DirectorySeparatorChar);
                string[] pathParts = dataSourceFileName.Split(Path.DirectorySeparatorChar);
                if (pathParts.Length > 0)
                {
                    pathParts[pathParts.Length - 1] = pictureName;
                    rValue = String.Join(Path.DirectorySeparatorChar.ToString(), pathParts);
                }
            }

            return rValue;
        }

        /// <summary>
        /// Fills a static text copy according to its mapping, keeps the unformatted value in Tag
        /// for items bound to it, and sizes the copy to its text when AutoSize is None. It returns
        /// false only for a database mapping with no row for the index, which leaves the text off
        /// the label.
        /// </summary>
        private bool SetTextObjectPrintValue(int snRowNumber, int iSNRowNumber, int dsRowNumber, int promptNumber,
            int labelCounter, int labelTotal, int copyCounter, int copyTotal, bool IsPrintPreview, int labelNumber,
            ref KeyValuePair<bool, Canvas> result, List<UIElement> copyObjects, DesignerItem copyObject)
        {
            bool success = true;
            EditableTextBlock objectText = (copyObject.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME,
                           copyObject.Content as ContentControl) as EditableTextBlock;

            switch (copyObject.MappedType)
            {
                case MappedTypeMode.Database:
                    // A mapped column of None keeps the design text.
                    if (objectText.MappedColumn.Equals("None"))
                        break;
                    string sColumnName = objectText.MappedColumn;
                    // A column name that is empty or not in the table leaves the design text, and
                    // the label still prints.
                    if (!string.IsNullOrEmpty(sColumnName))
                    {
                        int nDBColumnIndex = _dataSourceTable.Columns.IndexOf(sColumnName);
                        if (nDBColumnIndex != -1)
                        {
                            if (_dataSourceTable.Rows.Count > 0 && dsRowNumber < _dataSourceTable.Rows.Count)
                            {
                                var sOriginalValue = _dataSourceTable.Rows[dsRowNumber][nDBColumnIndex].ToString();
                                objectText.Text = GetFormattedValue(copyObject, sOriginalValue);
                                copyObject.Tag = sOriginalValue;//save the orginal value, may for latter use
                            }
                            else
                            {
                                success = false;
                            }
                        }
                    }

                    break;
                case MappedTypeMode.Sequential:
                    // Sequential values follow the label's serial row.
                    string sSequentialValue = (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM.GetContentGenerated(snRowNumber);
                    objectText.Text = GetFormattedValue(copyObject, sSequentialValue);
                    copyObject.Tag = sSequentialValue;
                    break;
                case MappedTypeMode.SerialNumber:
                    DynamicSerialNumberModel serialNumberModel = (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel;
                    if (serialNumberModel != null)
                    {
                        bool lastPrintNumUse = serialNumberModel.LastValueAsNextPrint;
                        string sValue = string.Empty;

                        // A serial that continues from the last job uses iSNRowNumber and records
                        // it for write-back after printing.
                        if (!lastPrintNumUse)
                        {
                            sValue = serialNumberModel.GetContentGenerated(snRowNumber);
                            objectText.Text = GetFormattedValue(copyObject, sValue);
                        }
                        else
                        {
                            //if the last print index number is 3 , and we are on label print number 4, keep the old values
                            sValue = serialNumberModel.GetContentGenerated(iSNRowNumber);
                            objectText.Text = GetFormattedValue(copyObject, sValue);
                            AddLastPrintNumber(copyObject.ID, "", iSNRowNumber); //keep last value as next print index number
                        }
                        copyObject.Tag = sValue; //save the orginal calculated value, may for latter use
                    }
                    break;
                case MappedTypeMode.SerialAlpha:
                    DynamicSerialAlphaModel serialAlphaModel = (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel;
                    if (serialAlphaModel != null)
                    {
                        bool lastPrintNumUse = serialAlphaModel.LastValueAsNextPrint;
                        string sValue = string.Empty;
                        if (!lastPrintNumUse)
                        {
                            sValue = serialAlphaModel.GetContentGenerated(snRowNumber);
                            objectText.Text = GetFormattedValue(copyObject, sValue);
                        }
                        else
                        {
                            //if the last print index number is 3 , and we are on label print number 4, keep the old values
                            sValue = serialAlphaModel.GetContentGenerated(iSNRowNumber);
                            objectText.Text = GetFormattedValue(copyObject, sValue);
                            AddLastPrintNumber(copyObject.ID, "", iSNRowNumber); //keep last value as next print index number
                        }
                        copyObject.Tag = sValue; //save the orginal calculated value, may for latter use
                    }
                    break;
                case MappedTypeMode.UserDefinedList:
                    DynamicUserDefinedListModel userDefinedListModel = (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicUserDefinedListModel;
                    if (userDefinedListModel != null && !string.IsNullOrEmpty(userDefinedListModel.ListFileName))
                    {
                        // The list file is loaded again for every label.
                        userDefinedListModel.LoadList(userDefinedListModel.ListFileName);

                        string sValue = userDefinedListModel.GetContentGenerated(snRowNumber);
                        objectText.Text = GetFormattedValue(copyObject, sValue);
                        copyObject.Tag = sValue;//save the orginal calculated value, may for latter use
                    }
                    break;

                case MappedTypeMode.Prompt:
                    // Prompts are filled in only when printing; when no answer exists for this
                    // object, the design text stays.
                    if (!IsPrintPreview)
                    {
                        try
                        {
                            if (promptNumber < PromptValues.Count)
                            {
                                List<PelmeviaPrompt> promptList = PromptValues[promptNumber];
                                if (promptList != null)
                                {
                                    PelmeviaPrompt pelmeviaPrompt = promptList.Where(p => p.ObjectName == copyObject.ObjectName).FirstOrDefault();
                                    if (pelmeviaPrompt != null)
                                    {
                                        objectText.Text = GetFormattedValue(copyObject, pelmeviaPrompt.ObjectValue);
                                        copyObject.Tag = pelmeviaPrompt.ObjectValue; //save the orginal calculated value, may for latter use
                                    }
                                }
                            }
                        }
                        catch
                        {
                            result = new KeyValuePair<bool, Canvas>(true, null);
                        }
                    }
                    // Tag ends as the displayed, formatted text, replacing the raw answer set
                    // above.
                    copyObject.Tag = objectText.Text; //save the orginal calculated value, may for latter use
                    break;
                case MappedTypeMode.StaticText:
                    copyObject.Tag = objectText.Text; //save the orginal calculated value, may for latter use
                    break;
                case MappedTypeMode.TotalLabels:
                    // Shows the label's print number with blanks excluded: the fifth filled label
                    // shows 5.
                    objectText.Text = GetFormattedValue(copyObject, labelNumber.ToString());
                    break;
                case MappedTypeMode.BindToObject:

                    // The target's copy is looked up among the earlier copies, which the sorted
                    // order places before this one.
                    string sObjNameToBindTo = ((copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicBindToObjectModel).ObjectNameToBindTo;
                    if (!string.IsNullOrEmpty(sObjNameToBindTo))
                    {
                        DesignerItem boundDesignerItem = copyObjects.Where(
                        e => ((DesignerItem)e).ObjectName.Equals(sObjNameToBindTo)).FirstOrDefault() as DesignerItem;
                        if (boundDesignerItem != null)
                        {
                            var boundItemValue = GetDesignerItemValue(boundDesignerItem);
                            objectText.Text = GetFormattedValue(copyObject, boundItemValue);
                            copyObject.Tag = boundItemValue; //save the orginal calculated value, may for latter use
                        }
                    }
                    break;

                case MappedTypeMode.Concatenate:
                    {
                        // Pieces are joined in order; bBlank records whether the previous piece
                        // was empty, for IgnoreIfPrevBlank.
                        string sSBText = string.Empty;
                        bool bBlank = false;
                        DynamicStringBuilderModel stringBuilder = (copyObject.Content as StaticTextDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                        if (stringBuilder != null)
                        {
                            stringBuilder.MyStringBuilderItems.ToList().ForEach(p =>
                            {
                                string item = string.Empty;
                                if (p.SubStringType == SubStringType.BindToObject)
                                {
                                    // Bound pieces read the target copy's value directly, then
                                    // apply the piece's formatting and added characters; they do
                                    // not test IgnoreIfPrevBlank.
                                    string sObjNameToBindTo1 = p.DynamicBindToObjectM.ObjectNameToBindTo;
                                    if (!string.IsNullOrEmpty(sObjNameToBindTo1))
                                    {
                                        DesignerItem boundDesignerItem = copyObjects.Where(
                                            e => ((DesignerItem)e).ObjectName.Equals(sObjNameToBindTo1)).FirstOrDefault() as DesignerItem;
                                        if (boundDesignerItem != null)
                                        {
                                            item = GetDesignerItemValue(boundDesignerItem);
                                        }
                                    }

                                    if (p.DataFormattingM != null)
                                    {
                                        item = p.DataFormattingM.GetFormattedString(item);
                                    }
                                    item = ApplyStringBuilderProperties(p, item);
                                }
                                else
                                {
                                    item = GetSubStringValue(p, copyObject, bBlank, snRowNumber, iSNRowNumber, dsRowNumber, promptNumber, IsPrintPreview, labelCounter, labelTotal, copyCounter, copyTotal);
                                }
                                bBlank = string.IsNullOrEmpty(item);
                                sSBText += item;
                            });
                        }
                        copyObject.Tag = sSBText;
                        objectText.Text = GetFormattedValue(copyObject, sSBText);
                    }
                    break;

                default:
                    break;
            }

            // With AutoSize None, the copy is sized to its text as measured in its own font.
            if (copyObject.AutoSize == AutoSizeType.None)
            {
                FormattedText formattedText = new FormattedText(objectText.Text, CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight, new Typeface(objectText.FontFamily, objectText.FontStyle,
                    objectText.FontWeight, objectText.FontStretch), objectText.FontSize, Brushes.Black);
                copyObject.Width = formattedText.Width;
                copyObject.Height = formattedText.Height;
            }
            return success;
        }

        /// <summary>
        /// Fills a barcode copy: the raw value goes to sCodeValue and Tag, the formatted value goes
        /// to Code, and then the barcode applies the raw value and caption and is checked. An
        /// invalid code places a red message at the item's position and returns false. A column not
        /// in the table, or an empty mapped column name, makes the whole label fail through result.
        /// </summary>
        private bool SetBarcodeObjectPrintValue(int snRowNumber, int iSNRowNumber, int dsRowNumber, int promptNumber,
            bool IsPrintPreview, int labelNumber, Canvas canvasLabel, ref KeyValuePair<bool, Canvas> result, 
            ref PromptAtPrintModel promptAtPrintM, List<UIElement> copyObjects, DesignerItem copyObject)
        {
            bool success = true;
            PELMEVIABarcode objectText = (copyObject.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME, 
                copyObject.Content as ContentControl) as PELMEVIABarcode;
            string sCodeValue = string.Empty;
            string sCaption = string.Empty;
            switch (copyObject.MappedType)
            {
                case MappedTypeMode.Database:
                    objectText.ActualCode = "";
                    if (objectText.MappedColumn.Equals("None"))
                        break;
                    string sColumnName = objectText.MappedColumn;
                    if (!string.IsNullOrEmpty(sColumnName))
                    {
                        int nDBColumnIndex = _dataSourceTable.Columns.IndexOf(sColumnName);
                        if (nDBColumnIndex != -1)
                        {
                            // A row index past the table returns false and leaves this barcode off
                            // the label.
                            if (_dataSourceTable.Rows.Count > 0 && dsRowNumber < _dataSourceTable.Rows.Count)
                            {
                                sCodeValue = _dataSourceTable.Rows[dsRowNumber][nDBColumnIndex].ToString();
                                objectText.Code = GetFormattedValue(copyObject, _dataSourceTable.Rows[dsRowNumber][nDBColumnIndex].ToString());
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            // A column that is not in the table fails the whole label.
                            result = new KeyValuePair<bool, Canvas>(false, null);
                        }
                    }
                    else
                    {
                        result = new KeyValuePair<bool, Canvas>(false, null);
                    }
                    break;
                case MappedTypeMode.SerialNumber:
                    objectText.ActualCode = "";
                    DynamicSerialNumberModel serialNumberModel = (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialNumberModel;
                    if (serialNumberModel != null)
                    {
                        if (serialNumberModel.LastValueAsNextPrint)
                        {
                            sCodeValue = serialNumberModel.GetContentGenerated(iSNRowNumber);
                            AddLastPrintNumber(copyObject.ID, "", iSNRowNumber); //keep last value as next print index number
                        }
                        else
                        {
                            sCodeValue = serialNumberModel.GetContentGenerated(snRowNumber);
                        }
                        objectText.Code = GetFormattedValue(copyObject, sCodeValue);
                    }
                    break;
                case MappedTypeMode.SerialAlpha:
                    objectText.ActualCode = "";
                    DynamicSerialAlphaModel serialAlphaModel = (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicSerialAlphaModel;
                    if (serialAlphaModel != null)
                    {
                        if (serialAlphaModel.LastValueAsNextPrint)
                        {
                            sCodeValue = serialAlphaModel.GetContentGenerated(iSNRowNumber);
                            AddLastPrintNumber(copyObject.ID, "", iSNRowNumber); //keep last value as next print index number
                        }
                        else
                        {
                            sCodeValue = serialAlphaModel.GetContentGenerated(snRowNumber);
                        }
                        objectText.Code = GetFormattedValue(copyObject, sCodeValue);
                    }
                    break;
                case MappedTypeMode.UserDefinedList:
                    objectText.ActualCode = "";
                    DynamicUserDefinedListModel userDefinedListModel = (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicUserDefinedListModel;
                    if (userDefinedListModel != null && !string.IsNullOrEmpty(userDefinedListModel.ListFileName))
                    {
                        userDefinedListModel.LoadList(userDefinedListModel.ListFileName);
                        sCodeValue = userDefinedListModel.GetContentGenerated(snRowNumber);
                        objectText.Code = GetFormattedValue(copyObject, userDefinedListModel.GetContentGenerated(snRowNumber));
                    }
                    break;
                case MappedTypeMode.Prompt:
                    objectText.ActualCode = "";
                    if (!IsPrintPreview)
                    {
                        try
                        {
                            if (promptNumber < PromptValues.Count)
                            {
                                List<PelmeviaPrompt> promptList = PromptValues[promptNumber];
                                if (promptList != null)
                                {
                                    PelmeviaPrompt pelmeviaPrompt = promptList.Where(p => p.ObjectName == copyObject.ObjectName).FirstOrDefault();
                                    if (pelmeviaPrompt != null)
                                    {
                                        objectText.ActualCode = pelmeviaPrompt.ObjectValue;
                                        objectText.Code = GetFormattedValue(copyObject, pelmeviaPrompt.ObjectValue);
                                        sCodeValue = pelmeviaPrompt.ObjectValue;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            result = new KeyValuePair<bool, Canvas>(true, null);
                        }
                    }
                    else
                    {
                        // The preview shows the design-time code.
                        sCodeValue = objectText.Code;
                    }
                    break;
                case MappedTypeMode.StaticText:
                    // A fixed barcode formats its own stored value.
                    sCodeValue = objectText.ActualCode;
                    objectText.Code = GetFormattedValue(copyObject, objectText.ActualCode);
                    break;
                case MappedTypeMode.Sequential:
                    objectText.ActualCode = "";
                    sCodeValue = (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM.GetContentGenerated(snRowNumber);
                    objectText.Code = GetFormattedValue(copyObject, (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM.GetContentGenerated(snRowNumber));
                    break;
                case MappedTypeMode.TotalLabels:
                    objectText.ActualCode = "";
                    // The label's print number, with blanks excluded.
                    sCodeValue = labelNumber.ToString();
                    objectText.Code = GetFormattedValue(copyObject, labelNumber.ToString());
                    break;
                case MappedTypeMode.BindToObject:
                    objectText.ActualCode = "";
                    string sObjNameToBindTo = ((copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicBindToObjectModel).ObjectNameToBindTo;
                    if (!string.IsNullOrEmpty(sObjNameToBindTo))
                    {
                        DesignerItem boundDesignerItem = copyObjects.Where(
                        e => ((DesignerItem)e).ObjectName.Equals(sObjNameToBindTo)).FirstOrDefault() as DesignerItem;
                        if (boundDesignerItem != null)
                        {
                            sCodeValue = GetDesignerItemValue(boundDesignerItem);
                            objectText.Code = GetFormattedValue(copyObject, GetDesignerItemValue(boundDesignerItem));
                        }
                    }
                    break;
                case MappedTypeMode.Concatenate:
                    {
                        objectText.ActualCode = "";
                        sCodeValue = string.Empty;
                        sCaption = string.Empty;
                        DynamicStringBuilderModel stringBuilder = (copyObject.Content as BarcodeDesignerItem).DynamicContentGeneratorM as DynamicStringBuilderModel;
                        bool bBlank = false;
                        if (stringBuilder != null)
                        {
                            stringBuilder.MyStringBuilderItems.ToList().ForEach(p =>
                            {
                                string item = string.Empty;
                                if (p.SubStringType == SubStringType.BindToObject)
                                {
                                    string sObjNameToBindTo1 = p.DynamicBindToObjectM.ObjectNameToBindTo;
                                    if (!string.IsNullOrEmpty(sObjNameToBindTo1))
                                    {
                                        DesignerItem boundDesignerItem = copyObjects.Where(
                                    e => ((DesignerItem)e).ObjectName.Equals(sObjNameToBindTo1)).FirstOrDefault() as DesignerItem;
                                        if (boundDesignerItem != null)
                                        {
                                            item = GetDesignerItemValue(boundDesignerItem);
                                            // Unlike text, a barcode runs the bound value through
                                            // the target item's own formatting before the piece's
                                            // formatting.
                                            item = GetFormattedValue(boundDesignerItem, item);
                                        }
                                    }
                                    if (p.DataFormattingM != null)
                                    {
                                        item = p.DataFormattingM.GetFormattedString(item);
                                    }
                                    item = ApplyStringBuilderProperties(p, item);
                                }
                                else
                                {
                                    // Counter pieces receive 1 for the label and copy counters and
                                    // totals here.
                                    item = GetSubStringValue(p, copyObject, bBlank, snRowNumber, iSNRowNumber, dsRowNumber, promptNumber, IsPrintPreview, 1, 1, 1, 1);
                                }
                                bBlank = string.IsNullOrEmpty(item);
                                // A piece can go into the encoded value, the caption, both or
                                // neither.
                                if (p.UseInBarcodeValue)
                                {
                                    sCodeValue += item;
                                }
                                if (p.UseInBarcodeCaption)
                                {
                                    sCaption += item;
                                }
                            });
                        }
                        objectText.ActualCode = sCodeValue;
                        objectText.Code = GetFormattedValue(copyObject, sCodeValue);
                    }
                    break;
                default:
                    break;
            }

            // The barcode control applies the raw value and caption for this mapping; an invalid
            // value can throw, and BuildOneLabel turns that into the error label.
            objectText.ApplyFormat(sCodeValue, sCaption, copyObject.MappedType);//may throw exception if invalid
            Rect rectCode = new Rect(0, 0, 0, 0);
            // A formatted Code that differs from ActualCode replaces it before the check below.
            if (!string.IsNullOrEmpty(objectText.Code) && objectText.Code != objectText.ActualCode)
            {
                objectText.ActualCode = objectText.Code;
            }
            if (!objectText.IsCodeValidWithRect(ref rectCode))
            {
                TextBlock errorMessage = new TextBlock();

                // EAN128 tests the actual code for emptiness and other symbologies test the
                // formatted code; an empty value shows an empty message.
                if (objectText.Symbology == Symbology.EAN128)
                {
                    if (objectText.ActualCode == string.Empty)
                    {
                        errorMessage.Text = "";
                    }
                    else
                    {
                        errorMessage.Text = "Invalid barcode value";
                    }
                }
                else
                {
                    if (objectText.Code == string.Empty)
                    {
                        errorMessage.Text = "";
                    }
                    else
                    {
                        errorMessage.Text = "Invalid barcode value";
                    }
                }
                errorMessage.Margin = new Thickness(copyObject.Left, copyObject.Top, 0, 0);
                errorMessage.Foreground = new SolidColorBrush(Colors.Red);
                errorMessage.TextWrapping = TextWrapping.WrapWithOverflow;
                // The message box is 43 units wide and wraps its text.
                errorMessage.Width = 43;
                canvasLabel.Children.Add(errorMessage);
                success = false;
            }
            else
            {
                copyObject.HasError = false;
            }
            // Tag keeps the raw value for items bound to this one.
            copyObject.Tag = sCodeValue;
            // When it grows in all directions, the copy takes the size of the code rectangle found
            // by the validity check.
            if (copyObject.AutoSize == AutoSizeType.YesAllDirection)
            {
                objectText.InvalidateMeasure();
                objectText.UpdateLayout();
                copyObject.Width = rectCode.Width;
                copyObject.Height = rectCode.Height;
                copyObject.InvalidateMeasure();
                copyObject.UpdateLayout();
            }
            return success;
        }

        private static void ApplyFormat(DesignerItem copyObject, string sRawData)
        {
            PELMEVIABarcode objectText = (copyObject.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME,
                copyObject.Content as ContentControl) as PELMEVIABarcode;
            BarcodeDesignerItem barcodeDesigner = copyObject.Content as BarcodeDesignerItem;
            if (objectText.CanAssignHumanReadableText)
            {
                bool hasFormattingValueString = (barcodeDesigner != null && barcodeDesigner.FormattingValueM != null &&
                   barcodeDesigner.FormattingValueM.HasFormattingString);
                bool hasFormattingCaptionString = (barcodeDesigner != null && barcodeDesigner.FormattingCaptionM != null &&
                   barcodeDesigner.FormattingCaptionM.HasFormattingString);
                if (!hasFormattingValueString && !hasFormattingCaptionString)
                {
                    return;
                }
                else if (!hasFormattingValueString && hasFormattingCaptionString)
                {
                    objectText.Code = sRawData;
                    objectText.HumanReadableText = barcodeDesigner.FormattingCaptionM.GetFormattedString(sRawData);
                }
                else if (hasFormattingValueString && !hasFormattingCaptionString)
                {
                    objectText.Code = barcodeDesigner.FormattingValueM.GetFormattedString(sRawData);
                    objectText.HumanReadableText = sRawData;
                }
                else if (hasFormattingValueString && hasFormattingCaptionString)
                {

                    objectText.Code = barcodeDesigner.FormattingValueM.GetFormattedString(sRawData);
                    objectText.HumanReadableText = barcodeDesigner.FormattingCaptionM.GetFormattedString(sRawData);
                }
            }
            else
            {
                objectText.HumanReadableText = string.Empty;
            }
        }

        private DynamicContentGeneratorModel GetItemDynamicContentModel(DesignerItem designerItem)
        {
            DynamicContentGeneratorModel content = null;
            if (designerItem.ItemType == ElementType.Barcode)
            {
                content = (designerItem.Content as BarcodeDesignerItem).DynamicContentGeneratorM;
            }
            else if (designerItem.ItemType == ElementType.StaticText)
            {
                content = (designerItem.Content as StaticTextDesignerItem).DynamicContentGeneratorM;
            }
            return content;
        }

        /// <summary>
        /// Produces one piece of a concatenation: a database cell, a serial value, fixed text, a
        /// counter, a list entry, a date, a prompt answer or a bound value. The piece is empty when
        /// the previous piece was empty and IgnoreIfPrevBlank is set. Otherwise it gets its
        /// formatting and added characters.
        /// </summary>
        private string GetSubStringValue(MyStringBuilder stringBuilder, DesignerItem item,
            bool isPreValueBlank, int snRowNumber, int iSNRowNumber, int dsRowNumber, int promptNumber, bool showContent,
            int labelCounter, int labelTotal, int copyCounter, int copyTotal)
        {
            string subValue = string.Empty;
            if (isPreValueBlank && stringBuilder.IgnoreIfPrevBlank)
            {
                return subValue;
            }

            switch (stringBuilder.SubStringType)
            {
                case SubStringType.Database:
                    string sColumnName = stringBuilder.DynamicDatabaseColumnM.ColumnName;
                    int nDBColumnIndex = _dataSourceTable.Columns.IndexOf(sColumnName);
                    //a column name may carry a table prefix, so retry without it
                    if ((nDBColumnIndex == -1) && sColumnName.Contains("."))
                    {
                        // Example: Orders.Id is retried as Id; only the first dot splits the name.
                        sColumnName = sColumnName.Substring(sColumnName.IndexOf(".") + 1);
                        if (!string.IsNullOrEmpty(sColumnName))
                        {
                            nDBColumnIndex = _dataSourceTable.Columns.IndexOf(sColumnName);
                        }
                    }
                    if ((nDBColumnIndex != -1) && (_dataSourceTable.Rows.Count > 0 && dsRowNumber < _dataSourceTable.Rows.Count))
                    {
                        subValue = _dataSourceTable.Rows[dsRowNumber][nDBColumnIndex].ToString();
                    }
                    break;
                case SubStringType.SerialNumber:
                    if (!stringBuilder.DynamicSerialNumberM.LastValueAsNextPrint)
                    {
                        subValue = stringBuilder.DynamicSerialNumberM.GetContentGenerated(snRowNumber);
                    }
                    else
                    {
                        subValue = stringBuilder.DynamicSerialNumberM.GetContentGenerated(iSNRowNumber);
                        AddLastPrintNumber(item.ID, stringBuilder.SubStringName, iSNRowNumber); //keep last value as next print index number
                    }
                    break;
                case SubStringType.SerialAlpha:
                    if (!stringBuilder.DynamicSerialAlphaM.LastValueAsNextPrint)
                    {
                        subValue = stringBuilder.DynamicSerialAlphaM.GetContentGenerated(snRowNumber);
                    }
                    else
                    {
                        subValue = stringBuilder.DynamicSerialAlphaM.GetContentGenerated(iSNRowNumber);
                        AddLastPrintNumber(item.ID, stringBuilder.SubStringName, iSNRowNumber); //keep last value as next print index number
                    }
                    break;
                case SubStringType.StaticString:

                    if (stringBuilder.ElementType == ElementType.Barcode)
                    {
                        // Fixed text for a barcode is read back as the library's Code after its
                        // DisplayCode is set.
                        Barcode barcode = new Barcode()
                        {
                            TrimEnd = false,
                            DisplayCode = stringBuilder.DynamicStaticStringM.DisplayValue
                        };
                        subValue = barcode.Code;
                    }
                    else if (stringBuilder.ElementType == ElementType.StaticText)
                    {
                        subValue = stringBuilder.DynamicStaticStringM.DisplayValue;
                    }

                    break;
                case SubStringType.LabelCounter:
                    subValue = labelCounter.ToString();
                    break;
                case SubStringType.TotalLabels:
                    subValue = labelTotal.ToString();
                    break;
                case SubStringType.CopyCounter:
                    subValue = copyCounter.ToString();
                    break;
                case SubStringType.TotalCopies:
                    subValue = copyTotal.ToString();
                    break;
                case SubStringType.UserDefinedList:
                    DynamicUserDefinedListModel userDefinedListModel = stringBuilder.DynamicUserDefinedListM;
                    if (userDefinedListModel != null && !string.IsNullOrEmpty(userDefinedListModel.ListFileName))
                    {
                        userDefinedListModel.LoadList(userDefinedListModel.ListFileName);
                        subValue = stringBuilder.DynamicUserDefinedListM.GetContentGenerated(snRowNumber);
                    }
                    break;
                case SubStringType.CurrentDate:
                    // The date generator takes the serial row as its argument.
                    subValue = stringBuilder.DynamicDateTimeM.GetContentGenerated(snRowNumber).ToString();
                    break;
                case SubStringType.Prompt:
                    // The preview reads the copy's current template value; printing looks up the
                    // answer named by the item name, a space and the prompt's name.
                    if (showContent)
                    {
                        if (item.ItemType == ElementType.Barcode)
                        {
                            PELMEVIABarcode objectText = (item.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME, 
                                item.Content as ContentControl) as PELMEVIABarcode;
                            if (objectText != null)
                            {
                                subValue = objectText.Code;
                            }
                        }
                        else if (item.ItemType == ElementType.StaticText)
                        {
                            EditableTextBlock objectText = (item.Content as ContentControl).Template.FindName(Global.BARCODETEMPLATENAME, 
                                item.Content as ContentControl) as EditableTextBlock;
                            if (objectText != null)
                            {
                                subValue = objectText.Text;
                            }
                        }
                    }
                    else
                    {
                        if (stringBuilder != null && stringBuilder.DynamicPromptAtPrintM != null)
                        {
                            string stringBuilderPromptName = item.ObjectName + " " + stringBuilder.DynamicPromptAtPrintM.ObjectName;

                            List<PelmeviaPrompt> promptList = PromptValues[promptNumber];
                            if (promptList != null)
                            {
                                PelmeviaPrompt pelmeviaPrompt = promptList.Where(p => p.ObjectName == stringBuilderPromptName).FirstOrDefault();
                                if (pelmeviaPrompt != null)
                                {
                                    subValue = pelmeviaPrompt.ObjectValue;
                                }
                            }
                        }
                    }
                    break;
                case SubStringType.BindToObject:
                    string sObjNameToBindTo = stringBuilder.DynamicBindToObjectM.ObjectNameToBindTo;
                    if (!string.IsNullOrEmpty(sObjNameToBindTo))
                    {
                        // This case reads the canvas original, not a label copy.
                        UIElement boundDesignerItem = _canvas.ChildItems.Where(
                        e => ((DesignerItem)e).ObjectName.Equals(sObjNameToBindTo)).FirstOrDefault();
                        if (boundDesignerItem != null)
                        {
                            DesignerItem desItem = boundDesignerItem as DesignerItem;
                            subValue = GetDesignerItemValue(desItem);
                        }
                    }
                    break;
                case SubStringType.DateBirth:
                    // Date-of-birth pieces stay empty.
                    break;
                default:
                    break;
            }

            if (stringBuilder.DataFormattingM != null)
            {
                subValue = stringBuilder.DataFormattingM.GetFormattedString(subValue);
            }

            return ApplyStringBuilderProperties(stringBuilder, subValue);
        }

        /// <summary>
        /// Keeps one entry per item ID and piece name, replacing its index with each newer label.
        /// </summary>
        private void AddLastPrintNumber(Guid Id, string objectName, int nLastPrintNumber)
        {
            LastPrintNumber lastPrintNumber = _lastPrintIndexNumbers.Where(
                p => p.Id == Id && p.ObjectName == objectName).FirstOrDefault();
            if (lastPrintNumber != null)
            {
                lastPrintNumber.LastPrintedNumber = nLastPrintNumber;
            }
            else
            {
                _lastPrintIndexNumbers.Add(new LastPrintNumber()
                {
                    Id = Id,
                    ObjectName = objectName,
                    LastPrintedNumber = nLastPrintNumber
                });
            }
        }

        /// <summary>
        /// Like SetCurrentPage, bounded to 1..TotalPages.
        /// </summary>
        private void SetCurrentPrintPage(LabelEngineCommon.PrintNavigte direction)
        {
            // Each assignment to CurrentPage rebuilds the preview, so stepping back from page 1
            // builds page 0 before settling on 1, and stepping past the last page first builds one
            // page beyond it.
            switch (direction)
            {
                case LabelEngineCommon.PrintNavigte.First:
                    {
                        CurrentPage = 1;
                        break;
                    }
                case LabelEngineCommon.PrintNavigte.Previous:
                    {
                        CurrentPage -= 1;
                        if (CurrentPage < 1)
                        {
                            CurrentPage = 1;
                            return;
                        }
                        break;
                    }
                case LabelEngineCommon.PrintNavigte.Next:
                    {
                        CurrentPage += 1;
                        if (CurrentPage > TotalPages)
                        {
                            CurrentPage = TotalPages;
                            return;
                        }
                        break;
                    }
                case LabelEngineCommon.PrintNavigte.Last:
                    {
                        CurrentPage = TotalPages;
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion Print

        #endregion
    }


}
