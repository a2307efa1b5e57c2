/*
 * Logs in as a seeded student and compares what each student page shows with the rows of the
 * fixture's in-memory server store. Table copies a store table under its lock, and the facts
 * filter it by the student's ids (user 2, batch 2, course 2) to build the expected rows, so
 * expectations follow the seeded data instead of being written out. Screens are read as text:
 * AppFixture.Rows gives the list rows, and fields within a row are separated by " | ".
 */
using System.Globalization;
using System.Text.Json.Nodes;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>The student's notifications, attendance calendar, timetable, fees, homework, syllabus and complaints.</summary>
    [Collection("App")]
    public class StudentTests
    {
        readonly AppFixture app;
        public StudentTests(AppFixture app) => this.app = app;

        List<JsonObject> Table(string name)
        {
            // Each row is deep-cloned inside the lock, so the server changing the store afterwards
            // cannot alter the copy being read.
            lock (app.Store.Lock)
                return app.Store.Table(name).OfType<JsonObject>().Select(r => (JsonObject)r.DeepClone()).ToList();
        }

        /// <summary>
        /// Reads the first ten characters of a stored timestamp as yyyy-MM-dd, dropping any time
        /// part.
        /// </summary>
        static DateTime Day(JsonNode n) => DateTime.ParseExact(((string)n)[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture);

        [Fact]
        public void NotificationsListTheStudentsItemsNewestFirstAndPageOn()
        {
            app.LogIn("student", "student123");
            // Counted before the page opens, so only this page's requests are compared at the end.
            int asked = app.Requests.Count(p => p.StartsWith("/Notifications/StudentNotificationLog"));
            var mine = Table("notifications").Where(n => (string)n["user_id"] == "2").OrderByDescending(n => (string)n["time"]).Select(n => (string)n["description"]).ToList();
            // More than ten items make sure a second page exists.
            Assert.True(mine.Count > 10);
            var first = AppFixture.Rows(app.Do("tap Notification"));
            Assert.Equal(mine.Take(10), first.Take(10).Select(r => r.Split(" | ")[0]));
            // The last row of the first page appearing asks for the next page.
            Assert.True(app.Console.WaitFor(mine.Last(), 5000));
            Assert.Equal(mine, AppFixture.Rows(app.Console.Screen()).Select(r => r.Split(" | ")[0]));
            // Two more requests: the first page and the one asked for when its last row appeared.
            Assert.Equal(asked + 2, app.Requests.Count(p => p.StartsWith("/Notifications/StudentNotificationLog")));
        }

        [Fact]
        public void AStudentWithNoNotificationsIsToldThereAreNone()
        {
            app.LogIn("student3", "student345");
            Assert.Contains("Data Not Found!", app.Do("tap Notification"));
        }

        [Fact]
        public void AttendanceCalendarMarksTheStudentsAbsentDays()
        {
            app.LogIn("student", "student123");
            var screen = app.Do("tap Attendance");
            var rows = Table("attendance").Where(a => (string)a["batch_id"] == "2").ToList();
            // The calendar opens on the current month; shown tracks which month is on screen.
            var shown = DateTime.Today;
            // Newest first, so the walk through months only ever moves backwards.
            foreach (var row in rows.OrderByDescending(a => (string)a["date"]))
            {
                var day = Day(row["date"]);
                // Months are compared as Year * 12 + Month, so going from month 3 to month 1 of
                // the same year taps "<" twice, and a day in the month already shown taps nothing.
                for (; shown.Year * 12 + shown.Month > day.Year * 12 + day.Month; shown = shown.AddMonths(-1))
                    screen = app.Do("tap <");
                Assert.Contains("Label: " + day.ToString("MMMM yyyy", CultureInfo.InvariantCulture), screen);
                bool absent = row["absent"].AsArray().Any(x => (string)x == "2");
                // Day numbers come from label lines whose eighth character, right after "Label: ",
                // is a digit, "[" or "("; an absent day appears bracketed, as [5], and any other
                // as the bare number.
                var days = screen.Split('\n').Where(l => l.StartsWith("Label: ") && "[(0123456789".Contains(l[7])).SelectMany(l => l.Substring(7).Split(' '));
                Assert.Contains(absent ? $"[{day.Day}]" : day.Day.ToString(), days);
            }
        }

        [Fact]
        public void TimetableShowsTheWeekWithTimesAndAPeriodOpensItsDetails()
        {
            app.LogIn("student", "student123");
            var screen = app.Do("tap Timetable");
            Assert.Contains("Label: MON\nLabel: TUE\nLabel: WED\nLabel: THU\nLabel: FRI\nLabel: 09:00 AM\nButton: Mathematics Anita Desai\nButton: Science Rahul Verma", screen);
            Assert.Contains("Label: 10:30 AM\nButton: Break", screen);
            var details = app.Do("tap Science Rahul Verma#1");
            Assert.StartsWith("== Popup TimetablePopupPage", details);
            Assert.Contains("lblWeekDay: Tuesday\nLabel lblTimings: 09:00 AM To 09:45 AM\n", details);
            Assert.Contains("lblSubjectName: Science\nLabel lblTeacherName: Rahul Verma\n", details);
            // A break opens nothing.
            app.Do("tap OK");
            Assert.StartsWith("== TimetablePage", app.Do("tap Break#1"));

            // The teacher's timetable shows the batch in the slot where the student's shows the
            // teacher, and the popup's teacher label carries the batch name.
            app.LogIn("teacher", "teacher123");
            Assert.Contains("Label: 09:00 AM\nButton: Mathematics Standard 10 A\nButton: \n", app.Do("tap Timetable"));
            Assert.Contains("lblTeacherName: Standard 10 A", app.Do("tap Mathematics Standard 10 A#1"));
        }

        [Fact]
        public void FeesListPaidAndUnpaidRecordsAndTheStructureItsHeadsAndTotal()
        {
            app.LogIn("student", "student123");
            var fees = Table("fees").Where(f => (string)f["user_id"] == "2").ToList();
            // Double spaces on screen are collapsed before comparing with this form.
            string Row(JsonObject f) => $"{f["category"]} | Amount: | {f["amount"]}";
            var screen = app.Do("tap Fees");
            // Rows with fees_status 1 are the paid list shown first; every other status belongs to
            // the Unpaid tab.
            Assert.Equal(fees.Where(f => (int)f["fees_status"] == 1).Select(Row), AppFixture.Rows(screen).Select(r => r.Replace("  ", " ")));
            // A cash payment shows no bank details; a cheque shows its bank and number.
            Assert.DoesNotContain("Bank Name", AppFixture.Rows(app.Do("row 1"))[0]);
            Assert.EndsWith("Transaction Type | Cheque | Bank Name | State Bank of India | Check Number | 204518", AppFixture.Rows(app.Do("row 2"))[1]);
            Assert.Equal(fees.Where(f => (int)f["fees_status"] != 1).Select(Row), AppFixture.Rows(app.Do("tap Unpaid")).Select(r => r.Replace("  ", " ")));

            var heads = Table("fee_structure").Where(h => (string)h["course_id"] == "2").ToList();
            // The heads' amounts are stored as strings, so they are parsed and summed into the
            // last Total row.
            var expected = heads.Select(h => $"{h["category"]} | Amount: | {h["amount"]}").Append($"Total | Amount: | {heads.Sum(h => int.Parse((string)h["amount"]))}");
            Assert.Equal(expected, AppFixture.Rows(app.Do("tap Fee Structure")).Select(r => r.Replace("  ", " ")));
        }

        [Fact]
        public void HomeworkOfADateListsTheBatchsHomeworkAndOneOpensWithItsImages()
        {
            app.LogIn("student", "student123");
            var homework = Table("homework").Where(h => (string)h["batch_id"] == "2").ToList();
            List<string> Titles(DateTime day) => homework.Where(h => Day(h["homework_date"]) == day).Select(h => (string)h["title"]).ToList();
            // The page opens on today's date.
            Assert.Equal(Titles(DateTime.Today), AppFixture.Rows(app.Do("tap Homework")).Select(r => r.Split(" | ")[0]));
            var yesterday = DateTime.Today.AddDays(-1);
            Assert.Equal(Titles(yesterday), AppFixture.Rows(app.Do("date pickerHomeworkDate " + yesterday.ToString("yyyy-MM-dd"))).Select(r => r.Split(" | ")[0]));
            // The seeded data has no homework thirty days back, so the empty panel shows.
            Assert.Contains("Data Not Found!", app.Do("date pickerHomeworkDate " + DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd")));

            // Back to today, whose first row is Exercise 1.1.
            app.Do("date pickerHomeworkDate " + DateTime.Today.ToString("yyyy-MM-dd"));
            var detail = app.Do("row 1");
            var first = homework.First(h => (string)h["title"] == "Exercise 1.1");
            Assert.StartsWith("== HomeWorkDetail", detail);
            Assert.Contains("lblHomeWorkDetailFullDescription: " + first["description"], detail);
            // The image's full URL is lifted from the bracketed link on the detail screen, so the
            // tap names it exactly whatever host the server runs on.
            var url = System.Text.RegularExpressions.Regex.Match(detail, @"\[(http[^\]]*/uploads/homework/worksheet-1\.png)\]").Groups[1].Value;
            Assert.NotEmpty(url);
            var image = app.Do($"tap [{url}]");
            Assert.StartsWith("== Popup HomeWorkImgPopupPage", image);
        }

        [Fact]
        public void SyllabusAndComplaintsShowTheirNoDataPanels()
        {
            app.LogIn("student", "student123");
            var syllabus = app.Do("tap Syllabus");
            Assert.StartsWith("== SyllabusPage", syllabus);
            Assert.Contains("Data Not Found!", syllabus);
            // Logging in again returns to the home page, from which the complaint box is reached.
            app.LogIn("student", "student123");
            var complaints = app.Do("tap Complaint Box");
            Assert.StartsWith("== ComplainPage", complaints);
            Assert.Contains("Data Not Found!", complaints);
        }
    }
}
