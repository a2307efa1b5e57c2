/*
 * Lets the user pick a chapter and a topic for one subject, shows that topic's questions as rows
 * of web views, and collects checked questions for a paper, or offers duplication in edit mode.
 * Loading is a chain of MessagingCenter round trips: OnAppearing subscribes and requests chapters,
 * and the chapter reply auto-selects the first chapter and requests its topics. The topic reply
 * auto-selects the first topic and requests its questions, whose reply builds the rows and closes
 * the loading popup. Picking a chapter or topic in PopUpForPaperGeneration reuses the same message
 * names to restart the chain at that level. QuestionList keeps every topic's questions already
 * fetched, so check marks survive topic switches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    public partial class SelectQuestionPage : ContentPage
    {
        /// <summary>
        /// Rebuilt from each chapter reply; exactly one entry is flagged IsSelected after a
        /// non-empty reply, and the list is handed to the chapter picker popup.
        /// </summary>
        ObservableCollection<SelectionFromListModel> ChapterList;
        ObservableCollection<SelectionFromListModel> TopicList;
        /// <summary>
        /// Every question fetched so far, across all topics; its IsSelected flags are what
        /// Next_Tapped reads.
        /// </summary>
        public List<SelectQuestionsModel> QuestionList;
        /// <summary>
        /// Only the questions of the currently selected topic, in display order; tap handlers index
        /// into it by a 1-based number.
        /// </summary>
        public List<SelectQuestionsModel> QesList;
        /// <summary>
        /// Filled by Next_Tapped with the checked questions from QuestionList.
        /// </summary>
        public ObservableCollection<SelectQuestionsModel> SelectedQuestionList;
        bool isedit = false;

        string _subjectId;
        string _question_type;

        /// <summary>
        /// Each name is used both by CallWebService for replies and by PopUpForPaperGeneration for
        /// user picks; the sender type tells the handlers apart.
        /// </summary>
        public const string MesChapterList = "ChapterList";
        public const string MesTopicList = "TopicList";
        public const string MesQuestionList = "QuestionList";

        public SelectQuestionPage(bool isEdit, string subjectId, string question_type)
        {
            InitializeComponent();

            ChapterList = new ObservableCollection<SelectionFromListModel>();
            TopicList = new ObservableCollection<SelectionFromListModel>();

            QuestionList = new List<SelectQuestionsModel>();
            SelectedQuestionList = new ObservableCollection<SelectQuestionsModel>();
            QesList = new List<SelectQuestionsModel>();
            isedit = isEdit;
            _subjectId = subjectId;
            _question_type = question_type;

            // Edit mode hides the count and chapter/topic dropdowns and turns the main button into
            // "Duplicate"; the Delete toolbar item asks for confirmation and then pops this page.
            if (isEdit)
            {
                Title = "Duplicate Paper";
                Stkstandard.IsVisible = true;
                btnNext.Text = "Duplicate";
                stkTotalQues.IsVisible = false;
                DropDownGrid.IsVisible = false;

                ToolbarItems.Add(new ToolbarItem("Delete", "ic_delete.png", async () => {
                    if (await DisplayAlert(Constants.DeletePapaerTitle, Constants.DeletePaper, "Yes", "No"))
                    {
                        await Navigation.PopAsync();
                    }
                }));
            }
            else
            {
                Title = "Select Questions";
                Stkstandard.IsVisible = false;
                btnNext.Text = "Next";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so subscriptions are renewed and the chapter list is
            // fetched again each time the page returns to view.
            ManagePaperPage.IsCallWs = false;
            subscriber();
            GetChapterList(MesChapterList, _subjectId);
        }

        /// <summary>
        /// Appends one row to webViewStk for a question: the serial number, the HTML web view, an
        /// optional check box and an info icon. Callers pass SrNo as the 1-based position in
        /// QesList, which the info icon uses to find its question.
        /// </summary>
        public void setDaynamicDesign(int SrNo, SelectQuestionsModel question)
        {
            // Four columns: auto-width serial number, star-width web view taking the rest, then
            // auto-width check box and info icon. In edit mode column 2 is left empty.
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 0, 0, 5),
                BackgroundColor = Color.White,
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }
                    },
                RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    }
            };

            Label lblType = new Label()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = (Color)Application.Current.Resources["theme_primary"],
                Text = SrNo.ToString(),
                Margin = new Thickness(15, 10, 10, 10)
            };
            lblType.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_14_15");

            grid.Children.Add(lblType, 0, 0);

            // HeightRequest 20 is only a starting height for the web view.
            Velvetec.CustomControls.ExtendedWebView webViewsec = new Velvetec.CustomControls.ExtendedWebView
            {
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 20,
                Margin = new Thickness(7, 10, 10, 10),
                Source = question.webQtitle,
                VerticalOptions = LayoutOptions.StartAndExpand,                 
             };

            grid.Children.Add(webViewsec, 1, 0);

            // Check boxes are only shown when picking questions, not when duplicating.
            if (!isedit)
            {
                var checkBox = new FFImageLoading.Forms.CachedImage
                {
                    HeightRequest = 20,
                    WidthRequest = 20,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(15, 15, 15, 15),
                    Source = (question.IsSelected) ? "ic_check.png" : "ic_check_box.png",
                    ClassId = question.ItemIndex
                };
                grid.Children.Add(checkBox, 2, 0);

                var checkBoxTap = new TapGestureRecognizer();
                checkBoxTap.NumberOfTapsRequired = 1;
                checkBoxTap.Tapped += (sender, e) => {
                    var img = (FFImageLoading.Forms.CachedImage)sender;
                    // Flips the flag, then copies it to the QuestionList entry with the same Qid
                    // so Next_Tapped sees it; the loop stops at the first Qid match.
                    QesList[int.Parse(img.ClassId) - 1].IsSelected = QesList[int.Parse(img.ClassId) - 1].IsSelected ? false : true;
                    checkBox.Source = (QesList[int.Parse(img.ClassId) - 1].IsSelected) ? "ic_check.png" : "ic_check_box.png";

                    for (int i = 0; i < QuestionList.Count; i++)
                    {
                        if (QuestionList[i].Qid == QesList[int.Parse(img.ClassId) - 1].Qid)
                        {
                            QuestionList[i].IsSelected = QesList[int.Parse(img.ClassId) - 1].IsSelected;
                            break;
                        }
                    }
                };
                checkBox.GestureRecognizers.Add(checkBoxTap);

            }

            var infoBox = new FFImageLoading.Forms.CachedImage
            {
                HeightRequest = 20,
                WidthRequest = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(15, 15, 15, 15),
                Source = "ic_info.png",
                ClassId = SrNo.ToString()
            };
            grid.Children.Add(infoBox, 3, 0);

            var infoBoxTap = new TapGestureRecognizer();
            infoBoxTap.NumberOfTapsRequired = 1;
            infoBoxTap.Tapped += (sender, e) => {
                var img = (FFImageLoading.Forms.CachedImage)sender;
                // Opens the options popup for the tapped row's question.
                PopupNavigation.PushAsync(new QuestionOptionsPopupPage("Options", Constants.SelectQuestionOptions, QesList[int.Parse(img.ClassId) - 1]));
            };
            infoBox.GestureRecognizers.Add(infoBoxTap);


            webViewStk.Children.Add(grid);
        }

        #region Subscribe
        /// <summary>
        /// Registers the five handlers that drive the loading chain; OnDisappearing removes the
        /// same five.
        /// </summary>
        public void subscriber()
        {
            MessagingCenter.Subscribe<PopUpForPaperGeneration, SelectionFromListModel>(this, MesChapterList, (s, obj) =>
            {
                // A user-picked chapter requests topics with the loader shown, since no loader is
                // open yet at this point.
                lblchapter.ClassId = obj.language;
                lblchapter.Text = obj.Text;
                GetTopicList(true, obj.Id, MesTopicList);
            });

            MessagingCenter.Subscribe<PopUpForPaperGeneration, SelectionFromListModel>(this, MesTopicList, (s, obj) =>
            {
                lbltopic.Text = obj.Text;
                var chapter = ChapterList.SingleOrDefault(t => t.IsSelected);

                // A user-picked topic requests its questions with the loader shown.
                GetQuestionList(true, _question_type, obj.Id, MesQuestionList);

            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesChapterList, (s, jObj) =>
            {
                // A reply other than 200 closes the loader and leaves the current chapter and
                // lists untouched.
                int code = (int)jObj["code"];
                if (code == 200)
                {
                    ChapterList.Clear();
                    ChapterList = SetChapterAndTopic(jObj, false);

                    if (ChapterList.Count != 0)
                    {
                        ChapterList[0].IsSelected = true;
                        lblchapter.ClassId = ChapterList[0].language;
                        lblchapter.Text = ChapterList[0].Text;
                        // Chained request passes false for the loader flag, as the loader opened
                        // by the chapter request is still showing.
                        GetTopicList(false, ChapterList[0].Id, MesTopicList);
                    }
                    else
                    {
                        CloseLoadingIndicator();
                    }
                }
                else
                {
                    CloseLoadingIndicator();
                }
            });

            // Only a 200 reply is handled here; other codes change nothing.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesTopicList, (s, jObj) =>
            {
                int code = (int)jObj["code"];
                if (code == 200)
                {
                    TopicList.Clear();
                    TopicList = SetChapterAndTopic(jObj, true);
                    if (TopicList.Count != 0)
                    {
                        TopicList[0].IsSelected = true;
                        lbltopic.Text = TopicList[0].Text;

                        GetQuestionList(false, _question_type, TopicList[0].Id, MesQuestionList);
                    }
                    else
                    {
                        // No topics for the chapter: clears the topic label, the rendered rows and
                        // QesList so stale questions from the previous chapter disappear.
                        lbltopic.Text = "";
                        webViewStk.Children.Clear();
                        QesList.Clear();
                        CloseLoadingIndicator();
                    }
                }
            });

            // Renders the selected topic's questions; the reply is only added to QuestionList when
            // no questions for that topic are cached, so earlier check marks are kept when a topic
            // is revisited.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesQuestionList, async (s, jObj) =>
            {
                int code = (int)jObj["code"];
                if (code == 200)
                {
                    // SingleOrDefault throws if more than one topic is flagged IsSelected; the
                    // handler expects exactly one.
                    var topic = TopicList.SingleOrDefault(t => t.IsSelected);
                    webViewStk.Children.Clear();
                    QesList.Clear();
                    if (QuestionList.Where(t => t.topicId.Equals(topic.Id)).ToList().Count == 0)
                    {
                        QuestionList.AddRange(SetQuestionList(jObj));
                    }
                    // The rows are always built from the cached entries, not from the reply, so
                    // QesList follows QuestionList's order for that topic.
                    QesList.AddRange(QuestionList.Where(t => t.topicId.Equals(topic.Id)).ToList());
                    if (QesList.Count != 0)
                    {
                        for (int i = 0; i < QesList.Count; i++)
                        {
                            setDaynamicDesign(i + 1, QesList[i]);
                        }
                        // totalQues is only updated when the topic has questions.
                        totalQues.Text = (QesList.Count).ToString();
                    }
                    // Waits 50 ms per question before closing the loader; with 12 questions that
                    // is 600 ms.
                    await Sleep(QesList.Count*50);
                    CloseLoadingIndicator();
                }
            });
        }

        /// <summary>
        /// Awaitable delay used to hold the loading popup open after rows are added.
        /// </summary>
        public static async Task Sleep(int ms)
        {
            await Task.Delay(ms);
        }

        /// <summary>
        /// Unsubscribing here keeps a hidden page from reacting to replies or picks meant for other
        /// pages.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<PopUpForPaperGeneration, SelectionFromListModel>(this, MesChapterList);
            MessagingCenter.Unsubscribe<PopUpForPaperGeneration, SelectionFromListModel>(this, MesTopicList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesChapterList); ;
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesTopicList); ;
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesQuestionList);
        }

        #endregion

        #region Click Event
        void chapterSelection_Tapped(object sender, System.EventArgs e)
        {
            PopupNavigation.PushAsync(new PopUpForPaperGeneration(MesChapterList, Constants.SelectChapter, ChapterList));
        }

        void topicSelection_Tapped(object sender, System.EventArgs e)
        {
            PopupNavigation.PushAsync(new PopUpForPaperGeneration(MesTopicList, Constants.SelectTopic, TopicList));
        }

        /// <summary>
        /// Edit mode hands this page to the save popup; otherwise it gathers every checked question
        /// from all visited topics into SelectedQuestionList.
        /// </summary>
        async void Next_Tapped(object sender, System.EventArgs e)
        {
            if (isedit)
            {
                await PopupNavigation.PushAsync(new SavePaperGeneratorPopupPage(this, isedit));
            }
            else
            {
                SelectedQuestionList.Clear();
                for (int i = 0; i < QuestionList.Count; i++)
                {
                    if (QuestionList[i].IsSelected)
                    {
                        SelectedQuestionList.Add(QuestionList[i]);
                    }
                }
                // Warns when nothing is checked in any topic.
                if(SelectedQuestionList.Count == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("", "Please select atlest one question.","OK");
                }
            }
        }
        #endregion

        #region Loader
        /// <summary>
        /// Treats the top popup as the loading indicator and pops it only when the popup stack is
        /// not empty; callers do not await this async void method.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
                await PopupNavigation.PopAsync(true);
        }
        #endregion

        #region Set List
        /// <summary>
        /// Maps the reply's "result" array to unselected list items, reading "topic" for topics and
        /// "chapter_name" for chapters, plus "id" and "language".
        /// </summary>
        public ObservableCollection<SelectionFromListModel> SetChapterAndTopic(JObject jObj, bool isTopic)
        {
            ObservableCollection<SelectionFromListModel> List = new ObservableCollection<SelectionFromListModel>();
            foreach (var color in (JArray)jObj["result"])
            {
                SelectionFromListModel model = new SelectionFromListModel();
                model.Id = (string)color["id"];
                model.Text = isTopic ? (string)color["topic"] : (string)color["chapter_name"];
                model.IsSelected = false;
                model.language = (string)color["language"];
                List.Add(model);
            }
            return List;
        }

        /// <summary>
        /// Builds question models from the reply's "result" array, keeping chapter and topic ids
        /// for the per-topic filtering in the question handler.
        /// </summary>
        public ObservableCollection<SelectQuestionsModel> SetQuestionList(JObject jObj)
        {
            ObservableCollection<SelectQuestionsModel> List = new ObservableCollection<SelectQuestionsModel>();
            var result = (JArray)jObj["result"];
            int j = 1;
            foreach (var q in result)
            {
                SelectQuestionsModel model = new SelectQuestionsModel();
                model.Qid = (string)q["id"];
                model.language = (string)q["language"];
                model.question_type = (string)q["question_type"];
                model.chapterId = (string)q["chapter_id"];
                model.topicId = (string)q["topic_id"];

                // 1-based position within this reply; the check box tap handler depends on it
                // matching the row's QesList position.
                model.ItemIndex = j.ToString();


                // Question text and the four options are each turned into HTML by
                // App.examResultUtil for display in web views.
                model.webQtitle = new HtmlWebViewSource() {Html = App.examResultUtil.generateHTMLString((string)q["question"])};
                model.webOp1 = new HtmlWebViewSource() { Html = App.examResultUtil.generateHTMLString((string)q["option1"]) };
                model.webOp2 = new HtmlWebViewSource() { Html = App.examResultUtil.generateHTMLString((string)q["option2"]) };
                model.webOp3 = new HtmlWebViewSource() { Html = App.examResultUtil.generateHTMLString((string)q["option3"]) };
                model.webOp4 = new HtmlWebViewSource() { Html = App.examResultUtil.generateHTMLString((string)q["option4"]) };
                List.Add(model);
                j++;
            }
            return List;
        }
        #endregion

        #region WebService Calling
        /// <summary>
        /// Starts the chain with the loader on; the reply arrives through MessagingCenter under
        /// msgCenter, not as a return value.
        /// </summary>
        public void GetChapterList(string msgCenter, string subjectId)
        {
            var cs = new CallWebService();
            string WsUrl = "/papergenerator/getchapters" + "&subject_id=" + subjectId;
            cs.wsCallGet(WsUrl, msgCenter, true, false);
        }

        /// <summary>
        /// isStartLoader is true for user picks and false when chained from a reply while the
        /// loader is already open.
        /// </summary>
        public void GetTopicList(bool isStartLoader, string chapterId, string msgCenter)
        {
            var cs = new CallWebService();
            string WsUrl = "/papergenerator/gettopics" + "&chapter_id=" + chapterId;
            cs.wsCallGet(WsUrl, msgCenter, isStartLoader, false);
        }

        /// <summary>
        /// The query carries both the topic and the page's question type, so only questions of that
        /// type are returned.
        /// </summary>
        public void GetQuestionList(bool isStartLoader, string question_type, string topicId, string msgCenter)
        {
            var cs = new CallWebService();
            string WsUrl = "/papergenerator/getquestions" + "&topic_id=" + topicId + "&question_type=" + question_type;
            cs.wsCallGet(WsUrl, msgCenter, isStartLoader, false);
        }
        #endregion

    }
}
