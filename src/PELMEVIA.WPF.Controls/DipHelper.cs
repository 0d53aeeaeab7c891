namespace PELMEVIA.WPF.Controls
{
    /// <summary>
    /// Device-independent pixels: 96 to the inch.
    /// </summary>
    public static class DipHelper
    {
        public static double InchToDip(double inch)
        {
            return inch * 96D;
        }
    }
}
