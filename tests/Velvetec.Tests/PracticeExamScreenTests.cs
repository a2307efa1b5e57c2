/*
 * Drives the practice-exam screens as seeded students. Each test logs in, opens the hub, fetches
 * the Mathematics package if this user lacks it, then runs a practice, exam, blueprint or report
 * flow. Question matches the question text on screen to its row in the server store, and Answer,
 * Marks and Wrong read that row to pick options and work out expected scores. Blueprint titles get
 * a random suffix, so runs against the same device data never clash with earlier blueprints.
 * Screens that change in the background, such as downloads, timers and loading popups, are awaited
 * with Console.WaitFor, and taps the exam throttles are spaced with sleeps.
 */
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>
    /// Practice exams through the screens, as the seeded students on the practice-exam hub:
    /// question banks, practice and exam modes with their results and review, blueprints and the
    /// performance report.
    /// </summary>
    [Collection("App")]
    public class PracticeExamScreenTests
    {
        /// <summary>
        /// Shared through the "App" collection, so tests here never run alongside the
        /// paper-generator tests.
        /// </summary>
        readonly AppFixture app;
        public PracticeExamScreenTests(AppFixture app) => this.app = app;

        string Hub(string user = "student", string password = "student123")
        {
            app.LogIn(user, password);
            return app.Do("tap \"Practice Exam\"");
        }

        /// <summary>The Download and Update page once the server's packages are listed.</summary>
        string Packages()
        {
            app.Do("tap \"Download & Update\"");
            // The Science row appearing is taken as the sign that the package list has loaded. On
            // timeout, the current screen becomes the failure message.
            Assert.True(app.Console.WaitFor("row 2: Science", 5000), app.Console.Screen());
            return app.Console.Screen();
        }

        /// <summary>Taps the download icon of the subject's row and waits until it is gone (downloaded and unzipped).</summary>
        void Download(string subject)
        {
            // Only rows that still show a download icon are collected, in screen order. The
            // subject's position among them, plus one, picks its icon: with Mathematics and
            // Science both pending, Science maps to imgDownload#2.
            var icons = Regex.Matches(app.Console.Screen(), @"row \d+: (\w+) \| \[ic_download.png\]").Select(m => m.Groups[1].Value).ToList();
            app.Do($"tap imgDownload#{icons.IndexOf(subject) + 1}");
            // The wait ends when the subject's row ends right after its name, that is, when its
            // icon has gone.
            Assert.True(app.Console.WaitFor($": {subject}\n", 10000), app.Console.Screen());
        }

        /// <summary>Logs in, downloads Mathematics if this user has not, and returns on the hub.</summary>
        void WithMathematics(string user = "student", string password = "student123")
        {
            Hub(user, password);
            // The download only happens when the icon still shows, so repeated tests for one user
            // fetch the package once.
            if (Packages().Contains("Mathematics | [ic_download.png]"))
                Download("Mathematics");
            app.Do("back");
        }

        /// <summary>From the hub: Exam, Mathematics, the count and minutes, practice or exam, the chapter ticked (1 or 2); returns the first question.</summary>
        string Start(int questions, int minutes, bool exam, int chapter)
        {
            app.Do("tap Exam");
            app.Do("row 1");
            // Without this tap the flow stays in practice mode.
            if (exam) app.Do("tap exam_container");
            app.Do($"type entry_no_of_question {questions}");
            app.Do($"type timeduration {minutes}");
            app.Do("tap Next");
            // The chapter argument is the index among the check boxes, so 1 or 2 ticks the first
            // or second chapter.
            app.Do($"tap [ic_check_box.png]#{chapter}");
            return app.Do("tap Next");
        }

        JsonNode Question(string screen)
        {
            // The group stops at the line break, and Trim removes trailing whitespace before the
            // exact comparison.
            var text = Regex.Match(screen, @"QuestionWebView: (.*)").Groups[1].Value.Trim();
            lock (app.Store.Lock)
                return app.Store.Table("questions").Single(q => (string)q["question"] == text).DeepClone();
        }

        /// <summary>
        /// The stored answer is the option number used in the gridOption names.
        /// </summary>
        static int Answer(JsonNode question) => int.Parse((string)question["answer"]);

        /// <summary>A question's marks: the number its type ends with (O-1, O-2).</summary>
        static int Marks(JsonNode question) => int.Parse(((string)question["type"]).Substring(2));

        /// <summary>A wrong option the screen still shows.</summary>
        static int Wrong(string screen, JsonNode question) => Enumerable.Range(1, 4).First(i => i != Answer(question) && screen.Contains($"gridOption{i}:"));

        /// <summary>The review's statuses in order.</summary>
        static List<string> Statuses(string review) => Regex.Matches(review, @"Label: Status\nLabel: (.*)").Select(m => m.Groups[1].Value).ToList();

        /// <summary>From the hub: a new blueprint for Mathematics with per-chapter counts of 1-mark and 2-mark questions, saved; returns the list.</summary>
        string CreateBlueprint(string title, params (int OneMark, int TwoMarks)[] chapters)
        {
            app.Do("tap Blueprint");
            app.Do("tap [ic_add_homework.png]");
            app.Do($"type etBluePrintTitle \"{title}\"");
            app.Do("row 1");
            app.Do("tap Next");
            // Each tuple opens chapter row c + 1 and taps its plus buttons that many times: (2, 1)
            // means two taps on oneMarkPlus and one on twoMarksPlus.
            for (int c = 0; c < chapters.Length; c++)
            {
                app.Do($"row {c + 1}");
                for (int i = 0; i < chapters[c].OneMark; i++) app.Do("tap oneMarkPlus");
                for (int i = 0; i < chapters[c].TwoMarks; i++) app.Do("tap twoMarksPlus");
                app.Do("tap Ok");
            }
            return app.Do("tap Save");
        }

        /// <summary>From the hub: a new "For All Chapters" blueprint for Mathematics asking that many 2-mark questions a chapter, saved.</summary>
        void CreateForAllChaptersBlueprint(string title, int twoMarks)
        {
            app.Do("tap Blueprint");
            app.Do("tap [ic_add_homework.png]");
            app.Do($"type etBluePrintTitle \"{title}\"");
            // The "For All Chapters" switch makes the next page take one count for every chapter
            // instead of one per chapter row.
            app.Do("tap lblForAllChapters");
            app.Do("row 1");
            app.Do("tap Next");
            app.Do("row 2");
            // Each tap of the add icon on the chosen row raises the per-chapter count by one.
            for (int i = 0; i < twoMarks; i++) app.Do("tap [ic_add_homework.png]");
            app.Do("tap OK");
            app.Do("tap Save");
        }

        /// <summary>From the blueprint list: back to the hub, Exam by blueprint, Mathematics and the blueprint of that title.</summary>
        void ChooseBlueprint(string title)
        {
            // Save leaves the app on the blueprint list, so back returns to the hub before Exam is
            // opened.
            app.Do("back");
            app.Do("tap Exam");
            app.Do("tap blue_print_container");
            app.Do("row 1");
            var screen = app.Do("tap blueprintSelection");
            // The picker's rows are read from its screen, so the blueprint is found by title
            // wherever it sorts.
            app.Do($"row {RowOf(screen, title)}");
            app.Do("tap OK");
        }

        /// <summary>Taps the result's REVIEW and waits for the review's totals (its loading popup stays up 100 ms a question).</summary>
        string Review()
        {
            app.Do("tap review");
            // Results only show once the loading popup closes, so the wait scales with the
            // question count.
            Assert.True(app.Console.WaitFor("Label lblResult:", 5000), app.Console.Screen());
            return app.Console.Screen();
        }

        /// <summary>
        /// The pattern needs a line break right after the text, so a longer title that starts the
        /// same way does not match. If nothing matches, int.Parse gets an empty string and throws.
        /// </summary>
        static int RowOf(string screen, string text) => int.Parse(Regex.Match(screen, $@"row (\d+): {Regex.Escape(text)}\n").Groups[1].Value);

        [Fact]
        public void ABankIsDownloadedUnzippedAndItsSubjectOffered()
        {
            // This seeded student has not downloaded Science yet, so its row still shows the icon.
            Hub("student4", "student456");
            Assert.Contains("row 2: Science | [ic_download.png]", Packages());
            Download("Science");
            Assert.Contains("row 2: Science\n", app.Console.Screen());
            // The package is checked after unzipping by opening the bank file in the app's data
            // folder and counting its question rows.
            using (var bank = new SQLite.SQLiteConnection(Path.Combine(app.DataFolder, "data", "files", "5.sqlite")))
                Assert.Equal(8, bank.ExecuteScalar<int>("select count(*) from question_master"));
            app.Do("back");
            // A downloaded subject becomes selectable on the Exam page.
            Assert.Contains("row 1: Science", app.Do("tap Exam"));
        }

        [Fact]
        public void ARaisedVersionIsOfferedAsAnUpdateThatDownloadsAgain()
        {
            WithMathematics();
            lock (app.Store.Lock)
            {
                // Single requires exactly one package row for this subject id. The version is
                // stored as a string, so it is parsed, raised by one and written back.
                var package = app.Store.Table("practice_packages").Single(p => (string)p["subject_id"] == "4");
                package["version"] = (int.Parse((string)package["version"]) + 1).ToString();
            }
            var screen = Packages();
            Assert.Contains("row 1: Mathematics | [ic_download.png]", screen);
            Assert.Matches(@"Update Available \(\d\)", screen);
            // Zip requests are counted before and after, because other tests may already have
            // fetched this package from the shared server.
            var before = app.Requests.Count(r => r == "/uploads/packages/4.zip");
            Download("Mathematics");
            Assert.Equal(before + 1, app.Requests.Count(r => r == "/uploads/packages/4.zip"));
        }

        [Fact]
        public void AfterALoginOnASecondDeviceThisOneIsRefused()
        {
            app.LogIn("student", "student123");
            // The second login goes straight to the server with another device id, bypassing the
            // app; .Result blocks until the post completes.
            using (var http = new HttpClient())
                http.PostAsync(Environment.GetEnvironmentVariable("VELVETEC_SERVER") + "/user/login", new FormUrlEncodedContent(new Dictionary<string, string>
                    { ["username"] = "student", ["password"] = "student123", ["device_id"] = "phone-2" })).Result.EnsureSuccessStatusCode();
            app.Do("tap \"Practice Exam\"");
            Assert.True(app.Console.WaitFor("Alert: Velvetec School: You are logged in with a different device. [OK]", 5000), app.Console.Screen());
            // Dismissing the alert sends the app back to the home page.
            Assert.StartsWith("== HomePage", app.Do("answer OK"));
        }

        [Fact]
        public void PracticeLocksEachAnswerWithFiftyFiftyAndCountsCorrectWrongAndSkipped()
        {
            WithMathematics();
            var screen = Start(3, 10, false, 1);
            Assert.StartsWith("== PEExamPracticePage", screen);
            // Lock without a chosen option is refused with an alert, which must be answered before
            // the next tap.
            Assert.Contains("Alert: Velvetec School: Please select an answer to lock the question.", app.Do("tap Lock"));
            app.Do("answer OK");
            var first = Question(screen);
            app.Do($"tap gridOption{Answer(first)}");
            app.Do("tap Lock");
            screen = app.Do("tap Next");
            var second = Question(screen);
            // The help count on the page goes up by one with each 50-50.
            screen = app.Do("tap 50-50");
            // Two wrong options are hidden; the right one stays.
            Assert.Equal(2, Regex.Matches(screen, @"Tappable gridOption\d").Count);
            Assert.Contains($"gridOption{Answer(second)}:", screen);
            Assert.Contains("Label lblHelpTaken: 1", screen);
            app.Do($"tap gridOption{Wrong(screen, second)}");
            app.Do("tap Lock");
            var third = Question(app.Do("tap Next"));
            app.Do("tap Done");
            // Done asks for confirmation; Yes ends the practice on the result page.
            screen = app.Do("answer Yes");
            Assert.StartsWith("== PEExamResultPage", screen);
            Assert.Contains("Label totalQuestion: 3", screen);
            // Two of the three questions were locked, one correctly.
            Assert.Contains("Label attempQuestion: 2", screen);
            Assert.Contains("Label correctanswer: 1", screen);
            Assert.Contains("Label helptaken: 1", screen);
            var review = Review();
            Assert.Equal(new[] { "Correct", "Wrong", "Not Attempted" }, Statuses(review));
            // The result is the share of marks: the first question's of all three.
            Assert.Contains($"Label lblResult: {(float)Marks(first) / (Marks(first) + Marks(second) + Marks(third)) * 100f:N2}%", review);
        }

        [Fact]
        public void AnExamRunsOnItsTimerAndCountsSkippedQuestions()
        {
            WithMathematics();
            // A one-minute exam on the second chapter.
            var screen = Start(3, 1, true, 2);
            Assert.StartsWith("== PEActualExamPage", screen);
            Assert.Contains("Label lblTotalTimeLeft: 00 : 01 : 00", screen);
            // The prefix matches any second from 00 : 00 : 50 to 00 : 00 : 59, so the timer is
            // shown to be counting down.
            Assert.True(app.Console.WaitFor("Label lblTotalTimeLeft: 00 : 00 : 5", 5000), app.Console.Screen());
            // Next and Skip ignore a second tap within half a second, as a person's pace allows.
            app.Do($"tap gridOption{Answer(Question(screen))}");
            Thread.Sleep(600);
            app.Do("tap Next");
            Thread.Sleep(600);
            // The second question is skipped, which is why it reviews as Skip rather than Not
            // Attempted.
            screen = app.Do("tap Skip");
            app.Do($"tap gridOption{Wrong(screen, Question(screen))}");
            Thread.Sleep(600);
            // Next on the last question asks for confirmation, answered on the next line.
            app.Do("tap Next");
            screen = app.Do("answer Yes");
            Assert.StartsWith("== PEExamResultPage", screen);
            Assert.Contains("Label attempQuestion: 2", screen);
            Assert.Contains("Label correctanswer: 1", screen);
            Assert.Contains("Label lblhelpTaken: Total Skip", screen);
            // In exam mode, the help label counts skips instead of 50-50s.
            Assert.Contains("Label helptaken: 1", screen);
            Assert.Equal(new[] { "Correct", "Skip", "Wrong" }, Statuses(Review()));
        }

        [Fact]
        public void AskingMoreQuestionsThanTheBankHoldsOffersThoseItHas()
        {
            WithMathematics();
            var screen = Start(50, 10, false, 1);
            // Fifty questions exceed what the first chapter's bank holds, so the app offers to
            // continue with fewer.
            Assert.Contains("Alert: Velvetec School: Not enough questions. Do you want to continue with the available questions? [Yes] [No]", screen);
            Assert.StartsWith("== PEExamSelectQuestionPage", app.Do("answer No"));
            // No keeps the count asked for, so Next asks again; Yes takes what the bank holds.
            Assert.Contains("Alert: Velvetec School: Not enough questions. Do you want to continue with the available questions? [Yes] [No]", app.Do("tap Next"));
            screen = app.Do("answer Yes");
            Assert.StartsWith("== PEExamPracticePage", screen);
            // Yes caps the practice at the questions the bank holds.
            Assert.Contains("Label lblTotalQuestionCount: 6", screen);
        }

        // Manual mode wants whole numbers: any other count or duration is told as missing.
        [Fact]
        public void ACountOrDurationThatIsNotAWholeNumberIsTold()
        {
            WithMathematics();
            app.Do("tap Exam");
            app.Do("row 1");
            // A fractional count is rejected as though nothing were entered.
            app.Do("type entry_no_of_question 1.5");
            app.Do("type timeduration 10");
            Assert.Contains("Label lblErrForTxtField: Please enter the number of questions.", app.Do("tap Next"));
            app.Do("type entry_no_of_question 3");
            app.Do("type timeduration 1.5");
            Assert.Contains("Label lblErrForTxtField: Please enter the time duration.", app.Do("tap Next"));
        }

        [Fact]
        public void WrongQuestionsChosenBeforeBlueprintModeAreNotKeptBackInManualMode()
        {
            WithMathematics();
            app.Do("tap Exam");
            app.Do("row 1");
            // A blueprint is chosen first and then switched away from, so any selection it kept
            // would show in the manual count.
            app.Do("tap blueprintSelection");
            app.Do("row 2");
            app.Do("tap OK");
            app.Do("tap blue_print_container");
            app.Do("tap manual_selection_container");
            app.Do("type entry_no_of_question 6");
            app.Do("type timeduration 10");
            app.Do("tap Next");
            app.Do("tap [ic_check_box.png]#1");
            var screen = app.Do("tap Next");
            Assert.StartsWith("== PEExamPracticePage", screen);
            // The full count of six comes through in manual mode.
            Assert.Contains("Label lblTotalQuestionCount: 6", screen);
        }

        // A question row's id joins the exam id to the question id, so past exam 2147 it is beyond the int range.
        [Fact]
        public void AnExamSavedAfterThousandsOfOthersKeepsItsQuestions()
        {
            WithMathematics();
            // The app's own local database is opened through the Xamarin dependency service to set
            // up its id state directly.
            var db = Xamarin.Forms.DependencyService.Get<ISQLite>().GetConnection();
            // The exam ids go on from the highest ever given.
            db.Execute("INSERT INTO exam_master (exam_id) VALUES (?)", 2200);
            // Deleting the row at once leaves the table as it was, apart from the highest id it
            // has given.
            db.Execute("DELETE FROM exam_master WHERE exam_id = ?", 2200);
            // The connection is closed before the app runs the exam on the same database.
            db.Close();
            var screen = Start(2, 10, false, 1);
            Assert.StartsWith("== PEExamPracticePage", screen);
            Assert.Contains("Label lblTotalQuestionCount: 2", screen);
        }

        [Fact]
        public void ABlueprintIsCreatedWithItsTotalsEditedAndDeleted()
        {
            WithMathematics();
            // Six hex characters from a new Guid keep the title unique across runs.
            var title = "Weekly " + Guid.NewGuid().ToString("N")[..6];
            app.Do("tap Blueprint");
            app.Do("tap [ic_add_homework.png]");
            app.Do($"type etBluePrintTitle \"{title}\"");
            app.Do("row 1");
            app.Do("tap Next");
            var screen = app.Do("row 1");
            // The first chapter's bank holds 5 one-mark questions and 1 two-mark question, which
            // caps the plus buttons.
            Assert.Contains("Label lblOneMarkTotalQuestions: 5", screen);
            Assert.Contains("Label lbltwoMarksTotalQuestions: 1", screen);
            app.Do("tap oneMarkPlus");
            app.Do("tap oneMarkPlus");
            app.Do("tap twoMarksPlus");
            screen = app.Do("tap Ok");
            Assert.Contains("row 1: Real Numbers | 3", screen);
            // Traced: lblGtotal = 2 × 1 + 1 × 2 = 4 and lbltotalmark = 2 + 1 = 3, matching the
            // chapter row's 3.
            Assert.Contains("Label lblGtotal: 4", screen);
            Assert.Contains("Label lbltotalmark: 3", screen);
            screen = app.Do("tap Save");
            Assert.Contains($": {title} - Mathematics\n", screen);

            // Tapping the saved row opens the edit page with the stored counts.
            screen = app.Do($"row {RowOf(screen, title + " - Mathematics")}");
            Assert.StartsWith("== PECreateBlueprintPage: Edit Blueprint", screen);
            Assert.Contains("Label lblGtotal: 4", screen);
            app.Do("tap Next");
            app.Do("row 2");
            app.Do("tap oneMarkPlus");
            app.Do("tap Ok");
            screen = app.Do("tap Save");
            screen = app.Do($"row {RowOf(screen, title + " - Mathematics")}");
            // One more one-mark question from chapter 2 gives lblGtotal 4 + 1 = 5 and lbltotalmark
            // 3 + 1 = 4.
            Assert.Contains("Label lblGtotal: 5", screen);
            Assert.Contains("Label lbltotalmark: 4", screen);

            app.Do("tap Delete");
            // Confirming the delete returns to the list without the title.
            screen = app.Do("answer Yes");
            Assert.StartsWith("== PEBlueprintListPage", screen);
            Assert.DoesNotContain(title, screen);
        }

        [Fact]
        public void ABlueprintTitleTakenIsTold()
        {
            WithMathematics();
            var title = "Repeat " + Guid.NewGuid().ToString("N")[..6];
            // The first blueprint is saved under the title, so the second use of it is refused.
            CreateBlueprint(title, (1, 0));
            app.Do("tap [ic_add_homework.png]");
            app.Do($"type etBluePrintTitle \"{title}\"");
            app.Do("row 1");
            // The title clash is checked at Next, before any chapter counts are asked for.
            var screen = app.Do("tap Next");
            Assert.StartsWith("== PECreateBlueprintPage", screen);
            Assert.Contains("Label lblErrBPtitle: A blueprint with this title already exists.", screen);
        }

        [Fact]
        public void AnExamFromABlueprintDrawsItsCountsPerChapterAndType()
        {
            WithMathematics();
            var title = "Mixed " + Guid.NewGuid().ToString("N")[..6];
            // Two chapters: (2, 1) and (1, 1) give 5 questions and 2 + 2 + 1 + 2 = 7 marks.
            CreateBlueprint(title, (2, 1), (1, 1));
            ChooseBlueprint(title);
            app.Do("type timeduration 5");
            var screen = app.Do("tap Next");
            Assert.StartsWith("== PEExamPracticePage", screen);
            Assert.Contains("Label lblTotalQuestionCount: 5", screen);
            Assert.Contains("Label lblTotalMarks: 7", screen);
            // Done with nothing answered, just to reach the review listing every drawn question.
            app.Do("tap Done");
            app.Do("answer Yes");
            var review = Review();
            Dictionary<string, string> chapterOfTopic;
            List<JsonNode> bank;
            lock (app.Store.Lock)
            {
                // The maps are built under the lock, so the grouping below runs outside it on
                // copies.
                chapterOfTopic = app.Store.Table("topics").ToDictionary(t => (string)t["id"], t => (string)t["chapter_id"]);
                bank = app.Store.Table("questions").Select(q => q.DeepClone()).ToList();
            }
            // Each reviewed question text is matched to its bank row, then keyed by its topic's
            // chapter id and its type. For example, a one-mark question from chapter 1 counts
            // under "1/O-1".
            var drawn = Regex.Matches(review, @"Label: \d+\nWeb: (.*)").Select(m => bank.Single(q => (string)q["question"] == m.Groups[1].Value))
                .GroupBy(q => chapterOfTopic[(string)q["topic_id"]] + "/" + q["type"]).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(new Dictionary<string, int> { ["1/O-1"] = 2, ["1/O-2"] = 1, ["2/O-1"] = 1, ["2/O-2"] = 1 }, drawn);
        }

        [Fact]
        public void AForAllChaptersBlueprintWhoseRowHasNoQuestionAtTheLevelIsTold()
        {
            WithMathematics();
            var title = "All " + Guid.NewGuid().ToString("N")[..6];
            // One 2-mark question a chapter; the bank's 2-mark questions are all of the level with id 1.
            CreateForAllChaptersBlueprint(title, 1);
            ChooseBlueprint(title);
            app.Do("tap selectLevel");
            // Row 2 of the level picker chooses a level other than the one the existing comment
            // says holds all the 2-mark questions.
            app.Do("row 2");
            app.Do("tap OK");
            app.Do("type timeduration 5");
            // The picker page opens; the shortage only shows once a chapter is ticked and Next is
            // tapped.
            Assert.StartsWith("== PEExamSelectBluePrintQuestionPage", app.Do("tap Next"));
            app.Do("tap [ic_check_box.png]#1");
            Assert.Contains("Alert: Velvetec School: Not enough wrong questions. [Ok]", app.Do("tap Next"));
            // Answering Ok leaves the user on the chapter page to choose again.
            Assert.StartsWith("== PEExamSelectBluePrintQuestionPage", app.Do("answer Ok"));
        }

        [Fact]
        public void DecliningFewerQuestionsThanAChapterNeedsLeavesItUnticked()
        {
            WithMathematics();
            var title = "Two " + Guid.NewGuid().ToString("N")[..6];
            // Two 2-mark questions a chapter; the first chapter holds one.
            CreateForAllChaptersBlueprint(title, 2);
            ChooseBlueprint(title);
            app.Do("type timeduration 5");
            app.Do("tap Next");
            // Ticking the first chapter checks the blueprint's two questions against the one it
            // holds, and asks whether to continue.
            Assert.Contains("Alert: Velvetec School: Not enough questions. Do you want to continue with the available questions? [Yes] [No]", app.Do("tap [ic_check_box.png]#1"));
            Assert.StartsWith("== PEExamSelectBluePrintQuestionPage", app.Do("answer No"));
            // No left the chapter unticked, so Next raises no shortage alert and does not move on.
            Assert.StartsWith("== PEExamSelectBluePrintQuestionPage", app.Do("tap Next"));
            Assert.DoesNotContain("Alert:", app.Console.Screen());
        }

        [Fact]
        public void DecliningToFinishKeepsTheLastAnswerLocked()
        {
            WithMathematics();
            // A single-question practice, so the first Next is already the finish prompt.
            var answer = Answer(Question(Start(1, 10, false, 1)));
            app.Do($"tap gridOption{answer}");
            app.Do("tap Lock");
            Assert.Contains("[Yes] [No]", app.Do("tap Next"));
            // No keeps the practice open; the answer is chosen and locked again before Done.
            app.Do("answer No");
            app.Do($"tap gridOption{answer}");
            app.Do("tap Lock");
            app.Do("tap Done");
            var screen = app.Do("answer Yes");
            Assert.StartsWith("== PEExamResultPage", screen);
            // The locked answer is counted as attempted.
            Assert.Contains("Label attempQuestion: 1", screen);
        }

        [Fact]
        public void TheReportShowsTheExamsPercentagesBySubjectChapterAndTopic()
        {
            // A student who has taken no exam on this device: the report holds this exam only.
            WithMathematics("student3", "student345");
            var screen = Start(3, 10, true, 1);
            var got = new Dictionary<string, (int Got, int Of)>();
            // Three questions, with the second answered wrong. Each topic's entry adds the
            // question's marks to Of, and to Got only when right.
            for (int i = 0; i < 3; i++)
            {
                var question = Question(screen);
                var right = i != 1;
                var marks = Marks(question);
                var topic = (string)question["topic_id"];
                var (g, o) = got.GetValueOrDefault(topic);
                got[topic] = (g + (right ? marks : 0), o + marks);
                app.Do($"tap gridOption{(right ? Answer(question) : Wrong(screen, question))}");
                // The sleep keeps each Next outside the half-second window in which the exam
                // ignores a repeated tap.
                Thread.Sleep(600);
                screen = app.Do("tap Next");
            }
            app.Do("answer Yes");
            app.Do("back");
            // Marks gained over marks possible, rounded to two places: for example, 1 + 0 + 1 of 1
            // + 2 + 1 gives 50.
            double Percent(IEnumerable<(int Got, int Of)> marks) => Math.Round(marks.Sum(m => m.Got) * 100.0 / marks.Sum(m => m.Of), 2);
            var total = Percent(got.Values);

            // The first section, the exams by date, shows on opening.
            Assert.Contains("Label: Exam Date", app.Do("tap \"Performance Report\""));
            screen = app.Do("tap Subject");
            // With %, the custom format multiplies by 100, so a total of 50 prints as "50.00 %".
            // The summary loads in the background, hence the wait.
            Assert.True(app.Console.WaitFor($"Button: Mathematics\nLabel: {total / 100:.00 %}", 3000), app.Console.Screen());
            screen = app.Do("tap Chapter");
            // Here the total is printed in its plain double form, for example "50%".
            Assert.True(screen.Contains($"row 1: Real Numbers | {total}%"), screen);
            // Only the first chapter's questions were asked, so the second chapter is not listed.
            Assert.DoesNotContain("Polynomials", screen);
            screen = app.Do("row 1");
            Assert.StartsWith("== PEPRTopicListPage", screen);
            // The names are indexed by topic id minus one, so topic ids must be "1" and "2".
            string[] topics = { "Euclid's Division Lemma", "Fundamental Theorem of Arithmetic" };
            foreach (var (topic, marks) in got)
                Assert.Contains($": {topics[int.Parse(topic) - 1]} | {Percent(new[] { marks })}%", screen);
        }
    }
}
