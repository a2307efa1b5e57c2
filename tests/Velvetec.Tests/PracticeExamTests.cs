/*
 * Checks the data layer under the practice-exam screens directly, with no page in between. Every
 * fact but the last first calls Ready. The first call builds a question bank file for subject 901
 * and adds packages, one exam and one practice run for user 99 to the app database; later calls
 * only set the user id again. Each fact then compares query results with numbers worked out by
 * hand from those rows, so changing any inserted row means reworking the expected values.
 */
using System.Linq;
using Velvetec.DBModels;
using Xamarin.Forms;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>
    /// The rules under the practice-exam screens (App.DAUtil, App.ChapterReportDAUtil,
    /// App.ExamReportDAUtil, App.ExamDAUtil) on the app database and a small question bank this
    /// test writes into the device's files folder as "901.sqlite", for a user (99) the screens'
    /// students never see.
    /// </summary>
    [Collection("App")]
    public class PracticeExamTests
    {
        /// <summary>
        /// Makes the check of ready and the setup one step, so a second caller waits for the first
        /// to finish instead of inserting the same rows again.
        /// </summary>
        static readonly object gate = new object();
        /// <summary>
        /// Set only after both databases are filled; a setup that throws leaves it false.
        /// </summary>
        static bool ready;

        static void Ready()
        {
            lock (gate)
            {
                if (ready)
                {
                    // The user id is set on every call, so each fact runs as user 99 even when
                    // setup was done before.
                    Application.Current.Properties["id"] = "99";
                    return;
                }
                // A fresh temporary folder is used only when no data folder is already given in
                // the environment.
                if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("VELVETEC_DATA")))
                    System.Environment.SetEnvironmentVariable("VELVETEC_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "velvetec-practice-" + System.Guid.NewGuid().ToString("N")));
                Forms.Init(Android.App.Application.Context, null);
                DependencyService.Register<ISQLite, Droid.SqliteService>();
                Application.Current ??= new Application();
                Application.Current.Properties["id"] = "99";
                var sqlite = DependencyService.Get<ISQLite>();
                // The bank goes under the folder the platform service gives for "901", with the
                // file name the facts later pass as "901.sqlite".
                var bank = new SQLite.SQLiteConnection(System.IO.Path.Combine(sqlite.GetDatabasePath("901"), "901.sqlite"));
                bank.CreateTable<chapter_master>();
                bank.CreateTable<question_master>();
                // Emptied before filling, so a file left from an earlier run adds no rows.
                bank.DeleteAll<chapter_master>();
                bank.DeleteAll<question_master>();
                // Chapter 2 goes in before chapter 1, so the One, Two order asserted later does
                // not come from insertion order.
                bank.Insert(new chapter_master { _id = 2, chapter_name = "Two", language = "English", orderNo = 2 });
                bank.Insert(new chapter_master { _id = 1, chapter_name = "One", language = "English", orderNo = 1 });
                // Every question is in subject 901 with answer 2; chapter 1 holds 11 to 14 in
                // topics 91 and 92, with 14 the only O-2, and chapter 2 holds 21 and 22 in topic
                // 93.
                void Q(int id, int chapter, int topic, string type) => bank.Insert(new question_master { _id = id, subjectId = 901, chapterId = chapter, chapter_name = chapter == 1 ? "One" : "Two",
                    topicId = topic, topic = "T" + topic, question = "Q" + id, option1 = "a", option2 = "b", option3 = "c", option4 = "d", answer = "2", question_type = type, language = "English", level = 1 });
                // Topic ids of its own: ExamHelper finds a topic's used questions by topic id alone.
                Q(11, 1, 91, "O-1"); Q(12, 1, 91, "O-1"); Q(13, 1, 92, "O-1"); Q(14, 1, 92, "O-2"); Q(21, 2, 93, "O-1"); Q(22, 2, 93, "O-1");
                bank.Close();
                var db = sqlite.GetConnection();
                // Of the three packages only 901 is both downloaded and user 99's; 902 is not
                // downloaded and 903 belongs to user 9.
                db.Insert(new package_master { pkg_id = "901", pkg_name = "Algebra", user_id = 99, download_status = 1 });
                db.Insert(new package_master { pkg_id = "902", pkg_name = "Not downloaded", user_id = 99, download_status = 0 });
                db.Insert(new package_master { pkg_id = "903", pkg_name = "Another user's", user_id = 9, download_status = 1 });
                // An exam (questions 11, 12 right, 14 wrong) and a practice run that the reports leave out.
                db.InsertOrReplace(new exam_master { exam_id = 901, user_id = 99, subject_id = "901", exam_date = "1700000000", time_duration = "600", ispractice = 0, marks = 4, total_questions = 3 });
                db.InsertOrReplace(new exam_master { exam_id = 902, user_id = 99, subject_id = "901", exam_date = "1700000600", time_duration = "600", ispractice = 1, marks = 1, total_questions = 1 });
                // Each answer row's id is exam * 100 + question, for example 901 * 100 + 11 =
                // 90111, so the two exams' ids cannot collide; a positive got makes the answer
                // right, with ans_given equal to right_ans.
                void A(int exam, int q, int topic, int marks, int got) => db.Insert(new exam_questions_master { _id = exam * 100 + q, exam_id = exam, question_id = q, pkg_id = 901, topic_id = topic,
                    marks = marks, getmarks = got, right_ans = 2, ans_given = got > 0 ? 2 : 1, is_correct = got > 0 ? 1 : 0 });
                A(901, 11, 91, 1, 1); A(901, 12, 91, 1, 1); A(901, 14, 92, 2, 0); A(902, 21, 93, 1, 0);
                db.Close();
                ready = true;
            }
        }

        [Fact]
        public void SubjectsAreTheUsersDownloadedPackages()
        {
            Ready();
            // Only package 901 qualifies, and its name is then looked up by its numeric id.
            Assert.Equal(new[] { "901" }, App.DAUtil.GetAllSubjects().Select(p => p.pkg_id));
            Assert.Equal("Algebra", App.DAUtil.FetchSubjectName(901));
        }

        [Fact]
        public void QuestionTypesAreCountedPerChapterOrOverTheSubject()
        {
            Ready();
            // Chapter 1 holds O-1 questions 11, 12 and 13 and O-2 question 14, hence 3 and 1; over
            // the whole subject, questions 21 and 22 raise O-1 to 5.
            var chapterOne = App.DAUtil.GetQuestionTypeWithTotalQuestions(901, 1, false, "901.sqlite");
            Assert.Equal(new[] { "O-1:3", "O-2:1" }, chapterOne.Select(t => t.question_type + ":" + t.question_count));
            var all = App.DAUtil.GetQuestionTypeWithTotalQuestions(901, 0, true, "901.sqlite");
            Assert.Equal(new[] { "O-1:5", "O-2:1" }, all.Select(t => t.question_type + ":" + t.question_count));
            Assert.Equal(new[] { "One", "Two" }, App.DAUtil.GetChaperList(901, "901.sqlite").Select(c => c.chapter_name));
        }

        [Fact]
        public void ReportsShareMarksBySubjectChapterAndTopicOverExamsOnly()
        {
            Ready();
            // Exam 901 earned 2 of its 4 marks (11 and 12 at 1 each, 14 worth 2 lost), which is
            // 50; counting the practice run would make it 2 of 5, or 40.
            Assert.Equal(50.0, App.ExamReportDAUtil.GetSubjectReportList().Single().percentage);
            var chapters = App.ChapterReportDAUtil.GetChapterList("901");
            // All three exam answers are in chapter 1, so chapter Two, touched only by the
            // practice run, is absent.
            Assert.Equal(new[] { "One:50" }, chapters.Select(c => c.chapter_name + ":" + c.percentage));
            var topics = App.ChapterReportDAUtil.GetTopicList("901", "1");
            // Topic 91 earned 2 of 2 marks and topic 92 none of 2.
            Assert.Equal(new[] { "T91:100", "T92:0" }, topics.Select(t => t.topic + ":" + t.percentage));
            Assert.Equal(new[] { 901 }, App.ExamDAUtil.FetchLast10ExamList().Select(e => e.exam_id));
            // The range covers both exam dates, yet only 901 comes back.
            Assert.Equal(new[] { 901 }, App.ExamDAUtil.FetchExamsResultList("1699999999", "1700000700").Select(e => e.exam_id));
        }

        [Fact]
        public void ABlueprintRowWithNoQuestionStopsTheDrawAndOneWithTooFewGetsThoseItHas()
        {
            Ready();
            // Chapter 1 can supply this row's two O-1 questions, but chapter 2 has no O-2
            // question, so the whole draw gives null and the subject id is left on the page's
            // static field.
            var row = new blueprint_detail_master { subject_id = 901, chapter_id = 1, question_type = "O-1", total_question = 2 };
            var none = new blueprint_detail_master { subject_id = 901, chapter_id = 2, question_type = "O-2", total_question = 1 };
            Assert.Null(App.ExamDAUtil.GetQuestionListByBlueprint(new System.Collections.Generic.List<blueprint_detail_master> { row, none }, 0));
            Assert.Equal("901", Views.PEExamPage.SubIdForQuesNotFound);
            // A row asking more than its chapter holds gets what the chapter holds.
            var more = new blueprint_detail_master { subject_id = 901, chapter_id = 1, question_type = "O-2", total_question = 3 };
            // The draw is bounded to five seconds, so one that never returns fails the fact
            // instead of hanging the run.
            var drawn = System.Threading.Tasks.Task.Run(() => App.ExamDAUtil.GetQuestionListByBlueprint(new System.Collections.Generic.List<blueprint_detail_master> { more }, 0));
            Assert.True(drawn.Wait(5000));
            Assert.Equal(new[] { 14 }, drawn.Result.Select(q => q.question_id));
        }

        [Fact]
        public void TargetIsSpreadOverTopicsWithinWhatEachHolds()
        {
            // Built without Ready, since each model carries only its topic's question count. Ten
            // over topics holding 2, 5 and 5 gives 2, 4 and 4: the sum is 10 and no topic gets
            // more than it holds.
            var topics = new[] { 2, 5, 5 }.Select(n => new Models.ExamBlueprintModel { total_questions_of_topic = n }).ToList();
            Assert.Equal(new[] { 2, 4, 4 }, App.ExamDAUtil.TargetQcountDistribution(10, topics).Select(t => t.target_questions));
            // A topic filled in a later round carries over only what it could not take.
            topics = new[] { 1, 5, 10 }.Select(n => new Models.ExamBlueprintModel { total_questions_of_topic = n }).ToList();
            // Fourteen over 1, 5 and 10 gives 1, 5 and 8: the two smaller topics are full and the
            // largest takes the remaining 8.
            Assert.Equal(new[] { 1, 5, 8 }, App.ExamDAUtil.TargetQcountDistribution(14, topics).Select(t => t.target_questions));
        }
    }
}
