/*
 * Shows event categories from a web service as carousel pages, kept in step with a segment bar of
 * category names. OnAppearing starts a GET request and subscribes to the reply message. A code 200
 * reply goes to setAllData, which deserializes the categories, walks every event to parse its
 * start date and prepare display fields, and binds names to the segment bar and categories to the
 * carousel. MakeNearByTodayItemSelectedAsync then moves both controls to the category holding the
 * event dated closest to today. The two change handlers mirror each other's selection by index, so
 * eventsNames must stay in the same order as eventsTypesList.
 */
using Velvetec.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Velvetec.WebServices;
using Velvetec.Models;
using Velvetec.CustomControls;

namespace Velvetec.Views
{
    public partial class EventsPage : ContentPage
    {
        /// <summary>
        /// The same message name is passed to wsCallGet and to the subscription, which ties the web
        /// reply to this page's handler.
        /// </summary>
        readonly String MesUpdateEventsListWebCall = "UpdateEventsListWebCall";

        ObservableCollection<EventData> eventsTypesList;
        List<string> eventsNames;

        private List<Event> _EventsList;
        private List<EventRootObject> carouselviewList;
        private List<DateTime> _dateList;
        public EventsPage()
        {
            InitializeComponent();
            eventsTypesList = new ObservableCollection<EventData>();
            eventsNames = new List<string>();
            _EventsList = new List<Event>();
            carouselviewList = new List<EventRootObject>();
            _dateList = new List<DateTime>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            WebServiceCalling();

            // A code 200 reply fills the page, and 201 shows the empty-state view instead. Any
            // other code leaves the page unchanged.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUpdateEventsListWebCall, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    setAllData(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    CarouselViewContainer.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            });
        }

        private void setAllData(JObject jObj)
        {
            JsonSerializerSettings newsJsonSerializeSetting = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            var eventRootObject = JsonConvert.DeserializeObject<EventRootObject>(jObj.ToString(), newsJsonSerializeSetting);
            eventsTypesList = eventRootObject.event_data;

            eventsNames.Clear();
            foreach (var item in eventsTypesList)
            {
                eventsNames.Add(item.name);
            }

            _EventsList.Clear();
            _dateList.Clear();
            //get data one by one from each event types
            foreach (var eventTypeModel in eventsTypesList)
            {
                // The counter restarts for each category, so an event's id equals its index in its
                // own category's events list. eventsListview_ItemTapped relies on this when it
                // writes back to events[item.id].
                var localId = 0;
                foreach (var eventsListModel in eventTypeModel.events)
                {
                    eventsListModel.id = localId;
                    _EventsList.Add(eventsListModel);
                    // This takes the index of the first letter in the date. For "05th Mar, 2021"
                    // that index is 2, so removing two characters gives "05 Mar, 2021", which
                    // matches the format below. Each start_date must therefore carry a two-letter
                    // suffix right after the day.
                    var occuranceValue = Regex.Match(eventsListModel.start_date, "[a-z]", RegexOptions.IgnoreCase).Index;
                    var closestTime = DateTime.ParseExact(eventsListModel.start_date.Remove(occuranceValue, 2), "dd MMM, yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    // Entries are added in the same order as _EventsList, one date per event.
                    _dateList.Add(closestTime);
                    eventsListModel.start_time = eventsListModel.start_time.ToUpper();
                    eventsListModel.end_time = eventsListModel.end_time.ToUpper();
                    eventsListModel.ItemStripColor = Utility.RandomColorGenerator();
                    localId++;
                }
                //setting noeventfound if its empty
                if (eventTypeModel.events.Count == 0)
                {
                    eventTypeModel.IsListviewVisible = false;
                    eventTypeModel.IsNoDataFound = true;
                }
                else
                {
                    eventTypeModel.IsListviewVisible = true;
                    eventTypeModel.IsNoDataFound = false;
                }
            }


            segmentBar.IsVisible = true;
            segmentBar.Children = eventsNames;
            myCarouselview.ItemsSource = eventsTypesList;

            _ = MakeNearByTodayItemSelectedAsync();
        }

        private async Task MakeNearByTodayItemSelectedAsync()
        {
            try
            {
                //finding nearby date
                DateTime closest = _dateList.OrderBy(t => Math.Abs((t - DateTime.Today).Ticks)).First();
                // Rebuilds the date in start_date's text form, putting the lowercase day suffix in
                // place of the nn placeholder, so Contains can find the matching event.
                var closestTimeString = closest.ToString("ddnn MMM, yyyy", true).Replace("nn", closest.Day.ToOccurrenceSuffix().ToLower());
                //Find the model in the Event list
                Event eve = _EventsList.FirstOrDefault(x => x.start_date.Contains(closestTimeString));
                //based on your object you can get the event list has that model.
                var eventData = eventsTypesList.FirstOrDefault(x => x.events.Contains(eve));

                //find that types page and swipe the carouel..
                if (!string.IsNullOrEmpty(eventData.name))
                {
                    await Task.Delay(50);
                    segmentBar.ItemSelected = eventData.name;
                    // eventsNames was built in the same order, so this index also matches the name
                    // just selected in the segment bar.
                    int position = eventsTypesList.IndexOf(eventData);
                    myCarouselview.Position = position;
                }
            }
            catch (Exception)
            {

            }

        }


        private void WebServiceCalling()
        {
            CallWebService webService = new CallWebService();
            webService.wsCallGet("/events/events", MesUpdateEventsListWebCall, true, true);
        }

        void segmentBar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                var i = 0;
                // IndexOf returns -1 for a name that is not in the list, and that value is passed
                // straight to Position.
                i = eventsNames.IndexOf(segmentBar.ItemSelected);
                myCarouselview.Position = i;
            }
            catch (Exception)
            {

            }
        }

        void myCarouselView_PositionSelected(object sender, PositionChangedEventArgs e)
        {
            try
            {
                var position = myCarouselview.Position;
                // A position outside eventsNames throws here, and the catch absorbs it.
                var categoryName = eventsNames[position];
                segmentBar.ItemSelected = categoryName;

            }
            catch (Exception)
            {

            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

        }
        //dataTemplate listView
        void eventsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (Event)e.Item;
            // The carousel's current page is taken to be the category that contains the tapped
            // event.
            var parentItem = (EventData)myCarouselview.CurrentItem;
            item.IsExpanded = !item.IsExpanded;

            // Puts a new Event built from the item into the same index, using the id set in
            // setAllData.
            parentItem.events[item.id] = new Event(item);
        }

        void eventsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
    }
}
