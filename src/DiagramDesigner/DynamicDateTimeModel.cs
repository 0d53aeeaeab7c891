using System;

namespace DiagramDesigner
{
    /// <summary>
    /// The date of printing.
    /// </summary>
    public class DynamicDateTimeModel : DynamicContentGeneratorModel
    {
        /// <summary>
        /// Today's date, the same on every label.
        /// </summary>
        public override string GetContentGenerated(int index)
        {
            return DateTime.Today.ToShortDateString();
        }
    }
}
