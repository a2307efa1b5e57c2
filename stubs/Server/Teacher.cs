// Stand-in for the school server (see Program.cs): the Teacher endpoints (attendance, course/batch
// and subject lists, homework add/edit/delete/assess). What is saved here is what the Student area
// reads back: an attendance row {batch_id, date, absent: [student ids]} marks those students absent
// on their calendar; homework rows {id, batch_id, subject_id, emp_id, title, description,
// homework_date, due_date, images: [file names under /uploads/homework], done: [student ids]}.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Teacher(WebApplication app, Store store)
        {
            // Every course with its batches and today's present/absent counts ("0"/"0" until attendance is taken).
            app.MapPost("/attendence/CourseBatchList", () =>
            {
                lock (store.Lock)
                {
                    var today = DateTime.Today.ToString("yyyy-MM-dd");
                    return Reply(200, "", new JsonArray(School.Rows(store, "courses").Select(c => (JsonNode)new JsonObject
                    {
                        ["course_list"] = new JsonObject
                        {
                            ["course_name"] = School.S(c["course_name"]), ["course_id"] = School.S(c["course_id"]),
                            ["batch_list"] = new JsonArray(School.Rows(store, "batches").Where(b => School.S(b["course_id"]) == School.S(c["course_id"])).Select(b =>
                            {
                                var id = School.S(b["batch_id"]);
                                var row = School.AttendanceRow(store, id, today);
                                int absent = row?["absent"].AsArray().Count ?? 0, present = row == null ? 0 : School.Students(store, id).Count() - absent;
                                return (JsonNode)new JsonObject { ["batch_name"] = School.S(b["batch_name"]), ["batch_id"] = id, ["0"] = new JsonObject { ["present"] = present.ToString(), ["absent"] = absent.ToString() } };
                            }).ToArray())
                        }
                    }).ToArray()));
                }
            });

            app.MapPost("/attendence/Student_attendance_list", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var row = School.AttendanceRow(store, School.S(f["batch_id"]), School.Fmt(School.S(f["date"]), "yyyy-MM-dd"));
                    var list = School.Students(store, School.S(f["batch_id"])).Select(u => (JsonNode)new JsonObject
                    {
                        ["user_id"] = School.S(u["id"]), ["student_id"] = School.S(u["id"]), ["name"] = School.S(u["name"]), ["url"] = School.S(u["url"]),
                        ["status"] = row?["absent"].AsArray().Any(x => School.S(x) == School.S(u["id"])) == true ? "false" : "true"
                    }).ToArray();
                    return list.Length == 0 ? Reply(201, "No students in this batch") : Reply(200, "", new JsonArray(list));
                }
            });

            // studentsId holds the ids of the students marked absent.
            app.MapPost("/attendence/UpdateAttendance", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    string batch = School.S(f["batchId"]), date = School.Fmt(School.S(f["attDate"]), "yyyy-MM-dd");
                    var row = School.AttendanceRow(store, batch, date);
                    if (row == null) store.Table("attendance").Add(row = new JsonObject { ["batch_id"] = batch, ["date"] = date });
                    row["absent"] = new JsonArray(f["studentsId"].AsArray().Select(x => (JsonNode)School.S(x)).ToArray());
                    row["taken_by"] = School.S(f["userId"]);
                    return Reply(200, "Attendance saved", "Attendance saved");
                }
            });

            app.MapGet("/master/courseBatchList", () =>
            {
                lock (store.Lock)
                    return School.Json(new JsonObject
                    {
                        ["code"] = 200,
                        ["course_data"] = new JsonArray(School.Rows(store, "courses").Select(c => (JsonNode)new JsonObject
                        {
                            ["id"] = School.S(c["course_id"]), ["course_name"] = School.S(c["course_name"]),
                            ["batch"] = new JsonArray(School.Rows(store, "batches").Where(b => School.S(b["course_id"]) == School.S(c["course_id"]))
                                .Select(b => (JsonNode)new JsonObject { ["id"] = School.S(b["batch_id"]), ["batch_name"] = School.S(b["batch_name"]) }).ToArray())
                        }).ToArray())
                    });
            });

            app.MapPost("/master/subject", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                    return Reply(200, "", new JsonArray(School.Rows(store, "subjects").Where(s => School.S(s["course_id"]) == School.S(f["course_id"]))
                        .Select(s => (JsonNode)new JsonObject { ["id"] = School.S(s["subject_id"]), ["name"] = School.S(s["subject_name"]) }).ToArray()));
            });

            app.MapPost("/homework/addhomework", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var id = School.NextId(store, "homework");
                    var h = new JsonObject
                    {
                        ["id"] = id, ["batch_id"] = School.S(f["batch_id"]), ["subject_id"] = School.S(f["subject_id"]), ["emp_id"] = School.S(f["emp_id"]),
                        ["title"] = School.S(f["title"]), ["description"] = School.S(f["description"]),
                        ["homework_date"] = School.Fmt(School.S(f["homework_date"]), "yyyy-MM-dd"), ["due_date"] = School.Fmt(School.S(f["due_date"]), "yyyy-MM-dd"),
                        ["images"] = School.SaveImages(id, f["img_arr"], null), ["done"] = new JsonArray()
                    };
                    store.Table("homework").Add(h);
                    return Reply(200, "Homework added", "Homework added");
                }
            });

            // Images sent with a file are new; those sent by name only keep the stored image of that name; the rest are dropped.
            app.MapPost("/homework/edithomework", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var h = School.Row(store, "homework", "id", School.S(f["homework_id"]));
                    if (h == null) return Reply(202, "Homework not found");
                    h["title"] = School.S(f["title"]); h["description"] = School.S(f["description"]);
                    h["subject_id"] = School.S(f["subject_id"]); h["due_date"] = School.Fmt(School.S(f["due_date"]), "yyyy-MM-dd");
                    h["images"] = School.SaveImages(School.S(h["id"]), f["img_arr"], h["images"]?.AsArray());
                    var teacher = School.User(store, School.S(f["emp_id"])) ?? School.User(store, School.S(h["emp_id"]));
                    return Reply(200, "Homework updated", new JsonObject { ["homework"] = new JsonArray(School.HomeworkView(store, h, teacher, req)) });
                }
            });

            app.MapPost("/homework/deletehomework", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var h = School.Row(store, "homework", "id", School.S(f["homeworkId"]));
                    if (h == null) return Reply(201, "Homework not found");
                    store.Table("homework").Remove(h);
                    return Reply(200, "Homework deleted", "Homework deleted");
                }
            });

            app.MapPost("/homework/HomeworkAssessmentStudents", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var h = School.Row(store, "homework", "id", School.S(f["homework_id"]));
                    if (h == null) return Reply(202, "Homework not found with given id");
                    var list = School.Students(store, School.S(h["batch_id"])).Select(u => (JsonNode)new JsonObject
                    {
                        ["name"] = School.S(u["name"]), ["uid"] = School.S(u["id"]), ["photo"] = School.S(u["url"]),
                        ["status"] = h["done"].AsArray().Any(x => School.S(x) == School.S(u["id"])) ? "1" : "0"
                    }).ToArray();
                    return list.Length == 0 ? Reply(203, "There are no students allocated to this batch") : Reply(200, "", new JsonArray(list));
                }
            });

            // studentsId lists the students ticked as done (is_selected "1"); everyone else is not done.
            app.MapPost("/homework/homeworkassessmentsubmit", async (HttpRequest req) =>
            {
                var f = await Body(req);
                lock (store.Lock)
                {
                    var h = School.Row(store, "homework", "id", School.S(f["homework_id"]));
                    if (h == null) return Reply(201, "Homework not found");
                    h["done"] = new JsonArray((f["studentsId"] as JsonArray ?? new JsonArray()).Where(s => School.S(s["is_selected"]) == "1").Select(s => (JsonNode)School.S(s["uid"])).ToArray());
                    return Reply(200, "Homework assessment saved", "Homework assessment saved");
                }
            });

            app.MapGet("/uploads/homework/{name}", (string name) =>
            {
                lock (store.Lock)
                    return School.Files.TryGetValue("homework/" + name, out var bytes) ? Results.File(bytes, name.EndsWith(".png") ? "image/png" : "image/jpeg")
                        : School.Rows(store, "homework").Any(h => h["images"]?.AsArray().Any(i => School.S(i) == name) == true) ? Results.File(School.BlankPng, "image/png") : Results.NotFound();
            });
        }
    }

    public static partial class School
    {
        public static JsonObject AttendanceRow(Store store, string batchId, string date) =>
            Rows(store, "attendance").FirstOrDefault(a => S(a["batch_id"]) == batchId && S(a["date"]) == date);

        /// <summary>Stores the posted images (base64 "file", "filename") of homework id; a name-only entry keeps the old image of that name.</summary>
        public static JsonArray SaveImages(string id, JsonNode posted, JsonArray old)
        {
            var names = new JsonArray();
            foreach (var img in posted as JsonArray ?? new JsonArray())
            {
                string file = S(img["file"]), name = S(img["filename"]);
                if (file == "")
                {
                    if (old?.Any(o => S(o) == name) == true) names.Add(name);
                    continue;
                }
                name = $"{id}-{DateTime.Now.Ticks}-{name}";
                Files["homework/" + name] = Convert.FromBase64String(file);
                names.Add(name);
            }
            return names;
        }
    }
}
