/*
 * Shows one document by name in either an embedded web view or an image control. The constructor
 * sets the title, then queues a main-thread action that picks the control from the file extension
 * and passes it the name as its source. On appearing, it clears a static flag on DownloadsPage.
 */
using Velvetec.Helpers;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentViewerPage : ContentPage
    {
        #region Constructors
        public DocumentViewerPage(string modelDocumentName, bool isFromUploadedList = false)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The title keeps only the last '/' segment, so "files/report.pdf" becomes
            // "report.pdf".
            Title = modelDocumentName.Contains("/") ? modelDocumentName.Split('/').Last() : modelDocumentName;

            // Control setup is queued to the main thread, where UI properties are set.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The extension is the text after the last '.', so a name with no dot is compared
                // whole, and "a.b/photo" yields "b/photo", which falls to the image branch.
                string extension = modelDocumentName.Split('.').Last();

                if (extension.Equals("pdf", StringComparison.OrdinalIgnoreCase)
                    || extension.Equals("txt", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("doc", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("docx", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("xls", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("xlsx", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("xlsv", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("ppt", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("pptx", StringComparison.CurrentCultureIgnoreCase)
                    || extension.Equals("gif", StringComparison.CurrentCultureIgnoreCase))
                {
                    WebViewPdf.HeightRequest = App.ScreenHeight;
                    ImgDoc.IsVisible = false;
                    WebViewPdf.IsVisible = true;
                    WebViewPdf.Uri = modelDocumentName;
                }
                else
                {
                    // Any other extension is shown as an image at half the screen height, with its
                    // loading state set first.
                    ImgDoc.SetIsLoading(true);
                    ImgDoc.Source = modelDocumentName;
                    ImgDoc.HeightRequest = App.ScreenHeight / 2d;
                    ImgDoc.IsVisible = true;
                    WebViewPdf.IsVisible = false;
                }
            });
        }
        #endregion

        #region Events
        protected override void OnAppearing()
        {
            base.OnAppearing();
            DownloadsPage.IsWebServiceCall = false;
        }

        #endregion
    }
}
