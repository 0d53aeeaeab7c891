namespace PELMEVIA.Common.Model
{
    /// <summary>
    /// Progress of a preview or print, sent to the designer through the messenger.
    /// </summary>
    public class PrintProgress
    {
        public bool CancelProgressBar { get; set; }
        public bool IsPreview { get; set; }
        public int PageFrom { get; set; }
        public int PageTo { get; set; }
        public int PageCurrent { get; set; }
        public int PageTotal { get; set; }

        /// <summary>
        /// Estimated milliseconds left.
        /// </summary>
        public int TimeRemain { get; set; }
        public int PagePercent { get; set; }
        public int LabelPercent { get; set; }
    }
}
