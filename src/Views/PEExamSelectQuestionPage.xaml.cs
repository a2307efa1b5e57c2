/*
 * Lets the user pick chapters and topics from one or more subject packages, then builds and saves
 * an exam from that choice and opens it. Each package's chapters are read from a SQLite file named
 * after its id, and a chapter's topics are loaded only the first time its header checkbox or
 * expander is used. The current subject's full state lives in _AllGroupList and is kept per
 * subject in _AllQuestionsList. The ListView is bound to _ExpandedGroupList, a rebuilt copy that
 * carries topics only for expanded chapters. Header and row cells report taps through
 * MessagingCenter messages, subscribed in OnAppearing and dropped in OnDisappearing. On Next,
 * IsValidate checks that every package has a selection, GetAndSaveExamQuestionsList gathers
 * questions, SaveQuestions writes the exam, and the practice or actual exam page is pushed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.DBModels;
using Velvetec.Helpers;
using System.Threading.Tasks;
using Velvetec.PopupPages;
using Velvetec.Models;
using Velvetec.CustomViewCells;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEExamSelectQuestionPage : ContentPage
    {
        /// <summary>
        /// One entry per package, built by DisplaySelectedSubject with Id set to pkg_id. The
        /// flagged entry decides which subject is shown first, and the whole list drives validation
        /// and question gathering.
        /// </summary>
        ObservableCollection<SelectionFromListModel> selectedSubjectList;
        private const string MesSubjectSelection = "SelectSubject";
        List<PackageMasterModel> _packageList = new List<PackageMasterModel>();
        int _totalQuestion;
        /// <summary>
        /// selectedIndex is the chapter index named by the latest header message, and GetTopics
        /// reads it instead of its own parameter. isWrongQuestions equal to 1 switches question
        /// gathering to the wrong-question queries.
        /// </summary>
        int subjectId, selectedIndex, isWrongQuestions;
        /// <summary>
        /// Exam length in minutes, as text; SaveQuestions parses it and stores the length in
        /// seconds.
        /// </summary>
        string timeduration;
        bool isExamTypePractice;
        /// <summary>
        /// Set by SaveQuestions from the saved exam row and 0 until then; Next_Tapped navigates
        /// only when the returned id is not 0.
        /// </summary>
        int ExamId;
        List<question_master> _topicList = new List<question_master>();
        List<chapter_master> _chapterList = new List<chapter_master>();
        /// <summary>
        /// Master chapter groups of the current subject, each holding every topic loaded so far
        /// with its selection state. The message handlers index it by the GroupIndex carried in
        /// each cell message.
        /// </summary>
        ObservableCollection<PESelectQueGroupModel> _allGroupList;
        public ObservableCollection<PESelectQueGroupModel> _AllGroupList
        {
            get
            {
                if (_allGroupList == null) _allGroupList = new ObservableCollection<PESelectQueGroupModel>();
                return _allGroupList;
            }
            set
            {
                _allGroupList = value;
            }
        }
        /// <summary>
        /// The collection bound to the ListView: fresh header copies of _AllGroupList that hold
        /// topics only for expanded chapters, so collapsed chapters show as bare headers.
        /// </summary>
        ObservableCollection<PESelectQueGroupModel> _expandedGroupList;
        public ObservableCollection<PESelectQueGroupModel> _ExpandedGroupList
        {
            get
            {
                if (_expandedGroupList == null) _expandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
                return _expandedGroupList;
            }
            set { _expandedGroupList = value; }
        }
        /// <summary>
        /// Chapter groups per subject, keyed by subjectId as text, so selections survive a switch
        /// of subject. Validation and question gathering look entries up by each package's pkg_id,
        /// so the two keys match only when pkg_id is plain integer text.
        /// </summary>
        Dictionary<string, ObservableCollection<PESelectQueGroupModel>> _AllQuestionsList;
        /// <summary>
        /// Index of the chapter opened last, or -1 when none is open. Opening a different chapter
        /// collapses this one, so only one chapter is open at a time.
        /// </summary>
        private int prevIndex = -1;
        ObservableCollection<PESelectQueItemModel> _AllTopicList;
        /// <summary>
        /// Level id as text; it is parsed to int for every question query and passed on to the exam
        /// pages.
        /// </summary>
        private string levelid = "0";

        /// <summary>
        /// MessagingCenter delivers a message only to subscribers of the same name and sender type,
        /// so these strings link the handlers in OnAppearing to the cells' taps.
        /// </summary>
        private readonly string MesChildLayoutClicked = "ChildLayoutClicked";
        private readonly string MesCheckBoxClicked = "ChechBoxClicked";
        private readonly string MesTopicClicked = "TopicClicked";

        /// <summary>
        /// Stores the exam settings and resets every collection, so the page starts with no subject
        /// cached. ItemsSource is bound later, by DisplayChapterList.
        /// </summary>
        public PEExamSelectQuestionPage(List<PackageMasterModel> packageList, int totalQuestion, string _timeduration, bool _isExamTypePractice, int _isWrongQuestions, string _levelId)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            _packageList = new List<PackageMasterModel>();
            _chapterList = new List<chapter_master>();
            timeduration = _timeduration;
            isExamTypePractice = _isExamTypePractice;
            _packageList = packageList;
            _totalQuestion = totalQuestion;
            isWrongQuestions = _isWrongQuestions;
            levelid = _levelId;
            _AllQuestionsList = new Dictionary<string, ObservableCollection<PESelectQueGroupModel>>();
            _AllGroupList = new ObservableCollection<PESelectQueGroupModel>();
            _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
            // Chapter headers and topic rows are built from these cell types, and their taps come
            // back to this page as messages.
            SelectQuestionListView.GroupHeaderTemplate = new DataTemplate(typeof(PESelectQueGroupHeaderViewCell));
            _AllTopicList = new ObservableCollection<PESelectQueItemModel>();
            _topicList = new List<question_master>();
            SelectQuestionListView.ItemTemplate = new DataTemplate(typeof(PESelectQueItemViewCell));
        }
        /// <summary>
        /// Callback when page is appearing to initializing the list and bind data to view
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears any earlier validation error each time the page shows.
            lblErrSelectoption.Text = "";
            // Rebuilds the package list with the first package flagged, so every appearance starts
            // on the first package; an empty package list leaves selectedObj null.
            DisplaySelectedSubject();
            SelectionFromListModel selectedObj = selectedSubjectList.SingleOrDefault(x => x.IsSelected == true);
            lblselectSubject.Text = selectedObj.Text;
            // Package names are matched ignoring case, and SingleOrDefault throws if two packages
            // share a name. The parsed pkg_id becomes subjectId, which also names the subject's
            // database file.
            PackageMasterModel packageObj = _packageList.SingleOrDefault(x => x.packageMaster.pkg_name.Equals(lblselectSubject.Text, StringComparison.InvariantCultureIgnoreCase));
            subjectId = int.Parse(packageObj.packageMaster.pkg_id);
            DisplayChapterList();
            // Picker choice from blueprintSelection_Tapped. Fresh lists are created before
            // loading, so the previous subject's collections, already stored in _AllQuestionsList,
            // stay intact; DisplayChapterList then refills from the cache or the database.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection, (s, arg) =>
            {
                lblselectSubject.Text = arg.Text;
                _AllGroupList = new ObservableCollection<PESelectQueGroupModel>();
                _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
                PackageMasterModel selectedPackage = _packageList.SingleOrDefault(x => x.packageMaster.pkg_name.Equals(lblselectSubject.Text, StringComparison.InvariantCultureIgnoreCase));
                subjectId = int.Parse(selectedPackage.packageMaster.pkg_id);
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayChapterList();
                });
            });

            // Header checkbox: toggles the whole chapter and clears its partial flag. A partial
            // chapter has IsSelected false, so checking one with 2 of 5 topics selected ends with
            // all 5 selected. GetTopics gives newly loaded topics the chapter's new state, and the
            // loop forces every topic to match it.
            MessagingCenter.Subscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesCheckBoxClicked, async (s, arg) =>
            {
                lblErrSelectoption.Text = "";
                int Index = int.Parse(arg.GroupIndex);
                _AllGroupList[Index].IsSelected = !_AllGroupList[Index].IsSelected;
                _AllGroupList[Index].isPartialPresent = false;
                selectedIndex = Index;
                if (_AllGroupList[Index].Count == 0)
                {
                    // The loading popup goes up before the database read and is taken down by
                    // CloseLoadingIndicator at the end of the handler.
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                    GetTopics(Index);
                }
                if (_AllGroupList[Index].Count > 0)
                {
                    foreach (PESelectQueItemModel item in _AllGroupList[Index])
                    {
                        item.IsSelected = _AllGroupList[Index].IsSelected;
                    }
                }
                UpdateListView();
                // Runs on every tap, whether or not a popup was pushed; it pops only when the
                // popup stack is not empty.
                CloseLoadingIndicator();
            });
            // Header body: opens or closes the chapter and collapses the chapter opened last if it
            // is a different one. It loads the topics on first use, then rebuilds the list so
            // expanded chapters show their rows.
            MessagingCenter.Subscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesChildLayoutClicked, async (s, arg) =>
            {
                selectedIndex = int.Parse(arg.GroupIndex);
                _AllGroupList[selectedIndex].IsExpand = !_AllGroupList[selectedIndex].IsExpand;
                if (prevIndex != -1 && prevIndex != selectedIndex)
                {
                    _AllGroupList[prevIndex].IsExpand = false;
                }
                if (_AllGroupList[selectedIndex].Count == 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                    GetTopics(selectedIndex);
                }
                UpdateListView();
                // Kept so that expanding a different chapter next time collapses this one.
                prevIndex = selectedIndex;
                CloseLoadingIndicator();
            });

            // Topic row: toggles one topic, then works out the chapter's three-way state from its
            // topics. With 5 topics, 2 selected gives partial, 0 gives neither flag, and 5 gives
            // fully selected with no partial flag. The all-selected check comes last so that it
            // overrides the any-selected result.
            MessagingCenter.Subscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, MesTopicClicked, (s, arg) =>
            {
                lblErrSelectoption.Text = " ";
                int Index = int.Parse(arg.GroupIndex);
                _AllGroupList[Index][int.Parse(arg.ItemIndex)].IsSelected = !_AllGroupList[Index][int.Parse(arg.ItemIndex)].IsSelected;
                if (IsAnySelected(Index))
                {
                    _AllGroupList[Index].IsSelected = false;
                    _AllGroupList[Index].isPartialPresent = true;
                }
                else
                {
                    _AllGroupList[Index].IsSelected = false;
                    _AllGroupList[Index].isPartialPresent = false;
                }
                if (IsAllSelected(Index))
                {
                    _AllGroupList[Index].IsSelected = true;
                    _AllGroupList[Index].isPartialPresent = false;
                }

                UpdateListView();
            });
        }
        /// <summary>
        /// Callback when page is disappearing to unsubscribe messaging center subscriber
        /// </summary>
        protected override void OnDisappearing()
        {
            // Drops each subscription taken in OnAppearing, so the page stops receiving cell and
            // picker messages while it is not shown and can subscribe afresh when it appears
            // again.
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection);
            MessagingCenter.Unsubscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesCheckBoxClicked);
            MessagingCenter.Unsubscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesChildLayoutClicked);
            MessagingCenter.Unsubscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, MesTopicClicked);
        }
        /// <summary>
        /// To close loading indicator
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            // Only pops when a popup is present; callers invoke this whether or not they pushed
            // the loading popup.
            if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(true);
            }
        }
        /// <summary>
        /// To get topics from selected chapter and display them in topic list
        /// </summary>
        /// <param name="Index">index of selected subject</param>
        private void GetTopics(int Index)
        {
            // Reads the topics of the chapter at selectedIndex from the subject's database, using
            // the chapter id; both callers set selectedIndex to the same value first. Items are
            // appended to the chapter, so callers use this only while the chapter still has no
            // topics.
            _topicList = App.ExamDAUtil.GetTopicList(subjectId + ".sqlite", int.Parse(_AllGroupList[selectedIndex].Id));
            for (int i = 0; i < _topicList.Count; i++)
            {
                // Rows with topicId 0 are skipped; ItemIndex is the item's position in the
                // group.
                if (_topicList[i].topicId != 0)
                {
                    PESelectQueItemModel item = new PESelectQueItemModel();
                    item.Id = _topicList[i].topicId.ToString();
                    item.ItemIndex = _AllGroupList[selectedIndex].Count.ToString();
                    item.GroupIndex = selectedIndex.ToString();
                    // A newly loaded topic takes the chapter checkbox state, so checking a chapter
                    // that is not loaded yet selects all of its topics.
                    item.IsSelected = _AllGroupList[selectedIndex].IsSelected;
                    item.Topic_Name = _topicList[i].topic;
                    item.TopicMasterObj = _topicList[i];
                    item.language = _topicList[i].language;
                   _AllGroupList[selectedIndex].Add(item);
                }
            }
        }
        /// <summary>
        /// Get Subject from Package Name
        /// </summary>
        private void DisplaySelectedSubject()
        {
            try
            {
                // Every package becomes an entry, and only the first one is flagged; with an empty
                // package list the collection stays empty.
                selectedSubjectList = new ObservableCollection<SelectionFromListModel>();
                for (int i = 0; i < _packageList.Count; i++)
                {
                    SelectionFromListModel item = new SelectionFromListModel();
                    item.Id = _packageList[i].packageMaster.pkg_id;
                    item.Text = _packageList[i].packageMaster.pkg_name;
                    if (i == 0)
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                    selectedSubjectList.Add(item);
                }
            }
            catch (Exception exception)
            {
            }
        }
        /// <summary>
        /// To get chapter list from selected package and display them in chapter list
        /// </summary>
        void DisplayChapterList()
        {
            try
            {
                // A subject seen before is rebuilt from its cached groups: _AllGroupList gets
                // copies that hold the cached topics, and _ExpandedGroupList gets header-only
                // copies with every chapter collapsed.
                if (_AllQuestionsList.ContainsKey(subjectId.ToString()))
                {
                    foreach (PESelectQueGroupModel arg in _AllQuestionsList[subjectId.ToString()])
                       
                    {
                        PESelectQueGroupModel item = new PESelectQueGroupModel();
                        item.Id = arg.Id;
                        item.Chapter_Name = arg.Chapter_Name;
                        item.IsSelected = arg.IsSelected;
                        item.GroupIndex = arg.GroupIndex;
                        item.isPartialPresent = arg.isPartialPresent;
                        item.language = arg.language;
                        item.IsExpand = false;
                        foreach (var topicObj in arg)
                        {
                            item.Add(topicObj);
                        }
                        // These are new group objects, so the cache keeps the old ones until
                        // blueprintSelection_Tapped or IsValidate writes _AllGroupList back under
                        // the subject key.
                        _AllGroupList.Add(item);
                    }

                    foreach (PESelectQueGroupModel arg in _AllQuestionsList[subjectId.ToString()])
                    {
                        PESelectQueGroupModel item = new PESelectQueGroupModel();
                        item.Id = arg.Id;
                        item.Chapter_Name = arg.Chapter_Name;
                        item.IsSelected = arg.IsSelected;
                        item.GroupIndex = arg.GroupIndex;
                        item.isPartialPresent = arg.isPartialPresent;
                        item.language = arg.language;
                        item.IsExpand = false;
                        _ExpandedGroupList.Add(item);
                    }
                }
                else
                {
                    // First visit to a subject: chapters come from "<subjectId>.sqlite", and
                    // GroupIndex is the chapter's position, which cell messages later use to index
                    // _AllGroupList.
                    _chapterList = App.ExamDAUtil.GetChapterList(subjectId + ".sqlite");
                    for (int i = 0; i < _chapterList.Count; i++)
                    {
                        PESelectQueGroupModel item = new PESelectQueGroupModel();
                        item.Id = _chapterList[i]._id.ToString();
                        item.Chapter_Name = _chapterList[i].chapter_name;
                        item.IsSelected = false;
                        item.language = _chapterList[i].language;
                        item.GroupIndex = i.ToString();
                        item.IsExpand = false;
                        item.isPartialPresent = false;
                        // On this path the same group object goes into both lists, unlike on the
                        // cached path.
                        _ExpandedGroupList.Add(item);
                        _AllGroupList.Add(item);
                    }
                    // The cache holds the _AllGroupList collection itself, so selection changes
                    // show there directly until _AllGroupList is replaced.
                    _AllQuestionsList.Add(subjectId.ToString(), _AllGroupList);
                }
                // When a source is already bound, the old collection is emptied with grouping
                // switched off and then on again, before the new one is bound. The cast holds
                // because only ObservableCollection<PESelectQueGroupModel> instances are ever
                // assigned as the source.
                if (SelectQuestionListView.ItemsSource != null)
                {
                    SelectQuestionListView.HasUnevenRows = false;
                    SelectQuestionListView.IsGroupingEnabled = false;
                    ((ObservableCollection<PESelectQueGroupModel>)SelectQuestionListView.ItemsSource).Clear();
                    SelectQuestionListView.HasUnevenRows = false;
                    SelectQuestionListView.IsGroupingEnabled = true;
                }
                SelectQuestionListView.ItemsSource = _ExpandedGroupList;
            }
            catch(Exception exe)
            {
            }
        }
        /// <summary>
        /// Check whether all topics are selected in topic list 
        /// </summary>
        /// <param name="groupIndex">chapter index</param>
        /// <returns>true if every topic of the chapter is selected</returns>
        bool IsAllSelected(int groupIndex)
        {
            // True for a chapter with no topics, because All over an empty sequence returns true.
            return _AllGroupList[groupIndex].All(item => item.IsSelected);
        }
        /// <summary>
        /// Check whether atlleast single topic is selected in topic list 
        /// </summary>
        /// <param name="groupIndex">chapter index</param>
        /// <returns>true if any topic of the chapter is selected</returns>
        bool IsAnySelected(int groupIndex)
        {
            // False for a chapter with no topics.
            return _AllGroupList[groupIndex].Any(item => item.IsSelected);
        }
        /// <summary>
        /// To rebuild the displayed chapter list with topics of expanded chapters
        /// </summary>
        void UpdateListView()
        {
            // Runs after every tap and builds a new collection instead of editing the bound one,
            // so the ListView regroups from scratch with the current flags.
            _AllTopicList.Clear();
            _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
            if (_AllGroupList.Count > 0)
            {
                for (int i = 0; i < _AllGroupList.Count; i++)
                {
                    PESelectQueGroupModel item = new PESelectQueGroupModel();
                    item.Id = _AllGroupList[i].Id;
                    item.Chapter_Name = _AllGroupList[i].Chapter_Name;
                    item.GroupIndex = _AllGroupList[i].GroupIndex;
                    item.IsSelected = _AllGroupList[i].IsSelected;
                    item.IsExpand = _AllGroupList[i].IsExpand;
                    item.language = _AllGroupList[i].language;
                    item.isPartialPresent = _AllGroupList[i].isPartialPresent;
                    // Only expanded chapters carry their topics, so collapsed chapters appear as
                    // headers alone.
                    if (_AllGroupList[i].IsExpand == true)
                    {
                        foreach (var topicObj in _AllGroupList[i])
                        {
                            item.Add(topicObj);
                        }
                    }
                    _ExpandedGroupList.Add(item);
                }
            }
            SelectQuestionListView.ItemsSource = _ExpandedGroupList;
        }
        /// <summary>
        /// To validate the topic selection
        /// </summary>
        /// <returns>true when topics are selected</returns>
        bool IsValidate()
        {
            // Every package needs at least one chapter that is selected or partial. For example,
            // with two packages where only the first was ever opened, the second has no cache key,
            // so isFound stays false and the error text is shown.
            bool isFound = false;

            if (_AllQuestionsList.ContainsKey(subjectId.ToString()))
            {

                // Writes the current subject's groups back first, so the check sees the latest
                // taps.
                _AllQuestionsList[subjectId.ToString()] = _AllGroupList;
            }
            if (_AllQuestionsList != null)
            {
                for (int i = 0; i < selectedSubjectList.Count; i++)
                {
                    isFound = false;
                    if (_AllQuestionsList.ContainsKey(selectedSubjectList[i].Id))
                    {
                        foreach (PESelectQueGroupModel item in _AllQuestionsList[selectedSubjectList[i].Id])
                        {
                            if (item.IsSelected || item.isPartialPresent)
                            {
                                isFound = true;
                                break;
                            }
                        }
                        if (isFound)
                            continue;
                        else
                        {
                            // A single package with nothing selected is enough to fail the whole
                            // check.
                            break;
                        }
                    }
                    else
                    {
                        isFound = false;
                        break;
                    }

                }
            }
            else
            {
                isFound = false;
            }

            if (!isFound)
            {
                lblErrSelectoption.Text = Constants.BPTopicselectionErrMsg;
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// To get Questions by selected topics and save to database
        /// </summary>
        /// <returns>ExamId</returns>
        public async Task<int> GetAndSaveExamQuestionsList()
        {
            // Precondition: IsValidate has passed, so every package id is a key in
            // _AllQuestionsList; the indexer below throws otherwise.
            List<ExamBlueprintModel> ExamBp = new List<ExamBlueprintModel>();
            List<question_master> wrongQuestionsList = new List<question_master>();
            int isCan;
            for (int i = 0; i < selectedSubjectList.Count; i++)
            {
                foreach (PESelectQueGroupModel chapterList in _AllQuestionsList[selectedSubjectList[i].Id])
                {
                    if (chapterList.IsSelected || chapterList.isPartialPresent)
                    {
                        foreach (PESelectQueItemModel topicIndex in chapterList)
                        {
                            if (topicIndex.IsSelected)
                            {
                                List<question_master> selectedQueTopicWise = new List<question_master>();
                                // In wrong-question mode a blueprint entry is recorded for each
                                // topic, even one with no questions, and the questions are kept
                                // for SaveQuestions. In normal mode only topics that have
                                // questions are recorded, and SaveQuestions picks the questions
                                // later.
                                if (isWrongQuestions == 1)
                                {
                                    selectedQueTopicWise = App.ExamDAUtil.GetWrongQuestionsList(selectedSubjectList[i].Id + ".sqlite", topicIndex.TopicMasterObj.topicId, topicIndex.TopicMasterObj.chapterId, int.Parse(selectedSubjectList[i].Id), int.Parse(levelid));
                                    ExamBlueprintModel topicBlueprint = new ExamBlueprintModel() { topic_id = topicIndex.TopicMasterObj.topicId, chapter_id = topicIndex.TopicMasterObj.chapterId, total_questions_of_topic = selectedQueTopicWise.Count, pkg_id = selectedSubjectList[i].Id, target_questions = 0 };
                                    ExamBp.Add(topicBlueprint);
                                    wrongQuestionsList.AddRange(selectedQueTopicWise);
                                }
                                else
                                {
                                    selectedQueTopicWise = App.ExamDAUtil.GetQuestionListForManualSelection(selectedSubjectList[i].Id + ".sqlite", topicIndex.TopicMasterObj.topicId, topicIndex.TopicMasterObj.chapterId, int.Parse(levelid));
                                    if (selectedQueTopicWise.Count != 0)
                                    {
                                        ExamBlueprintModel topicBlueprint = new ExamBlueprintModel();
                                        topicBlueprint.topic_id = topicIndex.TopicMasterObj.topicId;
                                        topicBlueprint.chapter_id = topicIndex.TopicMasterObj.chapterId;
                                        topicBlueprint.total_questions_of_topic = selectedQueTopicWise.Count;
                                        topicBlueprint.pkg_id = selectedSubjectList[i].Id;
                                        topicBlueprint.target_questions = 0;
                                        ExamBp.Add(topicBlueprint);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            // isCan of 1 means the target count can be met, and 0 means there are too few wrong
            // questions. Any other value becomes the question total once the user agrees: for
            // example, 50 asked and 30 returned gives a 30-question exam on Yes.
            isCan = App.ExamDAUtil.IsValidTargetNoOfQuestions(_totalQuestion, null, _AllQuestionsList, selectedSubjectList, isWrongQuestions, int.Parse(levelid));
            if (isCan == 1)
            {
                SaveQuestions(ExamBp, wrongQuestionsList);
            }
            else if (isCan == 0)
            {
                await App.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughwrongQuestions, "Ok");
            }
            else
            {
              if (await App.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughQuestions, "Yes", "No"))
                {
                    _totalQuestion = isCan;
                    SaveQuestions(ExamBp, wrongQuestionsList);
                }
            }
            // Returns the id set by SaveQuestions, or ExamId's current value when nothing was
            // saved, which is 0 on a fresh page.
            return ExamId;
        }

        public void SaveQuestions(List<ExamBlueprintModel> ExamBp, List<question_master> wrongQlist)
        {
            List<exam_questions_master> questionListFromDB = new List<exam_questions_master>();
            // Wrong-question mode picks _totalQuestion questions at random from the gathered list.
            // Otherwise questions are chosen per topic from the blueprint, and with no blueprint
            // entries the exam gets no questions.
            if (isWrongQuestions == 1)
            {

                questionListFromDB.AddRange(App.ExamDAUtil.getRandomQuestionList(wrongQlist, _totalQuestion, 0, 0));
            }
            else if (ExamBp.Count > 0)
            {
                questionListFromDB.AddRange(App.ExamDAUtil.SetQuestionsTopicWise(_totalQuestion, ExamBp, int.Parse(levelid)));
            }
            // subject_id joins every package id with commas, time_duration turns minutes into
            // seconds ("30" becomes "1800"), and marks is the sum of the chosen questions' marks.
            // The user id comes from the saved "id" application property.
            exam_master _examObj = new exam_master() { bp_id = 0, user_id = int.Parse(SharedPref.LoadApplicationProperty<string>("id")), subject_id = String.Join(",", selectedSubjectList.Select(x => x.Id)), time_duration = (int.Parse(timeduration) * 60).ToString(), ispractice = isExamTypePractice == true ? 1 : 0, marks = questionListFromDB.Sum(x => x.marks), exam_date = Utility.GetTimeStampOfCurentDate().ToString() };
            ExamId = App.ExamDAUtil.GetExamId(_examObj);
            for (int i = 0; i < questionListFromDB.Count; i++)
            {
                // The row id is the exam id and the six-digit question id joined as decimal text,
                // e.g. exam 12 and question 345 give 12000345, read as a long.
                string id = ExamId.ToString() + questionListFromDB[i].question_id.ToString("D6");
                questionListFromDB[i]._id = long.Parse(id);
                questionListFromDB[i].exam_id = ExamId;
                if (isWrongQuestions == 1)
                {
                    // Wrong questions get their pkg_id from a lookup by topic, taking the first
                    // row returned, so the lookup has to return at least one row.
                    List<exam_questions_master> pkg_id = App.ExamDAUtil.GetSubjectId(questionListFromDB[i].topic_id);
                    questionListFromDB[i].pkg_id = pkg_id[0].pkg_id;
                }
                App.ExamDAUtil.AddExamQuestionsDetail(questionListFromDB[i]);
            }
        }
        /// <summary>
        /// To create the exam from the selected topics and open it
        /// </summary>
        private async void Next_Tapped(object sender, EventArgs e)
        {
            // Validation runs first and sets the error text when it fails. An empty popup stack is
            // required, so a second tap while the loading popup is up does nothing.
            if ((IsValidate() == true) && Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count == 0)
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                int examId = await GetAndSaveExamQuestionsList();
                CloseLoadingIndicator();
                // A zero id means no exam was saved, because an alert was shown or the user
                // declined, so the page stays.
                if (examId != 0)
                {
                    if (isExamTypePractice)
                    {
                        await Navigation.PushAsync(new PEExamPracticePage(examId,levelid));
                    }
                    else
                    {
                        await Navigation.PushAsync(new PEActualExamPage(examId,levelid));
                    }
                    Utility.RemovePrviousPage();
                }
            }
        }
        private void SelectQuestionListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }
        /// <summary>
        /// Clears the selection at once, so a tapped row never stays highlighted.
        /// </summary>
        private void SelectQuestionListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private void blueprintSelection_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Writes the current groups back under the subject key before the picker opens, so
                // coming back to this subject restores its selections. prevIndex is reset because
                // chapter indexes belong to one subject only.
                if (_AllQuestionsList.ContainsKey(subjectId.ToString()))
                {

                    _AllQuestionsList[subjectId.ToString()] = _AllGroupList;
                }
                prevIndex = -1;
                // The picker reports its choice with MesSubjectSelection, which the subscription
                // made in OnAppearing handles.
                Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelection, Constants.SelectBluePrintSubject, selectedSubjectList), true);
            }
            catch (Exception exe)
            {
            }
        }
    }
}
