namespace DiagramDesigner
{
    /// <summary>
    /// Letters that count on by one a label from their seed, as A to Z, then AA.
    /// </summary>
    public class DynamicSerialAlphaModel : DynamicContentGeneratorModel
    {
        public string StartAtSeed { get; set; }

        /// <summary>
        /// When set, the next print goes on from where the last one stopped.
        /// </summary>
        public bool LastValueAsNextPrint { get; set; }

        /// <summary>
        /// How many values earlier prints have used.
        /// </summary>
        public int LastValueAsNextPrintNumber { get; set; }

        public override string GetContentGenerated(int index)
        {
            return GetContentGenerated((long)index);
        }

        /// <summary>
        /// The letters that many steps after the seed, in the seed's case: Z and 1 give AA, AZ and
        /// 1 give BA. A seed that is empty, or not all letters of one case, gives an empty string.
        /// </summary>
        public string GetContentGenerated(long steps)
        {
            if (string.IsNullOrEmpty(StartAtSeed))
            {
                return string.Empty;
            }

            // Letters are digits of a base-26 numeral with no zero: A is 1, Z is 26, AA is 27.
            char letterA = char.IsLower(StartAtSeed[0]) ? 'a' : 'A';
            long value = 0;
            foreach (char letter in StartAtSeed)
            {
                int digit = letter - letterA;
                if (digit < 0 || digit > 25)
                {
                    return string.Empty;
                }
                value = value * 26 + digit + 1;
            }

            value += steps;
            string letters = string.Empty;
            while (value > 0)
            {
                value--;
                letters = (char)(letterA + value % 26) + letters;
                value /= 26;
            }
            return letters;
        }
    }
}
