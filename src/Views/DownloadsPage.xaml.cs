using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// The student's documents (menu "Documents", home tile "downloads"): the study materials the
    /// school shares (StudyMaterialsRootObject), each opening in DocumentViewerPage. The list is
    /// fetched while IsWebServiceCall is set (a new drawer sets it; the viewer clears it, so coming
    /// back from a document keeps the list) or when this page has none yet.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DownloadsPage : ContentPage
    {
        public static bool IsWebServiceCall;
        readonly string MesDownloadsList = "MesDownloadsList";

        public DownloadsPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesDownloadsList, (s, jObj) =>
            {
                var root = jObj.ToObject<StudyMaterialsRootObject>();
                var list = root.code == 200 && root.study_data != null
                    ? root.study_data.Where(d => d.studymateriallist != null).SelectMany(d => d.studymateriallist).ToList()
                    : new List<Studymateriallist>();
                lstDocuments.ItemsSource = list;
                lstDocuments.IsVisible = list.Count > 0;
                noRecordsContainer.IsVisible = list.Count == 0;
            });
            if (IsWebServiceCall || lstDocuments.ItemsSource == null)
            {
                string userId = Application.Current.Properties.ContainsKey("id") ? SharedPref.LoadApplicationProperty<string>("id") : "";
                new CallWebService().wsCallGet("/Studymaterial/Getdocuments&user_id=" + userId, MesDownloadsList, true, true);
            }
        }

        async void lstDocuments_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await Navigation.PushAsync(new DocumentViewerPage(((Studymateriallist)e.Item).url));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesDownloadsList);
        }
    }
}
