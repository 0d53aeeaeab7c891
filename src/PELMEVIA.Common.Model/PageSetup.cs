namespace PELMEVIA.Common.Model
{
    /// <summary>
    /// The label stock: label size, page margins and gaps in inches, and the labels on a page.
    /// </summary>
    public class PageSetup
    {
        public double SizeWidth { get; set; }
        public double SizeHeight { get; set; }
        public double MarginLeft { get; set; }
        public double MarginTop { get; set; }
        public double SpaceHorizontal { get; set; }
        public double SpaceVertical { get; set; }
        public int LabelsAccross { get; set; }
        public int LabelsDown { get; set; }
        public bool RoundedBorder { get; set; }
    }
}
