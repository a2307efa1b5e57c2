/*
 * Builds the home screen's grid of module tiles from feature flags held in the application
 * properties, then wires taps on those tiles to navigation. Each time the page appears,
 * OnAppearing clears the list and grid, decides which module keys to show, with some limited to
 * teachers or to non-teachers, and AddingLayoutInGrid lays them out two per row via
 * NewStackLayout. Every tile shares the tapEvent recognizer, and its handler reads the tapped
 * tile's ClassId to pick a destination. The back button is held back by an exit prompt until the
 * user confirms, after which AcceptBack lets the default behaviour through.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec;
using Velvetec.Helpers;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using Velvetec.CustomControls;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {

        /// <summary>
        /// Invoked by PromptForExit once exit is confirmed; other code must assign it first, since
        /// invoking a null delegate throws a NullReferenceException.
        /// </summary>
        public static Action EmulateBackPressed;

        /// <summary>
        /// Overwritten for every tile NewStackLayout builds, so after a layout pass it refers only
        /// to the last tile.
        /// </summary>
        CustomStackLayout customStackLayout;
        private TapGestureRecognizer tapEvent;
        /// <summary>
        /// Stays false until the user confirms exit; the shown code never resets it, so afterwards
        /// every back press on this page instance uses the default behaviour.
        /// </summary>
        bool AcceptBack = false;
        /// <summary>
        /// Module keys in display order; AddingLayoutInGrid fills the grid left to right, top to
        /// bottom, in this order.
        /// </summary>
        List<string> moduleList;

        public HomePage()
        {
            InitializeComponent();
            moduleList = new List<string>();
            // An empty title means the back button of pages pushed on top of this one shows no
            // text.
            NavigationPage.SetBackButtonTitle(this, "");
            tapEvent = new TapGestureRecognizer();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sets the flags on both exam pages before any navigation can happen from this screen.
            OEPerformancePage.IsWebServiceCall = true;
            OEForStudentPage.IsWebServiceCall = true;
            Helpers.Utility.SetMasterDetailsGesture(true);

            // The list, the grid and the recognizer are rebuilt on every appearance, so flags
            // changed since the last visit are picked up and tiles do not pile up.
            moduleList.Clear();
            GridModuleList.Children.Clear();
            tapEvent = new TapGestureRecognizer();

          
            // GetUserType returns true only for a stored teacher flag; teachers always get the
            // student profile tile first, without the flag check ToShowModuleName would apply.
            if (GetUserType())
            {
                moduleList.Add("studentprofile");
            }
            ToShowModuleName("attendance");
            ToShowModuleName("timetable");
            ToShowModuleName("homework");
            ToShowModuleName("events");
            // Non-teachers always get notification here, without the module flag check
            // ToShowModuleName would apply.
            if (!GetUserType())
            {
                moduleList.Add("notification");
            }
            ToShowModuleName("syllabus");
            ToShowModuleName("examination");
            ToShowModuleName("lessonplanning");
            ToShowModuleName("complainbox");
            if (!GetUserType())
            {
                moduleList.Add("downloads");
            }
            ToShowModuleName("practicetest");
            ToShowModuleName("papergenerator");
            ToShowModuleName("examgeneration");
            if (!GetUserType())
            {
                ToShowModuleName("parent_control");
            }
            ToShowModuleName("guide");
            ToShowModuleName("fees");
            // About school is always added, and always last, so the list is never empty and
            // AddingLayoutInGrid can use it as its end marker.
            moduleList.Add("aboutschool");
            AddingLayoutInGrid();

            // The handler is attached to the recognizer created for this appearance, so one tap
            // runs it once.
            tapEvent.Tapped += (s, e) =>
            {
                // The recognizer is only attached to the inner stack of each tile, whose ClassId
                // is the module key; the cast would throw for any other sender.
                string classId = ((StackLayout)s).ClassId.ToString();
                if (classId != "aboutschool")
                {
                    OnClickNavigation(classId);
                }
                else
                {
                    // About school does not go through the drawer navigation; it replaces the
                    // application's whole MainPage with a new page, on the main thread.
                    AboutSchoolDrawerPage aboutSchoolDrawerPage = new AboutSchoolDrawerPage() { Title = "About Us" };

                    Task.Delay(300);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            Application.Current.MainPage = aboutSchoolDrawerPage;
                        }
                        catch (Exception)
                        {
                        }
                    });

                }
            };

            // The login web service call runs after the grid is built, with this page passed in.
            LoginHelper loginObj = new LoginHelper();
            loginObj.LoginWebServiceCall(this);
        }

        /// <summary>
        /// Removes the top page of the drawer's Detail navigation stack. Any exception is caught
        /// and ignored, including when MainPage is not a MasterDetailPage (the as-cast gives null)
        /// or the stack is empty (count - 1 is -1).
        /// </summary>
        private void RemovePrviousPage()
        {
            try
            {
                MasterDetailPage masterDetails = Application.Current.MainPage as MasterDetailPage;
                int count = masterDetails.Detail.Navigation.NavigationStack.Count;
                masterDetails.Detail.Navigation.RemovePage(masterDetails.Detail.Navigation.NavigationStack[count - 1]);
            }
            catch (Exception)
            {
            }
        }
 

     
       

        /// <summary>
        /// Adds ModuleName to moduleList only when its key exists in the application properties and
        /// its stored bool is true. The studentprofile case also needs a true IsTeacher flag, and
        /// notification and downloads need it false. A name with no matching case is ignored.
        /// </summary>
        void ToShowModuleName(string ModuleName)
        {
            if (Application.Current.Properties.ContainsKey(ModuleName))
            {
                switch (ModuleName)
                {
                    case "studentprofile":
                        if (SharedPref.LoadApplicationProperty<bool>("studentprofile") && Application.Current.Properties.ContainsKey("IsTeacher") && SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
                        {
                            moduleList.Add("studentprofile");
                        }
                        break;
                    case "attendance":
                        if (SharedPref.LoadApplicationProperty<bool>("attendance"))
                        {
                            moduleList.Add("attendance");
                        }
                        break;
                    case "timetable":
                        if (SharedPref.LoadApplicationProperty<bool>("timetable"))
                        {
                            moduleList.Add("timetable");
                        }
                        break;
                    case "homework":
                        if (SharedPref.LoadApplicationProperty<bool>("homework"))
                        {
                            moduleList.Add("homework");
                        }
                        break;
                    case "events":
                        if (SharedPref.LoadApplicationProperty<bool>("events"))
                        {
                            moduleList.Add("events");
                        }
                        break;
                    case "notification":
                        if (SharedPref.LoadApplicationProperty<bool>("notification") && Application.Current.Properties.ContainsKey("IsTeacher") && !SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
                        {
                            moduleList.Add("notification");
                        }
                        break;
                    case "syllabus":
                        if (SharedPref.LoadApplicationProperty<bool>("syllabus"))
                        {
                            moduleList.Add("syllabus");
                        }
                        break;
                    case "examination":
                        if (SharedPref.LoadApplicationProperty<bool>("examination"))
                        {
                            moduleList.Add("examination");
                        }
                        break;
                    case "lessonplanning":
                        if (SharedPref.LoadApplicationProperty<bool>("lessonplanning"))
                        {
                            moduleList.Add("lessonplanning");
                        }
                        break;
                    case "complainbox":
                        if (SharedPref.LoadApplicationProperty<bool>("complainbox"))
                        {
                            moduleList.Add("complainbox");
                        }
                        break;
                    case "downloads":
                        if (SharedPref.LoadApplicationProperty<bool>("downloads") && Application.Current.Properties.ContainsKey("IsTeacher") && !SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
                        {
                            moduleList.Add("downloads");
                        }
                        break;
                    case "practicetest":
                        if (SharedPref.LoadApplicationProperty<bool>("practicetest"))
                        {
                            moduleList.Add("practicetest");
                        }
                        break;

                    case "papergenerator":
                        if (SharedPref.LoadApplicationProperty<bool>("papergenerator"))
                        {
                            moduleList.Add("papergenerator");
                        }
                        break;
                    case "examgeneration":
                        if (SharedPref.LoadApplicationProperty<bool>("examgeneration"))
                        {
                            moduleList.Add("examgeneration");
                        }
                        break;
                    case "parent_control":
                        if (SharedPref.LoadApplicationProperty<bool>("parent_control"))
                        {
                            moduleList.Add("parent_control");
                        }
                        break;
                    case "guide":
                        if (SharedPref.LoadApplicationProperty<bool>("guide"))
                        {
                            moduleList.Add("guide");
                        }
                        break;
                    case "fees":
                        if (SharedPref.LoadApplicationProperty<bool>("fees"))
                        {
                            moduleList.Add("fees");
                        }
                        break;
                   
                }
            }
        }
        /// <summary>
        /// Awaitable delay in milliseconds, used by OnClickNavigation.
        /// </summary>
        public static async Task Sleep(int ms)
        {
            await Task.Delay(ms);
        }
        /// <summary>
        /// A missing IsTeacher key counts as not a teacher, so an unset flag gets the non-teacher
        /// tiles.
        /// </summary>
        private bool GetUserType()
        {
            bool isTeacher = false;
            if (Application.Current.Properties.ContainsKey("IsTeacher"))
            {
                isTeacher = SharedPref.LoadApplicationProperty<bool>("IsTeacher");
            }
            return isTeacher;
        }
        /// <summary>
        /// For parent_control the handoff is held back 6000 ms; every other key goes to the drawer
        /// page at once. Being async void, the tap handler does not wait for it.
        /// </summary>
        private async void OnClickNavigation(string classId)
        {
            if (classId == "parent_control")
            {
                await Sleep(6000);
            }
            NavigationDrawerPage.HandleCallFromHomePage(classId);
        }
        /// <summary>
        /// Row count is the ceiling of half the list size: 5 keys give 5 / 2 = 2, plus 1 for the
        /// odd count, so 3 rows.
        /// </summary>
        private void AddingLayoutInGrid()
        {
            int c;
            if (moduleList.Count % 2 == 0)
            {
                c = moduleList.Count / 2;
            }
            else
            {
                c = moduleList.Count / 2;
                c++;
            }
            int count = 0;
            // Tiles go column 0 then column 1 in each row; with 5 keys they land at (row 0, col
            // 0), (0,1), (1,0), (1,1), (2,0).
            for (int row_number = 0; row_number < c; row_number++)
            {
                for (int col_number = 0; col_number < 2; col_number++)
                {
                    NewStackLayout(moduleList[count], row_number, col_number);
                    // Stops after placing the key equal to the last one. Since aboutschool is
                    // added only once and always last, this ends the loop before count can run
                    // past the list on an odd count.
                    if (!moduleList[count].Equals(moduleList.Last()))
                    {
                        count = count + 1;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Builds one tile: an outer white CustomStackLayout holding an inner horizontal stack with
        /// the icon and the label, then places it in cell (col_number, row_number) of the grid.
        /// </summary>
        private void NewStackLayout(string lblModuleName, int row_number, int col_number)
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            customStackLayout = new CustomStackLayout
            {
                Padding = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ClassId = "HomePageLayout",
                HeightRequest = 70,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White
            };

            // The module key goes on this inner stack's ClassId because the tap handler reads it
            // from here; the outer layout's ClassId is the same for every tile.
            StackLayout stackInner = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                ClassId = lblModuleName
            };
            StackLayout iconLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                WidthRequest = 40,
            };

            // A one-item rating view with Value 1 draws the module's SVG path filled in the theme
            // colour; touch and IsEnabled are off, so it only shows the icon.
            SkiaRate.RatingView icon = new SkiaRate.RatingView()
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Count = 1,
                Value = 1,
                StrokeWidth = 1,
                ColorOn = (Color)Application.Current.Resources["theme_primary"],
                Path = getIconString(lblModuleName),
                EnableTouchEvents = false,
                IsEnabled = false
            };
            iconLayout.Children.Add(icon);
            stackInner.Children.Add(iconLayout);

            Label lblModule = new Label()
            {
                Text = getNameString(lblModuleName),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["montserrat_regular_14_15"],
                TextColor = (Color)Application.Current.Resources["color_1f2327"],
            };
            stackInner.Children.Add(lblModule);
            // Every tile gets the same recognizer field, so the one Tapped handler attached in
            // OnAppearing serves all of them.
            stackInner.GestureRecognizers.Add(tapEvent);
            customStackLayout.Children.Add(stackInner);
            // Grid.Children.Add takes the column before the row.
            GridModuleList.Children.Add(customStackLayout, col_number, row_number);
        }
        /// <summary>
        /// Maps a module key to its SVG path; a key with no case falls back to the attendance icon.
        /// </summary>
        private string getIconString(string moduleName)
        {
            switch (moduleName)
            {
                case "studentprofile":
                    return SVGPaths.Student_Profile;
                case "attendance":
                    return SVGPaths.Attendance;
                case "timetable":
                    return SVGPaths.Time_Table;
                case "homework":
                    return SVGPaths.Homework;
                case "events":
                    return SVGPaths.Events;
                case "notification":
                    return SVGPaths.Notification;
                case "syllabus":
                    return SVGPaths.Syllabus;
                case "examination":
                    return SVGPaths.ExamAssessment;
                case "lessonplanning":
                    return SVGPaths.LessonPlan;
                case "complainbox":
                    return SVGPaths.Complain;
                case "practicetest":
                    return SVGPaths.PracticeExam;
                case "downloads":
                    return SVGPaths.StudyMaterials;
                case "aboutschool":
                    return SVGPaths.AboutSchool;
                case "papergenerator":
                    return SVGPaths.ic_paper_generator;
                case "examgeneration":
                    return SVGPaths.ic_online_exam;
                case "parent_control":
                    return SVGPaths.ic_app_usage;
                case "guide":
                    return SVGPaths.ic_guide;
                case "fees":
                    return SVGPaths.ic_fee_structure_s;
            }
            return SVGPaths.Attendance;
        }
        /// <summary>
        /// Maps a module key to its display text; a key with no case gets an empty label.
        /// </summary>
        private string getNameString(string moduleName)
        {
            switch (moduleName)
            {
                case "studentprofile":
                    return Constants.students_profile;
                case "attendance":
                    return Constants.attendance;
                case "timetable":
                    return Constants.timetable;
                case "homework":
                    return Constants.homework;
                case "events":
                    return Constants.events;
                case "notification":
                    return Constants.notification;
                case "syllabus":
                    return Constants.syllabus;
                case "examination":
                    return Constants.examandresult;
                case "lessonplanning":
                    return Constants.lessonPlanning;
                case "complainbox":
                    return Constants.complain;
                case "downloads":
                    return Constants.documents;
                case "practicetest":
                    return Constants.practiceExam;
                case "aboutschool":
                    return Constants.aboutus;
                case "papergenerator":
                    return Constants.papergenerator;
                case "examgeneration":
                    return Constants.examgeneration;
                case "parent_control":
                    return Constants.appusage;
                case "guide":
                    return Constants.studymaterial;
                case "fees":
                    return Constants.fees;

            }
            return "";
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }
        /// <summary>
        /// Returning true keeps the page open while the prompt is shown; once AcceptBack is set,
        /// returning false hands the press to the platform's default handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (AcceptBack)
            {
                //do your default back button behaviour
                return false;
            }
            PromptForExit();
            return true;
        }

        /// <summary>
        /// DisplayAlert returns true for the accept button; only then is AcceptBack set, before
        /// EmulateBackPressed is invoked, so the back press it leads to is no longer held back.
        /// </summary>
        private async void PromptForExit()
        {
            bool answer = await DisplayAlert(Constants.project_name, Constants.AlertAppCloseMes, Constants.yesTitleCaps, Constants.noTitleCaps);
            if (answer)
            {
                AcceptBack = true;
                EmulateBackPressed();
            }
        }
    }
}
