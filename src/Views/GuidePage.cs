/*
 * Lets the user narrow down from course to subject to chapter, each level fetched from a web
 * service, and opens the topics page for a tapped chapter. OnAppearing starts a chain of requests.
 * When GetUserType is true it fetches courses (1), and each reply picks its first entry and
 * requests the next level: subjects (2), then chapters (3). Otherwise it fetches the stored user's
 * subjects (4) and then chapters. Replies and filter-popup choices arrive as MessagingCenter
 * messages, which are subscribed in OnAppearing and unsubscribed in OnDisappearing, so only a
 * visible page reacts to them.
 */
namespace Velvetec.Views {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Velvetec.Helpers;
    using Velvetec.Models;
    using Velvetec.PopupPages;
    using Velvetec.WebServices;
    using Newtonsoft.Json.Linq;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class GuidePage : global::Xamarin.Forms.ContentPage {

        /// <summary>
        /// Static, so all instances share it. OnAppearing refetches when it is true and only
        /// rebinds the existing chaptersList when it is false. It then resets the flag to true, so
        /// a false value lasts for one appearance only.
        /// </summary>
        public static bool IsWebServiceCall = true;

        private List<string> chapterName;

        /// <summary>
        /// Filled from the course reply and handed to the course popup. Entry 0 is the one the
        /// chain selects automatically.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> courseList;

        /// <summary>
        /// Filled by either subject reply, the course-based one or the student one, and handed to
        /// the subject popup.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> subjectsList;

        /// <summary>
        /// Bound to chaptersListview. It is kept between appearances so the rebind path can show it
        /// again without a request.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> chaptersList;

        /// <summary>
        /// These names serve as MessagingCenter keys and are also passed to CallWebService or the
        /// popup as the message to send back. Each subscription only fires if the sender uses the
        /// same string.
        /// </summary>
        private readonly string MesGetCourseList = "GetCoursesList";

        private readonly string MesGetSubjectList = "GetSubjectsList";

        private readonly string MesChapterList = "ChaptersListMes";

        private readonly string MesGetCourseListForStudent = "GetCourseListForStudent";

        private readonly string MesStandardSelection = "StandardSelectionFilter";

        private readonly string MesSubjectSelection = "SubjectSelectionFilter";

        public GuidePage() {
            InitializeComponent();
            IsWebServiceCall = true; // a new page has no chapters to rebind
            NavigationPage.SetBackButtonTitle(this, "");
            chapterName = new List<string>();
            courseList = new ObservableCollection<SelectionFromListModel>();
            subjectsList = new ObservableCollection<SelectionFromListModel>();
            chaptersList = new ObservableCollection<SelectionFromListModel>();
            // The student path (request 4) has no course level, so its course filter is hidden.
            if (!NavigationDrawerPage.GetUserType()) {
                SelectStandardContainer.IsVisible = false;
            }
        }

        protected override void OnAppearing() {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            if (IsWebServiceCall) {
                if (NavigationDrawerPage.GetUserType()) {
                    WebServiceCall(1, "", "", false);
                } else {
                    WebServiceCall(4, "", "", false);
                }
            } else {
                chaptersListview.ItemsSource = chaptersList;
            }
            IsWebServiceCall = true;

            // Subscribing here and unsubscribing in OnDisappearing keeps handlers attached only
            // while the page is shown. Each subscription is registered again on every appearance.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetCourseList, (sender, jObj) => {
                // Code 200 is handled as data and 201 as no records. Any other code leaves the
                // page unchanged.
                if ((int)jObj["code"] == 200) {
                    chaptersListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    JArray result = (JArray)jObj["result"];
                    courseList.Clear();
                    // Only index 0 is marked selected, matching the automatic pick of the first
                    // course below.
                    for (int index = 0; index < result.Count; index++) {
                        JObject item = (JObject)result[index];
                        courseList.Add(new SelectionFromListModel {
                            Id = (string)item["id"],
                            Text = (string)item["name"],
                            IsSelected = index == 0
                        });
                    }
                    // For example, with courses [A, B] the label shows A and subjects are
                    // requested for A's id. An empty result stops the chain at this step.
                    if (courseList.Count != 0) {
                        lblStandardFilter.Text = courseList[0].Text;
                        WebServiceCall(2, courseList[0].Id, "", false);
                    }
                } else if ((int)jObj["code"] == 201) {
                    lblStandardFilter.Text = "Select Course";
                    lblSubjectFilter.Text = "Select Subject";
                    chaptersListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                    // Pops the topmost popup, because a 201 ends the chain here and no later reply
                    // will close it.
                    CloseLoadingIndicator();
                }
            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetSubjectList, (sender, jObj) => {
                if ((int)jObj["code"] == 200) {
                    chaptersListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    JArray result = (JArray)jObj["result"];
                    subjectsList.Clear();
                    for (int index = 0; index < result.Count; index++) {
                        JObject item = (JObject)result[index];
                        subjectsList.Add(new SelectionFromListModel {
                            Id = (string)item["id"],
                            Text = (string)item["name"],
                            IsSelected = index == 0
                        });
                    }
                    if (subjectsList.Count != 0) {
                        lblSubjectFilter.Text = subjectsList[0].Text;
                        // Request 3 uses only the subject id, so the course id passed here does
                        // not change the request.
                        WebServiceCall(3, courseList[0].Id, subjectsList[0].Id, false);
                    }
                } else if ((int)jObj["code"] == 201) {
                    lblSubjectFilter.Text = "Select Subject";
                    chaptersListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                    CloseLoadingIndicator();
                }
            });

            // On 200, the list is cleared before setAllData appends, so chapters from an earlier
            // subject do not remain. On 201, the list is only hidden and its old items stay in
            // chaptersList.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesChapterList, (sender, jObj) => {
                if ((int)jObj["code"] == 200) {
                    chaptersList.Clear();
                    chaptersListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    setAllData(jObj);
                } else if ((int)jObj["code"] == 201) {
                    chaptersListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            });

            // The student reply fills subjectsList, not courseList. The course popup therefore
            // never opens on this path.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetCourseListForStudent, (sender, jObj) => {
                if ((int)jObj["code"] == 200) {
                    chaptersListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                    JArray result = (JArray)jObj["result"];
                    subjectsList.Clear();
                    for (int index = 0; index < result.Count; index++) {
                        JObject item = (JObject)result[index];
                        subjectsList.Add(new SelectionFromListModel {
                            Id = (string)item["id"],
                            Text = (string)item["name"],
                            IsSelected = index == 0
                        });
                    }
                    if (subjectsList.Count != 0) {
                        lblSubjectFilter.Text = subjectsList[0].Text;
                        WebServiceCall(3, "", subjectsList[0].Id, false);
                    }
                } else if ((int)jObj["code"] == 201) {
                    CloseLoadingIndicator();
                    lblSubjectFilter.Text = "Select Subject";
                    chaptersListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            });

            // A course picked in the popup restarts the chain at the subject level for that
            // course. It passes true as the popup flag, unlike the automatic calls.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection, (sender, arg) => {
                if (arg != null) {
                    lblStandardFilter.Text = arg.Text;
                    WebServiceCall(2, arg.Id, "", true);
                }
            });

            // A subject picked in the popup requests chapters for that subject directly.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection, (sender, arg) => {
                if (arg != null) {
                    lblSubjectFilter.Text = arg.Text;
                    WebServiceCall(3, "", arg.Id, true);
                }
            });
        }

        /// <summary>
        /// Appends to chaptersList without clearing it, so callers must clear first. Each chapter
        /// keeps its language, and all chapters start unselected.
        /// </summary>
        private void setAllData(JObject jObj) {
            foreach (JToken chapter in (JArray)jObj["result"]) {
                chaptersList.Add(new SelectionFromListModel {
                    Id = (string)chapter["id"],
                    Text = (string)chapter["chapter_name"],
                    language = (string)chapter["language"],
                    IsSelected = false
                });
            }
            chaptersListview.ItemsSource = chaptersList;
        }

        /// <summary>
        /// The number selects the request: 1 courses, 2 subjects of a course, 3 chapters of a
        /// subject, 4 a student's subjects. Each query begins with "&amp;" and is appended to the
        /// path, so subject id "7" gives "/papergenerator/getchapters&amp;subject_id=7". Any other
        /// number sends nothing. IsFromPopupPage is forwarded only for 2 and 3, while 1 and 4 pass
        /// true.
        /// </summary>
        private void WebServiceCall(int webServiceNumber, string selectedCourseId, string selectedSubjectId, bool IsFromPopupPage) {
            switch (webServiceNumber) {
                case 1: {
                    CallWebService service = new CallWebService();
                    service.wsCallGet("/papergenerator/Getcourses", MesGetCourseList, true, false);
                    break;
                }
                case 2: {
                    string query = "&course_id=" + selectedCourseId;
                    CallWebService service = new CallWebService();
                    service.wsCallGet("/papergenerator/Getsubjects" + query, MesGetSubjectList, IsFromPopupPage, false);
                    break;
                }
                case 3: {
                    string query = "&subject_id=" + selectedSubjectId;
                    CallWebService service = new CallWebService();
                    service.wsCallGet("/papergenerator/getchapters" + query, MesChapterList, IsFromPopupPage, true);
                    break;
                }
                case 4: {
                    // If no "id" property is stored, the request is sent with an empty user_id.
                    string userId = "";
                    if (Application.Current.Properties.ContainsKey("id")) {
                        userId = SharedPref.LoadApplicationProperty<string>("id");
                    }
                    string query = "&user_id=" + userId;
                    CallWebService service = new CallWebService();
                    service.wsCallGet("/Studymaterial/Getstudentsubjects" + query, MesGetCourseListForStudent, true, false);
                    break;
                }
            }
        }

        private void StandardFilter_Tapped(object sender, EventArgs e) {
            // With no courses loaded, tapping the filter does nothing.
            if (courseList.Count != 0) {
                PopupNavigation.PushAsync(new StandardFilterPopupPage(MesStandardSelection, Constants.SelectCourse, courseList), true);
            }
        }

        private void SubjectFilter_Tapped(object sender, EventArgs e) {
            if (subjectsList.Count != 0) {
                PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelection, Constants.SelectSubject, subjectsList), true);
            }
        }

        private void chaptersListview_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            // Clearing the selection right away keeps no row highlighted and lets the same row be
            // tapped again. Navigation is handled in ItemTapped.
            if (e.SelectedItem != null) {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private void chaptersListview_ItemTapped(object sender, ItemTappedEventArgs e) {
            SelectionFromListModel chapter = (SelectionFromListModel)e.Item;
            if (chapter != null) {
                // Only the chapter id is passed to the topics page.
                Navigation.PushAsync(new GuideTopicsDownloadPage(chapter.Id));
            }
        }

        /// <summary>
        /// Removes all six subscriptions. Any reply that arrives while another page is on top is
        /// therefore dropped.
        /// </summary>
        protected override void OnDisappearing() {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetCourseList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetSubjectList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesChapterList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetCourseListForStudent);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection);
        }

        /// <summary>
        /// async void, so callers cannot await it. It pops the topmost popup with animation, and
        /// only when at least one popup is open.
        /// </summary>
        public async void CloseLoadingIndicator() {
            if (PopupNavigation.PopupStack.Count > 0) {
                await PopupNavigation.PopAsync(true);
            }
        }
    }
}
