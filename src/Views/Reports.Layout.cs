/*
 * Builds the result page entirely in code: a header row with rank, date and duration; a grid with
 * a marks circle beside time, accuracy, marks and count details; and a list of subject results.
 * The constructor builds these controls first and then binds the page to an empty exam.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Helpers;
using OxyPlot.Xamarin.Forms;
using Velvetec.CustomControls;
using FFImageLoading.Forms;

namespace Velvetec.Views
{
    public partial class Reports : ContentPage
	{
        /// <summary>
        /// Both stkFirst and gridSecond are created with IsVisible false.
        /// </summary>
        private StackLayout stkFirst;
        private Label lblExamRank;
        private Label lblExamDate;
        private Label lblExamDuration;
        private Grid gridSecond;
        private Label lblGetMarks;
        private Label lblTotalMarks;
        private Label lblTimeTaken;
        private Label lblAvgTimeSecond;
        private Label lblAccuracy;
        private Label lblPercentage;
        private Label lblpositiveValue;
        private Label lblnegativeValue;
        private Label lblCorrectCount;
        private Label lblIncorrectCount;
        private Label lblunattempetd;
        private ListView subjectDatasListview;

		public Reports ()
		{
            InitializeComponent();
            // Runs after the controls exist, so the positive_marks and negativeMarks bindings
            // resolve against exam_data.
            InitializeUIComponent();
        }

        /// <summary>What the page's data constructor sets up: an empty result bound to the page and no subjects.</summary>
        private void InitializeUIComponent()
        {
            exam_data = new Models.Exam();
            _SubjectList = new System.Collections.ObjectModel.ObservableCollection<Models.SubjectList>();
            BindingContext = exam_data;
        }

        private static T GetResource<T>(string key)
        {
            // A missing key or a resource of another type throws.
            return (T)Application.Current.Resources[key];
        }

        private static T PlatformValue<T>(T android, T iOS)
        {
            // Any platform other than iOS takes the android value, e.g. PlatformValue(16f, 13f)
            // gives 13 on iOS and 16 elsewhere.
            return Device.RuntimePlatform == Device.iOS ? iOS : android;
        }

        private void InitializeComponent()
        {
            Title = Constants.Result;

            // Rank badge
            lblExamRank = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Style = GetResource<Style>("montserrat_medium_13_14"),
                Margin = new Thickness(0)
            };
            var rankCaption = new Label
            {
                Text = "Rank",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = GetResource<Style>("montserrat_regular_11_12"),
                TextColor = Color.White,
                Margin = PlatformValue(new Thickness(0, -5, 0, 0), new Thickness(0, -4, 0, 0))
            };
            var rankFrame = new Frame
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(15, 0, 15, 0),
                Margin = new Thickness(0),
                BackgroundColor = GetResource<Color>("theme_primary"),
                CornerRadius = PlatformValue(16f, 13f),
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    Children = { lblExamRank, rankCaption }
                }
            };
            var rankHolder = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = Device.Idiom == TargetIdiom.Tablet
                    ? PlatformValue(new Thickness(32, 18, 30, 0), new Thickness(30, 32, 30, 0))
                    : Device.Idiom == TargetIdiom.Phone ? new Thickness(16, 0, 16, 0) : new Thickness(0),
                Children = { rankFrame }
            };
            var rankContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 5, 10, 5),
                Spacing = 0,
                Margin = new Thickness(0),
                Children = { rankHolder }
            };

            // Exam date
            lblExamDate = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_10_11"),
                TextColor = GetResource<Color>("color_1f2327")
            };
            var dateContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0, 0, 5, 0),
                Children =
                {
                    new CachedImage
                    {
                        Source = "ic_calender_report.png",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = PlatformValue(20d, 16d),
                        WidthRequest = PlatformValue(20d, 16d)
                    },
                    lblExamDate
                }
            };

            // Exam duration
            lblExamDuration = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_10_11"),
                TextColor = GetResource<Color>("color_1f2327")
            };
            var durationContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0, 0, 10, 0),
                Children =
                {
                    new CachedImage
                    {
                        Source = "ic_clock.png",
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = PlatformValue(20d, 16d),
                        WidthRequest = PlatformValue(20d, 16d)
                    },
                    lblExamDuration
                }
            };

            stkFirst = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                IsVisible = false,
                Margin = PlatformValue(new Thickness(0), new Thickness(0, 2, 0, 2)),
                Children = { rankContainer, dateContainer, durationContainer }
            };

            // Marks circle
            lblGetMarks = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_11_12"),
                TextColor = GetResource<Color>("theme_primary")
            };
            lblTotalMarks = new Label
            {
                Margin = new Thickness(0, -10, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_11_12"),
                TextColor = GetResource<Color>("theme_primary")
            };
            var marksCircle = new Circle
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                StrokeColor = GetResource<Color>("color_F1F1F1"),
                Margin = new Thickness(0),
                HeightRequest = 80,
                WidthRequest = 80,
                FillColor = GetResource<Color>("color_F1F1F1"),
                Padding = new Thickness(0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children =
                    {
                        lblGetMarks,
                        new BoxView
                        {
                            HeightRequest = 1,
                            HorizontalOptions = LayoutOptions.Fill,
                            Margin = new Thickness(10),
                            BackgroundColor = GetResource<Color>("color_DFDFDF")
                        },
                        lblTotalMarks
                    }
                }
            };
            marksCircle.SetValue(Circle.StrokeProperty, 2d);
            var marksContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children = { marksCircle }
            };

            // Time taken and average time per question
            lblTimeTaken = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetResource<Color>("color_112327"),
                Style = GetResource<Style>("montserrat_medium_9_10")
            };
            var timeTakenContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new CachedImage
                    {
                        Source = "ic_clock.png",
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HeightRequest = PlatformValue(20d, 16d),
                        WidthRequest = PlatformValue(20d, 16d)
                    },
                    lblTimeTaken
                }
            };
            Grid.SetRow(timeTakenContainer, 0);
            Grid.SetColumn(timeTakenContainer, 0);

            lblAvgTimeSecond = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetResource<Color>("color_112327"),
                Style = GetResource<Style>("montserrat_medium_9_10")
            };
            var avgTimeContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Text = "AVG Time/Ques:",
                        TextColor = GetResource<Color>("color_657584"),
                        Style = GetResource<Style>("montserrat_light_9_10")
                    },
                    lblAvgTimeSecond
                }
            };
            Grid.SetRow(avgTimeContainer, 0);
            Grid.SetColumn(avgTimeContainer, 1);

            var timeGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3.2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(6.8, GridUnitType.Star) }
                },
                Children = { timeTakenContainer, avgTimeContainer }
            };
            var timeSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    timeGrid,
                    new BoxView
                    {
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.Fill,
                        Margin = new Thickness(5),
                        BackgroundColor = GetResource<Color>("color_EAEAEA")
                    }
                }
            };

            // Accuracy and percentage
            lblAccuracy = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetResource<Color>("color_112327"),
                Style = GetResource<Style>("montserrat_medium_9_10")
            };
            var accuracyContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Text = "Accuracy :",
                        TextColor = GetResource<Color>("color_657584"),
                        Style = GetResource<Style>("montserrat_light_9_10")
                    },
                    lblAccuracy
                }
            };
            Grid.SetRow(accuracyContainer, 0);
            Grid.SetColumn(accuracyContainer, 0);

            lblPercentage = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetResource<Color>("color_112327"),
                Style = GetResource<Style>("montserrat_medium_9_10")
            };
            var percentageContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        VerticalOptions = LayoutOptions.Start,
                        Text = "Percentage :",
                        TextColor = GetResource<Color>("color_657584"),
                        Style = GetResource<Style>("montserrat_light_9_10")
                    },
                    lblPercentage
                }
            };
            Grid.SetRow(percentageContainer, 0);
            Grid.SetColumn(percentageContainer, 1);

            var emptyContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0
            };
            Grid.SetRow(emptyContainer, 0);
            Grid.SetColumn(emptyContainer, 2);

            var accuracyGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children = { accuracyContainer, percentageContainer, emptyContainer }
            };
            var accuracySection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children = { accuracyGrid }
            };

            // Positive and negative marks
            lblpositiveValue = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_13_14"),
                TextColor = GetResource<Color>("theme_primary")
            };
            lblpositiveValue.SetBinding(Label.TextProperty, "positive_marks");
            var positiveContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                Children =
                {
                    lblpositiveValue,
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Text = " + ve Marks",
                        TextColor = GetResource<Color>("color_657584"),
                        Style = GetResource<Style>("montserrat_light_9_10")
                    }
                }
            };
            Grid.SetRow(positiveContainer, 0);
            Grid.SetColumn(positiveContainer, 0);

            lblnegativeValue = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetResource<Style>("montserrat_regular_14_15"),
                TextColor = GetResource<Color>("color_f86173")
            };
            lblnegativeValue.SetBinding(Label.TextProperty, "negativeMarks");
            var negativeContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    lblnegativeValue,
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Text = "  - ve Marks",
                        TextColor = GetResource<Color>("color_657584"),
                        Style = GetResource<Style>("montserrat_light_9_10")
                    }
                }
            };
            Grid.SetRow(negativeContainer, 0);
            Grid.SetColumn(negativeContainer, 1);

            var marksGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children = { positiveContainer, negativeContainer }
            };
            var marksSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    marksGrid,
                    new BoxView
                    {
                        HeightRequest = 1,
                        HorizontalOptions = LayoutOptions.Fill,
                        Margin = new Thickness(5),
                        BackgroundColor = GetResource<Color>("color_EAEAEA")
                    }
                }
            };

            // Correct, incorrect and unattempted counts
            lblCorrectCount = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = GetResource<Style>("montserrat_regular_8_9"),
                TextColor = GetResource<Color>("color_25aa75")
            };
            var correctBox = new CustomStackLayout
            {
                StrokeColor = GetResource<Color>("color_25aa75"),
                WidthRequest = 85,
                Padding = new Thickness(0, 8, 0, 8),
                Stroke = PlatformValue(3d, 1d),
                Children = { lblCorrectCount }
            };
            correctBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

            lblIncorrectCount = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = GetResource<Style>("montserrat_regular_8_9"),
                TextColor = GetResource<Color>("color_f86173")
            };
            var incorrectBox = new CustomStackLayout
            {
                StrokeColor = GetResource<Color>("color_f86173"),
                WidthRequest = 105,
                Padding = new Thickness(0, 8, 0, 8),
                Stroke = PlatformValue(3d, 1d),
                Children = { lblIncorrectCount }
            };
            incorrectBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

            lblunattempetd = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = GetResource<Style>("montserrat_regular_8_9"),
                TextColor = GetResource<Color>("color_C4C4C4")
            };
            var unattemptedBox = new CustomStackLayout
            {
                StrokeColor = GetResource<Color>("color_C4C4C4"),
                WidthRequest = 140,
                Padding = new Thickness(0, 8, 0, 8),
                Stroke = PlatformValue(3d, 1d),
                Children = { lblunattempetd }
            };
            unattemptedBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

            var countsSection = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 5,
                        Children = { correctBox, incorrectBox, unattemptedBox }
                    }
                }
            };

            var detailsContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(8),
                BackgroundColor = Color.White,
                Children = { timeSection, accuracySection, marksSection, countsSection }
            };
            Grid.SetRow(detailsContainer, 0);
            Grid.SetColumn(detailsContainer, 1);

            Grid.SetRow(marksContainer, 0);
            Grid.SetColumn(marksContainer, 0);

            gridSecond = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = Color.White,
                IsVisible = false,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { marksContainer, detailsContainer }
            };

            // Subject-wise results
            subjectDatasListview = new ListView
            {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            subjectDatasListview.ItemSelected += subjectDatasListview_ItemSelected;

            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = GetResource<Color>("color_f2f4f5"),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 0,
                Children = { stkFirst, gridSecond, subjectDatasListview }
            };
        }
    }
}
