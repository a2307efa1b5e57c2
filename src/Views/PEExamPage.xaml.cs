/*
 * Lets the user set up a practice or exam session: choose subjects, pick blueprint or manual mode,
 * pick a blueprint or question type and a level, and enter a question count and a time in minutes.
 * Two private property setters, IsBlueprintSelected and IsExamTypePractice, restyle the page and
 * reset the option lists whenever they are set. Choices made in StandardFilterPopupPage come back
 * as MessagingCenter messages, subscribed in OnAppearing and removed in OnDisappearing.
 * Next_Tapped runs IsValidate, then either opens a question-picking page or builds and stores an
 * exam through GetAndSaveExamQuestionsList before opening the practice or exam page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.DBModels;
using System.Collections.ObjectModel;
using Velvetec.Models;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEExamPage : ContentPage
    {
        /// <summary>
        /// Every subject from the database, wrapped with its list position in ItemIndex so a tapped
        /// row can be found again; IsPresent marks a subject as chosen.
        /// </summary>
        private ObservableCollection<PackageMasterModel> subjectsList = null;
        /// <summary>
        /// Rebuilt from the IsPresent subjects by GetBluePrintList on every subject tap; IsValidate
        /// and Next_Tapped read it as the chosen subjects.
        /// </summary>
        private List<PackageMasterModel> selectedSubjectsList = null;
        /// <summary>
        /// Blueprints for the chosen subjects, loaded only in blueprint mode;
        /// blueprintSelection_Tapped reads its Count to show the no-blueprint error.
        /// </summary>
        private List<blueprint_master> blueprintList = null;
        /// <summary>
        /// Options for the first popup: blueprints in blueprint mode, or the two question types in
        /// manual mode; IsValidate needs one of them with IsSelected true.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> selectionBluePrintList;
        /// <summary>
        /// Level options for the level popup, rebuilt on every set of IsBlueprintSelected.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> selectionLevelList;
        /// <summary>
        /// Passed to each StandardFilterPopupPage and used as the MessagingCenter message names
        /// that the subscriptions in OnAppearing listen for.
        /// </summary>
        const string MesbluePrintSelection = "BluePrintFromPopup";
        const string MesLevelSelection = "LevelFromPopup";
        /// <summary>
        /// Row height for the subjects list; the list and its container are sized to height times
        /// the subject count, so 5 subjects give 200.
        /// </summary>
        const double height = 40;
        /// <summary>
        /// Copied from the chosen blueprint and passed on unchanged to
        /// PEExamSelectBluePrintQuestionPage, as is grandTotal.
        /// </summary>
        private int totalQuestions = 0;
        private int grandTotal = 0;
        /// <summary>
        /// Id of the last blueprint picked; GetAndSaveExamQuestionsList loads its detail rows and
        /// stores it as bp_id.
        /// </summary>
        private int selectedBlueprintId = 0;
        /// <summary>
        /// Manual question type parsed from the popup item's Id: 0 for Select All, 1 for Select
        /// Wrong Questions.
        /// </summary>
        private int isWrongQuestions = 0;
        /// <summary>
        /// Copied from the chosen blueprint; when true, Next_Tapped opens a question-picking page
        /// instead of building the exam on this page.
        /// </summary>
        private bool _isforallChapter = false;



        private bool _isBlueprintSelected;
        /// <summary>
        /// True is blueprint mode, false manual mode. Every set, even to the current value, resets
        /// the level list and label, clears the three error labels and the question count, and
        /// refills the first option list.
        /// </summary>
        private bool IsBlueprintSelected
        {
            set
            {
                _isBlueprintSelected = value;
                selectionLevelList.Clear();
                // Level ids run opposite to display order: Select All is 0, Easy 3, Medium 2, Hard
                // 1. LevelId is later passed on as this string or parsed to an int.
                string[] array = new string[] { "Select All", "Easy", "Medium", "Hard"};
                lbllevel.Text = "Select All";
                LevelId = "0";
                selectionLevelList.Add(new SelectionFromListModel() { Id = "0", Text = array[0], IsSelected = true });
                selectionLevelList.Add(new SelectionFromListModel() { Id = "3", Text = array[1], IsSelected = false });
                selectionLevelList.Add(new SelectionFromListModel() { Id = "2", Text = array[2], IsSelected = false });
                selectionLevelList.Add(new SelectionFromListModel() { Id = "1", Text = array[3], IsSelected = false });
               
                if (value)
                {
                    lblErrForTxtField.Text = string.Empty;
                    lblErrSelectoption.Text = string.Empty;
                    lblErrSubjectSelection.Text = string.Empty;

                    // In blueprint mode the count comes from the chosen blueprint, so the entry is
                    // disabled and greyed out.
                    Color theme_primary = (Color)Application.Current.Resources["theme_primary"];
                    Color color_202324 = (Color)Application.Current.Resources["color_202324"];
                    Color color_e4e8ea = (Color)Application.Current.Resources["color_e4e8ea"];
                    Color color_b7b7b7 = (Color)Application.Current.Resources["color_b7b7b7"];
                    Color color_c5c5c5 = (Color)Application.Current.Resources["color_c5c5c5"];
                    lbl_blue_print.TextColor = theme_primary;
                    line_blue_print.BackgroundColor = theme_primary;
                    lbl_manual_selection.TextColor = color_202324;
                    line_manual_selection.BackgroundColor = Color.White;
                    lbl_no_of_questions.TextColor = color_c5c5c5;
                    entry_no_of_question.IsEnabled = false;
                    no_of_ques_container.BackgroundColor = color_e4e8ea;
                    entry_no_of_question.PlaceholderColor = color_b7b7b7;
                    line_no_of_questions.BackgroundColor = color_c5c5c5;
                    entry_no_of_question.Text = string.Empty;
                    entry_no_of_question.Placeholder = "Enter No.";

                    lblselectSubject.Text = "Select Blueprint";
                    // The blueprint options are emptied and reloaded only when subjects are
                    // already chosen; with none, blueprintSelection_Tapped stops at the subject
                    // error before opening a popup.
                    selectionBluePrintList.Clear();
                    if(selectedSubjectsList.Count != 0)
                    {
                        GetBluePrintList();
                    }
                }
                else
                {
                    lblErrForTxtField.Text = string.Empty;
                    lblErrSelectoption.Text = string.Empty;
                    lblErrSubjectSelection.Text = string.Empty;

                    selectLevel.IsVisible = true;
                    Color theme_primary = (Color)Application.Current.Resources["theme_primary"];
                    Color color_202324 = (Color)Application.Current.Resources["color_202324"];
                    Color color_1f2327 = (Color)Application.Current.Resources["color_1f2327"];
                    Color color_c5c5c5 = (Color)Application.Current.Resources["color_c5c5c5"];
                    lbl_blue_print.TextColor = color_202324;
                    line_blue_print.BackgroundColor = Color.White;
                    lbl_manual_selection.TextColor = theme_primary;
                    line_manual_selection.BackgroundColor = theme_primary;
                    lbl_no_of_questions.TextColor = color_1f2327;
                    entry_no_of_question.IsEnabled = true;
                    no_of_ques_container.BackgroundColor = Color.White;
                    entry_no_of_question.PlaceholderColor = theme_primary;
                    line_no_of_questions.BackgroundColor = color_c5c5c5;
                    entry_no_of_question.Text = string.Empty;
                    entry_no_of_question.Placeholder = "Enter No.";

                    lblselectSubject.Text = "Select All";
                    // Reset to 0 to match the Select All item, which starts selected, so
                    // IsValidate passes its option check without a popup choice.
                    isWrongQuestions = 0;
                    selectionBluePrintList.Clear();
                    var types = new[] { "Select All", "Select Wrong Questions" };
                    for (int i = 0; i < types.Count(); i++)
                    {
                        var item = new SelectionFromListModel ();
                        // Ids are the positions in types, so Select All is "0" and Select Wrong
                        // Questions "1"; the message handler parses this Id into isWrongQuestions.
                        item.Id = i.ToString();
                        item.Text = types[i];
                        if (i == 0) {
                            item.IsSelected =  true;
                        }else{
                            item.IsSelected = false;
                        }
                        item.bluePrintMaster = null;
                        selectionBluePrintList.Add (item);
                    }
                }
            }
            get => _isBlueprintSelected;
        }

        /// <summary>
        /// Level id as a string; "0" means Select All. Set by the level popup message and reset to
        /// "0" whenever the mode is set.
        /// </summary>
        public string LevelId = "0";

        private bool _isExamTypePractice;
        /// <summary>
        /// True is practice, false exam. The setter only swaps the highlight between the two
        /// buttons; the value later decides ispractice and which page opens after saving.
        /// </summary>
        private bool IsExamTypePractice
        {
            set
            {
                _isExamTypePractice = value;
                if (value)
                {
                    Color color_52647c = (Color)Application.Current.Resources["color_52647c"];
                    Color color_1f2327 = (Color)Application.Current.Resources["color_1f2327"];
                    practice_container.BackgroundColor = color_52647c;
                    lblPractice.TextColor = Color.White;
                    exam_container.BackgroundColor = Color.White;
                    lblExam.TextColor = color_1f2327;
                }
                else
                {
                    Color color_52647c = (Color)Application.Current.Resources["color_52647c"];
                    Color color_1f2327 = (Color)Application.Current.Resources["color_1f2327"];
                    practice_container.BackgroundColor = Color.White;
                    lblPractice.TextColor = color_1f2327;
                    exam_container.BackgroundColor = color_52647c;
                    lblExam.TextColor = Color.White;
                }
            }
            get => _isExamTypePractice;
        }

        /// <summary>
        /// The collections are created here because the IsBlueprintSelected setter clears
        /// selectionLevelList and selectionBluePrintList as soon as OnAppearing sets it.
        /// </summary>
        public PEExamPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            subjectsList = new ObservableCollection<PackageMasterModel>();
            selectedSubjectsList = new List<PackageMasterModel>();
            selectionBluePrintList = new ObservableCollection<SelectionFromListModel>();
            selectionLevelList = new ObservableCollection<SelectionFromListModel>();
        }
        
        /// <summary>
        /// Runs each time the page shows: reloads subjects with none chosen, returns to manual mode
        /// and practice, and subscribes to both popup messages. OnDisappearing unsubscribes, so
        /// coming back does not add a second handler.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            lblErrForTxtField.Text = string.Empty;
            entry_no_of_question.Text = string.Empty;
            timeduration.Text = string.Empty;
            Utility.SetMasterDetailsGesture(false);
            try
            {
                GetSubjectList();
                IsBlueprintSelected = false;
                IsExamTypePractice = true;
                // In blueprint mode the item carries its blueprint, whose id, counts and
                // all-chapter flag are kept for Next_Tapped; an all-chapter blueprint shows 0 in
                // the count entry, any other shows its total_questions. In manual mode only the
                // item's Id is kept.
                MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesbluePrintSelection, (s, arg) =>
                {
                    lblselectSubject.Text = arg.Text;
                    lblErrSelectoption.Text = string.Empty;
                    if (IsBlueprintSelected)
                    {
                        selectedBlueprintId = arg.bluePrintMaster.bp_id;
                        totalQuestions = arg.bluePrintMaster.total_questions;
                        grandTotal = arg.bluePrintMaster.grand_total;
                        _isforallChapter = arg.bluePrintMaster.is_forallchapter;

                        Color theme_primary = (Color)Application.Current.Resources["theme_primary"];
                        if(arg.bluePrintMaster.is_forallchapter)
                        {
                            entry_no_of_question.Text = "0";
                            entry_no_of_question.TextColor = theme_primary;
                        }
                        else{
                        entry_no_of_question.PlaceholderColor = theme_primary;
                        entry_no_of_question.Placeholder = "Enter No.";
                        entry_no_of_question.Text = arg.bluePrintMaster.total_questions.ToString();
                        entry_no_of_question.TextColor = theme_primary;
                        }
                    }
                    else
                    {
                        isWrongQuestions = int.Parse(arg.Id);
                    }

                }, null);
                // Stores the chosen level's text and its Id, one of "0", "3", "2" or "1" from
                // selectionLevelList.
                MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesLevelSelection, (s, arg) =>
                {
                    lbllevel.Text = arg.Text;
                     LevelId = arg.Id;
                }, null);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Wraps each subject from App.DAUtil.GetAllSubjects with its index as ItemIndex and
        /// IsPresent false, so every reload starts with no subject ticked, then sizes the list to
        /// show all rows at once.
        /// </summary>
        private void GetSubjectList()
        {
            try
            {
                var package_master = App.DAUtil.GetAllSubjects();
                subjectsList.Clear();
                for (int i = 0; i < package_master.Count; i++)
                {
                    PackageMasterModel SubMaster = new PackageMasterModel();
                    SubMaster.packageMaster = package_master[i];
                    SubMaster.ItemIndex = i.ToString();
                    SubMaster.IsPresent = false;
                    SubMaster.isEditPresent = false;
                    subjectsList.Add(SubMaster);
                }

                SubjectsListviewContainer.HeightRequest = height * subjectsList.Count;
                SubjectsListview.HeightRequest = height * subjectsList.Count;
                SubjectsListview.ItemsSource = subjectsList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds selectedSubjectsList from the ticked subjects in list order. Only in blueprint
        /// mode does it then load the blueprints for those subject ids and wrap each as an
        /// unselected option with its blueprint attached; in manual mode the option list is left as
        /// it is.
        /// </summary>
        private void GetBluePrintList()
        {
            try
            {
                string _subid = "";
                var subids = new List<string>();
                var _selSubList = subjectsList.Where(x => x.IsPresent == true);
                selectedSubjectsList = new List<PackageMasterModel>();
                foreach (PackageMasterModel sub in _selSubList)
                {
                    selectedSubjectsList.Add(sub);
                    subids.Add( sub.packageMaster.pkg_id);
                }

                // The id list is joined with commas, as a blueprint stores its pkg_id; it is bound
                // as the query's parameter, so it takes no quotes. For example, ids a and b give a,b.
                _subid = string.Join(",", subids);
                if(IsBlueprintSelected){

                    blueprintList = App.ExamDAUtil.GetBluePrintList(_subid);
                    // A new collection is assigned, so the popup opened later gets this list and
                    // not the one cleared in the setter.
                    selectionBluePrintList = new ObservableCollection<SelectionFromListModel>();
				foreach(blueprint_master bp in blueprintList){
                    var item = new SelectionFromListModel ();
                    item.Id = bp.bp_id.ToString();
                    item.Text = bp.bp_title;
                    item.IsSelected =  false;
                    item.bluePrintMaster = bp;
                    selectionBluePrintList.Add (item);
				}
                }

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Checks in order: a subject is chosen, an option is selected, in manual mode a
        /// whole-number count of at most 200, and a whole-number time. It stops at the first
        /// failure, shows its message and sets the other two error labels to a single space.
        /// </summary>
        private bool IsValidate()
        {
            if (selectedSubjectsList.Count == 0 || selectedSubjectsList == null)
            {
                lblErrSubjectSelection.Text = Constants.BPDownloadSubjectSelectionErrMsg;
                return false;
            }

            // GetBluePrintList adds blueprints unselected, so in blueprint mode this only passes
            // once one has been marked selected.
            var isOptionSelected = selectionBluePrintList.Where(x => x.IsSelected == true);
            if(isOptionSelected.Count() == 0 || isOptionSelected == null){
                if(!_isBlueprintSelected){
                    lblErrSelectoption.Text = Constants.ExamSelectoneOption;
                }else{
                    lblErrSelectoption.Text = Constants.ExamBPSelect;
                }
                return false;
            }

            if(!_isBlueprintSelected){
                // Only manual mode needs a typed question count, because blueprint mode fills it
                // in from the blueprint. A count that is not a whole number counts as none.
                if (string.IsNullOrEmpty(entry_no_of_question.Text) || string.IsNullOrWhiteSpace(entry_no_of_question.Text) || !int.TryParse(entry_no_of_question.Text, out _))
                {
                    lblErrSelectoption.Text = " ";
                    lblErrSubjectSelection.Text = " ";
                    lblErrForTxtField.Text = Constants.ErrNoOfQues;
                    return false;
                }
            }

            // The count already parsed as a whole number above, so this parse does not throw here;
            // 250, for example, fails with the over-200 message.
            if(!_isBlueprintSelected && int.Parse(entry_no_of_question.Text) > 200){
                lblErrSelectoption.Text = " ";
                lblErrSubjectSelection.Text = " ";
                lblErrForTxtField.Text = Constants.ErrMoreThan200;
                    return false;
            }

             // The time is in minutes; GetAndSaveExamQuestionsList multiplies it by 60.
             if (string.IsNullOrEmpty(timeduration.Text) || string.IsNullOrWhiteSpace(timeduration.Text) || !int.TryParse(timeduration.Text, out _))
                {
                    lblErrSelectoption.Text = " ";
                    lblErrSubjectSelection.Text = " ";
                    lblErrForTxtField.Text = Constants.ErrTimeduration;
                    return false;
                }

            return true;
        }

        /// <summary>
        /// Tapping the active mode again still runs the setter, so the level, count and option
        /// choices are reset.
        /// </summary>
        private void blue_print_container_Tapped(object sender, EventArgs e)
        {
            IsBlueprintSelected = true;
        }

        private void manual_selection_container_Tapped(object sender, EventArgs e)
        {
            IsBlueprintSelected = false;
        }

        /// <summary>
        /// Clears the row selection at once so the same row can be tapped again; ticking is done in
        /// SubjectsListview_ItemTapped.
        /// </summary>
        private void SubjectsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        /// <summary>
        /// Toggles the tapped subject's IsPresent, found by its ItemIndex. In blueprint mode the
        /// setter runs again, which resets level and count and reloads blueprints for the new
        /// subjects; GetBluePrintList then runs in both modes so selectedSubjectsList matches the
        /// ticks.
        /// </summary>
        private void SubjectsListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                lblErrSubjectSelection.Text = "";
                var item = (PackageMasterModel)e.Item;
                if (item == null)
                {
                    return;
                }
                int index = int.Parse(item.ItemIndex);
                subjectsList[index].IsPresent = !subjectsList[index].IsPresent;
                if(IsBlueprintSelected)
                {
                    IsBlueprintSelected = true;
                }

                GetBluePrintList();
            }

            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Opens the option popup with the current list and message name. A subject must be chosen
        /// first, and in blueprint mode the blueprint list must be non-empty; only the popup title
        /// differs between the modes.
        /// </summary>
        private async void blueprintSelection_Tapped(object sender, EventArgs e)
        {
            try
            {
               if(selectedSubjectsList.Count == 0 || selectedSubjectsList == null){
                 lblErrSubjectSelection.Text = Constants.BPDownloadSubjectSelectionErrMsg;
                 return; 
             }

             if (_isBlueprintSelected && blueprintList.Count == 0){
                     lblErrSelectoption.Text = Constants.NoBPlist;
                 return; 
             }

            if( _isBlueprintSelected ){
            await PopupNavigation.PushAsync(new StandardFilterPopupPage(MesbluePrintSelection, Constants.SelectBlueprint, selectionBluePrintList), true);

            }
            else{
                await PopupNavigation.PushAsync(new StandardFilterPopupPage(MesbluePrintSelection, Constants.SelectTypeOfQuestions, selectionBluePrintList), true);
            }
        }
            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Opens the level popup; the choice comes back through the MesLevelSelection subscription.
        /// </summary>
        private async void levelSelection_Tapped(object sender, EventArgs e)
        {            
            await PopupNavigation.PushAsync(new StandardFilterPopupPage(MesLevelSelection, Constants.SelectLevel, selectionLevelList), true);
        }

        /// <summary>
        /// Builds a blueprint exam: loads the blueprint's detail rows, gets questions for them at
        /// the chosen level, then stores an exam_master row and one row per question. An empty list
        /// or a null list each show an alert and return -1, as does any exception.
        /// </summary>
        public async Task<int> GetAndSaveExamQuestionsList()
        {
            try
            {
                int ExamId = -1;
                var _blueprintDetailList = App.ExamDAUtil.GetBlueprintDetailList("", selectedBlueprintId);
                // LevelId is parsed here, so it must hold a whole number; the level list only
                // gives 0 to 3.
                var examQuestList = App.ExamDAUtil.GetQuestionListByBlueprint(_blueprintDetailList, int.Parse(LevelId));
                if(examQuestList != null && examQuestList.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughwrongQuestions, "Ok");
                }
                else if (examQuestList == null)
                {
                     var subName = subjectsList.SingleOrDefault(x => x.packageMaster.pkg_id.Equals(SubIdForQuesNotFound)).packageMaster.pkg_name;
                    await Application.Current.MainPage.DisplayAlert(Constants.project_name, Constants.NotEnoughFoParticularSubject + "\"" + subName + "\"", "Ok");
                }
                else
                {
                    // subject_id joins the distinct subject ids of the detail rows with commas,
                    // marks sums their marks, and time_duration is in seconds, so 30 minutes gives
                    // 1800.
                    exam_master examMaster = new exam_master
                    {


                        bp_id = selectedBlueprintId,
                        user_id = int.Parse(SharedPref.LoadApplicationProperty<string>("id")),
                        subject_id = string.Join(",", _blueprintDetailList.Select(t => t.subject_id).Distinct()),
                        time_duration = (int.Parse(timeduration.Text) * 60).ToString(),
                        ispractice = IsExamTypePractice ? 1 : 0,
                        marks = _blueprintDetailList.Sum(x => x.marks),
                        exam_date = Utility.GetTimeStampOfCurentDate().ToString()
                    };

                    // Every question row stored below is tied to this id through exam_id and
                    // through its own row id.
                    ExamId = App.ExamDAUtil.GetExamId(examMaster);

                    for (int i = 0; i < examQuestList.Count; i++)
                    {
                        // The row id is the exam id's digits followed by the question id's six digits,
                        // so exam 12 with question 345 gives 12000345 (unpadded, exam 1 with question
                        // 23 and exam 12 with question 3 clashed). It is a long, as from exam 2148 on
                        // it is past the int range.
                        var newId = ExamId.ToString() + examQuestList[i].question_id.ToString("D6");
                        examQuestList[i]._id = long.Parse(newId);
                        examQuestList[i].exam_id = ExamId;
                        App.ExamDAUtil.AddExamQuestionsDetail(examQuestList[i]);
                    }
                }
                return ExamId;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Runs only when IsValidate passes. Manual mode and all-chapter blueprints open a page
        /// where questions are picked; any other blueprint builds the exam here behind a loading
        /// popup and opens the practice or exam page, then calls Utility.RemovePrviousPage, as
        /// manual mode also does.
        /// </summary>
        private async void Next_Tapped(object sender, EventArgs e)
        {
            if (IsValidate())
            {
                int ExamId = -1;
                lblErrForTxtField.Text = " ";

                if (IsBlueprintSelected)
                {

                    if(_isforallChapter)
                    {
                        await Navigation.PushAsync(new PEExamSelectBluePrintQuestionPage(selectedSubjectsList,
                        selectedBlueprintId, totalQuestions, grandTotal,
                        timeduration.Text, IsExamTypePractice, _isforallChapter, int.Parse(LevelId)));
                    }
                    else
                    {
                      // The loading popup goes up before the build and CloseLoadingIndicator runs
                      // whether it succeeds or not; on -1 the user stays on this page.
                      await PopupNavigation.PushAsync(new Velvetec.PopupPages.LoadingPopupPage(), true);
                          ExamId = await GetAndSaveExamQuestionsList();
                        if(ExamId != -1)
                        {
                          if (IsExamTypePractice)
                          {
                              await Navigation.PushAsync(new PEExamPracticePage(ExamId, LevelId));
                          }
                          else
                          {
                              await Navigation.PushAsync(new PEActualExamPage(ExamId, LevelId));
                          }
                          Utility.RemovePrviousPage();
                          
                        }     
                    CloseLoadingIndicator();
                    } 
                }
                else
                {
                    // Passes the chosen subjects, the typed count, the time as entered, the
                    // practice flag, the question type id and the level id string.
                    await Navigation.PushAsync(new PEExamSelectQuestionPage(selectedSubjectsList,
                        int.Parse(entry_no_of_question.Text), timeduration.Text, IsExamTypePractice, isWrongQuestions,LevelId));
                    Utility.RemovePrviousPage();
                }
            }
        }
        /// <summary>
        /// Pops the top popup only when one is open, so a call with no popup does nothing.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync();
            }
        }

        /// <summary>
        /// Only the flag and button highlight change; the mode, subjects and options keep their
        /// state.
        /// </summary>
        private void Practice_Tapped(object sender, EventArgs e)
        {
            IsExamTypePractice = true;
        }

        private void Exam_Tapped(object sender, EventArgs e)
        {
            IsExamTypePractice = false;
        }

        /// <summary>
        /// Both subscriptions are removed so the next OnAppearing can subscribe again without
        /// doubling the handlers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
             MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesbluePrintSelection);
             MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesLevelSelection);
        }

    }
}
