/*
 * Builds, in code, one list cell for an exam entry and hosts it in a XAML-backed content view.
 * LoadDataTemplate creates a ViewCell with its own name scope and a root stack that holds two
 * cards. One card shows a finished exam's marks and percentage, the other an upcoming exam's date,
 * times and status badges. Each card's visibility is bound to its own flag on the item. Every
 * style and colour is looked up through FindResource, which checks parentValues and then the
 * application resources. PlatformValue picks the Android or iOS size or spacing, and small factory
 * helpers build the repeated labels, icons, grid cells and badges.
 */
using Velvetec.CustomControls;
using Velvetec.Validators;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Velvetec.Helpers;
using Velvetec.Interface;
using Velvetec.ViewModels;
using Velvetec.Models;
using Velvetec.Services.RestService;
using Plugin.Geolocator;
using Velvetec.Models.PowerSchoolModels;
using Velvetec.Services;
using Velvetec.Views;
using Velvetec.Models.Additional;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace Velvetec.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPOnlineExamView : ContentView
    {
        /// <summary>
        /// Creates the view; the partial class pattern means InitializeComponent builds the content
        /// declared in the paired XAML before anything else touches it.
        /// </summary>
        public SPOnlineExamView()
        {
            InitializeComponent();
        }

        private sealed partial class ExamItemTemplate
        {
            /// <summary>
            /// Returns the ViewCell typed as object. Every binding inside it resolves against the
            /// cell's binding context, so the item must expose the property names used below, such
            /// as course, examDate, startTime, endTime, get_marks, totalMarks and persent, plus the
            /// visibility flags.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // The name scope is attached to the cell before any element is registered, so
                // names such as resultTime resolve inside this cell and do not clash with the same
                // names in sibling cells.
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);
                var scope = (Xamarin.Forms.Internals.INameScope)nameScope;

                // Holds both the completed card and the pending card. Which one shows depends only
                // on the two bound flags, because the template itself does not make them
                // exclusive.
                var rootLayout = new StackLayout();

                // Completed exam
                var completedLayout = new CustomStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(16, 11, 16, 11),
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.White,
                    ClassId = "TakeAttendanceBottomLayout"
                };
                // Shown only while the item's IsExamCompleted is true.
                completedLayout.SetBinding(VisualElement.IsVisibleProperty, "IsExamCompleted");

                // Bottom margin is 0 on Android and 8 on iOS. On any other platform PlatformValue
                // yields default(Thickness), which is also zero.
                var completedGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    Padding = new Thickness(0),
                    Margin = PlatformValue(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 8))
                };
                // One auto row and two columns. Column 0 sizes to the bullet image, and the star
                // column 1 takes all remaining width for the details.
                completedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                completedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                completedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // The bullet is 10 units square on Android and 8 on iOS. The 5-unit top and left
                // margin nudges it down beside the first text line.
                var pointImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = "ic_point_new.png",
                    HeightRequest = PlatformValue(10d, 8d),
                    WidthRequest = PlatformValue(10d, 8d)
                };
                Grid.SetRow(pointImage, 0);
                Grid.SetColumn(pointImage, 0);
                completedGrid.Children.Add(pointImage);

                // Placed in column 1 of completedGrid; the attached row and column take effect
                // once it is added to the grid below.
                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(15, 0, 0, 0)
                };
                Grid.SetColumn(detailsLayout, 1);
                Grid.SetRow(detailsLayout, 0);

                var detailsColumn = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };

                // Course name heading the completed card, bound to the item's course text.
                var courseLabel = CreateLabel("montserrat_regular_13_14", "color_1f2327");
                courseLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                courseLabel.VerticalOptions = LayoutOptions.Start;
                courseLabel.SetBinding(Label.TextProperty, "course");
                detailsColumn.Children.Add(courseLabel);

                var dateTimeLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };

                // The calendar glyph is drawn from an SVG path rather than an image file. It is 16
                // units on Android and 13 on iOS, the same sizes as the clock glyph that follows.
                var calendarIcon = CreateIcon(SVGPaths.ic_calendar, LayoutOptions.Center);
                calendarIcon.HeightRequest = PlatformValue(16d, 13d);
                calendarIcon.WidthRequest = PlatformValue(16d, 13d);
                dateTimeLayout.Children.Add(calendarIcon);

                // Despite its variable name, this label shows the bound examDate.
                var resultBatchName = CreateLabel("montserrat_light_12_13", "color_494949");
                resultBatchName.HorizontalOptions = LayoutOptions.Start;
                resultBatchName.VerticalOptions = LayoutOptions.Center;
                resultBatchName.SetBinding(Label.TextProperty, "examDate");
                scope.RegisterName("resultBatchName", resultBatchName);
                dateTimeLayout.Children.Add(resultBatchName);

                // Wraps the clock glyph in a fixed-size stack, so the CenterAndExpand icon is
                // sized by this box. The 5-unit left margin separates it from the date text.
                var timeIconLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    HeightRequest = PlatformValue(16d, 13d),
                    WidthRequest = PlatformValue(16d, 13d)
                };
                timeIconLayout.Children.Add(CreateIcon(SVGPaths.ic_time, LayoutOptions.CenterAndExpand));
                dateTimeLayout.Children.Add(timeIconLayout);

                // Start time of the completed exam.
                var resultTime = CreateLabel("montserrat_regular_12_13", "color_1f2327");
                resultTime.SetBinding(Label.TextProperty, "startTime");
                scope.RegisterName("resultTime", resultTime);
                dateTimeLayout.Children.Add(resultTime);
                detailsColumn.Children.Add(dateTimeLayout);

                // Horizontal row of the results area: the marks column, a thin separator, then the
                // percentage or absent column.
                var resultLayout = new CustomStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    ClassId = "AttendanceChildLayout",
                    Orientation = StackOrientation.Horizontal
                };

                // Zero spacing keeps the marks figure and its caption tight. The 8-unit top
                // padding above and the 8-unit bottom margin below give the vertical breathing
                // room instead.
                var marksLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };

                var marksValueLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0, 8, 0, 0)
                };

                // Obtained marks in green, followed by a grey slash and the total in the theme
                // colour. For get_marks 45 and totalMarks 50 the row reads 45/50 with three
                // separate colours.
                var obtainedMarks = CreateLabel("montserrat_regular_13_14", "color_2ecc71");
                obtainedMarks.SetBinding(Label.TextProperty, "get_marks");
                obtainedMarks.HorizontalOptions = LayoutOptions.Center;
                scope.RegisterName("obtainedMarks", obtainedMarks);
                marksValueLayout.Children.Add(obtainedMarks);

                // The slash is static text; only the numbers on either side are bound.
                var oblic = CreateLabel("montserrat_regular_13_14", "color_cbcbcb");
                oblic.Text = "/";
                oblic.HorizontalOptions = LayoutOptions.Center;
                scope.RegisterName("oblic", oblic);
                marksValueLayout.Children.Add(oblic);

                var totalMarks = CreateLabel("montserrat_regular_13_14", "theme_primary");
                totalMarks.SetBinding(Label.TextProperty, "totalMarks");
                totalMarks.HorizontalOptions = LayoutOptions.Center;
                scope.RegisterName("totalMarks", totalMarks);
                marksValueLayout.Children.Add(totalMarks);
                marksLayout.Children.Add(marksValueLayout);

                // Static caption under the marks figure.
                var marksCaption = CreateLabel("montserrat_regular_13_14", "color_494949");
                marksCaption.Text = "Marks";
                marksCaption.HorizontalOptions = LayoutOptions.Center;
                marksCaption.VerticalOptions = LayoutOptions.Center;
                marksCaption.Margin = new Thickness(0, 0, 0, 8);
                marksLayout.Children.Add(marksCaption);
                resultLayout.Children.Add(marksLayout);

                // A 1 by 1 request inside a horizontal stack renders as a 1-unit-wide vertical
                // rule. Its 10-unit top and bottom margins keep it shorter than the row.
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    WidthRequest = 1,
                    Margin = new Thickness(0, 10, 0, 10),
                    BackgroundColor = (Color)FindResource("color_c7c7c7")
                };
                resultLayout.Children.Add(separator);

                // Holds either the percentage pair or the Absent label, as chosen by the bound
                // flags.
                var percentageLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };

                // The percentage value and its caption share the IsPercentLayout flag, so they
                // appear and disappear together.
                var obtainedPercentage = CreateLabel("montserrat_regular_13_14", "theme_primary");
                obtainedPercentage.SetBinding(Label.TextProperty, "persent");
                obtainedPercentage.SetBinding(VisualElement.IsVisibleProperty, "IsPercentLayout");
                obtainedPercentage.HorizontalOptions = LayoutOptions.Center;
                obtainedPercentage.VerticalOptions = LayoutOptions.Center;
                obtainedPercentage.Margin = new Thickness(0, 8, 0, 0);
                scope.RegisterName("obtainedPercentage", obtainedPercentage);
                percentageLayout.Children.Add(obtainedPercentage);

                var result = CreateLabel("montserrat_regular_13_14", "color_494949");
                result.Text = "Percentage";
                result.SetBinding(VisualElement.IsVisibleProperty, "IsPercentLayout");
                result.HorizontalOptions = LayoutOptions.Center;
                result.VerticalOptions = LayoutOptions.Center;
                result.Margin = new Thickness(0, 0, 0, 8);
                scope.RegisterName("result", result);
                percentageLayout.Children.Add(result);

                // Built inline rather than through CreateLabel because its colour is a fixed red,
                // not a resource key.
                var studentAbsent = new Label
                {
                    Text = "Absent",
                    Style = (Style)FindResource("montserrat_regular_13_14"),
                    TextColor = Color.Red,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Visibility follows IsStudentAbsent independently of IsPercentLayout, so the item
                // decides whether the percentage, the absent notice, both or neither show.
                studentAbsent.SetBinding(VisualElement.IsVisibleProperty, "IsStudentAbsent");
                scope.RegisterName("StudentAbsent", studentAbsent);
                percentageLayout.Children.Add(studentAbsent);
                resultLayout.Children.Add(percentageLayout);

                // Assembly runs from the inside out: the results row joins the details column,
                // which joins the horizontal details stack, then the grid, the card and finally
                // the root.
                detailsColumn.Children.Add(resultLayout);
                detailsLayout.Children.Add(detailsColumn);
                completedGrid.Children.Add(detailsLayout);
                completedLayout.Children.Add(completedGrid);
                rootLayout.Children.Add(completedLayout);

                // Exam not completed yet
                var pendingLayout = new CustomStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Padding = PlatformValue(new Thickness(0, 1, 1, 1), new Thickness(0, 1, 1, 10)),
                    Margin = PlatformValue(new Thickness(0, 0, 0, 8), new Thickness(0, 0, 0, 8))
                };
                // Shown only while the item's IsExamNotCompleted is true.
                pendingLayout.SetBinding(VisualElement.IsVisibleProperty, "IsExamNotCompleted");

                // Stacks the subject line above the schedule grid.
                var pendingColumn = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical
                };

                // The 8-unit padding on the left, top and right insets the bullet and subject from
                // the card edge.
                var subjectLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(8, 8, 8, 0),
                    Orientation = StackOrientation.Horizontal
                };

                // Green dot, 8 units on Android and 7 on iOS. It sits in a StackLayout, so the
                // Grid row and column set below do not position it; list order does.
                var greenImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = "ic_green.png",
                    HeightRequest = PlatformValue(8d, 7d),
                    WidthRequest = PlatformValue(8d, 7d)
                };
                Grid.SetRow(greenImage, 0);
                Grid.SetColumn(greenImage, 0);
                subjectLayout.Children.Add(greenImage);

                // Subject name of the pending exam, bound to the same course property as the
                // completed card's heading.
                var lblExaminationSubjectName = CreateLabel("montserrat_regular_12_13", "color_1f2327");
                lblExaminationSubjectName.HorizontalOptions = LayoutOptions.Start;
                lblExaminationSubjectName.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblExaminationSubjectName.SetBinding(Label.TextProperty, "course");
                scope.RegisterName("lblExaminationSubjectName", lblExaminationSubjectName);
                subjectLayout.Children.Add(lblExaminationSubjectName);
                pendingColumn.Children.Add(subjectLayout);

                // The 29-unit left margin lines the schedule up under the subject text, past the
                // dot and padding above.
                var scheduleGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Margin = new Thickness(29, 0, 8, 0)
                };
                scheduleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                scheduleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The star weights total 2.0, so after spacing column 0 gets 40%, column 1 gets
                // 50% and column 2 gets 10% of the width. With 300 units to share that gives 120,
                // 150 and 30.
                scheduleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
                scheduleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                scheduleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.20, GridUnitType.Star) });

                // Row 0, column 0 holds the calendar glyph and the exam date.
                var dateLayout = CreateGridRow(0, 0);
                var dateIcon = CreateIcon(SVGPaths.ic_calendar, LayoutOptions.Center);
                dateIcon.HeightRequest = PlatformValue(16d, 13d);
                dateIcon.WidthRequest = PlatformValue(16d, 13d);
                dateLayout.Children.Add(dateIcon);

                var lblExaminationDate = CreateLabel("montserrat_regular_12_13", "color_494949");
                lblExaminationDate.HorizontalOptions = LayoutOptions.Start;
                lblExaminationDate.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblExaminationDate.SetBinding(Label.TextProperty, "examDate");
                scope.RegisterName("lblExaminationDate", lblExaminationDate);
                dateLayout.Children.Add(lblExaminationDate);
                scheduleGrid.Children.Add(dateLayout);

                // Row 0, column 1 stacks all three status badges. Each badge has its own
                // visibility flag, so this cell shows whichever of them the item turns on.
                var statusLayout = CreateGridRow(0, 1);
                // The corner radii differ: 11 for Started and Drafted, 12 for Published.
                statusLayout.Children.Add(CreateStatusBadge("Started", 11f, "color_18bd5e", "IsStartedVisible"));
                statusLayout.Children.Add(CreateStatusBadge("Published", 12f, "theme_primary", "IsPublishedVisible"));
                statusLayout.Children.Add(CreateStatusBadge("Drafted", 11f, "color_ff9e40", "IsDraftedVisible"));
                scheduleGrid.Children.Add(statusLayout);

                // Row 1, column 0 holds the start time with a clock glyph.
                var startLayout = CreateGridRow(1, 0);
                var startIcon = CreateIcon(SVGPaths.ic_time, LayoutOptions.Center);
                startIcon.HeightRequest = PlatformValue(16d, 13d);
                startIcon.WidthRequest = PlatformValue(16d, 13d);
                startLayout.Children.Add(startIcon);

                var startTimeLabel = CreateLabel("montserrat_regular_12_13", "color_1f2327");
                startTimeLabel.HorizontalOptions = LayoutOptions.Start;
                startTimeLabel.VerticalOptions = LayoutOptions.Center;
                startTimeLabel.SetBinding(Label.TextProperty, "startTime");
                startLayout.Children.Add(startTimeLabel);
                scheduleGrid.Children.Add(startLayout);

                // Row 1, column 1 holds the end time, placed under the badges and also marked with
                // the clock glyph.
                var endLayout = CreateGridRow(1, 1);
                var endIcon = CreateIcon(SVGPaths.ic_time, LayoutOptions.Center);
                endIcon.HeightRequest = PlatformValue(16d, 13d);
                endIcon.WidthRequest = PlatformValue(16d, 13d);
                endLayout.Children.Add(endIcon);

                var endTimeLabel = CreateLabel("montserrat_regular_12_13", "color_1f2327");
                endTimeLabel.HorizontalOptions = LayoutOptions.Start;
                endTimeLabel.VerticalOptions = LayoutOptions.Center;
                endTimeLabel.SetBinding(Label.TextProperty, "endTime");
                endLayout.Children.Add(endTimeLabel);
                scheduleGrid.Children.Add(endLayout);

                // The grid has to be filled before it joins the column. Its children were
                // positioned only through attached properties, which Grid reads when it lays them
                // out.
                pendingColumn.Children.Add(scheduleGrid);
                pendingLayout.Children.Add(pendingColumn);
                rootLayout.Children.Add(pendingLayout);

                // The cell's view is the root stack with both cards, and the caller receives the
                // cell as a plain object.
                cell.View = rootLayout;
                return cell;
            }

            /// <summary>
            /// Chooses between two values by Device.RuntimePlatform, for example PlatformValue(16d,
            /// 13d) gives 16 on Android and 13 on iOS.
            /// </summary>
            private static T PlatformValue<T>(T android, T ios)
            {
                if (Device.RuntimePlatform == Device.Android)
                    return android;
                if (Device.RuntimePlatform == Device.iOS)
                    return ios;
                // On any other platform the result is default(T): 0 for sizes and a zero Thickness
                // for margins and padding.
                return default(T);
            }

            /// <summary>
            /// Looks up a style or colour by key in the resources of each VisualElement in
            /// parentValues, in order, and returns the first match. Non-visual entries and elements
            /// without resources are skipped.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        var element = parent as VisualElement;
                        object value;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                    }
                }
                // Used only when no parent element holds the key, falling back to the
                // application-wide dictionary.
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Every label made here takes both its Style and its TextColor from resource keys.
            /// Callers then set layout, text and bindings on the returned label.
            /// </summary>
            private Label CreateLabel(string styleKey, string colorKey)
            {
                return new Label
                {
                    Style = (Style)FindResource(styleKey),
                    TextColor = (Color)FindResource(colorKey)
                };
            }

            /// <summary>
            /// Uses a rating view as a static vector icon. It is disabled and touch input is
            /// switched off, so it only draws and never changes value.
            /// </summary>
            private SkiaRate.RatingView CreateIcon(string path, LayoutOptions verticalOptions)
            {
                var icon = new SkiaRate.RatingView
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = verticalOptions,
                    ColorOn = (Color)FindResource("theme_primary"),
                    InputTransparent = false,
                    IsEnabled = false,
                    StrokeWidth = 1f
                };
                // One item with a value of 1 sets that single item fully on, so the path is drawn
                // once in the ColorOn theme colour.
                icon.SetValue(SkiaRate.RatingView.CountProperty, 1);
                icon.SetValue(SkiaRate.RatingView.ValueProperty, 1d);
                icon.SetValue(SkiaSharp.Views.Forms.SKCanvasView.EnableTouchEventsProperty, false);
                // The path argument gives the shape that is drawn; callers pass entries from
                // SVGPaths such as ic_calendar or ic_time.
                icon.SetValue(SkiaRate.RatingView.PathProperty, path);
                return icon;
            }

            /// <summary>
            /// Returns an empty horizontal stack already tagged with its grid cell. The row and
            /// column have no effect until the caller adds it to a Grid.
            /// </summary>
            private static StackLayout CreateGridRow(int row, int column)
            {
                var layout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal
                };
                Grid.SetRow(layout, row);
                Grid.SetColumn(layout, column);
                return layout;
            }

            /// <summary>
            /// Builds a rounded, shadowless coloured pill with white centred text. Its visibility
            /// is bound to the given property path on the item.
            /// </summary>
            private Frame CreateStatusBadge(string text, float cornerRadius, string colorKey, string visibilityPath)
            {
                var badge = new Frame
                {
                    HasShadow = false,
                    CornerRadius = cornerRadius,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(8, 2, 8, 2),
                    BackgroundColor = (Color)FindResource(colorKey)
                };
                // The binding path is supplied by the caller, so each badge can follow a different
                // flag such as IsStartedVisible or IsDraftedVisible.
                badge.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

                // White text on the resource-coloured background, styled with
                // montserrat_regular_11_12. The 8-unit left and right padding of the frame sets
                // the pill's width around the word.
                badge.Content = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    Text = text,
                    Style = (Style)FindResource("montserrat_regular_11_12")
                };
                return badge;
            }
        }
    }
}
