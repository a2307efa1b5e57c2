/*
 * Lists a student's online exams in two tabs, upcoming and completed, and lets the student start
 * an exam or open the report of a finished one. GetExamList sends the request, and the reply comes
 * back through MessagingCenter under MesExamList. That handler clears both collections, has
 * SetPaperListmodel parse, split and sort the result, and then shows the list for the selected
 * tab. A Start tap stores the row position in itemIndex and asks the server whether the exam was
 * already started; the reply either opens an instruction popup, whose own message leads to
 * OnlineExamPage, or offers to go there directly. Subscriptions are added in OnAppearing and
 * removed in OnDisappearing, and the static IsWebServiceCall decides whether appearing refetches
 * or reuses the cached lists.
 */
using System;
using System.Linq;

namespace Velvetec.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class OEForStudentPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Message name that GetExamList passes to wsCallGet and that subsciber listens on, so the
        /// list reply reaches the handler that fills both tabs.
        /// </summary>
        public const string MesExamList = "MesExamList";
        
        /// <summary>
        /// Given to OEInstructionPopupPage and subscribed under in subsciber; a string message from
        /// the popup under this name closes popups and opens the exam page.
        /// </summary>
        public const string MesInstructionPopup = "MesInstructionPopup";
        
        /// <summary>
        /// Static, so it outlives page instances. It starts true so the first OnAppearing fetches,
        /// and OnAppearing sets it back to false so returning from a pushed page reuses the lists;
        /// setting it true elsewhere forces the next appearance to refetch.
        /// </summary>
        public static bool IsWebServiceCall = true;
        
        /// <summary>
        /// Exams whose status is "1". SetPaperListmodel replaces this collection with a newly
        /// sorted one, newest first, so anything bound to it must read the field again after each
        /// reply.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.OEExamListForStudent> listOfCompletedExam;
        
        /// <summary>
        /// Exams with any other status, replaced by SetPaperListmodel with a collection sorted
        /// soonest first.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.OEExamListForStudent> listOfUpcomingExam;
        
        public Velvetec.Models.OEExamListForStudent model;
        
        /// <summary>
        /// Millisecond timestamps for the Start-button debounce; previous_timestamp starts at 0, so
        /// the first tap always passes.
        /// </summary>
        public long current_timestamp;
        
        public long previous_timestamp;

        /// <summary>
        /// Row position, as text, taken from the ClassId of the tapped Start frame. It is parsed
        /// with int.Parse and used as an index into the list of whichever tab is selected, so it
        /// must be numeric and in range for that list.
        /// </summary>
        public string itemIndex = "";

        /// <summary>
        /// Rebuilt for every exam inside SetPaperListmodel, and each instance is also stored in
        /// storedData; after the loop it holds the last exam's syllabus.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.Syllabus> Syllabuslist;

        /// <summary>
        /// Maps an exam id to its syllabus grouped by subject. It is cleared and refilled on each
        /// list reply and read by Syllabus_Tapped.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.Syllabus>> storedData = new System.Collections.Generic.Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.Syllabus>>();

        private const string CheckalreadystartedMessage = "CheckalreadystartedMessage";

        private bool _isCompletedSelected;

        /// <summary>
        /// The setter restyles the two tab headers: the selected one gets theme_primary for its
        /// label and underline, the other gets color_202324 text and a white underline. The getter
        /// decides which list is shown, queried and navigated from.
        /// </summary>
        private bool IsCompletedSelected {
            get {
                return _isCompletedSelected;
            }
            set {
                _isCompletedSelected = value;
                if (value) {
                    Xamarin.Forms.Color selectedColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["theme_primary"];
                    Xamarin.Forms.Color unSelectedColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["color_202324"];
                    lbl_completed_selection.TextColor = selectedColor;
                    this.line_completed_selection.BackgroundColor = selectedColor;
                    lbl_upcoming_selection.TextColor = unSelectedColor;
                    this.line_upcoming_selection.BackgroundColor = Xamarin.Forms.Color.White;

                } else {
                    Xamarin.Forms.Color selectedColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["theme_primary"];
                    Xamarin.Forms.Color unSelectedColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["color_202324"];
                    lbl_completed_selection.TextColor = unSelectedColor;
                    this.line_completed_selection.BackgroundColor = Xamarin.Forms.Color.White;
                    lbl_upcoming_selection.TextColor = selectedColor;
                    this.line_upcoming_selection.BackgroundColor = (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["theme_primary"];
                }
            }
        }

        public OEForStudentPage() {
            this.InitializeComponent();
            // An empty title for the back button on pages pushed from here.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            listOfCompletedExam = new System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.OEExamListForStudent>();
            listOfUpcomingExam = new System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.OEExamListForStudent>();
            // Set through the property after InitializeComponent because the setter touches the
            // named header views; this styles Upcoming as the selected tab.
            IsCompletedSelected = false;
        }
        
        protected override void OnAppearing() {
            base.OnAppearing();
            // Methods for gesture hide/show
            Helpers.Utility.SetMasterDetailsGesture(true);
            // Subscribing before GetExamList runs means the handler is already in place when the
            // reply arrives.
            subsciber();
            if (OEForStudentPage.IsWebServiceCall) {
                GetExamList();
            } else {
                // Cached path: rebinds the list of the selected tab without a new request.
                if (IsCompletedSelected) {
                    OEStudentListview.ItemsSource = listOfCompletedExam;
                    OEStudentListview.IsVisible = true;
                    NolistFound.IsVisible = false;
                } else {
                    OEStudentListview.ItemsSource = listOfUpcomingExam;
                    OEStudentListview.IsVisible = true;
                    NolistFound.IsVisible = false;
                }
            }
            OEForStudentPage.IsWebServiceCall = false;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // Paired with subsciber in OnAppearing so each message has a single subscription while
            // the page is shown. While a pushed page covers this one, replies under these names
            // are ignored.
            Xamarin.Forms.MessagingCenter.Unsubscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesExamList);
            Xamarin.Forms.MessagingCenter.Unsubscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, CheckalreadystartedMessage);
            Xamarin.Forms.MessagingCenter.Unsubscribe<PopupPages.OEInstructionPopupPage, string>(this, MesInstructionPopup);
        }

        public void subsciber() {
            // Both lists are cleared before parsing, so a reply that is not 200 leaves them empty
            // and the page shows NolistFound.
            Xamarin.Forms.MessagingCenter.Subscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesExamList, (s, jObj) => {
                listOfUpcomingExam.Clear();
                listOfCompletedExam.Clear();
                if ((int)jObj["code"] == 200) {
                    SetPaperListmodel(jObj);
                } else if ((int)jObj["code"] == 201) {
                    // On 201 only the topmost popup, if any, is closed; no exams are added.
                    CloseLoadingIndicator();
                }               
                // The visible list follows the selected tab.
                var shownList = IsCompletedSelected ? listOfCompletedExam : listOfUpcomingExam;
                if (shownList.Count == 0) {
                    OEStudentListview.ItemsSource = null;
                    OEStudentListview.IsVisible = false;
                    NolistFound.IsVisible = true;
                }else {
                    OEStudentListview.ItemsSource = shownList;
                    OEStudentListview.IsVisible = true;
                    NolistFound.IsVisible = false;
                }
            });
            // Reply to requestCheckAlreadyStarted. 200 shows the instructions first; 201 asks
            // whether to go straight to the exam; other codes do nothing.
            Xamarin.Forms.MessagingCenter.Subscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, CheckalreadystartedMessage, async (sender, jObj) => {
                if ((int)jObj["code"] == 200) {
                    ShowInstructionAlert();
                } else if ((int)jObj["code"] == 201) {
                    // Cancel returns false and leaves the student on this page.
                    if (await this.DisplayAlert(Helpers.Constants.project_name, Helpers.Constants.ExamAlreadyStarted, Helpers.Constants.okTitle, "Cancel")) {
                        NavigateToOnlineExamPageAsync();
                    }
                }
            });
            Xamarin.Forms.MessagingCenter.Subscribe<PopupPages.OEInstructionPopupPage, string>(this, MesInstructionPopup, async (sender, jObj) => {
                // Pops the instruction popup, if one is still open, before pushing the exam page
                // so it does not stay on top of it.
                if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0) {
                    await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
                }
                NavigateToOnlineExamPageAsync();
            });
        }

        // For navigating to the online exam page on select instruction start button
        private async void NavigateToOnlineExamPageAsync() {
            // Uses itemIndex and the currently selected tab to pick the exam, so the tab must not
            // change between the Start tap and this call. The time text is the two formatted times
            // joined by " To ".
            string formatedTime = "";
            if (IsCompletedSelected) {
                formatedTime = listOfCompletedExam[int.Parse(itemIndex)].startTime + " To " + listOfCompletedExam[int.Parse(itemIndex)].endTime;
                await Navigation.PushAsync(new OnlineExamPage(listOfCompletedExam[int.Parse(itemIndex)].id, formatedTime, listOfCompletedExam[int.Parse(itemIndex)].exam_duration));
            } else {
                formatedTime = listOfUpcomingExam[int.Parse(itemIndex)].startTime + " To " + listOfUpcomingExam[int.Parse(itemIndex)].endTime;
                await Navigation.PushAsync(new OnlineExamPage(listOfUpcomingExam[int.Parse(itemIndex)].id, formatedTime, listOfUpcomingExam[int.Parse(itemIndex)].exam_duration));
            }
        }

        // Show instruction popup
        private async void ShowInstructionAlert() {
            // Passes MesInstructionPopup so the popup can report back on the message this page
            // subscribes to.
            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new PopupPages.OEInstructionPopupPage(MesInstructionPopup), true);
        }

        public async void CloseLoadingIndicator() {
            // Pops only when the popup stack is non-empty, so calling it with no popup open does
            // nothing.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0) {
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            }
        }

        // Sorting of completed and upcoming list according to date and time
        public void SetPaperListmodel(Newtonsoft.Json.Linq.JObject jObj) {
            // Cleared so syllabus entries from an earlier reply do not stay behind.
            storedData.Clear();
            foreach (Newtonsoft.Json.Linq.JToken item in (Newtonsoft.Json.Linq.JArray)jObj["result"]) {
                Velvetec.Models.OEExamListForStudent examModel = new Velvetec.Models.OEExamListForStudent();
                examModel.id = (string)item["id"];
                examModel.course = (string)item["course"];
                examModel.course_id = (string)item["course_id"];
                examModel.batch = (string)item["batch"];
                examModel.batch_id = (string)item["batch_id"];
                examModel.subject = (string)item["subject"];
                examModel.subject_id = (string)item["subject_id"];
                examModel.paper_id = (string)item["paper_id"];
                examModel.paper_name = (string)item["paper_name"];
                examModel.paper_course = (string)item["paper_course"];
                Newtonsoft.Json.Linq.JArray jArray = (Newtonsoft.Json.Linq.JArray)item["paper_subject"];
                // Joins the subject names with ", ": ["A", "B", "C"] gives "A, B, C". An empty
                // array leaves paper_subject unset.
                for (int i = 0; i < jArray.Count; i++) {
                    if (i == 0) {
                        examModel.paper_subject = (string)jArray[i];
                    } else {
                        examModel.paper_subject = examModel.paper_subject + ", " + (string)jArray[i];
                    }
                }
                examModel.totalMarks = (string)item["totalMarks"];
                examModel.questionCount = (string)item["questionCount"];
                examModel.examDate = Helpers.Utility.getDateForExamlist((string)item["examDate"]);
                examModel.startTime = Helpers.Utility.getTimeForExamlist((string)item["startTime"]);
                examModel.endTime = Helpers.Utility.getTimeForExamlist((string)item["endTime"]);
                examModel.exam_duration = (string)item["exam_duration"];
                // Joins the formatted date and start time; the sorts below parse this string with
                // the pattern "dd MMM, yyyy hh:mm tt", so the helper outputs must together match
                // it or ParseExact throws FormatException.
                examModel.exam_datetime = examModel.examDate + " " + examModel.startTime;
                Newtonsoft.Json.Linq.JArray syllabus = (Newtonsoft.Json.Linq.JArray)item["syllabus"];
                System.Collections.Generic.List<string> subjectNames = new System.Collections.Generic.List<string>();
                // Collects the distinct subject names in the order they first appear.
                foreach (Newtonsoft.Json.Linq.JToken item1 in syllabus) {
                    if (!subjectNames.Contains((string)item1["subject_name"])) {
                        subjectNames.Add((string)item1["subject_name"]);
                    }
                }
                Syllabuslist = new System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.Syllabus>();
                for (int i = 0; i < subjectNames.Count; i++) {
                    Velvetec.Models.Syllabus syllabusModel = new Velvetec.Models.Syllabus();
                    syllabusModel.subject_name = subjectNames[i];
                    // Groups the chapters under their subject: rows (A, ch1), (B, ch2), (A, ch3)
                    // give A with ch1 and ch3, then B with ch2. A chapter object is created for
                    // every row, but only matching ones are added.
                    foreach (Newtonsoft.Json.Linq.JToken item2 in syllabus) {
                        Velvetec.Models.SyllabusChildModel chapter = new Velvetec.Models.SyllabusChildModel();
                        if (subjectNames[i].Equals((string)item2["subject_name"])) {
                            chapter.chapter_name = (string)item2["chapter_name"];
                            chapter.language = (string)item2["language"];
                            syllabusModel.Add(chapter);
                        }
                    }
                    Syllabuslist.Add(syllabusModel);
                }
                // Dictionary.Add throws on a key that is already present, so exam ids must be
                // unique within one reply.
                storedData.Add(examModel.id, Syllabuslist);
                examModel.flag = (string)item["flag"];
                examModel.status = (string)item["status"];
                // Status "1" places the exam under Completed; any other value places it under
                // Upcoming.
                if (examModel.status.Equals("1")) {
                    listOfCompletedExam.Add(examModel);
                } else {
                    listOfUpcomingExam.Add(examModel);
                }
            }
            // Format date and time for sorting
            // Sorting of Completed Exams 
            int i_completedIndex = 0;
            int i_upcomingIndex = 0;
            // Completed exams are ordered latest first by their parsed start date and time.
            var dateParsedCompletedTest = listOfCompletedExam.OrderByDescending(x => DateTime.ParseExact(x.exam_datetime, "dd MMM, yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture)).ToList();
            // Replaces the collection instead of reordering it in place, which is why callers must
            // read the field again afterwards.
            listOfCompletedExam = new System.Collections.ObjectModel.ObservableCollection<Models.OEExamListForStudent>(dateParsedCompletedTest);
            foreach (Models.OEExamListForStudent item in listOfCompletedExam) {
                // index is the exam's 0-based position in its sorted list, the same position that
                // int.Parse(itemIndex) looks up.
                item.index = i_completedIndex;
                i_completedIndex++;
            }

            // Sorting of Upcoming Exams
            var dateParsedTest = listOfUpcomingExam.OrderBy(x => DateTime.ParseExact(x.exam_datetime, "dd MMM, yyyy hh:mm tt", System.Globalization.CultureInfo.InvariantCulture)).ToList();
            listOfUpcomingExam = new System.Collections.ObjectModel.ObservableCollection<Models.OEExamListForStudent>(dateParsedTest);
            foreach (Models.OEExamListForStudent item in listOfUpcomingExam) {
                item.index = i_upcomingIndex;
                i_upcomingIndex++;
            }
            // Upcoming is shown even if the Completed tab is selected; the message handler that
            // calls this method then sets the source for the selected tab.
            OEStudentListview.ItemsSource = listOfUpcomingExam;
        }

        // Start Exam button click
        private void StartExamButton_Tapped(object sender, EventArgs e) {
            // itemIndex is updated on every tap, even one that is then ignored. The request goes
            // out only if more than 500 ms have passed since the last accepted tap: with taps at
            // 1000 and 1300 ms the second is dropped, while one at 1600 ms is sent.
            current_timestamp = Helpers.Utility.GetTimeStampOfCurentDateMilli();
            //Prevent multiple click on button
            itemIndex = ((sender as Xamarin.Forms.Frame).ClassId).ToString();
            if ((current_timestamp - previous_timestamp) > 500) {
                previous_timestamp = Helpers.Utility.GetTimeStampOfCurentDateMilli();
                requestCheckAlreadyStarted();
            }
        }

        // For showing syllabus in List
        private void Syllabus_Tapped(object sender, EventArgs e) {
            // The ClassId of the tapped layout carries the exam id; the popup opens only when that
            // id has an entry in storedData.
            var exam_idSelected = ((sender as Xamarin.Forms.StackLayout).ClassId).ToString();
            if (!string.IsNullOrEmpty(exam_idSelected)) {
                if (storedData.ContainsKey(exam_idSelected)) {
                    Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new PopupPages.ManageExamPopupPage(storedData[exam_idSelected]), true);
                }
            }
        }

        //check user already started exam or not
        private void requestCheckAlreadyStarted() {
            string paramater = "";
            string serviceMethodPath = "";
            string user_id = "";
            // If no "id" property is stored, user_id stays empty and is still sent.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("id")) {
                user_id = Helpers.SharedPref.LoadApplicationProperty<string>("id");
            }
            if (IsCompletedSelected) {
                // The exam id comes from the selected tab's list at the position held in
                // itemIndex.
                paramater = "&user_id=" + user_id + "&device_id=" + App.DeviceId + "&exam_id=" + listOfCompletedExam[int.Parse(itemIndex)].id;
            } else {
                paramater = "&user_id=" + user_id + "&device_id=" + App.DeviceId + "&exam_id=" + listOfUpcomingExam[int.Parse(itemIndex)].id;
            }
            // The query parameters start with "&" and are appended straight to the method path.
            // The reply arrives under CheckalreadystartedMessage.
            serviceMethodPath = "/Onlineexam/Checkalreadystarted" + paramater;
            WebServices.CallWebService wc = new WebServices.CallWebService();
            wc.wsCallGet(serviceMethodPath, CheckalreadystartedMessage, true, true);
        }

        // List Click
        private void OEStudentListview_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e) {
            Velvetec.Models.OEExamListForStudent examModel = (Velvetec.Models.OEExamListForStudent)e.Item;
            // Only completed exams (status "1") whose flag is not "1" open the Reports page; other
            // taps do nothing.
            if (!examModel.flag.Equals("1")) {
                if (examModel.status.Equals("1")) {
                    var formatedTime = examModel.startTime + " To " + examModel.endTime;
                    Navigation.PushAsync(new Velvetec.Views.Reports(examModel.id, formatedTime, false));
                }
            }
        }

        private void OEStudentListview_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e) {
            // Clearing the selection raises ItemSelected again with null; the null check makes
            // that second call do nothing.
            if (e.SelectedItem != null) {
                ((Xamarin.Forms.ListView)sender).SelectedItem = null; // de-select the row 
            }
        }

        // Completed Exam Selection
        private void completed_container_Tapped(object sender, EventArgs e) {
            // The tab is marked before the list is checked, so an empty Completed list still shows
            // as selected, with NolistFound visible.
            IsCompletedSelected = true;
            if (listOfCompletedExam.Count > 0) {
                OEStudentListview.ItemsSource = listOfCompletedExam;
                OEStudentListview.IsVisible = true;
                NolistFound.IsVisible = false;
            } else {
                OEStudentListview.IsVisible = false;
                NolistFound.IsVisible = true;
            }
        }

        // Upcoming Exam Selection
        private void upcoming_container_Tapped(object sender, EventArgs e) {
            // Same as the Completed tab, but for the upcoming list.
            IsCompletedSelected = false;
            if (listOfUpcomingExam.Count > 0) {
                OEStudentListview.ItemsSource = listOfUpcomingExam;
                OEStudentListview.IsVisible = true;
                NolistFound.IsVisible = false;
            } else {
                OEStudentListview.IsVisible = false;
                NolistFound.IsVisible = true;
            }
        }
        
        // Get Exam list API calling
        public void GetExamList() {
            string user_id = "";
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("id")) {
                user_id = Helpers.SharedPref.LoadApplicationProperty<string>("id");
            }
            WebServices.CallWebService wc = new WebServices.CallWebService();
            // The reply is delivered under MesExamList, where the subscribed handler fills and
            // shows the lists.
            string serviceMethodPath = "/Onlineexam/Examliststudents&user_id=" + user_id;
            wc.wsCallGet(serviceMethodPath, MesExamList, true, true);
        }

        // Performance: the subject-wise chart of the student's completed exams (nothing else opens it)
        private void Performance_Clicked(object sender, EventArgs e) {
            // Sets that page's static flag so it fetches fresh data when it appears.
            OEPerformancePage.IsWebServiceCall = true;
            Navigation.PushAsync(new OEPerformancePage());
        }

        // Refresh button - reloads the list and selects the upcoming tab
        private void BtnRefreshList_Tapped(object sender, EventArgs e) {
            GetExamList();
            // The tab switches to Upcoming right away; since the request completes later, the
            // reply handler then shows the upcoming list.
            IsCompletedSelected = false;
        }
    }
}
