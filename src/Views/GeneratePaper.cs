/*
 * Builds a question-paper screen. It asks a web service for questions per subject, shows one
 * subject's questions as numbered cards, lets each card be swapped for a new question, and finally
 * posts the whole paper. Requests go out through CallWebService. Replies come back as
 * MessagingCenter messages named by the four constants; subscriber registers their handlers in
 * OnAppearing and OnDisappearing removes them. _allList holds every subject's raw data and is the
 * source for saving, while QuestionList holds display models for the subject named in lblSubject;
 * refresh and subject change keep the two aligned by index, and each change clears webViewStk and
 * redraws every card through setUpData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Xamarin.Forms.Internals;

using AView = global::Android.Views.View;

using Util =  Android.Util ;
using Widget =  Android.Widget ;
using Content =  Android.Content ;
using OS =  Android.OS ;
using Graphics =  Android.Graphics ;
using Android.Runtime;

namespace Velvetec.Views {
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute ("D:\\a\\1\\s\\Velvetec\\Velvetec\\Velvetec\\Views\\GeneratePaper.xaml")]
	public class GeneratePaper : global::Xamarin.Forms.ContentPage {
		
		/// <summary>
		/// Display models for the subject currently shown. The card numbered n on screen is
		/// QuestionList[n-1], and the refresh handler relies on that position matching the same
		/// question in the subject's _allList data.
		/// </summary>
		public ObservableCollection<global::Velvetec.Models.SelectQuestionsModel>	QuestionList;
		
		public List<string>	_topicIds;
		
		/// <summary>
		/// Question ids sent with every refresh request. The list is rebuilt from the shown subject
		/// whenever a list is loaded or the subject changes, and it grows by one with each
		/// successful refresh.
		/// </summary>
		public List<string>	Ignore_QuesIds;
		
		public string	_courseID;
		
		public string	_levelID;
		
		public string	_paperTitle;
		
		public string	_databaseId;
		
		public string	_marks;
		
		/// <summary>
		/// Each constant doubles as the msgCenter argument of a web request and as the
		/// MessagingCenter key its reply arrives under, so a request and its handler must use the
		/// same string.
		/// </summary>
		public	const string	MesQuestionList = "QuestionList";
		
		public	const string	MesRefreshQuestion = "RefreshQuestion";
		
		public	const string	MesSavePaper = "SavePaper";
		
		/// <summary>
		/// Sent by PGSubjectsChangePopupPage, carrying the chosen SelectionFromListModel.
		/// </summary>
		public	const string	MesSubjectPopUp = "SubjectPopUpMessage";
		
		private ObservableCollection<global::Velvetec.Models.NumberofQuestionsModel>	_subjectList;
		
		private ObservableCollection<global::Velvetec.Models.SelectionFromListModel>	_subjectPopupList;
		
		/// <summary>
		/// Every subject's questions from the last full load. Generate_Tapped saves from this
		/// collection, so a refreshed question must be replaced here as well as in QuestionList.
		/// </summary>
		private ObservableCollection<global::Velvetec.Models.PaperQuestionsModel.SubjectResult>	_allList;
		
		private ObservableCollection<global::Velvetec.Models.PaperQuestionsModel.QuestionData>	_queList;
		
		/// <summary>
		/// Replaced by the constructor argument. The whole map goes into the question-list request,
		/// and SavePaper casts each value back to List&lt;PESelectQueGroupModel&gt;.
		/// </summary>
		private IDictionary	dictionary = new Dictionary<string, List<Velvetec.Models.PESelectQueGroupModel>>();

		/// <summary>
		/// Zero-based slot of the card whose Refresh was last tapped, derived from its SrNo; it
		/// stays -1 until the first tap.
		/// </summary>
		int SelectedIndex = -1;

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Velvetec.CustomControls.CustomStackLayout SubjectSelectionContainer;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label lblSubject;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Grid grid;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label totalQuestions;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.Label totalmark;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.ScrollView scroll;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout webViewStk;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout Gpbtn;
		
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private global::Xamarin.Forms.StackLayout NolistFound;
		
		/// <summary>
		/// Expects at least one subject, because the first subject becomes both the preselected
		/// popup entry and the label text; an empty subjectList throws at the _subjectList[0]
		/// lookup. InitializeComponent runs first because lblSubject and the other named views stay
		/// null until the layout is loaded.
		/// </summary>
		public GeneratePaper (ObservableCollection<global::Velvetec.Models.NumberofQuestionsModel>	subjectList,IDictionary dictonary, string title,string CourseId,string levelId,string marks,string DatabaseId)
		{
			this.InitializeComponent ();


			QuestionList = new ObservableCollection<global::Velvetec.Models.SelectQuestionsModel>();
			_allList = new ObservableCollection<global::Velvetec.Models.PaperQuestionsModel.SubjectResult>();
			_queList = new ObservableCollection<global::Velvetec.Models.PaperQuestionsModel.QuestionData>();
			
			
			
			_subjectPopupList = new ObservableCollection<global::Velvetec.Models.SelectionFromListModel>();
			_topicIds = new List<string>();
			Ignore_QuesIds = new List<string>();
			_subjectList = subjectList;
			_courseID = CourseId;
			_paperTitle = title;
			dictionary = dictonary;
			_levelID = levelId;
			_marks = marks;
			_databaseId = DatabaseId;
			// index only marks the first item, so three subjects give IsSelected values of true,
			// false and false in list order.
			int index = 0;
			foreach (var item in _subjectList)
			{
				Velvetec.Models.SelectionFromListModel model =  new Velvetec.Models.SelectionFromListModel();
				model.Id = item.IdOfSubject;
				model.Text = item.NameOfSubject;
				if (index == 0)
				{
					model.IsSelected = true;
				}
				else
				{
					model.IsSelected = false;
				}
				index++;
				_subjectPopupList.Add(model);
			}
			// The label text is later used as a key: it is matched by name against
			// _subjectPopupList to find which subject is shown.
			lblSubject.Text = _subjectList[0].NameOfSubject;
		}
		
		protected override void OnAppearing()
		{
			// Subscribing before the request means the reply handler is already registered when
			// the message comes back. Every appearance reloads the list and redraws the cards from
			// scratch.
			base.OnAppearing();
			subscriber();
			// Clears the flag on SelectChapterTopicPage; the save handler sets it back to true.
			Velvetec.Views.SelectChapterTopicPage.isWsCall = false;
			this.GetQuestionList(_topicIds, MesQuestionList);
		}
		
		/// <summary>
		/// Awaitable pause that the handlers use after adding cards and before closing the loading
		/// popup; for example, 12 cards wait 600 ms.
		/// </summary>
		public static async Task Sleep (int ms)
		{
			await Task.Delay (ms);
		}
		
		/// <summary>
		/// Pops only the top popup, and only when one is open, so a call with no popup showing does
		/// nothing. Because the method is async void, callers cannot await the pop.
		/// </summary>
		public async void CloseLoadingIndicator ()
		{
			if (Rg.Plugins.Popup.Services.PopupNavigation.PopupStack.Count > 0)
			{
				await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync (true);
			}
		}

		/// <summary>
		/// Registers the four reply handlers. It must run before any request is sent, and
		/// OnDisappearing removes each handler using the same sender type and message name.
		/// </summary>
		public void subscriber () {
			MessagingCenter.Subscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesQuestionList, async (s, jObj) => {
				// Code 200 carries a result array of subjects and code 201 means there are no
				// questions; any other code falls through both branches.
				if ((int)jObj ["code"] == 200)
				{
					// Ignoring nulls and unknown members lets the reply carry fields the model
					// lacks without failing deserialization.
					JsonSerializerSettings SerializerSettings = new JsonSerializerSettings 
                     {  
                          NullValueHandling = NullValueHandling.Ignore,  
                          MissingMemberHandling = MissingMemberHandling.Ignore  
                     }; 
					var getQuestionListResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Velvetec.Models.PaperQuestionsModel.PaperQuestionRootObject>(jObj.ToString(), SerializerSettings);
					
						_allList = getQuestionListResponse.result;
						// Shows the questions of the subject named in lblSubject, which is the first
						// subject (as set in the constructor) until another one is chosen.
						var shownSubject = _subjectPopupList.FirstOrDefault(y => y.Text.Equals(lblSubject.Text));
						var shownData = shownSubject == null ? null : _allList.FirstOrDefault(x => x.subject_id.Equals(shownSubject.Id));
						// Falls back to the first subject when the label's name matches no popup
						// entry or that subject's id is missing from the reply.
						QuestionList = SetQuestionList(shownData != null ? shownData.data : _allList[0].data);

			

					// With an empty list, the table, scroll area and generate button are hidden
					// and the no-list view is shown; otherwise the reverse.
					if(QuestionList.Count == 0 || QuestionList == null){
						grid.IsVisible = false;
						scroll.IsVisible = false;
						Gpbtn.IsVisible = false;
						NolistFound.IsVisible = true;
					}else{
						grid.IsVisible = true;
						scroll.IsVisible = true;
						Gpbtn.IsVisible = true;
						NolistFound.IsVisible = false;

						// Rebuilt from exactly the shown questions, so five cards give five ids
						// and the refresh request lists every question already on screen.
						Ignore_QuesIds.Clear();
						for (int i = 0; i < QuestionList.Count; i++)
						{
							Ignore_QuesIds.Add(QuestionList[i].Qid);
						}

						webViewStk.Children.Clear();
						setUpData();
						await Sleep(QuestionList.Count * 50);
					}				
					CloseLoadingIndicator();
				}
				else if ((int)jObj ["code"] == 201)
				{
					CloseLoadingIndicator();
					
					grid.IsVisible = false;
					scroll.IsVisible = false;
					Gpbtn.IsVisible = false;
					NolistFound.IsVisible = true;
				}
			});

			// Replaces the question at SelectedIndex with the first question of the reply, in both
			// QuestionList and the shown subject's _allList data, so the card and the saved paper
			// change together.
			MessagingCenter.Subscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesRefreshQuestion, async (s, jObj) => {
				try
				{
					if ((int)jObj ["code"] == 200)
					{
						QuestionList.RemoveAt(SelectedIndex);
						// The shown subject is found in two steps: lblSubject text is matched to a
						// popup entry's name, then that entry's Id is matched to subject_id.
						// SingleOrDefault throws if either match is duplicated, and the
						// surrounding catch absorbs it.
						var data1 = _allList.SingleOrDefault(x => x.subject_id.Equals(_subjectPopupList.SingleOrDefault(y=>y.Text.Equals(lblSubject.Text)).Id));
						var index1 = _allList.IndexOf(data1);
						_allList[index1].data.RemoveAt(SelectedIndex);
						

						var NewQData = SetQuestionList(jObj);
						// The new id is added while the replaced one stays, so later refresh
						// requests from this page list both.
						Ignore_QuesIds.Add(NewQData[0].Qid);
						QuestionList.Insert(SelectedIndex,NewQData[0]);

						// Rebuilds a QuestionData from the display model so _allList holds the new
						// question for saving; only the id, metadata and raw option text are
						// copied, not the questionHtml sources.
						global::Velvetec.Models.PaperQuestionsModel.QuestionData model =  new global::Velvetec.Models.PaperQuestionsModel.QuestionData();
						model.id = NewQData[0].Qid;
						model.language = NewQData[0].language;
						model.question_type = NewQData[0].question_type;
						model.chapter_id = NewQData[0].chapterId;
						model.topic_id = NewQData[0].topicId;
						model.count = NewQData[0].Count;
						model.question = NewQData[0].QuestionTitle;
						model.option1 = NewQData[0].Option1;
						model.option2 = NewQData[0].Option2;
						model.option3 = NewQData[0].Option3;
						model.option4 = NewQData[0].Option4;

						
						model.language = NewQData[0].language;
						model.question_type = NewQData[0].question_type;
						NewQData[0].ItemIndex = SelectedIndex.ToString();
						// Inserting at the same index in both lists keeps the one-to-one position
						// between cards and saved data.
						_allList[index1].data.Insert(SelectedIndex,model);

						webViewStk.Children.Clear();
						setUpData();
						// The whole stack is redrawn rather than a single card, so serial numbers
						// are recomputed from list order.
						await Sleep(QuestionList.Count * 50);
						CloseLoadingIndicator();
					}
					else if ((int)jObj ["code"] == 201)
					{
						CloseLoadingIndicator();
						// On code 201, the service's result text is shown as the alert message.
						await DisplayAlert("Alert", (string)jObj ["result"], "Ok");
					}
					
				}
				catch (Exception)
				{
				}
			});

			// On success, sets the static IsCallWs and isWsCall flags on three other pages and
			// shows the success alert on the main page. It then leaves this screen together with
			// the two pages beneath it.
			MessagingCenter.Subscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesSavePaper, (s, jObj) => {
				if ((int)jObj ["code"] == 200)
				{
					CloseLoadingIndicator();
					
					
					Velvetec.Views.ManagePaperPage.IsCallWs = true;
					Velvetec.Views.CreatePaperPage.isWsCall = true;
					Velvetec.Views.SelectChapterTopicPage.isWsCall = true;
					global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Velvetec.Helpers.Constants.project_name, Velvetec.Helpers.Constants.PaperGeneratedSuccess, Velvetec.Helpers.Constants.Ok_btn);
					RemovePrviousPage();
				}
				else if ((int)jObj ["code"] == 201)
				{
					CloseLoadingIndicator();
				}
			});




			// The label and the card list are changed first; the chosen subject's data then
			// replaces the ignore ids and the cards.
			MessagingCenter.Subscribe<Velvetec.PopupPages.PGSubjectsChangePopupPage, Velvetec.Models.SelectionFromListModel>(this, MesSubjectPopUp, (s, arg) => {

				lblSubject.Text = arg.Text;
				
				QuestionList.Clear();
				
				try
				{
					// Matched by id. If the id is absent, IndexOf gives -1 and the indexer throws
					// into the catch before anything is redrawn.
					var data = _allList.SingleOrDefault(x => x.subject_id.Equals(arg.Id));
					var index = _allList.IndexOf(data);
					Ignore_QuesIds.Clear();
					foreach (var q in _allList[index].data)
					{
						Ignore_QuesIds.Add(q.id);
					}
					QuestionList = SetQuestionList(_allList[index].data);

					webViewStk.Children.Clear();
					setUpData();
				}
				catch (Exception)
				{
				}
			});

		}

		
		protected override void OnDisappearing()
		{
			// Unsubscribes with the same sender types and names used in subscriber, so the next
			// OnAppearing does not add a second handler for each message.
			base.OnDisappearing();
			
			MessagingCenter.Unsubscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesQuestionList);
			MessagingCenter.Unsubscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesRefreshQuestion);
			MessagingCenter.Unsubscribe<Velvetec.WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesSavePaper);
			MessagingCenter.Unsubscribe<Velvetec.PopupPages.PGSubjectsChangePopupPage, Velvetec.Models.SelectionFromListModel>(this, MesSubjectPopUp);
		}
		
		/// <summary>
		/// Sets the totals and appends one card per question. Callers clear webViewStk first, since
		/// cards are only ever added.
		/// </summary>
		public void setUpData()
		{
			try
			{

				totalQuestions.Text = QuestionList.Count.ToString();
				// Total marks are the question count times the per-question marks; for example, 8
				// questions at "5" give 40. _marks must parse as an int, or the catch is reached
				// before any card is drawn.
				totalmark.Text = (QuestionList.Count * int.Parse(_marks)).ToString();



				for (int i = 0; i < QuestionList.Count; i++)
				{
					setDaynamicDesign(i + 1,  QuestionList[i]);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds one card: a row with the serial number and the question web view, a thin divider,
		/// then a bar holding the Count badge and the Refresh and Options buttons. SrNo is 1-based
		/// and also decides which slot a refresh replaces.
		/// </summary>
		public void setDaynamicDesign(int SrNo, Velvetec.Models.SelectQuestionsModel question)
		{
			StackLayout mainStack = new StackLayout();
			mainStack.HorizontalOptions = LayoutOptions.FillAndExpand;
			mainStack.VerticalOptions = LayoutOptions.FillAndExpand;
			mainStack.BackgroundColor = Color.White;
			mainStack.Spacing = 0.0d;
			mainStack.Margin = new Xamarin.Forms.Thickness(0, 0, 0, 5);


			Grid questionGrid = new Grid();
			questionGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
				questionGrid.ColumnSpacing = 0.0D;
			questionGrid.BackgroundColor = Color.White;
				
	
				questionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
				questionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
	
	
				questionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
	
				Velvetec.CustomControls.ExtendedWebView qname = new  Velvetec.CustomControls.ExtendedWebView
				{
					HorizontalOptions = LayoutOptions.Fill,
					HeightRequest = 20,
					Margin = new Xamarin.Forms.Thickness(7,10,10,10),
					Source = question.webQtitle,
					VerticalOptions = LayoutOptions.StartAndExpand,
				};
	
				Label lblCount = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
					TextColor = (Color)Application.Current.Resources["theme_primary"],
					Text = SrNo.ToString(),
					Margin = new Xamarin.Forms.Thickness(15, 10,10,10),
				};
				lblCount.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_14_15");
	
				questionGrid.Children.Add(lblCount, 0, 0);
				questionGrid.Children.Add(qname, 1, 0);
	
				mainStack.Children.Add(questionGrid);

				// A stack one unit high in the theme colour serves as the divider under the
				// question.
				StackLayout lineStack = new StackLayout();
				lineStack.Spacing = 0.0d;
				lineStack.BackgroundColor = (Color)Application.Current.Resources["theme_primary"];
				lineStack.Margin = new Xamarin.Forms.Thickness(15,0,15,2);
				lineStack.HeightRequest = 1;
				mainStack.Children.Add(lineStack);

				StackLayout optionsStk = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					BackgroundColor = Color.White,
					Margin = new Xamarin.Forms.Thickness(0, 15, 0, 15),
					Spacing = 0.0D,
				};
				
				Grid optionsGrid = new Grid();
				optionsGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
				optionsGrid.ColumnSpacing = 0.0D;
				optionsGrid.BackgroundColor = Color.White;
				optionsGrid.Margin = new Xamarin.Forms.Thickness(15,0,15,0);
				
				// Three equal star columns hold the badge, Refresh and Options, in that order.
				optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				optionsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				
				Label countLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = (Color)Application.Current.Resources["theme_primary"],
					Text = "Count : "+question.Count.ToString(),
					Margin = new Xamarin.Forms.Thickness(10,6,10,6),
				};
				countLabel.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");

				Velvetec.CustomControls.CustomStackLayout countStk = new Velvetec.CustomControls.CustomStackLayout
				{
					CornerRadius = 50,
					Padding =new Xamarin.Forms.Thickness(15,0,15,0), 
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BackgroundColor = Color.White,
					Stroke = 2,
					StrokeColor = (Color)Application.Current.Resources["theme_primary"],
					Children = {
						countLabel
					}
				};
				optionsGrid.Children.Add(countStk, 0,0);




				Label refreshLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.White,
					Text = "Refresh",
					Margin = new Xamarin.Forms.Thickness(10,6,10,6),
				};
				refreshLabel.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");

				Velvetec.CustomControls.CustomStackLayout refreshStk = new Velvetec.CustomControls.CustomStackLayout
				{
					CornerRadius = 50,
					Padding =new Xamarin.Forms.Thickness(15,0,15,0), 
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BackgroundColor = (Color)Application.Current.Resources["color_Refresh"],
					Children = {
						refreshLabel
					}
				};
				Xamarin.Forms.TapGestureRecognizer refreshTap = new Xamarin.Forms.TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
				// The closure captures question and SrNo, so each card asks for a replacement from
				// its own topic and records its own zero-based slot; the card numbered 4 sets
				// SelectedIndex to 3.
				refreshTap.Tapped += (sender, e) =>
                    {
                        var view = (Velvetec.CustomControls.CustomStackLayout) sender;
						RefreshQuestion( question.topicId, Velvetec.Views.GeneratePaper.MesRefreshQuestion);
						SelectedIndex = SrNo - 1;
                    };
				refreshStk.GestureRecognizers.Add(refreshTap);
				optionsGrid.Children.Add(refreshStk, 1,0);
				
				
				Label optionsLabel = new Label {
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.White,
					Text = "Options",
					Margin = new Xamarin.Forms.Thickness(10,6,10,6),
				};
				optionsLabel.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");

				Velvetec.CustomControls.CustomStackLayout optionsStack = new Velvetec.CustomControls.CustomStackLayout
				{
					CornerRadius = 50,
					Padding =new Xamarin.Forms.Thickness(15,0,15,0), 
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					BackgroundColor = (Color)Application.Current.Resources["color_options"],
					Children = {
						optionsLabel
					}
				};
				Xamarin.Forms.TapGestureRecognizer optionsTap = new Xamarin.Forms.TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
				optionsTap.Tapped += (sender, e) =>
                    {
                        var view = (Velvetec.CustomControls.CustomStackLayout) sender;
                      
						// The popup receives the display model, whose option text is already built
						// as questionHtml.
						Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new Velvetec.PopupPages.QuestionOptionsPopupPage("Options",Velvetec.Helpers.Constants.SelectQuestionOptions, question));
                    };
				optionsStack.GestureRecognizers.Add(optionsTap);
				
				optionsGrid.Children.Add(optionsStack, 2,0);


				optionsStk.Children.Add(optionsGrid);
				
				mainStack.Children.Add(optionsStk);

			

			webViewStk.Children.Add(mainStack);
		}

		
		/// <summary>
		/// Collects every subject id and every question id across all of _allList, not only the
		/// shown subject, in subject order. For example, two subjects with 5 and 3 questions give 2
		/// subject ids and 8 question ids.
		/// </summary>
		private void Generate_Tapped(object sender, System.EventArgs e)
		{
			List<string> subjectIdList = new List<string>();
			List<string>  questionIdList =  new List<string>();
			subjectIdList.Clear();
			questionIdList.Clear();

			foreach (var subject in _allList)
			{
				subjectIdList.Add(subject.subject_id);
				foreach (var question in subject.data)
				{
					questionIdList.Add(question.id);
				}
			}
			SavePaper (subjectIdList, questionIdList, MesSavePaper);
		}
		
		/// <summary>
		/// Removes the two pages directly beneath this one from the detail navigation stack, then
		/// pops this page. With a stack of [Home, A, B, this], the count is 4: index 2 removes B,
		/// leaving [Home, A, this]; index 1 then removes A, and the pop returns to Home. Any
		/// exception, such as from a main page that is not a MasterDetailPage or a stack of fewer
		/// than three pages, is only logged.
		/// </summary>
		private async void RemovePrviousPage()
		{
			try
			{
				var mDetail = (Application.Current.MainPage as MasterDetailPage);
				int stackCount =mDetail.Detail.Navigation.NavigationStack.Count;
				mDetail.Detail.Navigation.RemovePage(mDetail.Detail.Navigation.NavigationStack[stackCount - 2]);
				mDetail.Detail.Navigation.RemovePage(mDetail.Detail.Navigation.NavigationStack[stackCount - 3]);		
				await Navigation.PopAsync ();
			}
			catch (Exception e)
			{
				Console.WriteLine (e.Message);
			}
		}
		
		/// <summary>
		/// Turns typed question data into display models numbered from 1 in ItemIndex. The question
		/// and each option text are wrapped in an HtmlWebViewSource built by generateHTMLString. A
		/// new collection is returned, so callers reassign QuestionList instead of changing the old
		/// one.
		/// </summary>
		public ObservableCollection<Velvetec.Models.SelectQuestionsModel> SetQuestionList(ObservableCollection<global::Velvetec.Models.PaperQuestionsModel.QuestionData> questionList)
		{
			ObservableCollection<Velvetec.Models.SelectQuestionsModel> questions =  new ObservableCollection<Velvetec.Models.SelectQuestionsModel>();


				int count = 1;
				foreach (var item in questionList)
				{
					Velvetec.Models.SelectQuestionsModel model =  new Velvetec.Models.SelectQuestionsModel();
	
					model.Qid = item.id;
					model.language = item.language;
					model.question_type = item.question_type;
					model.chapterId = item.chapter_id;
					model.topicId = item.topic_id;
					model.Count = item.count;
				
					model.ItemIndex = count.ToString();
					HtmlWebViewSource questionHtml = new HtmlWebViewSource();
                    questionHtml.Html = App.examResultUtil.generateHTMLString(item.question);
					model.webQtitle = questionHtml;

					HtmlWebViewSource option1Html = new HtmlWebViewSource();
                    option1Html.Html = App.examResultUtil.generateHTMLString(item.option1);
					model.webOp1 = option1Html;

					HtmlWebViewSource option2Html = new HtmlWebViewSource();
                    option2Html.Html = App.examResultUtil.generateHTMLString(item.option2);
					model.webOp2 = option2Html;

					HtmlWebViewSource option3Html = new HtmlWebViewSource();
                    option3Html.Html = App.examResultUtil.generateHTMLString(item.option3);
					model.webOp3 = option3Html;

					HtmlWebViewSource option4Html = new HtmlWebViewSource();
                    option4Html.Html = App.examResultUtil.generateHTMLString(item.option4);
					model.webOp4 = option4Html;


					questions.Add(model);
					count++;
				}
				return questions;
			
		}

		/// <summary>
		/// Same mapping as the other overload, but read straight from the reply's result array;
		/// count arrives as a string and must parse as an int. The refresh handler uses only the
		/// first entry.
		/// </summary>
		public List<Velvetec.Models.SelectQuestionsModel> SetQuestionList(Newtonsoft.Json.Linq.JObject jObj)
		{
			
			List<Velvetec.Models.SelectQuestionsModel> questions =  new List<Velvetec.Models.SelectQuestionsModel>();

				// The cast expects result to be a JSON array.
				Newtonsoft.Json.Linq.JArray jArr = (Newtonsoft.Json.Linq.JArray)jObj ["result"];
	
				int count = 1;
				foreach (var item in jArr)
				{
					Velvetec.Models.SelectQuestionsModel model =  new Velvetec.Models.SelectQuestionsModel();
	
					model.Qid = (string)item ["id"];
					model.language = (string)item ["language"];
					model.question_type = (string)item ["question_type"];
					model.chapterId = (string)item ["chapter_id"];
					model.topicId = (string)item ["topic_id"];
					model.Count = int.Parse((string)item ["count"]);
				
					model.ItemIndex = count.ToString();
					HtmlWebViewSource questionHtml = new HtmlWebViewSource();
                    questionHtml.Html = App.examResultUtil.generateHTMLString((string)item ["question"]);
					model.webQtitle = questionHtml;

					HtmlWebViewSource option1Html = new HtmlWebViewSource();
                    option1Html.Html = App.examResultUtil.generateHTMLString((string)item ["option1"]);
					model.webOp1 = option1Html;

					HtmlWebViewSource option2Html = new HtmlWebViewSource();
                    option2Html.Html = App.examResultUtil.generateHTMLString((string)item ["option2"]);
					model.webOp2 = option2Html;

					HtmlWebViewSource option3Html = new HtmlWebViewSource();
                    option3Html.Html = App.examResultUtil.generateHTMLString((string)item ["option3"]);
					model.webOp3 = option3Html;

					HtmlWebViewSource option4Html = new HtmlWebViewSource();
                    option4Html.Html = App.examResultUtil.generateHTMLString((string)item ["option4"]);
					model.webOp4 = option4Html;


					questions.Add(model);
					count++;
				}
				return questions;
			
			}
		
		/// <summary>
		/// Posts the question request, built from the level, the database id, all subjects and
		/// dictionary. The reply arrives later as the message named msgCenter and is handled in
		/// subscriber.
		/// </summary>
		public void GetQuestionList (List<string> topicId, String msgCenter)
		{
			Velvetec.WebServices.CallWebService web = new Velvetec.WebServices.CallWebService();
			web.wsCallPost(Velvetec.WebServices.RequestParameter.GetQuestionListForPaperGenerator("1",_levelID,_databaseId,_subjectList, dictionary), "/papergenerator/getquestions", msgCenter, true, false);
			
		}
		
		/// <summary>
		/// Opens the subject picker with the popup list; the choice comes back through
		/// MesSubjectPopUp.
		/// </summary>
		private void SubjectSelectionContainer_Tapped(object sender, System.EventArgs e)
		{
			Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new Velvetec.PopupPages.PGSubjectsChangePopupPage(MesSubjectPopUp, Velvetec.Helpers.Constants.SelectSubject, _subjectPopupList));
		}
		
		/// <summary>
		/// Asks for one replacement question from the given topic and sends Ignore_QuesIds with the
		/// request. Exceptions raised while starting the call are swallowed.
		/// </summary>
		public void RefreshQuestion (string selectedTopicId, String msgCenter)
		{
			try
			{
				Velvetec.WebServices.CallWebService web = new Velvetec.WebServices.CallWebService();
				web.wsCallPost(Velvetec.WebServices.RequestParameter.RefreshQuestion(selectedTopicId, Ignore_QuesIds, _levelID, _databaseId), "/papergenerator/refreshquestion", msgCenter, true, false);
	
			}
			catch (Exception ex)
			{
				
			}
			
		}
		
		public void SavePaper(List<string> subjectIdList, List<string> questionsIdList, String msgCenter)
		{
			foreach (DictionaryEntry item in dictionary)
			{
				List<Velvetec.Models.PESelectQueGroupModel> selectQueGroupList = (List<Velvetec.Models.PESelectQueGroupModel>)item.Value;
			}

			// The marks total and the question count are both derived from the id list; for
			// example, 8 ids at marks "5" send "40" and "8". The reply arrives as msgCenter.
			int total_marks = questionsIdList.Count * int.Parse(_marks);
			Velvetec.WebServices.CallWebService web = new Velvetec.WebServices.CallWebService();
			web.wsCallPost(Velvetec.WebServices.RequestParameter.SavePaper(_courseID,subjectIdList,questionsIdList, _paperTitle, total_marks.ToString(), questionsIdList.Count.ToString(), _marks), "/papergenerator/Savepaper", msgCenter, true, false);
		}
		
		/// <summary>
		/// Loads the page layout and binds each named element to its field. Every use of those
		/// fields depends on this having run, which is why the constructor calls it first.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private void InitializeComponent () {
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::Velvetec.Views.GeneratePaper));
			SubjectSelectionContainer = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Velvetec.CustomControls.CustomStackLayout> (this, "SubjectSelectionContainer");
			lblSubject = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label> (this, "lblSubject");
			grid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid> (this, "grid");
			totalQuestions = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label> (this, "totalQuestions");
			totalmark = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label> (this, "totalmark");
			scroll = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView> (this, "scroll");
			webViewStk = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> (this, "webViewStk");
			Gpbtn = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> (this, "Gpbtn");
			NolistFound = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout> (this, "NolistFound");
		}
	}
}
