/*
 * Shows one online exam's results for one batch, fetched when the page appears. WebServiceCall
 * sends a GET request with the batch and exam ids, and the response comes back through
 * MessagingCenter under the MesExamResultListWebCall key. OnAppearing subscribes to that key and
 * OnDisappearing unsubscribes, so the handler is live only while the page is shown. On code 200,
 * setAllData turns the JSON into row models, binds them to the list, and fills the attendance
 * count at the bottom.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEExamResultPage : ContentPage
    {
        ObservableCollection<OEExamResultModel> _studentList;
        OnlineExamModel Model;
        public static bool IsWebServiceCall = true;

        /// <summary>
        /// Message key shared by the request in WebServiceCall and the subscription in OnAppearing;
        /// the two must match or the response is never handled.
        /// </summary>
        readonly string MesExamResultListWebCall = "ExamResultListWebCall";

        public OEExamResultPage(OnlineExamModel model)
        {
            InitializeComponent();
            _studentList = new ObservableCollection<OEExamResultModel>();
            Model = model;
            // Subjects are joined with commas before the batch, so ["Math","Physics"] with batch
            // "A" shows "Math,Physics - A".
            lblSubjectName.Text = String.Join(",", model.paper_subject) + " - " + model.batch;
            lblPaperName.Text = model.paper_name;
            lblExamTime.Text = model.examDate;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OEForTeacherPage.IsWebServiceCall = false;
            WebServiceCall();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamResultListWebCall, (sender, jObj) =>
                {
                    // Code 200 carries result rows, and code 201 only swaps the list for the
                    // empty-state view; any other code leaves the page as it was.
                    if ((int)jObj["code"] == 200)
                    {
                        setAllData(jObj);
                    }else if ((int)jObj["code"] == 201)
                    {
                        StudentsListview.IsVisible = false;
                        noRecordsContainer.IsVisible = true;
                    }
                });
        }

        void setAllData(JObject jObj)
        {
            _studentList.Clear();
            JsonSerializerSettings jss = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };
            OEExamResultModel.OEExamResultRootObject obj = JsonConvert.DeserializeObject<OEExamResultModel.OEExamResultRootObject>(jObj.ToString(), jss);
            // The deserialized collection replaces the field, so the Clear above acts on the
            // previous collection and the list is then rebound to this new one.
            this._studentList = obj.result;
            foreach (var item in this._studentList)
            {
                // Absent is any nonzero value, and absent rows show " - " in place of obtained
                // marks.
                if (item.absent == 0)
                {
                    item.name = item.first_name + " " + item.last_name;
                    item.percentWithSign = item.percent.ToString() + "%";
                    item.IsStudentAbsent = false;
                }
                else
                {
                    item.name = item.first_name + " " + item.last_name;
                    item.percentWithSign = item.percent.ToString() + "%";
                    item.obtMarks = " - ";
                    item.IsStudentAbsent = true;
                }
            }
            this.StudentsListview.ItemsSource = this._studentList;
            SetDataAtBottomView();
            // The bottom summary is hidden along with the list when the result array is empty.
            if (_studentList.Count == 0)
            {
                StudentsListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
                BottomLayout.IsVisible = false;
            }
            else
            {
                StudentsListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
                BottomLayout.IsVisible = true;
            }
        }

        void SetDataAtBottomView()
        {
            // Counts rows not marked absent; with 5 results of which 2 are absent the label reads
            // "3 Attendant Exam".
            List<OEExamResultModel> absentList = _studentList.Where(x => x.IsStudentAbsent == false).ToList();
            lblAttendantExam.Text = absentList.Count.ToString() + " Attendant Exam";
        }

        void WebServiceCall()
        {
            // The ids are appended directly after the endpoint path, for example batch_id 7 and id
            // 12 give "/Onlineexam/batchwiseresult&batch_id=7&exam_id=12".
            string batch = "&batch_id="+Model.batch_id;
            string exam = "&exam_id="+Model.id;
            string param = batch + exam;
            CallWebService pcwebService = new CallWebService();
            pcwebService.wsCallGet("/Onlineexam/batchwiseresult" + param, MesExamResultListWebCall, true, true);
        }

        void ShowDialogDataNotFound()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Found", "OK");
        }

        private void StudentsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void StudentsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection fires this handler again with null, which this check skips,
            // and lets the same row be selected again.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the OnAppearing subscription so a later visit does not add a second handler
            // for the same key.
            MessagingCenter.Unsubscribe<CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesExamResultListWebCall);
        }
    }

}
