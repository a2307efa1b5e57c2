// Stand-in for the school server (see Program.cs): the Student endpoints (notifications, attendance
// calendar, timetable, fees, fee structure, homework list) and the helpers that the Website, Teacher
// and Exams areas share (class School). Store keys of these areas: website_pages, website_contact,
// faculties, keypersons, gallery, news, events, inquiries, notifications, attendance_term, attendance
// (one row per batch and date: the absent students' ids), timetable, fees, fee_structure, homework,
// exams, exam_marks. Dates in them are yyyy-MM-dd (mostly "@day±N", see seed.json's readme).
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Student(WebApplication app, Store store)
        {
            app.MapPost("/Notifications/StudentNotificationLog", async (HttpRequest req) =>
            {
                var f = await Body(req);
                int start = int.Parse(School.S(f["start"])), total = int.Parse(School.S(f["total"]));
                lock (store.Lock)
                {
                    var all = School.Rows(store, "notifications").Where(n => School.S(n["user_id"]) == School.S(f["user_id"]))
                        .OrderByDescending(n => School.S(n["time"])).ToList();
                    var page = all.Skip(start).Take(total).ToList();
                    if (page.Count == 0) return Reply(201, "No notifications found");
                    var logs = new JsonObject();
                    foreach (var g in page.GroupBy(n => School.Day(School.S(n["time"])[..10]).ToString("dd MMM, yyyy", CultureInfo.InvariantCulture)))
                        logs[g.Key] = new JsonArray(g.Select(n => (JsonNode)new JsonObject
                        {
                            ["type"] = School.S(n["type"]), ["description"] = School.S(n["description"]),
                            ["time_details"] = DateTime.ParseExact(School.S(n["time"]), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture).ToString("hh:mm tt", CultureInfo.InvariantCulture)
                        }).ToArray());
                    return Reply(200, "", new JsonObject { ["count"] = all.Count, ["logs"] = logs });
                }
            });

            app.MapGet("/attendence/UserwiseAttendance", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var o = School.Attendance(store, req.Query["id"]);
                    if (o == null) return Reply(201, "No data found");
                    o["code"] = 200;
                    return School.Json(o);
                }
            });

            app.MapGet("/timetable/StudentTimetable", (HttpRequest req) => School.Timetable(store, req.Query["user_id"], false));
            app.MapGet("/timetable/EmployeeTimetable", (HttpRequest req) => School.Timetable(store, req.Query["user_id"], true));

            app.MapGet("/fees/Studentfees", (HttpRequest req) =>
            {
                lock (store.Lock)
                    return School.Json(new JsonObject { ["code"] = 200, ["result"] = new JsonArray(School.Rows(store, "fees")
                        .Where(r => School.S(r["user_id"]) == req.Query["id"]).Select(r => r.DeepClone()).ToArray()) });
            });

            app.MapGet("/fees/Feestructure", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var course = School.S(School.User(store, req.Query["id"])?["course_id"]);
                    var heads = School.Rows(store, "fee_structure").Where(r => School.S(r["course_id"]) == course).ToList();
                    var result = new JsonArray(heads.Select(r => (JsonNode)new JsonObject { ["category"] = School.S(r["category"]), ["amount"] = School.S(r["amount"]) }).ToArray());
                    if (heads.Count > 0) result.Add(new JsonObject { ["category"] = "Total", ["amount"] = heads.Sum(r => decimal.Parse(School.S(r["amount"]), CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture) });
                    return School.Json(new JsonObject { ["code"] = 200, ["result"] = result });
                }
            });

            // The homework list of one day (date yyyy-MM-dd, userid; role is not needed: the user's record says it):
            // a teacher's own homework given that day, or a student's batch's homework given that day.
            app.MapPost("/homework/homeworklist", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var u = School.User(store, School.S(f["userid"]));
                    if (u == null) return Reply(201, "User not found");
                    var day = School.Day(School.S(f["date"]));
                    var list = School.Rows(store, "homework").Where(h => School.Day(School.S(h["homework_date"])) == day
                        && (School.IsTeacher(u) ? School.S(h["emp_id"]) == School.S(u["id"]) : School.S(h["batch_id"]) == School.S(u["batch_id"])));
                    return Reply(200, "", new JsonArray(list.Select(h => (JsonNode)School.HomeworkView(store, h, u, req)).ToArray()));
                }
            });
        }
    }

    /// <summary>Store helpers shared by the Website, Student, Teacher and Exams areas.</summary>
    public static partial class School
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        /// <summary>Uploaded files (homework images) by their path under /uploads.</summary>
        public static readonly Dictionary<string, byte[]> Files = new();
        /// <summary>A blank 1x1 PNG: the placeholder for art the store names but does not hold.</summary>
        public static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        public static string S(JsonNode n) => n == null ? "" : n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString();
        public static IEnumerable<JsonObject> Rows(Store st, string table) => st.Table(table).OfType<JsonObject>();
        public static JsonObject Row(Store st, string table, string key, string id) => Rows(st, table).FirstOrDefault(r => S(r[key]) == id);
        public static JsonObject User(Store st, string id) => Row(st, "users", "id", id);
        public static JsonObject Batch(Store st, string id) => Row(st, "batches", "batch_id", id);
        public static string CourseName(Store st, JsonNode batch) => S(Row(st, "courses", "course_id", S(batch?["course_id"]))?["course_name"]);
        public static bool IsTeacher(JsonNode u) => S(u["userType"]) != "student";
        public static IEnumerable<JsonObject> Students(Store st, string batchId) => Rows(st, "users").Where(u => !IsTeacher(u) && S(u["batch_id"]) == batchId);
        public static string First(JsonNode u) => S(u["name"]).Split(' ')[0];
        public static string Last(JsonNode u) => string.Join(" ", S(u["name"]).Split(' ').Skip(1));
        public static DateTime Day(string s) => DateTime.ParseExact(s, new[] { "yyyy-MM-dd", "dd-MM-yyyy", "dd/MM/yyyy" }, Inv, DateTimeStyles.None);
        public static string Fmt(string day, string format) => Day(day).ToString(format, Inv);
        public static string Url(HttpRequest r, string path) => $"{r.Scheme}://{r.Host}{path}";
        public static IResult Json(JsonObject o) => Results.Content(o.ToJsonString(), "application/json");
        public static string NextId(Store st, string table) => (Rows(st, table).Select(r => int.Parse(S(r["id"]))).DefaultIfEmpty(0).Max() + 1).ToString();

        public static IResult Timetable(Store store, string userId, bool teacher)
        {
            lock (store.Lock)
            {
                var u = User(store, userId);
                var tt = store.Data["timetable"] as JsonObject;
                if (u == null || tt == null) return Routes.Reply(201, "No timetable found");
                var data = new JsonObject();
                foreach (var day in tt["week_days"].AsArray().Select(S))
                    data[day] = new JsonArray(tt["periods"].AsArray().OfType<JsonObject>()
                        .Where(p => S(p["day"]) == day && (teacher ? S(p["teacher_id"]) == userId : S(p["batch_id"]) == S(u["batch_id"])))
                        .Select(p =>
                        {
                            var b = Batch(store, S(p["batch_id"]));
                            return (JsonNode)new JsonObject
                            {
                                ["start_time"] = S(p["start_time"]), ["end_time"] = S(p["end_time"]), ["is_break"] = "0",
                                ["teacher_name"] = S(User(store, S(p["teacher_id"]))?["name"] ?? p["teacher_name"]),
                                ["subject_name"] = S(Row(store, "subjects", "subject_id", S(p["subject_id"]))?["subject_name"]),
                                ["course_name"] = CourseName(store, b), ["batch_name"] = S(b?["batch_name"])
                            };
                        }).ToArray());
                return Json(new JsonObject { ["code"] = 200, ["week_days"] = tt["week_days"].DeepClone(), ["class_timings"] = tt["class_timings"].DeepClone(), ["timetable_data"] = data });
            }
        }

        /// <summary>A student's attendance calendar: the term's range and the days the student was marked absent (dd/MM/yyyy).</summary>
        public static JsonObject Attendance(Store st, string userId)
        {
            var u = User(st, userId);
            if (u == null || IsTeacher(u)) return null;
            var term = st.Data["attendance_term"];
            return new JsonObject
            {
                ["start_date"] = Fmt(S(term?["start_date"]), "dd/MM/yyyy"), ["end_date"] = Fmt(S(term?["end_date"]), "dd/MM/yyyy"),
                ["attendence_data"] = new JsonArray(Rows(st, "attendance").Where(a => S(a["batch_id"]) == S(u["batch_id"]) && a["absent"].AsArray().Any(x => S(x) == userId))
                    .OrderBy(a => S(a["date"])).Select(a => (JsonNode)new JsonObject { ["date"] = Fmt(S(a["date"]), "dd/MM/yyyy") }).ToArray())
            };
        }

        /// <summary>One homework as the app's HomeWork model reads it, seen by user u.</summary>
        public static JsonObject HomeworkView(Store st, JsonObject h, JsonNode u, HttpRequest req)
        {
            var b = Batch(st, S(h["batch_id"]));
            bool done = h["done"]?.AsArray().Any(x => S(x) == S(u["id"])) == true;
            string status = done ? "Completed" : Day(S(h["due_date"])) < DateTime.Today ? "Pending" : "Assigned";
            // The teacher who gave it edits or deletes it until its due date; from the due date on it is assessed instead.
            bool mine = S(h["emp_id"]) == S(u["id"]), due = Day(S(h["due_date"])) <= DateTime.Today;
            return new JsonObject
            {
                ["id"] = S(h["id"]), ["title"] = S(h["title"]), ["description"] = S(h["description"]),
                ["subject_name"] = S(Row(st, "subjects", "subject_id", S(h["subject_id"]))?["subject_name"]),
                ["course_name"] = CourseName(st, b), ["batch_name"] = S(b?["batch_name"]),
                ["homework_date"] = Fmt(S(h["homework_date"]), "dd-MM-yyyy"), ["due_date"] = Fmt(S(h["due_date"]), "dd-MM-yyyy"),
                ["homwork_formatted_date"] = Fmt(S(h["homework_date"]), "dd MMM, yyyy"), ["due_formatted_date"] = Fmt(S(h["due_date"]), "dd MMM, yyyy"),
                ["batch_id"] = S(h["batch_id"]), ["subject_id"] = S(h["subject_id"]),
                ["images"] = new JsonArray(h["images"]?.AsArray().Select(i => (JsonNode)Url(req, "/uploads/homework/" + S(i))).ToArray() ?? Array.Empty<JsonNode>()),
                ["assesment"] = new JsonObject { ["student_id"] = S(u["id"]), ["homework_status"] = status, ["homework_id"] = S(h["id"]) },
                ["actions"] = new JsonObject { ["edit"] = mine && !due, ["delete"] = mine && !due, ["assesment"] = mine && due }
            };
        }
    }
}
