using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DiagramDesigner;
using Neodynamic.WPF;

namespace PELMEVIA.WPF.Controls
{
    /// <summary>
    /// The barcode part of a barcode item.
    /// </summary>
    public class PELMEVIABarcode : BarcodeProfessional
    {
        #region Dependency properties

        /// <summary>
        /// The raw value, before formatting.
        /// </summary>
        public static readonly DependencyProperty ActualCodeProperty = DependencyProperty.Register("ActualCode",
            typeof(string), typeof(PELMEVIABarcode), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MappedColumnProperty = EditableTextBlock.MappedColumnProperty.AddOwner(typeof(PELMEVIABarcode));

        public static readonly DependencyProperty CanAssignHumanReadableTextProperty = DependencyProperty.Register("CanAssignHumanReadableText",
            typeof(bool), typeof(PELMEVIABarcode), new FrameworkPropertyMetadata(true));

        #endregion

        /// <summary>
        /// GS1 element strings, each application identifier in parentheses before its data.
        /// </summary>
        private static readonly Regex m_gs1ElementStrings = new Regex(@"^(\(\d{2,4}\)[^()]+)+$");

        #region Properties

        public string ActualCode
        {
            get { return (string)GetValue(ActualCodeProperty); }
            set { SetValue(ActualCodeProperty, value); }
        }

        public string MappedColumn
        {
            get { return (string)GetValue(MappedColumnProperty); }
            set { SetValue(MappedColumnProperty, value); }
        }

        /// <summary>
        /// Whether readable text may be shown under the code.
        /// </summary>
        public bool CanAssignHumanReadableText
        {
            get { return (bool)GetValue(CanAssignHumanReadableTextProperty); }
            set { SetValue(CanAssignHumanReadableTextProperty, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets the text shown under the code: the caption that a concatenation built, else the
        /// raw value, put through the caption format of the item this is the part of; none when
        /// readable text cannot be assigned.
        /// </summary>
        public void ApplyFormat(string code, string caption, MappedTypeMode mappedType)
        {
            if (!CanAssignHumanReadableText)
            {
                HumanReadableText = string.Empty;
            }
            else
            {
                string text = mappedType == MappedTypeMode.Concatenate ? caption : code;
                BarcodeDesignerItem item = TemplatedParent as BarcodeDesignerItem;
                HumanReadableText = item != null && item.FormattingCaptionM != null ? item.FormattingCaptionM.GetFormattedString(text) : text;
            }
        }

        /// <summary>
        /// Whether Code can be encoded in Symbology: code 128 takes any non-empty ASCII text, and
        /// EAN 128 takes GS1 element strings. For a valid code, rect gets the size that the drawn
        /// code takes; otherwise it is left as it is.
        /// </summary>
        public bool IsCodeValidWithRect(ref Rect rect)
        {
            string code = Code ?? string.Empty;
            bool isValid = code.Length > 0 && code.All(c => c < 128);
            if (isValid && Symbology == Symbology.EAN128)
            {
                isValid = m_gs1ElementStrings.IsMatch(code);
            }
            if (isValid)
            {
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                rect = new Rect(DesiredSize);
            }
            return isValid;
        }

        #endregion
    }
}
