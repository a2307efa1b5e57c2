using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// WebView for question HTML; it adds nothing.
    /// </summary>
    public class ExtendedWebView : WebView
    {
    }
}
