/*
 * Shows a paged notification log in a ListView, grouped by date. OnAppearing requests the first
 * page and subscribes to the reply message. Each reply arrives through MessagingCenter, and
 * setAllData merges its date-keyed arrays into _NotificationsList: items go into an existing date
 * group or into a new group. When the last item of the last group scrolls into view and fewer
 * items are held than the server's reported count, the offset moves on by 10 and the next page is
 * requested. OnDisappearing drops the subscription, so replies are handled only while the page is
 * visible.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.CustomViewCells;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        /// <summary>
        /// _currentCount counts the items added from all replies so far. _start is the offset of
        /// the latest requested page and grows by 10 per page.
        /// </summary>
        private int _currentCount, _start;
        /// <summary>
        /// Sent as the second request argument, this is the page size of 10 items, not an end
        /// index.
        /// </summary>
        int _end = 10;
        /// <summary>
        /// Total item count reported by the latest reply; no more pages are requested once
        /// _currentCount equals it.
        /// </summary>
        int _totalCount;
        bool _isLoading;
        bool _isItemAppearingAttached;
        NotificationItemModel temp2;
        public bool IsAllNotificationsLoaded;
        private bool _isLoadingNotificationListData;
        readonly string MesNotificationsWebCall = "NotificationsWebCall";
        readonly string MesChildLayoutClicked = "ChildLayoutClicked";
        /// <summary>
        /// Date groups in the order their dates first arrived; this is the ListView's items source
        /// and only grows.
        /// </summary>
        private ObservableCollection<NotificationGroupModel> _NotificationsList;
        public bool IsLoadingNotificationListData
        {
            get => _isLoadingNotificationListData;
            set
            {
                _isLoadingNotificationListData = value;
                OnPropertyChanged("IsLoadingDocumentListData");
            }
        }
        public NotificationsPage()
        {
            InitializeComponent();
            _NotificationsList = new ObservableCollection<NotificationGroupModel>();
            NotificationsListView.GroupHeaderTemplate = new DataTemplate(typeof(NotificationsGroupHeaderViewCell));
            NotificationsListView.ItemTemplate = new DataTemplate(typeof(NotificationsItemViewCell));
            IsAllNotificationsLoaded = false;
            if (App.IsFromNotification)
            {
                App.IsFromNotification = false;
            }           
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The page at _start is requested only while it has not arrived (the first load, or a
            // reply lost while the page was hidden), so returning to the page keeps the items
            // already shown instead of requesting an offset again.
            if (_currentCount <= _start)
                WebServiceCall(_start.ToString(), _end.ToString(), false, true,true);
            // A 200 reply is merged into the list. A 201 shows the empty placeholder only when
            // nothing has been loaded, so a 201 for a later page leaves the shown items in place.
            // Missing or non-integer fields throw, and the catch swallows them.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesNotificationsWebCall, (s, jObj) =>
            {  
                IsLoadingNotificationListData = true;
                if (jObj.HasValues)
                {
                    try
                    {
                        if ((int)jObj["code"] == 200)
                        {
                            setAllData(jObj);
                        }
                        else if ((int)jObj["code"] == 201 && _currentCount == 0)
                        {
                            listAndActivityIndicatorContainer.IsVisible = false;
                            noRecordsContainer.IsVisible = true;

                        }
                    }
                    catch (Exception)
                    {                    
                    }                   
                }
            });
            // This handler is added only on the first OnAppearing, so each item appearance
            // triggers at most one load.
            if (!_isItemAppearingAttached)
            {
            _isItemAppearingAttached = true;
            NotificationsListView.ItemAppearing += (s, e) =>
            {
                try
                {
                    if (e.Item is NotificationItemModel item)
                    {
                        // Last() throws on an empty list and the catch below absorbs it, so no
                        // further page is requested before the first one has added a group.
                        var last = _NotificationsList.Last();
                        // IndexOf gives -1 for items of earlier groups, so only the final item of
                        // the last group triggers a load. Example: with a count of 25, pages at
                        // offsets 10 and 20 are requested; _currentCount then reaches 25 and
                        // scrolling stops requesting.
                        if (last.IndexOf(item) == last.Count - 1 && _currentCount != _totalCount)
                        {
                            _start = _start + 10;
                            _end = 10;
                            WebServiceCall(_start.ToString(), _end.ToString(), true, false,false);
                        }
                    }
                }
                catch (Exception)
                {
                }
            };
            }
        }
        private void ShowDialogDataNotFound(string error_mes)
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, error_mes, "OK");
        }
        void setAllData(JObject jObj)
        {
            BottomIndicator.IsVisible = false;
            JObject result = (JObject)jObj["data"];
            // This is the server total, not the size of this page, and every reply overwrites it.
            _totalCount = (int)result["count"];
            // logs maps each date string to an array of that date's items.
            JObject notificationJsonData = (JObject)result["logs"];
            foreach (JProperty property in notificationJsonData.Properties())
            {
                string name = property.Name;
                JArray array = (JArray)notificationJsonData[name];
                // A page can start partway through a date that is already shown, so its items go
                // into that group rather than under a second header for the same date.
                NotificationGroupModel notificationData = CheckIfExistingDate(name);
                if (notificationData == null)
                {
                    NotificationGroupModel new_entity = new NotificationGroupModel();
                    new_entity.Date = name;
                    foreach (var collectionArrayCurrentItem in array)
                    {
                        NotificationItemModel itemModel = new NotificationItemModel();
                        itemModel.type = (string)collectionArrayCurrentItem["type"];
                        itemModel.description = (string)collectionArrayCurrentItem["description"];
                        itemModel.time_details = (string)collectionArrayCurrentItem["time_details"];
                        // Each item gets its strip color from Utility.RandomColorGenerator as it
                        // is parsed.
                        itemModel.ItemStripColor = Utility.RandomColorGenerator();
                        new_entity.Add(itemModel);
                        _currentCount++;
                    }
                    _NotificationsList.Add(new_entity);
                }
                else
                {
                    foreach (var collectionArrayCurrentItem in array)
                    {
                        NotificationItemModel itemModel = new NotificationItemModel();
                        itemModel.type = (string)collectionArrayCurrentItem["type"];
                        itemModel.description = (string)collectionArrayCurrentItem["description"];
                        itemModel.time_details = (string)collectionArrayCurrentItem["time_details"];
                        itemModel.ItemStripColor = Utility.RandomColorGenerator();
                        notificationData.Add(itemModel);
                        _currentCount++;
                    }

                }
            }
            NotificationsListView.ItemsSource = _NotificationsList;
            // An empty collection here means the first 200 reply held no dates.
            if (_NotificationsList.Count == 0)
            {
                listAndActivityIndicatorContainer.IsVisible = false;
                noRecordsContainer.IsVisible = true;

            }
            else
            {
                listAndActivityIndicatorContainer.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
        }
        private NotificationGroupModel CheckIfExistingDate(string date)
        {
            try
            {
                // Single throws both when no group has this date and when more than one does, and
                // either case returns null. Because setAllData adds a group only after a null
                // here, each date has at most one group.
                return _NotificationsList.Single(x => x.Date.Equals(date));
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// The reply is not returned here. The message name passed along lets the OnAppearing
        /// handler receive it. The footer spinner is shown for later pages, and setAllData hides it
        /// again when a 200 reply arrives.
        /// </summary>
        private void WebServiceCall(string start, string end, bool showBottomIndicator, bool showLoading,bool closeLoading)
        {
            BottomIndicator.IsVisible = showBottomIndicator;
            CallWebService wb = new CallWebService();
            wb.wsCallPost(RequestParameter.NotificationList(start, end), "/Notifications/StudentNotificationLog/", MesNotificationsWebCall,showLoading,closeLoading);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Matches the Subscribe in OnAppearing, so a reply that arrives while the page is
            // hidden is not handled. OnAppearing then requests the page at _start again, because
            // its items never arrived.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesNotificationsWebCall);
        }

        private void NotificationsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with null, which this check
            // ignores, so tapped rows do not stay highlighted.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
            
        }
    }
}
