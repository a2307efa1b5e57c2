/*
 * Builds in code the list cell for one row of a report: a white card that shows a name, a Solution
 * button and labelled figures for marks, time, accuracy, percentage, positive and negative marks,
 * and correct, incorrect and unattempted counts. Each value label is bound by property path to the
 * cell's binding context, so one template serves every item. Reports.LoadDataTemplate makes a
 * SubjectRowTemplate, sets root to the page, then calls its LoadDataTemplate, which returns a
 * ViewCell. root must be set first: the tap handler is the page's SolutionButton_Tapped, and
 * styles and colours come from FindResource, which checks the page's resources before the
 * application's. Each call builds a new view tree and name scope, so rows share no views.
 */
using Velvetec.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    public partial class Reports : ContentPage
    {
        /// <summary>The subject row template: each row is built by a SubjectRowTemplate whose root is this page.</summary>
        private object LoadDataTemplate() => new SubjectRowTemplate { root = this }.LoadDataTemplate();

        private sealed partial class SubjectRowTemplate
        {
            /// <summary>
            /// Page that owns the rows; it supplies the tap handler and the first place resources
            /// are looked up, and is read on every LoadDataTemplate call, so it must be assigned
            /// before that call.
            /// </summary>
            internal Reports root;

            /// <summary>
            /// Builds the views bottom-up, each leaf label before the stack or grid that holds it,
            /// then nests the five sections into one card and wraps it in a ViewCell; returned as
            /// object because that is what a template's loader returns.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // A scope made per call, so the names registered at the end belong to this one
                // cell and do not clash with the same names in other rows.
                INameScope nameScope = new NameScope();

                // Name text; FillAndExpand takes the header's spare width, which pushes the
                // Solution frame to the right end.
                var subNameForResult = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_13_14")
                };
                // The path is resolved against whatever item becomes the cell's binding context,
                // not against the page.
                subNameForResult.SetBinding(Label.TextProperty, "subjectName");

                // Fixed caption for the button; only its frame carries bindings and the tap
                // recognizer.
                var solutionLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.White,
                    Text = "Solution",
                    Style = (Style)FindResource("montserrat_regular_11_12")
                };

                var solutionTap = new TapGestureRecognizer();
                // The handler is a member of root, so a null root throws here, unlike
                // FindResource, which skips a null root.
                solutionTap.Tapped += root.SolutionButton_Tapped;

                // OnIdiom and OnPlatform convert to the value for the running device: an iOS phone
                // gets height 25 and width 80, an Android tablet 38 and 105; a platform not listed
                // falls back to the type's default, which is zero.
                var solutionFrame = new Frame
                {
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(10, 0, 10, 0),
                    Margin = new Thickness(0, 0, 0, 6),
                    BackgroundColor = (Color)FindResource("theme_primary"),
                    CornerRadius = new OnPlatform<float> { Android = 11f, iOS = 9f },
                    HeightRequest = new OnIdiom<double>
                    {
                        Phone = new OnPlatform<double> { iOS = 25, Android = 30 },
                        Tablet = new OnPlatform<double> { iOS = 30, Android = 38 }
                    },
                    WidthRequest = new OnIdiom<double>
                    {
                        Phone = new OnPlatform<double> { iOS = 80, Android = 90 },
                        Tablet = new OnPlatform<double> { iOS = 85, Android = 105 }
                    },
                    Content = solutionLabel
                };
                Grid.SetColumn(solutionFrame, 1);
                Grid.SetRow(solutionFrame, 0);
                // The tap sender is the frame the recognizer is attached to, so its ClassId, bound
                // to the item's index value, is what ties a tap back to its row.
                solutionFrame.SetBinding(Element.ClassIdProperty, "index");
                // Hides the whole button when the item's solution_flag is false; the bound value
                // must be a bool for this to take effect.
                solutionFrame.SetBinding(VisualElement.IsVisibleProperty, "solution_flag");
                // Added after the bindings, but order does not matter here: the recognizer fires
                // only once the cell is shown.
                solutionFrame.GestureRecognizers.Add(solutionTap);

                // Zero spacing and padding keep the name and the button edge to edge; their
                // positions come only from the name's expand option.
                var header = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children = { subNameForResult, solutionFrame }
                };

                // Value half of the "Total Marks" pair; the caption label beside it is fixed text.
                var totalMarksValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_11_12")
                };
                totalMarksValue.SetBinding(Label.TextProperty, "totalMarks");

                // Caption and value side by side; the caption is pinned to Start so it stays
                // top-aligned when the value wraps to more lines.
                var totalMarksStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label
                        {
                            VerticalOptions = LayoutOptions.Start,
                            Text = "Total Marks :",
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        },
                        totalMarksValue
                    }
                };

                // The FFImageLoading converter turns the file name string into an ImageSource; the
                // cast is needed because ConvertFromInvariantString returns object.
                var clockImage = new FFImageLoading.Forms.CachedImage
                {
                    Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("ic_clock.png"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = new OnPlatform<double> { Android = 20, iOS = 16 },
                    WidthRequest = new OnPlatform<double> { Android = 20, iOS = 16 }
                };

                // Time value shown to the right of the clock icon, with no text caption.
                var timeTakenValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_11_12")
                };
                timeTakenValue.SetBinding(Label.TextProperty, "time_taken");

                var timeTakenStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children = { clockImage, timeTakenValue }
                };

                // Uses the smaller 9/10 style, unlike the other value labels in this section.
                var avgTimeValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_9_10")
                };
                // avg_time_ques_sec is shown as given; no formatting or units are added here.
                avgTimeValue.SetBinding(Label.TextProperty, "avg_time_ques_sec");

                var avgTimeStack = new StackLayout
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
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        },
                        avgTimeValue
                    }
                };

                // One star-height row and three Auto columns, so each column is only as wide as
                // its stack; the columns are not shared out evenly across the card width.
                var timeGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // Children.Add(view, column, row): total marks in column 0, time taken in 1,
                // average time in 2, all in row 0.
                timeGrid.Children.Add(totalMarksStack, 0, 0);
                timeGrid.Children.Add(timeTakenStack, 1, 0);
                timeGrid.Children.Add(avgTimeStack, 2, 0);

                // Grid plus a one-unit rule; the rule's 5-unit margin insets it from both sides
                // and adds space above and below.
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
                            BackgroundColor = (Color)FindResource("color_EAEAEA")
                        }
                    }
                };

                // Marks for this row, bound to get_marks; the caption keeps its trailing space
                // because this stack has zero spacing.
                var subjectMarksValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_11_12")
                };
                subjectMarksValue.SetBinding(Label.TextProperty, "get_marks");

                var subjectMarksStack = new StackLayout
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
                            Text = "Subject Marks : ",
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        },
                        subjectMarksValue
                    }
                };

                // Accuracy value, shown exactly as the item supplies it.
                var accuracyValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_11_12")
                };
                accuracyValue.SetBinding(Label.TextProperty, "accuracy");

                // Zero spacing, like the other stacks in this section, so the colon in the caption
                // sits directly against the value.
                var accuracyStack = new StackLayout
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
                            Text = "Accuracy :",
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        },
                        accuracyValue
                    }
                };

                // Percentage value; the text is the bound value as is, with no percent sign added
                // here.
                var percentageValue = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    TextColor = (Color)FindResource("color_112327"),
                    Style = (Style)FindResource("montserrat_medium_11_12")
                };
                percentageValue.SetBinding(Label.TextProperty, "percentage");

                var percentageStack = new StackLayout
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
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        },
                        percentageValue
                    }
                };

                // Same three-Auto-column layout as the time grid, with margin and padding cleared
                // as well.
                var scoreGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // Subject marks, accuracy and percentage fill columns 0, 1 and 2 of the single
                // row.
                scoreGrid.Children.Add(subjectMarksStack, 0, 0);
                scoreGrid.Children.Add(accuracyStack, 1, 0);
                scoreGrid.Children.Add(percentageStack, 2, 0);

                // Only the grid; unlike the time and marks sections this one has no divider below
                // it.
                var scoreSection = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    Children = { scoreGrid }
                };

                // Number text in the theme colour; it comes before its caption within its stack.
                var positiveValue = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("montserrat_regular_13_14"),
                    TextColor = (Color)FindResource("theme_primary")
                };
                // The positive and negative values are both registered by name at the end, so code
                // that has the cell can reach them.
                positiveValue.SetBinding(Label.TextProperty, "positive_marks");

                // Value first, then the "+ ve Marks" caption, the reverse of the
                // caption-then-value order used above.
                var positiveStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        positiveValue,
                        new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Text = "+ ve Marks",
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        }
                    }
                };

                // Same layout as the positive value; only the colour resource and binding path
                // differ.
                var negativeValue = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("montserrat_regular_13_14"),
                    TextColor = (Color)FindResource("color_f86173")
                };
                negativeValue.SetBinding(Label.TextProperty, "negativeMarks");

                var negativeStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        negativeValue,
                        new Label
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Text = "- ve Marks",
                            TextColor = (Color)FindResource("color_657584"),
                            Style = (Style)FindResource("montserrat_light_9_10")
                        }
                    }
                };

                // Two Auto columns: positive marks in column 0, negative in column 1.
                var marksGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                marksGrid.Children.Add(positiveStack, 0, 0);
                marksGrid.Children.Add(negativeStack, 1, 0);

                // Divider under the marks grid, with the same inset as the one under the time
                // grid.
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
                            BackgroundColor = (Color)FindResource("color_EAEAEA")
                        }
                    }
                };

                // Correct count uses the same colour key for its text as for its box outline, so
                // the two always match.
                var correctLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Style = (Style)FindResource("montserrat_regular_8_9"),
                    TextColor = (Color)FindResource("color_25aa75")
                };
                correctLabel.SetBinding(Label.TextProperty, "correct_count");

                // Outlined box of fixed width 85; the outline is 3 thick on Android and 1 on iOS.
                var correctBox = new CustomStackLayout
                {
                    StrokeColor = (Color)FindResource("color_25aa75"),
                    Padding = new Thickness(0, 8, 0, 8),
                    WidthRequest = 85,
                    Stroke = new OnPlatform<double> { Android = 3, iOS = 1 },
                    Children = { correctLabel }
                };
                // Radius is set through its bindable property as a double value.
                correctBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

                // Incorrect count; its text and outline share one colour key, as with the correct
                // count.
                var incorrectLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("montserrat_regular_8_9"),
                    TextColor = (Color)FindResource("color_f86173")
                };
                incorrectLabel.SetBinding(Label.TextProperty, "incorrect_count");

                // Width 105 for the incorrect box.
                var incorrectBox = new CustomStackLayout
                {
                    Padding = new Thickness(0, 8, 0, 8),
                    StrokeColor = (Color)FindResource("color_f86173"),
                    WidthRequest = 105,
                    Stroke = new OnPlatform<double> { Android = 3, iOS = 1 },
                    Children = { incorrectLabel }
                };
                incorrectBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

                var unattemptedLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("montserrat_regular_8_9"),
                    TextColor = (Color)FindResource("color_C4C4C4")
                };
                // Binds the path unattempetd exactly as written; the item must expose a property
                // with that spelling.
                unattemptedLabel.SetBinding(Label.TextProperty, "unattempetd");

                // Widest of the count boxes at 140.
                var unattemptedBox = new CustomStackLayout
                {
                    Padding = new Thickness(0, 8, 0, 8),
                    StrokeColor = (Color)FindResource("color_C4C4C4"),
                    WidthRequest = 140,
                    Stroke = new OnPlatform<double> { Android = 3, iOS = 1 },
                    Children = { unattemptedLabel }
                };
                unattemptedBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

                // Fourth box in the row, 10 wide, with a white outline of plain thickness 3 on
                // every platform and a label that has no text or binding.
                var spacerBox = new CustomStackLayout
                {
                    Padding = new Thickness(0, 8, 0, 8),
                    StrokeColor = Color.White,
                    Stroke = 3,
                    WidthRequest = 10,
                    Children =
                    {
                        new Label
                        {
                            HorizontalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Style = (Style)FindResource("montserrat_regular_8_9"),
                            TextColor = (Color)FindResource("color_C4C4C4")
                        }
                    }
                };
                spacerBox.SetValue(CustomStackLayout.CornerRadiusProperty, 3d);

                // The row inside requests 85 + 105 + 140 + 10 widths plus 3 gaps of 5, which is
                // 355 units; with the card's 8-unit padding and 15-unit margin on each side the
                // card needs 355 + 46 = 401 units across.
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
                            // Spacing 5 is the only gap between the boxes; the boxes have no
                            // margins of their own.
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 5,
                            Children = { correctBox, incorrectBox, unattemptedBox, spacerBox }
                        }
                    }
                };

                // Stacks the five sections from top to bottom; 15-unit side margins and 5-unit top
                // and bottom margins separate cards in the list.
                var card = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(8),
                    Margin = new Thickness(15, 5, 15, 5),
                    BackgroundColor = Color.White,
                    Children = { header, timeSection, scoreSection, marksSection, countsSection }
                };

                // The card is the cell's view, so the cell's binding context flows down to every
                // bound label.
                var cell = new ViewCell { View = card };
                // Attaches the per-call scope to the cell, so name lookups made from the cell
                // resolve in this row's scope.
                NameScope.SetNameScope(cell, nameScope);
                // Registers only the name label and the positive and negative values; the other
                // views cannot be found by name.
                nameScope.RegisterName("subNameForResult", subNameForResult);
                nameScope.RegisterName("positiveValue", positiveValue);
                nameScope.RegisterName("negativeValue", negativeValue);
                return cell;
            }

            /// <summary>
            /// Resolves a resource key for the views above: the page's own resources come first,
            /// then the application's, so a page entry overrides an application entry with the same
            /// key.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                // Skips the page when root or its dictionary is null, then falls through to the
                // application.
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                // Also guards a missing Application.Current, so the lookup works even when no
                // application object is available.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                // With no match the result is null: the (Style) casts above then leave Style null,
                // but the (Color) casts throw, because null cannot be unboxed to the Color struct.
                return null;
            }
        }
    }
}
