using System;
using Velvetec.DataAccess;
using Velvetec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The school server's address, one setting: VELVETEC_SERVER, else the loopback default.
        /// Paths are appended as "/user/login" (BaseUrl, DownloadUrl) or "index.php?r=..." (Host).
        /// </summary>
        static readonly string Server = (Environment.GetEnvironmentVariable("VELVETEC_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');
        public static string BaseUrl = Server;
        public static string Host = Server + "/";
        public static string DownloadUrl = Server;

        /// <summary>
        /// The device's id, sent with the login and the device checks; the platform sets it at start.
        /// </summary>
        public static string DeviceId { get; set; } = "";
        public static string FcmToken = "";
        public static string DeviceStatus = "1";
        public static string OrganizationId = "1";

        /// <summary>
        /// Which build this is: nothing in the app sets it, so it is a setting of the start
        /// (VELVETEC_SCHOOL_APP=1): the Velvetec school build with sign-up and the upgrade home.
        /// </summary>
        public static bool IsVelvetecSchool = Environment.GetEnvironmentVariable("VELVETEC_SCHOOL_APP") == "1";

        public static double ScreenHeight;
        public static double ScreenWidth;
        public static double ToolbarHeight;
        public static double StatusBarHeight;

        public static bool IsToShowInternetConnectivityDialog = true;
        public static bool isLoginCheked;
        public static bool IsFromNotification;
        public static bool isFromEditHomework;
        public static bool IsFromAppUsagePage;
        public static bool IsFromSetting;
        public static bool IsFromAppUsagePermission;

        /// <summary>The offline practice-exam queries over the question banks.</summary>
        public static ExamHelper ExamDAUtil = new ExamHelper();
        public static ExamReportHelper ExamReportDAUtil = new ExamReportHelper();
        public static AppUsageHelper AppUsageUtil = new AppUsageHelper();
        public static DataAccessUtil DAUtil = new DataAccessUtil();
        public static ExamResultUtil examResultUtil = new ExamResultUtil();
        public static ChapterReportUtil ChapterReportDAUtil = new ChapterReportUtil();

        public App()
        {
            InitializeComponent();
            SetMainPage();
        }

        /// <summary>The first page (App.Start.cs: the login page, or home for a remembered user).</summary>
        partial void SetMainPage();
    }
}
