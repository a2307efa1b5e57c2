/*
 * Builds, in code, the list cell for one exam in a student's exam list. The cell binds its labels
 * to properties of the item it displays. Two visibility bindings switch between a pending view
 * (subject, date and a start-to-end time range) and a graded view (marks out of total, then either
 * a percentage or an absent notice). Small helpers create the styled labels and the icon views,
 * look up style and colour resources, and choose sizes and spacing per platform.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using Velvetec.Helpers;
using Velvetec.Abstractions;
using System.IO;
using Velvetec.Entities;
using Xamarin.Forms.Internals;
using Velvetec.CustomControls;
using FFImageLoading.Forms;
using SkiaRate;

namespace Velvetec.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamListForStudentPage : ContentPage {
        /// <summary>
        /// Loads the XAML half of the page; any resources declared there land in the page's
        /// Resources, which FindResource checks before the application's.
        /// </summary>
        public ExamListForStudentPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Each call returns a new, independent cell, so the list can call it once per row. Every
        /// binding is by property name string against the cell's BindingContext; a name the item
        /// lacks simply leaves that view empty. The pending and graded halves read different names
        /// for the same facts (subjectName/subject_name, examDate/date), so an item must supply
        /// both sets.
        /// </summary>
        private ViewCell CreateExamItemCell() {
            // The status icon is 12 units square on Android and 10 on iOS; on any other platform
            // PlatformValue yields 0, so the icon takes no space.
            var stateIcon = new CachedImage {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 0),
                HeightRequest = PlatformValue(12d, 10d),
                WidthRequest = PlatformValue(12d, 10d)
            };
            stateIcon.SetBinding(CachedImage.SourceProperty, "StateIcon");

            // Exam not yet graded: subject, date and time range
            var lblExaminationSubjectName = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            lblExaminationSubjectName.HorizontalOptions = LayoutOptions.Start;
            lblExaminationSubjectName.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblExaminationSubjectName.SetBinding(Label.TextProperty, "subjectName");

            var lblExaminationDate = CreateLabel("montserrat_light_12_13", "color_494949");
            lblExaminationDate.HorizontalOptions = LayoutOptions.Start;
            lblExaminationDate.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblExaminationDate.SetBinding(Label.TextProperty, "examDate");

            // Calendar icon followed by the exam date, laid out on one row.
            var dateLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    CreateRatingIcon(SVGPaths.ic_calendar, LayoutOptions.Center),
                    lblExaminationDate
                }
            };

            var startTimeLabel = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            startTimeLabel.HorizontalOptions = LayoutOptions.Start;
            startTimeLabel.VerticalOptions = LayoutOptions.Start;
            startTimeLabel.SetBinding(Label.TextProperty, "startTime");

            var toLabel = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            toLabel.HorizontalOptions = LayoutOptions.Start;
            toLabel.VerticalOptions = LayoutOptions.Start;
            // The connecting word is fixed text, not bound, so a row reads e.g. "10:00 TO 12:00".
            toLabel.Text = "TO";

            var endTimeLabel = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            endTimeLabel.HorizontalOptions = LayoutOptions.Start;
            endTimeLabel.VerticalOptions = LayoutOptions.Start;
            endTimeLabel.SetBinding(Label.TextProperty, "endTime");

            var timeLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    CreateRatingIcon(SVGPaths.ic_time, LayoutOptions.Center),
                    startTimeLabel,
                    toLabel,
                    endTimeLabel
                }
            };

            var pendingLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Children = { lblExaminationSubjectName, dateLayout, timeLayout }
            };
            // Shown only while the item reports that its result is not declared; the graded half
            // uses its own flag, so the two flags together decide which half appears.
            pendingLayout.SetBinding(VisualElement.IsVisibleProperty, "IsResultNotDeclared");

            // Exam graded: subject, date, time and results
            var subjectLabel = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            subjectLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
            subjectLabel.VerticalOptions = LayoutOptions.Start;
            subjectLabel.SetBinding(Label.TextProperty, "subject_name");

            var exam = CreateLabel("montserrat_light_12_13", "color_494949");
            exam.HorizontalOptions = LayoutOptions.Start;
            exam.VerticalOptions = LayoutOptions.Center;
            exam.SetBinding(Label.TextProperty, "date");

            // Unlike the calendar icon, this clock icon uses CenterAndExpand and a 5-unit left
            // margin to set it apart from the date before it.
            var resultTimeIcon = CreateRatingIcon(SVGPaths.ic_time, LayoutOptions.CenterAndExpand);
            resultTimeIcon.Margin = new Thickness(5, 0, 0, 0);

            var resultTime = CreateLabel("montserrat_regular_13_14", "color_1f2327");
            // The graded view shows only the start time, with no end time.
            resultTime.SetBinding(Label.TextProperty, "startTime");

            var resultDateLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = {
                    CreateRatingIcon(SVGPaths.ic_calendar, LayoutOptions.Center),
                    exam,
                    resultTimeIcon,
                    resultTime
                }
            };

            var obtainedMarks = CreateLabel("montserrat_regular_13_14", "color_2ecc71");
            obtainedMarks.HorizontalOptions = LayoutOptions.Center;
            obtainedMarks.SetBinding(Label.TextProperty, "obtMarks");

            var oblic = CreateLabel("montserrat_regular_13_14", "color_cbcbcb");
            oblic.Text = "/";
            oblic.HorizontalOptions = LayoutOptions.Center;

            var totalMarks = CreateLabel("montserrat_regular_13_14", "theme_primary");
            totalMarks.HorizontalOptions = LayoutOptions.Center;
            totalMarks.SetBinding(Label.TextProperty, "examMarks");

            // Renders obtained and total marks side by side, e.g. obtMarks 45 and examMarks 50
            // give "45 / 50", in green, grey and theme colours.
            var marksValueLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 8, 0, 0),
                Children = { obtainedMarks, oblic, totalMarks }
            };

            var marksCaption = CreateLabel("montserrat_regular_13_14", "color_494949");
            marksCaption.Text = "Marks";
            marksCaption.HorizontalOptions = LayoutOptions.Center;
            marksCaption.VerticalOptions = LayoutOptions.Center;
            marksCaption.Margin = new Thickness(0, 0, 0, 8);

            var marksLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { marksValueLayout, marksCaption }
            };

            // A 1-unit-wide box that acts as the divider between the marks column and the
            // percentage column; its margins leave 10 units clear above and below.
            var separator = new BoxView {
                HeightRequest = 1,
                WidthRequest = 1,
                Margin = new Thickness(0, 10, 0, 10),
                BackgroundColor = FindResource<Color>("color_c7c7c7")
            };

            var obtainedPercentage = CreateLabel("montserrat_regular_13_14", "theme_primary");
            // The percentage value and its caption share IsShowPercentLayout, so they appear and
            // disappear together.
            obtainedPercentage.SetBinding(VisualElement.IsVisibleProperty, "IsShowPercentLayout");
            obtainedPercentage.SetBinding(Label.TextProperty, "persent");
            obtainedPercentage.HorizontalOptions = LayoutOptions.Center;
            obtainedPercentage.VerticalOptions = LayoutOptions.Center;
            obtainedPercentage.Margin = new Thickness(0, 8, 0, 0);

            var result = CreateLabel("montserrat_regular_13_14", "color_494949");
            result.SetBinding(VisualElement.IsVisibleProperty, "IsShowPercentLayout");
            result.Text = "Percentage";
            result.HorizontalOptions = LayoutOptions.Center;
            result.VerticalOptions = LayoutOptions.Center;
            result.Margin = new Thickness(0, 0, 0, 8);

            var absentLabel = CreateLabel("montserrat_regular_13_14", "color_e85e5e");
            // Absent has its own flag, separate from the percentage flag, so the item must keep
            // the two consistent or both can show at once.
            absentLabel.SetBinding(VisualElement.IsVisibleProperty, "IsStudentAbsent");
            absentLabel.Text = "Absent";
            absentLabel.HorizontalOptions = LayoutOptions.Center;
            absentLabel.HorizontalTextAlignment = TextAlignment.Center;
            absentLabel.VerticalOptions = LayoutOptions.Center;

            var percentageLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { obtainedPercentage, result, absentLabel }
            };

            // Marks column, divider and percentage or absent column sit in one horizontal row; the
            // ClassId string gives other code a name to find this layout by.
            var attendanceLayout = new CustomStackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ClassId = "AttendanceChildLayout",
                Orientation = StackOrientation.Horizontal,
                Children = { marksLayout, separator, percentageLayout }
            };

            var declaredLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { subjectLabel, resultDateLayout, attendanceLayout }
            };
            // If IsResultDeclared and IsResultNotDeclared are both true, both halves stack in
            // contentLayout; if both are false, only the status icon remains.
            declaredLayout.SetBinding(VisualElement.IsVisibleProperty, "IsResultDeclared");

            var contentLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { pendingLayout, declaredLayout }
            };

            // Column 0 is sized to its content, so it takes the status icon's width; the star
            // column 1 gives every remaining width to the content.
            var grid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            grid.Children.Add(stateIcon, 0, 0);
            grid.Children.Add(contentLayout, 1, 0);

            var innerLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(8),
                Orientation = StackOrientation.Horizontal,
                Children = { grid }
            };

            // The padding differs by platform: Android gets 1 unit on the top, right and bottom,
            // while iOS gets 10 units at the bottom. Both platforms use an 8-unit bottom margin to
            // space the cards. On other platforms both values are the default zero thickness.
            var rootLayout = new CustomStackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Vertical,
                Padding = PlatformValue(new Thickness(0, 1, 1, 1), new Thickness(0, 1, 1, 10)),
                Margin = PlatformValue(new Thickness(0, 0, 0, 8), new Thickness(0, 0, 0, 8)),
                Children = { innerLayout }
            };

            return new ViewCell { View = rootLayout };
        }

        /// <summary>
        /// Draws a single static icon from an SVG path by using a one-star RatingView that is
        /// always full (Count 1, Value 1). The icon is filled with the theme_primary colour. Touch
        /// events and IsEnabled are turned off, so tapping it cannot change the value. It is 16
        /// units square on Android and 13 on iOS.
        /// </summary>
        private RatingView CreateRatingIcon(string path, LayoutOptions verticalOptions) {
            return new RatingView {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = verticalOptions,
                Count = 1,
                Value = 1,
                ColorOn = FindResource<Color>("theme_primary"),
                EnableTouchEvents = false,
                InputTransparent = false,
                IsEnabled = false,
                StrokeWidth = 1,
                Path = path,
                HeightRequest = PlatformValue(16d, 13d),
                WidthRequest = PlatformValue(16d, 13d)
            };
        }

        /// <summary>
        /// Both keys go through FindResource, so a missing or wrongly typed resource fails here, at
        /// the moment the cell is built.
        /// </summary>
        private Label CreateLabel(string styleKey, string colorKey) {
            return new Label {
                Style = FindResource<Style>(styleKey),
                TextColor = FindResource<Color>(colorKey)
            };
        }

        /// <summary>
        /// Page resources win over application resources for the same key. If the page has no
        /// entry, the application dictionary's indexer is used directly, and it throws when the key
        /// is absent there too. A value of the wrong type makes the cast throw.
        /// </summary>
        private T FindResource<T>(string key) {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Checks Android first, then iOS. Any other runtime platform gets default(T): 0 for a
        /// double and a zero Thickness for a Thickness. For example, PlatformValue(16d, 13d) gives
        /// 13 on iOS.
        /// </summary>
        private static T PlatformValue<T>(T android, T ios) {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return ios;
            return default(T);
        }
    }
}
