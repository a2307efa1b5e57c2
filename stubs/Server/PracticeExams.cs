// Stand-in for the school server (see Program.cs): the PracticeExams endpoints (handlers in class
// QuestionBank, see OnlineExams.cs). A student may download the question bank of each subject of
// their course that "practice_packages" lists (package id = subject id, with its version; raising
// the version is what makes the app offer an update). /uploads/packages/<subject id>.zip is built
// when it is asked for: a zip holding one SQLite file with the tables the app's ExamHelper queries
// as db2 (chapter_master, question_master), filled from the store's bank.
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void PracticeExams(WebApplication app, Store store) => QuestionBank.PracticeExams(app, store);
    }

    public static partial class QuestionBank
    {
        internal static void PracticeExams(WebApplication app, Store store)
        {
            app.MapGet("/master/GetPractisetestPck", (HttpRequest q) => Locked(store, () =>
            {
                var u = Accounts.User(store, Arg(q, "user_id"));
                if (u == null) return R(201, null, new JsonObject { ["package_data"] = "No package found" });
                if (Accounts.Expired(u)) return R(202, null, new JsonObject { ["package_data"] = "Your subscription has expired. Upgrade to download question banks." });
                var rows = Rows(store, "practice_packages").Where(p => S(Row(store, "subjects", S(p["subject_id"]), "subject_id")?["course_id"]) == S(u["course_id"]))
                    .Select(p => (JsonNode)new JsonObject
                    {
                        ["package_id"] = S(p["subject_id"]), ["package_name"] = SubjectName(store, S(p["subject_id"])), ["link"] = S(p["subject_id"]) + ".zip",
                        ["version"] = S(p["version"]), ["size"] = PackageZip(store, S(p["subject_id"])).Length
                    }).ToArray();
                return R(rows.Length == 0 ? 201 : 200, null, new JsonObject { ["package_data"] = rows.Length == 0 ? "No package found" : Arr(rows) });
            }));

            app.MapGet("/master/Authenticatepractisetest", (HttpRequest q) => Locked(store, () =>
            {
                var u = Accounts.User(store, Arg(q, "user_id"));
                return !Accounts.SameDevice(store, Arg(q, "user_id"), Arg(q, "device_id")) ? R(201, "Logged in with a different device")
                    : Accounts.Expired(u) ? R(202, "Your subscription has expired") : R(200, "Authenticated");
            }));

            app.MapGet("/uploads/packages/{file}", (string file) => Locked(store, () =>
            {
                var id = Path.GetFileNameWithoutExtension(file);
                return Row(store, "practice_packages", id, "subject_id") == null ? Results.NotFound() : Results.Bytes(PackageZip(store, id), "application/zip", file);
            }));
        }

        /// <summary>The subject's question bank as a zipped SQLite file ({subject id}.sqlite inside).</summary>
        public static byte[] PackageZip(Store s, string subjectId)
        {
            var path = Path.Combine(Path.GetTempPath(), $"velvetec-bank-{Guid.NewGuid():N}.sqlite");
            using (var db = new SQLite.SQLiteConnection(path))
            {
                db.Execute("CREATE TABLE chapter_master (_id INTEGER PRIMARY KEY, chapter_name TEXT, language TEXT, orderNo INTEGER)");
                db.Execute("CREATE TABLE question_master (_id INTEGER PRIMARY KEY, subjectId INTEGER, chapterId INTEGER, chapter_name TEXT, topicId INTEGER, topic TEXT, question TEXT, " +
                    "option1 TEXT, option2 TEXT, option3 TEXT, option4 TEXT, answer TEXT, description TEXT, question_type TEXT, language TEXT, level INTEGER)");
                foreach (var c in Rows(s, "chapters").Where(c => S(c["subject_id"]) == subjectId))
                    db.Execute("INSERT INTO chapter_master VALUES (?, ?, ?, ?)", int.Parse(S(c["id"])), S(c["chapter_name"]), S(c["language"]), (int)Num(c["orderNo"]));
                foreach (var x in Rows(s, "questions").Where(x => SubjectOf(s, x) == subjectId))
                {
                    var t = Topic(s, S(x["topic_id"]));
                    var c = Row(s, "chapters", S(t["chapter_id"]));
                    db.Execute("INSERT INTO question_master VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", int.Parse(S(x["id"])), int.Parse(subjectId), int.Parse(S(c["id"])),
                        S(c["chapter_name"]), int.Parse(S(t["id"])), S(t["topic"]), S(x["question"]), S(x["option1"]), S(x["option2"]), S(x["option3"]), S(x["option4"]),
                        S(x["answer"]), S(x["description"]), S(x["type"]), S(t["language"]), (int)Num(x["level"]));
                }
            }
            var bytes = File.ReadAllBytes(path);
            File.Delete(path);
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = archive.CreateEntry(subjectId + ".sqlite").Open())
                entry.Write(bytes);
            return zip.ToArray();
        }
    }
}
