/*
 * Builds, in code, a popup for choosing how many questions to add in four mark sections (O-1 to
 * O-4), and reports a one-mark question back through a callback. InitializeComponent builds a
 * header, four hidden counter sections through the static Create helpers, and an OK frame. Init
 * must run before each showing: it resets or preloads the counters, stores the completion callback
 * and picks which section appears. Each counted plus or minus tap rewrites its section's selected
 * and total labels as text, adjusts the running totalQues and calls CalculateQuestions. That
 * method may open a confirmation dialog whose callback builds the question from the view model's
 * one-mark fields, invokes the callback and pops the page. The page is shared through the static
 * Instance, so label text and fields persist between uses.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Velvetec.UserCreatedClasses;
using Velvetec.CustomControls;
using Velvetec.ViewModels;
using Velvetec.Helpers;
using Velvetec.Database;
using System.Collections.Generic;
using SQLite.Net;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;

namespace Velvetec.PopupPages
{
    public partial class MultipleQuesNoPopupPage : PopupPage
    {
        /// <summary>
        /// One shared page object; its labels and fields carry over between showings, which is why
        /// Init rewrites them outside editing mode.
        /// </summary>
        public static MultipleQuesNoPopupPage Instance = new MultipleQuesNoPopupPage();
        MultipleQuesNoViewModel multipleQuesNoViewModel;

        /// <summary>
        /// Controls created in InitializeComponent and later read or rewritten by Init and the tap
        /// handlers; the count labels hold integers as text that the handlers parse with
        /// Convert.ToInt32, except that the one-mark total may start empty.
        /// </summary>
        StackLayout StkBackground;
        Label lblSubjectName;
        StackLayout OneMarkContainer;
        Label NoOfQues;
        Label lblTeacherName;
        CachedImage imgOneMarkMinus;
        Label lblOneMarkSelectedQuestions;
        Label lblslash;
        Label lblOneMarkTotalQuestions;
        CachedImage imgOneMarksPlus;
        StackLayout twoMarksContainer;
        Label lbltwoMarksSubjectName;
        Label lbltwoMarksTeacherName;
        CachedImage imgTwoMarksMinus;
        Label lbltwoMarksSelectedQuestions;
        Label lbltwoMarksSlash;
        Label lbltwoMarksTotalQuestions;
        CachedImage imgtwoMarksPlus;
        StackLayout threeMarksContainer;
        Label lblthreeMarksSubjectName;
        Label lblthreeMarksTeacherName;
        CachedImage imgMinus;
        Label lblthreeMarksSelectedQuestions;
        Label lblthreeMarksSlash;
        Label lblthreeMarksTotalQuestions;
        CachedImage imgThreePlus;
        StackLayout fourMarksContainer;
        Label lblfourMarksSubjectName;
        Label lblfourMarksTeacherName;
        CachedImage imgFourMarksMinus;
        Label lblfourMarksSelectedQuestions;
        Label lblfourMarksSlash;
        Label lblfourMarksTotalQuestions;
        CachedImage imgFourPlus;

        /// <summary>
        /// Pairs a title with four MultipleQuesForAppPaperCell.ItemSource values; the constructor
        /// sets only Title, so the four item sources stay null until assigned.
        /// </summary>
        public class ItemSource
        {
            public ItemSource(string title)
            {
                Title = title;
            }

            public string Title { get; set; }
            public MultipleQuesForAppPaperCell.ItemSource ItemSource1 { get; set; }
            public MultipleQuesForAppPaperCell.ItemSource ItemSource2 { get; set; }
            public MultipleQuesForAppPaperCell.ItemSource ItemSource3 { get; set; }
            public MultipleQuesForAppPaperCell.ItemSource ItemSource4 { get; set; }
        }

        /// <summary>
        /// With CloseWhenBackgroundIsClicked false, a tap outside the card leaves the popup open.
        /// </summary>
        public MultipleQuesNoPopupPage()
        {
            InitializeComponent();
            CloseWhenBackgroundIsClicked = false;
        }

        /// <summary>
        /// Builds the whole visual tree: a themed header holding the subject label and close image,
        /// four marks sections created hidden, and a rounded OK frame, all stacked inside a white
        /// card with a margin of 20. Sections one and two pass alignTop true and sections three and
        /// four pass false, which changes only vertical alignment. The two-, three- and four-mark
        /// totals start at "239", while the one-mark total starts empty.
        /// </summary>
        void InitializeComponent()
        {
            CloseWhenBackgroundIsClicked = false;

            lblSubjectName = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Text = "",
                Style = AppResource<Style>("montserrat_regular_16_17"),
                TextColor = Color.White
            };

            var closeImage = new CachedImage
            {
                Source = "ic_close_white.png",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 10, 10, 0),
                HeightRequest = PlatformSize(19, 16),
                WidthRequest = PlatformSize(19, 16)
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.Tapped += imgClose_Tapped;
            closeImage.GestureRecognizers.Add(closeTap);

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 17, 0, 17)
            };
            headerLayout.Children.Add(lblSubjectName);
            headerLayout.Children.Add(closeImage);

            StkBackground = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = AppResource<Color>("theme_primary")
            };
            StkBackground.Children.Add(headerLayout);

            NoOfQues = CreateTitleLabel("No. Of Questions ", false);
            lblTeacherName = CreateTitleLabel("O-1", true);
            imgOneMarkMinus = new CachedImage { Source = "minus.png" };
            lblOneMarkSelectedQuestions = CreateCounterLabel("0", null, true);
            lblslash = CreateCounterLabel(" / ", "color_1f2327", false);
            lblOneMarkTotalQuestions = CreateCounterLabel("", "theme_primary", false);
            imgOneMarksPlus = new CachedImage { Source = "ic_add_homework.png" };
            OneMarkContainer = CreateMarksSection(NoOfQues, lblTeacherName,
                imgOneMarkMinus, oneMarkMinus_Tapped,
                lblOneMarkSelectedQuestions, lblslash, lblOneMarkTotalQuestions,
                imgOneMarksPlus, oneMarkPlus_Tapped, true);

            lbltwoMarksSubjectName = CreateTitleLabel("No. Of Questions ", false);
            lbltwoMarksTeacherName = CreateTitleLabel("O-2", true);
            imgTwoMarksMinus = new CachedImage { Source = "minus.png" };
            lbltwoMarksSelectedQuestions = CreateCounterLabel("0", null, true);
            lbltwoMarksSlash = CreateCounterLabel(" / ", "color_1f2327", false);
            lbltwoMarksTotalQuestions = CreateCounterLabel("239", "theme_primary", true);
            imgtwoMarksPlus = new CachedImage { Source = "ic_add_homework.png" };
            twoMarksContainer = CreateMarksSection(lbltwoMarksSubjectName, lbltwoMarksTeacherName,
                imgTwoMarksMinus, twoMarksMinus_Tapped,
                lbltwoMarksSelectedQuestions, lbltwoMarksSlash, lbltwoMarksTotalQuestions,
                imgtwoMarksPlus, twoMarksPlus_Tapped, true);

            lblthreeMarksSubjectName = CreateTitleLabel("No. Of Questions ", false);
            lblthreeMarksTeacherName = CreateTitleLabel("O-3", true);
            imgMinus = new CachedImage { Source = "minus.png" };
            lblthreeMarksSelectedQuestions = CreateCounterLabel("0", null, true);
            lblthreeMarksSlash = CreateCounterLabel(" / ", "color_1f2327", false);
            lblthreeMarksTotalQuestions = CreateCounterLabel("239", "theme_primary", true);
            imgThreePlus = new CachedImage { Source = "ic_add_homework.png" };
            threeMarksContainer = CreateMarksSection(lblthreeMarksSubjectName, lblthreeMarksTeacherName,
                imgMinus, threeMarksMinus_Tapped,
                lblthreeMarksSelectedQuestions, lblthreeMarksSlash, lblthreeMarksTotalQuestions,
                imgThreePlus, threeMarksPlus_Tapped, false);

            lblfourMarksSubjectName = CreateTitleLabel("No. Of Questions ", false);
            lblfourMarksTeacherName = CreateTitleLabel("O-4", true);
            imgFourMarksMinus = new CachedImage { Source = "minus.png" };
            lblfourMarksSelectedQuestions = CreateCounterLabel("0", null, true);
            lblfourMarksSlash = CreateCounterLabel(" / ", "color_1f2327", false);
            lblfourMarksTotalQuestions = CreateCounterLabel("239", "theme_primary", true);
            imgFourPlus = new CachedImage { Source = "ic_add_homework.png" };
            fourMarksContainer = CreateMarksSection(lblfourMarksSubjectName, lblfourMarksTeacherName,
                imgFourMarksMinus, fourMarksMinus_Tapped,
                lblfourMarksSelectedQuestions, lblfourMarksSlash, lblfourMarksTotalQuestions,
                imgFourPlus, fourMarksPlus_Tapped, false);

            var okLabel = new Label
            {
                Margin = new Thickness(65, 0, 65, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Text = "OK",
                FontAttributes = FontAttributes.Bold,
                Style = AppResource<Style>("montserrat_regular_13_14")
            };

            var okContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0)
            };
            okContent.Children.Add(okLabel);

            var okFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 22,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 10, 0, 10),
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = AppResource<Color>("theme_primary"),
                Content = okContent
            };
            var okTap = new TapGestureRecognizer();
            okTap.Tapped += OkButtonTapped;
            okFrame.GestureRecognizers.Add(okTap);

            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 15),
                Spacing = 0,
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent
            };
            buttonLayout.Children.Add(okFrame);

            var mainLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            mainLayout.Children.Add(StkBackground);
            mainLayout.Children.Add(OneMarkContainer);
            mainLayout.Children.Add(twoMarksContainer);
            mainLayout.Children.Add(threeMarksContainer);
            mainLayout.Children.Add(fourMarksContainer);
            mainLayout.Children.Add(buttonLayout);

            Content = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20),
                CornerRadius = 3,
                Content = mainLayout
            };
        }

        /// <summary>
        /// Stacks a centered title row (title, then teacher label) above a counter row ordered as
        /// minus button, selected count, slash, total and plus button. The returned container
        /// starts with IsVisible false, so nothing shows until Init or a card handler makes it
        /// visible. When alignTop is true, the title row, the counter row and both buttons are
        /// pinned to the top.
        /// </summary>
        static StackLayout CreateMarksSection(Label titleLabel, Label teacherLabel,
            CachedImage minusImage, EventHandler minusTapped,
            Label selectedLabel, Label slashLabel, Label totalLabel,
            CachedImage plusImage, EventHandler plusTapped, bool alignTop)
        {
            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            if (alignTop)
                titleLayout.VerticalOptions = LayoutOptions.Start;
            titleLayout.Children.Add(titleLabel);
            titleLayout.Children.Add(teacherLabel);

            var counterLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                ClassId = "TakeAttendanceBottomLayout"
            };
            if (alignTop)
                counterLayout.VerticalOptions = LayoutOptions.Start;
            counterLayout.Children.Add(CreateCounterButton(minusImage, minusTapped, alignTop));
            counterLayout.Children.Add(selectedLabel);
            counterLayout.Children.Add(slashLabel);
            counterLayout.Children.Add(totalLabel);
            counterLayout.Children.Add(CreateCounterButton(plusImage, plusTapped, alignTop));

            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.White,
                IsVisible = false,
                Padding = new Thickness(20, 6, 20, 6)
            };
            container.Children.Add(titleLayout);
            container.Children.Add(counterLayout);
            return container;
        }

        /// <summary>
        /// Wraps the image in a grey square with 7 units of padding whose tap raises the given
        /// handler; the square's size comes from PlatformSize: 28 on Android, 23 on iOS and 0
        /// elsewhere.
        /// </summary>
        static StackLayout CreateCounterButton(CachedImage image, EventHandler tapped, bool alignTop)
        {
            var button = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(7, 7, 7, 7),
                BackgroundColor = AppResource<Color>("color_dee1e2"),
                HeightRequest = PlatformSize(28, 23),
                WidthRequest = PlatformSize(28, 23)
            };
            if (alignTop)
                button.VerticalOptions = LayoutOptions.Start;
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            button.GestureRecognizers.Add(tap);
            button.Children.Add(image);
            return button;
        }

        /// <summary>
        /// Highlighted labels take the theme_primary color; the others keep the style's color.
        /// </summary>
        static Label CreateTitleLabel(string text, bool highlighted)
        {
            var label = new Label
            {
                Text = text,
                Style = AppResource<Style>("montserrat_regular_11_12"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            if (highlighted)
                label.TextColor = AppResource<Color>("theme_primary");
            return label;
        }

        /// <summary>
        /// fixedWidth pins the label to 25 units wide, and a null colorKey leaves the style's text
        /// color in place.
        /// </summary>
        static Label CreateCounterLabel(string text, string colorKey, bool fixedWidth)
        {
            var label = new Label
            {
                Text = text,
                Style = AppResource<Style>("montserrat_regular_13_14"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            if (fixedWidth)
                label.WidthRequest = 25;
            if (colorKey != null)
                label.TextColor = AppResource<Color>(colorKey);
            return label;
        }

        /// <summary>
        /// Looks the key up in the application's resource dictionary and casts the result to T; the
        /// cast throws InvalidCastException if the stored resource is of another type.
        /// </summary>
        static T AppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Chooses the Android or iOS value from Device.RuntimePlatform; any other platform gets 0.
        /// </summary>
        static double PlatformSize(double android, double iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return iOS;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Copy of Init's questions argument; CalculateQuestions tests it against 0 to pick the
        /// confirmation message key.
        /// </summary>
        int selectedType = 0;
        /// <summary>
        /// Net count of counted plus taps minus counted minus taps across all four sections; Init
        /// sets it back to 0 outside editing mode.
        /// </summary>
        int totalQues = 0;
        /// <summary>
        /// The single section shown in editing mode, picked from Init's marksLayout.
        /// </summary>
        StackLayout addQuestionLayout;
        /// <summary>
        /// Set only in Init's editing branch, from previousSelectedMLayout.
        /// </summary>
        MarksLayout previousSelectedMarksType = MarksLayout.OneMark;
        /// <summary>
        /// Set by each plus handler that gets past its guard, naming the section most recently
        /// increased.
        /// </summary>
        MarksLayout lastMarksType = MarksLayout.OneMark;
        /// <summary>
        /// Stored by Init and invoked from the confirmation callback with the built question.
        /// </summary>
        Action<Velvetec.ClassesForAPICalls.LessonPlanOutputResultsArticlesMcq> completionHandlerAction;

        /// <summary>
        /// Prepares the shared page for one showing. In editing mode it hides every section, binds
        /// the incoming question and, further down, shows only the section for marksLayout. A fresh
        /// view model is created on each call, so manager values set during an earlier showing are
        /// dropped. The generate-paper totals are copied into the manager only when isGeneratePaper
        /// is true.
        /// </summary>
        public async void Init(Action<Velvetec.ClassesForAPICalls.LessonPlanOutputResultsArticlesMcq> completion, int questions, bool isClass = false, bool isGeneratePaper = false, bool isFromPaper = false, MarksLayout marksLayout = MarksLayout.OneMark, MarksLayout previousSelectedMLayout = MarksLayout.OneMark, bool isEditing = false,
            Velvetec.ClassesForAPICalls.LessonPlanOutputResultsArticlesMcq commingQuestion = null, int totalOneMarkQues = 0, int totalTwoMarkQues = 0, int totalThreeMarkQues = 0, int totalFourMarkQues = 0)
        {
            if (isEditing)
            {
                OneMarkContainer.IsVisible = false;
                twoMarksContainer.IsVisible = false;
                threeMarksContainer.IsVisible = false;
                fourMarksContainer.IsVisible = false;
                BindingContext = commingQuestion;
            }
            multipleQuesNoViewModel = new MultipleQuesNoViewModel();
            // Restores the same text InitializeComponent set, which clears counts left over from
            // an earlier showing of the shared Instance.
            if (!isEditing)
            {
                totalQues = 0;
                lblOneMarkSelectedQuestions.Text = "0";
                lblOneMarkTotalQuestions.Text = "";
                lbltwoMarksSelectedQuestions.Text = "0";
                lbltwoMarksTotalQuestions.Text = "239";
                lblthreeMarksSelectedQuestions.Text = "0";
                lblthreeMarksTotalQuestions.Text = "239";
                lblfourMarksSelectedQuestions.Text = "0";
                lblfourMarksTotalQuestions.Text = "239";
            }

            selectedType = questions;
            this.selectedType = questions;
            if (questions == 0)
            {

                NoOfQues.Text = "No. Of Questions ";
                // Teachers must hold at least one entry, or this indexing throws; the teacher text
                // goes into lblTeacherName while the header label shows "O-1".
                lblTeacherName.Text = ClassesManagementPage.selectedSubject.Teachers[0];
                lblSubjectName.Text = "O-1";
            }
            completionHandlerAction = completion;

            // The view model's paper-cell object; editing mode copies the incoming question phrase
            // into it, and CalculateQuestions reads the one-mark fields from the same view model
            // property.
            var manager = multipleQuesNoViewModel.MultipleQuesForAppPaperCell;
            if (isGeneratePaper)
            {
                manager.IsGeneratePaper = true;
                manager.IsFromPaper = isFromPaper;

                manager.TotalOneMarkQuestions = totalOneMarkQues;
                manager.TotalTwoMarkQuestions = totalTwoMarkQues;
                manager.TotalThreeMarkQuestions = totalThreeMarkQues;
                manager.TotalFourMarkQuestions = totalFourMarkQues;
            }
            // In editing mode, the chosen section's total is set to "1", so its plus handler only
            // hides the plus button and returns. The incoming phrase, when present, is copied into
            // the matching manager property. The early return skips the card-handler dispatch
            // below.
            if (isEditing)
            {
                previousSelectedMarksType = previousSelectedMLayout;
                switch (marksLayout)
                {
                    case MarksLayout.OneMark:
                        addQuestionLayout = OneMarkContainer;
                        lblOneMarkTotalQuestions.Text = "1";
                        if (commingQuestion != null)
                        {
                            manager.OneMarkQuestion = commingQuestion.MCQSelectionQuestionPhrase;
                        }
                        break;
                    case MarksLayout.TwoMark:
                        addQuestionLayout = twoMarksContainer;
                        lbltwoMarksTotalQuestions.Text = "1";
                        if (commingQuestion != null)
                        {
                            manager.TwoMarksQuestion = commingQuestion.MCQSelectionQuestionPhrase;
                        }
                        break;
                    case MarksLayout.ThreeMark:
                        addQuestionLayout = threeMarksContainer;
                        lblthreeMarksTotalQuestions.Text = "1";
                        if (commingQuestion != null)
                        {
                            manager.ThreeMarksQuestion = commingQuestion.MCQSelectionQuestionPhrase;
                        }
                        break;
                    case MarksLayout.FourMark:
                        addQuestionLayout = fourMarksContainer;
                        lblfourMarksTotalQuestions.Text = "1";
                        if (commingQuestion != null)
                        {
                            manager.FourMarksQuestion = commingQuestion.MCQSelectionQuestionPhrase;
                        }
                        break;
                }
                addQuestionLayout.IsVisible = true;
                return;
            }
            // One-mark shows its card here. The other types go through their card handlers.
            switch (marksLayout)
            {
                case MarksLayout.OneMark:
                    OneMarkContainer.IsVisible = true;
                    break;
                case MarksLayout.TwoMark:
                    // The card handlers are called directly with null EventArgs, so they must not
                    // read their event arguments.
                    twoMarksContainer_Tapped(twoMarksContainer, null);
                    break;
                case MarksLayout.ThreeMark:
                    threeMarksContainer_Tapped(OneMarkContainer, null);
                    break;
                case MarksLayout.FourMark:
                    fourMarksContainer_Tapped(OneMarkContainer, null);
                    break;
            }
        }

        /// <summary>
        /// Example: when NoOfQues reads "No. Of Questions " it parses to 0, so a first counted plus
        /// makes totalQues 1 and the dialog opens; a following counted minus brings totalQues back
        /// to 0 and no dialog opens. The method is async void, so a plus handler continues to its
        /// lastMarksType assignment once the push is awaited, without waiting for the user's
        /// answer.
        /// </summary>
        async void CalculateQuestions()
        {
            System.Diagnostics.Debug.WriteLine(totalQues);
            // Runs after every counted plus or minus tap. The confirmation opens only when the
            // running count differs from the number parsed from NoOfQues, which counts as 0 if
            // that label holds text that isn't a number.
            int.TryParse(NoOfQues.Text, out int noOfQues);
            if (totalQues != noOfQues)
            {
                // A selectedType of 0 picks the questions-limit message key, and any other value
                // picks the options-limit key. The lambda is handed to ConfirmationDialogue and
                // runs only if that dialog calls it.
                await PopupNavigation.PushAsync(new ConfirmationDialogue(selectedType == 0 ? "Multiple_Questions_Selection_limit" : "Multiple_options_Selection_limit", async () =>
                {
                    var manager = multipleQuesNoViewModel.MultipleQuesForAppPaperCell;
                    // Always builds a one-mark question, whichever section was tapped. Indices 0
                    // and 1 of the options list hold empty strings, so the five one-mark options
                    // sit at 2 to 6. The counts are parsed from the one-mark labels, and
                    // Convert.ToInt32 throws FormatException on empty text, so
                    // lblOneMarkTotalQuestions must hold digits by then; the one-mark plus handler
                    // writes "0" there when it finds it empty.
                    var question = new Velvetec.ClassesForAPICalls.LessonPlanOutputResultsArticlesMcq()
                    {
                        MCQReadingPassage = "",
                        MCQSelectionOptionsListItemsList = new List<string>() {
                            "", //0
                            "", //1
                            manager.OneMarkOption1, //2
                            manager.OneMarkOption2, //3
                            manager.OneMarkOption3, //4
                            manager.OneMarkOption4, //5
                            manager.OneMarkOption5, //6
                        },
                        MCQSelectionQuestionPhrase = manager.OneMarkQuestion,
                        MCQSelectionSelectedQues = Convert.ToInt32(lblOneMarkSelectedQuestions.Text),
                        MCQTotalSelectionQues = Convert.ToInt32(lblOneMarkTotalQuestions.Text),
                        IsUpdated = false,
                        MarksLayout = "OneMark"
                    };
                    // Every one-mark plus tap hides this image and every one-mark minus tap shows
                    // it again. The section is therefore hidden only when a minus tap came after
                    // the last plus tap, or when no plus tap has happened yet.
                    if (imgOneMarksPlus.IsVisible == true)
                    {
                        OneMarkContainer.IsVisible = false;
                    }

                    // The callback runs first; then PopAsync removes whichever popup is on top of
                    // the popup stack at that moment.
                    completionHandlerAction(question);
                    await PopupNavigation.PopAsync();
                }));
            }
        }
        /// <summary>
        /// Pops the top popup, which is this page when no dialog sits above it.
        /// </summary>
        async void imgClose_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Shows the plus button again before the guard, so even a tap at 0 re-enables it. From the
        /// state after one counted plus (selected 1, total 1), both labels drop to 0 and totalQues
        /// falls by one.
        /// </summary>
        void oneMarkMinus_Tapped(object sender, EventArgs e)
        {
            imgOneMarksPlus.IsVisible = true;
            if (Convert.ToInt32(lblOneMarkSelectedQuestions.Text) < 1)
                return;
            lblOneMarkSelectedQuestions.Text = (Convert.ToInt32(lblOneMarkSelectedQuestions.Text) - 1).ToString();
            lblOneMarkTotalQuestions.Text = (Convert.ToInt32(lblOneMarkTotalQuestions.Text) - 1).ToString();

            if (Convert.ToInt32(lblOneMarkSelectedQuestions.Text) < 1)
                lblOneMarkSelectedQuestions.Text = "0";
            totalQues -= 1;
            CalculateQuestions();
        }

        /// <summary>
        /// Counts only when the total is 0 or less. An empty total becomes "0" first, and any
        /// positive total just hides the plus button and returns. From total 0, selected becomes 0
        /// + 1 = 1 and total becomes 0 + 1 = 1, so a second tap is stopped until a minus tap lowers
        /// the total. The plus image is reloaded through FFImageLoading's converter and hidden, and
        /// the minus image is shown.
        /// </summary>
        void oneMarkPlus_Tapped(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(lblOneMarkTotalQuestions.Text))
                lblOneMarkTotalQuestions.Text = "0";
            if (Convert.ToInt32(lblOneMarkTotalQuestions.Text) > 0)
            {
                imgOneMarksPlus.IsVisible = false;
                return;
            }
            lblOneMarkSelectedQuestions.TextColor = Color.Black;
            lblOneMarkTotalQuestions.TextColor = Color.Black;
            FFImageLoading.Forms.ImageSourceConverter converter = new FFImageLoading.Forms.ImageSourceConverter();
            imgOneMarksPlus.Source = (ImageSource)converter.ConvertFromInvariantString("ic_add_homework.png");
            lblOneMarkSelectedQuestions.Text = (Convert.ToInt32(lblOneMarkTotalQuestions.Text) + 1).ToString();
            lblOneMarkTotalQuestions.Text = (Convert.ToInt32(lblOneMarkTotalQuestions.Text) + Convert.ToInt32(lblOneMarkSelectedQuestions.Text)).ToString();
            imgOneMarkMinus.Source = "minus.png";
            imgOneMarkMinus.IsVisible = true;
            imgOneMarksPlus.IsVisible = false;
            totalQues += 1;
            CalculateQuestions();
            lastMarksType = MarksLayout.OneMark;
        }

        /// <summary>
        /// Undoes a counted two-mark plus: the total drops by 2 and the selected count by 1, for
        /// example 2 and 1 back to 0 and 0. The plus button is shown before the guard runs.
        /// </summary>
        void twoMarksMinus_Tapped(object sender, EventArgs e)
        {
            imgtwoMarksPlus.IsVisible = true;
            if (Convert.ToInt32(lbltwoMarksSelectedQuestions.Text) < 1)
                return;
            lbltwoMarksTotalQuestions.Text = (Convert.ToInt32(lbltwoMarksTotalQuestions.Text) - 2).ToString();
            lbltwoMarksSelectedQuestions.Text = (Convert.ToInt32(lbltwoMarksSelectedQuestions.Text) - 1).ToString();
            totalQues -= 1;
            CalculateQuestions();
        }

        /// <summary>
        /// The total must already hold digits here; Init leaves it at "239" or, in editing mode,
        /// "1", and while it is positive a tap only hides the plus button. From total 0, selected
        /// becomes 1 and total becomes 0 + 1 + 1 = 2, twice the selected count.
        /// </summary>
        void twoMarksPlus_Tapped(object sender, EventArgs e)
        {
            if (Convert.ToInt32(lbltwoMarksTotalQuestions.Text) > 0)
            {
                imgtwoMarksPlus.IsVisible = false;
                return;
            }
            lbltwoMarksSelectedQuestions.TextColor = Color.Black;
            lbltwoMarksTotalQuestions.TextColor = Color.Black;
            FFImageLoading.Forms.ImageSourceConverter converter = new FFImageLoading.Forms.ImageSourceConverter();
            imgtwoMarksPlus.Source = (ImageSource)converter.ConvertFromInvariantString("ic_add_homework.png");
            lbltwoMarksSelectedQuestions.Text = (Convert.ToInt32(lbltwoMarksTotalQuestions.Text) + 1).ToString();
            lbltwoMarksTotalQuestions.Text = (Convert.ToInt32(lbltwoMarksTotalQuestions.Text) + Convert.ToInt32(lbltwoMarksSelectedQuestions.Text) + 1).ToString();
            imgTwoMarksMinus.Source = "minus.png";
            imgTwoMarksMinus.IsVisible = true;
            imgtwoMarksPlus.IsVisible = false;
            totalQues += 1;
            CalculateQuestions();
            lastMarksType = MarksLayout.TwoMark;
        }

        /// <summary>
        /// Reverses a counted three-mark plus: selected drops by 1 and total by 3, for example 1
        /// and 3 back to 0 and 0. The plus button is shown even when the guard returns.
        /// </summary>
        void threeMarksMinus_Tapped(object sender, EventArgs e)
        {
            imgThreePlus.IsVisible = true;
            if (Convert.ToInt32(lblthreeMarksSelectedQuestions.Text) < 1)
                return;
            lblthreeMarksSelectedQuestions.Text = (Convert.ToInt32(lblthreeMarksSelectedQuestions.Text) - 1).ToString();
            lblthreeMarksTotalQuestions.Text = (Convert.ToInt32(lblthreeMarksTotalQuestions.Text) - 3).ToString();
            totalQues -= 1;
            CalculateQuestions();
        }

        /// <summary>
        /// From total 0, selected becomes 1 and total becomes 0 + 1 + 2 = 3, three times the
        /// selected count. Any positive total, such as the starting "239", just hides the plus
        /// button.
        /// </summary>
        void threeMarksPlus_Tapped(object sender, EventArgs e)
        {
            if(Convert.ToInt32(lblthreeMarksTotalQuestions.Text) > 0)
            {
                imgThreePlus.IsVisible = false;
                return;
            }
            lblthreeMarksSelectedQuestions.TextColor = Color.Black;
            lblthreeMarksTotalQuestions.TextColor = Color.Black;
            FFImageLoading.Forms.ImageSourceConverter converter = new FFImageLoading.Forms.ImageSourceConverter();
            imgThreePlus.Source = (ImageSource)converter.ConvertFromInvariantString("ic_add_homework.png");
            lblthreeMarksSelectedQuestions.Text = (Convert.ToInt32(lblthreeMarksTotalQuestions.Text) + 1).ToString();
            lblthreeMarksTotalQuestions.Text = (Convert.ToInt32(lblthreeMarksTotalQuestions.Text) + Convert.ToInt32(lblthreeMarksSelectedQuestions.Text) + 2).ToString();
            imgMinus.Source = "minus.png";
            imgMinus.IsVisible = true;
            imgThreePlus.IsVisible = false;
            totalQues += 1;
            CalculateQuestions();
            lastMarksType = MarksLayout.ThreeMark;
        }

        /// <summary>
        /// The plus button reappears only after the guard passes, so a tap at 0 leaves it hidden,
        /// unlike the other three minus handlers. Selected drops by 1 and total by 4, for example 1
        /// and 4 back to 0 and 0.
        /// </summary>
        void fourMarksMinus_Tapped(object sender, EventArgs e)
        {
            if (Convert.ToInt32(lblfourMarksSelectedQuestions.Text) < 1)
                return;

            lblfourMarksSelectedQuestions.Text = (Convert.ToInt32(lblfourMarksSelectedQuestions.Text) - 1).ToString();
            lblfourMarksTotalQuestions.Text = (Convert.ToInt32(lblfourMarksTotalQuestions.Text) - 4).ToString();
            imgFourPlus.IsVisible = true;
            totalQues -= 1;
            CalculateQuestions();
        }

        /// <summary>
        /// From total 0, selected becomes 1 and total becomes 0 + 1 + 3 = 4, four times the
        /// selected count; a positive total hides the plus button instead.
        /// </summary>
        void fourMarksPlus_Tapped(object sender, EventArgs e)
        {
            if (Convert.ToInt32(lblfourMarksTotalQuestions.Text) > 0)
            {
                imgFourPlus.IsVisible = false;
                return;
            }
            lblfourMarksSelectedQuestions.TextColor = Color.Black;
            lblfourMarksTotalQuestions.TextColor = Color.Black;
            FFImageLoading.Forms.ImageSourceConverter converter = new FFImageLoading.Forms.ImageSourceConverter();
            imgFourPlus.Source = (ImageSource)converter.ConvertFromInvariantString("ic_add_homework.png");
            lblfourMarksSelectedQuestions.Text = (Convert.ToInt32(lblfourMarksTotalQuestions.Text) + 1).ToString();
            lblfourMarksTotalQuestions.Text = (Convert.ToInt32(lblfourMarksTotalQuestions.Text) + Convert.ToInt32(lblfourMarksSelectedQuestions.Text) + 3).ToString();
            imgFourMarksMinus.Source = "minus.png";
            imgFourMarksMinus.IsVisible = true;
            imgFourPlus.IsVisible = false;
            totalQues += 1;
            CalculateQuestions();
            lastMarksType = MarksLayout.FourMark;
        }

        /// <summary>
        /// Tapping the OK frame runs this handler, which changes no state; within this page,
        /// closing happens through the close image or the confirmation callback.
        /// </summary>
        void OkButtonTapped(object sender, EventArgs e)
        {
        }
    }
}
