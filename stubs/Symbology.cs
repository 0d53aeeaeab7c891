// Stand-in for the Neodynamic barcode library's Symbology (commercial, not served): the
// symbology the print engine names, and the default.
namespace Neodynamic.WPF
{
    public enum Symbology
    {
        Code128,
        EAN128
    }
}
