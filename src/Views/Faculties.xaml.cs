/*
 * Shows a list of faculty or key-person entries fetched from the server, with the endpoint and
 * title chosen by the value passed to the constructor. OnAppearing starts the request and
 * subscribes to the MessagingCenter reply keyed by MesFaculties. The reply's code decides between
 * filling the list and showing the no-records container. OnDisappearing removes that subscription.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvetec.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Faculties : ContentPage
    {
        /// <summary>
        /// The request and the subscription must both use this key, or the reply never reaches the
        /// handler.
        /// </summary>
        public const string MesFaculties = "Faculties";
        /// <summary>
        /// This is the list's item source; it is reused across loads and cleared before each
        /// refill.
        /// </summary>
        ObservableCollection<Facultieslist> _allList;
        FacultiesDataModel facultiesdata;
        private string _sitePageId;
        public Faculties(string value)
        {
            InitializeComponent();
            // "7" selects faculties and "8" key persons; any other value sends no request and
            // leaves Title unset.
            _sitePageId = value;
            _allList = new ObservableCollection<Facultieslist>();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            WebServiceCall();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesFaculties, (s, jObj) =>
            {
                // Code 200 carries data and 201 means no records; any other code leaves the view
                // as it was.
                if ((int)jObj["code"] == 200)
                {
                    setAllData(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    facultiesList.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            }
            );
        }

        public void WebServiceCall()
        {
            CallWebService webService = new CallWebService();
            if (_sitePageId.Equals("7"))
            {
                Title = "Faculties";
                webService.wsCallPostWithoutInput("/website/faculties", MesFaculties,true,true);
            }
            else if(_sitePageId.Equals("8"))
            {
                Title = "Key Persons";
                webService.wsCallPostWithoutInput("/website/keyperson", MesFaculties,true,true);
            }
        }
        void setAllData(JObject jObj)
        {
            var data = (JArray)jObj["data"];
            ObservableCollection<Facultieslist> dataObj = JsonConvert.DeserializeObject<ObservableCollection<Facultieslist>>(data.ToString());
            _allList.Clear();
            foreach (Facultieslist item in dataObj)
            {
                // Flags are set per page kind: "7" turns on IsSubEdu and IsExperiance, and "8"
                // turns on IsDes.
                if (_sitePageId.Equals("7"))
                {
                    item.IsSubEdu = true;
                    item.IsExperiance = true;
                }
                else if (_sitePageId.Equals("8"))
                {
                    item.IsDes = true;
                }
                _allList.Add(item);
            }
            facultiesList.ItemsSource = _allList;

            // A 200 reply with an empty data array also shows the no-records container.
            if (_allList.Count == 0)
            {
                facultiesList.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
            else
            {
                facultiesList.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
        }
        protected override void OnDisappearing()

        {
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesFaculties);
        }
    }
}
