/*
 * A Xamarin.Forms page that lists the app's recorded usage sessions for one chosen day, on
 * Android. The constructor builds a list of days from the app's first install up to today and
 * preselects today. Each time the page appears it subscribes to the date popup, shows a loading
 * popup and loads sessions for the date in lblDate. A date picked in the popup updates that label
 * and reloads. The subscription is removed when the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUsagePage : ContentPage
    {
        public ObservableCollection<SelectionFromListModel> DateArray;
        /// <summary>
        /// Static, so any code can reach these without holding the page.
        /// </summary>
        public static long current_timestamp;
        public static long previous_timestamp;
        /// <summary>
        /// Set to the most recently constructed page.
        /// </summary>
        public static AppUsagePage appUsageObject;
        public AppUsagePage()
        {
            InitializeComponent();
            App.IsFromAppUsagePage = true;
            appUsageObject = this;
            DateArray = new ObservableCollection<SelectionFromListModel>();
            GetDates();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
           
            // Subscribes again on each appearance; OnDisappearing unsubscribes, so only one
            // handler is active at a time.
            Subscriber();
            openLoader();
            GetExaminerAppData();
        }

        public void Subscriber()
        {
            //Subscribe MessageCenter
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "DateList", (s, obj) =>
            {

                lblDate.Text = obj.Text;
                // When the flag is set, the label changes but the list is not reloaded.
                if (!Droid.MainActivity.IsInAppDataAlreadyCalled)
                {
                    openLoader();
                    GetExaminerAppData();
                }
            });


        }
        public async void GetExaminerAppData()
        {
            try
            {
                // An empty list makes appData[0] throw; the catch then only closes the loader and
                // leaves the view as it was.
                List<AppData> appData;
                appData = App.AppUsageUtil.GetAppData();

                var sample = new DateTime(appData[0].currentdate.Ticks);
                var val_3 = sample.ToString("dd-MM-yyyy");

                var val_1 = appData[0].currentdate.ToString("dd-MM-yyyy");
                // Matches by text, so the record's date must format exactly as the label does,
                // "dd-MM-yyyy".
                var filteredList = appData.Where(t => t.currentdate.ToString("dd-MM-yyyy").Equals(lblDate.Text)).ToList();
                var examinerAppDataP = new List<ExaminerAppData>();

                foreach (var x in filteredList)
                {
                    var DataModel = new ExaminerAppData();
                    DataModel.begin_time = x.begin_time;
                    DataModel.end_time = x.end_time;

                    // An end_time of "0" marks a session with no end; it gets no duration and is
                    // left out of the list.
                    if (!x.end_time.Equals("0"))
                    {
                        // Both times parse as "HH:mm:ss tt"; begin "10:00:00 AM" and end "10:30:15
                        // AM" give "00:30:15".
                        DataModel.duration = (DateTime.ParseExact(x.end_time, "HH:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture) - DateTime.ParseExact(x.begin_time, "HH:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture)).ToString();
                    }

                    if (!x.end_time.Equals("0"))
                    {
                        examinerAppDataP.Add(DataModel);
                    }
                }
                // The list is shown only after a five-second wait, with the loader still open.
                await Sleep(5000);
                if (examinerAppDataP.Count != 0)
                {
                    noRecordsContainer.IsVisible = false;
                    AppListView.IsVisible = true;
                    AppListView.ItemsSource = examinerAppDataP;
                }
              

                else
                {
                    noRecordsContainer.IsVisible = true;
                    AppListView.IsVisible = false;
                }

                // Runs on both paths, so the loader opened by the caller is always closed.
                CloseLoadingIndicator();
            }
            catch (Exception ex)
            {
                CloseLoadingIndicator();
            }

        }

      
        Android.Content.Context context = Android.App.Application.Context;
        public void GetDates()
        {
            Android.Content.PM.PackageManager packageManager = context.PackageManager;
            Android.Content.PM.PackageInfoFlags packageInfoFlags = 0;
            // The install time is the first day the picker can offer.
            long packageInstallationTime = packageManager.GetPackageInfo(context.ApplicationInfo.PackageName, packageInfoFlags).FirstInstallTime;
            String date = App.AppUsageUtil.GetDateToTimeStamp(packageInstallationTime);

            var DateCurrent = DateTime.Now;
            String date1 = DateCurrent.ToString("dd-MM-yyyy");

            string diff = App.AppUsageUtil.GetDateDiffInDays(date, date1);
            // A diff of 0 means the app was installed today.
            int diff1 = Int32.Parse(diff);

            if (diff1 == 0)
            {
                var appcategory = new SelectionFromListModel { Text = date1, Id = "0", IsSelected = true };
                lblDate.Text = appcategory.Text;
                DateArray.Add(appcategory);
            }
            else
            {

                // Counts back from today's midnight; a diff of 3 gives today, yesterday and the
                // day before, so the install day itself is not included.
                var Dates = Enumerable.Range(0, Int32.Parse(diff)).Select(j =>
                {
                    var day = DateTime.Now;
                    day = day.Date;
                    return day.AddDays(-j);
                }).ToArray();
                int val = 0;
                foreach (var item in Dates)
                {
                    Console.WriteLine(string.Format("{0:dd-MM-yyyy}", item));
                    // Id is the position in the list, and only the first entry (today) starts
                    // selected.
                    var DateCategory = new SelectionFromListModel { Text = string.Format("{0:dd-MM-yyyy}", item), Id = val.ToString(), IsSelected = val == 0 ? true : false };
                    if (val == 0)
                    {
                        lblDate.Text = DateCategory.Text;
                    }
                    val += 1;
                    DateArray.Add(DateCategory);
                }
            }
        }

        void DateSelection_Tapped(object sender, EventArgs e)
        {
           
            // The popup sends its choice back under the "DateList" key that Subscriber listens
            // for.
            PopupNavigation.PushAsync(new StandardFilterPopupPage("DateList", Constants.SelectDate, DateArray));
        }

        public static async System.Threading.Tasks.Task Sleep(int ms)
        {
            await System.Threading.Tasks.Task.Delay(ms);
        }
        public async void openLoader()
        {
            await PopupNavigation.PushAsync(new LoadingPopupPage());
        }
        public async void CloseLoadingIndicator()
        {
            // Pops only when something is on the popup stack, so a second close does nothing.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync();
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.IsFromAppUsagePage = false;
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "DateList");
        }
    }
}
