// Stand-in for the school server (see Program.cs): the OnlineExams endpoints. The handlers of the
// OnlineExams, PracticeExams, PaperGenerator and Guides areas live in class QuestionBank, which
// also holds their shared helpers.
// An online exam (store "online_exams") is a saved paper ("papers") set for batches of a course on
// exam_date (yyyy-MM-dd) from start_time to end_time (HH:mm:ss), lasting exam_duration minutes;
// negative_marks is the share of a question's marks taken off for a wrong answer. A student's
// attempt ("exam_attempts") holds the options marked (ans_given 1-4, 0 = none) and the times
// (HH:mm:ss); status "1" while sitting, "2" once ended. Marks are always computed from the marked
// options against the bank's answers, never taken from what the app sends.
// Teacher calls the first commit has no page for (OECreateEditExamPage is missing): POST
// /Onlineexam/createexam (RequestParameter.CreateNewExam) and /Onlineexam/editexam (EditExam);
// the saved papers to pick from are /papergenerator/Paperlist.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void OnlineExams(WebApplication app, Store store) => QuestionBank.OnlineExams(app, store);
    }

    public static partial class QuestionBank
    {
        internal static void OnlineExams(WebApplication app, Store store)
        {
            app.MapGet("/Onlineexam/Examliststudents", (HttpRequest q) => Locked(store, () =>
            {
                var u = Accounts.User(store, Arg(q, "user_id"));
                var rows = Rows(store, "online_exams").Where(e => u != null && S(e["is_publish"]) == "1" && Strs(e["batch_ids"]).Contains(S(u["batch_id"])))
                    .Select(e => StudentRow(store, e, u)).ToArray();
                return rows.Length == 0 ? R(201, "No exam found") : R(200, Arr(rows));
            }));

            app.MapGet("/Onlineexam/Checkalreadystarted", (HttpRequest q) => Locked(store, () =>
                S(Attempt(store, Arg(q, "exam_id"), Arg(q, "user_id"))?["status"]) == "1" ? R(201, "Exam already started") : R(200, "Exam not started")));

            app.MapGet("/Onlineexam/exam", (HttpRequest q) => Locked(store, () =>
            {
                string examId = Arg(q, "exam_id"), userId = Arg(q, "user_id");
                var e = Row(store, "online_exams", examId);
                if (e == null) return R(201, "Exam not found");
                if (!Accounts.SameDevice(store, userId, Arg(q, "device_id"))) return R(202, "");
                var a = Attempt(store, examId, userId);
                if (S(a?["status"]) == "2") return R(202, "Exam already completed");
                if (DateTime.Now < At(e, "start_time")) return R(201, "The exam has not started yet");
                if (DateTime.Now > At(e, "end_time")) return R(201, "The exam time is over");
                if (a == null) store.Table("exam_attempts").Add(a = new JsonObject { ["exam_id"] = examId, ["user_id"] = userId, ["status"] = "1", ["time_taken"] = "00:00:00", ["answers"] = new JsonArray() });
                var p = Row(store, "papers", S(e["paper_id"]));
                var questions = Marks(store, e, a).Select(m =>
                {
                    var x = Row(store, "questions", m.Qid);
                    return (JsonNode)new JsonObject
                    {
                        ["exam_id"] = examId, ["question_id"] = m.Qid, ["subject_id"] = m.Sub, ["subject_name"] = SubjectName(store, m.Sub),
                        ["question"] = S(x["question"]), ["option1"] = S(x["option1"]), ["option2"] = S(x["option2"]), ["option3"] = S(x["option3"]), ["option4"] = S(x["option4"]),
                        ["answer"] = S(x["answer"]), ["description"] = S(x["description"]), ["marks"] = S(p["question_mark"]),
                        ["ans_given"] = m.Given, ["is_correct"] = m.Right ? 1 : 0, ["getmarks"] = m.Right ? (int)m.Max : 0, ["is_attampted"] = m.Given > 0 ? 1 : 0, ["is_skip"] = 0, ["is_bookmarked"] = 0,
                        ["is_reported"] = Rows(store, "exam_error_reports").Any(r => S(r["exam_id"]) == examId && S(r["user_id"]) == userId && S(r["question_id"]) == m.Qid) ? 1 : 0,
                        ["time_taken"] = m.Secs
                    };
                });
                return R(200, new JsonObject
                {
                    ["exam_date"] = S(e["exam_date"]), ["start_time"] = S(e["start_time"]), ["current_time"] = DateTime.Now.ToString("HH:mm:ss"), ["end_time"] = S(e["end_time"]),
                    ["total_marks"] = S(p["total_marks"]), ["subject_name"] = string.Join(", ", Strs(p["subject_ids"]).Select(x => SubjectName(store, x))),
                    ["time_taken"] = S(a["time_taken"]), ["questions"] = Arr(questions)
                });
            }));

            app.MapPost("/Onlineexam/nextquestion", async (HttpRequest q) => { var b = await Routes.Body(q); return Sitting(store, b, a =>
            {
                var answers = a["answers"].AsArray();
                var ans = Answer(a, S(b["question_id"]));
                if (ans == null) answers.Add(ans = new JsonObject { ["question_id"] = S(b["question_id"]) });
                ans["ans_given"] = S(b["ans_given"]);
                ans["time_per_ques"] = S(b["time_per_ques"]);
                return R(200, "Answer saved");
            }); });

            app.MapPost("/Onlineexam/updatetime", async (HttpRequest q) => { var b = await Routes.Body(q); return Sitting(store, b, a =>
            {
                a["time_taken"] = S(b["time_taken"]);
                return R(200, "Time updated");
            }); });

            app.MapPost("/Onlineexam/Endexam", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                string examId = S(b["exam_id"]), userId = S(b["user_id"]);
                return Locked(store, () =>
                {
                    if (!Accounts.SameDevice(store, userId, S(b["device_id"]))) return R(202, "");
                    var a = Attempt(store, examId, userId);
                    if (a == null) store.Table("exam_attempts").Add(a = new JsonObject { ["exam_id"] = examId, ["user_id"] = userId, ["answers"] = new JsonArray() });
                    if (S(a["status"]) != "2") { a["status"] = "2"; a["time_taken"] = S(b["time_taken"]); }
                    return R(200, "Exam submitted");
                });
            });

            app.MapPost("/Onlineexam/reporterror", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    store.Table("exam_error_reports").Add(new JsonObject { ["exam_id"] = S(b["exam_id"]), ["user_id"] = S(b["user_id"]), ["question_id"] = S(b["question_id"]), ["report_id"] = S(b["report_id"]) });
                    return R(200, "Thank you, the error in this question has been reported.");
                });
            });

            // Reports reads result.exam/subjects/rank, OEResultPage result.get_marks/time_taken: one reply serves both.
            app.MapGet("/Onlineexam/examresult", (HttpRequest q) => Locked(store, () =>
            {
                string examId = Arg(q, "exam_id");
                var e = Row(store, "online_exams", examId);
                var a = Attempt(store, examId, Arg(q, "user_id"));
                if (e == null || S(a?["status"]) != "2") return R(201, "Student was absent in exam");
                var marks = Marks(store, e, a);
                var exam = Summary(marks);
                exam["examDate"] = S(e["exam_date"]); exam["exam_duration"] = S(e["exam_duration"]); exam["time_taken"] = S(a["time_taken"]); exam["solution_flag"] = true;
                var ended = Rows(store, "exam_attempts").Where(x => S(x["exam_id"]) == examId && S(x["status"]) == "2").ToList();
                double got = marks.Sum(m => m.Got);
                return R(200, new JsonObject
                {
                    ["student_count"] = ended.Count.ToString(), ["rank"] = (1 + ended.Count(x => Marks(store, e, x).Sum(m => m.Got) > got)).ToString(),
                    ["exam"] = exam, ["get_marks"] = exam["get_marks"].ToString(), ["time_taken"] = S(a["time_taken"]),
                    ["subjects"] = Arr(marks.GroupBy(m => m.Sub).Select(g =>
                    {
                        var o = Summary(g.ToList()); o["pm_subject"] = g.Key; o["subjectName"] = SubjectName(store, g.Key);
                        return (JsonNode)o;
                    }))
                });
            }));

            app.MapGet("/Onlineexam/examreview", (HttpRequest q) => Locked(store, () =>
            {
                var e = Row(store, "online_exams", Arg(q, "exam_id"));
                var a = Attempt(store, Arg(q, "exam_id"), Arg(q, "user_id"));
                if (e == null || S(a?["status"]) != "2") return R(201, "Student was absent in exam");
                var marks = Marks(store, e, a).Where(m => m.Sub == Arg(q, "subject_id")).ToList();
                var sum = Summary(marks);
                return R(200, Arr(marks.Select(m =>
                {
                    var x = Row(store, "questions", m.Qid);
                    return (JsonNode)new JsonObject
                    {
                        ["question"] = S(x["question"]), ["answer"] = S(x["option" + S(x["answer"])]), ["ans_given"] = m.Given == 0 ? "" : S(x["option" + m.Given]),
                        ["description"] = S(x["description"]), ["status"] = m.Given == 0 ? 2 : m.Right ? 1 : 0, ["marks"] = m.Got
                    };
                })), new JsonObject { ["percentage"] = sum["percentage"].ToString(), ["get_marks"] = sum["get_marks"].ToString() });
            }));

            app.MapGet("/Onlineexam/batchwiseresult", (HttpRequest q) => Locked(store, () =>
            {
                var e = Row(store, "online_exams", Arg(q, "exam_id"));
                var students = Rows(store, "users").Where(u => S(u["userType"]) == "student" && S(u["batch_id"]) == Arg(q, "batch_id")).ToList();
                if (e == null || students.Count == 0) return R(201, "No student found");
                var got = students.ToDictionary(u => S(u["id"]), u =>
                {
                    var a = Attempt(store, S(e["id"]), S(u["id"]));
                    return S(a?["status"]) == "2" ? Marks(store, e, a).Sum(m => m.Got) : (double?)null;
                });
                double total = Num(Row(store, "papers", S(e["paper_id"]))?["total_marks"]);
                var rows = students.Select(u =>
                {
                    var g = got[S(u["id"])]; double pc = g == null || total == 0 ? 0 : g.Value * 100 / total;
                    var name = S(u["name"]).Split(' ', 2);
                    return (JsonNode)new JsonObject
                    {
                        ["user_id"] = S(u["id"]), ["first_name"] = name[0], ["last_name"] = name.Length > 1 ? name[1] : "", ["profile_photo"] = S(u["url"]),
                        ["obtMarks"] = g == null ? "" : F(g.Value), ["totalMarks"] = F(total), ["percent"] = Math.Round(pc, 2), ["absent"] = g == null ? 1 : 0,
                        ["rank"] = g == null ? 0 : 1 + got.Values.Count(o => o > g), ["result"] = g != null && pc >= 35 ? 1 : 0
                    };
                }).ToArray();
                return R(200, Arr(rows), new JsonObject { ["total_attendents"] = got.Values.Count(g => g != null).ToString() });
            }));

            app.MapGet("/Onlineexam/SubjectwisePerformance", (HttpRequest q) => Locked(store, () =>
                Performance(store, Rows(store, "exam_attempts").Where(a => S(a["user_id"]) == Arg(q, "user_id")))));

            app.MapGet("/Onlineexam/StandardwiseAllusersPerformance", (HttpRequest q) => Locked(store, () =>
                Performance(store, Rows(store, "exam_attempts").Where(a => S(Row(store, "online_exams", S(a["exam_id"]))?["course_id"]) == Arg(q, "standard_id")))));

            // A row's totalMarks is the paper's: OEResultPage, opened from it, shows it beside the whole exam's marks.
            app.MapGet("/Onlineexam/ExamwiseSubjectwisePerformance", (HttpRequest q) => Locked(store, () =>
            {
                string sub = Arg(q, "subject_id");
                var u = Accounts.User(store, Arg(q, "user_id"));
                var rows = Ended(store, Rows(store, "exam_attempts").Where(a => S(a["user_id"]) == Arg(q, "user_id"))).Select(x =>
                {
                    var marks = Marks(store, x.e, x.a).Where(m => m.Sub == sub).ToList();
                    if (marks.Count == 0) return null;
                    var sum = Summary(marks);
                    return (JsonNode)new JsonObject
                    {
                        ["id"] = S(x.e["id"]), ["course"] = S(Row(store, "courses", S(x.e["course_id"]), "course_id")?["course_name"]), ["batch"] = S(Row(store, "batches", S(u?["batch_id"]), "batch_id")?["batch_name"]),
                        ["subject"] = SubjectName(store, sub), ["totalMarks"] = S(Row(store, "papers", S(x.e["paper_id"]))?["total_marks"]), ["examDate"] = S(x.e["exam_date"]), ["startTime"] = S(x.e["start_time"]),
                        ["endTime"] = S(x.e["end_time"]), ["get_marks"] = sum["get_marks"].ToString(), ["percentage"] = Num(sum["percentage"])
                    };
                }).Where(r => r != null).ToArray();
                return rows.Length == 0 ? R(201, "No exam found") : R(200, Arr(rows));
            }));

            app.MapGet("/Onlineexam/examlist", (HttpRequest q) => Locked(store, () =>
            {
                var rows = Rows(store, "online_exams")
                    .Where(e => S(e["course_id"]) == Arg(q, "course_id") && Strs(Row(store, "papers", S(e["paper_id"]))?["subject_ids"]).Contains(Arg(q, "subject_id")))
                    .OrderByDescending(e => At(e, "start_time"))
                    .SelectMany(e => Strs(e["batch_ids"]).Select(b => { var r = ExamRow(store, e, b); r["flag"] = TeacherFlag(e); return (JsonNode)r; })).ToArray();
                return rows.Length == 0 ? R(201, "No exam found") : R(200, Arr(rows));
            }));

            app.MapGet("/Onlineexam/cancelexam", (HttpRequest q) => Locked(store, () =>
            {
                var e = Row(store, "online_exams", Arg(q, "exam_id"));
                if (e == null || TeacherFlag(e) != "Published") return R(201, "Only a published exam that has not started can be cancelled.");
                var batches = e["batch_ids"].AsArray();
                var b = batches.FirstOrDefault(x => S(x) == Arg(q, "batch_id"));
                if (b == null) return R(201, "The exam is not set for this batch.");
                batches.Remove(b);
                return R(200, "Exam cancelled");
            }));

            app.MapPost("/Onlineexam/createexam", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    var p = Row(store, "papers", S(b["paper_id"]));
                    var batches = Strs(b["batches"]).ToList();
                    if (p == null || S(p["course_id"]) != S(b["course_id"]) || batches.Count == 0) return R(201, "Choose a saved paper of this course and at least one batch.");
                    var e = new JsonObject { ["id"] = NextId(store, "online_exams"), ["course_id"] = S(b["course_id"]), ["batch_ids"] = Arr(batches.Select(x => (JsonNode)x)), ["paper_id"] = S(b["paper_id"]) };
                    SetExam(e, b);
                    store.Table("online_exams").Add(e);
                    return R(200, "Exam created successfully", new JsonObject { ["exam_id"] = S(e["id"]) });
                });
            });

            app.MapPost("/Onlineexam/editexam", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    var e = Row(store, "online_exams", S(b["id"]));
                    if (e == null || TeacherFlag(e) is "Currently Ongoing" or "completed") return R(201, "An exam that has started can no longer be edited.");
                    SetExam(e, b);
                    return R(200, "Exam updated successfully");
                });
            });
        }

        static void SetExam(JsonObject e, JsonObject b)
        {
            foreach (var k in new[] { "exam_date", "start_time", "end_time", "is_publish", "exam_duration", "negative_marks" }) e[k] = S(b[k]);
        }

        /// <summary>One question of an attempt: the option marked (0 none), whether it is right, the marks it
        /// earns (negative marking applied), the question's full marks and the seconds spent on it.</summary>
        public record Mark(string Qid, string Sub, int Given, bool Right, double Got, double Max, int Secs);

        /// <summary>The paper's questions for this attempt (a may be null), marked against the bank's answers.</summary>
        public static List<Mark> Marks(Store s, JsonObject e, JsonObject a)
        {
            var p = Row(s, "papers", S(e["paper_id"]));
            double m = Num(p?["question_mark"]), neg = Num(e["negative_marks"]);
            return Strs(p?["question_ids"]).Select(id => Row(s, "questions", id)).Where(x => x != null).Select(x =>
            {
                var ans = Answer(a, S(x["id"]));
                int.TryParse(S(ans?["ans_given"]), out int g);
                bool right = g != 0 && S(x["answer"]) == g.ToString();
                return new Mark(S(x["id"]), SubjectOf(s, x), g, right, g == 0 ? 0 : right ? m : 0 - m * neg, m, Secs(S(ans?["time_per_ques"])));
            }).ToList();
        }

        /// <summary>Counts, marks (positive, negative, obtained), accuracy over the attempted questions, average
        /// seconds per attempted question and percentage of the full marks, as the Reports page reads them.</summary>
        public static JsonObject Summary(List<Mark> ms)
        {
            int c = ms.Count(x => x.Right), w = ms.Count(x => x.Given != 0 && !x.Right), secs = ms.Sum(x => x.Secs);
            double pos = ms.Where(x => x.Right).Sum(x => x.Got), neg = ms.Sum(x => x.Got < 0 ? -x.Got : 0), tot = ms.Sum(x => x.Max);
            return new JsonObject
            {
                ["correct_count"] = c.ToString(), ["incorrect_count"] = w.ToString(), ["unattempetd"] = (ms.Count - c - w).ToString(),
                ["totalMarks"] = F(tot), ["get_marks"] = F(pos - neg), ["positive_marks"] = F(pos), ["negativeMarks"] = F(neg),
                ["accuracy"] = F(c + w == 0 ? 0 : c * 100.0 / (c + w)), ["avg_time_ques_sec"] = F(c + w == 0 ? 0 : secs / (double)(c + w)),
                ["percentage"] = F(tot == 0 ? 0 : (pos - neg) * 100 / tot), ["time_taken"] = Hms(secs)
            };
        }

        /// <summary>Percentage per subject over the ended attempts given.</summary>
        static IResult Performance(Store s, IEnumerable<JsonObject> attempts)
        {
            var rows = Ended(s, attempts).SelectMany(x => Marks(s, x.e, x.a)).GroupBy(m => m.Sub).Select(g => (JsonNode)new JsonObject
            {
                ["subject_id"] = g.Key, ["subject"] = SubjectName(s, g.Key), ["percentage"] = Math.Round(g.Sum(m => m.Got) * 100 / Math.Max(g.Sum(m => m.Max), 1), 2)
            }).ToArray();
            return rows.Length == 0 ? R(201, "No exam found") : R(200, Arr(rows));
        }

        static IEnumerable<(JsonObject e, JsonObject a)> Ended(Store s, IEnumerable<JsonObject> attempts) =>
            attempts.Where(a => S(a["status"]) == "2").Select(a => (e: Row(s, "online_exams", S(a["exam_id"])), a)).Where(x => x.e != null);

        /// <summary>The nextquestion/updatetime guard: the login's device, an attempt under way.</summary>
        static IResult Sitting(Store s, JsonObject b, Func<JsonObject, IResult> f) => Locked(s, () =>
        {
            if (!Accounts.SameDevice(s, S(b["user_id"]), S(b["device_id"]))) return R(202, "");
            var a = Attempt(s, S(b["exam_id"]), S(b["user_id"]));
            return a == null ? R(201, "Exam not started") : S(a["status"]) == "2" ? R(202, "Exam already completed") : f(a);
        });

        static JsonObject Attempt(Store s, string examId, string userId) =>
            Rows(s, "exam_attempts").FirstOrDefault(a => S(a["exam_id"]) == examId && S(a["user_id"]) == userId);

        static JsonObject Answer(JsonObject a, string qid) =>
            (a?["answers"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(x => S(x["question_id"]) == qid);

        static DateTime At(JsonObject e, string time) =>
            DateTime.TryParse(S(e["exam_date"]) + " " + S(e[time]), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

        static string TeacherFlag(JsonObject e) =>
            S(e["is_publish"]) != "1" ? "Drafted" : DateTime.Now < At(e, "start_time") ? "Published" : DateTime.Now <= At(e, "end_time") ? "Currently Ongoing" : "completed";

        /// <summary>An exam as the exam lists show it, for one of its batches.</summary>
        static JsonObject ExamRow(Store s, JsonObject e, string batchId)
        {
            var p = Row(s, "papers", S(e["paper_id"]));
            var course = S(Row(s, "courses", S(e["course_id"]), "course_id")?["course_name"]);
            var subs = Strs(p?["subject_ids"]).ToList();
            return new JsonObject
            {
                ["id"] = S(e["id"]), ["course"] = course, ["course_id"] = S(e["course_id"]), ["batch"] = S(Row(s, "batches", batchId, "batch_id")?["batch_name"]), ["batch_id"] = batchId,
                ["subject"] = string.Join(", ", subs.Select(x => SubjectName(s, x))), ["subject_id"] = string.Join(",", subs), ["paper_id"] = S(e["paper_id"]), ["paper_name"] = S(p?["title"]),
                ["paper_course"] = course, ["paper_subject"] = Arr(subs.Select(x => (JsonNode)SubjectName(s, x))), ["totalMarks"] = S(p?["total_marks"]), ["questionCount"] = S(p?["total_question"]),
                ["examDate"] = S(e["exam_date"]), ["exam_end_date"] = S(e["exam_date"]), ["startTime"] = S(e["start_time"]), ["endTime"] = S(e["end_time"]),
                ["exam_duration"] = S(e["exam_duration"]), ["negative_marks"] = S(e["negative_marks"])
            };
        }

        /// <summary>status "1": done (ended by the student or past its end); flag "1": can be started now.</summary>
        static JsonNode StudentRow(Store s, JsonObject e, JsonObject u)
        {
            var r = ExamRow(s, e, S(u["batch_id"]));
            bool done = S(Attempt(s, S(e["id"]), S(u["id"]))?["status"]) == "2" || DateTime.Now > At(e, "end_time");
            r["status"] = done ? "1" : "0";
            r["flag"] = !done && DateTime.Now >= At(e, "start_time") ? "1" : "0";
            var chapters = Strs(Row(s, "papers", S(e["paper_id"]))?["question_ids"]).Select(id => S(Topic(s, S(Row(s, "questions", id)?["topic_id"]))?["chapter_id"])).Distinct();
            r["syllabus"] = Arr(chapters.Select(id => Row(s, "chapters", id)).Where(c => c != null).Select(c => (JsonNode)new JsonObject
            {
                ["subject_name"] = SubjectName(s, S(c["subject_id"])), ["chapter_name"] = S(c["chapter_name"]), ["language"] = S(c["language"])
            }));
            return r;
        }

        // Helpers shared by the four areas of this class.
        static string S(JsonNode n) => Accounts.S(n);
        static string Arg(HttpRequest q, string key) => q.Query[key].ToString();
        static IEnumerable<JsonObject> Rows(Store s, string table) => s.Table(table).OfType<JsonObject>();
        static JsonObject Row(Store s, string table, string id, string key = "id") => Rows(s, table).FirstOrDefault(r => S(r[key]) == id);
        static IEnumerable<string> Strs(JsonNode a) => (a as JsonArray ?? new JsonArray()).Select(S);
        static JsonArray Arr(IEnumerable<JsonNode> items) => new JsonArray(items.ToArray());
        static double Num(JsonNode n) => double.TryParse(S(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        static string F(double d) => Math.Round(d, 2).ToString(CultureInfo.InvariantCulture);
        static string Hms(int secs) => $"{secs / 3600:00}:{secs / 60 % 60:00}:{secs % 60:00}";
        static int Secs(string hms) => hms.Split(':').Aggregate(0, (t, p) => t * 60 + (int.TryParse(p, out var v) ? v : 0));
        static string NextId(Store s, string table) => (Rows(s, table).Select(r => int.TryParse(S(r["id"]), out var i) ? i : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        static IResult Locked(Store s, Func<IResult> f) { lock (s.Lock) return f(); }

        /// <summary>The reply the pages of these areas read: {"code":..,"result":..} and any further top-level fields.</summary>
        static IResult R(int code, JsonNode result, JsonObject more = null)
        {
            var o = more ?? new JsonObject();
            o["code"] = code;
            o["result"] = result;
            return Results.Content(o.ToJsonString(), "application/json");
        }
    }
}
