/*
 * Drives the app through its text console as the student and the teacher, and reads each screen
 * back as text to check the study-guide pages. OpenRealNumbers is the common way into a chapter's
 * topics. Pdf gives the path where a topic's guide is saved on disk, so a test can delete the file
 * to force a download or check it afterwards. All tests in the App collection share one fixture,
 * so the requests log and the saved files carry over from test to test, and each test clears or
 * checks them first.
 */
using System.Net.Http;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>Study guides (subject, chapters, topics; a topic's PDF behind the device check).</summary>
    [Collection("App")]
    public class GuidesTests
    {
        /// <summary>
        /// Shared with every test class in the App collection, so its store, console, requests log
        /// and data folder outlive a single test.
        /// </summary>
        readonly AppFixture app;
        public GuidesTests(AppFixture app) => this.app = app;

        /// <summary>The student's guides: Mathematics first, then Real Numbers' topics.</summary>
        string OpenRealNumbers()
        {
            // Each step waits for its text because the pages load their lists asynchronously. The
            // returned screen is taken only after the topics have appeared.
            app.LogIn("student", "student123");
            Wait("Label: Study Material");
            app.Do("tap Study Material");
            Wait("row 1: Real Numbers");
            app.Do("row 1");
            Wait("row 1: Euclid's Division Lemma");
            return app.Console.Screen();
        }

        /// <summary>Opens a page from the drawer menu by its title.</summary>
        string Menu(string title)
        {
            // Opens the drawer and takes the number of the row whose text is the title followed by
            // a line end. That row is then tapped, so the row is found by its title whatever its
            // position in the role's menu.
            var row = System.Text.RegularExpressions.Regex.Match(app.Do("menu"), @"row (\d+): " + title + "\n").Groups[1].Value;
            return app.Do("row " + row);
        }

        /// <summary>
        /// Gives the app up to 5 seconds to show the text. If it never does, the assertion message
        /// is the current screen.
        /// </summary>
        void Wait(string text) => Assert.True(app.Console.WaitFor(text, 5000), app.Console.Screen());

        /// <summary>
        /// The app saves a topic's guide under the fixture's data folder, named by the topic id.
        /// </summary>
        string Pdf(string topicId) => Path.Combine(app.DataFolder, "data", "files", topicId + ".pdf");

        [Fact]
        public void TheStudentPicksASubjectAndSeesItsChaptersAndTopics()
        {
            var screen = OpenRealNumbers();
            Assert.Contains("row 2: Fundamental Theorem of Arithmetic", screen);
            Menu("Home");
            app.Do("tap Study Material"); // a new guide page, opened after the topics page, loads its own subjects
            Wait("row 2: Polynomials");
            app.Do("tap SelectSubjectContainer");
            app.Do("row 2");
            screen = app.Do("tap OK");
            Assert.Contains("lblSubjectFilter: Science", screen);
            Assert.Contains("row 2: Life Processes", screen);
            app.Do("row 2");
            Wait("row 2: Respiration");
        }

        [Fact]
        public async Task ATopicsGuideIsDownloadedAfterTheDeviceCheckAndOpens()
        {
            // Deleting the saved PDF first makes the tap download the guide instead of opening it
            // from disk.
            File.Delete(Pdf("1"));
            OpenRealNumbers();
            // Clearing the log here leaves only the requests made by the tap on the topic.
            app.Requests.Clear();
            app.Do("row 1");
            Wait("Alert: Download: File downloaded and saved");
            // The device check has to come first, then the file itself, with no other request
            // between them.
            Assert.Equal(new[] { "/Studymaterial/Authenticateguides", "/uploads/guide_pdfs/1.pdf" }, app.Requests);
            var screen = app.Do("answer Open PDF");
            Assert.StartsWith("== GuidePdfViewerPage: 1.pdf", screen);
            Assert.Contains("Document PdfDocView: " + Pdf("1"), screen);
            // The bytes saved on disk must match the bytes the server serves at the same path.
            var served = await new HttpClient().GetByteArrayAsync(App.DownloadUrl + "/uploads/guide_pdfs/1.pdf");
            Assert.Equal(served, File.ReadAllBytes(Pdf("1")));
        }

        [Fact]
        public void ADownloadedGuideOpensAgainFromTheDiskWithoutTheServer()
        {
            OpenRealNumbers();
            // An earlier test sharing the fixture may already have saved this guide. It is
            // downloaded only when missing, so the test passes in any order.
            if (!File.Exists(Pdf("2")))
            {
                app.Do("row 2");
                Wait("File downloaded and saved");
                app.Do("answer Cancel");
            }
            app.Requests.Clear();
            var screen = app.Do("row 2");
            Assert.StartsWith("== GuidePdfViewerPage: 2.pdf", screen);
            Assert.Contains("Document PdfDocView: " + Pdf("2"), screen);
            // With no request logged, the second open must have read the file from disk.
            Assert.Empty(app.Requests);
        }

        [Fact]
        public async Task AfterTheAccountLogsInOnAnotherDeviceTheDownloadIsRefused()
        {
            File.Delete(Pdf("1"));
            OpenRealNumbers();
            // Logging the same account in over HTTP with another device id makes the app's device
            // check fail on the next download.
            var other = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "student", ["password"] = "student123", ["device_id"] = "another-phone" });
            (await new HttpClient().PostAsync(App.BaseUrl + "/user/login", other)).EnsureSuccessStatusCode();
            app.Do("row 1");
            Wait("Alert: Velvetec School: You are logged in with a different device.");
            var screen = app.Do("answer OK");
            Assert.StartsWith("== GuidePage", screen);
            // The refusal leaves no file behind, so a later open has to go through the check
            // again.
            Assert.False(File.Exists(Pdf("1")));
        }

        // Branches of the guide page: a teacher picks a course, then its subject; a subject with no chapters shows the empty panel.
        [Fact]
        public void ATeacherPicksACourseThenASubjectAndAnEmptySubjectShowsNoData()
        {
            app.LogIn("teacher", "teacher123");
            Menu("Study Material");
            // The teacher's page opens on Standard 9, and row 2 of the picker is Standard 10.
            Wait("lblStandardFilter: Standard 9");
            app.Do("tap SelectStandardContainer");
            app.Do("row 2");
            var screen = app.Do("tap OK");
            Wait("row 1: Real Numbers");
            Assert.Contains("lblStandardFilter: Standard 10", app.Console.Screen());
            app.Do("tap SelectSubjectContainer");
            // Row 3 is a subject with no chapters, so the page shows the empty panel and no rows.
            app.Do("row 3");
            screen = app.Do("tap OK");
            Assert.Contains("Data Not Found!", screen);
            Assert.DoesNotContain("row 1:", screen);
        }
    }
}
