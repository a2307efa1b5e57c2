/*
 * Builds and runs the form for creating a question paper: a title, a standard, subjects, a
 * difficulty level, marks, an optional database, and a question count per subject. The constructor
 * fills fixed level, marks and database option lists and collapses the two subject lists to zero
 * height. OnAppearing registers MessagingCenter handlers and, when isWsCall is set, asks
 * ManagePaperPage to fetch standards. The standards reply selects the first standard and requests
 * its subjects, and popup choices come back as messages that update the labels. Ticking a subject
 * adds or removes a row in QueNumbersList, and SelectQuestion_Tapped validates everything before
 * opening SelectChapterTopicPage.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FFImageLoading.Forms;
using Velvetec.Droid;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Java.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust;

namespace Velvetec.Views
{
    public partial class CreatePaperPage : ContentPage
    {
        /// <summary>
        /// Subjects of the current standard. The subjects reply replaces this with a new instance,
        /// so the list view's ItemsSource is set again each time.
        /// </summary>
        ObservableCollection<SubjectsModel> SubjectList;
        ObservableCollection<SelectionFromListModel> StandardList;
        ObservableCollection<SelectionFromListModel> QueLevelList;
        ObservableCollection<SelectionFromListModel> QueMarksList;
        ObservableCollection<SelectionFromListModel> DatabaseList;
        /// <summary>
        /// One row per ticked subject, matched by subject name. The rows carry the entered question
        /// counts and are handed to SelectChapterTopicPage.
        /// </summary>
        ObservableCollection<NumberofQuestionsModel> QueNumbersList;

        // Define common constatnts

        const double height = 40;
        /// <summary>
        /// Message names are passed to ManagePaperPage's fetch calls and also used as subscription
        /// keys, so CallWebService replies reach the handlers registered in subscriber.
        /// </summary>
        public const string MesStandardListForCreate = "StandardListForCreate";
        public const string MesSubjectListForCreate = "SubjectListForCreate";

        /// <summary>
        /// Static, so it is shared by every instance of the page. When true, OnAppearing fetches
        /// the standards again; nothing in this class changes it.
        /// </summary>
        public static bool isWsCall = true;

        /// <summary>
        /// Used only for its web service helpers: GetStandardList, GetSubjectList and
        /// SetStandardAndSubject.
        /// </summary>
        ManagePaperPage managePaper = new ManagePaperPage();
        public bool IsToShowDatabaseSelector = false;

        public CreatePaperPage()
        {
            InitializeComponent();


            NavigationPage.SetBackButtonTitle(this, "");

            // Both subject lists start at zero height and grow once subjects load or are ticked.
            SubjectSelectionContainer.HeightRequest = 0;
            SubjectsListview.HeightRequest = 0;
            no_of_ques_listview_container.HeightRequest = 0;
            NumberOfQueListview.HeightRequest = 0;

            // The stored "questionbank" flag is read only when the "IsLoggedIn" key exists;
            // otherwise the selector stays hidden and isValidate skips the database check.
            if (Application.Current.Properties.ContainsKey("IsLoggedIn"))
            {
                IsToShowDatabaseSelector = SharedPref.LoadApplicationProperty<bool>("questionbank");
            }
            lblDatabaseText.IsVisible = IsToShowDatabaseSelector;
            DatabaseSelection.IsVisible = IsToShowDatabaseSelector;
            ErrDatabaseSelectionContainer.IsVisible = IsToShowDatabaseSelector;

            SubjectList = new ObservableCollection<SubjectsModel>();
            StandardList = new ObservableCollection<SelectionFromListModel>();
            QueLevelList = new ObservableCollection<SelectionFromListModel>();
            QueMarksList = new ObservableCollection<SelectionFromListModel>();
            DatabaseList = new ObservableCollection<SelectionFromListModel>();
            QueNumbersList = new ObservableCollection<NumberofQuestionsModel>();

            // Level options. "Select All" (Id "0") starts selected. The Ids of Easy, Medium and
            // Hard run downward, and the chosen Id is what goes to the next page.
            var allLevel = new SelectionFromListModel();
            allLevel.Id = "0";
            allLevel.Text = "Select All";
            allLevel.IsSelected = true;

            var levelLight = new SelectionFromListModel();
            levelLight.Id = "3";
            levelLight.Text = "Easy";
            levelLight.IsSelected = false;

            var levelModerate = new SelectionFromListModel();
            levelModerate.Id = "2";
            levelModerate.Text = "Medium";
            levelModerate.IsSelected = false;

            var levelTough = new SelectionFromListModel();
            levelTough.Id = "1";
            levelTough.Text = "Hard";
            levelTough.IsSelected = false;

            QueLevelList.Add(allLevel);
            QueLevelList.Add(levelLight);
            QueLevelList.Add(levelModerate);
            QueLevelList.Add(levelTough);


            // Marks options. The Id is the zero-based position and the Text is the mark value from
            // 1 to 5; the next page receives the label text, not the Id.
            var mark = new SelectionFromListModel();
            mark.Id = "0";
            mark.Text = "1";
            mark.IsSelected = true;

            var mark1 = new SelectionFromListModel();
            mark1.Id = "1";
            mark1.Text = "2";
            mark1.IsSelected = false;

            var mark2 = new SelectionFromListModel();
            mark2.Id = "2";
            mark2.Text = "3";
            mark2.IsSelected = false;

            var mark3 = new SelectionFromListModel();
            mark3.Id = "3";
            mark3.Text = "4";
            mark3.IsSelected = false;

            var mark4 = new SelectionFromListModel();
            mark4.Id = "4";
            mark4.Text = "5";
            mark4.IsSelected = false;

            QueMarksList.Add(mark);
            QueMarksList.Add(mark1);
            QueMarksList.Add(mark2);
            QueMarksList.Add(mark3);
            QueMarksList.Add(mark4);
            // Database options. The first entry has Id "0" and starts selected; the second uses
            // App.OrganizationId as its Id and Constants.project_name as its text.
            var velvetec = new SelectionFromListModel();
            velvetec.Id = "0";
            velvetec.Text = "Velvetec";
            velvetec.IsSelected = true;

            var school = new SelectionFromListModel();
            school.Id = App.OrganizationId;
            school.Text = Constants.project_name;
            school.IsSelected = false;

            DatabaseList.Add(velvetec);
            DatabaseList.Add(school);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            ManagePaperPage.IsCallWs = false;
            SelectChapterTopicPage.isWsCall = true;
            // Handlers are registered before the standards request is sent, so the reply finds its
            // subscriber.
            subscriber();
            if (CreatePaperPage.isWsCall)
                managePaper.GetStandardList(MesStandardListForCreate);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();


            // Removes the handlers for these keys while the page is hidden; OnAppearing registers
            // them again.
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "SubjectList");

            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "StandardList");

            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesStandardListForCreate);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesSubjectListForCreate);
        }
        public void subscriber()
        {
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "SubjectList", (s, obj) =>
            {

            });

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "LevelList", (s, obj) =>
            {
                lblErrLevelSelection.Text = " ";
                lblLevel.Text = obj.Text;
            });

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "MarksList", (s, obj) =>
            {
                lblErrMarkSelection.Text = " ";
                lblMark.Text = obj.Text;
            });

            // Choosing a standard discards the current subjects and question rows, then fetches
            // the subjects of the chosen standard.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "StandardList", (s, obj) =>
            {
                lblErrStandardSelection.Text = " ";
                lblStandard.Text = obj.Text;
                SubjectList.Clear();
                QueNumbersList.Clear();
                managePaper.GetSubjectList(true, obj.Id, MesSubjectListForCreate, true);
            });

            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "DatabasesList", (s, obj) =>
            {
                lblErrStandardSelection.Text = " ";
                lblDatabase.Text = obj.Text;
            });

            // Handles the standards reply. Code 200 with items selects the first standard, resets
            // every label to its list's first entry, and requests that standard's subjects. Code
            // 200 with no items, or code 201, closes the loading popup and shows an alert. Any
            // other code is ignored.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesStandardListForCreate, async (s, jObj) =>
            {

                if ((int)jObj["code"] == 200)
                {
                    StandardList.Clear();
                    // The collection is replaced by a new instance, so later standard popups
                    // receive the freshly parsed list.
                    StandardList = managePaper.SetStandardAndSubject(jObj);
                    if (StandardList.Count != 0)
                    {
                        StandardList[0].IsSelected = true;
                        lblStandard.Text = StandardList[0].Text;
                        lblLevel.Text = QueLevelList[0].Text;
                        lblMark.Text = QueMarksList[0].Text;
                        lblDatabase.Text = DatabaseList[0].Text;
                        // Question rows belong to the old subjects, so they are cleared before the
                        // subject request.
                        QueNumbersList.Clear();
                        managePaper.GetSubjectList(false, StandardList[0].Id, MesSubjectListForCreate, true);
                    }
                    else
                    {
                        CloseLoadingIndicator();
                        await DisplayAlert(Constants.ManagePaperTitle, Constants.Nocourse, "OK");
                    }
                }
                else if ((int)jObj["code"] == 201)
                {
                    CloseLoadingIndicator();
                    await DisplayAlert(Constants.ManagePaperTitle, (string)jObj["result"], "OK");
                }
            });

            // Handles the subjects reply: it rebuilds SubjectList, binds it and sizes the list.
            // For example, 7 subjects cap the height at 160. An empty result or code 201 closes
            // the loading popup and alerts.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesSubjectListForCreate, async (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    SubjectList.Clear();
                    SubjectList = SetStandardAndSubject(jObj);
                    if (SubjectList.Count != 0)
                    {
                        SubjectsListview.ItemsSource = SubjectList;
                        if (SubjectList.Count <= 5)
                        {
                            SubjectSelectionContainer.HeightRequest = height * SubjectList.Count;
                            SubjectsListview.HeightRequest = height * SubjectList.Count;
                        }
                        else
                        {
                            SubjectSelectionContainer.HeightRequest = 160;
                            SubjectsListview.HeightRequest = 160;
                        }
                    }
                    else
                    {
                        CloseLoadingIndicator();
                        await DisplayAlert(Constants.ManagePaperTitle, Constants.Nosubject, "OK");
                    }
                }
                else if ((int)jObj["code"] == 201)
                {
                    CloseLoadingIndicator();
                    await DisplayAlert(Constants.ManagePaperTitle, (string)jObj["result"], "OK");
                }
            });
        }
        /// <summary>
        /// Turns each element of the "result" array into a SubjectsModel holding its "id" and
        /// "name". ItemIndex is the element's position as text, so the third element gets "2". All
        /// subjects start unticked.
        /// </summary>
        public ObservableCollection<SubjectsModel> SetStandardAndSubject(JObject jObj)
        {
            ObservableCollection<SubjectsModel> SubjectList = new ObservableCollection<SubjectsModel>();

            JArray arr = (JArray)jObj["result"];

            for (int i = 0; i < arr.Count; i++)
            {
                JObject resultJson = (JObject)arr[i];

                var subject = new SubjectsModel();
                subject.subject_id = (string)resultJson["id"];
                subject.subject_name = (string)resultJson["name"];
                subject.ItemIndex = i.ToString();
                subject.IsSelected = false;
                SubjectList.Add(subject);
            }

            return SubjectList;
        }
        /// <summary>
        /// Pops only the top popup, and only when the popup stack is not empty. Because the method
        /// is async void, callers do not wait for the pop to finish.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync();
            }
        }
        /// <summary>
        /// Hides the keyboard and clears the title error once a title is typed. If validation
        /// passes, every error label is cleared and the selected standard, level and database are
        /// read through their IsSelected flags.
        /// </summary>
        void SelectQuestion_Tapped(object sender, EventArgs e)
        {
            MainActivity.HideKeyboard();
            if (!string.IsNullOrWhiteSpace(etBluePrintTitle.Text))
            {
                lblErrBPtitle.Text = " ";
            }
            if (isValidate())
            {
                lblErrBPtitle.Text = " ";
                lblErrStandardSelection.Text = " ";
                lblErrSubjectSelection.Text = " ";
                lblErrLevelSelection.Text = " ";
                lblErrMarkSelection.Text = " ";
                lblErrDatabaseSelection.Text = " ";
                lblErrNoOfQues.Text = " ";
                // SingleOrDefault expects at most one selected item in each list and throws if
                // there are several. The Id reads that follow need one selected item to exist.
                var StandardObj = StandardList.SingleOrDefault(t => t.IsSelected == true);

                var level = QueLevelList.SingleOrDefault(t => t.IsSelected == true);

                var database = DatabaseList.SingleOrDefault(t => t.IsSelected == true);
                // The marks value goes as the label text. The question rows are passed as the same
                // collection instance.
                this.Navigation.PushAsync(new SelectChapterTopicPage(QueNumbersList, etBluePrintTitle.Text, StandardObj.Id, level.Id, lblMark.Text, database.Id));
            }
        }


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which sets its own error
        /// label. The order is: title not blank, standard not the placeholder, at least one subject
        /// ticked, database chosen when the selector is shown, at least one question row, and no
        /// row with zero questions. Any exception returns false.
        /// </summary>
        public bool isValidate()
        {
            bool IsChangedSelection = false;
            try
            {
                // With no subjects loaded, IsChangedSelection stays false, so the subject error is
                // reported.
                if (SubjectList.Count > 0)
                {
                    IsChangedSelection = SubjectList.Any(x => x.IsSelected);
                }
                if (string.IsNullOrWhiteSpace(etBluePrintTitle.Text))
                {
                    lblErrBPtitle.Text = Constants.ErrTitle;
                    return false;
                }
                else if (lblStandard.Text == Constants.stddropdwontxt)
                {
                    lblErrStandardSelection.Text = Constants.ErrSelectStandard;
                    return false;
                }
                else if (!IsChangedSelection)
                {
                    lblErrSubjectSelection.Text = Constants.ErrSelectSubject;
                    return false;
                }
                else if (IsToShowDatabaseSelector && lblDatabase.Text == Constants.databasedropdwontxt)
                {
                    lblErrDatabaseSelection.Text = Constants.ErrSelectDatabase;
                    return false;
                }
                else if (QueNumbersList.Count == 0)
                {
                    lblErrNoOfQues.Text = Constants.SelectSubjectMes;
                    lblErrNoOfQues.Focus();

                    return false;
                }
                else if (QueNumbersList.Count != 0)
                {
                    try
                    {
                        // Any row with a count of zero fails, so rows with 5 and 0 questions show
                        // the question count error.
                        var isValidQue = QueNumbersList.Any(x => x.NumberOfQuestions == 0 || x.NumberOfQuestions.ToString() == null);

                        if (isValidQue)
                        {
                            lblErrNoOfQues.Text = Constants.EnterNumberOfQuestionMes;
                            lblErrNoOfQues.Focus();
                            return false;
                        }
                        return true;

                    }
                    catch (Exception)
                    {

                        return false;
                    }

                }
                else
                    return true;
            }
            catch (Exception)
            {

                return false;
            }
        }

        /// <summary>
        /// Only shows errors: first when no standard is chosen, then when the chosen standard has
        /// no subjects.
        /// </summary>
        void subjectSelection_Tapped(object sender, EventArgs e)
        {
            if (lblStandard.Text == Constants.stddropdwontxt)
            {
                lblErrStandardSelection.Text = Constants.ErrFirstStd;
            }
            else if (SubjectList.Count == 0)
            {
                lblErrSubjectSelection.Text = Constants.ErrNoSub;
            }
        }
        void standardSelection_Tapped(object sender, EventArgs e)
        {
            if (StandardList.Count == 0)
            {
                lblErrStandardSelection.Text = Constants.ErrNoStd;
            }
            else
            {

                // The popup reports its choice under the "StandardList" key, which the handler in
                // subscriber receives.
                PopupNavigation.PushAsync(new StandardFilterPopupPage("StandardList", Constants.SelectCourse, StandardList));

            }
        }

        void levelSelection_Tapped(object sender, EventArgs e)
        {
            // The "LevelList" key matches the subscription that updates lblLevel.
            PopupNavigation.PushAsync(new StandardFilterPopupPage("LevelList", Constants.SelectLevel, QueLevelList));
        }


        void SubjectsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        void SubjectsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// The tapped image's ClassId is read as an index into SubjectList, so it must hold a valid
        /// position.
        /// </summary>
        void SubjectSelector_Tapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(((CachedImage)sender).ClassId))
            {
                var selectedIndex = Convert.ToInt32(((CachedImage)sender).ClassId);
                // Flips the ticked state, then looks up the existing row by subject name.
                // SingleOrDefault throws if two rows share a name.
                SubjectList[selectedIndex].IsSelected = !SubjectList[selectedIndex].IsSelected;

                var Id = QueNumbersList.SingleOrDefault(x => x.NameOfSubject.Equals(SubjectList[selectedIndex].subject_name));

                // Ticking adds a row only when none exists. Unticking removes the row found; if
                // there is none, IndexOf(null) returns -1 and nothing is removed.
                if (SubjectList[selectedIndex].IsSelected == true)
                {
                    if (Id == null)
                    {
                        var objSelectedSub = new NumberofQuestionsModel();
                        objSelectedSub.IdOfSubject = SubjectList[selectedIndex].subject_id;
                        objSelectedSub.NameOfSubject = SubjectList[selectedIndex].subject_name;
                        objSelectedSub.ItemIndex = selectedIndex.ToString();
                        QueNumbersList.Add(objSelectedSub);
                    }
                }
                else
                {
                    var graphIndex = QueNumbersList.IndexOf(Id);
                    if (graphIndex != -1)
                    {
                        QueNumbersList.RemoveAt(graphIndex);
                    }
                }

                NumberOfQueListview.ItemsSource = QueNumbersList;

                // Sized by row count: two ticked subjects give 80, while six or more are fixed at
                // 160.
                if (QueNumbersList.Count <= 5)
                {
                    no_of_ques_listview_container.HeightRequest = height * QueNumbersList.Count;
                    NumberOfQueListview.HeightRequest = height * QueNumbersList.Count;
                }
                else
                {
                    no_of_ques_listview_container.HeightRequest = 160;
                    NumberOfQueListview.HeightRequest = 160;
                }

            }
        }

        /// <summary>
        /// Totals the entered counts each time a count entry loses focus, so rows of 10 and 5 show
        /// "15".
        /// </summary>
        void entry_no_of_question_Unfocused(object sender, FocusEventArgs e)
        {
            var totalQue = QueNumbersList.Sum(x => x.NumberOfQuestions);
            lblTotal_questions_of_subjects.Text = totalQue.ToString();

        }

        void marksSelection_Tapped(object sender, EventArgs e)
        {
            // The "MarksList" key matches the subscription that updates lblMark.
            PopupNavigation.PushAsync(new StandardFilterPopupPage("MarksList", Constants.marksDropdownTitle, QueMarksList));
        }

        void DatabaseSelection_Tapped(object sender, EventArgs e)
        {
            // The "DatabasesList" key matches the subscription that updates lblDatabase.
            PopupNavigation.PushAsync(new StandardFilterPopupPage("DatabasesList", Constants.databaseDropdownTitle, DatabaseList));
        }
    }
}
