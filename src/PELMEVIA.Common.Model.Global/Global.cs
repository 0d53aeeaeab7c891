namespace PELMEVIA.Common.Model.Global
{
    /// <summary>
    /// Values shared across the label programs.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Set to stop a print job at the next page.
        /// </summary>
        public static bool CancelPrinting;

        /// <summary>
        /// The x:Name of the part in each content template of DesignerItem.xaml. The engine looks a
        /// part up under more than one of these names, so they are one name.
        /// </summary>
        public const string BARCODETEMPLATENAME = "PART_DesignerContent";
        public const string STATICTEXTTEMPLATENAME = BARCODETEMPLATENAME;
        public const string PICTURETEMPLATENAME = BARCODETEMPLATENAME;
    }
}
