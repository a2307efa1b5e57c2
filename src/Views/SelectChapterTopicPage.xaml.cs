/*
 * Lets the user pick chapters, and topics within them, for each subject before moving on to paper
 * generation. Chapter and topic lists come from web service GET requests, and their JSON replies
 * arrive back through MessagingCenter under the ChapterList and TopicList keys. Selection state
 * lives in _AllGroupList, one group per chapter holding its loaded topic items. UpdateListView
 * rebuilds display copies of those groups in _ExpandedGroupList, filling in topics only for
 * expanded chapters. Header and topic cells post messages that toggle selection and expansion.
 * Each subject's chapter list is kept in a dictionary keyed by subject id, which Next_Tapped
 * checks and passes to GeneratePaper.
 */
using Velvetec.CustomViewCells;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Velvetec.Views
{
    public partial class SelectChapterTopicPage : ContentPage
    {
        /// <summary>
        /// Id of the subject whose chapters are shown. It is parsed from the first subject in the
        /// constructor and replaced when the subject popup reports a choice.
        /// </summary>
        int _subjectId;
        /// <summary>
        /// Index of the chapter group last clicked. SetTopic attaches the next TopicList reply to
        /// this group, so it must still point at the requesting chapter when the reply arrives.
        /// </summary>
        int selectedIndex;
        /// <summary>
        /// Group expanded by the previous header click, or -1 for none. A click on a different
        /// header uses it to collapse the earlier group.
        /// </summary>
        private int prevIndex = -1;
        string _title, _courseId, _levelId, _marks, _databaseId;
        /// <summary>
        /// When true, OnAppearing requests the chapter list for the current subject.
        /// </summary>
        public static bool isWsCall = true;

        List<PESelectQueItemModel> _topicList;
        List<PESelectQueGroupModel> _chapterList;
        /// <summary>
        /// Master selection state: one group per chapter, in reply order and indexed by GroupIndex.
        /// SetTopic adds topic items into these groups.
        /// </summary>
        ObservableCollection<PESelectQueGroupModel> _AllGroupList;
        /// <summary>
        /// Display copies rebuilt by UpdateListView. A group holds topics here only while it is
        /// expanded.
        /// </summary>
        ObservableCollection<PESelectQueGroupModel> _ExpandedGroupList;
        /// <summary>
        /// Snapshot of the loaded chapter groups that is stored in dictonary for the current
        /// subject.
        /// </summary>
        List<PESelectQueGroupModel> _ListExpandedGroup;
        ObservableCollection<PESelectQueItemModel> _AllTopicList;
        ObservableCollection<NumberofQuestionsModel> _SubjectList;
        /// <summary>
        /// Entries shown by the subject popup. The first entry is marked selected, matching the
        /// _subjectId chosen in the constructor.
        /// </summary>
        ObservableCollection<SelectionFromListModel> _SubjectPopList;
        public const string MesChapterList = "ChapterList";
        public const string MesTopicList = "TopicList";
        /// <summary>
        /// Maps each subject id string to that subject's chapter groups. Next_Tapped requires one
        /// entry per subject. It is declared as a non-generic IDictionary, so keys and values are
        /// typed as object.
        /// </summary>
        IDictionary dictonary = new Dictionary<string, List<PESelectQueGroupModel>>();
        readonly string MesChildLayoutClicked = "ChildLayoutClicked";
        readonly string MesCheckBoxClicked = "ChechBoxClicked";
        readonly string MesTopicClicked = "TopicClicked";
        readonly string MesSubjectSelectionPopup = "SubjectSelectionPopup";

        public SelectChapterTopicPage(ObservableCollection<NumberofQuestionsModel> subjectList, string title, string courseId, string levelId, string mark, string DatabaseId)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");


            _chapterList = new List<PESelectQueGroupModel>();

            _SubjectList = subjectList;
            // With an empty subject list, _subjectId stays 0 and the subject label is left
            // unchanged.
            if (_SubjectList.Count != 0)
            {
                // int.Parse throws FormatException if the subject id is not numeric.
                _subjectId = int.Parse(_SubjectList[0].IdOfSubject);
                lblSubject.Text = _SubjectList[0].NameOfSubject;
            }

            _SubjectPopList = new ObservableCollection<SelectionFromListModel>();
            for (int i = 0; i < subjectList.Count; i++)
            {
                SelectionFromListModel model = new SelectionFromListModel();
                model.Id = subjectList[i].IdOfSubject;
                model.Text = subjectList[i].NameOfSubject;
                if (i == 0)
                    model.IsSelected = true;
                else
                    model.IsSelected = false;
                _SubjectPopList.Add(model);
            }

            _title = title;
            _courseId = courseId;
            _levelId = levelId;
            _marks = mark;
            _databaseId = DatabaseId;

            _AllGroupList = new ObservableCollection<PESelectQueGroupModel>();
            _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
            _ListExpandedGroup = new List<PESelectQueGroupModel>();
            // These custom cells raise the header and topic messages handled in subscriber.
            SelectQuestionListView.GroupHeaderTemplate = new DataTemplate(typeof(PESelectQueGroupHeaderViewCell));

            _AllTopicList = new ObservableCollection<PESelectQueItemModel>();
            _topicList = new List<PESelectQueItemModel>();
            SelectQuestionListView.ItemTemplate = new DataTemplate(typeof(PESelectQueItemViewCell));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CreatePaperPage.isWsCall = false;
            // Subscriptions are added each time the page appears and removed in OnDisappearing, so
            // handlers are not registered twice.
            subscriber();
            Utility.SetMasterDetailsGesture(false);
            if (isWsCall)
            {
                GetChapterList(MesChapterList, _subjectId.ToString());
            }
        }

        public void subscriber()
        {
            // Chapter reply. Code 200 with chapters rebuilds the groups and shows the list. Code
            // 200 with an empty result, or code 201, shows the no-list message and hides Next. Any
            // other code leaves the page unchanged.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesChapterList, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    _chapterList.Clear();
                    // SetChpater also refills _AllGroupList and _ExpandedGroupList with the same
                    // group objects it returns.
                    _chapterList = SetChpater(jObj);
                    if (_chapterList.Count != 0)
                    {
                        SelectQuestionListView.ItemsSource = _ExpandedGroupList;
                        // At this point _ExpandedGroupList holds the very objects in
                        // _AllGroupList, all collapsed and unselected. The stored snapshot
                        // therefore shares them.
                        _ListExpandedGroup = new List<PESelectQueGroupModel>(_ExpandedGroupList);
                        try
                        {
                            // Dictionary.Add throws on a key that is already present. The catch
                            // ignores this, so reloading a subject keeps its first stored list.
                            dictonary.Add(_subjectId.ToString(), _ListExpandedGroup);
                        }
                        catch (Exception)
                        {

                        }

                        NolistFound.IsVisible = false;
                        SelectQuestionListView.IsVisible = true;
                        btnNext.IsVisible = true;
                    }
                    else
                    {
                        SelectQuestionListView.ItemsSource = null;
                        NolistFound.IsVisible = true;
                        SelectQuestionListView.IsVisible = false;
                        btnNext.IsVisible = false;
                    }

                }
                else if ((int)jObj["code"] == 201)
                {
                    SelectQuestionListView.ItemsSource = null;
                    NolistFound.IsVisible = true;
                    SelectQuestionListView.IsVisible = false;
                    btnNext.IsVisible = false;
                }

            });


            // Topic reply. SetTopic attaches the items to the group at selectedIndex, copying that
            // group's checked state onto each. The rebuild then shows them if the group is
            // expanded.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesTopicList, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    _topicList.Clear();
                    _topicList = SetTopic(jObj);
                    UpdateListView();
                }
            });

            // Header checkbox toggles the chapter and clears its partial state. Example: checking
            // chapter 2, which has 4 loaded topics, sets all 4 topics checked.
            MessagingCenter.Subscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesCheckBoxClicked, (s, arg) =>
             {
                 lblErrSelectoption.Text = "";
                 int index = int.Parse(arg.GroupIndex);
                 _AllGroupList[index].IsSelected = !_AllGroupList[index].IsSelected;
                 _AllGroupList[index].isPartialPresent = false;
                 selectedIndex = index;

                 // Topics not yet loaded are requested here. The foreach below sees only the
                 // current, empty contents. The later reply gives each new topic the header's new
                 // IsSelected value through SetTopic.
                 if (_AllGroupList[index].Count == 0)
                 {
                     GetTopicList(true, _chapterList[index].Id, MesTopicList);
                 }

                 if (_AllGroupList[index].Count > 0)
                 {
                     foreach (var item in _AllGroupList[index])
                     {
                         item.IsSelected = _AllGroupList[index].IsSelected;
                     }
                 }

                 // The Select All control follows whether every chapter header is checked. Partial
                 // chapters count as unchecked.
                 if (IsAllHeadersSelected())
                 {
                     IsSelectAll = true;
                 }
                 else
                 {
                     IsSelectAll = false;
                 }
                 UpdateListView();
             });

            // A tap on the header body toggles expansion and collapses the previously expanded
            // group if it differs. Example: with group 0 expanded, tapping group 3 expands 3,
            // collapses 0, and sets prevIndex to 3.
            MessagingCenter.Subscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesChildLayoutClicked, (s, arg) =>
            {
                selectedIndex = int.Parse(arg.GroupIndex);
                _AllGroupList[selectedIndex].IsExpand = !_AllGroupList[selectedIndex].IsExpand;
                if (prevIndex != -1 && prevIndex != selectedIndex)
                {
                    _AllGroupList[prevIndex].IsExpand = false;
                    UpdateListView();
                }
                else
                    UpdateListView();

                // Topics load lazily on first expansion. UpdateListView above runs before they
                // arrive, and the TopicList handler refreshes the list again.
                if (_AllGroupList[selectedIndex].Count == 0)
                {
                    GetTopicList(true, _chapterList[selectedIndex].Id, MesTopicList);
                }

                if (IsAllHeadersSelected())
                {
                    IsSelectAll = true;
                }
                else
                {
                    IsSelectAll = false;
                }

                prevIndex = selectedIndex;
            });

            // A topic tap toggles one topic and recomputes its chapter header: none checked gives
            // unchecked, some gives partial, all gives checked. Example: with 3 topics and 2
            // checked, IsAnySelected is true and IsAllSelected is false, so the header becomes
            // partial.
            MessagingCenter.Subscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, MesTopicClicked, (s, arg) =>
            {
                lblErrSelectoption.Text = " ";
                int groupIndex = int.Parse(arg.GroupIndex);
                _AllGroupList[groupIndex][int.Parse(arg.ItemIndex)].IsSelected = !_AllGroupList[groupIndex][int.Parse(arg.ItemIndex)].IsSelected;
                if (IsAnySelected(groupIndex))
                {
                    _AllGroupList[groupIndex].IsSelected = false;
                    _AllGroupList[groupIndex].isPartialPresent = true;
                }
                else
                {
                    _AllGroupList[groupIndex].IsSelected = false;
                    _AllGroupList[groupIndex].isPartialPresent = false;
                }

                // This runs after the partial branch so that a full selection overrides it.
                if (IsAllSelected(groupIndex))
                {
                    _AllGroupList[groupIndex].IsSelected = true;
                    _AllGroupList[groupIndex].isPartialPresent = false;
                }
                // All over an empty sequence is true, so chapters with no loaded topics count as
                // fully selected here.
                if (IsAllTopicsSelected())
                {
                    IsSelectAll = true;
                }
                else
                {
                    IsSelectAll = false;
                }
                UpdateListView();
            });


            // Subject chosen in the popup. It updates the label, then either restores the cached
            // chapter groups for the new subject or fetches them.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelectionPopup, (s, arg) =>
            {
                lblSubject.Text = arg.Text;
                if (dictonary.Contains(_subjectId))
                {
                    dictonary.Remove(_subjectId);
                    dictonary.Add(arg.Id, _ExpandedGroupList);
                }

                _subjectId = int.Parse(arg.Id);
                // Group indexes now refer to the new subject's list, so the remembered expanded
                // group is dropped.
                prevIndex = -1;

                if (dictonary.Contains(arg.Id))
                {
                    // The cached list holds the group objects from that subject's first load.
                    // Earlier selections and loaded topics on those objects reappear.
                    _ListExpandedGroup = (List<PESelectQueGroupModel>)dictonary[arg.Id];
                    _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>(_ListExpandedGroup);
                    _AllGroupList = new ObservableCollection<PESelectQueGroupModel>(_ListExpandedGroup);
                    // Header handlers read chapter ids from _chapterList by group index, so it
                    // must match the restored groups.
                    _chapterList = _ListExpandedGroup;
                    SelectQuestionListView.ItemsSource = _ExpandedGroupList;
                }
                else
                {
                    GetChapterList(MesChapterList, _subjectId.ToString());
                }

                if (IsAllHeadersSelected())
                {
                    IsSelectAll = true;
                }
                else
                {
                    IsSelectAll = false;
                }

            });
        }

        /// <summary>
        /// True when every loaded topic in the group is checked. This is also true for a group with
        /// no topics.
        /// </summary>
        bool IsAllSelected(int groupIndex)
        {

            return _AllGroupList[groupIndex].All(item => item.IsSelected);
        }

        /// <summary>
        /// True when at least one loaded topic in the group is checked.
        /// </summary>
        bool IsAnySelected(int groupIndex)
        {

            return _AllGroupList[groupIndex].Any(item => item.IsSelected);
        }

        /// <summary>
        /// Checks chapter headers only. A partial header counts as not selected.
        /// </summary>
        bool IsAllHeadersSelected()
        {
            return _AllGroupList.All(item => item.IsSelected);
        }

        bool IsAllTopicsSelected()
        {
            return _AllGroupList.All(x => x.All(y => y.IsSelected));
        }

        /// <summary>
        /// Rebuilds the displayed list. Each chapter is copied into a new group model with its
        /// flags, but topic items are shared rather than copied. Collapsed chapters get no items. A
        /// new collection is assigned as ItemsSource so the list view re-renders.
        /// </summary>
        void UpdateListView()
        {

            _AllTopicList.Clear();
            _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();
            if (_AllGroupList.Count > 0)
            {
                foreach (PESelectQueGroupModel item in _AllGroupList)
                {
                    PESelectQueGroupModel model = new PESelectQueGroupModel();

                    model.Id = item.Id;
                    model.Chapter_Name = item.Chapter_Name;
                    model.GroupIndex = item.GroupIndex;
                    model.IsSelected = item.IsSelected;
                    model.IsExpand = item.IsExpand;
                    model.language = item.language;
                    model.isPartialPresent = item.isPartialPresent;
                    if (item.IsExpand)
                    {
                        foreach (PESelectQueItemModel itemInner in item)
                        {
                            model.Add(itemInner);
                        }
                    }
                    _ExpandedGroupList.Add(model);
                }
            }
            SelectQuestionListView.ItemsSource = _ExpandedGroupList;
        }

        /// <summary>
        /// Applies Select All: sets every chapter and every loaded topic to IsSelected and clears
        /// partial flags, then rebuilds the display the same way as UpdateListView. Topics loaded
        /// later take the header state through SetTopic.
        /// </summary>
        void UpdateListView1(bool IsSelected)
        {
            if (_AllGroupList.Count > 0)
            {
                foreach (PESelectQueGroupModel item in _AllGroupList)
                {
                    item.IsSelected = IsSelected;
                    item.isPartialPresent = false;
                    foreach (PESelectQueItemModel itemInner in item)
                    {
                        itemInner.IsSelected = IsSelected;
                    }
                }
            }

            _ExpandedGroupList = new ObservableCollection<PESelectQueGroupModel>();

            if (_AllGroupList.Count > 0)
            {
                foreach (PESelectQueGroupModel item in _AllGroupList)
                {
                    PESelectQueGroupModel model = new PESelectQueGroupModel();

                    model.Id = item.Id;
                    model.Chapter_Name = item.Chapter_Name;
                    model.GroupIndex = item.GroupIndex;
                    model.IsSelected = item.IsSelected;
                    model.IsExpand = item.IsExpand;
                    model.language = item.language;
                    model.isPartialPresent = item.isPartialPresent;
                    if (item.IsExpand)
                    {
                        foreach (PESelectQueItemModel itemInner in item)
                        {
                            model.Add(itemInner);
                        }
                    }
                    _ExpandedGroupList.Add(model);
                }
            }
            SelectQuestionListView.ItemsSource = _ExpandedGroupList;
        }

        void SelectQuestionListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
           
        }

        void SelectQuestionListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem raises this event again with null; the null check stops that
            // from repeating.
            if (e.SelectedItem != null)
                ((ListView)sender).SelectedItem = null;
        }

        private void SubjectSelectionContainer_Tapped(object sender, EventArgs e)
        {
            // The popup reports the chosen subject back through the SubjectSelectionPopup message.
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelectionPopup, Constants.SelectSubject, _SubjectPopList));
        }

        private void SelectAllContainer_Tapped(object sender, EventArgs e)
        {
            IsSelectAll = !IsSelectAll;
            UpdateListView1(IsSelectAll);
        }

        /// <summary>
        /// Proceeds only if a chapter list is stored for each subject and each stored list has a
        /// chapter that is checked or partial. Example: with 2 subjects but only the first loaded,
        /// the dictionary count is 1, not 2, so the error is shown.
        /// </summary>
        private void Next_Tapped(object sender, EventArgs e)
        {

            if (_SubjectList.Count == dictonary.Count)
            {
                foreach (DictionaryEntry item in dictonary)
                {
                    // Partial chapters count, so one checked topic is enough for a subject.
                    List<PESelectQueGroupModel> SelectedItemList = ((((List<PESelectQueGroupModel>)item.Value).Where(t => t.IsSelected == true || t.isPartialPresent == true)).ToList());

                    if (SelectedItemList.Count == 0)
                    {
                        lblErrSelectoption.Text = Constants.PaperGeneratorSelectTopicForAllSubjects;
                        return;
                    }
                }
                Navigation.PushAsync(new GeneratePaper(_SubjectList, dictonary, _title, _courseId, _levelId, _marks, _databaseId));
            }
            else
            {
                lblErrSelectoption.Text = Constants.PaperGeneratorSelectTopicForAllSubjects;
                return;
            }

        }

        /// <summary>
        /// Builds collapsed, unselected chapter groups from the "result" array. GroupIndex is the
        /// position as a string, which the handlers parse back; for three chapters it is "0", "1"
        /// and "2".
        /// </summary>
        public List<PESelectQueGroupModel> SetChpater(JObject jObj)
        {
            _ExpandedGroupList.Clear();
            _AllGroupList.Clear();

            List<PESelectQueGroupModel> TempList = new List<PESelectQueGroupModel>();

            JArray result = (JArray)jObj["result"];
            int groupIndex = 0;
            foreach (var item in result)
            {
                PESelectQueGroupModel PESkillList = new PESelectQueGroupModel()
                {
                    Id = (string)item["id"],
                    Chapter_Name = (string)item["chapter_name"],
                    IsSelected = false,
                    language = (string)item["language"],
                    GroupIndex = groupIndex.ToString(),
                    IsExpand = false,
                    isPartialPresent = false,
                };
                _ExpandedGroupList.Add(PESkillList);
                _AllGroupList.Add(PESkillList);
                groupIndex++;

                TempList.Add(PESkillList);
            }

            return TempList;
        }

        /// <summary>
        /// Topics go into the group at selectedIndex. ItemIndex restarts at 0 for each reply and
        /// matches the item's position only if the group was empty beforehand.
        /// </summary>
        public List<PESelectQueItemModel> SetTopic(JObject jObj)
        {
            List<PESelectQueItemModel> TempList = new List<PESelectQueItemModel>();
            JArray result = (JArray)jObj["result"];
            int itemIndex = 0;
            foreach (var item in result)
            {
                PESelectQueItemModel PESkillList = new PESelectQueItemModel()
                {
                    Id = (string)item["id"],
                    ItemIndex = itemIndex.ToString(),
                    GroupIndex = selectedIndex.ToString(),
                    IsSelected = _AllGroupList[selectedIndex].IsSelected,
                    Topic_Name = (string)item["topic"],
                    language = (string)item["language"],
                };
                _AllGroupList[selectedIndex].Add(PESkillList);
                itemIndex++;

                TempList.Add(PESkillList);
            }

            return TempList;
        }

        /// <summary>
        /// The reply is posted under the msgCenter key, which is the ChapterList subscription for
        /// the calls on this page.
        /// </summary>
        public void GetChapterList(string msgCenter, string subjectId)
        {
            var wsCall = new CallWebService();
            string strlink = "/papergenerator/getchapters&subject_id=" + subjectId;
            wsCall.wsCallGet(strlink, msgCenter, true, true);
        }

        /// <summary>
        /// isStartLoader is passed through to the web service call. The reply arrives under
        /// msgCenter.
        /// </summary>
        public void GetTopicList(bool isStartLoader, string chapterId, string msgCenter)
        {
            var wsCall = new CallWebService();
            string strlink = "/papergenerator/gettopics&chapter_id=" + chapterId;

            wsCall.wsCallGet(strlink, msgCenter, isStartLoader, true);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes all six subscriptions added in subscriber, matching the sender and argument
            // types used there.
            MessagingCenter.Unsubscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesCheckBoxClicked);
            MessagingCenter.Unsubscribe<PESelectQueGroupHeaderViewCell, PESelectQueGroupModel>(this, MesChildLayoutClicked);
            MessagingCenter.Unsubscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, MesTopicClicked);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesChapterList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesTopicList);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelectionPopup);
        }

        bool _isSelectAll = false;
        /// <summary>
        /// The setter keeps the Select All image and label in step with the flag. The label offers
        /// the opposite action to the current state.
        /// </summary>
        bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                _isSelectAll = value;
                if (value)
                {
                    imgSelectAll.Source = "ic_cb_select.png";
                    lblSelectAll.Text = "Deselect All";
                }
                else
                {
                    imgSelectAll.Source = "ic_cb_deselect.png";
                    lblSelectAll.Text = "Select All";
                }
            }

        }

    }
}
