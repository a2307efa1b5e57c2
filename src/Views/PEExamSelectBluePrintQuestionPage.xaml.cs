/*
 * Lets a student build an exam from a blueprint by choosing a subject and then chapters, and saves
 * the drawn questions as a new exam. Chapter taps arrive from the list cells through
 * MessagingCenter. Each added chapter gets a copy of the subject's blueprint rows tied to that
 * chapter, capped at what the chapter holds if the student accepts a shortage. Each removed
 * chapter has its rows dropped. The rows gathered in bpdetailwithchapterids drive both the running
 * totals on screen and the question draw in GetAndSaveExamQuestionsList. Subscriptions made in
 * OnAppearing are paired with removals in OnDisappearing.
 */
using Velvetec.CustomControls;
using Velvetec.CustomViewCells;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEExamSelectBluePrintQuestionPage : ContentPage
    {
        /// <summary>
        /// Packages passed in; each becomes a subject choice, and its pkg_id also names that
        /// subject's chapter database file.
        /// </summary>
        List<PackageMasterModel> _packageList;
        string timeduration;
        bool _ispractice;
        ObservableCollection<SelectionFromListModel> selectedSubjectList;
        /// <summary>
        /// Sum of total_question across the chosen rows, recomputed by CountGtotal and shown in
        /// lbltotalmark.
        /// </summary>
        int _totalQuestion = 0;
        /// <summary>
        /// Sum of each chosen row's total_question times the weight in its question type,
        /// recomputed by CountGtotal and shown in lblGtotal.
        /// </summary>
        int _grandTotal = 0;
        /// <summary>
        /// Blueprint id, used to load BpDetail and stored on the saved exam.
        /// </summary>
        int Bpid;
        /// <summary>
        /// Id of the subject now shown; chapter rows and per-chapter question counts are keyed by
        /// it, and its database file is this id plus ".sqlite".
        /// </summary>
        int selectedsubjectId;
        /// <summary>
        /// Message key shared by the subject popup opened in subjectSelection_Tapped and the
        /// subscription that receives its choice.
        /// </summary>
        const string MesSubjectSelection = "SelectSubject";
        /// <summary>
        /// Chapters of the current subject in list order; a cell's ItemIndex is its position here,
        /// so this is rebuilt whenever the subject changes.
        /// </summary>
        ObservableCollection<PESelectQueItemModel> chapterList;
        /// <summary>
        /// Blueprint rows tied to chosen chapters: one copy of every row of the subject per chosen
        /// chapter, so choosing two chapters doubles that subject's question count.
        /// </summary>
        List<blueprint_detail_master> bpdetailwithchapterids;
        List<int> QuestionIds;
        /// <summary>
        /// Every blueprint row for Bpid across all subjects; the template copied for each chosen
        /// chapter.
        /// </summary>
        List<blueprint_detail_master> BpDetail;
        /// <summary>
        /// Chosen chapters over all subjects; used to restore the tick mark and to require at least
        /// one choice before Next.
        /// </summary>
        List<chapter_master> selectedChpterIds;
        int totalMark = 0;
        /// <summary>
        /// Level id passed to the question draw and, as a string, to the exam pages.
        /// </summary>
        int levelid;
        /// <summary>
        /// When false, chapter taps only clear the error label and select nothing.
        /// </summary>
        bool _isforallChp = false;
        #region events
        public PEExamSelectBluePrintQuestionPage(List<PackageMasterModel> packageList, int selectedBlueprintId, int totalQuestion, int grandTotal, string time, bool isPractice, bool isforallchp,int _levelid)
        {
            InitializeComponent();
            // Cells of this type send the "TopicClicked" message handled in OnAppearing.
            SelectQuestionListView.ItemTemplate = new DataTemplate(typeof(PESelectQueItemViewCell));
            _isforallChp = isforallchp;
            timeduration = time;
            levelid = _levelid;
            _ispractice = isPractice;
            _packageList = new List<PackageMasterModel>();
            selectedChpterIds = new List<chapter_master>();
            QuestionIds = new List<int>();
            _packageList = packageList;
            lblErrchapterSelection.Text = " ";
            Bpid = selectedBlueprintId;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Only the first package is marked selected, so each appearance starts on the
                // first subject. With an empty package list selectedSubject is null, the exception
                // is swallowed and the rest of the setup, subscriptions included, is skipped.
                DisplaySelectedSubject();
                lblErrchapterSelection.Text = " ";
                SelectionFromListModel selectedSubject = selectedSubjectList.SingleOrDefault(x => x.IsSelected == true);
                lblselectSubject.Text = selectedSubject.Text;
                selectedsubjectId = int.Parse(selectedSubject.Id);
                // Runs before bpdetailwithchapterids is recreated below, so on the first
                // appearance that list is still null, which DisplayChapterList checks for.
                DisplayChapterList();


                // Recreating the lists here clears the chosen rows and the totals on each
                // appearance, while selectedChpterIds keeps its entries.
                bpdetailwithchapterids = new List<blueprint_detail_master>();
                BpDetail = new List<blueprint_detail_master>();

                BpDetail = App.ExamDAUtil.GetBlueprintDetailList("", Bpid);
                lblGtotal.Text = "0";
                lbltotalmark.Text = "0";

                // Receives the subject chosen in the popup; the chapter list is rebuilt for it,
                // while chosen rows of other subjects are kept.
                MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection, new Action<StandardFilterPopupPage, SelectionFromListModel>((s, arg) =>
                {
                    lblselectSubject.Text = arg.Text;
                    selectedsubjectId = int.Parse(arg.Id);
                    DisplayChapterList();
                }));

                MessagingCenter.Subscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, "TopicClicked", new Action<PESelectQueItemViewCell, PESelectQueItemModel>(async (s, arg) =>
                {
                    lblErrchapterSelection.Text = " ";
                    // ItemIndex is the chapter's position in chapterList, set in
                    // DisplayChapterList.
                    int index = int.Parse(arg.ItemIndex);
                    if (_isforallChp)
                    {
                        // The loading popup is closed by CountGtotal, or directly if the student
                        // answers No to the shortage alert.
                        await PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                        List<blueprint_detail_master> tempList = new List<blueprint_detail_master>();

                        // Rows of the current subject only; these are checked against what the
                        // chapter holds.
                        tempList = BpDetail.Where(x => x.subject_id.Equals(selectedsubjectId)).ToList();
                        bool isExistst = false;
                        if (bpdetailwithchapterids.Count != 0)
                        {
                            // Any row for this chapter and subject means the tap deselects it. All
                            // such rows are removed, and i is stepped back after each RemoveAt so
                            // the row that slides into slot i is not skipped.
                            for (int i = 0; i < bpdetailwithchapterids.Count; i++)
                            {
                                if (bpdetailwithchapterids[i].chapter_id == chapterList[index].ChpterMasterObj._id && bpdetailwithchapterids[i].subject_id == selectedsubjectId)
                                {
                                    isExistst = true;
                                    bpdetailwithchapterids.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                        if (isExistst)
                        {
                            var chapter = selectedChpterIds.FirstOrDefault(x => x._id == int.Parse(chapterList[index].Id));
                            if (chapter != null)
                            {
                                selectedChpterIds.Remove(chapter);
                            }
                            // CountGtotal flips the cell's tick and recomputes the totals from the
                            // rows left.
                            CountGtotal(index, bpdetailwithchapterids);
                        }
                        else
                        {
                            // The chapter is recorded before the shortage prompt and dropped
                            // again if the prompt is declined.
                            selectedChpterIds.Add(chapterList[index].ChpterMasterObj);
                            IsValidQuestionCount(index, tempList);
                        }
                    }

                }));

            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// For each blueprint row it looks up how many questions of that type the chapter has. It
        /// keeps the smaller of that and total_question as the count, and the count times the type
        /// weight (1 to 4) as the mark, flagging each type where the chapter falls short. Example:
        /// O-2 asks 5 and the chapter has 3, so O2Count is 3, O2Mark 6 and the student is asked;
        /// O-1 asks 4 and the chapter has 10, so O1Count is 4 and O1Mark 4.
        /// </summary>
        public async void IsValidQuestionCount(int index, List<blueprint_detail_master> list)
        {
            bool O1Valid = false;
            bool O2Valid = false;
            bool O3Valid = false;
            bool O4Valid = false;

            // Types absent from the list keep a count and mark of 0.
            int O1Count =0,O2Count =0,O3Count =0,O4Count =0;
            int O1Mark = 0, O2Mark=0, O3Mark=0, O4Mark=0;
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i].question_type)
                {
                    case "O-1":
                        O1Count = App.ExamDAUtil.GetQCountOfSelectedChapter(selectedsubjectId + ".sqlite", chapterList[index].ChpterMasterObj._id, list[i].question_type).Count;
                        if (list[i].total_question > O1Count)
                        {
                            O1Valid = true;
                            O1Mark = O1Count * 1;
                        }
                        else
                        {
                            O1Count = list[i].total_question;
                            O1Mark = O1Count * 1;
                        }
                        break;
                    case "O-2":
                        O2Count = App.ExamDAUtil.GetQCountOfSelectedChapter(selectedsubjectId + ".sqlite", chapterList[index].ChpterMasterObj._id, list[i].question_type).Count;
                        if (list[i].total_question > O2Count)
                        {
                            O2Valid = true;
                            O2Mark = O2Count * 2;
                        }
                        else
                        {
                            O2Count = list[i].total_question;
                            O2Mark = O2Count * 2;
                        }
                        break;
                    case "O-3":
                        O3Count = App.ExamDAUtil.GetQCountOfSelectedChapter(selectedsubjectId + ".sqlite", chapterList[index].ChpterMasterObj._id, list[i].question_type).Count;
                        if (list[i].total_question > O3Count)
                        {
                            O3Valid = true;
                            O3Mark = O3Count * 3;
                        }
                        else
                        {
                            O3Count = list[i].total_question;
                            O3Mark = O3Count * 3;
                        }
                        break;
                    case "O-4":
                        O4Count = App.ExamDAUtil.GetQCountOfSelectedChapter(selectedsubjectId + ".sqlite", chapterList[index].ChpterMasterObj._id, list[i].question_type).Count;
                        if (list[i].total_question > O4Count)
                        {
                            O4Valid = true;
                            O4Mark = O4Count * 4;
                        }
                        else
                        {
                            O4Count = list[i].total_question;
                            O4Mark = O4Count * 4;
                        }
                        break;
                }
            }
            if (O1Valid || O2Valid || O3Valid || O4Valid)
            {
                // Yes keeps the chapter with reduced counts; No undoes the chapter's earlier
                // addition to selectedChpterIds.
                bool isAccepted = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughQuestions, "Yes", "No");

                if (isAccepted)
                {
                    // One row per blueprint row of the subject, tied to the tapped chapter, with
                    // total_question and marks taken from the capped values; any type other than
                    // O-1, O-2 or O-3 takes the O-4 values.
                    for (int i = 0; i < BpDetail.Count; i++)
                    {
                        if (BpDetail[i].subject_id == selectedsubjectId)
                        {
                            blueprint_detail_master obj = new blueprint_detail_master()
                            {
                                bp_id = BpDetail[i].bp_id,
                                subject_id = BpDetail[i].subject_id,
                                chapter_id = chapterList[index].ChpterMasterObj._id,
                                question_type = BpDetail[i].question_type,
                                total_question = BpDetail[i].question_type == "O-1" ? O1Count : BpDetail[i].question_type == "O-2" ? O2Count : BpDetail[i].question_type == "O-3" ? O3Count : O4Count,
                                standard_id = BpDetail[i].standard_id,
                                marks = BpDetail[i].question_type == "O-1" ? O1Mark : BpDetail[i].question_type == "O-2" ? O2Mark : BpDetail[i].question_type == "O-3" ? O3Mark : O4Mark,
                                created_date = BpDetail[i].created_date,
                                modified_date = BpDetail[i].modified_date
                            };
                            bpdetailwithchapterids.Add(obj);
                        }
                    }
                    CountGtotal(index, bpdetailwithchapterids);
                }
                else
                {
                    selectedChpterIds.Remove(chapterList[index].ChpterMasterObj);
                    CloseLoadingIndicator();
                }
            }
            else
            {
                // No shortage: the subject's blueprint rows are copied for this chapter with their
                // own totals and marks.
                for (int i = 0; i < BpDetail.Count; i++)
                {
                    if (BpDetail[i].subject_id == selectedsubjectId)
                    {
                        blueprint_detail_master obj = new blueprint_detail_master()
                        {
                            bp_id = BpDetail[i].bp_id,
                            subject_id = BpDetail[i].subject_id,
                            chapter_id = chapterList[index].ChpterMasterObj._id,
                            question_type = BpDetail[i].question_type,
                            total_question = BpDetail[i].total_question,
                            standard_id = BpDetail[i].standard_id,
                            marks = BpDetail[i].marks,
                            created_date = BpDetail[i].created_date,
                            modified_date = BpDetail[i].modified_date
                        };
                        bpdetailwithchapterids.Add(obj);
                    }
                }
                CountGtotal(index, bpdetailwithchapterids);
            }           
        }
        /// <summary>
        /// Toggles the tapped chapter's tick and rebuilds both totals from the whole row list,
        /// across all subjects, then closes the loading popup. Each caller runs it only after the
        /// row list has been updated for the tap. Continuing the example, rows O-1 ×4 and O-2 ×3
        /// give 7 questions and 4×1 + 3×2 = 10 marks.
        /// </summary>
        public void CountGtotal( int index, List<blueprint_detail_master> list)
        {
            _grandTotal = 0;
            _totalQuestion = 0;          
            chapterList[index].IsSelected = !chapterList[index].IsSelected;            
            for (int i = 0; i < list.Count; i++)
            {
                // The weight is the text after the first two characters, so "O-3" gives 3; a type
                // that is shorter or not numeric there throws.
                int mark = int.Parse(list[i].question_type.Substring(2));
                int total = list[i].total_question * mark;
                _grandTotal = _grandTotal + total;
                _totalQuestion = _totalQuestion + list[i].total_question;
            }            
            // The question count goes to lbltotalmark and the mark total to lblGtotal.
            lbltotalmark.Text = _totalQuestion.ToString();
            lblGtotal.Text = _grandTotal.ToString();
            CloseLoadingIndicator();
        }
        private void DisplaySelectedSubject()
        {
            try
            {
                // A new list on each call; only the first package gets IsSelected, which
                // OnAppearing relies on to find exactly one.
                selectedSubjectList = new ObservableCollection<SelectionFromListModel>();
                for (int i = 0; i < _packageList.Count; i++)
                {
                    var item = new SelectionFromListModel();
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
            catch (Exception ex)
            {

            }
        }
        private void DisplayChapterList()
        {
            try
            {
                // The package is found by the name on lblselectSubject, ignoring case, so the
                // label must already hold the chosen name. A missing name, or two packages with
                // that name, raises an exception that the catch hides, leaving the old list in
                // place.
                var selectedSubject = _packageList.SingleOrDefault(x => x.packageMaster.pkg_name.Equals(lblselectSubject.Text, StringComparison.OrdinalIgnoreCase));
                string subjectId = selectedSubject.packageMaster.pkg_id;
                List<chapter_master> list = App.ExamDAUtil.GetChapterList(subjectId + ".sqlite");
                chapterList = new ObservableCollection<PESelectQueItemModel>();

                // ItemsSource is cleared before the rebuild and set again once the new collection
                // is filled.
                SelectQuestionListView.ItemsSource = null;
                for (var i = 0; i < list.Count; i++)
                {
                    var item = new PESelectQueItemModel();
                    item.Id = list[i]._id.ToString();
                    item.Topic_Name = list[i].chapter_name;
                    item.ItemIndex = i.ToString();
                    item.ChpterMasterObj = list[i];
                    item.language = list[i].language;
                    // A chapter shows as ticked only if it is in selectedChpterIds and still has
                    // rows for the current subject.
                    var existingItem = selectedChpterIds.FirstOrDefault(x => x._id == list[i]._id);
                    if (existingItem != null && bpdetailwithchapterids != null && bpdetailwithchapterids.Any(x => x.chapter_id == list[i]._id && x.subject_id == selectedsubjectId))
                    {
                        item.IsSelected = true;
                    }
                    chapterList.Add(item);
                }
                SelectQuestionListView.ItemsSource = chapterList;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Clears the ListView selection so no row stays highlighted. Setting it to null raises the
        /// event again, and the null check stops it from repeating. Chapter choice is handled
        /// through the cell's message instead.
        /// </summary>
        private void SelectQuestionListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
        /// <summary>
        /// Draws questions for the chosen rows and level, creates an exam record, and stores each
        /// question under that exam. Returns the exam id, or -1 when nothing could be drawn.
        /// </summary>
        public async Task<int> GetAndSaveExamQuestionsList()
        {
            // A null result (a row with no matching question) or an empty one means no exam can be
            // drawn, so nothing is saved and -1 is returned.
            List<exam_questions_master> finalQuestionIds = App.ExamDAUtil.GetQuestionListByBlueprint(bpdetailwithchapterids, levelid);
            int ExamId = -1;
            if (finalQuestionIds == null || finalQuestionIds.Count == 0)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughwrongQuestions, "Ok");
            }
            else
            {
                // subject_id lists every distinct subject in the blueprint, comma-separated, not
                // only those with chosen chapters. time_duration turns minutes into seconds, so
                // "30" gives "1800". marks adds up the chosen rows' marks field.
                exam_master examObj = new exam_master()
                {
                    bp_id = Bpid,
                    user_id = int.Parse(SharedPref.LoadApplicationProperty<string>("id")),
                    subject_id = string.Join(",", BpDetail.Select(t => t.subject_id).Distinct().ToList()),
                    time_duration = (int.Parse(timeduration) * 60).ToString(),
                    ispractice = _ispractice ? 1 : 0,
                    marks = bpdetailwithchapterids.Sum(x => x.marks),
                    exam_date = Utility.GetTimeStampOfCurentDate().ToString()
                };
                ExamId = App.ExamDAUtil.GetExamId(examObj);

                // D6 pads to at least six digits; a question id with more digits is written in
                // full, which makes the row id longer.
                for (int i = 0; i < finalQuestionIds.Count; i++)
                {
                    // The row id is the exam id followed by the question id as six digits, e.g. exam
                    // 12 with question 345 gives 12000345, read as a long.
                    string tempid = ExamId.ToString() + finalQuestionIds[i].question_id.ToString("D6");
                    finalQuestionIds[i]._id = long.Parse(tempid);
                    finalQuestionIds[i].exam_id = ExamId;
                    App.ExamDAUtil.AddExamQuestionsDetail(finalQuestionIds[i]);
                }
            }

            return ExamId;
        }
        /// <summary>
        /// Needs at least one chosen chapter; otherwise only the error label changes. The loading
        /// popup is closed after navigation, or after the alert when no exam was made.
        /// </summary>
        async void Next_Tapped(object sender, EventArgs e)
        {
            if (IsValidate())
            {
                await PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                int examId = await GetAndSaveExamQuestionsList();
                if (examId != -1)
                {
                    if (_ispractice)
                    {
                        // Practice and real exams open different pages with the same exam id and
                        // level.
                        await Navigation.PushAsync(new PEExamPracticePage(examId, levelid.ToString()));
                    }
                    else
                    {                       
                        await Navigation.PushAsync(new PEActualExamPage(examId, levelid.ToString()));
                    }
                    Utility.RemovePrviousPage();
                }
                CloseLoadingIndicator();
            }
        }
        /// <summary>
        /// Pops the top popup only when one is open, so an extra call with an empty stack does
        /// nothing; callers do not await it.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync();                
            }
        }
        /// <summary>
        /// Passes when any chapter is chosen in any subject; otherwise the message goes to
        /// lblErrchapterSelection.
        /// </summary>
        bool IsValidate()
        {
            if (selectedChpterIds.Count == 0 || selectedChpterIds == null)
            {
                lblErrchapterSelection.Text = Constants.BPchapterelectionErrMsg;
                return false;
            }
            return true;
        }
        private void SelectQuestionListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }
        private void subjectSelection_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The popup is given the message key and the subject list; the choice comes back
                // through the subscription made in OnAppearing. The push is not awaited.
                PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectSelection, Constants.SelectBluePrintSubject, selectedSubjectList));
            }
            catch (Exception ex)
            {

            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes both subscriptions made in OnAppearing, so the next appearance does not add
            // a second handler for each message.
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectSelection);
            MessagingCenter.Unsubscribe<PESelectQueItemViewCell, PESelectQueItemModel>(this, "TopicClicked");
        }
        #endregion

    }
}
