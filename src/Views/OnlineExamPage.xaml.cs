/*
 * Runs a timed online exam screen. On appearing it requests the exam from the server, then reacts
 * to each reply or popup choice through a MessagingCenter subscription keyed by a message string.
 * Questions are grouped by subject, and SetAllData loads one group into the question-number strip
 * (segment) with per-question colors and enable flags. Shared fields such as selectedIndex,
 * tappedOptionNo, model, isFinishCalled, isItemSelectedBeforeNext and isPrevSelected tell each
 * reply handler what to do once a save finishes, so they must be set before the save request is
 * sent. Elapsed time is computed in webServiceUpdateTime and sent with the summed marks when the
 * exam ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Velvetec.PopupPages;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlineExamPage : ContentPage
    {
        /// <summary>
        /// Every question of the exam across all subjects. Edits to a question are written both
        /// here and to subWiseQuestionList, and the entry here is located through
        /// getItemIndexFromQuelist.
        /// </summary>
        List<OnlineExamQuestionMasterModel> questionsList;
        /// <summary>
        /// Questions of the subject currently shown. selectedIndex indexes this list, and
        /// questionNoList, questionColorList and questionEnableList run parallel to it.
        /// </summary>
        List<OnlineExamQuestionMasterModel> subWiseQuestionList;
        /// <summary>
        /// Labels "1".."n" shown in segment. Because segment.ItemSelected holds one of these, the
        /// label minus one gives selectedIndex.
        /// </summary>
        List<string> questionNoList = new List<string>();
        List<Color> questionColorList = new List<Color>();
        List<bool> questionEnableList = new List<bool>();
        /// <summary>
        /// Questions grouped by subject_id in order of first appearance, since LINQ GroupBy keeps
        /// source order. A group's position equals the SelectedIndex of its popup entry.
        /// </summary>
        List<IGrouping<string, OnlineExamQuestionMasterModel>> subjectWiseGroupList;
        ObservableCollection<SelectionFromListModel> subjectsPopupList = new ObservableCollection<SelectionFromListModel>();
        string linkCss;
        int selectedIndex;
        /// <summary>
        /// -1 means no option has been tapped for the current question. The subject-change handler
        /// uses this to decide whether a save is needed first.
        /// </summary>
        int tappedOptionNo = -1;
        int tempTappedOptionNo = -1;
        /// <summary>
        /// Constructor arguments. ExamDuration is parsed as a whole number of minutes.
        /// </summary>
        string ExamId, ExamTimings, ExamDuration;
        /// <summary>
        /// Seconds left when the exam loads, computed as the duration in seconds minus
        /// previousTimeTaken. For example, 90 minutes with previousTimeTaken 600 gives 5400 - 600 =
        /// 4800.
        /// </summary>
        int totalTimeDuration;
        int Index;
        Countdown countdown;
        Countdown countdown30Sec;
        Countdown countdownQuestions;
        /// <summary>
        /// Message keys must match the keys the senders use, or the handlers below never run.
        /// </summary>
        string OnlineExamServiceMessage = "OnlineExamServiceMessage";
        string NextQuestionServiceMessage = "NextQuestionServiceMessage";
        string EndExamServiceMessage = "EndExamServiceMessage";
        string UpdateTimeServiceMessage = "UpdateTimeServiceMessage";
        string SubjectListPopupMessage = "SubjectListPopupMessage";
        string ReportErrorPopupMessage = "ReportErrorPopupMessage";
        string ReportErrorWebServiceMessage = "ReportErrorWebServiceMessage";
        string QuestionStatusPopupMessage = "QuestionStatusPopupMessage";
        string FinishExamPopupMessage = "FinishExamPopupMessage";
        /// <summary>
        /// When set, the next successful next-question reply ends the exam instead of moving on.
        /// </summary>
        bool isFinishCalled;
        bool is30secFinished;
        public long current_timestamp;
        public long previous_timestamp;
        /// <summary>
        /// Set only in webServiceUpdateTime. webServiceEndExam sends whatever value the last update
        /// computed.
        /// </summary>
        int totalTimeTaken;
        int previousTimeTaken;
        /// <summary>
        /// Set when the user taps a question number. It makes the next-question reply open the
        /// tapped question.
        /// </summary>
        bool isItemSelectedBeforeNext;
        bool isPrevSelected;
        /// <summary>
        /// Last subject chosen. The "NextQuestionWebServiceCall" handler loads this subject after
        /// the pending answer is saved.
        /// </summary>
        SelectionFromListModel model;

        public OnlineExamPage(string examId, string examTiming, string exam_duration)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            ExamId = examId;
            ExamTimings = examTiming;
            ExamDuration = exam_duration;
            linkCss = "<link rel='stylesheet' href='mycss.css' type='text/css'>";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The request starts before the subscriptions below are registered. Its reply is
            // handled by the OnlineExamServiceMessage subscription.
            webServiceCall();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, OnlineExamServiceMessage, async (sender, jObj) =>
            {
                // Null values and unknown members are ignored, so question JSON with missing or
                // extra fields still deserializes.
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };
 
                // Code 200 loads the exam. Code 201 shows the server message and leaves the page.
                // Code 202 goes through the other-device dialog.
                if ((int)jObj["code"] == 200)
                {
                    JObject resultObj = (JObject)jObj["result"];

                    string exam_date = (string)resultObj["exam_date"];
                    string start_time = (string)resultObj["start_time"];
                    string current_time = (string)resultObj["current_time"];
                    string end_time = (string)resultObj["end_time"];
                    string total_marks = (string)resultObj["total_marks"];
                    string subject_name = (string)resultObj["subject_name"];
                    string time_taken = (string)resultObj["time_taken"];
                    // Nothing is loaded unless the response carries time_taken.
                    if (time_taken != null)
                    {
                        previousTimeTaken = Utility.getSecondsfromTimespan(time_taken);
                        lblSubjectNames.Text = subject_name;
                        totalTimeDuration = (int.Parse(ExamDuration) * 60) - previousTimeTaken;
                        lblTotalMarks.Text = total_marks;

                        lblDate.Text = Utility.getDateForOnlineExam(exam_date);
                        // lblTime shows the full exam length, not the time left. For 90 minutes:
                        // TotalHours 1.5 truncates to 1, Minutes is 30, giving "01:30:00".
                        TimeSpan time = TimeSpan.FromMinutes(double.Parse(ExamDuration));
                        lblTime.Text = string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
                        JArray resultArrObj = (JArray)resultObj["questions"];


                        questionsList = JsonConvert.DeserializeObject<List<OnlineExamQuestionMasterModel>>(resultArrObj.ToString(), settings);

                        if (questionsList.Count > 0)
                        {
                            subjectWiseGroupList = questionsList.GroupBy(x => x.subject_id).ToList();
                            subjectsPopupList.Clear();
                            for (int i = 0; i < subjectWiseGroupList.Count(); i++)
                            {

                                // This local shadows the model field. The first question of each
                                // group supplies the subject's id and name.
                                SelectionFromListModel model = new SelectionFromListModel();
                                model.Id = subjectWiseGroupList.ElementAt(i).ToList()[0].subject_id;
                                model.Text = subjectWiseGroupList.ElementAt(i).ToList()[0].subject_name;
                                model.SelectedIndex = i;
                                // Only the first subject starts selected, because it is the one
                                // loaded below.
                                if (i == 0)
                                {
                                    model.IsSelected = true;
                                }
                                else
                                {
                                    model.IsSelected = false;
                                }


                                subjectsPopupList.Add(model);
                            }

                            if (subjectsPopupList.Count != 0)
                            {
                                // Seeds the model field with the first subject, so it is set
                                // before any later subject switch reads it.
                                model = subjectsPopupList[0];
                            }

                            lblSubjectNames.Text = subjectsPopupList[0].Text;
                            // Passing true starts the overall, 30-second and per-question
                            // countdowns. No other call in this file starts them.
                            SetAllData(subjectWiseGroupList, 0, true);
                        }

                    }

                   
                }
                else if ((int)jObj["code"] == 201)
                {
                    string message = (string)jObj["result"];
                    await DisplayAlert(Constants.project_name, message, Constants.okTitle);
                    // Sets the static flag on OEForStudentPage before popping back to that page.
                    OEForStudentPage.IsWebServiceCall = true;
                    await Navigation.PopAsync();
                }
                else if ((int)jObj["code"] == 202)
                {
                    string message = (string)jObj["result"];
                    dialogForLoggedinFromOtherDevice(message);
                }

            }, null);

            MessagingCenter.Subscribe<CallWebService, JObject>(this, NextQuestionServiceMessage, (sender, jObj) =>
            {

                if ((int)jObj["code"] == 200)
                {

                    // A finish request queued a save first. Once that save succeeds, the exam is
                    // ended.
                    if (isFinishCalled)
                    {
                        webServiceEndExam(false, true);
                    }
                    else
                    {
                        if (isItemSelectedBeforeNext)
                        {
                            isItemSelectedBeforeNext = false;
                            // segment.ItemSelected already holds the tapped label. For example,
                            // "4" gives selectedIndex 3, and that tab is re-enabled before the
                            // question is shown.
                            selectedIndex = int.Parse(segment.ItemSelected) - 1;
                            questionEnableList[selectedIndex] = true;
                            QuestionAnswerDisplay();
                            updateExamDetails();
                        }
                        else if (isPrevSelected)
                        {
                            isPrevSelected = false;
                            // Steps the strip back one question. At the first question,
                            // tappedOptionNo is restored from the stored answer instead.
                            if (selectedIndex > 0)
                            {
                                segment.ItemSelected = questionNoList[selectedIndex - 1];
                            }
                            else
                            {
                                tappedOptionNo = subWiseQuestionList[selectedIndex].ans_given;
                            }
                        }
                        else
                        {
                            // Default path after a save: move the strip to the following question
                            // number.
                            segment.ItemSelected = questionNoList[(selectedIndex + 1)];
                        }
                    }

                }
                else if ((int)jObj["code"] == 202)
                {
                    string message = (string)jObj["result"];
                    dialogForLoggedinFromOtherDevice(message);
                }

            }, null);


            MessagingCenter.Subscribe<CallWebService, JObject>(this, EndExamServiceMessage, async (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    // Any open popup (such as the finish preview) is closed before the Reports
                    // page is pushed, and then the previous page is removed from the stack.
                    if (PopupNavigation.PopupStack.Count > 0)
                    {
                        await PopupNavigation.PopAsync(true);
                    }

                    await Navigation.PushAsync(new Reports(ExamId, ExamTimings,  true));
                    Utility.RemovePrviousPage();
                }
                else if ((int)jObj["code"] == 202)
                {
                    string message = (string)jObj["result"];
                    dialogForLoggedinFromOtherDevice(message);
                }
                else if ((int)jObj["code"] == 201)
                {
                    string message = (string)jObj["result"];
                    await DisplayAlert(Constants.project_name, message, Constants.okTitle);
                    OEForStudentPage.IsWebServiceCall = true;
                    await Navigation.PopAsync();
                }


            }, null);
            
            MessagingCenter.Subscribe<CallWebService, JObject>(this, UpdateTimeServiceMessage, async (sender, jObj) =>
            {

                // For any reply other than 202, is30secFinished is cleared after a one-second
                // delay.
                if ((int)jObj["code"] == 202)
                {
                    string message = (string)jObj["result"];
                    dialogForLoggedinFromOtherDevice(message);
                }
                else
                {
                    await Task.Delay(1000);
                    is30secFinished = false;

                }

            }, null);


            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, SubjectListPopupMessage, (sender, arg) =>
            {
                model = arg;
                // If the current question has a newly tapped option that differs from the stored
                // answer, it is saved before switching subject. The switch then happens in the
                // "NextQuestionWebServiceCall" handler using the model field.
                if (tappedOptionNo != -1)
                {
                    if (subWiseQuestionList[selectedIndex].ans_given != tappedOptionNo)
                    {
                        // time_taken stores the question countdown's RemainTime cast to int, and
                        // is_skip is cleared. Both lists are updated so the change survives the
                        // subject switch.
                        subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                        subWiseQuestionList[selectedIndex].is_skip = 0;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;
                        checkForAnswer(tappedOptionNo);
                        // Same color rule as SetAllData: bookmarked questions keep the
                        // color_ff7e7e resource, and other answered questions get color_00b54d.
                        if (subWiseQuestionList[selectedIndex].is_bookmarked == 0)
                        {
                            questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                        }
                        else
                        {
                            questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                        }

                        webServiceNextQuestion("NextQuestionWebServiceCall", true, true);

                    }
                    else
                    {
                        lblSubjectNames.Text = arg.Text;
                        try
                        {
                            // With nothing to save, the subject switches at once. Exceptions from
                            // SetAllData, such as a bad group index, are swallowed.
                            SetAllData(subjectWiseGroupList, arg.SelectedIndex, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }else
                {
                    lblSubjectNames.Text = arg.Text;
                    try
                    {
                        SetAllData(subjectWiseGroupList, arg.SelectedIndex, false);
                    }
                    catch (Exception)
                    {
                    }
                }
               
            }, null);

            MessagingCenter.Subscribe<CallWebService, JObject>(this, "NextQuestionWebServiceCall", (sender, jObj) =>
            {
                // Runs for any reply to the save queued by the subject popup, and loads the
                // subject stored in model.
                lblSubjectNames.Text = model.Text;
                try
                {
                    SetAllData(subjectWiseGroupList, model.SelectedIndex, false);
                }
                catch (Exception)
                {
                }

            }, null);

            MessagingCenter.Subscribe<CallWebService, JObject>(this, "NextQuestionWSCall", (sender, jObj) =>
            {
               

            }, null);

            // The popup returns the chosen report reason id. The popup is closed without awaiting,
            // and the report is sent for the current question.
            MessagingCenter.Subscribe<ReportErrorPopupPage, string>(this, ReportErrorPopupMessage, (sender, selectedOption) =>
            {
                if (PopupNavigation.PopupStack.Count > 0)
                {
                    PopupNavigation.PopAsync(true);
                }
                webServiceReportErrorQuestion(true,true,selectedOption);

            }, null);

            MessagingCenter.Subscribe<CallWebService, JObject>(this, ReportErrorWebServiceMessage, (sender, jObj) =>
            {

                if ((int)jObj["code"] == 200)
                {
                    // A successful report recolors the current number with color_fdad5e and marks
                    // the question reported in both lists.
                    questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_fdad5e"];
                    subWiseQuestionList[selectedIndex].is_reported = 1;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_reported = 1;
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, (string)jObj["result"], "OK");
                }
                else if ((int)jObj["code"] == 201)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, (string)jObj["result"], "OK");
                }
            }, null);

            MessagingCenter.Subscribe<QuestionStatusPopupPage,string>(this, QuestionStatusPopupMessage, (sender,arg) =>
            {
                // Only assigns when the value differs, so choosing the already-shown question does
                // not reselect it.
                if (segment.ItemSelected != arg)
                {
                    segment.ItemSelected = arg;
                }
            }, null);

            MessagingCenter.Subscribe<OEPreviewPopupPage, string>(this, FinishExamPopupMessage, (sender, selectedOption) =>
            {

                if (PopupNavigation.PopupStack.Count > 0)
                {
                    PopupNavigation.PopAsync(true);
                }

                // "0" is the popup's "no" choice. Any other value finishes the exam.
                if (selectedOption == "0")
                {
                    finishExamNoButtonFunction();
                }
                else
                {
                    finishExamYesButtonFunction();

                }
            }, null);

        }

        private async void dialogForLoggedinFromOtherDevice(string message)
        {
            // The 30-second countdown stops before the dialog, so it does not keep firing while
            // the page is being left.
            countdown30Sec?.StopUpdating();
            if (message == null || message.Length == 0)
            {
                await DisplayAlert(Constants.project_name, Constants.LoggedInwithDifferentDevice, Constants.okTitle);
                OEForStudentPage.IsWebServiceCall = true;
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Constants.project_name, message, Constants.okTitle);
                OEForStudentPage.IsWebServiceCall = true;

                // For this exact server message, once questions are loaded, the exam is ended
                // instead. The end-exam reply then navigates to Reports.
                if (message.Equals("Exam already completed") && questionsList != null)
                {
                    webServiceEndExam(true, true);
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
        }

        /// <summary>
        /// Rebuilds the question strip for the subject group at index. The lists are filled first,
        /// then handed to segment, then selectedIndex is reset to 0. ItemSelected is set before
        /// Children, and the first question is displayed last.
        /// </summary>
        void SetAllData(List<IGrouping<string, OnlineExamQuestionMasterModel>> subjectWiseListGroup, int index, bool isToStartTimer)
        {

            Index = index;

            // ElementAt throws for an index outside the groups. The popup handlers catch this, but
            // the initial load does not.
            var list = subjectWiseListGroup.ElementAt(index).ToList();
            subWiseQuestionList = list;

            if (subWiseQuestionList != null && subWiseQuestionList.Count > 0)
            {
                // The three parallel lists are rebuilt from scratch, so their lengths always match
                // the current subject's question count.
                if (segment.Children != null)
                {
                    segment.Children.Clear();
                }
                questionNoList = new List<string>();
                questionColorList.Clear();
                questionEnableList.Clear();
                for (int i = 0; i < subWiseQuestionList.Count; i++)
                {
                    questionNoList.Add((i + 1).ToString());
                    // Bookmarking takes priority over answer state. An ans_given of 0 means
                    // unanswered and gets color_1f2327.
                    if (subWiseQuestionList[i].is_bookmarked == 1)
                    {
                        questionColorList.Add((Color)Application.Current.Resources["color_ff7e7e"]);
                    }

                    else if (subWiseQuestionList[i].ans_given == 0)
                    {
                        questionColorList.Add((Color)Application.Current.Resources["color_1f2327"]);
                    }
                    else
                    {
                        questionColorList.Add((Color)Application.Current.Resources["color_00b54d"]);
                    }

                    questionEnableList.Add(true);

                }
                segment.IsTabEnabled = questionEnableList;
                segment.TextColor = questionColorList;
                selectedIndex = 0;
                // Options are cleared only when the first question has no stored answer.
                if (subWiseQuestionList[selectedIndex].ans_given == 0)
                {
                    clearOptions();
                }
                segment.ItemSelected = questionNoList[0];
                segment.Children = questionNoList;
                QuestionAnswerDisplay();
                if (isToStartTimer)
                {
                    startTimer();
                    startTimer30Sec();
                    startQuestionTimer();

                }


            }


        }

        private void webServiceCall()
        {
            string param = "";
            string endPoint = "";
            string id = "";

            // id stays empty when no "id" application property is stored.
            if (Application.Current.Properties.ContainsKey("id"))
            {
                id = SharedPref.LoadApplicationProperty<string>("id");
            }
           
               
            // ExamId, the user id and App.DeviceId are appended as query parameters.
            param = "&exam_id=" + ExamId + "&user_id=" + id + "&device_id="+ App.DeviceId;
            endPoint = "/Onlineexam/exam" + param;
            CallWebService ws = new CallWebService();
            ws.wsCallGet(endPoint, OnlineExamServiceMessage, true, true);
        }

     

        /// <summary>
        /// Saves subWiseQuestionList[selectedIndex], so callers set selectedIndex and the answer
        /// fields first. subscribedmes chooses which handler receives the reply.
        /// </summary>
        void webServiceNextQuestion(string subscribedmes, bool shouldLoadingShow, bool IsLoaderClose)
        {
            CallWebService ws = new CallWebService();
            ws.wsCallPost(RequestParameter.nextQuestionsSave(ExamId, subWiseQuestionList[selectedIndex]), "/Onlineexam/nextquestion", subscribedmes, shouldLoadingShow, IsLoaderClose);
        }

        void webServiceUpdateTime()
        {

            // Elapsed seconds equal time spent this session plus time from earlier sessions. For
            // example, totalTimeDuration 4800, RemainTime 4500 and previousTimeTaken 600 give 300
            // + 600 = 900.
            totalTimeTaken = totalTimeDuration - (int)countdown.RemainTime + previousTimeTaken;

            CallWebService ws = new CallWebService();
            ws.wsCallPost(RequestParameter.updateTimeOnlineExam(ExamId, Utility.setHourMinDisplayWithoutSpace(totalTimeTaken)), "/Onlineexam/updatetime", UpdateTimeServiceMessage, false, false);
        }

        void webServiceEndExam(bool shouldLoadingShow, bool IsLoaderClose)
        {
            // getmarks is summed over every question in every subject, not just the subject on
            // screen.
            var sum = questionsList.Sum(t => t.getmarks);
            string timeTaken = Utility.setHourMinDisplayWithoutSpace(totalTimeTaken);

            CallWebService ws = new CallWebService();
            ws.wsCallPost(RequestParameter.endOnlineExam(ExamId, timeTaken, sum.ToString()), "/Onlineexam/Endexam", EndExamServiceMessage, shouldLoadingShow, IsLoaderClose);
        }

        void webServiceReportErrorQuestion(bool shouldLoadingShow, bool IsLoaderClose, string report_id)
        {
            CallWebService ws = new CallWebService();
            // The report carries the current question's own exam_id and question_id together with
            // the chosen report id.
            ws.wsCallPost(RequestParameter.ReportErrorQuestion(subWiseQuestionList[selectedIndex].exam_id, subWiseQuestionList[selectedIndex].question_id, report_id), "/Onlineexam/reporterror", ReportErrorWebServiceMessage, shouldLoadingShow, IsLoaderClose);
        }
    }
}
