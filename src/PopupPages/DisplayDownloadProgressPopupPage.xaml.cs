/*
 * A popup that shows download progress as a bar and a whole-number percentage. The constructor
 * stores the page, its bar, its label and the expected size in static fields, so the static
 * WebClient handlers can reach them. The page must be built before those handlers fire. Completion
 * closes the popup and sends a message.
 */
using System;
using Velvetec.Views;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisplayDownloadProgressPopupPage : PopupPage
    {
        static Xamarin.Forms.ProgressBar _refProgressbar;
        static Label _lblProgress;
        static DisplayDownloadProgressPopupPage _this;
        static double _fileSize;

        public DisplayDownloadProgressPopupPage(double size)
        {
            InitializeComponent();
            _refProgressbar = new ProgressBar();
            _lblProgress = new Label();
            _refProgressbar = downloadProgressbar;
            _lblProgress = lblPercentage;
            _this = this;
            _fileSize = size;
        }

        public static void WebClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            try
            {
                double progressInPercentage;
                double totalBytesToReceive;
                // WebClient reports -1 when the total length is unknown, so the size passed to the
                // constructor is used instead; for example, 512 of 2048 bytes gives 25% and
                // animates the bar to 0.25 over 1000 ms.
                if (e.TotalBytesToReceive != -1)
                {
                    double bytesIn = double.Parse(e.BytesReceived.ToString());
                    totalBytesToReceive = double.Parse(e.TotalBytesToReceive.ToString());
                    progressInPercentage = bytesIn / totalBytesToReceive * 100;
                    _refProgressbar.ProgressTo(bytesIn / totalBytesToReceive, 1000, Easing.Linear);
                }
                else
                {
                    double bytesIn = double.Parse(e.BytesReceived.ToString());
                    totalBytesToReceive = _fileSize;
                    progressInPercentage = bytesIn / totalBytesToReceive * 100;
                    _refProgressbar.ProgressTo(bytesIn / totalBytesToReceive, 1000, Easing.Linear);
                }
                // Truncation rather than rounding means 99.9 shows as "99%", so the label reads
                // 100% only once every byte is in.
                var result = int.Parse(Math.Truncate(progressInPercentage).ToString());
                _lblProgress.Text = result.ToString() + "%";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hooked to the WebClient's DownloadFileCompleted: WebClient reports 100% before it has
        /// closed the file, so the popup closes and the notice goes out only once the file is
        /// written, and only while the download page's flag is not set.
        /// </summary>
        public static void WebClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Error == null && !e.Cancelled && !PEDownloadAndUpdatePage.IsFromDownloadProgressMessagingCenter)
            {
                PopupNavigation.PopAsync();
                // Subscribers must register with this page type as sender and this exact message
                // name to receive it.
                MessagingCenter.Send(_this, "FromDownloadProgress");
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back press, so the popup stays up until the completion
            // handler pops it.
            return true;
        }
    }
}
