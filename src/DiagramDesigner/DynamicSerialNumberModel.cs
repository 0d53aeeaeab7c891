using System.Globalization;

namespace DiagramDesigner
{
    /// <summary>
    /// A number that counts on by one a label from its seed.
    /// </summary>
    public class DynamicSerialNumberModel : DynamicContentGeneratorModel
    {
        public int StartAtSeed { get; set; }

        /// <summary>
        /// When set, the next print goes on from where the last one stopped.
        /// </summary>
        public bool LastValueAsNextPrint { get; set; }

        /// <summary>
        /// How many values earlier prints have used.
        /// </summary>
        public int LastValueAsNextPrintNumber { get; set; }

        /// <summary>
        /// The value that many steps after the seed: seed 100 and index 3 give "103".
        /// </summary>
        public override string GetContentGenerated(int index)
        {
            return ((long)StartAtSeed + index).ToString(CultureInfo.InvariantCulture);
        }
    }
}
