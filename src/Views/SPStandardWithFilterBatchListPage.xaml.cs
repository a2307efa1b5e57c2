/*
 * Lists the students of one batch within a course. The course and its batches come from the group
 * list passed into the constructor. Each time the page appears, it fills the course label and
 * rebuilds the batch tabs, unless the static IsWebserviceCall flag is false, in which case it
 * rebinds the students it already holds. A course picked in the filter popup and the student data
 * from the web service both arrive as MessagingCenter messages. The page subscribes to these in
 * OnAppearing and unsubscribes in OnDisappearing. Changing the batch tab resolves that batch's id
 * and requests its students.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPStandardWithFilterBatchListPage : ContentPage, SegmentSelectnterface
    {
        /// <summary>
        /// Static, so the last selected batch name outlives this page instance. Handle_ValueChanged
        /// compares against it to tell a real tab change from a repeated event.
        /// </summary>
        public static string currentSelectedItem = "";
        private List<string> BatchNamesList = null;
        public ObservableCollection<SPGroupModel> CoursesBatchesList;
        private ObservableCollection<SPStudentModel> StudentList = null;
        private SPGroupModel model;
        /// <summary>
        /// Static and shared across instances; while true, appearing rebuilds the tabs and a tab
        /// change fetches students instead of reusing StudentList.
        /// </summary>
        public static bool IsWebserviceCall = true;
        public static bool IsFirstTime = true;
        public string tempBatchName = "";
        private readonly string MesBatchwiseStudentListWebCall = "BatchwiseStudentList";
        private readonly string MesGetValueFromPopUp = "GetValueFromPopUp";
        public static bool IsControlSegmentBar = false;

        public SPStandardWithFilterBatchListPage(ObservableCollection<SPGroupModel> CoursesBatchesList, SPGroupModel groupModel, string TempBatchName)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            StudentList = new ObservableCollection<SPStudentModel>();

            tempBatchName = TempBatchName;

            this.CoursesBatchesList = CoursesBatchesList;

            this.model = groupModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Utility.SetMasterDetailsGesture(false);
            SPStandardBatchListPage.IsWebServiceCall = false;

            // The else branch sets ItemsSource to null and back, which makes the ListView rebind
            // and redraw the students it still holds.
            if (IsWebserviceCall)
            {
                UpdateCourseNamesAndTabNames();
            }
            else
            {
                StudentListview.ItemsSource = null;
                StudentListview.ItemsSource = StudentList;
            }

            // The popup is opened with the same message name, so its reply lands here. A new
            // course always forces a fetch, and the tabs are rebuilt to start on that course's
            // first batch.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesGetValueFromPopUp, (sender, arg) =>
            {
                CourseName.Text = arg.Text;

                IsWebserviceCall = true;
                UpdateTabNames(arg.Text, true);
            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesBatchwiseStudentListWebCall, (sender, jObj) =>
            {
                // Only codes 200 and 201 change the screen; any other code leaves the current list
                // shown.
                if ((int)jObj["code"] == 200)
                {
                    var dataArray = (JArray)jObj["student_data"];
                    UpdateStudentsListview(dataArray);
                }
                else if ((int)jObj["code"] == 201)
                {
                    ListviewContainer.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }

            });
        }

        private void UpdateCourseNamesAndTabNames()
        {
            CourseName.Text = model.Course_Name;
            UpdateTabNames(model.Course_Name, false);
        }

        /// <summary>
        /// The segment is emptied, and its selected item is set before its new Children are
        /// assigned.
        /// </summary>
        private async void UpdateTabNames(string courseName, bool isFromPopup)
        {
            if (this.segment.Children != null)
            {
                this.segment.Children.Clear();
            }

            BatchNamesList = new List<string>();

            // The match is an exact, case-sensitive Equals. If several groups share the course
            // name, their batch names are concatenated in list order.
            var data = CoursesBatchesList.Where(x => x.Course_Name != null && x.Course_Name.Equals(courseName)).ToList(); 

            for (int j = 0; j < data.Count(); j++)
            {
                foreach (var x in data[j])
                {
                    BatchNamesList.Add(x.Batch_Name);
                }
            }

            if (isFromPopup)
            {
                // Choosing a course in the popup always starts on that course's first batch; a
                // course with no batches selects no tab.
                segment.ItemSelected = BatchNamesList.Count > 0 ? BatchNamesList[0] : "";
            }
            else
            {
                // When the tabs are built from the constructor's group, the batch name that was
                // passed in is selected again.
                segment.ItemSelected = tempBatchName;
            }

            segment.Children = BatchNamesList;
        }
        private void WebServiceCall(string id)
        {
            // The id is appended to the path as a query fragment, for example id 7 gives
            // "/master/batchstudent&id=7". An unresolved batch sends an empty id. The reply is
            // published under MesBatchwiseStudentListWebCall.
            string urlParams = "&" +                        
                            "id=" + id;

            CallWebService service = new CallWebService();
            service.wsCallGet("/master/batchstudent" + urlParams, MesBatchwiseStudentListWebCall, true, true);
        }

        private void UpdateStudentsListview(JArray studentArray)
        {
            int count = 0;
            // The same collection instance is reused, so the ListView is always bound to
            // StudentList.
            StudentList.Clear();
            foreach (var x in studentArray)
            {
                SPStudentModel studentModel = new SPStudentModel();

                studentModel.userid = (String)x["userid"];
                studentModel.id = (String)x["id"];
                studentModel.first_name = (String)x["first_name"];
                studentModel.last_name = (String)x["last_name"];
                // A null last_name concatenates as empty, so "Asha" with no last name gives "Asha
                // " with a trailing space.
                studentModel.full_name = studentModel.first_name + " " + studentModel.last_name;
                studentModel.profile_photo = (String)x["profile_photo"];
                // item_index is the zero-based position in the reply, so the third student gets
                // "2".
                studentModel.item_index = count.ToString();
                StudentList.Add(studentModel);
                count++;
            }

            StudentListview.ItemsSource = StudentList;

            if(StudentList.Count == 0)
            {
                ListviewContainer.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
            else {
                ListviewContainer.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
        }

        private void StandardFilter_Tapped(object sender, EventArgs e)
        {
            ObservableCollection<SelectionFromListModel> data = new ObservableCollection<SelectionFromListModel>();


           // One popup entry is made per group that has a course name. Id is the running position,
           // and the entry matching the label is pre-selected.
           var result = CoursesBatchesList.Where(x => x.Course_Name != null);

            int count = 0;
           foreach(var item in result)
            {
                SelectionFromListModel model = new SelectionFromListModel();
                model.Id = count.ToString();

                if (CourseName.Text.Equals(item.Course_Name))
                {
                    model.IsSelected = true;
                }
                else
                {
                    model.IsSelected = false;
                }
                model.Text = item.Course_Name;
                data.Add(model);
                count++;
            }

            PopupNavigation.PushAsync(new StandardFilterPopupPage("GetValueFromPopUp", Constants.SelectCourse, data), true);
        }

        private void Handle_ValueChanged(object sender, EventArgs e)
        {
            // A repeated event for the same tab does not reset the flag, so it fetches only while
            // IsWebserviceCall is already true.
            if (currentSelectedItem != segment.ItemSelected)
            {
                currentSelectedItem = segment.ItemSelected;
                IsWebserviceCall = true;
            }

            var id = GetIdByBatchNameQuery();

            if (IsWebserviceCall)
            {
                WebServiceCall(id);
            }
            else
            {
                StudentListview.ItemsSource = null;
                StudentListview.ItemsSource = StudentList;
            }
        }

        private async Task waitForCodeToFinishAsync()
        {
            await Task.Delay(100);
        }

        private void StudentListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops the row from staying highlighted and lets the same row
            // be tapped again. The null check ignores the event that clearing raises.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private String GetIdByBatchNameQuery()
        {
            try
            {
                // Single throws unless exactly one group has the course name. SingleOrDefault
                // gives null when no batch has the selected name, and reading Id then throws; it
                // also throws on duplicate batch names.
                var result = CoursesBatchesList.Where(x => x.Course_Name != null && x.Course_Name.Equals(CourseName.Text)).Single().ToList().Where(y => y.Batch_Name.Equals(segment.ItemSelected)).SingleOrDefault();

                return result.Id;
            }
            catch(Exception e)
            {
                // Every failure above becomes an empty id rather than an exception.
                return "";
            }
        }

        private void ShowDialog()
        {
            // Empties the student list, then shows a "Data Not Found" alert.
            StudentList.Clear();
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "Data Not Found", "OK");
        }

        public void onSegmentSelect(string selected) { }

        private void SPStudentInfo_Tapped(object sender, EventArgs e)
        {
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // These removals pair with the subscriptions in OnAppearing, so handlers are not added
            // twice when the page reappears.
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesGetValueFromPopUp);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesBatchwiseStudentListWebCall);
        }

        private void StudentListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SPStudentModel model = (SPStudentModel)e.Item;
            // The tapped student's userid opens their profile page.
            Navigation.PushAsync(new SPProfileInfoPage(model.userid, 1));
        }
    }
}
