/*
 * Shows a question-by-question review of a finished exam. Each question gets the question, the
 * correct answer, the user's answer, a description and a Mark/Status summary, and the page adds a
 * count of correct answers and a percentage score. Data arrives one of two ways. The ExamId
 * constructor loads questions using a file name made of each subject id plus .sqlite. The online
 * constructor receives a ready list and sets IsFromOnlineExam. OnAppearing picks the path: local
 * results are shown ten at a time through startIndex and endIndex, which Prev and Next move, while
 * online results are rendered all at once behind a loading popup.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvetec.DBModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: global::Xamarin.Forms.Xaml.XamlResourceId("Velvetec.Views.PEResultDetailsPage.xaml", "Views/PEResultDetailsPage.xaml", typeof(global::Velvetec.Views.PEResultDetailsPage))]

namespace Velvetec.Views {
	/// <summary>
	/// Result review page. InitializeComponent must run before any named field such as
	/// lblSubjectName is touched, which is why every constructor calls it first.
	/// </summary>
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("D:\\a\\1\\s\\Velvetec\\Velvetec\\Velvetec\\Views\\PEResultDetailsPage.xaml")]
	public class PEResultDetailsPage : global::Xamarin.Forms.ContentPage {
		
		/// <summary>
		/// Questions of a local exam, filled by the ExamId constructor. The online constructor
		/// leaves it null, which is why OnAppearing tests IsFromOnlineExam before reading its
		/// Count.
		/// </summary>
		private List<ExamQuestionMasterModel> examDetailList;
		/// <summary>
		/// Questions handed in by the online constructor; rendered whole, with no paging.
		/// </summary>
		private List<OnlineExamQuestionMasterModel> onlineExamDetailList;
		private List<ExamQuestionMasterModel> tempExamDetailList;
		/// <summary>
		/// Inclusive window into examDetailList for the page on screen: startIndex 0 and endIndex 9
		/// give the first ten questions. The paging handlers move both by ten and clamp endIndex to
		/// Count - 1 on the last page.
		/// </summary>
		private int startIndex;
		private int endIndex = 9;
		/// <summary>
		/// A value of 1 selects practice mode, which adds a Help column to each question's summary
		/// grid; any other value gives two columns.
		/// </summary>
		private int _ispractice;
		private string SubjectName;
		private string ExamTime;
		/// <summary>
		/// Chooses the rendering path in OnAppearing; only the online constructor sets it true.
		/// </summary>
		private bool IsFromOnlineExam;
		
		#pragma warning disable 0169
		/// <summary>
		/// Named elements from the XAML, assigned in InitializeComponent. PrevButton and NextButton
		/// are StackLayouts, so the paging code shows their state by toggling IsEnabled and a gray
		/// or white background.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.ToolbarItem txtExamDate;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblSubjectName;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblExamTime;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout liststack;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Grid gridBottom1;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.BoxView boxview1;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblResult;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblResultText;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblAnswers;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblAnswersText;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout PrevButton;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout NextButton;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Grid gridBottom2;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblResult1;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblResultText1;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblAnswers1;
		
		#pragma warning restore 0169
		
		#pragma warning disable 0169
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblAnswersText1;
		
		#pragma warning restore 0169
		
		/// <summary>
		/// Loads the XAML only; no exam data is set.
		/// </summary>
		public PEResultDetailsPage() {
			InitializeComponent();
		}
		
		/// <summary>
		/// Builds a local result. Each entry of subIdsArr is parsed with int.Parse, so a
		/// non-numeric entry throws here.
		/// </summary>
		public PEResultDetailsPage(int ExamId, string[] subIdsArr, int ispractice) {
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
			examDetailList = new List<ExamQuestionMasterModel>();
			tempExamDetailList = new List<ExamQuestionMasterModel>();
			_ispractice = ispractice;
			
			// Joins subject names one per line: ids 3 and 7 give the name for 3, a newline, then
			// the name for 7, with no trailing newline.
			string subjectNames = "";
			for (int s = 0; s < subIdsArr.Length; s++) {
				if (s == 0) {
					subjectNames = App.ExamDAUtil.FetchSubjectName(int.Parse(subIdsArr[s]));
				} else {
					subjectNames = subjectNames + "\n" + App.ExamDAUtil.FetchSubjectName(int.Parse(subIdsArr[s]));
				}
			}
			lblSubjectName.Text = subjectNames;
			
			// Only the first row returned is used for the date and the start and end times.
			var examTimes = App.examResultUtil.GetTimeDuration(ExamId);
			string startTime = App.examResultUtil.GetHHMMFromTimeStamp(examTimes[0].exam_date);
			// An empty or missing time_duration counts as 0, as on the exam pages.
			string timeDuration = string.IsNullOrEmpty(examTimes[0].time_duration) ? "0" : examTimes[0].time_duration;
			App.examResultUtil.GetHHMMFromTimeStamp(timeDuration);
			// The end stamp is the start stamp plus the duration as integers: a start of 1000 with
			// a duration of 600 gives 1600 for the time after "To". A non-numeric exam_date
			// throws.
			int endStamp = int.Parse(examTimes[0].exam_date) + int.Parse(timeDuration);
			string endTime = App.examResultUtil.GetHHMMFromTimeStamp(endStamp.ToString());
			txtExamDate.Text = App.examResultUtil.GetDateFromTimeStamp(examTimes[0].exam_date);
			lblExamTime.Text = startTime + " To " + endTime;
			
			// Appends each subject's questions in subIdsArr order, so numbering on screen runs
			// across subjects.
			for (int t = 0; t < subIdsArr.Length; t++) {
				examDetailList.AddRange(App.examResultUtil.GetExamQuestionsDetail(ExamId, subIdsArr[t] + ".sqlite"));
			}
		}
		
		public PEResultDetailsPage(string subjectName, string examTime, bool isFromOnlineExam, List<OnlineExamQuestionMasterModel> ExamDetailList) {
			InitializeComponent();
			NavigationPage.SetBackButtonTitle(this, "");
			SubjectName = subjectName;
			ExamTime = examTime;
			IsFromOnlineExam = isFromOnlineExam;
			onlineExamDetailList = ExamDetailList;
			lblSubjectName.Text = subjectName;
			lblExamTime.Text = examTime;
		}
		
		/// <summary>
		/// Runs on every appearance. The online path renders the whole list. For a local exam with
		/// ten or more questions, it shows the current window and leaves the buttons as they are.
		/// Otherwise all questions fit on one page and both buttons are disabled.
		/// </summary>
		protected override void OnAppearing() {
			base.OnAppearing();
			Helpers.Utility.SetMasterDetailsGesture(false);
			// Sets a static flag owned by OEForStudentPage each time this page appears.
			OEForStudentPage.IsWebServiceCall = true;
			if (IsFromOnlineExam) {
				SettingUpDataFromOnlineExam();
				return;
			}
			if (examDetailList.Count > 0 && endIndex < examDetailList.Count) {
				setUpDatas(startIndex, endIndex);
				return;
			}
			// startIndex + (Count - startIndex) - 1 equals Count - 1 for any startIndex: 7
			// questions give 0 to 6, and none gives -1 and an empty loop.
			endIndex = startIndex + (examDetailList.Count - startIndex) - 1;
			setUpDatas(startIndex, endIndex);
			NextButton.IsEnabled = false;
			PrevButton.IsEnabled = false;
			NextButton.BackgroundColor = Color.Gray;
			PrevButton.BackgroundColor = Color.Gray;
		}
		
		/// <summary>
		/// Renders questions startindex through endindex inclusive, appending to liststack without
		/// clearing it, so callers clear it first when replacing a page. As async void it cannot be
		/// awaited, so a caller's following lines may run before the questions are added.
		/// </summary>
		public async void setUpDatas(int startindex, int endindex) {
			await PopupNavigation.PushAsync(new PopupPages.LoadingPopupPage(), true);
			for (int j = startindex; j <= endindex; j++) {
				var question = examDetailList[j];
				question.Qdescription = new HtmlWebViewSource { Html = App.examResultUtil.generateHTMLString(question.description) };
				question.question_title = new HtmlWebViewSource { Html = App.examResultUtil.generateHTMLString(question.question) };
				question.GivenAnswer = GetAnswer(question.ans_given, question);
				question.correctAnswer = GetAnswer(question.right_ans, question);
				// Status precedence: the correct flag wins, then the skip flag, then ans_given 0
				// means not attempted, and anything else is wrong. The chosen text and color feed
				// the Status cell built in AddQuestionLayout.
				if (question.is_correct == 1) {
					question.status = "Correct";
					question.setColor = ResourceColor("theme_primary");
				} else if (question.is_skip == 1) {
					question.status = "Skip";
					question.setColor = ResourceColor("color_1f2327");
				} else if (question.ans_given == 0) {
					question.status = "Not Attempted";
					question.setColor = ResourceColor("color_1f2327");
				} else {
					question.status = "Wrong";
					question.setColor = ResourceColor("color_f35858");
				}
				// SrNo is 1-based over the whole list, so the second page starts at 11 rather than
				// 1.
				question.SrNo = (j + 1).ToString();
				SetUPDesign(question);
			}
			// The totals cover the whole examDetailList, not just the page, so they stay the same
			// while paging. For example, 7 marks obtained out of 20 shows 35.00%.
			lblAnswers.Text = examDetailList.Sum(x => x.is_correct).ToString();
			int totalMarks = examDetailList.Sum(x => x.marks);
			int obtainedMarks = examDetailList.Sum(x => x.getmarks);
			// Zero or negative obtained marks show 0% without dividing.
			if (obtainedMarks > 0) {
				float percent = (float)obtainedMarks / totalMarks * 100f;
				lblResult.Text = string.Format("{0:N2}", percent) + "%";
			} else {
				lblResult.Text = "0%";
			}
			gridBottom1.IsVisible = true;
			// Keeps the loading popup up for 100 ms per question in the whole list after the views
			// are added; 25 questions hold it for 2.5 seconds.
			await Sleep(examDetailList.Count * 100);
			CloseLoadingIndicator();
		}
		
		/// <summary>
		/// Same classification and summary as setUpDatas, but over every online question at once,
		/// writing to the second set of labels and gridBottom2. Here the correct answer is a string
		/// read by GetAnswer1. Marks are strings parsed with int.Parse, so a non-numeric mark
		/// throws while summing.
		/// </summary>
		public async void SettingUpDataFromOnlineExam() {
			await PopupNavigation.PushAsync(new PopupPages.LoadingPopupPage(), true);
			for (int j = 0; j < onlineExamDetailList.Count; j++) {
				var question = onlineExamDetailList[j];
				question.Qdescription = new HtmlWebViewSource { Html = App.examResultUtil.generateHTMLString(question.description) };
				question.question_title = new HtmlWebViewSource { Html = App.examResultUtil.generateHTMLString(question.question) };
				question.GivenAnswer = GetAnswer(question.ans_given, question);
				question.correctAnswer = GetAnswer1(question.answer, question);
				if (question.is_correct == 1) {
					question.status = "Correct";
					question.setColor = ResourceColor("theme_primary");
				} else if (question.is_skip == 1) {
					question.status = "Skip";
					question.setColor = ResourceColor("color_1f2327");
				} else if (question.ans_given == 0) {
					question.status = "Not Attempted";
					question.setColor = ResourceColor("color_1f2327");
				} else {
					question.status = "Wrong";
					question.setColor = ResourceColor("color_f35858");
				}
				question.SrNo = (j + 1).ToString();
				SetUPDesign(question);
			}
			lblAnswers1.Text = onlineExamDetailList.Sum(x => x.is_correct).ToString();
			int totalMarks = onlineExamDetailList.Sum(x => int.Parse(x.marks));
			int obtainedMarks = onlineExamDetailList.Sum(x => x.getmarks);
			if (obtainedMarks > 0) {
				float percent = (float)obtainedMarks / totalMarks * 100f;
				lblResult1.Text = string.Format("{0:N2}", percent) + "%";
			} else {
				lblResult1.Text = "0%";
			}
			gridBottom2.IsVisible = true;
			await Sleep(onlineExamDetailList.Count * 100);
			CloseLoadingIndicator();
		}
		
		/// <summary>
		/// Maps an option number from 1 to 4 to that option's HTML. Any other number, such as 0 for
		/// an unanswered question, leaves Html unset on the returned source.
		/// </summary>
		public HtmlWebViewSource GetAnswer(int ans, ExamQuestionMasterModel exam) {
			var source = new HtmlWebViewSource();
			switch (ans) {
				case 1:
					source.Html = App.examResultUtil.generateHTMLString(exam.option1);
					break;
				case 2:
					source.Html = App.examResultUtil.generateHTMLString(exam.option2);
					break;
				case 3:
					source.Html = App.examResultUtil.generateHTMLString(exam.option3);
					break;
				case 4:
					source.Html = App.examResultUtil.generateHTMLString(exam.option4);
					break;
			}
			return source;
		}
		
		/// <summary>
		/// Same numeric mapping for online questions, used for ans_given.
		/// </summary>
		public HtmlWebViewSource GetAnswer(int ans, OnlineExamQuestionMasterModel exam) {
			var source = new HtmlWebViewSource();
			switch (ans) {
				case 1:
					source.Html = App.examResultUtil.generateHTMLString(exam.option1);
					break;
				case 2:
					source.Html = App.examResultUtil.generateHTMLString(exam.option2);
					break;
				case 3:
					source.Html = App.examResultUtil.generateHTMLString(exam.option3);
					break;
				case 4:
					source.Html = App.examResultUtil.generateHTMLString(exam.option4);
					break;
			}
			return source;
		}
		
		/// <summary>
		/// String form of the mapping. Only the exact strings 1 to 4 match, so padded text such as
		/// " 2" leaves Html unset.
		/// </summary>
		public HtmlWebViewSource GetAnswer1(string ans, ExamQuestionMasterModel exam) {
			var source = new HtmlWebViewSource();
			switch (ans) {
				case "1":
					source.Html = App.examResultUtil.generateHTMLString(exam.option1);
					break;
				case "2":
					source.Html = App.examResultUtil.generateHTMLString(exam.option2);
					break;
				case "3":
					source.Html = App.examResultUtil.generateHTMLString(exam.option3);
					break;
				case "4":
					source.Html = App.examResultUtil.generateHTMLString(exam.option4);
					break;
			}
			return source;
		}
		
		public HtmlWebViewSource GetAnswer1(string ans, OnlineExamQuestionMasterModel exam) {
			var source = new HtmlWebViewSource();
			switch (ans) {
				case "1":
					source.Html = App.examResultUtil.generateHTMLString(exam.option1);
					break;
				case "2":
					source.Html = App.examResultUtil.generateHTMLString(exam.option2);
					break;
				case "3":
					source.Html = App.examResultUtil.generateHTMLString(exam.option3);
					break;
				case "4":
					source.Html = App.examResultUtil.generateHTMLString(exam.option4);
					break;
			}
			return source;
		}
		
		/// <summary>
		/// Passes one question's prepared fields to AddQuestionLayout. notAttempted depends on
		/// ans_given being 0 alone, so a skipped question with ans_given 0 would also show the Not
		/// Attempted placeholder.
		/// </summary>
		public void SetUPDesign(ExamQuestionMasterModel examDetail) {
			AddQuestionLayout(examDetail.SrNo, examDetail.question_title, examDetail.correctAnswer,
				examDetail.ans_given == 0, examDetail.GivenAnswer, examDetail.description, examDetail.Qdescription,
				examDetail.help, examDetail.getmarks.ToString(), examDetail.setColor, examDetail.status);
		}
		
		/// <summary>
		/// Online counterpart with the same field mapping.
		/// </summary>
		public void SetUPDesign(OnlineExamQuestionMasterModel examDetail) {
			AddQuestionLayout(examDetail.SrNo, examDetail.question_title, examDetail.correctAnswer,
				examDetail.ans_given == 0, examDetail.GivenAnswer, examDetail.description, examDetail.Qdescription,
				examDetail.help, examDetail.getmarks.ToString(), examDetail.setColor, examDetail.status);
		}
		
		/// <summary>
		/// Builds one question card and appends it to liststack. It has a white header with the
		/// serial number and the question web view, then Correct Answer, Your Answer and
		/// Description blocks, then a summary grid. Cards appear in call order, so the callers'
		/// loop order is the on-screen order.
		/// </summary>
		private void AddQuestionLayout(string srNo, WebViewSource questionTitle, WebViewSource correctAnswer,
			bool notAttempted, WebViewSource givenAnswer, string description, WebViewSource descriptionSource,
			string help, string marks, Color statusColor, string status) {
			bool isPractice = _ispractice == 1;
			
			var questionContainer = new StackLayout {
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};
			
			var headerStack = new StackLayout {
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = Color.White
			};
			var headerGrid = new Grid {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 0,
				RowSpacing = 1,
				Padding = new Thickness(16, 5, 16, 5)
			};
			// Column 0 sizes to the serial number; column 1 takes the remaining width for the
			// question.
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			
			var srNoLabel = new Label {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				TextColor = ResourceColor("theme_primary"),
				Text = srNo,
				Margin = new Thickness(0, 0, 10, 0)
			};
			srNoLabel.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_14_15");
			headerGrid.Children.Add(srNoLabel, 0, 0);
			
			var questionView = new CustomControls.ExtendedWebView {
				HorizontalOptions = LayoutOptions.Fill,
				HeightRequest = 20,
				Source = questionTitle,
				VerticalOptions = LayoutOptions.StartAndExpand,
				BackgroundColor = ResourceColor("theme_primary")
			};
			headerGrid.Children.Add(questionView, 1, 0);
			headerStack.Children.Add(headerGrid);
			questionContainer.Children.Add(headerStack);
			
			var bodyStack = new StackLayout {
				Spacing = 0,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(20, 10, 20, 10)
			};
			
			var correctAnswerGrid = CreateTwoRowGrid();
			correctAnswerGrid.Children.Add(CreateLabel("Correct Answer", ResourceColor("theme_primary"), LayoutOptions.Start), 0, 0);
			correctAnswerGrid.Children.Add(CreateAnswerWebView(correctAnswer), 0, 1);
			bodyStack.Children.Add(correctAnswerGrid);
			
			var givenAnswerGrid = CreateTwoRowGrid();
			var givenAnswerLabel = CreateLabel("Your Answer", ResourceColor("theme_primary"), LayoutOptions.Start);
			givenAnswerLabel.Margin = new Thickness(0, 10, 0, 0);
			givenAnswerGrid.Children.Add(givenAnswerLabel, 0, 0);
			if (notAttempted) {
				givenAnswerGrid.Children.Add(CreatePlaceholder("Not Attempted"), 0, 1);
			} else {
				givenAnswerGrid.Children.Add(CreateAnswerWebView(givenAnswer), 0, 1);
			}
			bodyStack.Children.Add(givenAnswerGrid);
			
			var descriptionGrid = CreateTwoRowGrid();
			var descriptionLabel = CreateLabel("Description", ResourceColor("color_1f2327"), LayoutOptions.Start);
			descriptionLabel.Margin = new Thickness(0, 10, 0, 0);
			descriptionGrid.Children.Add(descriptionLabel, 0, 0);
			// A description of a single space is treated like an empty one and shows the
			// placeholder instead of a web view.
			if (description == " " || string.IsNullOrEmpty(description)) {
				descriptionGrid.Children.Add(CreatePlaceholder("No description"), 0, 1);
			} else {
				descriptionGrid.Children.Add(CreateAnswerWebView(descriptionSource), 0, 1);
			}
			bodyStack.Children.Add(descriptionGrid);
			
			var summaryLayout = new CustomControls.CustomStackLayout {
				ClassId = "AttendanceChildLayout",
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 10, 0, 0),
				Orientation = StackOrientation.Horizontal
			};
			var summaryGrid = new Grid {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 1,
				RowSpacing = 1,
				Padding = new Thickness(0, 11, 0, 11)
			};
			// In practice mode the columns are Help, Mark and Status at 0, 1 and 2. Otherwise they
			// are Mark and Status at 0 and 1, so both shift left by one.
			int columnCount = isPractice ? 3 : 2;
			for (int c = 0; c < columnCount; c++) {
				summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			}
			summaryGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			
			if (isPractice) {
				var helpStack = CreateCellStack(StackOrientation.Vertical);
				helpStack.Children.Add(CreateLabel("Help", ResourceColor("theme_primary"), LayoutOptions.Center));
				helpStack.Children.Add(CreateLabel(help, ResourceColor("color_1f2327"), LayoutOptions.Center));
				summaryGrid.Children.Add(helpStack, 0, 0);
			}
			
			var markColumn = CreateCellStack(StackOrientation.Horizontal);
			// A separator goes before Mark only when a Help column sits to its left. Status always
			// gets one, since Mark is always before it.
			if (isPractice) {
				markColumn.Children.Add(CreateSeparator());
			}
			var markStack = CreateCellStack(StackOrientation.Vertical);
			markStack.Children.Add(CreateLabel("Mark", ResourceColor("theme_primary"), LayoutOptions.Center));
			markStack.Children.Add(CreateLabel(marks, ResourceColor("color_1f2327"), LayoutOptions.Center));
			markColumn.Children.Add(markStack);
			summaryGrid.Children.Add(markColumn, isPractice ? 1 : 0, 0);
			
			var statusColumn = CreateCellStack(StackOrientation.Horizontal);
			statusColumn.Children.Add(CreateSeparator());
			var statusStack = CreateCellStack(StackOrientation.Vertical);
			statusStack.Children.Add(CreateLabel("Status", ResourceColor("theme_primary"), LayoutOptions.Center));
			statusStack.Children.Add(CreateLabel(status, statusColor, LayoutOptions.Center));
			statusColumn.Children.Add(statusStack);
			summaryGrid.Children.Add(statusColumn, isPractice ? 2 : 1, 0);
			
			summaryLayout.Children.Add(summaryGrid);
			bodyStack.Children.Add(summaryLayout);
			questionContainer.Children.Add(bodyStack);
			liststack.Children.Add(questionContainer);
		}
		
		/// <summary>
		/// Looks up a color by key in the application resources; the entry must hold a Color for
		/// the cast to succeed.
		/// </summary>
		private static Color ResourceColor(string key) {
			return (Color)Application.Current.Resources[key];
		}
		
		/// <summary>
		/// The label is centered vertically and styled through a dynamic resource, so later changes
		/// to montserrat_medium_12_13 reach it.
		/// </summary>
		private static Label CreateLabel(string text, Color textColor, LayoutOptions horizontalOptions) {
			var label = new Label {
				HorizontalOptions = horizontalOptions,
				VerticalOptions = LayoutOptions.Center,
				TextColor = textColor,
				Text = text
			};
			label.SetDynamicResource(VisualElement.StyleProperty, "montserrat_medium_12_13");
			return label;
		}
		
		/// <summary>
		/// Row 0 sizes to the caption; row 1 takes the remaining height for the content.
		/// </summary>
		private static Grid CreateTwoRowGrid() {
			var grid = new Grid {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			return grid;
		}
		
		/// <summary>
		/// Web view for an HTML answer or description, starting at a height request of 20.
		/// </summary>
		private static View CreateAnswerWebView(WebViewSource source) {
			return new CustomControls.ExtendedWebView {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Source = source,
				HeightRequest = 20,
				Margin = new Thickness(0, 10, 0, 0)
			};
		}
		
		/// <summary>
		/// Shown in place of a web view when there is no answer or description to display.
		/// </summary>
		private static StackLayout CreatePlaceholder(string text) {
			var stack = new StackLayout {
				Spacing = 0,
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 10, 0, 0),
				Padding = new Thickness(5, 3, 20, 10)
			};
			var label = CreateLabel(text, ResourceColor("color_1f2327"), LayoutOptions.Start);
			label.Margin = new Thickness(0, 10, 0, 0);
			stack.Children.Add(label);
			return stack;
		}
		
		private static StackLayout CreateCellStack(StackOrientation orientation) {
			return new StackLayout {
				Spacing = 0,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = orientation
			};
		}
		
		/// <summary>
		/// A 1-by-1 box. Placed first in a horizontal cell stack, it fills the cell height and acts
		/// as a thin vertical divider.
		/// </summary>
		private static BoxView CreateSeparator() {
			return new BoxView {
				HeightRequest = 1,
				WidthRequest = 1,
				BackgroundColor = ResourceColor("color_dee1e2")
			};
		}
		
		private void Done_Clicked(object sender, EventArgs e) {
		}
		
		/// <summary>
		/// Awaitable delay used to hold the loading popup open.
		/// </summary>
		public static async Task Sleep(int ms) {
			await Task.Delay(ms);
		}
		
		/// <summary>
		/// Goes back two levels: it removes the page just below this one from the detail navigation
		/// stack, then pops this page. A stack of A, B and this page ends on A. Any exception is
		/// swallowed and leaves the stack as far as it got, for example when the main page is not a
		/// MasterDetailPage or the stack holds fewer than two pages.
		/// </summary>
		private async void RemovePrviousPage() {
			try {
				var masterDetailPage = Application.Current.MainPage as MasterDetailPage;
				var detailNavigation = masterDetailPage.Detail.Navigation;
				int count = detailNavigation.NavigationStack.Count;
				detailNavigation.RemovePage(detailNavigation.NavigationStack[count - 2]);
				await Navigation.PopAsync();
			} catch (Exception) {
			}
		}
		
		/// <summary>
		/// Pops only the top popup, and only when one is open, so an extra call does nothing.
		/// </summary>
		public async void CloseLoadingIndicator() {
			if (PopupNavigation.PopupStack.Count > 0) {
				await PopupNavigation.PopAsync(true);
			}
		}
		
		/// <summary>
		/// Moves the window back ten. With 25 questions shown as 20 to 24, it becomes 10 to 19 and
		/// Next is re-enabled. If the window falls outside the list, it resets to the first page (0
		/// to 9, or 0 to Count - 1 when fewer than ten exist) and Prev is disabled.
		/// </summary>
		private void PrevButtonTapped(object sender, EventArgs e) {
			startIndex -= 10;
			endIndex = startIndex + 9;
			liststack.Children.Clear();
			if (startIndex >= 0 && endIndex < examDetailList.Count) {
				setUpDatas(startIndex, endIndex);
				// Back on the first page, so Prev is turned off.
				if (startIndex == 0 && endIndex <= 9) {
					NextButton.IsEnabled = true;
					PrevButton.IsEnabled = false;
					NextButton.BackgroundColor = Color.White;
					PrevButton.BackgroundColor = Color.Gray;
					return;
				}
				NextButton.IsEnabled = true;
				NextButton.BackgroundColor = Color.White;
			} else {
				startIndex = 0;
				endIndex = startIndex + 9;
				if (endIndex < examDetailList.Count) {
					setUpDatas(startIndex, endIndex);
					NextButton.IsEnabled = true;
					PrevButton.IsEnabled = false;
					NextButton.BackgroundColor = Color.White;
					PrevButton.BackgroundColor = Color.Gray;
					return;
				}
				endIndex = startIndex + (examDetailList.Count - startIndex) - 1;
				setUpDatas(startIndex, endIndex);
				NextButton.IsEnabled = true;
				PrevButton.IsEnabled = false;
				NextButton.BackgroundColor = Color.White;
				PrevButton.BackgroundColor = Color.Gray;
			}
		}
		
		/// <summary>
		/// Advances the window by ten and shows a full page of ten when it fits. With 20 questions
		/// shown as 0 to 9, the window becomes 10 to 19 and Next stays enabled, so the next tap
		/// reaches the startIndex == Count branch.
		/// </summary>
		private void NextButtonTapped(object sender, EventArgs e) {
			startIndex = endIndex + 1;
			endIndex += 10;
			if (endIndex < examDetailList.Count) {
				liststack.Children.Clear();
				setUpDatas(startIndex, endIndex);
				PrevButton.IsEnabled = true;
				PrevButton.BackgroundColor = Color.White;
				return;
			}
			// Nothing lies past the current page. The indices are restored, liststack is not
			// cleared so the current page stays, and Next is disabled.
			if (startIndex == examDetailList.Count) {
				startIndex -= 10;
				endIndex = startIndex + 9;
				NextButton.IsEnabled = false;
				PrevButton.IsEnabled = true;
				NextButton.BackgroundColor = Color.Gray;
				PrevButton.BackgroundColor = Color.White;
				return;
			}
			// Last, partial page: with 25 questions, 20 to 29 is clamped to 20 to 24 and Next is
			// disabled.
			liststack.Children.Clear();
			endIndex = startIndex + (examDetailList.Count - startIndex) - 1;
			setUpDatas(startIndex, endIndex);
			NextButton.IsEnabled = false;
			PrevButton.IsEnabled = true;
			NextButton.BackgroundColor = Color.Gray;
			PrevButton.BackgroundColor = Color.White;
		}
		
		/// <summary>
		/// Sets the shared flag on OEForStudentPage, as OnAppearing does, then leaves through
		/// RemovePrviousPage.
		/// </summary>
		private void DoneButtonTapped(object sender, EventArgs e) {
			OEForStudentPage.IsWebServiceCall = true;
			RemovePrviousPage();
		}
		
		/// <summary>
		/// Loads the XAML and binds each named element to its field. The constructors call it
		/// before touching any of them.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private void InitializeComponent() {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PEResultDetailsPage));
			txtExamDate = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ToolbarItem>(this, "txtExamDate");
			lblSubjectName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblSubjectName");
			lblExamTime = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblExamTime");
			liststack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "liststack");
			gridBottom1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "gridBottom1");
			boxview1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "boxview1");
			lblResult = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblResult");
			lblResultText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblResultText");
			lblAnswers = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAnswers");
			lblAnswersText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAnswersText");
			PrevButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "PrevButton");
			NextButton = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "NextButton");
			gridBottom2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "gridBottom2");
			lblResult1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblResult1");
			lblResultText1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblResultText1");
			lblAnswers1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAnswers1");
			lblAnswersText1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAnswersText1");
		}
	}
}
#pragma warning restore 0169
