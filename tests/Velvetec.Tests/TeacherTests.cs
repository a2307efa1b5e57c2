/*
 * Logs in as the teacher, changes attendance and homework through the app's pages, then checks the
 * fixture server's store and what a student sees afterwards. Rows reads a screen's list rows,
 * Homework reads one stored homework by title, Give seeds a homework straight into the store, and
 * Open and HomeworkOf reach a homework's detail or a date's list. Homework seeded with Give sits
 * 11 and 12 days ahead, so those lists hold nothing else, and each fact logs in again instead of
 * relying on the page another left open.
 */
using System.Text.Json.Nodes;
using Velvetec.Server;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>The teacher takes attendance and adds, edits, deletes and assesses homework.</summary>
    [Collection("App")]
    public class TeacherTests
    {
        readonly AppFixture app;
        public TeacherTests(AppFixture app) => this.app = app;

        /// <summary>
        /// The offset is in days from today, in the yyyy-MM-dd form the date pickers take.
        /// </summary>
        static string Date(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>
        /// Keeps the text after the first ": " of each "  row " line, trimmed.
        /// </summary>
        static List<string> Rows(string screen) =>
            screen.Split('\n').Where(l => l.StartsWith("  row ")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).ToList();

        JsonObject Homework(string title)
        {
            // Null when no homework has the title; a found row is cloned inside the lock so later
            // store changes cannot alter the copy.
            lock (app.Store.Lock)
                return (JsonObject)School.Rows(app.Store, "homework").FirstOrDefault(h => (string)h["title"] == title)?.DeepClone();
        }

        /// <summary>A homework of batch 2 (Standard 10 A) given by the teacher on today+day, due a day later.</summary>
        void Give(string title, int day)
        {
            // Holding the lock over both the id lookup and the add keeps them one step for every
            // other holder of the lock.
            lock (app.Store.Lock)
                app.Store.Table("homework").Add(new JsonObject
                {
                    ["id"] = School.NextId(app.Store, "homework"), ["batch_id"] = "2", ["subject_id"] = "5", ["emp_id"] = "1", ["title"] = title,
                    ["description"] = "Read it.", ["homework_date"] = Date(day), ["due_date"] = Date(day + 1), ["images"] = new JsonArray(), ["done"] = new JsonArray()
                });
        }

        /// <summary>Opens the listed homework of that title.</summary>
        string Open(string list, string title) => app.Do("row " + (Rows(list).FindIndex(r => r.StartsWith(title + " | ")) + 1));

        /// <summary>Logged in as the teacher, the homework page of today+day.</summary>
        string HomeworkOf(int day)
        {
            // A fresh login each time, so the homework page is reached from home whatever page was
            // left open.
            app.LogIn("teacher", "teacher123");
            app.Do("tap Homework");
            return app.Do("date pickerHomeworkDate " + Date(day));
        }

        [Fact]
        public void AttendanceCountsTodayAndTwoMarkedAbsentShowInTheCountsAndOnTheStudentsCalendar()
        {
            app.LogIn("teacher", "teacher123");
            // Standard 9 A and Standard 10 B were taken today; Standard 10 A not yet.
            Assert.Equal(new[] { "A | Absent | 0 | Present | 1", "A | Absent | - | Present | -", "B | Absent | 1 | Present | 1" }, Rows(app.Do("tap Attendance")));
            // The second batch, the one still showing dashes, opens as Standard 10, A.
            var screen = app.Do("tap BatchName#2");
            Assert.Contains("lblCourseName: Standard 10, A", screen);
            Assert.Equal(new[] { "Rohan Patil | [ic_info.png] | [ic_check.png]", "Aarav Shah | [ic_info.png] | [ic_check.png]", "Isha Mehta | [ic_info.png] | [ic_check.png]" }, Rows(screen));
            // Rows 1 and 3, Rohan Patil and Isha Mehta, are marked absent, giving 2 absent and 1
            // present.
            app.Do("row 1");
            screen = app.Do("row 3");
            Assert.Contains("AbsentStudents: 2\nLabel: Absent\nLabel PresentStudents: 1", screen);
            Assert.Contains("Attendance Saved Successfully", app.Do("tap Save"));
            // Confirming the alert returns to the batch list, where Standard 10 A's new counts
            // show in the second row.
            Assert.Equal("A | Absent | 2 | Present | 1", Rows(app.Do("answer OK"))[1]);

            app.LogIn("student", "student123");
            var calendar = app.Do("tap Attendance");
            // The logged-in student was one of the two marked absent, so today's day number
            // appears bracketed on their calendar, the way absent days are shown.
            Assert.Contains($"[{DateTime.Today.Day}]", calendar.Split('\n').Where(l => l.StartsWith("Label: ")).SelectMany(l => l.Split(' ')));
        }

        [Fact]
        public void AnotherDateListsTheBatchAsTakenThenAndADayNotTakenAllPresent()
        {
            app.LogIn("teacher", "teacher123");
            app.Do("tap Attendance");
            app.Do("tap BatchName#2");
            // The calendar icon opens the hidden date picker's dialog.
            Assert.Contains("DatePicker datePicker:", app.Do("tap [ic_calendar.png]"));
            // Three days back the first student shows ic_check_box and the rest ic_check, matching
            // the day as taken then.
            var screen = app.Do("date datePicker " + Date(-3));
            Assert.Contains("lblDate: " + DateTime.Today.AddDays(-3).ToString("dd MMM, yyyy"), screen);
            Assert.Equal(new[] { "[ic_check_box.png]", "[ic_check.png]", "[ic_check.png]" }, Rows(screen).Select(r => r.Split(" | ")[2]));
            app.Do("tap [ic_calendar.png]");
            // Four days back was not taken, and every student shows as present.
            Assert.All(Rows(app.Do("date datePicker " + Date(-4))), r => Assert.EndsWith("[ic_check.png]", r));
        }

        [Fact]
        public void AddedHomeworkWithAnImageIsListedOnTheStudentsHomeworkPage()
        {
            var photo = Path.Combine(app.DataFolder, "worksheet.png");
            // PNG bytes written to the data folder give the gallery pick a real file to return.
            File.WriteAllBytes(photo, School.BlankPng);
            HomeworkOf(0);
            Assert.StartsWith("== AddHomeWork", app.Do("tap Add"));
            app.Do("tap lblAddhomeWorkCourseName");
            app.Do("row 2");
            app.Do("tap lblAddhomeWorkSubjectName");
            app.Do("row 2");
            app.Do("type lblAddhomeWorktitle Magnets");
            app.Do("type lblAddhomeWorkdescription Draw the field lines.");
            app.Do("tap lblAddhomeWorkStartDate");
            app.Do("date pickerFromDate " + Date(7));
            // The gallery pick reads its file from this variable; it is cleared in finally so
            // picks in later facts do not get this photo.
            Environment.SetEnvironmentVariable("VELVETEC_PHOTO", photo);
            try
            {
                app.Do("tap [CustomStackLayout]");
                // The attached picture is shown with a Label: X beside it.
                Assert.Contains("Label: X", app.Do("tap Gallery"));
            }
            finally { Environment.SetEnvironmentVariable("VELVETEC_PHOTO", null); }
            Assert.StartsWith("== HomeworkPage", app.Do("tap SAVE"));

            var stored = Homework("Magnets");
            // The due date follows the start date to the next day.
            Assert.Equal(new[] { "2", "5", Date(7), Date(8) }, new[] { "batch_id", "subject_id", "homework_date", "due_date" }.Select(k => (string)stored[k]));
            // One image is stored for the one picture attached.
            Assert.Single(stored["images"].AsArray());
            app.LogIn("student", "student123");
            app.Do("tap Homework");
            // The student of batch 2 sees it on its start date, with its subject.
            Assert.Contains("Magnets | Science", Rows(app.Do("date pickerHomeworkDate " + Date(7))));
        }

        [Fact]
        public void AnEmptyTitleIsToldAndNothingIsSent()
        {
            HomeworkOf(0);
            app.Do("tap Add");
            app.Do("tap lblAddhomeWorkCourseName");
            app.Do("row 2");
            app.Do("tap lblAddhomeWorkSubjectName");
            app.Do("row 2");
            app.Do("type lblAddhomeWorkdescription Draw the field lines.");
            // Cleared just before SAVE, so the emptiness checked below covers only the save.
            app.Requests.Clear();
            var screen = app.Do("tap SAVE");
            Assert.Contains("lblTitleErrorMessage: Please enter the title.", screen);
            Assert.StartsWith("== AddHomeWork", screen);
            Assert.Empty(app.Requests);
        }

        [Fact]
        public void APictureThatIsNotJpegOrPngIsRefused()
        {
            var gif = Path.Combine(app.DataFolder, "drawing.gif");
            // The bytes are a PNG and only the .gif name differs, so the refusal rests on the
            // file's extension.
            File.WriteAllBytes(gif, School.BlankPng);
            HomeworkOf(0);
            app.Do("tap Add");
            app.Do("tap [CustomStackLayout]");
            Environment.SetEnvironmentVariable("VELVETEC_PHOTO", gif);
            try
            {
                var screen = app.Do("tap Gallery");
                Assert.Contains("lblAttachmentErrorMessage: Please upload attachment with .jpeg or .png extension", screen);
                // No attachment label appears after the refusal.
                Assert.DoesNotContain("Label: X", screen);
            }
            finally { Environment.SetEnvironmentVariable("VELVETEC_PHOTO", null); }
        }

        [Fact]
        public void EditedHomeworkShowsItsChange()
        {
            // Eleven days ahead, so the homework is before its due date.
            Give("Acids and bases", 11);
            var list = HomeworkOf(11);
            Assert.Contains("Acids and bases | Science", Rows(list));
            var detail = Open(list, "Acids and bases");
            // Before its due date the teacher's homework is edited or deleted, not assessed.
            Assert.Contains("Label: Edit\nLabel: Delete", detail);
            Assert.DoesNotContain("Label: Assess", detail);
            app.Do("tap Edit");
            app.Do("type lblWdithomeWorktitle Acids, bases and salts");
            detail = app.Do("tap SAVE");
            Assert.StartsWith("== HomeWorkDetail", detail);
            Assert.Contains("lblHomeWorkDetailDescription: Acids, bases and salts", detail);
            // The new title reached the store, not just the page.
            Assert.NotNull(Homework("Acids, bases and salts"));
            list = app.Do("back");
            Assert.Contains("Acids, bases and salts | Science", Rows(list));
            // A save the server refuses (the homework deleted meanwhile) is told, and the edit stays.
            Open(list, "Acids, bases and salts");
            app.Do("tap Edit");
            // The row leaves the store between opening the edit page and saving, so the save
            // concerns a homework the server no longer has.
            lock (app.Store.Lock) app.Store.Table("homework").Remove(School.Rows(app.Store, "homework").First(h => (string)h["title"] == "Acids, bases and salts"));
            app.Do("type lblWdithomeWorktitle Acids");
            Assert.Contains("Alert: Velvetec School: Something went wrong. [OK]", app.Do("tap SAVE"));
            // After OK the edit page keeps the typed title.
            Assert.Contains("lblWdithomeWorktitle: Acids", app.Do("answer OK"));
        }

        [Fact]
        public void DeletedHomeworkIsGone()
        {
            // Day 12, apart from the day the edit fact uses.
            Give("Light", 12);
            Open(HomeworkOf(12), "Light");
            Assert.StartsWith("== Popup DeleteHomeWorkPopupPage", app.Do("tap Delete"));
            var list = app.Do("tap Yes");
            Assert.StartsWith("== HomeworkPage", list);
            Assert.DoesNotContain("Light", list);
            // The row is gone from the store as well as from the list.
            Assert.Null(Homework("Light"));
        }

        [Fact]
        public void AssessedStudentsAreStoredAndTickedWhenOpenedAgain()
        {
            // Yesterday's worksheet is due today: it is assessed; Rohan Patil has done it.
            var detail = Open(HomeworkOf(-1), "Polynomials worksheet");
            // Once its due date has come, the teacher's detail has no Edit, only Assess.
            Assert.DoesNotContain("Label: Edit", detail);
            var screen = app.Do("tap Assess");
            // Rohan Patil is already done; ic_check_box marks those not yet done.
            Assert.Equal(new[] { "Rohan Patil | [ic_check.png]", "Aarav Shah | [ic_check_box.png]", "Isha Mehta | [ic_check_box.png]" }, Rows(screen));
            // Ticking row 3 marks Isha Mehta as done.
            app.Do("row 3");
            Assert.StartsWith("== HomeWorkDetail", app.Do("tap SAVE"));
            // The stored done list now holds "2" and "7", one id for each ticked student.
            Assert.Equal(new[] { "2", "7" }, Homework("Polynomials worksheet")["done"].AsArray().Select(x => (string)x));
            // Reopened, both ticked students show ic_check.
            Assert.Equal(new[] { "Rohan Patil | [ic_check.png]", "Aarav Shah | [ic_check_box.png]", "Isha Mehta | [ic_check.png]" }, Rows(app.Do("tap Assess")));
        }
    }
}
