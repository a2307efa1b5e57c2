/*
 * Shows a PDF whose path the constructor stores and uses for the page title; each time the page
 * appears, that path is handed to PdfDocView.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuidePdfViewerPage : ContentPage
    {
        string pathUriString = "";
        public GuidePdfViewerPage(string path)
        {
            InitializeComponent();
            pathUriString = path;

            // For "docs/guide.pdf" the title becomes "guide.pdf"; a path without '/' is used
            // whole.
            var pdfName = (path.Split('/')).Last();
            this.Title = pdfName;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            PdfDocView.Uri = pathUriString;
        }
    }
}
