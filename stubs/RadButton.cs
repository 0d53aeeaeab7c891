// Stand-in for Telerik's RadButton (commercial, not served): a plain WPF Button under the same
// name, mapped to Telerik's XAML namespace so that PrintPreview.xaml compiles unchanged.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A button as the preview window uses it: content and a Click handler.
    /// </summary>
    public class RadButton : Button
    {
    }
}
