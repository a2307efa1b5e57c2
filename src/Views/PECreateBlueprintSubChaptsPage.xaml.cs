/*
 * Lets the user set how many questions a blueprint takes from each selected subject, either per
 * question type (all-chapters mode) or per chapter. On appearing it reloads the stored detail rows
 * when editing, fills the subject drop-down and loads the first subject's rows, which are
 * prefilled from BPDetailForEdit. Tapping a row opens a popup whose result comes back through
 * MessagingCenter; the handlers merge it into BPDetailForEdit, redraw the tapped row and recompute
 * both totals over every subject. Save writes the master and detail rows, then drops the previous
 * page and pops this one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.CustomControls;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PECreateBlueprintSubChaptsPage : ContentPage
    {
        /// <summary>
        /// QuesitontypeList holds the raw question-type rows for the current subject;
        /// QuesitontypeListobj is the bound list in all-chapters mode and chapterListObj is the
        /// bound list in per-chapter mode.
        /// </summary>
        List<QuestionCount> QuesitontypeList;
        ObservableCollection<ChapterMasterModel> chapterListObj;
        ObservableCollection<QuestionCount> QuesitontypeListobj;
        /// <summary>
        /// One entry per selected subject; each entry's Id is its 1-based position, which the
        /// SubjectList handler uses to index back into selectedsubjectsList.
        /// </summary>
        private ObservableCollection<SelectionFromListModel> DropDownList = new ObservableCollection<SelectionFromListModel>();
        List<PackageMasterModel> selectedsubjectsList = new List<PackageMasterModel>();
        List<blueprint_detail_master> sendPara;
        int subjectId;
        /// <summary>
        /// Working set of detail rows across all subjects. It is loaded from storage when editing,
        /// merged from popup results, summed into the totals labels and persisted on save.
        /// </summary>
        private List<blueprint_detail_master> BPDetailForEdit;
        int bpid;
        /// <summary>
        /// Index of the tapped row in whichever list is bound; the message handlers write their
        /// result back at this index, so it must still point at the row that opened the popup.
        /// </summary>
        private int SelectedIndex;
        bool IsForAllChapts;
        bool isEdit;
        string blueprint_title;
        string sub_pkgids;

        /// <summary>
        /// Only stores the arguments and resets the labels; the data loading waits until
        /// OnAppearing.
        /// </summary>
        public PECreateBlueprintSubChaptsPage(bool isforallchapts, List<PackageMasterModel> FromPrevsubjectList, string Bp_title, string subids, bool isedit, int bpId)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            isEdit = isedit;
            bpid = bpId;
            blueprint_title = Bp_title;
            IsForAllChapts = isforallchapts;
            QuesitontypeList = new List<QuestionCount>();
            sendPara = new List<blueprint_detail_master>();
            BPDetailForEdit = new List<blueprint_detail_master>();
            lblAllChapters.IsVisible = true;
            subjectSelection.IsVisible = true;
            sub_pkgids = subids;
            lblErrSubjectSelection.Text = " ";
            selectedsubjectsList = FromPrevsubjectList;
        }

        /// <summary>
        /// Shows the loading popup, then builds the drop-down. For the first subject it also sets
        /// subjectId and the title and loads that subject's list; the list loader pops the loading
        /// popup.
        /// </summary>
        private async void setDropDownData()
        {
            await PopupNavigation.PushAsync(new LoadingPopupPage(), true);


            for (int i = 0; i < selectedsubjectsList.Count; i++)
            {
                SelectionFromListModel obj = new SelectionFromListModel();
                // Positions start at 1, so the third subject gets Id "3".
                obj.Id = (i + 1).ToString();
                if (i == 0)
                {
                    // pkg_id is stored as a string. The parsed value also names the per-subject
                    // database file, for example 12 gives "12.sqlite".
                    subjectId = int.Parse(selectedsubjectsList[0].packageMaster.pkg_id);
                    obj.IsSelected = true;
                    lblselectSubject.Text = selectedsubjectsList[0].packageMaster.pkg_name;
                    Title = lblselectSubject.Text;
                    if (IsForAllChapts)
                    {
                        GetQuestionTypeList();
                    }
                    else
                    {
                        GetChapterList();
                    }

                }

                else
                {
                    obj.IsSelected = false;
                }

                obj.Text = selectedsubjectsList[i].packageMaster.pkg_name;
                DropDownList.Add(obj);
            }
        }


        /// <summary>
        /// Registers the three popup replies; each handler reads the page's current subjectId and
        /// SelectedIndex, so those must not change while a popup is open.
        /// </summary>
        void subcribeMessagingCenter()
        {
            // Receives one row for a question type. Every existing row with the same subject and
            // type is overwritten by it; otherwise it is added only when its count is nonzero. A
            // zero for a type not yet stored adds nothing, while a zero for a stored type keeps a
            // zero row.
            MessagingCenter.Subscribe<TotalNumbersOfQuestionsPage, blueprint_detail_master>(this, "QuestionTypePage", (s, bP_Detail_Model) =>
            {
                List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.subject_id.Equals(subjectId) && x.question_type.Equals(bP_Detail_Model.question_type)).ToList();

                lblErrSubjectSelection.Text = " ";

                if (bPDetailModels.Count != 0)
                {
                    for (int i = 0; i < bPDetailModels.Count; i++)
                    {
                        int index = BPDetailForEdit.IndexOf(bPDetailModels[i]);
                        BPDetailForEdit[index] = bP_Detail_Model;
                    }
                }
                else
                {
                    if (bP_Detail_Model.total_question != 0)
                    {
                        BPDetailForEdit.Add(bP_Detail_Model);
                    }
                }
                // The tapped row is updated and then a new instance is put at the same index,
                // which makes the ObservableCollection raise a Replace change so the ListView
                // redraws that row.
                var obj = new QuestionCount();

                obj = QuesitontypeListobj[SelectedIndex];
                obj.Qcount = bP_Detail_Model.total_question.ToString();

                if (string.IsNullOrWhiteSpace(obj.Qcount) || obj.Qcount.Equals("0"))
                {
                    obj.IsChptQueCountVisible = false;
                }
                else
                {
                    obj.IsChptQueCountVisible = true;
                }
                QuesitontypeListobj[SelectedIndex] = new QuestionCount(obj);

                // Totals span all subjects. lblGtotal gets the sum of marks and lbltotalmark gets
                // the sum of total_question; Save parses them back as grand_total and
                // total_questions.
                lblGtotal.Text = BPDetailForEdit.Sum(x => x.marks).ToString();
                lbltotalmark.Text = BPDetailForEdit.Sum(x => x.total_question).ToString();
            }
            );






            // Receives the rows for the tapped chapter, one per question type. Each is matched on
            // subject, chapter and type, and then it replaces the matches or is added when its
            // count is nonzero, as in the question-type handler.
            MessagingCenter.Subscribe<MultipleQuesNoPopupPage, List<blueprint_detail_master>>(this, "SubjectsChaptersPage", (s, str) =>
            {
                sendPara = str;
                lblErrSubjectSelection.Text = " ";
                //below for condition for update view from edit screen to add **************
                for (int j = 0; j < str.Count; j++)
                {
                    List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.subject_id.Equals(subjectId)
                    && x.chapter_id.Equals(chapterListObj[SelectedIndex].chapterMaster._id) && x.question_type.Equals(str[j].question_type)).ToList();
                    if (bPDetailModels.Count != 0)
                    {
                        for (int i = 0; i < bPDetailModels.Count; i++)
                        {
                            int index = BPDetailForEdit.IndexOf(bPDetailModels[i]);
                            BPDetailForEdit[index] = str[j];
                        }
                    }

                    else
                    {
                        if (str[j].total_question != 0)
                        {
                            BPDetailForEdit.Add(str[j]);
                        }

                    }

                }


                // The chapter's shown count is the sum over the received rows for this subject and
                // chapter; rows of 5 and 3 give "8", and "0" hides the count.
                var newList = str.Where(x => x.subject_id.Equals(subjectId) && x.chapter_id.Equals(chapterListObj[SelectedIndex].chapterMaster._id)).ToList();
                var sum = newList.Sum(x => x.total_question).ToString();
                // The chapter row is rebuilt on the main thread, with the same chapterMaster, and
                // replaces the old one at SelectedIndex.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var obj = new ChapterMasterModel();

                    obj.question = new QuestionCount
                    {
                        question_type = ""
                    };
                    obj.Qcount = sum;
                    obj.chapterMaster = chapterListObj[SelectedIndex].chapterMaster;
                    if (obj.Qcount != "0")
                    {
                        obj.IsChptQueCountVisible = true;
                    }

                    else
                    {
                        obj.IsChptQueCountVisible = false;
                    }
                    obj.IsQueTypeVisible = false;
                    obj.IsChptNameVisible = true;

                    chapterListObj[SelectedIndex] = new ChapterMasterModel(obj);
                });


                lblGtotal.Text = BPDetailForEdit.Sum(x => x.marks).ToString();
                lbltotalmark.Text = BPDetailForEdit.Sum(x => x.total_question).ToString();
            });



            // The chosen entry's Id maps back to the subject, for example "2" gives
            // selectedsubjectsList[1]. Then the list for that subject is reloaded in the current
            // mode.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "SubjectList", (the, obj) =>
            {
                lblselectSubject.Text = obj.Text;
                lblErrSubjectSelection.Text = " ";
                Title = lblselectSubject.Text;
                subjectId = int.Parse(selectedsubjectsList[int.Parse(obj.Id) - 1].packageMaster.pkg_id);
                if (IsForAllChapts)
                {
                    GetQuestionTypeList();
                }
                else
                {
                    GetChapterList();
                }
            });
        }


        /// <summary>
        /// Order matters. In edit mode GetBPDetail must fill BPDetailForEdit before setDropDownData
        /// loads a list, because the loaders prefill counts from it. The subscriptions made here
        /// are removed in OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            PECreateBlueprintPage.IsQueryFired = false;
            if (isEdit)
            {
                GetBPDetail();
            }
            setDropDownData();
            subcribeMessagingCenter();
        }

        /// <summary>
        /// Removes the three subscriptions so that a later OnAppearing does not register a second
        /// handler for the same message.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<TotalNumbersOfQuestionsPage, blueprint_detail_master>(this, "QuestionTypePage");

            MessagingCenter.Unsubscribe<MultipleQuesNoPopupPage, List<blueprint_detail_master>>(this, "SubjectsChaptersPage");

            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, "SubjectList");
        }

        /// <summary>
        /// Replaces the working set with the stored rows of blueprint bpid, dropping any unsaved
        /// changes held in memory.
        /// </summary>
        public void GetBPDetail()
        {
            BPDetailForEdit = App.DAUtil.GetBlueprintDetail(bpid);
        }
        /// <summary>
        /// Loads the question types from the subject's own database file. For each type, Qcount
        /// comes from the first stored row with the same type; for example a row with 4 questions
        /// shows "4". Empty or "0" hides the count.
        /// </summary>
        private void GetQuestionTypeList()
        {
            QuesitontypeListobj = new ObservableCollection<QuestionCount>();
            QuesitontypeList = App.DAUtil.GetQuestionTypeWithTotalQuestions(subjectId, 0, true,
           subjectId + ".sqlite");
            ChapterNamesListview.IsVisible = true;
            CloseLoadingIndicator();
            List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.subject_id.Equals(subjectId)).ToList();

            if (QuesitontypeList.Count > 0)
            {
                for (int i = 0; i < QuesitontypeList.Count; i++)
                {
                    var obj = new QuestionCount();
                    obj = QuesitontypeList[i];
                    for (int j = 0; j < bPDetailModels.Count(); j++)
                    {
                        if (obj.question_type.Equals(bPDetailModels[j].question_type))
                        {
                            obj.Qcount = bPDetailModels[j].total_question.ToString();
                            break;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(obj.Qcount) || obj.Qcount.Equals("0"))
                    {
                        obj.IsChptQueCountVisible = false;
                    }
                    else
                    {
                        obj.IsChptQueCountVisible = true;
                    }
                    obj.IsChptNameVisible = false;
                    obj.IsQueTypeVisible = true;

                    QuesitontypeListobj.Add(obj);

                }
            }
            ChapterNamesListview.ItemsSource = QuesitontypeListobj;
            lblGtotal.Text = BPDetailForEdit.Sum(x => x.marks).ToString();
            lbltotalmark.Text = BPDetailForEdit.Sum(x => x.total_question).ToString();
        }

        /// <summary>
        /// Pops the top popup only when one is open. Callers do not wait for it.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
                await PopupNavigation.PopAsync();
        }



        /// <summary>
        /// For each chapter, the count is the sum of total_question over every stored row for that
        /// chapter in the current subject; rows of 2 and 6 show "8". With no chapters, the
        /// ItemsSource and the totals are left as they were. Errors close the loader and show the
        /// message.
        /// </summary>
        void GetChapterList()
        {
            try
            {
                chapterListObj = new ObservableCollection<ChapterMasterModel>();
                List<chapter_master> chapterMasterlist = App.DAUtil.GetChaperList(subjectId, subjectId + ".sqlite");
                ChapterNamesListview.IsVisible = true;
                CloseLoadingIndicator();
                List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.subject_id.Equals(subjectId)).ToList();
                if (chapterMasterlist.Count != 0)
                {
                    for (int i = 0; i < chapterMasterlist.Count; i++)
                    {
                        var obj = new ChapterMasterModel();
                        var objq = new QuestionCount
                        {
                            question_count = "0",
                            question_type = ""
                        };
                        int sum = 0;
                        obj.chapterMaster = chapterMasterlist[i];
                        for (int j = 0; j < bPDetailModels.Count(); j++)
                        {
                            if (obj.chapterMaster._id.Equals(bPDetailModels[j].chapter_id))
                            {
                                sum = sum + bPDetailModels[j].total_question;
                            }
                        }

                        obj.Qcount = sum.ToString();
                        if (string.IsNullOrWhiteSpace(obj.Qcount) || obj.Qcount.Equals("0"))
                        {
                            obj.IsChptQueCountVisible = false;
                        }
                        else
                        {
                            obj.IsChptQueCountVisible = true;
                        }
                        obj.IsChptNameVisible = true;
                        obj.IsQueTypeVisible = false;
                        obj.question = objq;
                        chapterListObj.Add(obj);
                    }
                    ChapterNamesListview.ItemsSource = chapterListObj;
                    lblGtotal.Text = BPDetailForEdit.Sum(x => x.marks).ToString();
                    lbltotalmark.Text = BPDetailForEdit.Sum(x => x.total_question).ToString();
                }
            }
            catch (Exception ex)
            {
                CloseLoadingIndicator();
                Application.Current.MainPage.DisplayAlert(Constants.project_name, ex.Message, "OK");
            }
        }

        /// <summary>
        /// The user id comes from the stored "id" property. When editing, every working row goes
        /// through EditBlueprintDetail with no count check, and the master keeps its stored
        /// created_date, or "" if none is found, while getting a fresh modified_date. When new, the
        /// master is saved first, and the bp_id of the last entry that GetBluePrintList(0) returns
        /// becomes the foreign key copied into every detail row.
        /// </summary>
        void Save_Tapped(object sender, EventArgs e)
        {
            int id = Convert.ToInt32(SharedPref.LoadApplicationProperty<string>("id"));
            if (isEdit)
            {

                for (int i = 0; i < BPDetailForEdit.Count; i++)
                {
                    App.DAUtil.EditBlueprintDetail(BPDetailForEdit[i]);
                }

                List<blueprint_master> bpMaster = App.DAUtil.GetBluePrintList(bpid);
                var createDate = "";
                if (bpMaster.Count > 0)
                {
                    createDate = bpMaster[0].created_date;
                }
                blueprint_master blueprint_Master = new blueprint_master
                {
                    bp_id = bpid,
                    bp_title = blueprint_title,
                    is_forallchapter = IsForAllChapts,
                    total_questions = int.Parse(lbltotalmark.Text.ToString()),
                    grand_total = int.Parse(lblGtotal.Text.ToString()),
                    subject_id = sub_pkgids,
                    pkg_id = sub_pkgids,
                    created_date = createDate,
                    user_id = id,
                    modified_date = Utility.GetTimeStampOfCurentDate().ToString()
                };
                App.DAUtil.EditBlueprintmaster(blueprint_Master);
                RemovePrviousPage();
            }
            else
            {
                if (isvalidate())
                {
                    blueprint_master blueprint_Master = new blueprint_master
                    {
                        bp_title = blueprint_title,
                        is_forallchapter = IsForAllChapts,
                        total_questions = int.Parse(lbltotalmark.Text.ToString()),
                        grand_total = int.Parse(lblGtotal.Text.ToString()),
                        subject_id = sub_pkgids,
                        pkg_id = sub_pkgids,
                        created_date = Utility.GetTimeStampOfCurentDate().ToString(),
                        modified_date = Utility.GetTimeStampOfCurentDate().ToString(),
                        user_id = id
                    };

                    App.DAUtil.Savedata(blueprint_Master);
                    int bpMaterId = App.DAUtil.GetBluePrintList(0).Last().bp_id;
                    for (int i = 0; i < BPDetailForEdit.Count; i++)
                    {
                        blueprint_detail_master blueprint_Detail = new blueprint_detail_master
                        {
                            bp_id = bpMaterId,
                            subject_id = BPDetailForEdit[i].subject_id,
                            chapter_id = BPDetailForEdit[i].chapter_id,
                            question_type = BPDetailForEdit[i].question_type,
                            total_question = BPDetailForEdit[i].total_question,
                            standard_id = BPDetailForEdit[i].standard_id,
                            marks = BPDetailForEdit[i].marks,
                            created_date = Utility.GetTimeStampOfCurentDate().ToString(),
                            modified_date = Utility.GetTimeStampOfCurentDate().ToString()
                        };
                        App.DAUtil.SaveBlueprintDetail(blueprint_Detail);

                    }
                    RemovePrviousPage();
                }
            }

        }

        /// <summary>
        /// Fails only when the question total reads exactly "0", and shows the count message under
        /// the subject picker.
        /// </summary>
        public bool isvalidate()
        {
            if (lbltotalmark.Text == "0")
            {
                lblErrSubjectSelection.Text = Constants.BPQuestionCount;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the page under this one and then pops this page, so a stack A, B, this ends at
        /// A. Any exception, such as the main page not being a MasterDetailPage, is swallowed and
        /// leaves navigation unchanged.
        /// </summary>
        private async void RemovePrviousPage()
        {
            try
            {
                MasterDetailPage mdp = Application.Current.MainPage as MasterDetailPage;
                int stackLength = mdp.Detail.Navigation.NavigationStack.Count;
                mdp.Detail.Navigation.RemovePage(mdp.Detail.Navigation.NavigationStack[stackLength - 2]);
                await Navigation.PopAsync();
            }
            catch (Exception)
            {

            }
        }






        /// <summary>
        /// The "SubjectList" tag must match the subscription in subcribeMessagingCenter for the
        /// choice to come back.
        /// </summary>
        private void subjectSelection_Tapped(object sender, EventArgs e)
        {
            PopupNavigation.PushAsync(new StandardFilterPopupPage("SubjectList", Constants.SelectSubject, DropDownList), true);
        }




        /// <summary>
        /// Clears the selection as soon as it is set. The null assignment raises ItemSelected
        /// again, and the null check ignores that second call.
        /// </summary>
        void ChapterNamesListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
                ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// In per-chapter mode a popup opens only when no popup is already showing, and it gets
        /// every stored row for the chapter. In all-chapters mode it opens regardless and gets the
        /// first stored row for the type, or a blank row.
        /// </summary>
        void ChapterNamesListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (IsForAllChapts == false)
            {
                if (PopupNavigation.PopupStack.Count == 0)
                {
                    var chapterMaster = e.Item as ChapterMasterModel;
                    SelectedIndex = chapterListObj.IndexOf(chapterMaster);
                    List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.chapter_id.Equals(chapterListObj[SelectedIndex].chapterMaster._id) && x.subject_id == subjectId).ToList();
                    PopupNavigation.PushAsync(new MultipleQuesNoPopupPage("SubjectsChaptersPage", chapterListObj[SelectedIndex].chapterMaster._id, bPDetailModels, subjectId, bpid), true);
                }
            }
            else
            {
                var questionMaster = e.Item as QuestionCount;
                SelectedIndex = QuesitontypeListobj.IndexOf(questionMaster);
                List<blueprint_detail_master> bPDetailModels = BPDetailForEdit.Where(x => x.subject_id.Equals(subjectId) && x.question_type.Equals(questionMaster.question_type)).ToList();
                if (bPDetailModels.Count > 0)
                {
                    PopupNavigation.PushAsync(new TotalNumbersOfQuestionsPage("QuestionTypePage", subjectId, questionMaster, bpid, bPDetailModels[0]), true);
                }
                else
                {
                    PopupNavigation.PushAsync(new TotalNumbersOfQuestionsPage("QuestionTypePage", subjectId, questionMaster, bpid, new blueprint_detail_master()), true);
                }
            }

        }
        /// <summary>
        /// Clears the selection in the same way as the chapter list.
        /// </summary>
        void SubjectnameListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
                ((ListView)sender).SelectedItem = null;
        }
    }
}
