/*
 * Shows a student's exams as a carousel of exam cards kept in step with a segment bar of exam
 * names. When the page appears it requests the student's exam list through CallWebService and
 * listens on MessagingCenter for the reply under a fixed message key. That subscription is removed
 * when the page disappears. A reply with code 200 is deserialized, and each exam and its subjects
 * get display strings and visibility flags depending on whether results are declared; code 201
 * shows the empty-state container instead. The name list and the carousel items share one order,
 * so index i in one is the same exam in the other, and after loading, the exam whose start date is
 * nearest today is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.Helpers;
using static Velvetec.Models.ExamsSubjectsForStudentModel;
using Velvetec.WebServices;
using Velvetec.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamListForStudentPage : ContentPage
    {
        /// <summary>
        /// Last deserialized response; its data collection becomes _allList.
        /// </summary>
        ExamsSubjectsRootObject rootObject;
        ObservableCollection<ExamsSubjectsDatum> _allList;
        /// <summary>
        /// Start dates of processed exams, used only to find the exam closest to today.
        /// </summary>
        List<DateTime> _dateList;
        /// <summary>
        /// Exam names in the same order as _allList, shown as segment bar children; index i here
        /// matches carousel position i.
        /// </summary>
        List<string> _examsList;
        /// <summary>
        /// Message key shared by the request and the subscription, so the reply is routed back to
        /// this page.
        /// </summary>
        private readonly string MesExamsStudentsListWebCall = "ExamsSubjectsListForStudentWebCall";

        public ExamListForStudentPage()
        {
            InitializeComponent();


            _allList = new ObservableCollection<ExamsSubjectsDatum>();
            _dateList = new List<DateTime>();
            _examsList = new List<string>();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the list is reloaded each time the page is shown again.
            WebServiceCall();

            // The handler is registered per appearance and unsubscribed in OnDisappearing, so only
            // one handler exists while the page is visible.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamsStudentsListWebCall, (sender, jObj) =>
            {

                // An empty object is ignored, and any code other than 200 or 201 leaves the view
                // unchanged.
                if (jObj.HasValues)
                {
                    try
                    {
                        if ((int)jObj["code"] == 200)
                        {
                            setAllDataForStudent(jObj);
                        }
                        else if ((int)jObj["code"] == 201)
                        {
                            allContainer.IsVisible = false;
                            noRecordsContainer.IsVisible = true;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }

            });
        }


        void WebServiceCall()
        {
            // Stays empty when no id is stored, so the request path then carries no user filter.
            var classIdForApi = "";
            if (Application.Current.Properties.ContainsKey("id"))
            {
                var userId = SharedPref.LoadApplicationProperty<string>("id");
                // The parameter starts with & and is appended straight to the path, e.g. id "42"
                // gives "/master/studentexam&user_id=42".
                classIdForApi = "&user_id=" + userId;
            }

            CallWebService callWebService = new CallWebService();
            callWebService.wsCallGet($"/master/studentexam{classIdForApi}", MesExamsStudentsListWebCall, true, true);
        }

        void ShowDialogDataNotFound()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Dound", "OK");
        }


        /// <summary>
        /// Rebuilds both bound lists from a 200 reply, decorating each exam in place before binding
        /// it to the carousel and segment bar.
        /// </summary>
        private void setAllDataForStudent(JObject jObj)
        {
            allContainer.IsVisible = true;
            noRecordsContainer.IsVisible = false;

            // Ignoring nulls and unknown members lets absent or extra fields keep defaults instead
            // of failing deserialization.
            var setting = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            rootObject = JsonConvert.DeserializeObject<ExamsSubjectsRootObject>(jObj.ToString(), setting);

            _allList = rootObject.data;
            _dateList.Clear();
            _examsList.Clear();

            try
            {
                var i = 0;
                foreach (var event1 in _allList)
                {
                    // Result "1" takes the declared-results layout with percentages and marks; any
                    // other value takes the schedule-only layout.
                    if (event1.result == "1")
                    {
                        // The server string gets a suffix, e.g. "75" becomes "75%".
                        event1.percent = event1.percent + "%";
                        event1.IsShowPercentageLayout = true;
                        // Each branch copies one name field into the other, so the name added to
                        // _examsList below is filled whichever field the server sent.
                        event1.examinationName = event1.examName;

                        // A start date not in this exact format throws, which jumps to the catch
                        // and stops processing the remaining exams, though the lists are still
                        // bound afterwards.
                        var date = DateTime.ParseExact(event1.startDate, "yyyy-M-d hh:mm:ss", null);
                        _dateList.Add(date);

                        foreach(var subject in event1.subjects)
                        {
                            // startTime is overwritten with the whole range, e.g. "10:00 am" and
                            // "1:00 pm" become "10:00 AM TO 1:00 PM", while endTime keeps its own
                            // text.
                            subject.startTime = (subject.startTime + " TO " + subject.endTime).ToUpper();
                            subject.IsResultDeclared = true;
                            subject.IsResultNotDeclared = false;
                            subject.persent = subject.persent + "%";
                            // An absent subject shows "-" for marks and hides its percentage row.
                            if (subject.absent.Equals("1"))
                            {
                                subject.obtMarks = "-";
                                subject.IsShowPercentLayout = false;
                                subject.IsStudentAbsent = true;
                            }
                            else
                            {
                                subject.IsShowPercentLayout = true;
                                subject.IsStudentAbsent = false;
                            }
                        }
                        // A card with no subjects shows its no-data message instead of an empty
                        // list.
                        if (event1.subjects.Count == 0)
                        {
                            event1.IsListviewContainerVisible = false;
                            event1.IsNoDataFound = true;
                        }
                        else
                        {
                            event1.IsListviewContainerVisible = true;
                            event1.IsNoDataFound = false;
                        }
                    }
                    else
                    {
                        event1.examName = event1.examinationName;

                        event1.IsShowPercentageLayout = false;

                        var date = DateTime.ParseExact(event1.startDate, "yyyy-M-d hh:mm:ss", null);
                        _dateList.Add(date);

                        foreach (var subject in event1.subjects)
                        {
                            subject.IsResultDeclared = false;
                            subject.IsResultNotDeclared = true;
                            subject.startTime = subject.startTime.ToUpper();
                            subject.endTime = subject.endTime.ToUpper();
                        }
                        if (event1.subjects.Count == 0)
                        {
                            event1.IsListviewContainerVisible = false;
                            event1.IsNoDataFound = true;
                        }
                        else
                        {
                            event1.IsListviewContainerVisible = true;
                            event1.IsNoDataFound = false;
                        }
                    }

                    // Adding exactly one name per processed exam keeps this list index-aligned
                    // with _allList.
                    _examsList.Add(event1.examinationName);
                    i++;
                }
            }
            catch (Exception e)
            {
            }
            segmentBar.Children = _examsList;
            myCarouselviewForStudent.ItemsSource = _allList;

            // Not awaited, so the selection is applied after this method has returned.
            MakeNearByTodayItemSelectedAsync();



        }


        /// <summary>
        /// Finds the parsed date with the smallest distance from today's midnight, formats it as
        /// "yyyy-MM-dd 00:00:00", and looks for an exam whose startDate text equals that string; an
        /// empty date list or no exact match ends in the catch and leaves the current selection.
        /// </summary>
        private async System.Threading.Tasks.Task MakeNearByTodayItemSelectedAsync()
        {
            try
            {
                var closestDate = _dateList
                        .OrderBy(t => Math.Abs((t - DateTime.Today).Ticks))
                        .First().ToString("yyyy-MM-dd 00:00:00");
                var eve = _allList.FirstOrDefault(x => x.startDate.Equals(closestDate));

                if (!string.IsNullOrEmpty(eve.examinationName))
                {
                    await System.Threading.Tasks.Task.Delay(50);
                    // Both the segment bar and the carousel are set so that they show the same
                    // exam.
                    segmentBar.ItemSelected = eve.examinationName;
                    var pos = _allList.IndexOf(eve);
                    myCarouselviewForStudent.Position = pos;
                }

            }
            catch (Exception e)
            {
            }
        }

        private void segmentBar_ValueChanged(object sender, EventArgs e)
        {
            // Converts the selected name to its carousel index; duplicate names resolve to the
            // first match.
            var i = _examsList.IndexOf(segmentBar.ItemSelected);
            myCarouselviewForStudent.Position = i;
        }

        private void myCarouselviewForStudent_ItemSelected(object sender, PositionChangedEventArgs e)
        {
            try
            {
                var pos = myCarouselviewForStudent.Position;
                var pos2 = myCarouselviewForStudent.Position;
                // The position indexes _examsList because it shares the carousel's order; a
                // position outside the list goes to the catch.
                var title = _examsList[pos2];
                segmentBar.ItemSelected = title;
            }
            catch (Exception exception)
            {
            }
        }

        private void ExamsForStudentsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        private void ExamsForStudentsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at once lets the same row raise selection again on its next
            // tap.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesExamsStudentsListWebCall);

        }


    }
}
