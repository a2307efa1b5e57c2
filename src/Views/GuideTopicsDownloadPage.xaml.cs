/*
 * Lists the topics of one chapter and lets the user open each topic's PDF, downloading it first if
 * needed. On appearing, the page requests the topic list and subscribes to replies for the list
 * and for device authentication; on disappearing it drops both subscriptions. Tapping a topic
 * opens the file if it is already in the documents folder; otherwise it asks the server to
 * authenticate the device and, on a 200 reply, downloads the PDF with WebClient and saves it. The
 * shared fields topicResult, tempPos and path carry the tapped topic through that chain of
 * handlers.
 */
using Velvetec.CustomControls;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Velvetec.Helpers;
using Velvetec.WebServices;
using Velvetec.Models.GuideTopicsModel;
using Velvetec.PopupPages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using SkiaRate;
using Environment = System.Environment;
namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class GuideTopicsDownloadPage : ContentPage
    {
        private string chapterid;
        ObservableCollection<TopicsResult> topicList;
        /// <summary>
        /// Full file path of the topic checked or tapped last; the download completion handler
        /// writes to whatever value it holds at that moment.
        /// </summary>
        string path = "";
        /// <summary>
        /// Index of the tapped topic in topicList, used by ShowDialog to update that row.
        /// </summary>
        int tempPos;
        /// <summary>
        /// Written by checkFileIfAlreadyDownloadedAsync and read by setAllData.
        /// </summary>
        bool IsFileAlreadyExist;
        /// <summary>
        /// Both message keys are passed to wsCallGet and must match the subscriptions, so each
        /// reply reaches its own handler.
        /// </summary>
        private readonly string MesGetTopicList = "GetTopicList";
        const string MesAuthenticateGuide = "AuthenticateGuide";
        /// <summary>
        /// Topic tapped last; DownloadFileFunction builds its URL from this id.
        /// </summary>
        TopicsResult topicResult;
        public GuideTopicsDownloadPage(string id)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            topicList = new ObservableCollection<TopicsResult>();
            this.chapterid = id;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            GuidePage.IsWebServiceCall = false;
            // Subscriptions are added on every appearance and removed in OnDisappearing, so the
            // handlers are not registered twice.
            WebServiceCall(1);
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetTopicList, (sender, jObj) =>
            {
                // A 200 reply replaces the list, and a 201 reply shows the empty container; any
                // other code leaves the view as it is.
                if ((int)jObj["code"] == 200)
                {
                    topicList.Clear();
                    GuideTopicsListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    setAllData(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    GuideTopicsListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            });
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesAuthenticateGuide, async (sender, jObj) =>
            {
               // A 200 reply means the device is accepted and the download starts; a 201 reply
               // shows an alert and leaves the page.
               if((int)jObj["code"] == 200)
                {
                    DownloadFileFunction();
                }
               else if ((int)jObj["code"] == 201)
                {
                    await DisplayAlert(Constants.project_name, Constants.LoggedInwithDifferentDevice, Constants.okTitle);
                    await Navigation.PopAsync();
                }
            });
        }

        private async void DownloadFileFunction()
        {
            var webClient = new WebClient();
            // For id 42 this gives DownloadUrl + "/uploads/guide_pdfs/42.pdf".
            var uri2 = new Uri(App.DownloadUrl + "/uploads/guide_pdfs/" + topicResult.id + ".pdf");
            webClient.DownloadProgressChanged += WebClient_DownloadProgressChanged;
            webClient.DownloadDataCompleted += WebClient_DownloadDataCompleted;
            // The loading popup is closed by the progress handler at 100% or by the completion
            // handler on error.
            await PopupNavigation.PushAsync(new LoadingPopupPage());
            webClient.DownloadDataAsync(uri2);
        }

        private void setAllData(JObject jObj)
        {
            // Null values and unknown members in the reply are skipped instead of failing
            // deserialization.
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            var dpObj = JsonConvert.DeserializeObject<GuideTopicsRootObject>(jObj.ToString(), settings);
            // The collection cleared in the reply handler is replaced here, and the new one is
            // bound at the end.
            topicList = dpObj.result;
            foreach (var item in topicList)
            {
                // IsDownloaded ends up true when no file was found and false when one exists; the
                // check also sets the flag itself.
                checkFileIfAlreadyDownloadedAsync(item);

                if (!IsFileAlreadyExist)
                {

                    item.IsDownloaded = true;
                }
                else
                {

                    item.IsDownloaded = false;
                }
            }
            GuideTopicsListview.ItemsSource = topicList;
        }

        private async void checkFileIfAlreadyDownloadedAsync(TopicsResult item)
        {
            // Without storage permission it returns without changing any flag or path.
            if(await Utility.CheckPermissions(Permission.Storage, Constants.StoragePermissionMessage) != PermissionStatus.Granted)
            {
                return;
            }
            if (item.id != null)
            {
                string documentsPath = "";
                string AppName = "/" + item.id + ".pdf";
                documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // With a single argument, Combine returns the plain concatenation, so id 42 gives
                // <Documents>/42.pdf.
                path = System.IO.Path.Combine(documentsPath + AppName);
                if (!System.IO.File.Exists(path))
                {
                    IsFileAlreadyExist = false;
                }
                else
                {
                    IsFileAlreadyExist = true;
                }
                item.IsDownloaded = !IsFileAlreadyExist;
            }
        }
        private void WebServiceCall(int webServiceNumber)
        {
            // Only case 1 is handled; any other number sends nothing.
            switch (webServiceNumber)
            {
                case 1:
                    string parms = "&chapter_id=" + chapterid;
                    var cService = new CallWebService();
                    cService.wsCallGet("/Studymaterial/Gettopics" + parms, MesGetTopicList, true, true);
                    break;
            }
        }

        void TopicsDownloadsListview_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clears the selection so the row does not stay highlighted.
            if (GuideTopicsListview.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        void TopicsDownloadsListview_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            try
            {
                var tappedRow = (TopicsResult)e.Item;
                if (tappedRow == null)
                    return;
                // Later handlers read these fields, not parameters, so they must be set before the
                // chain starts; exceptions here are swallowed.
                topicResult = tappedRow;
                tempPos = topicList.IndexOf(tappedRow);
                checkPermissionAndDownloadDoc(tappedRow);
            }
            catch (Exception)
            {

            }
        }

        private async void checkPermissionAndDownloadDoc(TopicsResult item)
        {
            if (item.id + ".pdf" != null)
            {
                string documentsPath = "";
                string AppName = "/" + item.id + ".pdf";
                documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                path = System.IO.Path.Combine(documentsPath + AppName);
                var webClient = new System.Net.WebClient();
                // A missing file starts authentication, and the download then follows from the 200
                // handler in OnAppearing.
                if (!System.IO.File.Exists(path))
                {
                    try
                    {
                        webServiceCallAuthenticate(true, true);
                    }
                    catch (Exception ex)
                    {

                    }
                }
                else
                {
                    await Navigation.PushAsync(new GuidePdfViewerPage(path));
                }

            }
        }

        private void webServiceCallAuthenticate(bool shouldLoadingShow, bool IsLoaderClose)
        {
            string uri = "";
            string parms = "";
            string id = "";
            if (Application.Current.Properties.ContainsKey("id"))
            {
                // The user id stays empty when none is stored.
                id = SharedPref.LoadApplicationProperty<string>("id");
            }
            parms = "&user_id=" + id + "&device_id=" + App.DeviceId;
            uri = "/Studymaterial/Authenticateguides" + parms;
            var cService = new CallWebService();
            cService.wsCallGet(uri, MesAuthenticateGuide, shouldLoadingShow,IsLoaderClose);
        }

        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // At 100% it closes the popup if one is open and marks the row.
            if (e.ProgressPercentage == 100)
            {
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    PopupNavigation.PopAsync(true);
                }
                ShowDialog();
            }
        }

        void ShowDialog()
        {
            // Setting the flag to false matches the convention in setAllData for a file that is
            // present.
            topicList[tempPos].IsDownloaded = false;
        }

        private void WebClient_DownloadDataCompleted(object sender, System.Net.DownloadDataCompletedEventArgs e)
        {
            // Runs on the main thread because it shows alerts, closes popups and navigates.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // On error or cancel, nothing is written; the popup is closed and an alert is
                // shown.
                if (e.Error != null || e.Cancelled)
                {
                    if (PopupNavigation.PopupStack.Count > 0)
                    {
                        await PopupNavigation.PopAsync(true);
                    }
                    await Application.Current.MainPage.DisplayAlert(Constants.project_name, "Downloading failed", "Ok");
                }
                else
                {
                    byte[] bytes = e.Result;
                    // Writes to the path set by the last tap, overwriting any file there.
                    System.IO.File.WriteAllBytes(path, bytes);
                    OpenPdf();
                }

            });
        }

        private async void OpenPdf()
        {
            var answer = await DisplayAlert("Download", "File downloaded and saved", "Open PDF", "Cancel");
            if (answer)
            {
                // iOS opens the file in DocumentViewerPage, and other platforms use
                // GuidePdfViewerPage.
                if (Device.RuntimePlatform == "iOS")
                {
                    await Navigation.PushAsync(new DocumentViewerPage(path, false));
                }
                else
                {
                    await Navigation.PushAsync(new GuidePdfViewerPage(path));
                }
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the two subscriptions made in OnAppearing.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetTopicList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesAuthenticateGuide);
        }
    }
}
