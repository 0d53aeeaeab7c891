// Stand-in for the Neodynamic barcode library's non-visual Barcode (commercial, not served): only
// the members that the print engine calls.
namespace Neodynamic.WPF
{
    /// <summary>
    /// Turns the code to display into the code to encode.
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// When on, trailing blanks of DisplayCode are left out of Code.
        /// </summary>
        public bool TrimEnd { get; set; }

        public string DisplayCode { get; set; }

        /// <summary>
        /// DisplayCode, with trailing blanks removed only when TrimEnd is on.
        /// </summary>
        public string Code
        {
            get
            {
                if (TrimEnd && DisplayCode != null)
                {
                    return DisplayCode.TrimEnd();
                }
                return DisplayCode;
            }
        }
    }
}
