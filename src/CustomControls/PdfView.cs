using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// Shows the PDF file at Uri (a local path).
    /// </summary>
    public class PdfView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create(nameof(Uri), typeof(string), typeof(PdfView), default(string));

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
    }
}
