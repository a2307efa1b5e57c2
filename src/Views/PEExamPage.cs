/*
 * Builds the exam setup page in code: mode tabs, a scrollable form (subject list, question type
 * and level pickers, Practice/Exam toggle, question count and minutes fields, error labels) and a
 * Next bar, with taps and text changes wired to this page's handlers.
 */
using FFImageLoading.Forms;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Xamarin.Forms;

namespace Velvetec.Views
{
    public partial class PEExamPage : ContentPage
    {
        // The views InitializeComponent builds and the page's code uses.
        StackLayout manual_selection_container, blue_print_container;
        Label lbl_manual_selection, lbl_blue_print, lblErrSubjectSelection, lblselectSubject, lblErrSelectoption, lbllevel, lblPractice, lblExam, lbl_no_of_questions, lblErrForTxtField;
        BoxView line_manual_selection, line_blue_print, line_no_of_questions;
        CustomStackLayout SubjectsListviewContainer, blueprintSelection, selectLevel, practice_container, exam_container, no_of_ques_container;
        CustomListView SubjectsListview;
        CustomEntry entry_no_of_question, timeduration;

        private void InitializeComponent()
        {
            Title = Constants.Exam;
            BackgroundColor = FindStaticResource<Color>("color_f3f7f9");

            var pageLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            // Selection mode tabs
            var modeContainer = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(1, 1, 1, 1),
                ClassId = "TakeAttendanceBottomLayout"
            };

            var modeGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            modeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            modeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            modeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            manual_selection_container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var manualSelectionTap = new TapGestureRecognizer();
            manualSelectionTap.Tapped += manual_selection_container_Tapped;
            manual_selection_container.GestureRecognizers.Add(manualSelectionTap);

            var manualOuter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var manualInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            lbl_manual_selection = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = "Manual Selection",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 12, 0, 12),
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                TextColor = FindStaticResource<Color>("theme_primary")
            };
            manualInner.Children.Add(lbl_manual_selection);

            line_manual_selection = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 1,
                BackgroundColor = FindStaticResource<Color>("theme_primary")
            };
            manualInner.Children.Add(line_manual_selection);
            manualOuter.Children.Add(manualInner);
            manual_selection_container.Children.Add(manualOuter);
            modeGrid.Children.Add(manual_selection_container, 0, 0);

            blue_print_container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var bluePrintTap = new TapGestureRecognizer();
            bluePrintTap.Tapped += blue_print_container_Tapped;
            blue_print_container.GestureRecognizers.Add(bluePrintTap);

            var modeSeparator = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 1,
                Margin = new Thickness(0, 8, 0, 8),
                BackgroundColor = FindStaticResource<Color>("color_bbcedc")
            };
            blue_print_container.Children.Add(modeSeparator);

            var bluePrintOuter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var bluePrintInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };

            lbl_blue_print = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Text = "Blueprint",
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 12, 0, 12),
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                TextColor = FindStaticResource<Color>("color_1f2327")
            };
            bluePrintInner.Children.Add(lbl_blue_print);

            line_blue_print = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 1
            };
            bluePrintInner.Children.Add(line_blue_print);
            bluePrintOuter.Children.Add(bluePrintInner);
            blue_print_container.Children.Add(bluePrintOuter);
            modeGrid.Children.Add(blue_print_container, 1, 0);

            modeContainer.Children.Add(modeGrid);
            pageLayout.Children.Add(modeContainer);

            // Scrollable form
            var formScroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical
            };
            var formLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var subjectSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(16, 0, 16, 0)
            };

            var subjectTitle = new Label
            {
                Text = "Subject*",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                Margin = new Thickness(0)
            };
            subjectSection.Children.Add(subjectTitle);

            SubjectsListviewContainer = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(1, 1, 1, 1),
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 1, 0, 0),
                ClassId = "AttendanceChildLayout"
            };

            SubjectsListview = new CustomListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HasUnevenRows = true,
                RowHeight = 40,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Color.Transparent
            };
            SubjectsListview.ItemSelected += SubjectsListview_ItemSelected;
            SubjectsListview.ItemTapped += SubjectsListview_ItemTapped;

            var subjectTemplate = new DataTemplate();
            var subjectTemplateLoader = new SubjectItemTemplate
            {
                parentValues = new object[]
                {
                    subjectTemplate, SubjectsListview, SubjectsListviewContainer, subjectSection,
                    formLayout, formScroll, pageLayout, this
                },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)subjectTemplate).LoadTemplate = subjectTemplateLoader.LoadDataTemplate;
            SubjectsListview.ItemTemplate = subjectTemplate;

            SubjectsListviewContainer.Children.Add(SubjectsListview);
            subjectSection.Children.Add(SubjectsListviewContainer);

            var subjectErrorRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblErrSubjectSelection = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Style = FindStaticResource<Style>("montserrat_light_11_12")
            };
            subjectErrorRow.Children.Add(lblErrSubjectSelection);
            subjectSection.Children.Add(subjectErrorRow);
            formLayout.Children.Add(subjectSection);

            // Question type
            var questionTypeTitle = new Label
            {
                Text = "Select Question Type",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                Margin = new Thickness(16, 2, 16, 0)
            };
            formLayout.Children.Add(questionTypeTitle);

            blueprintSelection = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 8, 0, 8),
                Margin = new Thickness(16, 2, 16, 0),
                ClassId = "AttendanceChildLayout"
            };
            var blueprintSelectionTap = new TapGestureRecognizer();
            blueprintSelectionTap.Tapped += blueprintSelection_Tapped;
            blueprintSelection.GestureRecognizers.Add(blueprintSelectionTap);

            lblselectSubject = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = FindStaticResource<Style>("montserrat_regular_11_12"),
                TextColor = FindStaticResource<Color>("color_1f2327"),
                Text = "Select All"
            };
            blueprintSelection.Children.Add(lblselectSubject);

            var questionTypeArrow = new CachedImage
            {
                Source = ImageSource.FromFile("ic_dropdown_grey.png"),
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = new OnPlatform<double> { Android = 20, iOS = 20 },
                WidthRequest = new OnPlatform<double> { Android = 20, iOS = 20 }
            };
            blueprintSelection.Children.Add(questionTypeArrow);
            formLayout.Children.Add(blueprintSelection);

            var optionErrorRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(16, 0, 0, 0)
            };
            lblErrSelectoption = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Style = FindStaticResource<Style>("montserrat_light_11_12")
            };
            optionErrorRow.Children.Add(lblErrSelectoption);
            formLayout.Children.Add(optionErrorRow);

            // Level
            var levelTitle = new Label
            {
                Text = "Select Level",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                Margin = new Thickness(16, 2, 16, 0)
            };
            formLayout.Children.Add(levelTitle);

            selectLevel = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 8, 0, 8),
                Margin = new Thickness(16, 2, 16, 0),
                ClassId = "AttendanceChildLayout"
            };
            var levelSelectionTap = new TapGestureRecognizer();
            levelSelectionTap.Tapped += levelSelection_Tapped;
            selectLevel.GestureRecognizers.Add(levelSelectionTap);

            lbllevel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = FindStaticResource<Style>("montserrat_regular_11_12"),
                TextColor = FindStaticResource<Color>("color_1f2327"),
                Text = "Select All"
            };
            selectLevel.Children.Add(lbllevel);

            var levelArrow = new CachedImage
            {
                Source = ImageSource.FromFile("ic_dropdown_grey.png"),
                Margin = new Thickness(0, 0, 10, 0),
                HeightRequest = new OnPlatform<double> { Android = 20, iOS = 20 },
                WidthRequest = new OnPlatform<double> { Android = 20, iOS = 20 }
            };
            selectLevel.Children.Add(levelArrow);
            formLayout.Children.Add(selectLevel);

            // Exam type
            var examTypeSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(16, 15, 16, 15)
            };

            var examTypeTitle = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Text = "Exam Type",
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            examTypeSection.Children.Add(examTypeTitle);

            var examTypeGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            examTypeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            examTypeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            examTypeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            practice_container = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 8, 0, 8),
                BackgroundColor = FindStaticResource<Color>("color_52647c"),
                ClassId = "AttendanceChildLayout",
                Orientation = StackOrientation.Vertical
            };
            var practiceTap = new TapGestureRecognizer();
            practiceTap.Tapped += Practice_Tapped;
            practice_container.GestureRecognizers.Add(practiceTap);

            lblPractice = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Practice",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            practice_container.Children.Add(lblPractice);
            examTypeGrid.Children.Add(practice_container, 0, 0);

            exam_container = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness(0, 8, 0, 8),
                ClassId = "AttendanceChildLayout",
                Orientation = StackOrientation.Vertical
            };
            var examTap = new TapGestureRecognizer();
            examTap.Tapped += Exam_Tapped;
            exam_container.GestureRecognizers.Add(examTap);

            lblExam = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Exam",
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            exam_container.Children.Add(lblExam);
            examTypeGrid.Children.Add(exam_container, 1, 0);

            examTypeSection.Children.Add(examTypeGrid);
            formLayout.Children.Add(examTypeSection);

            // Number of questions and time
            var quantityGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(16, 5, 16, 0)
            };
            quantityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var questionCountColumn = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical
            };

            lbl_no_of_questions = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Text = "No. Of Questions",
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            questionCountColumn.Children.Add(lbl_no_of_questions);

            no_of_ques_container = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Margin = new Thickness(0, 0, 4, 0),
                Spacing = 0,
                ClassId = "AttendanceChildLayout"
            };

            entry_no_of_question = new CustomEntry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = FindStaticResource<string>("Montserrat-Regular"),
                PlaceholderColor = FindStaticResource<Color>("theme_primary"),
                Placeholder = "Enter No.",
                Margin = new OnPlatform<Thickness> { iOS = new Thickness(4, 5, 4, 0), Android = new Thickness(4, 0, 4, 0) },
                FontSize = new OnPlatform<double> { iOS = 14, Android = 13 }
            };
            entry_no_of_question.TextChanged += noofQuesChanged;
            no_of_ques_container.Children.Add(entry_no_of_question);

            line_no_of_questions = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 1,
                BackgroundColor = FindStaticResource<Color>("color_bbcedc"),
                Margin = new OnPlatform<Thickness> { iOS = new Thickness(4, -3, 4, 8), Android = new Thickness(4, -8, 4, 8) }
            };
            no_of_ques_container.Children.Add(line_no_of_questions);
            questionCountColumn.Children.Add(no_of_ques_container);
            quantityGrid.Children.Add(questionCountColumn, 0, 0);

            var timeColumn = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var timeTitle = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Text = "Time",
                TextColor = FindStaticResource<Color>("color_28272C"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            timeColumn.Children.Add(timeTitle);

            var timeContainer = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Spacing = 0,
                ClassId = "AttendanceChildLayout"
            };

            var timeEntryLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            timeduration = new CustomEntry
            {
                Keyboard = Keyboard.Numeric,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Placeholder = "Enter Minute",
                FontFamily = FindStaticResource<string>("Montserrat-Regular"),
                PlaceholderColor = FindStaticResource<Color>("theme_primary"),
                Margin = new OnPlatform<Thickness> { iOS = new Thickness(4, 5, 0, 0), Android = new Thickness(4, 0, 0, 0) },
                FontSize = new OnPlatform<double> { iOS = 14, Android = 13 }
            };
            timeduration.TextChanged += TimeSurationChanged;
            timeEntryLayout.Children.Add(timeduration);

            var timeLine = new BoxView
            {
                HeightRequest = 1,
                WidthRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = FindStaticResource<Color>("color_bbcedc"),
                Margin = new OnPlatform<Thickness> { iOS = new Thickness(4, -3, 4, 8), Android = new Thickness(4, -8, 4, 8) }
            };
            timeEntryLayout.Children.Add(timeLine);
            timeContainer.Children.Add(timeEntryLayout);

            var minutesLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "/Mnt",
                Margin = new Thickness(4, 0, 0, 0),
                TextColor = FindStaticResource<Color>("theme_primary"),
                Style = FindStaticResource<Style>("montserrat_regular_13_14")
            };
            timeContainer.Children.Add(minutesLabel);
            timeColumn.Children.Add(timeContainer);
            quantityGrid.Children.Add(timeColumn, 1, 0);

            formLayout.Children.Add(quantityGrid);

            var fieldErrorRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(16, 2, 0, 0)
            };
            lblErrForTxtField = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Style = FindStaticResource<Style>("montserrat_light_11_12")
            };
            fieldErrorRow.Children.Add(lblErrForTxtField);
            formLayout.Children.Add(fieldErrorRow);

            formScroll.Content = formLayout;
            pageLayout.Children.Add(formScroll);

            // Next button
            var nextButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = FindStaticResource<Color>("theme_primary"),
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(15, 15, 15, 15)
            };
            var nextTap = new TapGestureRecognizer();
            nextTap.Tapped += Next_Tapped;
            nextButton.GestureRecognizers.Add(nextTap);

            var nextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Next",
                Style = FindStaticResource<Style>("montserrat_regular_13_14"),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            nextButton.Children.Add(nextLabel);
            pageLayout.Children.Add(nextButton);

            Content = pageLayout;
        }

        /// <summary>
        /// Checks the page's own Resources first, then the application's; a key missing from both
        /// makes the application indexer throw, and a wrong T fails the cast.
        /// </summary>
        private T FindStaticResource<T>(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
