/*
 * Checks exam schedules and results as a student and as a teacher, the teacher's students by
 * course and batch, and a student's profile tabs, by driving the console and matching the rows it
 * prints. Day renders today plus an offset in the "dd MMM, yyyy" form the rows use, so the
 * expected dates move with the current day. The teacher tests go from home through batch and exam
 * picks via TeacherExamsOfBatchB or the Students Profile page. One test adds a course to the store
 * and removes that same object in a finally block.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>School exams and results; students by batch and a student's profile.</summary>
    [Collection("App")]
    public class ExamsTests
    {
        readonly AppFixture app;
        public ExamsTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Uses the invariant culture, so month names stay in English whatever the machine's
        /// culture.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd MMM, yyyy", CultureInfo.InvariantCulture);

        /// <summary>As the teacher, from home to the exams of Standard 10 - B, on the given exam's tab.</summary>
        string TeacherExamsOfBatchB(string exam)
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Exams and Results\"");
            app.Do("tap B");
            // The exam name is quoted because exam names contain spaces.
            return app.Do($"tap \"{exam}\"");
        }

        [Fact]
        public void AStudentSeesEachExamsSubjectsDatesAndMarks_AnUndeclaredResultShowsNone()
        {
            app.LogIn("student", "student123");
            var screen = app.Do("tap \"Exams and Results\"");
            Assert.StartsWith("== ExamListForStudentPage", screen);
            Assert.Contains("Button: Unit Test 2", screen);
            // The exam nearest today opens: First Term, not declared yet: its schedule, no marks.
            Assert.Contains($"Mathematics | {Day(10)} | 10:00 AM | To | 01:00 PM", screen);
            Assert.DoesNotContain("Marks", screen);
            screen = app.Do("tap \"Unit Test 1\"");
            // The row shows 42 of 50 marks, which is 84%.
            Assert.Contains($"Mathematics | {Day(-30)} | 10:00 AM TO 11:30 AM | 42 | / | 50 | Marks | 84% | Percentage", screen);
            // A subject with no marks shows "-" and Absent instead of a percentage.
            Assert.Contains($"English | {Day(-28)} | 10:00 AM TO 11:30 AM | - | / | 50 | Marks | Absent", screen);
            Assert.Contains("Total Percentage | 53.33%", screen);
        }

        [Fact]
        public void ATeacherSeesABatchsExamsAndASubjectsMarksPercentageAndAbsentees_AndFiltersAnotherBatch()
        {
            var screen = TeacherExamsOfBatchB("Unit Test 1");
            Assert.Contains("Label CourseBatchName: Standard 10 - B", screen);
            Assert.Contains($"Science | {Day(-29)} | 10:00 AM | TO | 11:30 AM", screen);
            // Row 2 is Science, the second row of Unit Test 1 in this batch.
            screen = app.Do("row ExamsListview 2");
            Assert.StartsWith("== ExamDetailsPage: Unit Test 1", screen);
            Assert.Contains("Label lblSubjectName: Science", screen);
            // 33 of 50 marks gives "66.00%", shown to two decimals on this page.
            Assert.Contains("Kiran Joshi | 33 |  /  | 50 |  Marks | 66.00% | Percentage", screen);
            Assert.Contains("Sneha Rao | - |  /  | 50 |  Marks | Absent", screen);
            app.Do("back");
            app.Do("tap CourseBatchName");
            // In the batch picker, row 1 is Standard 9 - A.
            app.Do("row 1");
            screen = app.Do("tap BtnOk");
            Assert.Contains("Label CourseBatchName: Standard 9 - A", screen);
            Assert.Contains($"Mathematics | {Day(-25)} | 10:00 AM | TO | 11:30 AM", screen);
            // That batch has no First Term exam.
            Assert.DoesNotContain("Button: First Term", screen);
        }

        [Fact]
        public void ATeacherListsABatchsStudentsAndOpensAProfilesTabs()
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Students Profile\"");
            var screen = app.Do("tap A#2");
            Assert.Contains("Label CourseName: Standard 10", screen);
            Assert.Contains("row 3: Isha Mehta", screen);
            Assert.Contains("row 2: Sneha Rao", app.Do("tap B"));
            app.Do("tap A");
            screen = app.Do("row StudentListview 1");
            Assert.Contains("Label lblStudentName: Rohan Patil", screen);
            Assert.Contains("Course | Standard 10 A | Class Roll Number | 1 | Blood Group | -", screen);
            // Rohan was absent ten days ago: the attendance calendar marks that day.
            var absent = DateTime.Today.AddDays(-10);
            app.Do("tap Attendance");
            // If the absent day fell in the previous month, "<" turns the calendar back one month;
            // for example, when today is the 5th, ten days ago is in the previous month.
            screen = absent.Month == DateTime.Today.Month ? app.Console.Screen() : app.Do("tap <");
            Assert.Contains(absent.ToString("MMMM yyyy", CultureInfo.InvariantCulture), screen);
            Assert.Contains($"[{absent.Day}]", screen);
            screen = app.Do("tap \"Exam Result\"");
            Assert.Contains("row 1: Unit Test 1 | Mathematics", screen);
            Assert.Contains("Total Percentage | 53.33%", screen);
            screen = app.Do("tap \"Online Exam\"");
            Assert.Contains("Standard 10 - A", screen);
            Assert.Contains("Marks", screen);
        }

        // A course with no batch yet is shown with no students.
        [Fact]
        public void ACourseWithNoBatchShowsNoStudents()
        {
            // Standard 11 has no batch, and the picker is expected to list it as row 3.
            var course = new JsonObject { ["course_id"] = "3", ["course_name"] = "Standard 11" };
            lock (app.Store.Lock) app.Store.Table("courses").Add(course);
            try
            {
                app.LogIn("teacher", "teacher123");
                app.Do("tap \"Students Profile\"");
                app.Do("tap A#2");
                app.Do("tap CourseName");
                app.Do("row 3");
                var screen = app.Do("tap BtnOk");
                Assert.Contains("Label CourseName: Standard 11", screen);
                Assert.DoesNotContain("Isha Mehta", screen);
            }
            finally { lock (app.Store.Lock) app.Store.Table("courses").Remove(course); }
        }

        [Fact]
        public void ThePickedExamReplacesTheProfilesResults()
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap \"Students Profile\"");
            app.Do("tap A#2");
            app.Do("row StudentListview 1");
            app.Do("tap \"Exam Result\"");
            app.Do("tap lblExamFilter");
            // Row 2 of the exam filter is Unit Test 2.
            app.Do("row 2");
            var screen = app.Do("tap BtnOk");
            Assert.Contains("row 1: Unit Test 2 | Mathematics", screen);
            // 23 of 25 marks is 92%.
            Assert.Contains($"Science | {Day(-14)} | 10:00 AM TO 11:00 AM | 23 | / | 25 | Marks | 92% | Percentage", screen);
            Assert.Contains("Total Percentage | 86%", screen);
            Assert.DoesNotContain("English", screen);
        }

        // Only a declared subject opens its details; there a student with no marks is absent, and a
        // student's row opens the profile on its exam results.
        [Fact]
        public void OnlyDeclaredResultsOpen_AMissingMarkIsAbsent_AStudentRowOpensTheProfilesResults()
        {
            TeacherExamsOfBatchB("First Term");
            // First Term is undeclared, so tapping its subject row leaves the list page in place.
            var screen = app.Do("row ExamsListview 1");
            Assert.StartsWith("== ExamListWithFilterPage", screen);
            app.Do("tap \"Unit Test 2\"");
            screen = app.Do("row ExamsListview 1");
            // 15 of 25 marks is 60.00%.
            Assert.Contains("Kiran Joshi | 15 |  /  | 25 |  Marks | 60.00% | Percentage", screen);
            Assert.Contains("Sneha Rao | - |  /  | 25 |  Marks | Absent", screen);
            // Row 2 of the students list opens that student's profile on its exam results.
            screen = app.Do("row StudentsListview 2");
            Assert.StartsWith("== SPProfileInfoPage", screen);
            Assert.Contains("row 1: Unit Test 1 | Mathematics", screen);
            Assert.Contains("Total Percentage | 37.33%", screen);
        }
    }
}
