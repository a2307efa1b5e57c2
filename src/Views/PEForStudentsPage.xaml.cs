/*
 * Shows the student practice-exam menu and checks, each time the page appears, that the user may
 * use practice tests. The check is a GET whose reply comes back through MessagingCenter under the
 * key the request was sent with. A code of 200 leaves the page as it is. Any other code drops the
 * top detail page and replaces the app's main page with a new drawer page, after an alert when the
 * code is 201. The subscription lasts from OnAppearing to OnDisappearing.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEForStudentsPage : ContentPage
    {
        /// <summary>
        /// Used both as the message key passed to wsCallGet and as the subscription key, so the two
        /// must match for the reply to reach the handler.
        /// </summary>
        const string AuthenticatePractiseTestMessage = "AuthenticatePractiseTestMessage";
        public PEForStudentsPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Utility.SetMasterDetailsGesture(true);

            // Subscribing before webServiceCall runs means the handler is already registered when
            // the reply message is sent.
            MessagingCenter.Subscribe<WebServices.CallWebService, JObject>(this, AuthenticatePractiseTestMessage, async (sender, jObj) =>
            {
                if ((int)jObj["code"] != 200)
                {
                    if ((int)jObj["code"] == 201)
                    {
                        await DisplayAlert(Helpers.Constants.project_name, Helpers.Constants.LoggedInwithDifferentDevice, Helpers.Constants.okTitle);
                        RemovePrviousPage();
                        NavigationDrawerPage page = new NavigationDrawerPage();
                        Application.Current.MainPage = page;
                    }
                    else
                    {
                        // Codes other than 200 and 201 take the same exit as 201, only without the
                        // alert.
                        RemovePrviousPage();
                        NavigationDrawerPage page = new NavigationDrawerPage();
                        Application.Current.MainPage = page;
                    }

                }
            });
            webServiceCall();
        }


        private void RemovePrviousPage()
        {
            try
            {
                var mdp = Application.Current.MainPage as MasterDetailPage;
                // The last stack entry is removed; with a count of 3 that is index 2. A null cast
                // or an empty stack throws, and the catch ignores it.
                int p = mdp.Detail.Navigation.NavigationStack.Count;
                mdp.Detail.Navigation.RemovePage(mdp.Detail.Navigation.NavigationStack[p - 1]);
            }
            catch (Exception)
            {

            }
        }

        private void webServiceCall()
        {
            String webServiceUrl = "";
            String urlString = "";
            String user_id = "";
            // Without a stored "id" the request is still sent, with an empty user_id value.
            if (Application.Current.Properties.ContainsKey("id"))
            {
                user_id = Helpers.SharedPref.LoadApplicationProperty<String>("id");
            }
            urlString = "&user_id=" + user_id + "&device_id=" + App.DeviceId;
            webServiceUrl = "/master/Authenticatepractisetest" + urlString;
            WebServices.CallWebService cws = new WebServices.CallWebService();
            cws.wsCallGet(webServiceUrl, AuthenticatePractiseTestMessage, true,true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscription here keeps a reply arriving after the page has gone from
            // running the handler.
            MessagingCenter.Unsubscribe<WebServices.CallWebService, JObject>(this, AuthenticatePractiseTestMessage);
        }

        void Blueprint_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PEBlueprintListPage());
        }

        void Exam_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PEExamPage());
		}

		void ExaminationEvolution_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PEPerformanceReportPage());
        }

        void QuestionUsage_Tapped(object sender, System.EventArgs e)
        {
        }

        void Downloadupdate_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new PEDownloadAndUpdatePage());
        }
        void RemarkReport_Tapped(object sender, System.EventArgs e)
        {
        }
    }
}
