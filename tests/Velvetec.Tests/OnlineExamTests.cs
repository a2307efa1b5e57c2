/*
 * Tests the online exams end to end, driving the app as the student and as the teacher, and checks
 * what the server stored by reading the fixture's tables under Store.Lock. Exam 2 is today's exam,
 * which the student sits. Exam 1, Unit Test 1, is already finished, and its report, ranks and
 * percentages are checked. Helpers reset exam 2's rows, or add and later remove exam and attempt
 * rows, so tests sharing the store do not depend on their order. One test calls QuestionBank.Marks
 * and Summary directly to check the marking rules without the app.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Velvetec.Server;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>Online exams, the student's (list, sitting one, report, review, results, performance) and the teacher's.</summary>
    [Collection("App")]
    public class OnlineExamTests
    {
        /// <summary>
        /// Shared with every test class in the App collection, so rows added here must be removed
        /// again.
        /// </summary>
        readonly AppFixture app;
        public OnlineExamTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Dates in the format the exam pages show. The invariant culture keeps the month
        /// abbreviations the same on any machine.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd MMM, yyyy", CultureInfo.InvariantCulture);
        /// <summary>
        /// Gives null for a missing key, so comparisons with an absent field fail instead of
        /// throwing.
        /// </summary>
        static string S(JsonNode n) => n?.ToString();
        /// <summary>
        /// Keeps only the object rows of a table, so they can be read by key.
        /// </summary>
        IEnumerable<JsonObject> Rows(string table) => app.Store.Table(table).OfType<JsonObject>();

        /// <summary>Today's exam (Weekly Test 2: five Mathematics questions, a mark each) as never sat by anyone.</summary>
        void FreshTodaysExam()
        {
            // Deletes every attempt and error report of exam 2, so Start leads to the instructions
            // and not to the continue prompt. Each row list is copied with ToList first, because
            // removing from a table while enumerating it would throw.
            lock (app.Store.Lock)
                foreach (var t in new[] { "exam_attempts", "exam_error_reports" })
                    foreach (var r in Rows(t).Where(r => S(r["exam_id"]) == "2").ToList())
                        app.Store.Table(t).Remove(r);
        }

        JsonObject Attempt(string exam, string user)
        {
            // Returns a deep copy made under the lock, so the caller can read it after the lock is
            // released while the server keeps writing. Returns null when the user has no attempt
            // at the exam.
            lock (app.Store.Lock)
                return (JsonObject)Rows("exam_attempts").FirstOrDefault(a => S(a["exam_id"]) == exam && S(a["user_id"]) == user)?.DeepClone();
        }

        string StudentExams()
        {
            app.LogIn("student", "student123");
            // The tile name has a space, so it is quoted in the command.
            return app.Do("tap \"Exam Generation\"");
        }

        /// <summary>The report of Unit Test 1, three days ago, from the student's completed exams.</summary>
        string CompletedUnitTest1()
        {
            StudentExams();
            var screen = app.Do("tap completed_container");
            // Finds the row by its text and date rather than by position, so extra exams in the
            // list do not shift it.
            return app.Do("row " + RowOf(screen, "Mathematics, Science | Syllabus | [ic_startdate.png] | " + Day(-3)));
        }

        /// <summary>From the student's list: Start, the instructions' START TEST; returns the first question.</summary>
        string SitTodaysExam()
        {
            // The reset comes first, so START TEST begins a new attempt.
            FreshTodaysExam();
            StudentExams();
            app.Do("tap Start");
            return app.Do("tap \"START TEST\"");
        }

        /// <summary>Sits today's exam: the first question right (C), the second wrong (A), then finishes; returns the report.</summary>
        string SitAndFinishTodaysExam()
        {
            SitTodaysExam();
            // gridOption3 is answer C and gridOption1 is answer A.
            app.Do("tap gridOption3");
            Move("Next");
            app.Do("tap gridOption1");
            Move("Next");
            Move("Finish");
            return app.Do("tap \"Finish Test\"");
        }

        /// <summary>Taps the exam page's Next or Finish as a person would: its buttons ignore a tap within 500 ms of the last.</summary>
        string Move(string button)
        {
            // Waiting the full 500 ms before every tap keeps the page from ignoring it.
            Thread.Sleep(500);
            return app.Do("tap " + button);
        }

        string TeacherExamsOfStandard10()
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Exam Generation\"");
            app.Do("tap SelectStandardContainer");
            // Row 2 of the standard picker is Standard 10.
            app.Do("row 2");
            return app.Do("tap BtnOk");
        }

        /// <summary>
        /// Gives the row number of the first row starting with the text, which is escaped so
        /// characters such as | match literally. Gives an empty string when there is no such row.
        /// </summary>
        static string RowOf(string screen, string text) => Regex.Match(screen, @"row (\d+): " + Regex.Escape(text)).Groups[1].Value;

        /// <summary>Adds an exam of Weekly Test 2 for Standard 10 to the store, runs the test, and takes the exam out again.</summary>
        void WithExam(string id, string batches, string publish, Action<JsonObject> test)
        {
            // Course 2 with paper 2, dated eight days ahead, 09:00 to 10:00, 30 minutes and no
            // negative marking. batch_ids becomes one JSON string per comma-separated id. For
            // example, batches "2,3" becomes ["2","3"].
            var e = new JsonObject
            {
                ["id"] = id, ["course_id"] = "2", ["batch_ids"] = new JsonArray(batches.Split(',').Select(b => (JsonNode)b).ToArray()), ["paper_id"] = "2",
                ["exam_date"] = DateTime.Today.AddDays(8).ToString("yyyy-MM-dd"), ["start_time"] = "09:00:00", ["end_time"] = "10:00:00",
                ["exam_duration"] = "30", ["negative_marks"] = "0", ["is_publish"] = publish
            };
            lock (app.Store.Lock) app.Store.Table("online_exams").Add(e);
            // The test gets the stored object itself, so changes the app makes to this exam can be
            // read from it. The finally block removes the exam even when the test fails.
            try { test(e); }
            finally { lock (app.Store.Lock) app.Store.Table("online_exams").Remove(e); }
        }

        [Fact]
        public void AStudentSeesUpcomingExamsToStartAndCompletedOnes()
        {
            FreshTodaysExam();
            var screen = StudentExams();
            Assert.StartsWith("== OEForStudentPage", screen);
            // Today's exam runs all day and is the only one with Start. The exam five days ahead
            // is listed without it.
            Assert.Contains($"row 1: Mathematics | Start | Syllabus | [ic_startdate.png] | {Day(0)} | 12:00 AM | 11:59 PM", screen);
            Assert.Contains($"row 2: Mathematics, Science | Syllabus | [ic_startdate.png] | {Day(5)} | 10:00 AM | 12:00 PM", screen);
            screen = app.Do("tap completed_container");
            Assert.Contains($"row 1: Mathematics, Science | Syllabus | [ic_startdate.png] | {Day(-3)} | 10:00 AM | 11:00 AM", screen);
            // Only Unit Test 1 is completed, so there is no second row.
            Assert.DoesNotContain("row 2:", screen);
            // Back from the performance page the list is fetched again and stays on the completed tab.
            app.Do("tap Performance");
            screen = app.Do("back");
            // The list is fetched again on return and stays on the completed tab.
            Assert.Contains($"row 1: Mathematics, Science | Syllabus | [ic_startdate.png] | {Day(-3)} | 10:00 AM | 11:00 AM", screen);
            Assert.DoesNotContain("row 2:", screen);
        }

        // An exam finished elsewhere since the list loaded is told, and the student is taken back to the list.
        [Fact]
        public void AnExamFinishedSinceTheListLoadedIsToldAndItsResultKept()
        {
            FreshTodaysExam();
            StudentExams();
            // The finished attempt (status 2) is added after the list has loaded, so only the
            // server's check at START TEST can notice it.
            lock (app.Store.Lock)
                app.Store.Table("exam_attempts").Add(new JsonObject { ["exam_id"] = "2", ["user_id"] = "2", ["status"] = "2", ["time_taken"] = "00:05:00", ["answers"] = new JsonArray() });
            try
            {
                app.Do("tap Start");
                Assert.Contains("Alert: Velvetec School: Exam already completed [OK]", app.Do("tap \"START TEST\""));
                Assert.StartsWith("== OEForStudentPage", app.Do("answer OK"));
                // The stored time of 00:05:00 is unchanged, so the refused start did not overwrite
                // the finished attempt.
                Assert.Equal("00:05:00", S(Attempt("2", "2")["time_taken"]));
            }
            finally { FreshTodaysExam(); }
        }

        [Fact]
        public void StartingAnExamShowsTheInstructionsThenTheFirstQuestionWithTheTimerRunning()
        {
            FreshTodaysExam();
            StudentExams();
            var screen = app.Do("tap Start");
            Assert.StartsWith("== Popup OEInstructionPopupPage", screen);
            Assert.Contains("Label: Instructions", screen);
            screen = app.Do("tap \"START TEST\"");
            Assert.StartsWith("== OnlineExamPage", screen);
            // Five questions at one mark each give total marks of 5. The 20-minute timer is exam
            // 2's own duration.
            Assert.Contains("Label lblTotalMarks: 5", screen);
            Assert.Contains("Label lblTime: 00:20:00", screen);
            Assert.Contains("Web QuestionWebView: In Euclid's division lemma a = bq + r, the remainder r satisfies", screen);
            Assert.Contains("Web OptionCWebView: 0 <= r < b", screen);
            // Starting the test records an attempt with status 1, which the exam list later treats
            // as already started.
            Assert.Equal("1", S(Attempt("2", "2")["status"]));
            // Within 5 seconds the running countdown must drop below 20 minutes.
            Assert.True(app.Console.WaitFor("lblTotalTimeLeft: 00 : 19 :", 5000));
        }

        [Fact]
        public void AnAnswerIsSavedOnNextAndTheQuestionStatusCountsIt()
        {
            SitTodaysExam();
            app.Do("tap gridOption3");
            var screen = Move("Next");
            Assert.Contains("Web QuestionWebView: The HCF of 135 and 225 is", screen);
            // Next saves the shown question's answer, so exactly one answer is stored: question 2
            // with option 3.
            var answer = Attempt("2", "2")["answers"].AsArray().Single();
            Assert.Equal(("2", "3"), (S(answer["question_id"]), S(answer["ans_given"])));
            screen = app.Do("tap Status");
            Assert.StartsWith("== Popup QuestionStatusPopupPage", screen);
            Assert.Contains("Label lblTotalQuestions: 5 Questions", screen);
            // One answered question out of five leaves 4 not attempted.
            Assert.Contains("Label lblTotalAttemptedQuestions: 1", screen);
            Assert.Contains("Label lblTotalNotAttemptedQuestions: 4", screen);
            // A question's circle goes to that question.
            screen = app.Do("tap 4");
            Assert.Contains("Web QuestionWebView: The product of the zeroes of x^2 + 7x + 10 is", screen);
        }

        [Fact]
        public void AnErrorReportedOnAQuestionIsStoredWithItsReason()
        {
            SitTodaysExam();
            Move("Next");
            // Move goes on to question 3, so the report is stored against question 3.
            var screen = app.Do("tap Report");
            Assert.StartsWith("== Popup ReportErrorPopupPage", screen);
            screen = app.Do("tap \"Answer has an error.\"");
            Assert.Contains("Alert: Velvetec School: Thank you, the error in this question has been reported. [OK]", screen);
            lock (app.Store.Lock)
                Assert.Contains(Rows("exam_error_reports"), r => S(r["exam_id"]) == "2" && S(r["user_id"]) == "2" && S(r["question_id"]) == "3" && S(r["report_id"]) == "2");
        }

        [Fact]
        public void FinishingShowsTheReportWithTheMarksComputedFromTheAnswers()
        {
            SitTodaysExam();
            app.Do("tap gridOption3");
            Move("Next");
            app.Do("tap gridOption1");
            // Back on the first question, the preview closed and opened again: the first question keeps its own answer.
            Move("Previous");
            Move("Finish");
            app.Do("tap [ic_close_white.png]");
            // The first Finish opens the preview and the close icon shuts it. Move then waits out
            // the 500 ms guard before Finish opens it again.
            var screen = Move("Finish");
            Assert.StartsWith("== Popup OEPreviewPopupPage", screen);
            // Both answered questions are counted, so going back to the first question neither
            // lost nor replaced its answer.
            Assert.Contains("Label: Mathematics\nLabel: 2\nLabel: 0\nLabel: 3\nLabel: 5", screen);
            screen = app.Do("tap \"Finish Test\"");
            Assert.StartsWith("== Reports", screen);
            // Rank 1 of 1 because this is the only finished attempt at exam 2.
            Assert.Contains("Label lblExamRank: 1 / 1", screen);
            Assert.Contains("Label lblGetMarks: 1\nLabel lblTotalMarks: 5", screen);
            // One right and one wrong gives 1 of 5 marks, so the wrong answer costs nothing in
            // this exam. Accuracy is 1 right of 2 attempted, which is 50.00, and the percentage is
            // 1 of 5, which is 20.00%.
            Assert.Contains("Label lblAccuracy: 50.00", screen);
            Assert.Contains("Label lblPercentage: 20.00%", screen);
            Assert.Contains("Label lblCorrectCount: Correct 1\nLabel lblIncorrectCount: Incorrect 1\nLabel lblunattempetd: Unattempted 3", screen);
            Assert.Equal("2", S(Attempt("2", "2")["status"]));
        }

        [Fact]
        public void ACompletedExamsReportTakesOffNegativeMarksAndItsReviewShowsEachAnswerAgainstTheRightOne()
        {
            var screen = CompletedUnitTest1();
            // Unit Test 1: 3 right (+6), 2 wrong (-0.5 each), 1 skipped, of 12; the trial student scored more.
            Assert.Contains("Label lblExamRank: 2 / 2", screen);
            // 6 − 1 = 5 marks of 12. Accuracy is 3 right of 5 attempted, which is 60.00.
            Assert.Contains("Label lblGetMarks: 5\nLabel lblTotalMarks: 12", screen);
            Assert.Contains("Label lblpositiveValue: 6.00", screen);
            Assert.Contains("Label lblnegativeValue: 1.00", screen);
            Assert.Contains("Label lblAccuracy: 60.00", screen);
            app.Do("tap Solution#1");
            // The review page loads asynchronously, so the test waits for it before reading the
            // screen.
            Assert.True(app.Console.WaitFor("== OEReviewPage", 5000));
            screen = app.Console.Screen();
            Assert.Contains("Label lblSubjectName: Mathematics", screen);
            Assert.Contains("Web: The zeroes of x^2 - 5x + 6 are\nLabel: Correct Answer\nWeb: 2 and 3\nLabel: Your Answer\nWeb: 1 and 6", screen);
            // Each wrong answer loses 0.5 and shows as Incorrect. A skipped question shows Not
            // Attempted.
            Assert.Contains("Label: Mark\nLabel: -0.5\nLabel: Status\nLabel: Incorrect", screen);
            Assert.Contains("Web: The sum of the zeroes of 2x^2 - 8x + 6 is\nLabel: Correct Answer\nWeb: 4\nLabel: Your Answer\nLabel: Not Attempted", screen);
            // The marks shown are the Mathematics total in this exam.
            Assert.Contains("Label lblMarks: 3.5", screen);
        }

        [Fact]
        public void TheSubjectChartItsDetailsAndTheResultPageReflectAFinishedExam()
        {
            SitAndFinishTodaysExam();
            app.Do("back");
            var screen = app.Do("tap Performance");
            // Mathematics: 3.5 of 8 in Unit Test 1 and 1 of 5 today.
            Assert.Contains("Button: Mathematics\nLabel: 34.62 %\nButton: Science\nLabel: 37.50 %", screen);
            screen = app.Do("tap Mathematics");
            Assert.StartsWith("== OEPerformanceDetailsPage", screen);
            Assert.Contains($"{Day(0)} | 12:00 AM To 11:59 PM | 20%", screen);
            // Each row is one exam's Mathematics percentage: 1 of 5 is 20% today, and 3.5 of 8 is
            // 43.75% three days ago.
            Assert.Contains($"{Day(-3)} | 10:00 AM To 11:00 AM | 43.75%", screen);
            screen = app.Do("row " + RowOf(screen, Day(0)));
            Assert.StartsWith("== OEResultPage", screen);
            Assert.Contains("Label lblTotalMarks1: 5", screen);
            Assert.Contains("Label lblObtainedMarks1: 1", screen);
        }

        [Fact]
        public async Task AfterTheAccountLogsInOnAnotherDeviceTheExamIsRefused()
        {
            FreshTodaysExam();
            StudentExams();
            var other = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = "student", ["password"] = "student123", ["device_id"] = "another-phone" });
            (await new HttpClient().PostAsync(App.BaseUrl + "/user/login", other)).EnsureSuccessStatusCode();
            app.Do("tap Start");
            var screen = app.Do("tap \"START TEST\"");
            Assert.Contains("Alert: Velvetec School: You are logged in with a different device. [OK]", screen);
            Assert.StartsWith("== OEForStudentPage", app.Do("answer OK"));
            // The refusal happens before any attempt is recorded.
            Assert.Null(Attempt("2", "2"));
        }

        [Fact]
        public void WhenTheTimeRunsOutTheExamEndsByItselfWithTheAnswersSaved()
        {
            FreshTodaysExam();
            // Resumed with 3 seconds of its 20 minutes left, the first question answered right.
            lock (app.Store.Lock)
                app.Store.Table("exam_attempts").Add(new JsonObject
                {
                    ["exam_id"] = "2", ["user_id"] = "2", ["status"] = "1", ["time_taken"] = "00:19:57",
                    ["answers"] = new JsonArray(new JsonObject { ["question_id"] = "2", ["ans_given"] = "3", ["time_per_ques"] = "00:01:00" })
                });
            StudentExams();
            // Status 1 marks the attempt as started, so Start asks whether to continue instead of
            // showing the instructions.
            Assert.Contains("Alert: Velvetec School: The exam has already started. Do you want to continue? [OK] [Cancel]", app.Do("tap Start"));
            // 20 minutes minus the stored 00:19:57 leaves 3 seconds, so the countdown resumes near
            // zero.
            Assert.Contains("Label lblTotalTimeLeft: 00 : 00 : 0", app.Do("answer OK"));
            // 8 seconds leaves room beyond the 3 remaining for the timeout alert to appear.
            Assert.True(app.Console.WaitFor("Alert: Velvetec School: Time is over. [OK]", 8000));
            var screen = app.Do("answer OK");
            Assert.StartsWith("== Reports", screen);
            // Only the answer stored before the resume counts, so the report has 1 correct and 4
            // unattempted.
            Assert.Contains("Label lblCorrectCount: Correct 1\nLabel lblIncorrectCount: Incorrect 0\nLabel lblunattempetd: Unattempted 4", screen);
            Assert.Equal("2", S(Attempt("2", "2")["status"]));
        }

        [Fact]
        public void EqualMarksShareARank_OnlyHigherScoresCount()
        {
            // Another student of the school ends Unit Test 1 with the same answers as Rohan.
            JsonObject same;
            lock (app.Store.Lock)
            {
                // The copy is made under the lock and stored as user 6 with the same answers, so
                // both have equal marks.
                same = (JsonObject)Rows("exam_attempts").First(a => S(a["exam_id"]) == "1" && S(a["user_id"]) == "2").DeepClone();
                same["user_id"] = "6";
                app.Store.Table("exam_attempts").Add(same);
            }
            try
            {
                // One higher score, the trial student's, puts both tied students at rank 2 of 3.
                // Ranks count only higher scores, so the tie does not push either to 3.
                Assert.Contains("Label lblExamRank: 2 / 3", CompletedUnitTest1());
            }
            finally { lock (app.Store.Lock) app.Store.Table("exam_attempts").Remove(same); }
        }

        [Fact]
        public void MarksAndSummary_RightEarnsTheMarksWrongLosesTheNegativeShareSkippedNothing()
        {
            // Unit Test 1: questions 1, 4, 7, 8 (Mathematics) and 13, 16 (Science), 2 marks each.
            var exam = new JsonObject { ["paper_id"] = "1", ["negative_marks"] = "0.25" };
            var attempt = new JsonObject
            {
                ["answers"] = new JsonArray(
                    new JsonObject { ["question_id"] = "1", ["ans_given"] = "2", ["time_per_ques"] = "00:01:00" },
                    new JsonObject { ["question_id"] = "4", ["ans_given"] = "3", ["time_per_ques"] = "00:00:40" },
                    new JsonObject { ["question_id"] = "7", ["ans_given"] = "0", ["time_per_ques"] = "00:00:20" })
            };
            List<QuestionBank.Mark> marks;
            JsonObject none;
            lock (app.Store.Lock)
            {
                // Marks reads the question tables, so the call runs under the lock. A null attempt
                // scores every question as unattempted.
                marks = QuestionBank.Marks(app.Store, exam, attempt);
                none = QuestionBank.Summary(QuestionBank.Marks(app.Store, exam, null));
            }
            // One mark per question of the paper, in paper order. A right answer earns its 2
            // marks, a wrong one loses 0.25 × 2 = 0.5, and each skipped or unanswered question
            // gets 0.
            Assert.Equal(new[] { 2, -0.5, 0, 0, 0, 0 }, marks.Select(m => m.Got));
            var sum = QuestionBank.Summary(marks);
            Assert.Equal(("1", "1", "4"), (S(sum["correct_count"]), S(sum["incorrect_count"]), S(sum["unattempetd"])));
            // 2 − 0.5 = 1.5 of the paper's 12, with 2 positive and 0.5 negative.
            Assert.Equal(("12", "1.5", "2", "0.5"), (S(sum["totalMarks"]), S(sum["get_marks"]), S(sum["positive_marks"]), S(sum["negativeMarks"])));
            // Accuracy is over the attempted questions, the average time is all the time spent over them, the percentage is of the full marks.
            Assert.Equal(("50", "60", "12.5"), (S(sum["accuracy"]), S(sum["avg_time_ques_sec"]), S(sum["percentage"])));
            // With no attempt, all 6 questions are unattempted, and accuracy comes out as 0 even
            // though nothing was attempted.
            Assert.Equal(("0", "6", "0", "0"), (S(none["correct_count"]), S(none["unattempetd"]), S(none["accuracy"]), S(none["get_marks"])));
        }

        [Fact]
        public void ATeacherListsAStandardsExamsByState()
        {
            var screen = TeacherExamsOfStandard10();
            Assert.StartsWith("== OEForTeacherPage", screen);
            // Each row shows its state: Drafted, Published (with a Cancel button) or Started. The
            // finished exam three days ago shows no state.
            Assert.Contains($"Standard 10 - B - Mathematics | {Day(7)} | Drafted | 09:00 AM | 10:00 AM", screen);
            Assert.Contains($"Standard 10 - A - Mathematics,Science | Cancel | {Day(5)} | Published | 10:00 AM | 12:00 PM | Unit Test 1", screen);
            Assert.Contains($"Standard 10 - A - Mathematics | {Day(0)} | Started | 12:00 AM | 11:59 PM", screen);
            Assert.Contains($"Standard 10 - B - Mathematics,Science | {Day(-3)} | 10:00 AM | 11:00 AM", screen);
            Assert.Contains("Label lblAttendantExam: PERFORMANCE REPORT", screen);
        }

        [Fact]
        public void ATeacherCreatesAnExamFromASavedPaperForTwoBatches()
        {
            var date = DateTime.Today.AddDays(9);
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Exam Generation\"");
            app.Do("tap \"Create Examination\"");
            app.Do("tap lblCourse");
            app.Do("row 2");
            app.Do("tap BtnOk");
            app.Do("tap lblBatches");
            app.Do("row 1");
            app.Do("row 2");
            // Rows 1 and 2 of the batch picker are A and B. Both stay ticked when the choice is
            // confirmed with BtnOk.
            Assert.Contains("Label lblBatches: A, B", app.Do("tap BtnOk"));
            app.Do("tap lblSubject");
            app.Do("row 1");
            app.Do("tap BtnOk");
            var screen = app.Do("tap lblPaper");
            // The papers list shows Weekly Test 2 first, and row 1 picks it.
            Assert.Contains("row 1: Weekly Test 2\n  row 2: Unit Test 1", screen);
            app.Do("row 1");
            app.Do("tap BtnOk");
            app.Do("date dpExamDate " + date.ToString("yyyy-MM-dd"));
            app.Do("type txtStartTime 08:00");
            app.Do("type txtEndTime 08:40");
            app.Do("type txtDuration 25");
            app.Do("type txtNegativeMarks 0.25");
            Assert.Contains("Alert: Velvetec School: Exam created successfully [OK]", app.Do("tap Publish"));
            JsonObject created;
            // Today plus nine days matches no seeded exam, so Single finds the one just created.
            lock (app.Store.Lock) created = Rows("online_exams").Single(e => S(e["exam_date"]) == date.ToString("yyyy-MM-dd"));
            try
            {
                // Batches A and B are stored as ids 2 and 3. The times gain :00 seconds, and
                // Publish stores is_publish as 1.
                Assert.Equal(("2", "2,3", "08:00:00", "08:40:00", "25", "0.25", "1"), (S(created["paper_id"]), string.Join(",", created["batch_ids"].AsArray().Select(S)),
                    S(created["start_time"]), S(created["end_time"]), S(created["exam_duration"]), S(created["negative_marks"]), S(created["is_publish"])));
                app.Do("answer OK");
                app.Do("tap SelectStandardContainer");
                app.Do("row 2");
                screen = app.Do("tap BtnOk");
                // A published exam for two batches is listed once for each batch.
                foreach (var batch in new[] { "A", "B" })
                    Assert.Contains($"Standard 10 - {batch} - Mathematics | Cancel | {Day(9)} | Published | 08:00 AM | 08:40 AM | Weekly Test 2", screen);
            }
            finally { lock (app.Store.Lock) app.Store.Table("online_exams").Remove(created); }
        }

        [Fact]
        public void TheExamFormTellsAMissingBatchAndSendsNothing()
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Exam Generation\"");
            app.Do("tap \"Create Examination\"");
            app.Do("tap lblCourse");
            app.Do("row 2");
            app.Do("tap BtnOk");
            // A batch ticked and then cancelled is not chosen.
            app.Do("tap lblBatches");
            app.Do("row 1");
            // Cancelling the batch picker drops the tick, so no batch is chosen.
            Assert.Contains("Label lblBatches: Select Batch", app.Do("tap BtnCancel"));
            app.Requests.Clear();
            Assert.Contains("Alert: Velvetec School: Please select the batch. [OK]", app.Do("tap Publish"));
            // Validation stops the form before any createexam request is sent.
            Assert.DoesNotContain(app.Requests, r => r.Contains("createexam"));
        }

        [Fact]
        public void ATeacherEditsADraftedExamsTime() => WithExam("90", "2", "0", exam =>
        {
            var screen = TeacherExamsOfStandard10();
            // WithExam's exam is dated eight days ahead, unpublished, for batch 2, so it shows as
            // a Drafted row for batch A.
            screen = app.Do("row " + RowOf(screen, $"Standard 10 - A - Mathematics | {Day(8)} | Drafted"));
            Assert.StartsWith("== OECreateEditExamPage", screen);
            Assert.Contains("Entry txtStartTime: 09:00\nEntry txtEndTime: 10:00", screen);
            app.Do("type txtStartTime 10:30");
            app.Do("type txtEndTime 11:15");
            Assert.Contains("Alert: Velvetec School: Exam updated successfully [OK]", app.Do("tap \"Save Draft\""));
            // The save changes the stored exam in place: new times with seconds appended, and
            // still unpublished because it went through Save Draft.
            lock (app.Store.Lock) Assert.Equal(("10:30:00", "11:15:00", "0"), (S(exam["start_time"]), S(exam["end_time"]), S(exam["is_publish"])));
            app.Do("answer OK");
            app.Do("tap SelectStandardContainer");
            app.Do("row 2");
            Assert.Contains($"Standard 10 - A - Mathematics | {Day(8)} | Drafted | 10:30 AM | 11:15 AM", app.Do("tap BtnOk"));
        });

        [Fact]
        public void ATeacherCancelsAPublishedExamForOneBatch() => WithExam("91", "2,3", "1", exam =>
        {
            var screen = TeacherExamsOfStandard10();
            var row = $"Standard 10 - A - Mathematics | Cancel | {Day(8)} | Published";
            // Cancel buttons are numbered only among rows that have one. The row's index in that
            // list plus 1 gives its 1-based number; a missing row would give 0.
            var cancel = screen.Split('\n').Where(l => l.Contains("| Cancel |")).ToList().FindIndex(l => l.Contains(row)) + 1;
            Assert.Contains("Alert: Velvetec School: Do you want to cancel this exam? [Yes] [No]", app.Do("tap Cancel#" + cancel));
            screen = app.Do("answer Yes");
            Assert.DoesNotContain(row, screen);
            Assert.Contains($"Standard 10 - B - Mathematics | Cancel | {Day(8)} | Published", screen);
            // Cancelling for batch A removes only batch 2 from the exam, so batch 3 (B) keeps it.
            lock (app.Store.Lock) Assert.Equal(new[] { "3" }, exam["batch_ids"].AsArray().Select(S));
        });

        [Fact]
        public void ABatchsResultsShowEachStudentsMarksRankAndAbsence()
        {
            var screen = TeacherExamsOfStandard10();
            screen = app.Do("row " + RowOf(screen, $"Standard 10 - A - Mathematics,Science | {Day(-3)}"));
            Assert.StartsWith("== OEExamResultPage", screen);
            Assert.Contains("Label lblPaperName: Unit Test 1", screen);
            // The finished student has 5 of 12, which is 41.67%, and rank 1.
            Assert.Contains("Rohan Patil | 5 |  /  | 12 |  Marks | 1 | Rank | 41.67% | Percentage", screen);
            // A student with no attempt shows a dash for marks, rank 0, and Absent.
            Assert.Contains("Aarav Shah |  -  |  /  | 12 |  Marks | 0 | Rank | Absent", screen);
            // Only students who sat the exam are counted as attendants.
            Assert.Contains("Label lblAttendantExam: 1 Attendant Exam", screen);
        }

        [Fact]
        public void ThePerformanceReportShowsAStandardsSubjectsOverItsFinishedExams()
        {
            // Removing today's attempts leaves Unit Test 1's two finished attempts as the only
            // results for Standard 10.
            FreshTodaysExam();
            TeacherExamsOfStandard10();
            var screen = app.Do("tap \"PERFORMANCE REPORT\"");
            Assert.StartsWith("== OEPerformanceReportPage", screen);
            Assert.Contains("Label lblStandard: Standard 9", screen);
            // The report opens on Standard 9 with no subject columns.
            Assert.DoesNotContain("Button:", screen);
            app.Do("tap StandardSelection");
            app.Do("row 2");
            app.Do("tap BtnOk");
            // Unit Test 1's two finished attempts: Mathematics 11.5 of 16, Science 5.5 of 8.
            Assert.True(app.Console.WaitFor("Button: Mathematics\nLabel: 71.88 %\nButton: Science\nLabel: 68.75 %", 5000));
            // Standard 9 has no results: no columns.
            app.Do("tap StandardSelection");
            app.Do("row 1");
            screen = app.Do("tap BtnOk");
            Assert.Contains("Label lblStandard: Standard 9", screen);
            Assert.DoesNotContain("Button:", screen);
        }
    }
}
