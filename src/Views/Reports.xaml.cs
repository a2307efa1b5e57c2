/*
 * Shows one exam's result for the signed-in student, overall and per subject. The constructor only
 * stores the exam id, timings and a flag, and no request is made until OnAppearing. Each time the
 * page appears, it copies the flag to OEForStudentPage, sends the result request and subscribes to
 * the reply message. On code 200 the reply handler fills exam_data and the labels, rebuilds
 * _SubjectList and shows the panels; on code 201 it alerts and leaves the page. OnDisappearing
 * removes the subscription, and tapping a subject's solution frame opens a review page for that
 * subject.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Models;
using Newtonsoft.Json.Linq;
using Velvetec.WebServices;
using Velvetec.Helpers;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Reports : ContentPage
    {
        /// <summary>
        /// Key used both as the message name handed to wsCallGet and as the MessagingCenter
        /// subscription key, so the reply only reaches the handler while the two match.
        /// </summary>
        readonly string MesExamsResultWebCall = "ExamsresultWebCall";

        string ExamId;

        string ExamTimings;

        /// <summary>
        /// Also the page's BindingContext; the handler fills its fields and additionally writes the
        /// same text straight into the named labels.
        /// </summary>
        public Exam exam_data;

        private bool IsWebServiceCall;

        /// <summary>
        /// Row positions here equal each item's index field, which SolutionButton_Tapped relies on
        /// to look up the tapped subject.
        /// </summary>
        private ObservableCollection<SubjectList> _SubjectList;

        /// <summary>
        /// Stores arguments only; nothing is fetched here, so a page that never appears never calls
        /// the service.
        /// </summary>
        public Reports(string examId, string timings, bool iswebservicecall)
        {
            InitializeComponent();
            ExamId = examId;
            exam_data = new Exam();
            _SubjectList = new ObservableCollection<SubjectList>();
            BindingContext = exam_data;
            ExamTimings = timings;
            IsWebServiceCall = iswebservicecall;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Utility.SetMasterDetailsGesture(false);

            // Copies this page's flag into a static on OEForStudentPage on every appearance, so
            // the last page to appear decides its value.
            OEForStudentPage.IsWebServiceCall = IsWebServiceCall;

            // The request goes out before the Subscribe call below; the handler sees the reply
            // only if it is sent after this method has registered the subscription.
            requestForWebdervices();

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamsResultWebCall, (s, jObj) =>
            {
                // Only codes 200 and 201 are handled; any other code leaves the page unchanged
                // with its panels hidden.
                if ((int)jObj["code"] == 200)
                {
                    try
                    {
                        JObject responseType = (JObject)jObj["result"];

                        string studentCount = (string)responseType["student_count"];

                        string rank = (string)responseType["rank"];

                        JObject examResult = (JObject)responseType["exam"];

                        // Rank and count are joined as text, e.g. rank "3" and student_count "40"
                        // show as "3 / 40".
                        lblExamRank.Text = rank + " / " + studentCount;

                        string dateOfExamString = (string)examResult["examDate"];

                        exam_data.examDate = Utility.getDateForExam(dateOfExamString);

                        lblExamDate.Text = exam_data.examDate;

                        string durationString = (string)examResult["exam_duration"];

                        // Invariant culture makes a value such as "90.5" parse the same whatever
                        // the device's decimal separator is.
                        exam_data.exam_duration = Utility.getTimeForExam(double.Parse(durationString, CultureInfo.InvariantCulture));

                        lblExamDuration.Text = exam_data.exam_duration;

                        string timeTaken_result = (string)examResult["time_taken"];

                        exam_data.time_taken = timeTaken_result;

                        lblTimeTaken.Text = exam_data.time_taken;

                        string correct_result = (string)examResult["correct_count"];

                        exam_data.correct_count = "Correct " + correct_result;

                        lblCorrectCount.Text = exam_data.correct_count;

                        string incorrect_result = (string)examResult["incorrect_count"];

                        exam_data.incorrect_count = "Incorrect " + incorrect_result;

                        lblIncorrectCount.Text = exam_data.incorrect_count;

                        string unattempted_result = (string)examResult["unattempetd"];

                        exam_data.unattempetd = "Unattempted " + unattempted_result;

                        lblunattempetd.Text = exam_data.unattempetd;

                        string totalMark_result = (string)examResult["totalMarks"];

                        exam_data.totalMarks = totalMark_result;

                        lblTotalMarks.Text = exam_data.totalMarks;

                        string getMarks_result = (string)examResult["get_marks"];

                        // A missing or empty get_marks shows "0.00" rather than a blank label.
                        if (!string.IsNullOrEmpty(getMarks_result))
                        {
                            exam_data.get_marks = getMarks_result;

                            lblGetMarks.Text = exam_data.get_marks;
                        }
                        else
                        {
                            exam_data.get_marks = "0.00";

                            lblGetMarks.Text = exam_data.get_marks;
                        }

                        string positiveMark_result = (string)examResult["positive_marks"];

                        exam_data.positive_marks = Utility.getTwoValueAfterdot(positiveMark_result);

                        lblpositiveValue.Text = exam_data.positive_marks;

                        string negativeMark_result = (string)examResult["negativeMarks"];

                        exam_data.negativeMarks = Utility.getTwoValueAfterdot(negativeMark_result);

                        lblnegativeValue.Text = exam_data.negativeMarks;

                        string accuracy_result = (string)examResult["accuracy"];

                        exam_data.accuracy = Utility.getTwoValueAfterdot(accuracy_result);

                        lblAccuracy.Text = exam_data.accuracy;

                        string avgTime_result = (string)examResult["avg_time_ques_sec"];

                        // When avg_time_ques_sec is empty only the label is set to "00:00:00";
                        // exam_data.avg_time_ques_sec keeps its earlier value.
                        if (!string.IsNullOrEmpty(avgTime_result))
                        {
                            exam_data.avg_time_ques_sec = Utility.getSecondtohhhmmss(double.Parse(avgTime_result, CultureInfo.InvariantCulture));

                            lblAvgTimeSecond.Text = exam_data.avg_time_ques_sec;
                        }
                        else
                        {
                            lblAvgTimeSecond.Text = "00:00:00";
                        }

                        string percentage_result = (string)examResult["percentage"];

                        if (!string.IsNullOrEmpty(percentage_result))
                        {
                            exam_data.percentage = Utility.getTwoValueAfterdotForPercentage(double.Parse(percentage_result, CultureInfo.InvariantCulture));

                            lblPercentage.Text = exam_data.percentage;

                        }
                        else
                        {

                            // The exam-level fallback has a space before the percent sign; the
                            // per-subject fallback further down does not.
                            exam_data.percentage = "0.00 %";

                            lblPercentage.Text = exam_data.percentage;
                        }



                        // Defaults to true when the response has no solution_flag key, so
                        // solutions stay available unless the server turns them off.
                        var SolutionFlag = true;

                        if (examResult.ContainsKey("solution_flag"))
                        {
                            SolutionFlag = (bool)examResult["solution_flag"];
                            exam_data.solution_flag = SolutionFlag;
                        }
                        else
                        {

                            exam_data.solution_flag = SolutionFlag;
                        }




                        // The list is cleared before the loop, so appearing again replaces the
                        // rows instead of appending duplicates.
                        JArray subjectList = (JArray)responseType["subjects"];

                        _SubjectList.Clear();

                        // The loop counter i becomes both the row's position and its index field,
                        // keeping the two equal for the tap handler.
                        for (int i = 0; i < subjectList.Count; i++)
                        {
                            JObject subject = (JObject)subjectList[i];

                            SubjectList subjects = new SubjectList();

                            subjects.pm_subject = (string)subject["pm_subject"];

                            subjects.subjectName = (string)subject["subjectName"];

                            // Counts get the same "Correct", "Incorrect" and "Unattempted"
                            // prefixes as the exam-level labels, e.g. "Correct 7".
                            subjects.correct_count = "Correct " + (string)subject["correct_count"];

                            subjects.incorrect_count = "Incorrect " + (string)subject["incorrect_count"];

                            subjects.unattempetd = "Unattempted " + (string)subject["unattempetd"];

                            subjects.totalMarks = (string)subject["totalMarks"];

                            string val_getmarks = (string)subject["get_marks"];

                            subjects.get_marks = Utility.getTwoValueAfterdot(val_getmarks);

                            string val_positiveMark = (string)subject["positive_marks"];

                            subjects.positive_marks = Utility.getTwoValueAfterdot(val_positiveMark);

                            string val_negativeMark = (string)subject["negativeMarks"];

                            subjects.negativeMarks = Utility.getTwoValueAfterdot(val_negativeMark);

                            string val_accuracy = (string)subject["accuracy"];

                            subjects.accuracy = Utility.getTwoValueAfterdot(val_accuracy);

                            string avgSecondtMinute = (string)subject["avg_time_ques_sec"];

                            // Empty or missing average time becomes "00:00:00"; otherwise the
                            // seconds are parsed with invariant culture before formatting.
                            if (!string.IsNullOrEmpty(avgSecondtMinute))
                            {
                                subjects.avg_time_ques_sec = Utility.getSecondtohhhmmss(double.Parse(avgSecondtMinute, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                subjects.avg_time_ques_sec = "00:00:00";
                            }



                            string percentage_value = (string)subject["percentage"];

                            if (!string.IsNullOrEmpty(percentage_value))
                            {
                                subjects.percentage = Utility.getTwoValueAfterdotForPercentage(double.Parse(percentage_value, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                subjects.percentage = "0.00%";
                            }


                            string time_takenSubject = (string)subject["time_taken"];

                            // An empty time_taken for a subject shows "00:00:00", unlike the
                            // exam-level time_taken, which is copied as is.
                            if (!string.IsNullOrEmpty(time_takenSubject))
                            {
                                subjects.time_taken = time_takenSubject;
                            }
                            else
                            {
                                subjects.time_taken = "00:00:00";
                            }




                            // Every subject takes the exam-level solution flag rather than one of
                            // its own.
                            subjects.solution_flag = exam_data.solution_flag;

                            subjects.index = i;

                            _SubjectList.Add(subjects);
                        }

                        // Panels become visible only after every field and subject has been read;
                        // an exception earlier in the block jumps to the catch and leaves them
                        // hidden.
                        stkFirst.IsVisible = true;

                        gridSecond.IsVisible = true;

                        // The collection is assigned after it is filled; because it is observable,
                        // later Clear and Add calls also reach the list view.
                        subjectDatasListview.ItemsSource = _SubjectList;
                    }
                    catch (Exception e)
                    {

                    }

                }
                else if ((int)jObj["code"] == 201)
                {
                    ShowDialogAsync();
                }
            }, null);
        }

        /// <summary>
        /// async void, so OnAppearing does not wait for it; the page is popped only after the user
        /// dismisses the alert.
        /// </summary>
        async void ShowDialogAsync()
        {
            await DisplayAlert(Constants.project_name, "Student was absent in exam", Constants.okTitle);
            await Navigation.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the Subscribe in OnAppearing so each appearance holds one subscription
            // and replies arriving after the page has left no longer update it.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesExamsResultWebCall);
        }

        void requestForWebdervices()
        {
            // Query text is appended straight to the path, e.g. ExamId "12" and stored id "5" give
            // "/Onlineexam/examresult&exam_id=12&user_id=5".
            string mode = "&exam_id=" + ExamId;

            string user_Id = "";

            // Without a stored "id" property the user_id part is left out and only exam_id is
            // sent.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("id"))
            {
                string id_previs = SharedPref.LoadApplicationProperty<string>("id");
                user_Id = "&user_id=" + id_previs;
            }

            string url_value = mode + user_Id;

            CallWebService web = new CallWebService();

            web.wsCallGet("/Onlineexam/examresult" + url_value, MesExamsResultWebCall, true, true);


        }

        void SolutionButton_Tapped(object sender, EventArgs e)
        {
            // ClassId is expected to hold the subject's row index as text; int.Parse throws if it
            // is not a number, and indexing throws if it is out of range.
            var item = (sender as Frame).ClassId;

            var selectedSubjectList = _SubjectList[int.Parse(item)];

            // This check catches only a null entry, not a bad index, which has already thrown on
            // the line above.
            if (selectedSubjectList != null)
            {
                // Opens the review for one subject, passing the exam id and timings along with
                // that subject's pm_subject and name.
                Navigation.PushAsync(new OEReviewPage(ExamId, ExamTimings, selectedSubjectList.pm_subject, selectedSubjectList.subjectName));
            }
        }

        /// <summary>
        /// Setting SelectedItem to null raises this event again with a null item, which the check
        /// below skips, so there is no loop.
        /// </summary>
        private void subjectDatasListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Remove the highlight
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null; // de-select the row
            }
        }

    }
}
