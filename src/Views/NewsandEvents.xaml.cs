/*
 * Shows a list of news and events fetched from the web service. Each time the page appears it
 * posts to the newsevents endpoint and listens on MessagingCenter under a shared key for the
 * reply. The response code decides the outcome: the list is filled, an empty-state view is shown,
 * or an error alert appears. Rows are held in an ObservableCollection bound to the list view, and
 * tapping a row toggles its expanded state in place.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Velvetec.CustomControls;
using Velvetec.Models;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velvetec.WebServices;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsandEvents : ContentPage
    {
        ObservableCollection<EventList> _allList;
        /// <summary>
        /// Key shared by the request and the subscription, so only replies to this call reach the
        /// handler below.
        /// </summary>
        readonly string MesNewsAndEcent = "MesNewsAndEvent";
        public NewsandEvents(string value)
        {
            InitializeComponent();
            _allList = new ObservableCollection<EventList>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list is refetched whenever the user returns to the
            // page.
            WebserviceCalling();

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesNewsAndEcent, (s, jObj) =>
            {
                // Codes other than 200, 201 and 500 are ignored, leaving the views as they were.
                if ((int)jObj["code"] == 200)
                {
                    setAllData(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    NewsAndEventListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
                else if ((int)jObj["code"] == 500)
                {
                    ShowDialogServerError();
                }
            });
        }
        void setAllData(JObject jObj)
        {
            // Cleared first so a repeated load replaces the rows rather than appending duplicates.
            _allList.Clear();

            // Expects "data" to be a JSON array; the cast throws if it is anything else.
            var allData = JsonConvert.DeserializeObject<ObservableCollection<EventList>>(((JArray)jObj["data"]).ToString());
            foreach (var item in allData)
            {
                // A strip colour is picked at random each load, so a row's colour can change
                // between visits.
                item.ItemStripColor = Utility.RandomColorGenerator();
                _allList.Add(item);

            }

            NewsAndEventListview.ItemsSource = _allList;

            // A 200 reply with an empty array still ends in the empty-state view.
            if (_allList.Count == 0)
            {
                NewsAndEventListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
            else
            {
                NewsAndEventListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }


        }

        void ShowDialogServerError()
        {
            // The alert is raised on the application's main page, not necessarily this one.
            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, "Server Error", "OK");
        }
        Color RandomColorGenerator()
        {
            var random = new Random();
            switch (random.Next(1, 11))
            {
                case 1:
                    return (Color)Application.Current.Resources["color_84817a"];
                case 2:
                    return (Color)Application.Current.Resources["color_3498db"];
                case 3:
                    return (Color)Application.Current.Resources["color_e74c3c"];
                case 4:
                    return (Color)Application.Current.Resources["color_d35400"];
                case 5:
                    return (Color)Application.Current.Resources["color_c0392b"];
                case 6:
                    return (Color)Application.Current.Resources["color_fff200"];
                case 7:
                    return (Color)Application.Current.Resources["color_7158e2"];
                case 8:
                    return (Color)Application.Current.Resources["color_4b4b4b"];
                case 9:
                    return (Color)Application.Current.Resources["color_3ae374"];
                case 10:
                    return (Color)Application.Current.Resources["color_474787"];
               
                default:
                    return (Color)Application.Current.Resources["color_000000"];
            }
        }
        void WebserviceCalling()
        {
            CallWebService cs = new CallWebService();

            // Posts with no body; the reply comes back through MessagingCenter under the key
            // passed here.
            cs.wsCallPostWithoutInput("/website/newsevents", MesNewsAndEcent, true, true);
        }

        private void eventsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (EventList)e.Item;
            item.IsExpanded = !item.IsExpanded;
            var index = _allList.IndexOf(item);
            // Writing to the index raises a replace notification, which makes the list view redraw
            // the row with its new expanded state. If the item were not in the list, IndexOf would
            // give -1 and the indexer would throw.
            _allList[index] = new EventList(item);
        }
    }
}
