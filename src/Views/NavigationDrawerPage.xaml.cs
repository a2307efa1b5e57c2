/*
 * Builds and drives the app's side drawer. The constructor reads the stored user name, photo,
 * teacher flag and per-module switches from Application.Current.Properties, creates one menu entry
 * per feature, and adds only the enabled entries to a static list bound to the drawer's ListView.
 * Tapping a row, or a home-screen call through HandleCallFromHomePage, swaps the Detail page for a
 * new instance of the entry's TargetType, and SetSelectedItemColor then marks that entry active by
 * switching its icon and colours. Whether an entry is active is read back from that icon: an entry
 * whose Icon already equals its ActiveIcon counts as the page on screen and is not rebuilt. The
 * menu list, the ListView reference and the entries are static, so the most recently constructed
 * drawer owns them, while logout goes through a confirm dialog, a web call and a MessagingCenter
 * reply handled only between OnAppearing and OnDisappearing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationDrawerPage : MasterDetailPage
    {
        /// <summary>
        /// Display name shown in the drawer header; stays null when no "name" property is stored.
        /// </summary>
        string UserName;
        /// <summary>
        /// Header photo source; stays null when no "url" property is stored.
        /// </summary>
        string UserImage;
        /// <summary>
        /// Rows bound to the drawer, in the order they were added; static so SetSelectedItemColor
        /// and the other static helpers can restyle the rows without a page instance.
        /// </summary>
        public static List<MasterPageMenuModel> menuList { get; set; }
        public List<string> ModuleList { get; set; }
        /// <summary>
        /// Each entry below is created anew by every constructor call, and the static navigation
        /// helpers compare against these references and titles, so they only reflect the latest
        /// drawer.
        /// </summary>
        public static MasterPageMenuModel Home;
        public static MasterPageMenuModel StudentProfile;
        public static MasterPageMenuModel Attendance;
        public static MasterPageMenuModel TimeTable;
        public static MasterPageMenuModel Homework;
        public static MasterPageMenuModel Events;
        public static MasterPageMenuModel Notification;
        public static MasterPageMenuModel Syllabus;
        public static MasterPageMenuModel ExamAndAssessment;
        public static MasterPageMenuModel LessonPlanning;
        public static MasterPageMenuModel ComplainBox;
        public static MasterPageMenuModel StudyMaterials;
        public static MasterPageMenuModel PracticeExams;
        public static MasterPageMenuModel AboutSchool;
        public static MasterPageMenuModel PaperGenerator;
        public static MasterPageMenuModel OnlineExaminations;
        public static MasterPageMenuModel AppUsage;
        public static MasterPageMenuModel Guide;
        public static MasterPageMenuModel Fees;
        /// <summary>
        /// Set to the drawer ListView in the constructor; the static restyling methods reset its
        /// ItemsSource, so they need a constructed drawer first.
        /// </summary>
        public static ListView navRefrence;
        public static bool IsLoginWebServiceCall;
        /// <summary>
        /// Message key used both when posting the logout request and when subscribing to and
        /// unsubscribing from its reply; all three uses must carry the same string.
        /// </summary>
        readonly string MesLogoutWebCall = "LogoutWebCall";
        public NavigationDrawerPage()
        {
            InitializeComponent();
            // Must be set before SetSelectedItemColor runs near the end of the constructor, since
            // that method resets navRefrence's ItemsSource.
            navRefrence = NavigationDrawerList;
            // Each property is read only when its key exists, so a missing key leaves the header
            // value null instead of calling the loader with an absent key.
            if (Application.Current.Properties.ContainsKey("name"))
            {
                UserName = SharedPref.LoadApplicationProperty<string>("name");
            }
            if (Application.Current.Properties.ContainsKey("url"))
            {
                UserImage = SharedPref.LoadApplicationProperty<string>("url");
            }

            lblUserName.Text = UserName;
            imgUser.Source = UserImage;
            // A new list replaces any list left by an earlier drawer, which is why later static
            // calls only see this instance's rows.
            menuList = new List<MasterPageMenuModel>();
            ModuleList = new List<string>();
            // Every listed page flag is set to true each time a drawer is built, before any row
            // can be tapped.
            AttendancePage.IsWebServiceCall = true;
            SPStandardBatchListPage.IsWebServiceCall = true;
            HomeworkPage.IsWebServiceCall = true;
            ExamCourseBatchPage.IsWebServiceCall = true;
            DownloadsPage.IsWebServiceCall = true;
            OEForTeacherPage.IsWebServiceCall = true;
            OEForStudentPage.IsWebServiceCall = true;
            FeesPage.IsNeedWebCall = true;
            IsLoginWebServiceCall = true;





            #region HomePage
            Home = new MasterPageMenuModel();
            Home.Title = "Home";
            Home.Icon = "ic_home.png";
            Home.ActiveIcon = "ic_home_s.png";
            Home.SvgPath = SVGPaths.ic_home;
            Home.NonActiveIcon = "ic_home.png";
            // Home and the first Detail page below use the same App.IsVelvetecSchool check, so the
            // Home entry points at the page that is shown at start.
            if (App.IsVelvetecSchool)
            {
                Home.TargetType = typeof(HomeUpgradationPage);
            }
            else
            {
                Home.TargetType = typeof(HomePage);
            }

            #endregion

            #region StudentProfile
            StudentProfile = new MasterPageMenuModel()
            {
                Title = "Student's Profile",
                Icon = "ic_students.png",
                ActiveIcon = "ic_students_s.png",
                NonActiveIcon = "ic_students.png",
                SvgPath = SVGPaths.ic_students,
                TargetType = typeof(SPStandardBatchListPage)
            };
            #endregion

            #region Attendance
            Attendance = new MasterPageMenuModel();
            Attendance.Title = "Attendance";
            Attendance.Icon = "ic_attendance.png";
            Attendance.ActiveIcon = "ic_attendance_s.png";
            Attendance.SvgPath = SVGPaths.ic_attendance;
            Attendance.NonActiveIcon = "ic_attendance.png";
            // GetUserType true means the stored IsTeacher flag is set; teachers and everyone else
            // get different target pages for Attendance, Exams & Result and Online Examinations,
            // while the title and icons stay the same.
            if (GetUserType())
            {
                Attendance.TargetType = typeof(AttendancePage);
            }
            else
            {
                Attendance.TargetType = typeof(StudentAttendencePage);
            }
            #endregion

            #region TimeTable
            TimeTable = new MasterPageMenuModel()
            {
                Title = "Timetable",
                Icon = "ic_timetable.png",
                ActiveIcon = "ic_timetable_s.png",
                NonActiveIcon = "ic_timetable.png",
                SvgPath = SVGPaths.ic_timetable,
                TargetType = typeof(TimetablePage)
            };
            #endregion

            #region Homework
            Homework = new MasterPageMenuModel()
            {
                Title = "Homework",
                Icon = "ic_homework.png",
                ActiveIcon = "ic_homework_s.png",
                NonActiveIcon = "ic_homework.png",
                SvgPath = SVGPaths.ic_homework,
                TargetType = typeof(HomeworkPage)
            };
            #endregion

            #region Events
            Events = new MasterPageMenuModel()
            {
                Title = "Events",
                Icon = "ic_events.png",
                ActiveIcon = "ic_events_s.png",
                NonActiveIcon = "ic_events.png",
                SvgPath = SVGPaths.ic_events,
                TargetType = typeof(EventsPage)
            };
            #endregion

            #region Notification
            Notification = new MasterPageMenuModel()
            {
                Title = "Notifications",
                Icon = "ic_notification.png",
                ActiveIcon = "ic_notification_s.png",
                NonActiveIcon = "ic_notification.png",
                SvgPath = SVGPaths.ic_notifications,
                TargetType = typeof(NotificationsPage)
            };
            #endregion

            #region Syllabus
            Syllabus = new MasterPageMenuModel()
            {
                Title = "Syllabus",
                Icon = "ic_syllabus.png",
                ActiveIcon = "ic_syllabus_s.png",
                NonActiveIcon = "ic_syllabus.png",
                SvgPath = SVGPaths.ic_syllabus,
                TargetType = typeof(SyllabusPage)
            };
            #endregion

            #region ExamAndAssessment
            ExamAndAssessment = new MasterPageMenuModel();
            ExamAndAssessment.Title = "Exams & Result";
            ExamAndAssessment.Icon = "ic_exams_assesment.png";
            ExamAndAssessment.SvgPath = SVGPaths.ic_exam_assessment;
            ExamAndAssessment.ActiveIcon = "ic_exams_assesment_s.png";
            ExamAndAssessment.NonActiveIcon = "ic_exams_assesment.png";
            if (GetUserType())
            {
                ExamAndAssessment.TargetType = typeof(ExamCourseBatchPage);
            }
            else
            {
                ExamAndAssessment.TargetType = typeof(ExamListForStudentPage);
            }
            #endregion

            #region LessonPlanning
            LessonPlanning = new MasterPageMenuModel()
            {
                Title = "Lessson Plan",
                Icon = "ic_lession_plan.png",
                ActiveIcon = "ic_lession_plan_s.png",
                NonActiveIcon = "ic_lession_plan.png",
                SvgPath = SVGPaths.ic_lession_plan,
                TargetType = typeof(LessionPlanningPage)
            };
            #endregion

            #region ComplainBox
            ComplainBox = new MasterPageMenuModel()
            {
                Title = "Complain",
                Icon = "ic_complain.png",
                ActiveIcon = "ic_complain_s.png",
                NonActiveIcon = "ic_complain.png",
                SvgPath = SVGPaths.ic_complain,
                TargetType = typeof(ComplainPage)
            };
            #endregion

            #region StudyMaterials
            StudyMaterials = new MasterPageMenuModel()
            {
                Title = "Documents",
                Icon = "ic_study_materials.png",
                ActiveIcon = "ic_study_materials_s.png",
                NonActiveIcon = "ic_study_materials.png",
                SvgPath = SVGPaths.ic_study_material,
                TargetType = typeof(DownloadsPage)
            };
            #endregion

            #region PracticeExams
            PracticeExams = new MasterPageMenuModel()
            {
                Title = "Practice Exam",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.ic_practice_exam,
                TargetType = typeof(PEForStudentsPage)
            };
            #endregion

            // Not added through ToShowModuleName; it is appended directly at the end of the
            // non-Velvetec menu, and tapping it replaces the whole MainPage rather than the Detail
            // page.
            AboutSchool = new MasterPageMenuModel()
            {
                Title = "About Us",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.AboutSchool,
                TargetType = typeof(AboutSchoolDrawerPage)
            };

            #region PaperGenerator
            PaperGenerator = new MasterPageMenuModel()
            {
                Title = "Paper Generator",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.ic_paper_generator,
                TargetType = typeof(ManagePaperPage)
            };
            #endregion

            #region OnlineExaminations
            OnlineExaminations = new MasterPageMenuModel();
            OnlineExaminations.Title = "Online Examinations";
            OnlineExaminations.Icon = "ic_exams_assesment.png";
            OnlineExaminations.SvgPath = SVGPaths.ic_online_exam;
            OnlineExaminations.ActiveIcon = "ic_exams_assesment_s.png";
            OnlineExaminations.NonActiveIcon = "ic_exams_assesment.png";
            if (GetUserType())
            {
                OnlineExaminations.TargetType = typeof(OEForTeacherPage);
            }
            else
            {
                OnlineExaminations.TargetType = typeof(OEForStudentPage);
            }
            #endregion

            AppUsage = new MasterPageMenuModel()
            {
                Title = "App Usage",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.ic_app_usage,
                TargetType = typeof(AppUsagePage)
            };

            Guide = new MasterPageMenuModel()
            {
                Title = "Study Material",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.ic_guide,
                TargetType = typeof(GuidePage)
            };

            Fees = new MasterPageMenuModel()
            {
                Title = "Fees",
                Icon = "ic_practice_exam.png",
                ActiveIcon = "ic_practice_exam_s.png",
                NonActiveIcon = "ic_practice_exam.png",
                SvgPath = SVGPaths.ic_fee_structure_s,
                TargetType = typeof(FeesPage)
            };

            // Home is always the first row. The order of the calls below is the order of the rows,
            // and each call adds its entry only if the stored switch for that module exists and is
            // true.
            menuList.Add(Home);
            // Velvetec builds get a short menu with no Student's Profile and no About Us row;
            // notification and parent_control are offered only to non-teachers and the paper
            // generator only to teachers.
            if (App.IsVelvetecSchool)
            {
                if (!GetUserType())
                {
                    ToShowModuleName("notification");
                }
                ToShowModuleName("practicetest");
                if (GetUserType())
                {
                    ToShowModuleName("papergenerator");
                }
                ToShowModuleName("examgeneration");
                ToShowModuleName("guide");
                if (!GetUserType())
                {
                    ToShowModuleName("parent_control");
                }
            }
            else
            {
                // Example: a student with attendance true, timetable absent, notification false
                // and fees true ends with Home, Attendance, Fees and About Us, in that order.
                if (GetUserType())
                {
                    menuList.Add(StudentProfile);
                }


                ToShowModuleName("attendance");
                ToShowModuleName("timetable");
                ToShowModuleName("homework");
                ToShowModuleName("events");


                if (!GetUserType())
                {
                    ToShowModuleName("notification");
                }


                ToShowModuleName("syllabus");
                ToShowModuleName("examination");
                ToShowModuleName("lessonplanning");
                ToShowModuleName("complainbox");
                if (!GetUserType())
                {
                    ToShowModuleName("downloads");
                }
                ToShowModuleName("practicetest");
                if (GetUserType())
                {
                    ToShowModuleName("papergenerator");
                }
                ToShowModuleName("examgeneration");
                ToShowModuleName("guide");
                ToShowModuleName("fees");
                menuList.Add(AboutSchool);
            }

            // The launch flag is cleared first, so a later drawer built in the same run opens the
            // home page instead. If Notification is not in menuList (teacher, or module off),
            // SetSelectedItemColor finds no matching title and every row is left inactive.
            if (App.IsFromNotification)
            {
                App.IsFromNotification = false;
                // Activator.CreateInstance needs the target page to have a public parameterless
                // constructor; the same pattern is used for every TargetType in this class.
                Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(NotificationsPage)));
                SetSelectedItemColor(Notification);

            }
            else
            {
                if (App.IsVelvetecSchool)
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(HomeUpgradationPage)));
                }
                else
                {
                    Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(HomePage)));
                }
                SetSelectedItemColor(Home);
            }

            // SetSelectedItemColor above already bound this same list through navRefrence;
            // clearing ItemsSource first makes the ListView rebind, since assigning the same list
            // reference again would not count as a change.
            NavigationDrawerList.ItemsSource = null;
            NavigationDrawerList.ItemsSource = menuList;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription lives only while the drawer is on screen; a logout reply arriving
            // after OnDisappearing is not handled here.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesLogoutWebCall, (s, jObj) =>
            {
                // Codes 200 and 202 count as a completed logout: the stored login flags are turned
                // off and the app restarts at a LoginPage inside a new NavigationPage, discarding
                // the drawer. Codes 201 and 203 show an alert; any other code does nothing.
                if ((int)jObj["code"] == 200 || (int)jObj["code"] == 202)
                {
                    SharedPref.SaveApplicationProperty<bool>("IsLoggedIn", false);
                    SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);
                    Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else if ((int)jObj["code"] == 201 || (int)jObj["code"] == 203)
                {
                    DisplayAlert(Constants.project_name, Constants.LogoutNotSuccessfull, Constants.Ok_btn);
                }

            });
        }

        /// <summary>
        /// Returns the stored IsTeacher value, and false when the key was never saved, so a fresh
        /// install behaves as a non-teacher.
        /// </summary>
        public static bool GetUserType()
        {
            var IsTeacher = false;
            if (Application.Current.Properties.ContainsKey("IsTeacher"))
            {
                IsTeacher = SharedPref.LoadApplicationProperty<bool>("IsTeacher");
            }
            return IsTeacher;
        }


        /// <summary>
        /// Adds the entry tied to a module key when that key exists in
        /// Application.Current.Properties and its stored bool is true. A key that is missing,
        /// false, or not listed in the switch adds nothing, and the key string must match the
        /// stored property name exactly.
        /// </summary>
        void ToShowModuleName(string ModuleName)
        {
            if (Application.Current.Properties.ContainsKey(ModuleName))
            {
                switch (ModuleName)
                {
                    case "attendance":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Attendance);
                        break;
                    case "timetable":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(TimeTable);
                        break;
                    case "homework":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Homework);
                        break;
                    case "events":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Events);
                        break;
                    case "notification":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Notification);
                        break;
                    case "syllabus":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Syllabus);
                        break;
                    case "examination":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(ExamAndAssessment);
                        break;
                    case "lessonplanning":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(LessonPlanning);
                        break;
                    case "complainbox":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(ComplainBox);
                        break;
                    case "papergenerator":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(PaperGenerator);
                        break;
                    case "examgeneration":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(OnlineExaminations);
                        break;
                    case "downloads":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(StudyMaterials);
                        break;
                    case "practicetest":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(PracticeExams);
                        break;
                    case "parent_control":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(AppUsage);
                        break;
                    case "guide":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Guide);
                        break;
                    case "fees":
                        if (SharedPref.LoadApplicationProperty<bool>(ModuleName))
                            menuList.Add(Fees);
                        break;
                }
            }
        }

        /// <summary>
        /// Row tap handler with four outcomes: no selected row just closes the drawer, the About Us
        /// row replaces the MainPage, a row that is already active closes the drawer without
        /// rebuilding its page, and any other row gets a new Detail page and becomes the active
        /// row.
        /// </summary>
        void OnMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // SelectedItem is cleared at the end of every handled tap, so it is null here only
            // when the ListView reports a tap without a selection; the drawer is then simply
            // closed.
            if (((ListView)sender).SelectedItem == null)
            {
                IsPresented = false;
                return;
            }
            var item = (MasterPageMenuModel)e.Item;
            // About Us is recognised by reference, so it must be the AboutSchool object built by
            // the latest constructor.
            if (item == AboutSchool)
            {
                var page = new AboutSchoolDrawerPage()
                {
                    Title = item.Title
                };
                Task.Delay(300);
                // Swapping MainPage is posted to the UI thread, and the drawer page stops being
                // the root; any exception from the swap is caught and ignored.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Application.Current.MainPage = page;
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            else
            {
                // These two page flags are set to true on every non-About row tap, including taps
                // on the already active row.
                OEPerformancePage.IsWebServiceCall = true;
                OEForStudentPage.IsWebServiceCall = true;
                // Active rows carry ActiveIcon as their Icon (set by SetSelectedItemColor), so
                // equality means the tapped page is already shown. Example: after Homework is
                // opened its Icon is "ic_homework_s.png", the same as its ActiveIcon, and a second
                // tap only closes the drawer.
                if (item.Icon.Equals(item.ActiveIcon, StringComparison.CurrentCultureIgnoreCase))
                {
                    IsPresented = false;
                    ((ListView)sender).SelectedItem = null;
                    return;
                }
                // The new Detail is assigned before highlighting, so the active-row state matches
                // what is on screen when the next tap checks it.
                var type = item.TargetType;
                IsPresented = false;
                Detail = new NavigationPage((Page)Activator.CreateInstance(type));
                SetSelectedItemColor(item);
            }
            ((ListView)sender).SelectedItem = null;
        }

        void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        /// <summary>
        /// Makes the entry whose Title equals menu's Title the active row (ActiveIcon,
        /// theme_primary text and SVG colour) and resets every other row to NonActiveIcon with
        /// color_000000 text and color_737373 SVG. Matching is by title, so an entry absent from
        /// menuList leaves all rows inactive. The active row's CellStripeColor is left unchanged.
        /// </summary>
        public static void SetSelectedItemColor(MasterPageMenuModel menu)
        {
            try
            {
                foreach (var item in menuList)
                {
                    if (item.Title == menu.Title)
                    {
                        item.CellColor = Color.White;
                        // Colours are looked up in application resources by key; a missing key
                        // throws, and the surrounding catch then skips the rest of the restyling
                        // and the rebind.
                        item.SelectedTextColor = (Color)Application.Current.Resources["theme_primary"];
                        item.Icon = item.ActiveIcon;
                        item.SvgColor = (Color)Application.Current.Resources["theme_primary"];
                    }
                    else
                    {
                        item.CellColor = Color.White;
                        item.CellStripeColor = Color.White;
                        item.SelectedTextColor = (Color)Application.Current.Resources["color_000000"];
                        item.SvgColor = (Color)Application.Current.Resources["color_737373"];
                        item.Icon = item.NonActiveIcon;
                    }
                }
                // Clearing and reassigning forces the drawer ListView to redraw with the changed
                // icons and colours.
                navRefrence.ItemsSource = null;
                navRefrence.ItemsSource = menuList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a module key from the home screen to its entry and opens it the same way a drawer
        /// tap does. The keys are those used by ToShowModuleName plus "studentprofile"; an unknown
        /// key does nothing, and an entry is opened even when it is not in menuList.
        /// </summary>
        public static void HandleCallFromHomePage(string selectedLayout)
        {
            switch (selectedLayout)
            {
                case "studentprofile":
                    ReplaceDetailPagesAsync(StudentProfile);
                    break;
                case "attendance":
                    ReplaceDetailPagesAsync(Attendance);
                    break;
                case "timetable":
                    ReplaceDetailPagesAsync(TimeTable);
                    break;
                case "homework":
                    ReplaceDetailPagesAsync(Homework);
                    break;
                case "events":
                    ReplaceDetailPagesAsync(Events);
                    break;
                case "notification":
                    ReplaceDetailPagesAsync(Notification);
                    break;
                case "syllabus":
                    ReplaceDetailPagesAsync(Syllabus);
                    break;
                case "examination":
                    ReplaceDetailPagesAsync(ExamAndAssessment);
                    break;
                case "lessonplanning":
                    ReplaceDetailPagesAsync(LessonPlanning);
                    break;
                case "complainbox":
                    ReplaceDetailPagesAsync(ComplainBox);
                    break;
                case "downloads":
                    ReplaceDetailPagesAsync(StudyMaterials);
                    break;
                case "practicetest":
                    ReplaceDetailPagesAsync(PracticeExams);
                    break;
                case "papergenerator":
                    ReplaceDetailPagesAsync(PaperGenerator);
                    break;
                case "examgeneration":
                    ReplaceDetailPagesAsync(OnlineExaminations);
                    break;
                case "parent_control":
                    ReplaceDetailPagesAsync(AppUsage);
                    break;
                case "guide":
                    ReplaceDetailPagesAsync(Guide);
                    break;
                case "fees":
                    ReplaceDetailPagesAsync(Fees);
                    break;
            }
        }
        /// <summary>
        /// Static counterpart of the row-tap logic, working on Application.Current.MainPage. If the
        /// main page is not a MasterDetailPage the cast gives null, the first access throws, and
        /// the catch returns without navigating.
        /// </summary>
        public static void ReplaceDetailPagesAsync(MasterPageMenuModel menuItem)
        {
            try
            {
                var mstdetPage = Application.Current.MainPage as MasterDetailPage;
                var item = menuItem;
                // Same active-row check as in OnMenu_ItemTapped: for an entry already showing,
                // only the drawer is closed.
                if (item.Icon.Equals(item.ActiveIcon, StringComparison.CurrentCultureIgnoreCase))
                {
                    mstdetPage.IsPresented = false;
                    return;
                }
                var type = item.TargetType;
                mstdetPage.IsPresented = false;
                mstdetPage.Detail = new NavigationPage((Page)Activator.CreateInstance(type));
                SetSelectedItemColor(item);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the drawer before asking, so the confirmation appears over the current Detail
        /// page; choosing No does nothing further.
        /// </summary>
        private async void LogoutTapped(object sender, EventArgs e)
        {
            IsPresented = false;
            var response = await DisplayAlert(Constants.project_name, "Are you sure you want to logout?", "Yes", "No");
            if (response)
            {
                callWebService();
            }
        }

        /// <summary>
        /// The row above Logout: the change-password popup over the current screen.
        /// </summary>
        void ChangePasswordTapped(object sender, EventArgs e)
        {
            // The drawer is closed first so the popup is pushed over the visible Detail page.
            IsPresented = false;
            Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new PopupPages.ChangePasswordPopupPage());
        }

        /// <summary>
        /// Sends the logout request; its reply arrives later as a MessagingCenter message under
        /// MesLogoutWebCall and is handled by the subscription made in OnAppearing.
        /// </summary>
        void callWebService()
        {
            CallWebService webService = new CallWebService();
            webService.wsCallPost(RequestParameter.Logout(), "/user/Logout", MesLogoutWebCall, true, true);
        }

        /// <summary>
        /// Shows the user-details page as the Detail of the current main page, then marks every row
        /// inactive because this page has no drawer entry. With no row active, the next tap on any
        /// row builds a fresh page.
        /// </summary>
        void UserDetailsGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            try
            {
                var masterPage = Application.Current.MainPage as MasterDetailPage;
                var typ = typeof(UserDetailsPage);
                masterPage.Detail = new NavigationPage((Page)Activator.CreateInstance(typ));
                IsPresented = false;
                GiveAllItemColorBlack();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies the inactive style from SetSelectedItemColor to every row, then rebinds the
        /// drawer list so the change is drawn.
        /// </summary>
        void GiveAllItemColorBlack()
        {
            try
            {
                foreach (var item in menuList)
                {
                    item.CellColor = Color.White;
                    item.CellStripeColor = Color.White;
                    item.SelectedTextColor = (Color)Application.Current.Resources["color_000000"];
                    item.SvgColor = (Color)Application.Current.Resources["color_737373"];
                    item.Icon = item.NonActiveIcon;
                }
                navRefrence.ItemsSource = null;
                navRefrence.ItemsSource = menuList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the logout reply subscription added in OnAppearing; the two calls are paired, so
        /// the handler is attached only while the drawer is visible.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesLogoutWebCall);
        }
    }
}
