/*
 * Shows the exams of one course and batch as a segment bar of exam names kept in step with a
 * carousel of exam pages, each listing its subjects. The CourseBatchName label holds the current
 * "course - batch" text. Every fetch turns that text back into a batch id and requests the batch's
 * exams, and the reply arrives as a MessagingCenter message that is handled only while the page is
 * shown. A reply with code 200 rebuilds the lists and then moves to the exam whose start date is
 * nearest today, while code 201 shows the empty state. Choosing another course and batch in the
 * filter popup rewrites the label and fetches again, and tapping a subject whose result is
 * declared opens its detail page.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamListWithFilterPage : ContentPage
    {
        private ExamRootObject rootObject;
        /// <summary>
        /// Checked in OnAppearing: when false, showing the page again keeps the data it already has
        /// instead of refetching, though a popup choice still fetches.
        /// </summary>
        public static bool IsWebServiceCall = true;

        private string courseName, selectedBatch;

        private readonly string MesExamsSubjectsListWebCall = "ExamsSubjectsListWebCall";
        private readonly string MesGetValueFromPopUp = "GetValueFromPopUp";

        ObservableCollection<ExamGroupModel> CoursesBatchesList;
        ObservableCollection<SelectionFromListModel> popUpList;
        ObservableCollection<ExamDatum> _allList;
        /// <summary>
        /// Parallel to _allList by index: entry i is the parsed startDate of exam i, used only to
        /// find the exam nearest today.
        /// </summary>
        List<DateTime> _dateList;
        /// <summary>
        /// Exam names in _allList order, so an index here is also a carousel position.
        /// </summary>
        List<string> _examList;
        List<string> CourseAndBatchList;

        public ExamListWithFilterPage(ObservableCollection<ExamGroupModel> CoursesBatchesList, List<string> CourseAndBatchList, string Coursename, string SelectedBatch)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            popUpList = new ObservableCollection<SelectionFromListModel>();
            _allList = new ObservableCollection<ExamDatum>();
            _dateList = new List<DateTime>();
            _examList = new List<string>();

            courseName = Coursename;
            selectedBatch = SelectedBatch;
            this.CoursesBatchesList = CoursesBatchesList;
            this.CourseAndBatchList = CourseAndBatchList;

            // This "course - batch" layout is what GetBatchIdByBatchNameQuery splits apart on
            // every fetch, so the popup texts must follow it too.
            CourseBatchName.Text = courseName + " - " + selectedBatch;
            
            MakePopUpList();

          
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            ExamDetailsPage.IsWebServiceCall = true;
            ExamCourseBatchPage.IsWebServiceCall = false;

         

            // Other pages can clear this flag so that returning here skips the request.
            if (IsWebServiceCall)
            {
                WebServieCall();
            }

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesGetValueFromPopUp, (sender, arg) =>
            {
                CourseBatchName.Text = arg.Text;
                WebServieCall();
            });


            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamsSubjectsListWebCall, (sender, jObj) =>
            {
                // An empty object is ignored; codes other than 200 and 201, and replies without a
                // code, change nothing, because the cast failure is swallowed.
                if (jObj.HasValues)
                {
                    try
                    {
                        if ((int)jObj["code"] == 200)
                        {
                            setAllData(jObj);
                        }
                        else if ((int)jObj["code"] == 201)
                        {
                            _allList.Clear();
                            _examList.Clear();

                            segmentBar.IsVisible = false;
                            CarouselContainer.IsVisible = false;
                            noRecordsContainerForAll.IsVisible = true;
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            });

          

        }

        /// <summary>
        /// Removes both subscriptions made in OnAppearing, so popup and web-service messages reach
        /// the page only while it is on screen.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesGetValueFromPopUp);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesExamsSubjectsListWebCall);

        }

        private void setAllData(JObject jObj)
        {
            _allList.Clear();
            _dateList.Clear();


            segmentBar.IsVisible = true;
            CarouselContainer.IsVisible = true;
            noRecordsContainerForAll.IsVisible = false;

            if (segmentBar.Children != null)
                segmentBar.Children.Clear();

            // A fresh list is built and only handed to segmentBar at the end, after every exam has
            // been read.
            _examList = new List<string>();

            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };


            rootObject = JsonConvert.DeserializeObject<ExamRootObject>(jObj.ToString(), settings);
            _allList = rootObject.data;

            foreach (var item in _allList)
            {

                // convert string dates into datetime objects 
                DateTime dt = DateTime.ParseExact(item.startDate, "yyyy-M-d hh:mm:ss", null);
                _dateList.Add(dt);


                _examList.Add(item.examinationName);

                foreach (Subject itemS in item.subjects)
                {
                    // Result "1" marks the subject as declared, which is what
                    // ExamsListview_ItemTapped requires before it navigates. Times are uppercased
                    // on both branches, so "10:00 am" becomes "10:00 AM".
                    if (itemS.result == "1")
                    {
                        itemS.IsResultDeclared = true;
                        itemS.startTime = itemS.startTime.ToUpper();
                        itemS.endTime = itemS.endTime.ToUpper();


                    }
                    else
                    {
                        itemS.IsResultDeclared = false;
                        itemS.startTime = itemS.startTime.ToUpper();
                        itemS.endTime = itemS.endTime.ToUpper();
                    }
                }


                // An exam with no subjects shows its no-data view inside its carousel page instead
                // of an empty list.
                if (item.subjects.Count == 0)
                {

                    item.IsListviewVisible = false;
                    item.IsNoDataFound = true;
                }
                else
                {
                    item.IsListviewVisible = true;
                    item.IsNoDataFound = false;
                }

            }

            // The first exam is preselected as a default; MakeItemNearByTodaySelectedAsync may
            // later replace it.
            if (_examList.Count > 0)
                segmentBar.ItemSelected = _examList[0];

            segmentBar.Children = _examList;
            myCarouselviewForTeacher.ItemsSource = _allList;

            // Not awaited, so setAllData returns before the nearest-date selection is applied.
            MakeItemNearByTodaySelectedAsync();

        }

        /// <summary>
        /// Orders the parsed dates by absolute distance from today, formats the winner as
        /// "yyyy-MM-dd 00:00:00" and looks for an exam whose startDate text is exactly that string.
        /// If nothing matches, eve is null and the resulting exception is swallowed, leaving the
        /// first exam selected. An empty _dateList ends the same way, through First.
        /// </summary>
        async Task MakeItemNearByTodaySelectedAsync()
        {
            try
            {
                // find date nearest to today
                var closestDate = _dateList.OrderBy(t => Math.Abs((t - DateTime.Today).Ticks)).First().ToString("yyyy-MM-dd 00:00:00");

                // search for corresond to data in list
                var eve = _allList.FirstOrDefault(x => x.startDate.Equals(closestDate));

                if (!String.IsNullOrEmpty(eve.examinationName))
                {
                    // Waits 50 ms before overriding the selection that setAllData just made, then
                    // moves the carousel to the matching index.
                    await Task.Delay(50);
                    segmentBar.ItemSelected = eve.examinationName;

                    int index = _allList.IndexOf(eve);
                    // set the position of caraousel view according to that
                    myCarouselviewForTeacher.Position = index;
                }

            }
            catch (Exception ex)
            {

            }
        }
    
        private void ShowDialogDataNotFound()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Found", "OK");
        }

        void WebServieCall()
        {
            // An unresolvable label gives an empty id, so the query ends in "&batch_id=" with no
            // value.
            string batchId = "&batch_id=" + GetBatchIdByBatchNameQuery(CourseBatchName.Text);

            CallWebService call = new CallWebService();
            // The reply is not returned here; it comes back as the MesExamsSubjectsListWebCall
            // message handled in OnAppearing.
            call.wsCallGet("/master/batchexam" + batchId, MesExamsSubjectsListWebCall, true, true);
        }

        /// <summary>
        /// Splits the label on '-' and takes the first piece as the course and the last piece as
        /// the batch, so "Physics - A" gives "Physics" and "A". Both are trimmed and matched with
        /// Single. No match, several matches or a null label all end in the catch and return "".
        /// </summary>
        string GetBatchIdByBatchNameQuery(string coursebatchname)
        {
            try
            {
                string TrimedCourseName = coursebatchname.Split('-').First();
                TrimedCourseName = TrimedCourseName.Trim();

                List<ExamItemModel> CourseBatchList = CoursesBatchesList.Single(x => x.Course_Name != null && x.Course_Name.Equals(TrimedCourseName)).ToList();
                string TrimedBatchName = coursebatchname.Split('-').Last();
                TrimedBatchName = TrimedBatchName.Trim();
                return CourseBatchList.Single(y => y.Batch_Name.Equals(TrimedBatchName)).Id;

            }
            catch (Exception ex)
            {
                return "";
            }
        }

        private void MakePopUpList()
        {
            // Each entry's Id is its position in CourseAndBatchList as text. The list is built
            // once, so IsSelected reflects the label only as it was at construction.
            int i = 0;
            foreach (string item in CourseAndBatchList)
            {
                SelectionFromListModel model = new SelectionFromListModel();
                model.Id = i.ToString();
                model.Text = item;

                if (model.Text == CourseBatchName.Text)
                    model.IsSelected = true;
                else
                    model.IsSelected = false;
                i++;

                popUpList.Add(model);
            }
        }

        private void CourseBatchFilter_Tapped(object sender, EventArgs e)
        {
            // The popup is given MesGetValueFromPopUp, so its choice comes back through the
            // subscription that rewrites the label and refetches.
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesGetValueFromPopUp, Constants.SelectCourse, popUpList));
        }

        private void segmentBar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                int x = 0;
                // IndexOf returns the first match, so duplicate exam names all move the carousel
                // to the first of them.
                x = _examList.IndexOf(segmentBar.ItemSelected);
                myCarouselviewForTeacher.Position = x;
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Mirrors segmentBar_ValueChanged in the other direction. Together they keep bar and
        /// carousel on the same index; an out-of-range position is swallowed.
        /// </summary>
        private void myCarouselview_ItemSelected(object sender, PositionChangedEventArgs e)
        {

            try
            {
                var size = myCarouselviewForTeacher.Position;
                int index = myCarouselviewForTeacher.Position;
                string selectedTitle = _examList[index];
                segmentBar.ItemSelected = selectedTitle;
            }
            catch (Exception exc)
            {
            }

        }

        private void ExamsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void ExamsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Subject model = e.Item as Subject;
            // Only subjects whose result is declared open details; others do nothing.
            if (model.result == "1")
            {
                try
                {
                    // The owning exam is found by reference through Contains. If none or more than
                    // one exam holds the subject, Single throws and no page opens.
                    var parent = _allList.Single(x => x.subjects.Contains(model));

                    string examinationId = parent.examinationId;
                    string examinationName = parent.examinationName;
                    string subjectId = model.subjectId;
                    string subjectName = model.subjectName;
                    string examDate = model.examDate;
                    string TimeRange = model.startTime + " To " + model.endTime;
                    // The batch id is derived again from the current label, the same way
                    // WebServieCall does.
                    string batchId = GetBatchIdByBatchNameQuery(CourseBatchName.Text);

                    Navigation.PushAsync(new ExamDetailsPage(examinationId, examinationName, subjectId, subjectName, examDate, TimeRange, batchId));
                }
                catch (Exception ex)
                {

                }
            }

        }
    }
}
