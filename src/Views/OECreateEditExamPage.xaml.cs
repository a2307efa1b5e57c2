/*
 * Drives the create and edit forms through MessagingCenter. For a new exam the choices cascade:
 * the course reply fills the course list, and picking a course fills its batches from the stored
 * reply and fetches its subjects. Picking a subject fetches its papers. Each choice comes back
 * from a popup under its own message and clears the choices below it. Save checks the form in a
 * fixed order, then posts to createexam or editexam, and the reply alert closes the page on
 * success. All subscriptions are made in OnAppearing and removed in OnDisappearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// The teacher's online exam form (opened from OEForTeacherPage). A new exam is a saved paper
    /// of a course set for one or more of its batches; editing (a drafted exam) changes only its
    /// date, times, duration and negative marking. Save Draft keeps it unpublished, Publish shows
    /// it to the batches' students.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OECreateEditExamPage : ContentPage
    {
        /// <summary>
        /// The first four names carry CallWebService replies; the last four carry selections from
        /// the popups.
        /// </summary>
        readonly string MesCourseBatchList = "CreateExamCourseBatchList";
        readonly string MesSubjectList = "CreateExamSubjectList";
        readonly string MesPaperList = "CreateExamPaperList";
        readonly string MesSaveExam = "CreateExamSave";
        readonly string MesCourseSelection = "CreateExamCourseSelection";
        readonly string MesBatchSelection = "CreateExamBatchSelection";
        readonly string MesSubjectSelection = "CreateExamSubjectSelection";
        readonly string MesPaperSelection = "CreateExamPaperSelection";

        readonly bool IsEdit;
        /// <summary>
        /// Read only when IsEdit is true: by the constructor to fill the form and by Save for
        /// exam.id.
        /// </summary>
        readonly OnlineExamModel exam;
        /// <summary>
        /// Keeps the whole course reply, so a chosen course finds its batches without another call.
        /// </summary>
        JArray courseData = new JArray();
        ObservableCollection<SelectionFromListModel> courseList = new ObservableCollection<SelectionFromListModel>();
        ObservableCollection<SelectionFromListModel> batchList = new ObservableCollection<SelectionFromListModel>();
        ObservableCollection<SelectionFromListModel> subjectList = new ObservableCollection<SelectionFromListModel>();
        ObservableCollection<SelectionFromListModel> paperList = new ObservableCollection<SelectionFromListModel>();
        /// <summary>
        /// Each stays null until chosen; choosing a course clears subject and paper, and choosing a
        /// subject clears paper.
        /// </summary>
        SelectionFromListModel course, subject, paper;

        public OECreateEditExamPage(bool isEdit, OnlineExamModel onlineExamModel)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            IsEdit = isEdit;
            exam = onlineExamModel;
            // Editing keeps the exam's course, batches and paper (EditExam does not send them).
            PaperContainer.IsVisible = !isEdit;
            if (isEdit)
            {
                lblExamTitle.Text = exam.ExamTitle;
                // If the text does not parse as "dd MMM, yyyy", the picker keeps its default date.
                if (DateTime.TryParseExact(exam.examDate, "dd MMM, yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    dpExamDate.Date = date;
                // Turns the list's "02:30 PM" form into "14:30", the HH:mm form that Save's
                // TimeSpan parse accepts.
                txtStartTime.Text = ClockTime(exam.startTime);
                txtEndTime.Text = ClockTime(exam.endTime);
                txtDuration.Text = exam.exam_duration;
                txtNegativeMarks.Text = exam.negative_marks;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesCourseBatchList, (s, jObj) =>
            {
                // Only a 200 reply replaces the stored courses; any other code leaves the earlier
                // list as it was.
                if ((int)jObj["code"] == 200)
                {
                    courseData = (JArray)jObj["course_data"];
                    courseList.Clear();
                    foreach (JObject c in courseData)
                        courseList.Add(new SelectionFromListModel { Id = (string)c["id"], Text = (string)c["course_name"] });
                }
            });
            // Subjects take their text from "name" and papers from "title".
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesSubjectList, (s, jObj) => Fill(subjectList, jObj, "name"));
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesPaperList, (s, jObj) => Fill(paperList, jObj, "title"));
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesSaveExam, async (s, jObj) =>
            {
                // The server's result text is shown whatever the code; only a 200 closes the page,
                // so a failure keeps what was entered.
                await DisplayAlert(Constants.project_name, (string)jObj["result"], Constants.okTitle);
                // Back on OEForTeacherPage the list is fetched again (this page leaves IsWebServiceCall set).
                if ((int)jObj["code"] == 200)
                    await Navigation.PopAsync();
            });
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesCourseSelection, (s, arg) =>
            {
                course = arg;
                lblCourse.Text = arg.Text;
                subject = paper = null;
                lblSubject.Text = Constants.SelectSubject;
                lblPaper.Text = "Select Paper";
                lblBatches.Text = "Select Batch";
                batchList.Clear();
                // arg.Id must be one of courseData's ids, or First throws; it holds because
                // courseList is built from courseData.
                var batches = (JArray)courseData.First(c => (string)c["id"] == arg.Id)["batch"];
                foreach (JObject b in batches)
                    batchList.Add(new SelectionFromListModel { Id = (string)b["id"], Text = (string)b["batch_name"] });
                new CallWebService().wsCallGet("/papergenerator/Getsubjects&course_id=" + course.Id, MesSubjectList, true, true);
            });
            // Only the label changes here; Save reads each batchList item's IsSelected, not this
            // list.
            MessagingCenter.Subscribe<MultipleBatchSelectionPopupPage, List<SelectionFromListModel>>(this, MesBatchSelection, (s, selected) =>
            {
                lblBatches.Text = selected.Count == 0 ? "Select Batch" : string.Join(", ", selected.Select(b => b.Text));
            });
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection, (s, arg) =>
            {
                subject = arg;
                lblSubject.Text = arg.Text;
                paper = null;
                lblPaper.Text = "Select Paper";
                // course is set here, because subjectList only fills after a course is chosen.
                new CallWebService().wsCallGet("/papergenerator/Paperlist&subject_id=" + subject.Id + "&course_id=" + course.Id, MesPaperList, true, true);
            });
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesPaperSelection, (s, arg) =>
            {
                paper = arg;
                lblPaper.Text = arg.Text;
            });
            // Fetched only for a new exam and only while the course list is empty, so later
            // appearances reuse it.
            if (!IsEdit && courseList.Count == 0)
                new CallWebService().wsCallGet("/master/courseBatchList", MesCourseBatchList, true, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The sender types must match the ones used when subscribing, or the subscriptions
            // would stay.
            foreach (var mes in new[] { MesCourseBatchList, MesSubjectList, MesPaperList, MesSaveExam })
                MessagingCenter.Unsubscribe<CallWebService, JObject>(this, mes);
            foreach (var mes in new[] { MesCourseSelection, MesSubjectSelection, MesPaperSelection })
                MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, mes);
            MessagingCenter.Unsubscribe<MultipleBatchSelectionPopupPage, List<SelectionFromListModel>>(this, MesBatchSelection);
        }

        /// <summary>Fills a dropdown's list from a {"code":200,"result":[{"id":..,textKey:..}]} reply; other codes leave it empty.</summary>
        static void Fill(ObservableCollection<SelectionFromListModel> list, JObject jObj, string textKey)
        {
            // Cleared first, so a failed reply leaves the dropdown empty rather than stale.
            list.Clear();
            if ((int)jObj["code"] == 200)
                foreach (JObject item in (JArray)jObj["result"])
                    list.Add(new SelectionFromListModel { Id = (string)item["id"], Text = (string)item[textKey] });
        }

        /// <summary>"02:30 PM" (as the exam list shows it) → "14:30".</summary>
        static string ClockTime(string time) =>
            DateTime.TryParseExact(time ?? "", "hh:mm tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? t.ToString("HH:mm") : time;

        /// <summary>
        /// The popup receives the message name and the list; the choice comes back through the
        /// MesCourseSelection subscription.
        /// </summary>
        void Course_Tapped(object sender, EventArgs e) =>
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesCourseSelection, Constants.SelectCourse, courseList), true);

        void Batches_Tapped(object sender, EventArgs e) =>
            PopupNavigation.PushAsync(new MultipleBatchSelectionPopupPage(MesBatchSelection, "Select Batch", batchList), true);

        void Subject_Tapped(object sender, EventArgs e) =>
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelection, Constants.SelectSubject, subjectList), true);

        void Paper_Tapped(object sender, EventArgs e) =>
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesPaperSelection, "Select Paper", paperList), true);

        /// <summary>
        /// "0" saves the exam as a draft and "1" publishes it; the value is passed to the request
        /// unchanged.
        /// </summary>
        void SaveDraft_Clicked(object sender, EventArgs e) => Save("0");

        void Publish_Clicked(object sender, EventArgs e) => Save("1");

        async void Save(string isPublish)
        {
            // int.Parse expects numeric batch ids and throws on any other text.
            var batches = batchList.Where(b => b.IsSelected).Select(b => int.Parse(b.Id)).ToList();
            // The invariant TimeSpan parse accepts "14:30" but not "2:30 PM", so times must be in
            // HH:mm.
            bool start = TimeSpan.TryParse(txtStartTime.Text, CultureInfo.InvariantCulture, out var startTime);
            bool end = TimeSpan.TryParse(txtEndTime.Text, CultureInfo.InvariantCulture, out var endTime);
            // The checks run in order and the first failure is the one shown; the four selection
            // checks apply only to a new exam. For example, start 10:00 and end 09:30 fails at
            // endTime <= startTime. A duration of "0" or "45.5" fails the positive-integer check.
            string error = !IsEdit && course == null ? Constants.ErrSelectStandard
                : !IsEdit && batches.Count == 0 ? "Please select the batch."
                : !IsEdit && subject == null ? Constants.ErrSelectSubject
                : !IsEdit && paper == null ? "Please select the paper."
                : !start || !end || endTime <= startTime ? "Please enter a start time before the end time (HH:mm)."
                : !int.TryParse(txtDuration.Text, out var minutes) || minutes <= 0 ? Constants.ErrTimeduration : null;
            if (error != null)
            {
                await DisplayAlert(Constants.project_name, error, Constants.okTitle);
                return;
            }
            // The same day is sent as both the start and the end date.
            string date = dpExamDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            // For a TimeSpan, hh is the hours part, so 14:30 becomes "14:30:00".
            string from = startTime.ToString(@"hh\:mm\:ss"), to = endTime.ToString(@"hh\:mm\:ss");
            // A blank negative-marks field is sent as "0".
            string negative = string.IsNullOrWhiteSpace(txtNegativeMarks.Text) ? "0" : txtNegativeMarks.Text.Trim();
            // An edit sends the exam id with the date, times, flag, duration and negative marks,
            // but no course, batches or paper.
            var content = IsEdit
                ? RequestParameter.EditExam(exam.id, date, date, from, to, isPublish, txtDuration.Text.Trim(), negative)
                : RequestParameter.CreateNewExam(course.Id, batches, paper.Id, date, date, from, to, isPublish, txtDuration.Text.Trim(), negative);
            // The path follows IsEdit, and either reply arrives under MesSaveExam.
            new CallWebService().wsCallPost(content, IsEdit ? "/Onlineexam/editexam" : "/Onlineexam/createexam", MesSaveExam, true, true);
        }
    }
}
