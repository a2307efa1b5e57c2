/*
 * Lists a teacher's online exams for one course and subject, and lets the teacher filter, open,
 * create and cancel them. Each request goes through CallWebService.wsCallGet with a message name,
 * and the reply is handled by the MessagingCenter subscription under that same name. Data moves as
 * a chain: courses, then subjects for the first or chosen course, then exams for that course and
 * subject. The handlers are registered in OnAppearing and removed in OnDisappearing. The filter
 * labels, courseList and subjectList hold the current selection that later requests look up.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEForTeacherPage : ContentPage
    {

        /// <summary>
        /// Message names handed to wsCallGet; each must equal the name its reply handler subscribes
        /// under in OnAppearing, or the reply is never processed.
        /// </summary>
        readonly string MesGetCourseList = "GetCourseList";
        readonly string MesGetSubjectList = "GetSubjectList";
        readonly string MesExamList = "MesExamList";
        readonly string MesCancelExam = "MesCancelExam";

        /// <summary>
        /// Message names handed to the filter popup and subscribed to here; both filters use the
        /// same popup class and are told apart only by this name.
        /// </summary>
        readonly string MesStandardSelection = "StandardSelection";
        readonly string MesSubjectSelection = "SubjectSelection";

        /// <summary>
        /// These same instances are passed to the filter popups, and the IsSelected flags on
        /// courseList items are read back when a subject is picked.
        /// </summary>
        ObservableCollection<SelectionFromListModel> courseList;
        ObservableCollection<SelectionFromListModel> subjectList;

        ObservableCollection<OnlineExamModel> examList;

        /// <summary>
        /// Row index captured by CancelExam_Tapped and read after the confirmation dialog closes,
        /// since the dialog runs in a separate async method.
        /// </summary>
        int listItemIndex;

        /// <summary>True when the next appearance must fetch the lists again; pages opened from here set it false.</summary>
        public static bool IsWebServiceCall = true;

        public OEForTeacherPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            // Created empty here so the handlers and popups never receive a null collection before
            // the first reply arrives.
            courseList = new ObservableCollection<SelectionFromListModel>();
            subjectList = new ObservableCollection<SelectionFromListModel>();
            examList = new ObservableCollection<OnlineExamModel>();

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            // When false, the exam list from the last load is shown again without any request;
            // resetting the flag below makes the following appearance fetch again unless it is
            // cleared once more.
            if (IsWebServiceCall)
            {
                WebServiceCall(1, "", "", "", "", false);
            }
            else
            {
                OETeacherListview.ItemsSource = examList;
            }

            IsWebServiceCall = true;

            // Course reply: on code 200 the list is rebuilt and the first course is chosen
            // automatically, which starts the subject request; any other code leaves the page
            // unchanged.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetCourseList, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    var jArray = (JArray)jObj["result"];
                    courseList.Clear();
                    for (int i = 0; i <= jArray.Count - 1; i++)
                    {
                        var jObject = (JObject)jArray[i];
                        SelectionFromListModel selectionModel = new SelectionFromListModel();
                        selectionModel.Id = (string)jObject["id"];
                        selectionModel.Text = (string)jObject["name"];
                        // Only the first entry is marked selected, so the popup opens with the
                        // default choice already flagged.
                        if (i == 0)
                        {
                            selectionModel.IsSelected = true;
                        }
                        else
                        {
                            selectionModel.IsSelected = false;
                        }
                        courseList.Add(selectionModel);
                    }
                    if (courseList.Count != 0)
                    {
                        lblStandardFilter.Text = courseList[0].Text;

                        // Chains straight to the subject request for the first course; with no
                        // courses the chain stops and no exams load.
                        WebServiceCall(2, courseList[0].Id, "", "", "", false);
                    }
                }
                else
                {
                    int Code = (int)jObj["code"];
                }
            }, null);

            // The try also covers the course lookup below: a duplicate course name makes
            // SingleOrDefault throw, and no match leaves selectedCourse null, so reading Id
            // throws. Either way the exception is swallowed and no exam request is sent.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetSubjectList, (sender, jObj) =>
            {
                try
                {
                    if ((int)jObj["code"] == 200)
                    {
                        var jArray = (JArray)jObj["result"];
                        subjectList.Clear();
                        for (int i = 0; i <= jArray.Count - 1; i++)
                        {
                            var jObject = (JObject)jArray[i];
                            SelectionFromListModel selectionModel = new SelectionFromListModel();
                            selectionModel.Id = (string)jObject["id"];
                            selectionModel.Text = (string)jObject["name"];
                            if (i == 0)
                            {
                                selectionModel.IsSelected = true;
                            }
                            else
                            {
                                selectionModel.IsSelected = false;
                            }
                            subjectList.Add(selectionModel);
                        }
                        if (subjectList.Count != 0)
                        {
                            lblSubjectFilter.Text = subjectList[0].Text;
                            // The course is found by the label's exact text rather than by id, so
                            // it depends on lblStandardFilter still holding a course name.
                            var selectedCourse = courseList.SingleOrDefault(x => x.Text.Equals(lblStandardFilter.Text, StringComparison.InvariantCulture));
                            WebServiceCall(3, selectedCourse.Id, subjectList[0].Id, "", "", false);
                        }
                    }
                    else
                    {
                        int Code = (int)jObj["code"];
                    }
                }
                catch (Exception)
                {
                }
            }, null);

            // Code 200 shows the list and hides the empty-state container; code 201 does the
            // reverse; any other code leaves the current view as it is.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamList, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    // Clears the collection currently bound to the list; setAllData then replaces
                    // examList with a new collection and rebinds it.
                    examList.Clear();
                    OETeacherListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    BottomLayout.IsVisible = true;
                    setAllData(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    OETeacherListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                    BottomLayout.IsVisible = false;
                }
            }, null);

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection, (sender, arg) =>
            {
                lblStandardFilter.Text = arg.Text;

                // A newly chosen course restarts the chain from subjects, so the subject filter
                // and exam list reset to that course's first subject.
                WebServiceCall(2, arg.Id, "", "", "", true);

            }, null);

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection, (sender, arg) =>
            {
                lblSubjectFilter.Text = arg.Text;
                // The course flagged by the standard popup; by name only if none is flagged. First
                // throws if no course name matches the label, and nothing in this handler catches that.
                var selectedCourse = courseList.FirstOrDefault(x => x.IsSelected) ?? courseList.First(x => x.Text.Equals(lblStandardFilter.Text, StringComparison.InvariantCultureIgnoreCase));
                WebServiceCall(3, selectedCourse.Id, arg.Id, "", "", true);

            }, null);
            // On success the exam list is requested again for the current filters rather than
            // edited locally; on code 201 the server's result text is shown as the reason.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesCancelExam, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    RefreshList();
                }
                else if ((int)jObj["code"] == 201)
                {
                    ShowingAlertForFailingToCancelAsync(jObj);
                }
            }, null);
        }

        private async void ShowingAlertForFailingToCancelAsync(JObject jObj)
        {
            await DisplayAlert(Constants.project_name, (string)jObj["result"], "OK");
        }
        /// <summary>
        /// Removes the row at listItemIndex; throws if the list has shrunk below that index.
        /// </summary>
        void RemoveItemFromList()
        {
            examList.RemoveAt(listItemIndex);
        }

        /// <summary>
        /// Looks up both selections by their label text; if either is missing or duplicated, the
        /// exception is swallowed and nothing is requested.
        /// </summary>
        void RefreshList()
        {
            try
            {
                var selectedCourse = courseList.SingleOrDefault(x => x.Text.Equals(lblStandardFilter.Text, StringComparison.InvariantCulture));
                var selectedSubject = subjectList.SingleOrDefault(x => x.Text.Equals(lblSubjectFilter.Text, StringComparison.InvariantCulture));
                WebServiceCall(3, selectedCourse.Id, selectedSubject.Id, "", "", true);
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Deserializes the whole reply into the root object, skipping nulls and unknown members,
        /// and formats each exam for display. For example, course "X", batch "B" and paper_subject
        /// ["Maths","Science"] give the title "X - B - Maths,Science". The flag, compared
        /// case-insensitively, selects the badges: Published shows the paper name and a cancel
        /// option but no arrow, Drafted and Completed show an arrow, and an empty flag is handled
        /// like Completed. Currently Ongoing leaves IsPaperNameVisible as deserialized, and any
        /// other flag leaves every visibility property untouched.
        /// </summary>
        private void setAllData(JObject jObj)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;
            OnlineExamModel.OnlineExamRootObject myDeserializedClass = JsonConvert.DeserializeObject<OnlineExamModel.OnlineExamRootObject>(jObj.ToString(), settings);
            examList = myDeserializedClass.result;
            int i = 0;
            foreach (OnlineExamModel model in examList)
            {
                model.ExamTitle = model.course + " - " + model.batch + " - " + String.Join(",", model.paper_subject);
                if (!string.IsNullOrEmpty(model.examDate))
                {
                    model.examDate = Utility.getDateForOnlineExam(model.examDate);
                }
                if (!string.IsNullOrEmpty(model.exam_end_date))
                {
                    model.exam_end_date = Utility.getDateForOnlineExam(model.exam_end_date);
                }
                model.startTime = Utility.getTimeForExamlist(model.startTime);
                model.endTime = Utility.getTimeForExamlist(model.endTime);

                // Zero-based position in examList; CancelExam_Tapped indexes examList with the
                // number from the tapped Frame's ClassId, so that number must match this position.
                model.ItemIndex = i;
                i++;
                if ("Published".Equals(model.flag, StringComparison.CurrentCultureIgnoreCase))
                {
                    model.IsStartedVisible = false;
                    model.IsPublishedVisible = true;
                    model.IsDraftedVisible = false;
                    model.IsArrowVisible = false;
                    model.IsPaperNameVisible = true;
                    model.IsCancelExamVisible = true;
                }
                else if ("Drafted".Equals(model.flag, StringComparison.CurrentCultureIgnoreCase))
                {
                    model.IsStartedVisible = false;
                    model.IsPublishedVisible = false;
                    model.IsDraftedVisible = true;
                    model.IsArrowVisible = true;
                    model.IsPaperNameVisible = false;
                    model.IsCancelExamVisible = false;
                }
                else if ("Currently Ongoing".Equals(model.flag, StringComparison.CurrentCultureIgnoreCase))
                {
                    model.IsStartedVisible = true;
                    model.IsPublishedVisible = false;
                    model.IsDraftedVisible = false;
                    model.IsArrowVisible = false;
                    model.IsCancelExamVisible = false;
                }
                else if ("completed".Equals(model.flag, StringComparison.CurrentCultureIgnoreCase))
                {
                    model.IsStartedVisible = false;
                    model.IsPublishedVisible = false;
                    model.IsDraftedVisible = false;
                    model.IsArrowVisible = true;
                    model.IsPaperNameVisible = false;
                    model.IsCancelExamVisible = false;
                }
                else if (String.IsNullOrEmpty(model.flag))
                {
                    model.IsStartedVisible = false;
                    model.IsPublishedVisible = false;
                    model.IsDraftedVisible = false;
                    model.IsArrowVisible = true;
                    model.IsPaperNameVisible = false;
                    model.IsCancelExamVisible = false;
                }
            }

            // Rebinding is required because examList now refers to the freshly deserialized
            // collection, not the one the list was showing.
            OETeacherListview.ItemsSource = examList;
        }
        /// <summary>
        /// Builds the request path by appending a query string that starts with "&amp;". For
        /// example, case 3 with subject "7" and course "3" gives
        /// "/Onlineexam/examlist&amp;subject_id=7&amp;course_id=3". Numbers other than 1 to 4 do
        /// nothing. The third wsCallGet argument follows IsFromPopupPage for subjects and exams,
        /// and the fourth is true only for exam list and cancel requests.
        /// </summary>
        private void WebServiceCall(int ServiceNumber, string selectedCourseId, string selectedSubjectId, string exam_id, string batch_id, bool IsFromPopupPage)
        {
            switch (ServiceNumber)
            {

                case 1:
                    {
                        {
                            CallWebService call = new CallWebService();
                            call.wsCallGet("/papergenerator/Getcourses", MesGetCourseList, true, false);
                        }
                        break;
                    }
                case 2:
                    {
                        {

                            // Only the course id is sent; the subject and exam arguments are
                            // ignored for this service.
                            string quaringParamter = "&course_id=" + selectedCourseId;

                            CallWebService call = new CallWebService();
                            if (IsFromPopupPage)
                            {
                                call.wsCallGet("/papergenerator/Getsubjects" + quaringParamter, MesGetSubjectList, true, false);
                            }
                            else
                            {
                                call.wsCallGet("/papergenerator/Getsubjects" + quaringParamter, MesGetSubjectList, false, false);
                            }
                            break;
                        }

                    }
                case 3:
                    {
                        string quaringParamter = "&subject_id=" + selectedSubjectId + "&course_id=" + selectedCourseId;
                        CallWebService call = new CallWebService();
                        if (IsFromPopupPage)
                        {
                            call.wsCallGet("/Onlineexam/examlist" + quaringParamter, MesExamList, true, true);
                        }
                        else
                        {
                            call.wsCallGet("/Onlineexam/examlist" + quaringParamter, MesExamList, false, true);
                        }
                        break;
                    }
                case 4:
                    {
                        // Cancellation is addressed by exam and batch id together, both taken from
                        // the exam row the teacher confirmed.
                        string quaringParamter = "&exam_id=" + exam_id + "&batch_id=" + batch_id;
                        CallWebService call = new CallWebService();

                        call.wsCallGet("/Onlineexam/cancelexam" + quaringParamter, MesCancelExam, true, true);
                        break;
                    }
            }
        }

        private void StandardFilter_Tapped(object sender, EventArgs e)
        {
            // The popup receives the live course collection and replies with MesStandardSelection,
            // which the handler in OnAppearing receives.
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesStandardSelection, Constants.SelectCourse, courseList), true);
        }

        private void SubjectFilter_Tapped(object sender, EventArgs e)
        {
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelection, Constants.SelectSubject, subjectList), true);
        }

        private void ExamsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with a null item, which this check
            // ignores. It also lets the same row be tapped again.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private void ExamsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            OnlineExamModel onlineExamModel = (OnlineExamModel)e.Item;
            // Only rows showing the arrow navigate: Drafted exams open the editor, and Completed
            // or empty-flag exams open the results page.
            if (onlineExamModel.IsArrowVisible)
            {
                if ("Drafted".Equals(onlineExamModel.flag, StringComparison.CurrentCultureIgnoreCase))
                {
                    Navigation.PushAsync(new OECreateEditExamPage(true, onlineExamModel));
                }
                else
                {
                    Navigation.PushAsync(new OEExamResultPage(onlineExamModel));
                }

            }
        }

        private void Plus_Clicked(object sender, EventArgs e)
        {
            // Opens the same editor used for drafts, with false and no model, to create a new
            // exam.
            Navigation.PushAsync(new OECreateEditExamPage(false, null));
        }

        private void performanceReport_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OEPerformanceReportPage());
        }
        /// <summary>
        /// Removes all six subscriptions so replies arriving while another page is on top do not
        /// update this page; the next OnAppearing registers them again.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetCourseList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetSubjectList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesExamList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesCancelExam);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection);
        }

        private void CancelExam_Tapped(object sender, EventArgs e)
        {
            // Throws if the Frame's ClassId is not an integer; the parsed value must be a valid
            // index into examList when the dialog is confirmed.
            listItemIndex = Int32.Parse(((Frame)sender).ClassId);
            ShowingAlertForCancelExamAsync();
        }

        private async void ShowingAlertForCancelExamAsync()
        {
            var IsTrue = await DisplayAlert(Constants.project_name, Constants.CancelExamAlertMes, Constants.Yes, Constants.No);
            if (IsTrue)
            {
                // Reads examList only after the dialog closes, so the index is applied to whatever
                // list is bound at that moment.
                WebServiceCall(4, "", "", examList[listItemIndex].id, examList[listItemIndex].batch_id, false);
            }
        }

        private void RefreshList_Tapped(object sender, EventArgs e)
        {
            // Re-requests exams for the currently displayed course and subject labels without
            // reloading courses or subjects.
            RefreshList();
        }
    }
}
