using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// WebView that shows the document at Uri (a file path or address) in a PDF viewer.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomWebView), default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
