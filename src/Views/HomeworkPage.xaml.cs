/*
 * Lists the homework of the date in the picker, fetched from /homework/homeworklist as teacher or
 * student according to the stored IsTeacher flag. OnAppearing subscribes to the reply message and,
 * when needed, starts the fetch; OnDisappearing unsubscribes, so a reply only lands while the page
 * is shown. A date change fetches again, and a tapped row is kept in the static selectedItem
 * before HomeWorkDetail is pushed.
 */
using System;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// The homework of one day: a teacher's own or the student's batch's. A row opens HomeWorkDetail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkPage : ContentPage
    {
        /// <summary>
        /// Static, so the tapped row stays readable after this page is gone.
        /// </summary>
        public static HomeWork selectedItem;
        /// <summary>
        /// Starts true, so the first appearance fetches.
        /// </summary>
        public static bool IsWebServiceCall = true;
        const string MesHomeWorkList = "HomeWorkList";

        public HomeworkPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // IsContains is checked first, so the flag is only read when it is stored; teachers
            // alone get the Add button.
            if (SharedPref.IsContains("IsTeacher") && SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
            {
                ToolbarItems.Add(new ToolbarItem { Text = "Add", Command = new Command(() => Navigation.PushAsync(new AddHomeWork())) });
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesHomeWorkList, (s, jObj) => SetHomeWorkList(jObj));
            // Fetches when the flag is set or on return from editing a homework.
            if (IsWebServiceCall || App.isFromEditHomework)
            {
                WebServiceCall(pickerHomeworkDate.Date.ToString("yyyy-MM-dd"));
            }
            // Both flags are reset after the check, so each later appearance fetches again unless
            // IsWebServiceCall is cleared before the page shows.
            IsWebServiceCall = true;
            App.isFromEditHomework = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesHomeWorkList);
        }

        /// <summary>
        /// Static, so it can run without an instance; the reply still reaches only a page
        /// subscribed to MesHomeWorkList.
        /// </summary>
        public static void WebServiceCall(string date)
        {
            // The role is "teacher" when IsTeacher is true, otherwise "student".
            new CallWebService().wsCallPost(RequestParameter.HomeWorkList(date, SharedPref.LoadApplicationProperty<string>("id"), SharedPref.LoadApplicationProperty<bool>("IsTeacher") ? "teacher" : "student"), "/homework/homeworklist", MesHomeWorkList, true, true);
        }

        void SetHomeWorkList(JObject jObj)
        {
            // A non-200 code gives a null list; a 200 with empty data gives Count 0. Either way
            // the list is hidden and the no-records panel is shown.
            var list = (int)jObj["code"] == 200 ? JsonConvert.DeserializeObject<HomeWorkModel>(jObj.ToString()).data : null;
            HomeworkListView.ItemsSource = list;
            HomeworkListView.IsVisible = list != null && list.Count > 0;
            noRecordsContainer.IsVisible = !HomeworkListView.IsVisible;
        }

        void pickerHomeworkDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            WebServiceCall(e.NewDate.ToString("yyyy-MM-dd"));
        }

        async void HomeworkListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // as gives null when the item is not a HomeWork.
            selectedItem = e.Item as HomeWork;
            ((ListView)sender).SelectedItem = null;
            // The picker's date goes to the detail page as "dd MMM, yyyy" text.
            await Navigation.PushAsync(new HomeWorkDetail(pickerHomeworkDate.Date.ToString("dd MMM, yyyy")));
        }
    }
}
