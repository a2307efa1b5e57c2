/*
 * Shows a student profile as a tab bar (segmentBar) paired with a carousel (myCarouselView), built
 * from one JSON response fetched by user id. OnAppearing starts the request and subscribes to its
 * reply; SetAllData then builds the tab titles and up to four RootObject pages (personal,
 * attendance, exam result, online exam) in the same order, so a tab's index in childrenList is its
 * carousel position. An exam popup reached through MessagingCenter sends back a chosen exam name,
 * which updateExamResults uses to refill the shared subject list in place. The two change handlers
 * keep tab and carousel in step by that index, and OnDisappearing removes the three subscriptions
 * that OnAppearing adds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Velvetec.CustomControls;
using Velvetec.DataTemplates;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.Models.SPPersonalinfo;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using XamForms.Controls;
using Xamarin.Forms;

namespace Velvetec.Views
{
    public partial class SPProfileInfoPage : ContentPage
    {
        /// <summary>
        /// Student id sent as the id query value in CallWebService.
        /// </summary>
        string userId;
        /// <summary>
        /// Message key that ties the web request in CallWebService to the subscription in
        /// OnAppearing.
        /// </summary>
        public static readonly string MesUserDetailsWebCall = "MesUserDetailsWebCall";
        /// <summary>
        /// Tab titles in display order; each title's index must equal the position of its page in
        /// carouselviewList, since both change handlers convert between them with IndexOf and the
        /// indexer.
        /// </summary>
        List<string> childrenList = new List<string>();
        /// <summary>
        /// Pages bound to the carousel; rebuilt on every response.
        /// </summary>
        List<RootObject> carouselviewList;
        /// <summary>
        /// rootObject holds the deserialized response; examResultPage and onlineExamPage are fields
        /// because updateExamResults and SetPercentageValue write display flags onto them after
        /// they are built.
        /// </summary>
        RootObject rootObject, examResultPage, onlineExamPage;
        /// <summary>
        /// Attendance calendar markers, one per attendance date, attached to the attendance page's
        /// details.
        /// </summary>
        List<SpecialDate> selectedDates;
        /// <summary>
        /// Rows for the exam currently shown; the same collection instance is bound to the exam
        /// page and refilled in place on each exam change.
        /// </summary>
        ObservableCollection<ExamDetailDTO> subjectList;
        /// <summary>
        /// Exam names offered in the popup, with ids counting up from 0 and the first entry marked
        /// selected.
        /// </summary>
        ObservableCollection<SelectionFromListModel> examNamesList;
        ObservableCollection<OnlineExamDetail> onlineExamList;

        /// <summary>
        /// Tab requested by the caller: 1 personal, 2 attendance, 3 exam result, 4 online exam;
        /// read once after the data loads.
        /// </summary>
        int TabNumberToBeSelected;

        /// <summary>
        /// examResultPage and onlineExamPage stay null here and are first created in SetAllData.
        /// </summary>
        public SPProfileInfoPage(string userid, int tabNumberToBeSelected)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            TabNumberToBeSelected = tabNumberToBeSelected;
            carouselviewList = new List<RootObject>();
            subjectList = new ObservableCollection<ExamDetailDTO>();
            rootObject = new RootObject();
            examNamesList = new ObservableCollection<SelectionFromListModel>();
            onlineExamList = new ObservableCollection<OnlineExamDetail>();
            selectedDates = new List<SpecialDate>();
            userId = userid;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resets static flags on three other pages each time this page appears.
            SPStandardWithFilterBatchListPage.IsWebserviceCall = false;
            TakeAttendancePage.IsWebServiceCall = false;
            ExamDetailsPage.IsWebServiceCall = false;

            // The request is made before the subscriptions below; its reply is handled only
            // through the MesUserDetailsWebCall message.
            CallWebService();

            // Every appearance subscribes again and fetches again, which is why OnDisappearing
            // must unsubscribe all three keys.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUserDetailsWebCall, (sender, jObj) =>
            {
                SetAllData(jObj);
            });

            //If user clicks on popup then popup code here
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "GetValueFromPopUp", (sender, arg) =>
            {
                // The popup's chosen exam name replaces the rows of the exam page in place.
                updateExamResults(arg.Text);
            });
            MessagingCenter.Subscribe<SPExamResultView, string>(this, "UpdateExamResults", (sender, arg) =>
            {
                // Opens the exam picker with examNamesList; its answer comes back under
                // "GetValueFromPopUp", handled just above.
                PopupNavigation.PushAsync(new StandardFilterPopupPage("GetValueFromPopUp", Constants.SelectExam, examNamesList));
            });
        }

        /// <summary>
        /// Rebuilds tabs and pages from the response; any exception leaves the UI as far as it got,
        /// because the catch below does nothing.
        /// </summary>
        private void SetAllData(JObject jObj)
        {
            bool isAttendancePermission = SharedPref.LoadApplicationProperty<bool>("attendance");
            bool isExaminationPermission = SharedPref.LoadApplicationProperty<bool>("examination");

            try
            {
                // Fresh lists each time so a second response does not add duplicate tabs, pages or
                // calendar dates.
                childrenList = new List<string>();
                carouselviewList = new List<RootObject>();
                selectedDates = new List<SpecialDate>();
                if (jObj.Property("personal_details") != null)
                {
                    // Personal Info is added whenever the property exists, even when it has no
                    // values, because personalDetailsPage is always added to the carousel as the first page.
                    childrenList.Add("Personal Info");
                    if (jObj["personal_details"] != null && jObj["personal_details"].HasValues)
                    {
                        JObject personal_details = (JObject)jObj["personal_details"];
                        userImage.Source = (string)personal_details["url"];
                        lblStudentName.Text = (string)personal_details["first_name"] + " " + (string)personal_details["last_name"];
                        lblStudentId.Text = (string)personal_details["adminsion_no"];
                    }
                }
                if (jObj.Property("attendence_details") != null)
                {
                    // The Attendance tab needs both data and the "attendance" permission; the same
                    // test is repeated before attendancePage is added so tab and page stay paired.
                    if (jObj["attendence_details"] != null && jObj["attendence_details"].HasValues && isAttendancePermission)
                    {

                        childrenList.Add("Attendance");
                        // Only the attendence_data array inside the details object is read here;
                        // each entry must have a date in day/month/year form, or ParseExact throws
                        // and the rest of SetAllData is skipped.
                        JArray attendence_details = (JArray)((JObject)jObj["attendence_details"])["attendence_data"];
                        foreach (var item in attendence_details)
                        {
                            SpecialDate sd = new SpecialDate(DateTime.ParseExact((string)item["date"], "dd/MM/yyyy", CultureInfo.InvariantCulture));
                            sd.TextColor = Color.White;
                            sd.BorderColor = Color.White;
                            // Each present day is shown as a fixed, non-selectable marker.
                            sd.BorderWidth = 7;
                            sd.Selectable = false;
                            // One pattern filling the whole cell (width and height fractions of 1)
                            // in the app's color_f98282 resource.
                            BackgroundPattern bp = new BackgroundPattern(1);

                            List<Pattern> p = new List<Pattern>();
                            Color c = (Color)Xamarin.Forms.Application.Current.Resources["color_f98282"];
                            p.Add(new Pattern { WidthPercent = 1, HightPercent = 1, Color = c });
                            bp.Pattern = p;
                            sd.BackgroundPattern = bp;
                            selectedDates.Add(sd);
                        }
                    }
                }

                if (jObj.Property("exam_details") != null)
                {
                    JArray exam_details = (JArray)jObj["exam_details"];
                    // Ids follow list order: three exams give ids "0", "1", "2", and only "0"
                    // starts selected.
                    int id = 0;
                    if (jObj["exam_details"] != null && exam_details.HasValues && isExaminationPermission)
                    {

                        childrenList.Add("Exam Result");
                        // Cleared rather than replaced because the popup receives this same
                        // collection instance.
                        examNamesList.Clear();
                        foreach (var item in exam_details)
                        {
                            SelectionFromListModel listModel = new SelectionFromListModel();
                            listModel.Id = id.ToString();
                            if (id == 0)
                            {
                                listModel.IsSelected = true;
                            }
                            else
                            {
                                listModel.IsSelected = false;
                            }
                            listModel.Text = (string)item["examName"];
                            id = id + 1;
                            examNamesList.Add(listModel);
                        }
                    }
                }

                if (jObj.Property("online_exam_details") != null)
                {
                    JArray online_exam_details = (JArray)jObj["online_exam_details"];
                    if (jObj["online_exam_details"] != null && online_exam_details.HasValues)
                    {
                        childrenList.Add("Online Exam");
                        onlineExamList.Clear();
                        foreach (var item in online_exam_details)
                        {
                            OnlineExamDetail exam = new OnlineExamDetail();
                            onlineExamList.Add(exam);
                        }

                    }
                }


                // Titles are added in the order Personal Info, Attendance, Exam Result, Online
                // Exam; the pages below are added in that order under matching conditions to keep
                // indexes aligned.
                segmentBar.Children = childrenList;

                JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                // Missing or null members leave the model's defaults instead of failing the whole
                // parse.
                rootObject = JsonConvert.DeserializeObject<RootObject>(jObj.ToString(), jsonSerializerSettings);

                RootObject personalDetailsPage = new RootObject();
                personalDetailsPage.templateSelector = "1";
                // All four pages share the same personal_details object, so the edits below show
                // on every page.
                personalDetailsPage.personal_details = rootObject.personal_details;
                // Course and batch are joined with a space, so course "BSc" and batch "A" become
                // "BSc A"; rootObject is freshly deserialized each time, so repeated loads do not
                // append the batch twice.
                personalDetailsPage.personal_details.course_name = personalDetailsPage.personal_details.course_name + " " + personalDetailsPage.personal_details.batch_name;
                if(String.IsNullOrEmpty(personalDetailsPage.personal_details.course_name))
                {
                    personalDetailsPage.personal_details.course_name = "-";
                }
                if (String.IsNullOrEmpty(personalDetailsPage.personal_details.class_roll_no))
                {
                    personalDetailsPage.personal_details.class_roll_no = "-";
                }
                if (String.IsNullOrEmpty(personalDetailsPage.personal_details.blood_group))
                {
                    personalDetailsPage.personal_details.blood_group = "-";
                }
                personalDetailsPage.attendence_details = rootObject.attendence_details;
                personalDetailsPage.exam_details = rootObject.exam_details;
                personalDetailsPage.online_exam_details = rootObject.online_exam_details;
                carouselviewList.Add(personalDetailsPage);

                RootObject attendancePage = new RootObject();
                attendancePage.templateSelector = "2";
                attendancePage.personal_details = rootObject.personal_details;
                attendancePage.attendence_details = rootObject.attendence_details;
                // Gives the attendance page the calendar markers built above.
                if (attendancePage.attendence_details != null) attendancePage.attendence_details.selectedDates = selectedDates;
                attendancePage.online_exam_details = rootObject.online_exam_details;
                if (attendancePage.attendence_details != null && !string.IsNullOrEmpty(attendancePage.attendence_details.start_date))
                {
                    // The day/month/year string is parsed, rewritten as month/day/year at midnight
                    // and parsed again, so startDate ends up as that same day at midnight.
                    string timeformat = DateTime.ParseExact(rootObject.attendence_details.start_date, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                    attendancePage.attendence_details.startDate = DateTime.ParseExact(timeformat, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                }
                if (attendancePage.attendence_details != null && !string.IsNullOrEmpty(attendancePage.attendence_details.end_date))
                {
                    string timeformat = DateTime.ParseExact(rootObject.attendence_details.end_date, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                    attendancePage.attendence_details.endDate = DateTime.ParseExact(timeformat, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                }
                attendancePage.exam_details = rootObject.exam_details;
                if (rootObject.attendence_details != null && jObj["attendence_details"].HasValues && isAttendancePermission)
                {
                    // Mirrors the Attendance tab test above so the page and its tab appear
                    // together.
                    carouselviewList.Add(attendancePage);
                }

                examResultPage = new RootObject();
                examResultPage.templateSelector = "3";
                examResultPage.personal_details = rootObject.personal_details;
                examResultPage.attendence_details = rootObject.attendence_details;
                examResultPage.exam_details = rootObject.exam_details;
                examResultPage.online_exam_details = rootObject.online_exam_details;

                if (rootObject.exam_details != null && rootObject.exam_details.Count != 0 && isExaminationPermission)
                {
                    // examResultPage must be assigned before this call because updateExamResults writes its
                    // name, percentage and visibility flags; the first exam in the list is the one
                    // shown initially.
                    updateExamResults(examNamesList[0].Text);
                    // The page is bound to the shared subjectList, so later calls to
                    // updateExamResults update it without rebuilding the carousel.
                    examResultPage.exam_details_dto = subjectList;
                    carouselviewList.Add(examResultPage);
                }

                onlineExamPage = new RootObject();
                onlineExamPage.templateSelector = "4";
                onlineExamPage.personal_details = rootObject.personal_details;
                onlineExamPage.attendence_details = rootObject.attendence_details;
                onlineExamPage.exam_details = rootObject.exam_details;
                onlineExamPage.online_exam_details = rootObject.online_exam_details;
                if (rootObject.online_exam_details != null && rootObject.online_exam_details.Count != 0)
                {
                    // Formats online exam entries in place before the page is shown.
                    SetPercentageValue(rootObject.online_exam_details);
                    carouselviewList.Add(onlineExamPage);
                }

                // Setting a new list instance each time replaces the carousel's pages.
                myCarouselView.ItemsSource = carouselviewList;

                // Not awaited: SetAllData returns before the tab is chosen.
                makeExamsByDefaultSelectedAsync();
            }

            catch (Exception e)
            {
               
            }
        }
        /// <summary>
        /// Moves tab bar and carousel to the tab requested in the constructor, if that tab exists;
        /// otherwise nothing changes.
        /// </summary>
        private async Task makeExamsByDefaultSelectedAsync()
        {
            // The first branch reads childrenList by index, which throws when no tab exists, and the
            // catch in SetAllData does not cover it because the method is not awaited. The other
            // branches look up the position of their tab title.
            if (childrenList[0] != null && (TabNumberToBeSelected == 1))
            {
                // Waits a few milliseconds before changing the selection.
                await Task.Delay(5);
                segmentBar.ItemSelected = "Personal Info";
                myCarouselView.Position = 0;
            }
            else if (childrenList.Contains("Attendance") && (TabNumberToBeSelected == 2))
            {
                await Task.Delay(5);
                segmentBar.ItemSelected = "Attendance";
                // The index of the title is the carousel position: with tabs Personal Info and
                // Exam Result only, "Exam Result" gives position 1.
                myCarouselView.Position = childrenList.IndexOf("Attendance");
            }
            else if (childrenList.Contains("Exam Result") && (TabNumberToBeSelected == 3))
            {
                await Task.Delay(5);
                segmentBar.ItemSelected = "Exam Result";
                myCarouselView.Position = childrenList.IndexOf("Exam Result");
            }
            else if (childrenList.Contains("Online Exam") && (TabNumberToBeSelected == 4))
            {
                await Task.Delay(5);
                segmentBar.ItemSelected = "Online Exam";
                myCarouselView.Position = childrenList.IndexOf("Online Exam");
            }


        }

        /// <summary>
        /// Prepares each online exam for display by rewriting its text fields and setting its
        /// visibility flags from its flag value.
        /// </summary>
        private void SetPercentageValue(ObservableCollection<OnlineExamDetail> online_exam_details)
        {
            if (online_exam_details.Count == 0)
            {
                onlineExamPage.IsListviewVisible = false;
                onlineExamPage.IsNoRecordsFound = true;

            }
            else
            {
                onlineExamPage.IsListviewVisible = true;
                onlineExamPage.IsNoRecordsFound = false;
                foreach (var exam in online_exam_details)
                {
                    // Course and batch are joined as "course - batch" on each freshly parsed
                    // entry.
                    exam.course = exam.course + " - " + exam.batch;
                    if (!String.IsNullOrEmpty(exam.get_marks) && !String.IsNullOrEmpty(exam.totalMarks))
                    {
                        // Percentage is marks times 100 over total: "45" of "60" gives "75%", and
                        // "40" of "60" gives the full double text "66.6666666666667%".
                        exam.persent = ((double.Parse(exam.get_marks) * 100 / double.Parse(exam.totalMarks)).ToString()) + "%";

                    }
                    else
                    {
                        exam.persent = "0%";
                    }

                    // Time and date strings are replaced by Utility's display forms before the
                    // completed case joins them.
                    exam.startTime = Utility.getTimeForExamlist(exam.startTime);
                    exam.endTime = Utility.getTimeForExamlist(exam.endTime);
                    exam.examDate = Utility.getDateForExamlist(exam.examDate);
                    if (exam.flag.Equals("completed"))
                    {
                        exam.IsExamCompleted = true;
                        exam.IsExamNotCompleted = false;
                        // Completed exams show a single range, "start To end", in startTime.
                        exam.startTime = exam.startTime + " To " + exam.endTime;
                        // absent is 0 for a present student, who gets the percentage layout; any
                        // other value shows the absent layout.
                        if (exam.absent == 0)
                        {
                            exam.IsPercentLayout = true;
                            exam.IsStudentAbsent = false;
                        }
                        else
                        {
                            exam.IsPercentLayout = false;
                            exam.IsStudentAbsent = true;
                        }


                    }
                    else
                    {
                        exam.IsExamNotCompleted = true;
                        exam.IsExamCompleted = false;
                        exam.IsPercentLayout = false;
                        exam.IsStudentAbsent = false;

                        // Flags other than started, drafted or published leave the three status
                        // visibility fields untouched.
                        if (exam.flag.Equals("started"))
                        {
                            exam.IsStartedVisible = true;
                            exam.IsDraftedVisible = false;
                            exam.IsPublishedVisible = false;
                        }
                        else if (exam.flag.Equals("drafted"))
                        {
                            exam.IsStartedVisible = false;
                            exam.IsDraftedVisible = true;
                            exam.IsPublishedVisible = false;
                        }
                        else if (exam.flag.Equals("published"))
                        {
                            exam.IsStartedVisible = false;
                            exam.IsDraftedVisible = false;
                            exam.IsPublishedVisible = true;
                        }


                    }



                }
            }

        }

        /// <summary>
        /// Fills subjectList and examResultPage for the exam whose name matches the argument; it is called at
        /// load time and after a choice in the exam popup.
        /// </summary>
        private void updateExamResults(string previousSelected)
        {

            try
            {

                // The name is stored even if no exam matches it.
                examResultPage.ExamName = previousSelected;
                // No match gives null and two exams with the same name make SingleOrDefault throw;
                // both end in the empty catch, and on no match subjectList keeps its previous
                // rows.
                ExamDetail examDetail = rootObject.exam_details.SingleOrDefault(x => x.examName.Equals(previousSelected));
                examResultPage.ExamPercentage = examDetail.percent + "%";

                // Cleared in place so the page bound to this collection sees the new rows.
                subjectList.Clear();
                foreach (var item in examDetail.subjects)
                {
                    ExamDetailDTO ex = new ExamDetailDTO();
                    ex.subject_name = item.subject_name;
                    ex.date = item.date;
                    ex.startTime = item.startTime;
                    ex.endTime = item.endTime;
                    ex.examMarks = item.examMarks;
                    ex.obtMarks = item.obtMarks;
                    ex.time = item.startTime + " TO " + item.endTime;
                    // Uppercases the whole range, so "10:00 am TO 11:00 am" becomes "10:00 AM TO
                    // 11:00 AM".
                    ex.time = ex.time.ToUpper();
                    ex.persent = item.persent + "%";
                    ex.absent = item.absent;
                    // Here absent is a string and only "1" counts as absent; absent rows show "-"
                    // instead of obtained marks.
                    if (ex.absent.Equals("1"))
                    {
                        ex.obtMarks = "-";
                        ex.IsStudentAbsent = true;
                        ex.IsPercentLayout = false;
                    }
                    else
                    {
                        ex.IsStudentAbsent = false;
                        ex.IsPercentLayout = true;
                    }
                    subjectList.Add(ex);
                }

                // An exam with no subjects shows the no-records view instead of the list.
                if (subjectList.Count == 0)
                {
                    examResultPage.IsListviewVisible = false;
                    examResultPage.IsNoRecordsFound = true;
                }
                else
                {
                    examResultPage.IsListviewVisible = true;
                    examResultPage.IsNoRecordsFound = false;
                }
            }
            catch (Exception e)
            {
               
            }
        }

        private void CallWebService()
        {
            // For user id "42" the path becomes "/user/studentdetail&id=42".
            string parameter = "&id=" + userId;
            WebServices.CallWebService ws = new WebServices.CallWebService();
            ws.wsCallGet("/user/studentdetail" + parameter, MesUserDetailsWebCall, true, true);
        }

        private void segmentBar_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                int pos = 0;
                // IndexOf gives the carousel position because titles and pages share order; an
                // unknown title gives -1.
                pos = childrenList.IndexOf(segmentBar.ItemSelected);
                myCarouselView.Position = pos;
            }
            catch (Exception ex)
            {
             
            }
        }

        private void myCarouselView_PositionSelected(object sender, PositionChangedEventArgs e)
        {
            try
            {
               
                int NextPosition = myCarouselView.Position;
                int Position = myCarouselView.Position;
                // Reads the title at the carousel position; a position past the end of
                // childrenList throws and is ignored by the catch.
                string text = childrenList[Position];
                segmentBar.ItemSelected = text;
            }
            catch (Exception)
            {
               
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes each subscription added in OnAppearing, so the next appearance does not
            // handle each message twice.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesUserDetailsWebCall);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "GetValueFromPopUp");
            MessagingCenter.Unsubscribe<SPExamResultView, string>(this, "UpdateExamResults");
        }
    }
}
