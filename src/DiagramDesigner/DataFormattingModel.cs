using System.Globalization;

namespace DiagramDesigner
{
    /// <summary>
    /// Puts a value into a formatting string, a .NET composite format in which {0} stands for the
    /// value: "LOT-{0}" turns 42 into "LOT-42".
    /// </summary>
    public class DataFormattingModel
    {
        public string FormattingString { get; set; }

        public bool HasFormattingString
        {
            get { return !string.IsNullOrEmpty(FormattingString); }
        }

        /// <summary>
        /// The value put into the formatting string; with no formatting string, the value as given.
        /// </summary>
        public string GetFormattedString(string value)
        {
            if (!HasFormattingString)
            {
                return value;
            }
            return string.Format(CultureInfo.CurrentCulture, FormattingString, value);
        }
    }
}
