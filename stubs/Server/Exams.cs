// Stand-in for the school server (see Program.cs): the Exams endpoints (school exams and results,
// students by batch, a student's profile). Store keys: exams {id, name, batch_ids, result_declared,
// subjects: [{subject_id, date, start_time, end_time, marks}]} and exam_marks {exam_id, subject_id,
// user_id, obtained, absent}; a declared exam's student with no marks row counts as absent.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Exams(WebApplication app, Store store)
        {
            app.MapGet("/master/studentexam", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var u = School.User(store, req.Query["user_id"]);
                    var list = u == null ? new List<JsonNode>() : School.ExamsOf(store, School.S(u["batch_id"])).Select(e => (JsonNode)School.StudentExam(store, e, u)).ToList();
                    return list.Count == 0 ? Reply(201, "No exams found") : Reply(200, "", new JsonArray(list.ToArray()));
                }
            });

            app.MapGet("/master/batchexam", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var list = School.ExamsOf(store, req.Query["batch_id"]).Select(e => (JsonNode)new JsonObject
                    {
                        ["examinationId"] = School.S(e["id"]), ["examinationName"] = School.S(e["name"]),
                        ["startDate"] = School.ExamStart(e), ["endDate"] = School.ExamEnd(e),
                        ["subjects"] = new JsonArray(e["subjects"].AsArray().Select(s => (JsonNode)new JsonObject
                        {
                            ["result"] = School.Declared(e) ? "1" : "0", ["subjectId"] = School.S(s["subject_id"]), ["subjectName"] = School.SubjectName(store, s),
                            ["examDate"] = School.Fmt(School.S(s["date"]), "dd MMM, yyyy"), ["startTime"] = School.S(s["start_time"]), ["endTime"] = School.S(s["end_time"])
                        }).ToArray())
                    }).ToArray();
                    return list.Length == 0 ? Reply(201, "No exams found") : Reply(200, "", new JsonArray(list));
                }
            });

            // One exam subject's marks for every student of the batch (only once the result is declared).
            app.MapGet("/master/BatchwithSubjectresult", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var e = School.Row(store, "exams", "id", req.Query["exam_id"]);
                    var s = e?["subjects"].AsArray().FirstOrDefault(x => School.S(x["subject_id"]) == req.Query["subject_id"]);
                    if (s == null || !School.Declared(e)) return Reply(201, "No result found");
                    var list = School.Students(store, req.Query["batch_id"]).Select(u =>
                    {
                        var (obt, absent) = School.Marks(store, e, s, u);
                        return (JsonNode)new JsonObject
                        {
                            ["userid"] = School.S(u["id"]), ["first_name"] = School.First(u), ["last_name"] = School.Last(u), ["profile_photo"] = School.S(u["url"]),
                            ["obtMarks"] = obt.ToString(CultureInfo.InvariantCulture), ["totalMarks"] = School.S(s["marks"]), ["absent"] = absent ? "1" : "0",
                            ["percent"] = absent ? 0 : Math.Round(obt * 100 / decimal.Parse(School.S(s["marks"]), CultureInfo.InvariantCulture), 2)
                        };
                    }).ToArray();
                    return list.Length == 0 ? Reply(201, "No students found") : School.Json(new JsonObject { ["code"] = 200, ["student_data"] = new JsonArray(list) });
                }
            });

            app.MapGet("/master/batchstudent", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var list = School.Students(store, req.Query["id"]).Select(u => (JsonNode)new JsonObject
                    {
                        ["userid"] = School.S(u["id"]), ["id"] = School.S(u["id"]), ["first_name"] = School.First(u), ["last_name"] = School.Last(u), ["profile_photo"] = School.S(u["url"])
                    }).ToArray();
                    return list.Length == 0 ? Reply(201, "No students found") : School.Json(new JsonObject { ["code"] = 200, ["student_data"] = new JsonArray(list) });
                }
            });

            // A student's profile: personal info, attendance calendar, declared exam results, online exams.
            app.MapGet("/user/studentdetail", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var u = School.User(store, req.Query["id"]);
                    if (u == null || School.IsTeacher(u)) return Reply(201, "Student not found");
                    var b = School.Batch(store, School.S(u["batch_id"]));
                    return School.Json(new JsonObject
                    {
                        ["code"] = 200,
                        ["personal_details"] = new JsonObject
                        {
                            ["url"] = School.S(u["url"]), ["first_name"] = School.First(u), ["last_name"] = School.Last(u), ["adminsion_no"] = School.S(u["id"]),
                            ["course_name"] = School.CourseName(store, b), ["batch_name"] = School.S(b?["batch_name"]),
                            ["class_roll_no"] = School.S(u["roll_no"]), ["blood_group"] = School.S(u["blood_group"])
                        },
                        ["attendence_details"] = School.Attendance(store, School.S(u["id"])),
                        ["exam_details"] = new JsonArray(School.ExamsOf(store, School.S(u["batch_id"])).Where(School.Declared).Select(e => (JsonNode)School.StudentExam(store, e, u)).ToArray()),
                        ["online_exam_details"] = School.OnlineExams(store, u)
                    });
                }
            });
        }
    }

    public static partial class School
    {
        public static IEnumerable<JsonObject> ExamsOf(Store st, string batchId) =>
            Rows(st, "exams").Where(e => e["batch_ids"].AsArray().Any(b => S(b) == batchId)).OrderBy(ExamStart);
        public static bool Declared(JsonObject e) => e["result_declared"]?.GetValue<bool>() == true;
        public static string ExamStart(JsonObject e) => Fmt(e["subjects"].AsArray().Select(s => S(s["date"])).Min(), "yyyy-MM-dd 00:00:00");
        public static string ExamEnd(JsonObject e) => Fmt(e["subjects"].AsArray().Select(s => S(s["date"])).Max(), "yyyy-MM-dd 00:00:00");
        public static string SubjectName(Store st, JsonNode s) => S(Row(st, "subjects", "subject_id", S(s["subject_id"]))?["subject_name"]);

        public static (decimal obtained, bool absent) Marks(Store st, JsonNode e, JsonNode s, JsonNode u)
        {
            var m = Rows(st, "exam_marks").FirstOrDefault(r => S(r["exam_id"]) == S(e["id"]) && S(r["subject_id"]) == S(s["subject_id"]) && S(r["user_id"]) == S(u["id"]));
            return m == null || S(m["absent"]) == "1" ? (0, true) : (decimal.Parse(S(m["obtained"]), CultureInfo.InvariantCulture), false);
        }

        /// <summary>One exam as a student's exam list and profile read it (marks only once its result is declared).</summary>
        public static JsonObject StudentExam(Store st, JsonObject e, JsonNode u)
        {
            bool declared = Declared(e);
            decimal obt = 0, total = 0;
            var subjects = new JsonArray();
            foreach (var s in e["subjects"].AsArray())
            {
                var (o, absent) = Marks(st, e, s, u);
                decimal marks = decimal.Parse(S(s["marks"]), CultureInfo.InvariantCulture);
                obt += o; total += marks;
                string name = SubjectName(st, s), date = Fmt(S(s["date"]), "dd MMM, yyyy");
                subjects.Add(new JsonObject
                {
                    ["subject_name"] = name, ["subjectName"] = name, ["subjectId"] = S(s["subject_id"]), ["date"] = date, ["examDate"] = date,
                    ["startTime"] = S(s["start_time"]), ["endTime"] = S(s["end_time"]), ["examMarks"] = S(s["marks"]),
                    ["obtMarks"] = declared ? o.ToString(CultureInfo.InvariantCulture) : "", ["absent"] = declared && absent ? "1" : "0",
                    ["persent"] = declared && !absent ? Math.Round(o * 100 / marks, 2).ToString(CultureInfo.InvariantCulture) : ""
                });
            }
            return new JsonObject
            {
                ["result"] = declared ? "1" : "0", ["examName"] = S(e["name"]), ["examinationName"] = S(e["name"]), ["examinationId"] = S(e["id"]),
                ["obtMarks"] = declared ? (int)obt : 0, ["totalMarks"] = (int)total,
                ["percent"] = declared && total > 0 ? Math.Round(obt * 100 / total, 2).ToString(CultureInfo.InvariantCulture) : "",
                ["startDate"] = ExamStart(e), ["endDate"] = ExamEnd(e), ["subjects"] = subjects
            };
        }

        /// <summary>The online exams of the student's batch (the OnlineExams area's online_exams and exam_attempts),
        /// marked by QuestionBank.Marks; a finished exam the student did not end is absent.</summary>
        public static JsonArray OnlineExams(Store st, JsonNode u) => new JsonArray(Rows(st, "online_exams").Where(e => e["batch_ids"]?.AsArray().Any(b => S(b) == S(u["batch_id"])) == true).Select(e =>
        {
            var a = Rows(st, "exam_attempts").FirstOrDefault(x => S(x["exam_id"]) == S(e["id"]) && S(x["user_id"]) == S(u["id"]));
            bool ended = S(a?["status"]) == "2";
            var sum = QuestionBank.Summary(QuestionBank.Marks(st, e, ended ? a : null));
            DateTime.TryParse(S(e["exam_date"]) + " " + S(e["end_time"]), Inv, DateTimeStyles.None, out var end);
            string flag = S(e["is_publish"]) != "1" ? "drafted" : ended || DateTime.Now > end ? "completed" : a != null ? "started" : "published";
            var b = Batch(st, S(u["batch_id"]));
            return (JsonNode)new JsonObject
            {
                ["course"] = CourseName(st, b), ["batch"] = S(b?["batch_name"]), ["examDate"] = S(e["exam_date"]), ["startTime"] = S(e["start_time"]), ["endTime"] = S(e["end_time"]),
                ["totalMarks"] = S(sum["totalMarks"]), ["get_marks"] = ended ? S(sum["get_marks"]) : "", ["flag"] = flag, ["absent"] = flag == "completed" && !ended ? 1 : 0
            };
        }).ToArray());
    }
}
