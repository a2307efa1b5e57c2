/*
 * Shows a batch's students for a chosen date, lets the user mark each one present or absent, and
 * sends the absent students back to the server. Loading and saving go through CallWebService. Its
 * JSON replies come back as MessagingCenter messages, which OnAppearing subscribes to and
 * OnDisappearing unsubscribes from. The reply's code field picks what happens: 200 fills the list
 * or confirms the save, and 201 or 202 report no data or failure. _studentList holds the shared
 * state: UpdateListview rebuilds it, the tap handlers toggle entries by index, and
 * updateTotalCount refreshes the present and absent labels after every change.
 */
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Velvetec.WebServices.RequestParameter;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakeAttendancePage : ContentPage
    {

        /// <summary>
        /// Rows in the order the server returned them; each row's ItemIndex is its position here,
        /// which the tap handlers parse to index back into this list.
        /// </summary>
        ObservableCollection<TakeAttendanceModel> _studentList;
        /// <summary>
        /// Rebuilt by updateTotalCount with only the present students; its count feeds the present
        /// label.
        /// </summary>
        ObservableCollection<TakeAttendanceModel> _tempList;
        ObservableCollection<TakeAttendanceModel> _MyTempList;
        string batchId;
        string batchName;
        string courseName;
        /// <summary>
        /// When false, OnAppearing rebinds the existing _studentList instead of reloading; it is
        /// reset to true on every appearance, so a false value affects only the next appearance.
        /// </summary>
        public static bool IsWebServiceCall = true;
        string dateSelectedFromCalendar;

        /// <summary>
        /// These names must match those passed to wsCallPost, Subscribe and Unsubscribe, or replies
        /// reach no handler.
        /// </summary>
        private readonly string MesStudentIsPresent = "StudentIsPresent";
        private readonly string MesStudentListForAttendanceWebCall = "StudentListForAttendanceWebCall";
        private readonly string MesUpdateAttendanceWebCall = "UpdateAttendanceWebCall";

        public TakeAttendancePage(string batchid, string batchName, string CourseName)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            batchId = batchid;
            lblCourseName.Text = CourseName + ", " + batchName;
            // Stored as year-month-day text, the form both web calls send; the date picker handler
            // overwrites it.
            dateSelectedFromCalendar = string.Format("{0:yyyy-MM-dd}", DateTime.Today);
            lblDate.Text = "Today";
            _studentList = new ObservableCollection<TakeAttendanceModel>();
            _tempList = new ObservableCollection<TakeAttendanceModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Utility.SetMasterDetailsGesture(false);
            // AttendanceSavedAsync sets this flag back to true after a successful save.
            AttendancePage.IsWebServiceCall = false;
            if (IsWebServiceCall)
            {
                WebServiceCalling(1, null);
            }
            else
            {
                // Clearing the source first forces the ListView to rebind even though the same
                // collection is assigned again.
                TakeMyAttendanceListview.ItemsSource = null;
                TakeMyAttendanceListview.ItemsSource = _studentList;
            }

            IsWebServiceCall = true;

            // List reply: 200 rebuilds the rows from data, 201 switches to the empty-state view,
            // 202 shows an alert, and any other code is ignored.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesStudentListForAttendanceWebCall, (sender, jObj) =>
            {
                if (jObj.HasValues)
                {
                    if ((int)jObj["code"] == 200)
                    {
                        JArray dataArray = (JArray)jObj["data"];
                        UpdateListview(dataArray);
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        ShowDialogDataNotFound();
                    }
                    else if ((int)jObj["code"] == 202)
                    {
                        ShowDialogRequestFailed();
                    }
                }
            });
            // Toggles a row when a message sent under this page's type carries its index, the same
            // as tapping it.
            MessagingCenter.Subscribe<TakeAttendancePage, int>(this, MesStudentIsPresent, (sender, arg) =>
            {
                int index = arg;
                _studentList[index].IsPresent = !_studentList[index].IsPresent;
                updateTotalCount();
            });
            // Save reply: 200 confirms and leaves the page, while 201 and 202 both show the
            // failure alert.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUpdateAttendanceWebCall, (sender, jObj) =>
            {
                if (jObj.HasValues)
                {
                    if ((int)jObj["code"] == 200)
                    {
                        AttendanceSavedAsync();
                    }
                    else if ((int)jObj["code"] == 201 || (int)jObj["code"] == 202)
                    {
                        UpdateAttendanceFailedAsync();
                    }
                }
            });
        }

        void ShowDialogDataNotFound()
        {
            mainContainer.IsVisible = false;
            noRecordsContainer.IsVisible = true;
        }

        void ShowDialogRequestFailed()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "Request Failed", "OK");
        }

        void UpdateListview(JArray dataArray)
        {
            // An empty array only hides the main container; the old rows stay in _studentList and
            // the no-records view is not shown.
            if (dataArray.Count != 0)
            {
                _studentList.Clear();
                mainContainer.IsVisible = true;
                noRecordsContainer.IsVisible = false;
                for (int i = 0; i < dataArray.Count; i++)
                {
                    TakeAttendanceModel student = new TakeAttendanceModel();
                    JObject jobject = (JObject)dataArray[i];

                    student.User_Id = (string)jobject["user_id"];
                    student.Student_Id = (string)jobject["student_id"];
                    student.Student_Name = (string)jobject["name"];
                    student.Student_ImageURL = (string)jobject["url"];
                    student.Student_status = (string)jobject["status"];
                    // Status arrives as text; only the exact string "true" marks present, and any
                    // other value, including null, marks absent.
                    if (student.Student_status == "true")
                    {
                        student.IsPresent = true;
                    }
                    else
                    {
                        student.IsPresent = false;
                    }
                    // Stored as text, e.g. the third row gets "2", and parsed back to an int by
                    // the tap handlers.
                    student.ItemIndex = i.ToString();
                    _studentList.Add(student);
                }
                TakeMyAttendanceListview.ItemsSource = _studentList;
                updateTotalCount();
            }
            else
            {
                mainContainer.IsVisible = false;
            }
        }

        private void TakeMyAttendanceListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // e.Item is a row of _studentList, so its ItemIndex points at itself.
            int index = Int32.Parse(((TakeAttendanceModel)e.Item).ItemIndex);
            _studentList[index].IsPresent = !_studentList[index].IsPresent;
            updateTotalCount();
        }

        async Task AttendanceSavedAsync()
        {
            // The alert is awaited, so the flag is set and the page popped only after the user
            // dismisses it.
            await DisplayAlert(Constants.project_name, "Attendance Saved Successfully", "OK");
            AttendancePage.IsWebServiceCall = true;
            Navigation.PopAsync();
        }

        async Task UpdateAttendanceFailedAsync()
        {
            // Both buttons just close the alert; the page stays open so the user can retry.
            await DisplayAlert("Fail", "Failed to Update Attendance", "OK", "Cancel");
        }

        /// <summary>
        /// 1 loads the roster for batchId and the current date, and 2 posts the given array for the
        /// same batch and date; any other number does nothing.
        /// </summary>
        void WebServiceCalling(int serviceNumber, JArray arrPresentStudents)
        {
            switch (serviceNumber)
            {
                case 1:
                    CallWebService csStudentAttendanceListDates = new CallWebService();
                    csStudentAttendanceListDates.wsCallPost(StudentListFromBatchId(batchId, dateSelectedFromCalendar),
                        "/attendence/Student_attendance_list", MesStudentListForAttendanceWebCall, true, true);
                    break;
                case 2:
                    CallWebService csUpdateAttendance = new CallWebService();
                    csUpdateAttendance.wsCallPost(UpdateStudentAttendance(batchId, dateSelectedFromCalendar, arrPresentStudents),
                        "/attendence/UpdateAttendance", MesUpdateAttendanceWebCall, true, true);
                    break;
            }
        }

        private void updateTotalCount()
        {
            int TotalStudents = _studentList.Count;

            var _tempList1 = _studentList.Where(x => x.IsPresent);
            _tempList = new ObservableCollection<TakeAttendanceModel>(_tempList1);
            var PresentStudents = _tempList.Count;
            this.PresentStudents.Text = PresentStudents.ToString();

            // Absent is derived rather than counted, e.g. 30 rows with 24 present gives 6 absent.
            var AbsentStudents = TotalStudents - PresentStudents;
            this.AbsentStudents.Text = AbsentStudents.ToString();
        }

        private void SaveAttendance_Clicked(object sender, EventArgs e)
        {
            _tempList = new ObservableCollection<TakeAttendanceModel>();
            // Only rows not marked present are collected, e.g. two unticked rows give a
            // two-element array of their Student_Id values.
            var _tempList1 = _studentList.Where(x => !x.IsPresent);
            List<TakeAttendanceModel> absentStudents = new List<TakeAttendanceModel>(_tempList1);

            JArray absentStudentIds = new JArray();
            foreach (TakeAttendanceModel student in absentStudents)
            {
                absentStudentIds.Add(student.Student_Id);
            }
            WebServiceCalling(2, absentStudentIds);
        }

        private void AttendanceCheck_Tapped(object sender, EventArgs e)
        {
            // The tapped image's ClassId is parsed as the row's index in _studentList, so it must
            // hold a valid index as text.
            int index = Int32.Parse(((CachedImage)sender).ClassId);
            _studentList[index].IsPresent = !_studentList[index].IsPresent;
            updateTotalCount();
        }

        private void AttendanceInfo_Tapped(object sender, EventArgs e)
        {
            int index = Int32.Parse(((CachedImage)sender).ClassId);
            string userId = _studentList[index].User_Id;
            // Opens the profile of this row's student by User_Id, passing 2 as the second
            // argument.
            Navigation.PushAsync(new SPProfileInfoPage(userId, 2));
        }

        private void DatePicker_Clicked(object sender, EventArgs e)
        {
            // Caps the picker at today's date at midnight, so no future date can be chosen.
            datePicker.MaximumDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            datePicker.Focus();
        }

        private void datePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            DateTime dateSelectedByUser = datePicker.Date;
            // Today and the picked date are compared as day-month-year strings to choose the
            // label, while the stored value keeps the year-month-day form.
            DateTime date2 = DateTime.Now.ToLocalTime();
            var today = date2.ToString("dd-MM-yyyy");
            string d = string.Format("{0:yyyy-MM-dd}", dateSelectedByUser);
            dateSelectedFromCalendar = d;
            if (today == string.Format("{0:dd-MM-yyyy}", dateSelectedByUser))
            {
                lblDate.Text = "Today";
            }
            else
            {
                lblDate.Text = dateSelectedByUser.ToString("dd MMM, yyyy");
            }
            // Reloads the roster for the new date, replacing the rows and any unsaved toggles.
            WebServiceCalling(1, null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing here matters because OnAppearing subscribes again on every appearance,
            // which would otherwise run each handler more than once.
            MessagingCenter.Unsubscribe<TakeAttendancePage, int>(this, MesStudentIsPresent);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesStudentListForAttendanceWebCall);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesUpdateAttendanceWebCall);
        }

        private void TakeMyAttendanceListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection fires this event again with null, which the check skips, so
            // rows never stay highlighted.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private void datePicker_Unfocused(object sender, FocusEventArgs e)
        {
        }

    }
}
