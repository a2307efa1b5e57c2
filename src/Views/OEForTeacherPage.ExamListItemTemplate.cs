/*
 * Builds, in code, the ViewCell for each row of the teacher's exam list. The row has a header
 * (status dot, bound exam title, Cancel badge), a details grid (dates, times, status badges,
 * arrow) and a paper-name line. LoadDataTemplate assembles the tree from small factory helpers.
 * Most text and visibility comes from bindings to the row's binding context, so one tree shape
 * serves every item. Styles and colours are looked up in the page's resources first and then in
 * the application's, and sizes pick Android or iOS values through ByPlatform.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Plugin.Connectivity;
using SkiaRate;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    public partial class OEForTeacherPage : ContentPage
    {
        private sealed partial class ExamListItemTemplate
        {
            /// <summary>
            /// The owning page, used for every resource lookup and as the target of the Cancel tap
            /// handler. It must be set before LoadDataTemplate runs, or the first FindResource call
            /// dereferences null.
            /// </summary>
            internal OEForTeacherPage root;

            /// <summary>The template, list, root layout and page the rows belong to.</summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a fresh ViewCell with its own controls, gesture recognizer and name
            /// scope, so no view is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // The scope is attached to this cell alone, so every row can register the same
                // four label names without clashing with other rows.
                INameScope names = new NameScope();
                NameScope.SetNameScope(cell, names);

                var statusImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = "ic_green.png",
                    HeightRequest = ByPlatform(8d, 7d),
                    WidthRequest = ByPlatform(8d, 7d)
                };

                var subjectLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = FindResource<Style>("montserrat_regular_12_13"),
                    TextColor = FindResource<Color>("color_1f2327")
                };
                subjectLabel.SetBinding(Label.TextProperty, "ExamTitle");
                names.RegisterName("lblExaminationSubjectName", subjectLabel);

                var cancelTap = new TapGestureRecognizer();
                // The tap is routed to a handler on the page, so every row's Cancel badge reports
                // to the same method.
                cancelTap.Tapped += root.CancelExam_Tapped;

                var cancelFrame = new Frame
                {
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(8, 2),
                    BackgroundColor = FindResource<Color>("color_f44336"),
                    HeightRequest = ByPlatform(22d, 26d),
                    WidthRequest = ByPlatform(60d, 50d),
                    Content = CreateBadgeLabel("Cancel")
                };
                // Binding ClassId to ItemIndex puts the row's index on the tapped frame itself,
                // alongside its binding context.
                cancelFrame.SetBinding(Element.ClassIdProperty, "ItemIndex");
                // The badge appears only for rows whose IsCancelExamVisible is true.
                cancelFrame.SetBinding(VisualElement.IsVisibleProperty, "IsCancelExamVisible");
                cancelFrame.GestureRecognizers.Add(cancelTap);

                // The star column takes whatever width the auto-sized Cancel column leaves.
                // Widening the badge therefore narrows the title rather than pushing the badge off
                // the row.
                var titleGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                titleGrid.Children.Add(subjectLabel, 0, 0);
                titleGrid.Children.Add(cancelFrame, 1, 0);

                var header = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(8, 8, 8, 0),
                    Orientation = StackOrientation.Horizontal,
                    Children = { statusImage, titleGrid }
                };

                var examDateLabel = CreateInfoLabel("examDate", "color_494949", LayoutOptions.CenterAndExpand);
                names.RegisterName("lblExaminationDate", examDateLabel);

                var examEndDateLabel = CreateInfoLabel("exam_end_date", "color_494949", LayoutOptions.CenterAndExpand);
                names.RegisterName("lblExaminationEndDate", examEndDateLabel);

                var endDateRow = CreateInfoRow(CreateIcon(SVGPaths.ic_calendar, LayoutOptions.Start, 16d, 13d), examEndDateLabel);
                // Visibility here is a fixed value, not a binding, so the end-date row stays
                // hidden for every item unless something sets IsVisible on this row later.
                endDateRow.IsVisible = false;

                // Each badge binds its own visibility flag. If more than one flag is true, the
                // badges sit side by side in this horizontal stack.
                var statusRow = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        CreateStatusFrame("IsStartedVisible", "color_18bd5e", 11f, "Started"),
                        CreateStatusFrame("IsPublishedVisible", "theme_primary", 12f, "Published"),
                        CreateStatusFrame("IsDraftedVisible", "color_ff9e40", 11f, "Drafted")
                    }
                };

                var arrow = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Children = { CreateIcon(SVGPaths.ic_next, LayoutOptions.End, 12d, 12d) }
                };
                // The arrow shows only when IsArrowVisible is true, leaving its column empty
                // otherwise.
                arrow.SetBinding(VisualElement.IsVisibleProperty, "IsArrowVisible");

                // The columns split the width left after the 29 and 8 unit margins in a 0.8 : 1 :
                // 0.2 ratio. For 337 units that leaves 300, giving 120, 150 and 30.
                var detailsGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    Margin = new Thickness(29, 0, 8, 0),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.20, GridUnitType.Star) }
                    }
                };
                // Row 0 holds the exam date, the status badges and the arrow. Row 1 holds the
                // hidden end date, so that auto-height row collapses. Row 2 holds the start and
                // end times.
                detailsGrid.Children.Add(CreateInfoRow(CreateIcon(SVGPaths.ic_calendar, LayoutOptions.Start, 16d, 13d), examDateLabel), 0, 0);
                detailsGrid.Children.Add(endDateRow, 0, 1);
                detailsGrid.Children.Add(statusRow, 1, 0);
                // The start and end time labels are not registered in the name scope, so they can
                // be reached only through their bindings.
                detailsGrid.Children.Add(CreateInfoRow(CreateIcon(SVGPaths.ic_time, LayoutOptions.Start, 16d, 13d), CreateInfoLabel("startTime", "color_1f2327", LayoutOptions.Center)), 0, 2);
                detailsGrid.Children.Add(CreateInfoRow(CreateIcon(SVGPaths.ic_time, LayoutOptions.Start, 16d, 13d), CreateInfoLabel("endTime", "color_1f2327", LayoutOptions.Center)), 1, 2);
                detailsGrid.Children.Add(arrow, 2, 0);

                var paperNameLabel = CreateInfoLabel("paper_name", "color_1f2327", LayoutOptions.CenterAndExpand);
                paperNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsPaperNameVisible");
                // The 29-unit left inset matches the details grid, so the paper name lines up
                // under the dates rather than under the status dot.
                paperNameLabel.Margin = new Thickness(29, 0, 0, 8);
                names.RegisterName("lblPaperName", paperNameLabel);

                var content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Children = { header, detailsGrid, paperNameLabel }
                };

                // Padding is 0,1,1,1 on Android and 0,1,1,10 on iOS. The margin leaves an 8-unit
                // gap below each row on both platforms, and both fall back to zero thickness
                // elsewhere.
                cell.View = new CustomStackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Padding = ByPlatform(new Thickness(0, 1, 1, 1), new Thickness(0, 1, 1, 10)),
                    Margin = ByPlatform(new Thickness(0, 0, 0, 8), new Thickness(0, 0, 0, 8)),
                    Children = { content }
                };

                return cell;
            }

            /// <summary>
            /// White, centred text filling its frame, shared by the Cancel badge and all three
            /// status badges so they share one font style.
            /// </summary>
            private Label CreateBadgeLabel(string text)
            {
                return new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    Text = text,
                    Style = FindResource<Style>("montserrat_regular_11_12")
                };
            }

            /// <summary>
            /// Builds one coloured status pill. Its text is fixed, and only its visibility follows
            /// the row's data through the given binding path.
            /// </summary>
            private Frame CreateStatusFrame(string visibilityPath, string colorKey, float cornerRadius, string text)
            {
                var frame = new Frame
                {
                    HasShadow = false,
                    CornerRadius = cornerRadius,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(8, 2),
                    BackgroundColor = FindResource<Color>(colorKey),
                    Content = CreateBadgeLabel(text)
                };
                frame.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                return frame;
            }

            /// <summary>
            /// Draws an SVG path as a one-item rating view set to its full value of 1, so the
            /// single shape is filled with the theme colour. Touch events and IsEnabled are
            /// switched off, so the icon only displays.
            /// </summary>
            private RatingView CreateIcon(string path, LayoutOptions horizontalOptions, double androidSize, double iosSize)
            {
                var icon = new RatingView
                {
                    HorizontalOptions = horizontalOptions,
                    VerticalOptions = LayoutOptions.Center,
                    ColorOn = FindResource<Color>("theme_primary"),
                    EnableTouchEvents = false,
                    InputTransparent = false,
                    IsEnabled = false,
                    StrokeWidth = 1f,
                    HeightRequest = ByPlatform(androidSize, iosSize),
                    WidthRequest = ByPlatform(androidSize, iosSize)
                };
                icon.SetValue(RatingView.CountProperty, 1);
                icon.SetValue(RatingView.ValueProperty, 1d);
                icon.SetValue(RatingView.PathProperty, path);
                return icon;
            }

            /// <summary>
            /// Creates a label whose text comes from the given binding path. Style and colour are
            /// resolved once, when the label is built.
            /// </summary>
            private Label CreateInfoLabel(string bindingPath, string colorKey, LayoutOptions verticalOptions)
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = verticalOptions,
                    Style = FindResource<Style>("montserrat_regular_12_13"),
                    TextColor = FindResource<Color>(colorKey)
                };
                label.SetBinding(Label.TextProperty, bindingPath);
                return label;
            }

            /// <summary>
            /// Pairs an icon with a label horizontally; used for the date and time entries in the
            /// details grid.
            /// </summary>
            private static StackLayout CreateInfoRow(View icon, View label)
            {
                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children = { icon, label }
                };
            }

            /// <summary>
            /// The page's dictionary wins over the application's. A key missing from both makes the
            /// application indexer throw, and a value of the wrong type fails at the cast. For
            /// example, a colour key holding a Style throws InvalidCastException.
            /// </summary>
            private T FindResource<T>(string key)
            {
                object value;
                if (root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return (T)value;
                return (T)Application.Current.Resources[key];
            }

            /// <summary>
            /// The choice is made by comparing the runtime platform string. Any platform other than
            /// Android or iOS gets default(T), which is 0 for sizes and a zero Thickness for
            /// spacing.
            /// </summary>
            private static T ByPlatform<T>(T android, T ios)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return android;
                    case Device.iOS:
                        return ios;
                    default:
                        return default(T);
                }
            }
        }
    }
}
