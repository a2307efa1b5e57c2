/*
 * Shows the review of a finished online exam. On appearing it requests the review from a web
 * service using the exam, user and subject ids, and receives the JSON reply through
 * MessagingCenter under a fixed message key. The reply becomes a list of question results that is
 * shown ten at a time: each question in the window gets HTML sources, a status text and a serial
 * number, and a block of views built in code is appended to liststack. startIndex and endIndex
 * form an inclusive window into listQuestions that the Prev and Next handlers move by ten,
 * clearing liststack and rebuilding it. Done sets a flag on OEForStudentPage, removes the page
 * under this one from the detail navigation stack, and pops this page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using static Velvetec.Models.OEReviewModel;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEReviewPage : ContentPage
    {
        /// <summary>
        /// Values from the constructor: ExamId and SubjectId go into the request query, while
        /// SubjectName and examTiming are written to the header labels in SetAllData.
        /// </summary>
        string ExamId;
        string SubjectId;
        string SubjectName;
        string examTiming;
        /// <summary>
        /// Starts empty and is replaced by the deserialized result list when a reply with code 200
        /// arrives.
        /// </summary>
        ObservableCollection<OnlineExamResult> listQuestions;

        /// <summary>
        /// Inclusive bounds of the window of questions shown at once; the defaults 0 and 9 give ten
        /// questions per window, and every paging handler keeps endIndex - startIndex at 9 except
        /// on a shorter last window.
        /// </summary>
        int startIndex = 0;
        int endIndex = 9;
        /// <summary>
        /// The same key is passed to wsCallGet and to MessagingCenter.Subscribe, so the reply is
        /// routed back to this page by it.
        /// </summary>
        readonly string MesOEReviewPageWebCall = "OEReviewPageWebCall";
        public OEReviewPage(string examId, string ExamTiming,string subjectId,string subjectName)
        {
            InitializeComponent();
            ExamId = examId;
            examTiming = ExamTiming;
            SubjectId = subjectId;
            SubjectName = subjectName;
            listQuestions = new ObservableCollection<OnlineExamResult>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The request is sent every time the page appears; its reply is handled by the
            // subscription below, not by a return value.
            CallWebServiceExamReview();

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesOEReviewPageWebCall, (s, jObj) =>
            {
                // Only a reply code of 200 loads data; any other code leaves the page unchanged.
                var responseCode = (int)jObj["code"];
                if (responseCode == 200)
                {
                    SetAllData(jObj);
                }

            });
        }

        void SetAllData(JObject jObj)
        {
            // Null values and JSON members with no matching property are skipped, so extra or
            // absent fields in the reply do not make deserialization fail.
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            OEReviewRootObject Obj = JsonConvert.DeserializeObject<OEReviewRootObject>(jObj.ToString(), settings);
            listQuestions = Obj.result;
            // With endIndex at its default of 9, this branch needs at least ten questions and
            // builds the first full window 0..9, leaving the buttons in their starting state.
            // Otherwise the window is cut to the list and both paging buttons are disabled and
            // greyed.
            if(listQuestions.Count > 0 && endIndex < listQuestions.Count)
            {
                SettingUpDataFromOnlineExam(startIndex,endIndex);
            }
            else
            {
                // Shrinks the window to end at the last question, for example 7 questions from
                // startIndex 0 gives 0 + (7 - 0) - 1 = 6. With an empty list endIndex becomes -1
                // and the build loop runs zero times.
                endIndex = startIndex + (listQuestions.Count-startIndex)-1;
                SettingUpDataFromOnlineExam(startIndex, endIndex);
                NextButton.IsEnabled = false;
                PrevButton.IsEnabled = false;
                NextButton.BackgroundColor = Color.Gray;
                PrevButton.BackgroundColor = Color.Gray;
            }

            lblSubjectName.Text = SubjectName;
            lblExamTime.Text = examTiming;

            lblMarks.Text = Obj.get_marks;
            // The percentage string is parsed with the invariant culture, so "." is the decimal
            // separator on every device locale. Double.Parse throws if the value is not a number.
            lblPercentage.Text = Utility.getTwoValueAfterdotForPercentage(Double.Parse(Obj.percentage, System.Globalization.CultureInfo.InvariantCulture));
        }
          
        /// <summary>
        /// Builds display data and views for indices startindex through endindex inclusive, so
        /// callers must keep endindex below listQuestions.Count. A loading popup is pushed first
        /// and closed after the delay at the end. Being async void, callers continue at once
        /// without waiting for it to finish.
        /// </summary>
        public async void SettingUpDataFromOnlineExam(int startindex,int endindex)
        {
            await PopupNavigation.PushAsync(new LoadingPopupPage());
            for (int j = startindex; j <= endindex; j++)
            {
                // Each HTML field of the question is wrapped by
                // App.examResultUtil.generateHTMLString into an HtmlWebViewSource that SetUPDesign
                // later assigns to a web view.
                listQuestions[j].Qdescription = new HtmlWebViewSource
				{
					Html = (App.examResultUtil.generateHTMLString(listQuestions[j].description))
				};
				listQuestions[j].question_title = new HtmlWebViewSource
				{
					Html = (App.examResultUtil.generateHTMLString(listQuestions[j].question))
				};

                listQuestions[j].GivenAnswer = GetGivenAnswer(listQuestions[j]);
                listQuestions[j].correctAnswer = GetCorrectAnswer(listQuestions[j]);

                // Status 0 is shown as incorrect, 1 as correct, and any other value as not
                // attempted, which also sets marksString to "-". All three cases use the same
                // colour resource.
                if (listQuestions[j].status == 0)
                {
                    listQuestions[j].statusString = "Incorrect";
                    listQuestions[j].setColor =(Color)Application.Current.Resources["color_1f2327"];
                }
                else if (listQuestions[j].status == 1)
                {
                    listQuestions[j].statusString = "Correct";
                    listQuestions[j].setColor = (Color)Application.Current.Resources["color_1f2327"];
                }
                else
                {
                    listQuestions[j].marksString = "-";
                    listQuestions[j].statusString = "Not Attempted";
                    listQuestions[j].setColor = (Color)Application.Current.Resources["color_1f2327"];
                }
                // The serial number is one-based and counted from the whole list, so the second
                // window starts at 11 rather than 1.
                listQuestions[j].SrNo = (j + 1).ToString();
                SetUPDesign(listQuestions[j]);
            }
            // The wait scales with the whole list, not the window: 25 questions give 2500 ms
            // before the loading popup is closed.
            await Sleep(listQuestions.Count*100);
            CloseLoadingIndicator();
        }
        public static async Task Sleep(int ms)
        {
            await Task.Delay(ms);
        }

        /// <summary>
        /// Pops only when a popup is on the stack, so a call with no popup showing does nothing.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Builds one question block and appends it to liststack. The block holds a header row with
        /// the serial number and the question web view, followed by the correct answer, the given
        /// answer, the description, and a two-column row showing mark and status.
        /// </summary>
        public void SetUPDesign(OnlineExamResult examDetail)
        {
            StackLayout QuestionAndAnswerLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };

            StackLayout QuestionTitleLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal, BackgroundColor = Color.White};
            Grid QuestionGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0, RowSpacing = 1,Padding = new Thickness(16, 5, 16, 5) };
            QuestionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            QuestionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            QuestionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            Label SrNo = new Label { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["theme_primary"],Text = examDetail.SrNo, Margin = new Thickness(0,0,10,0) };
            SrNo.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_14_15");
            QuestionGrid.Children.Add(SrNo, 0, 0);

            // The question HTML sits in the star-width second column, while the serial number
            // takes only the width it needs in the first column.
            var questionHTML = new ExtendedWebView
            {
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 20,
                Source = examDetail.question_title,
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["theme_primary"]
            };
            QuestionGrid.Children.Add(questionHTML, 1, 0);

            QuestionTitleLayout.Children.Add(QuestionGrid);
            QuestionAndAnswerLayout.Children.Add(QuestionTitleLayout);

            StackLayout AnswerLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand ,Padding = new Thickness(20, 10, 20, 10)};
            Grid AnswerGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0, RowSpacing = 0 };
            AnswerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            AnswerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Label AnswerTitleText = new Label { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["theme_primary"], Text = "Correct Answer" };
            AnswerTitleText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            AnswerGrid.Children.Add(AnswerTitleText, 0, 0);

            var AnswerHTML = new ExtendedWebView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Source = examDetail.correctAnswer,
                HeightRequest = 20,
                Margin = new Thickness(0,10,0,0)
            };
            AnswerGrid.Children.Add(AnswerHTML, 0, 1);
            AnswerLayout.Children.Add(AnswerGrid);

            Grid GivenAnswerGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0, RowSpacing = 0 };
            GivenAnswerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            GivenAnswerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Label GivenAnswerTitleText = new Label { HorizontalOptions = LayoutOptions.Start,Margin = new Thickness(0,10,0,0),VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["theme_primary"], Text = "Your Answer" };
            GivenAnswerTitleText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            GivenAnswerGrid.Children.Add(GivenAnswerTitleText, 0, 0);
            // This uses the same status test as SettingUpDataFromOnlineExam: a given-answer web
            // view is shown for statuses 0 and 1, and any other status shows a plain "Not
            // Attempted" label instead.
            if (examDetail.status == 0 || examDetail.status == 1)
            {
                var GivenAnswerHTML = new ExtendedWebView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Source = examDetail.GivenAnswer,
                    HeightRequest = 20,
                    Margin = new Thickness(0, 10,0,0)
                };
                GivenAnswerGrid.Children.Add(GivenAnswerHTML, 0, 1);
            }
            else
            {
                StackLayout layout = new StackLayout { Spacing = 0, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10, 0, 0), Padding = new Thickness(5, 3, 20, 10) };
                Label NotAttemptedText = new Label { HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(0,10,0,0), VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["color_1f2327"], Text = "Not Attempted" };
                NotAttemptedText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
                layout.Children.Add(NotAttemptedText);

                GivenAnswerGrid.Children.Add(layout, 0, 1);
            }
            AnswerLayout.Children.Add(GivenAnswerGrid);

            Grid DescriptionGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0, RowSpacing = 0 };
            DescriptionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            DescriptionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            Label DescriptionTitleText = new Label 
            { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["color_1f2327"], Text = "Description",Margin = new Thickness(0,10,0,0) };
            DescriptionTitleText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            DescriptionGrid.Children.Add(DescriptionTitleText, 0, 0);
            // A null or empty description, or one that is exactly a single space, shows "No
            // description". Any other string, including other whitespace, is rendered in a web
            // view from Qdescription.
            if ( examDetail.description == " " || string.IsNullOrEmpty(examDetail.description))
            {
                StackLayout layout = new StackLayout { Spacing = 0, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 10, 0, 0), Padding = new Thickness(5, 3, 20, 10) };
                Label ErrorMessage = new Label { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["color_1f2327"], Text = "No description", Margin = new Thickness(0, 10, 0, 0) };
                ErrorMessage.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
                layout.Children.Add(ErrorMessage);

                DescriptionGrid.Children.Add(layout, 0, 1);
            }
            else
            {
                var Description = new ExtendedWebView
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = 20,
                    Source = examDetail.Qdescription,
                    Margin = new Thickness(0,10,0,0)

                };
                DescriptionGrid.Children.Add(Description, 0, 1);

            }
            AnswerLayout.Children.Add(DescriptionGrid);

            CustomStackLayout ReportLayout = new CustomStackLayout { ClassId = "AttendanceChildLayout", VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand,Margin = new Thickness(0,10,0,0) ,Orientation = StackOrientation.Horizontal };
            Grid reportGridLayout = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 1, RowSpacing = 1,Padding = new Thickness(0,11,0,11) };
            reportGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            reportGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            reportGridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            StackLayout MarksLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            StackLayout MarksLayout1 = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };

            Label MarkText = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["theme_primary"], Text = "Mark" };
            MarkText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            MarksLayout1.Children.Add(MarkText);

            // The mark is the raw marks value of the question; the marksString set for unattempted
            // questions is not used here.
            Label Marks = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["color_1f2327"], Text = examDetail.marks.ToString () };
            Marks.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            MarksLayout1.Children.Add(Marks);
            MarksLayout.Children.Add(MarksLayout1);
            reportGridLayout.Children.Add(MarksLayout, 0, 0);

            StackLayout StatusLayout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal };
            // A 1×1 box in the status cell's horizontal layout, placed before the status text and
            // coloured from the color_dee1e2 resource.
            BoxView boxview = new BoxView { HeightRequest = 1, WidthRequest = 1, BackgroundColor = (Color)Application.Current.Resources["color_dee1e2"] };
            StatusLayout.Children.Add(boxview);

            StackLayout StatusLayout1 = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical };
            Label StatusText = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = (Color)Application.Current.Resources["theme_primary"], Text = "Status" };
            StatusText.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            StatusLayout1.Children.Add(StatusText);

            // Colour and text come from setColor and statusString, which
            // SettingUpDataFromOnlineExam sets before calling this method.
            Label Status = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = examDetail.setColor, Text = examDetail.statusString };
            Status.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
            StatusLayout1.Children.Add(Status); 
            StatusLayout.Children.Add(StatusLayout1);
            reportGridLayout.Children.Add(StatusLayout, 1, 0);
            ReportLayout.Children.Add(reportGridLayout);
            AnswerLayout.Children.Add(ReportLayout);
            QuestionAndAnswerLayout.Children.Add(AnswerLayout);
            // All blocks end up in liststack, which the Prev and Next handlers clear before
            // building a new window.
            liststack.Children.Add(QuestionAndAnswerLayout);
        }

        /// <summary>
        /// Builds the query by joining the three parts in the order exam, user, subject. For
        /// example, ExamId "5", stored id "12" and SubjectId "3" give
        /// "/Onlineexam/examreview&amp;exam_id=5&amp;user_id=12&amp;subject_id=3". The user part is
        /// left out when no "id" application property exists.
        /// </summary>
        void CallWebServiceExamReview()
        {
            string exam_id = "&exam_id=" + ExamId;
            string user_id = "";
            string subject_id = "&subject_id=" + SubjectId;

            if (Application.Current.Properties.ContainsKey("id"))
            {
                var id = SharedPref.LoadApplicationProperty<string>("id");
                user_id = "&user_id=" + id;
            }

            string param = exam_id + user_id + subject_id;

            CallWebService callWebService = new CallWebService();
            // The reply is not returned here; it arrives through MessagingCenter under
            // MesOEReviewPageWebCall.
            callWebService.wsCallGet("/Onlineexam/examreview" + param, MesOEReviewPageWebCall, true, true);
        }

        /// <summary>
        /// The given answer is built from ans_given, while GetCorrectAnswer uses answer; both go
        /// through the same HTML generator.
        /// </summary>
        public HtmlWebViewSource GetGivenAnswer(OnlineExamResult exam)
        {
            return new HtmlWebViewSource
            {
                Html = (App.examResultUtil.generateHTMLString(exam.ans_given))
            };
        }
        public HtmlWebViewSource GetCorrectAnswer(OnlineExamResult exam)
        {
            return new HtmlWebViewSource
            {
                Html = (App.examResultUtil.generateHTMLString(exam.answer))
            };
        }

        /// <summary>
        /// Moves the window back by ten, for example 10..19 becomes 0..9, and a last partial window
        /// 20..24 becomes 10..19. Any window that would start below zero falls to the else branch,
        /// which resets to the first window.
        /// </summary>
        private void PrevButtonTapped(object sender, EventArgs e)
        {
            startIndex = startIndex - 10;
            endIndex = startIndex + 9;
            liststack.Children.Clear();
            // A valid earlier window enables both buttons, and Prev is then disabled again when
            // the window is the first one.
            if (startIndex >= 0 && endIndex < listQuestions.Count)
            {
                SettingUpDataFromOnlineExam(startIndex,endIndex);
                NextButton.IsEnabled = true;
                PrevButton.IsEnabled = true;
                NextButton.BackgroundColor = Color.White;
                PrevButton.BackgroundColor = Color.White;
                if (startIndex == 0 && endIndex == 9)
                {
                    NextButton.IsEnabled = true;
                    PrevButton.IsEnabled = false;
                    NextButton.BackgroundColor = Color.White;
                    PrevButton.BackgroundColor = Color.Gray;
                }
                else if (startIndex == 0 && endIndex < 9)
                {
                    NextButton.IsEnabled = true;
                    PrevButton.IsEnabled = false;
                    NextButton.BackgroundColor = Color.White;
                    PrevButton.BackgroundColor = Color.Gray;
                }
            }

            else
            {
                // Resets to the first window; if the list holds fewer than ten questions, endIndex
                // is cut to the last index, as in SetAllData.
                startIndex = 0;
                endIndex = startIndex + 9;

                if(endIndex < listQuestions.Count)
                {
                    SettingUpDataFromOnlineExam(startIndex, endIndex);
                    NextButton.IsEnabled = true;
                    PrevButton.IsEnabled = false;
                    NextButton.BackgroundColor = Color.White;
                    PrevButton.BackgroundColor = Color.Gray;
                }
                else
                {
                    endIndex = startIndex + (listQuestions.Count - startIndex) - 1;
                    SettingUpDataFromOnlineExam(startIndex, endIndex);
                    NextButton.IsEnabled = true;
                    PrevButton.IsEnabled = false;
                    NextButton.BackgroundColor = Color.White;
                    PrevButton.BackgroundColor = Color.Gray;
                }

            }

        }

        /// <summary>
        /// Advances the window by ten. For example, with 25 questions, 0..9 becomes 10..19, and the
        /// next tap gives startIndex 20 and endIndex 29, which the else branch cuts to 24 and then
        /// disables Next.
        /// </summary>
        private void NextButtonTapped(object sender, EventArgs e)
        {
            startIndex = endIndex + 1;
            endIndex = endIndex + 10;

            if (endIndex < listQuestions.Count)
            {
                liststack.Children.Clear();
        
                SettingUpDataFromOnlineExam(startIndex, endIndex);
                NextButton.IsEnabled = true;
                PrevButton.IsEnabled = true;
                NextButton.BackgroundColor = Color.White;
                PrevButton.BackgroundColor = Color.White;

            }

            else if (startIndex == listQuestions.Count)
            {
                startIndex = startIndex - 10;
                endIndex = startIndex + 9;
                NextButton.IsEnabled = false;
                PrevButton.IsEnabled = true;
                NextButton.BackgroundColor = Color.Gray;
                PrevButton.BackgroundColor = Color.White;
            }
            else
            {

                liststack.Children.Clear();

                // Cuts the window to the end of the list: startIndex 20 with 25 questions gives 20
                // + 5 - 1 = 24.
                endIndex = startIndex + (listQuestions.Count - startIndex) - 1;
                SettingUpDataFromOnlineExam(startIndex, endIndex);
                NextButton.IsEnabled = false;
                PrevButton.IsEnabled = true;
                NextButton.BackgroundColor = Color.Gray;
                PrevButton.BackgroundColor = Color.White;
            }

        }

        private void DoneButtonTapped(object sender, EventArgs e)
        {
            // The static flag on OEForStudentPage is set before navigation leaves this page.
            OEForStudentPage.IsWebServiceCall = true;
            RemovePrviousPage();

        }

        /// <summary>
        /// Treats the main page as a MasterDetailPage and removes the entry at size - 2 of its
        /// detail stack, which is the page directly under the top one, before popping this page.
        /// Back navigation therefore skips one page. Any exception, such as the cast giving null or
        /// a stack shorter than two, is caught and nothing more happens.
        /// </summary>
        private async void RemovePrviousPage()
        {
            try
            {
                var mainPage = Application.Current.MainPage as MasterDetailPage;
                int size = mainPage.Detail.Navigation.NavigationStack.Count ;
                mainPage.Detail.Navigation.RemovePage(mainPage.Detail.Navigation.NavigationStack[size-2]);
                await this.Navigation.PopAsync();
            }
            catch (Exception)
            {

            }

        }
    }
}
