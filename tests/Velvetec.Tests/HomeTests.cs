/*
 * Checks what each role lands on and what its drawer offers, then logout, closing from Home, and
 * the paid-access flow for trial and expired users. Each test logs in through the fixture and
 * drives the app with console commands. Screens are checked as text, and server-side effects are
 * read from the fixture's store tables under Store.Lock. ChoosePackage takes the expired user from
 * login to the payment page of the first package. Expiry and LastTransaction read the server's
 * rows for the user ids these tests rely on.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>Home, the side menu, logout, and the upgrade home's trial, paywall and payment.</summary>
    [Collection("App")]
    public class HomeTests
    {
        readonly AppFixture app;
        public HomeTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Drawer entries in order, each written as title:page, where page is the page its row
        /// opens. The first entry, Home, has no page and is never tapped.
        /// </summary>
        const string Teacher = "Home|Student's Profile:SPStandardBatchListPage|Attendance:AttendancePage|Timetable:TimetablePage|Homework:HomeworkPage|Events:EventsPage|Syllabus:SyllabusPage|Exams & Result:ExamCourseBatchPage|Lessson Plan:LessionPlanningPage|Complain:ComplainPage|Practice Exam:PEForStudentsPage|Paper Generator:ManagePaperPage|Online Examinations:OEForTeacherPage|Study Material:GuidePage|About Us:AboutUsPage";
        // student2's school has no complaint box and no fees module.
        const string Student = "Home|Attendance:StudentAttendencePage|Timetable:TimetablePage|Homework:HomeworkPage|Events:EventsPage|Notifications:NotificationsPage|Syllabus:SyllabusPage|Exams & Result:ExamListForStudentPage|Documents:DownloadsPage|Practice Exam:PEForStudentsPage|Online Examinations:OEForStudentPage|Study Material:GuidePage|About Us:AboutUsPage";

        [Theory]
        [InlineData("teacher", "teacher123", Teacher, "Students Profile|Attendance|Timetable|Homework|Events|Syllabus|Exams and Results|Lesson Planning|Complaint Box|Practice Exam|Paper Generator|Exam Generation|Study Material|About School")]
        [InlineData("student2", "student234", Student, "Attendance|Timetable|Homework|Events|Notification|Syllabus|Exams and Results|Documents|Practice Exam|Exam Generation|Study Material|About School")]
        public void HomeAndMenuFollowTheRoleAndModulesAndEachEntryOpensItsPage(string user, string password, string menu, string tiles)
        {
            var home = app.LogIn(user, password);
            // The home tiles are the Label lines after the screen's header line, with the
            // 7-character "Label: " prefix cut off, and they must appear in the given order.
            Assert.Equal(tiles.Split('|'), home.Split('\n').Skip(1).Where(l => l.StartsWith("Label: ")).Select(l => l.Substring(7).Trim()));
            var entries = menu.Split('|').Select(e => e.Split(':')).ToList();
            // The drawer's rows must be exactly the entry titles, in the same order.
            Assert.Equal(entries.Select(e => e[0]), AppFixture.Rows(app.Do("menu")));
            Assert.Contains("lblUsername: Username: " + user, app.Do("tap UserDetailsContainer"));
            // Row 1 is Home and has no page, so the loop starts at 2. The drawer is reopened
            // before each row because tapping a row navigates away. For row 3, for example, the
            // expected page is entries[2][1], the third entry's page.
            for (int row = 2; row <= entries.Count; row++)
            {
                app.Do("menu");
                Assert.StartsWith("== " + entries[row - 1][1], app.Do("row NavigationDrawerList " + row));
            }
        }

        [Fact]
        public void DocumentsTileListsTheStudentsDocumentsAndOpensOne()
        {
            app.LogIn("student", "student123");
            Assert.Equal(new[] { "Science: Chapter 1 notes | science-chapter-1.txt", "Mathematics: formula sheet | maths-formulas.txt" }, AppFixture.Rows(app.Do("tap Documents")));
            var screen = app.Do("row 1");
            Assert.StartsWith("== DocumentViewerPage: science-chapter-1.txt", screen);
            Assert.Contains("/uploads/documents/science-chapter-1.txt", screen);
        }

        [Fact]
        public void LogoutIsRecordedAndForgetsTheUser()
        {
            app.LogIn("student", "student123");
            app.Do("menu");
            Assert.Contains("Are you sure you want to logout?", app.Do("tap Logout"));
            Assert.StartsWith("== LoginPage", app.Do("answer Yes"));
            // The server's threads write to the same store, so the table is read under its lock.
            lock (app.Store.Lock)
                Assert.Contains(app.Store.Table("logouts"), l => (string)l["user_id"] == "2");
            // After a restart the app is still on the login page, which shows that logging out
            // left no session on the device.
            app.Restart();
            Assert.StartsWith("== LoginPage", app.Console.Screen());
        }

        [Fact]
        public void BackOnHomeAsksBeforeTheAppCloses()
        {
            app.LogIn("student", "student123");
            Assert.Contains("Do you want to close the app?", app.Do("back"));
            // NO keeps the app on Home; only YES closes it.
            Assert.StartsWith("== HomePage", app.Do("answer NO"));
            app.Do("back");
            app.Do("answer YES");
            Assert.True(app.Finished);
        }

        [Fact]
        public void TrialUserSeesTheTrialsEndFromTheServer()
        {
            var screen = AppFixture.School(() => app.LogIn("trial", "trial123"));
            Assert.StartsWith("== HomeUpgradationPage", screen);
            // The message must show the expiry date the server stores for user 4, so the date
            // comes from the server, not the device.
            Assert.Contains($"Your free trial package will expire on {Expiry("4")}.", screen);
        }

        // The gateway stand-in never takes money: the page ends on the failure URL and the user stays expired.
        [Fact]
        public void ExpiredUserMeetsThePaywallAndThePaymentEndsUnpaid()
        {
            AppFixture.School(() =>
            {
                ChoosePackage();
                // Payment gets up to 10 seconds because the payment page runs until it reaches its
                // result.
                Assert.True(app.Console.WaitFor("Payment failed.", 10000));
                return app.Do("answer Ok");
            });
            // After the failed payment the transaction is unpaid, the paywall comes back, and user
            // 5's expiry is still in the past.
            Assert.Equal("unpaid", LastTransaction()["status"]?.ToString());
            Assert.True(app.Console.WaitFor("== Popup ExpiryPopupPage", 5000));
            Assert.True(DateTime.Parse(Expiry("5")) < DateTime.Today);
        }

        [Fact]
        public void BackOnThePaymentPageCancelsTheTransaction()
        {
            var screen = AppFixture.School(() =>
            {
                ChoosePackage();
                // Back on the payment page asks first. Answering Yes marks the transaction
                // cancelled on the server and returns to the paywall.
                Assert.Contains("Do you want to cancel the transaction?", app.Do("back"));
                app.Do("answer Yes");
                Assert.True(app.Console.WaitFor("The transaction was cancelled.", 5000));
                return app.Do("answer OK");
            });
            Assert.Equal("cancelled", LastTransaction()["status"]?.ToString());
            Assert.StartsWith("== Popup ExpiryPopupPage", screen);
            Assert.True(DateTime.Parse(Expiry("5")) < DateTime.Today);
        }

        // From a fresh login of the expired user to the payment page of the first package; Back can't close the paywall.
        void ChoosePackage()
        {
            var paywall = app.LogIn("expired", "expired123");
            Assert.StartsWith("== Popup ExpiryPopupPage", paywall);
            // Back on the paywall returns the very same screen, so the paywall cannot be
            // dismissed.
            Assert.Equal(paywall, app.Do("back"));
            // Each package shows the date access would run to, which is today plus the package's
            // length: 90 days for Quarterly and 365 for Yearly.
            Assert.Equal(new[] { "Quarterly: 3 months of full access | Rs. 699 | Rs. 499 | Expired On " + DateTime.Today.AddDays(90).ToString("yyyy-MM-dd"),
                "Yearly: 12 months of full access | Rs. 2499 | Rs. 1499 | Expired On " + DateTime.Today.AddDays(365).ToString("yyyy-MM-dd") }, AppFixture.Rows(app.Do("tap updatePayment")));
            app.Do("row 1");
            // Row 1 picks Quarterly, and the OK button then opens the payment page for it.
            Assert.StartsWith("== PaymentPage", app.Do("tap PaymentBtnOk"));
        }

        string Expiry(string userId)
        {
            // Returns the expiry date as stored for the given user id. First throws if no user has
            // that id.
            lock (app.Store.Lock)
                return app.Store.Table("users").First(u => (string)u["id"] == userId)["expiry_date"].ToString();
        }

        JsonNode LastTransaction()
        {
            // Last takes user 5's newest transaction, because earlier tests sharing the store may
            // have left older ones.
            lock (app.Store.Lock)
                return app.Store.Table("transactions").Last(t => (string)t["user_id"] == "5");
        }
    }
}
