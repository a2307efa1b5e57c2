// Stand-in for the school server (see Program.cs): the PaperGenerator endpoints (handlers in class
// QuestionBank, see OnlineExams.cs). /papergenerator/Getcourses is in Account.cs.
// The question bank: "chapters" (of a subject), "topics" (of a chapter, with the guide text the
// Guides area serves) and "questions" (of a topic: option1-4, answer = the right option's number,
// level 1 hard / 2 medium / 3 easy, type "O-n" = option question worth n marks). Saved papers are
// "papers"; an online exam is made from one.
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void PaperGenerator(WebApplication app, Store store) => QuestionBank.PaperGenerator(app, store);
    }

    public static partial class QuestionBank
    {
        internal static void PaperGenerator(WebApplication app, Store store)
        {
            app.MapGet("/papergenerator/Getsubjects", (HttpRequest q) => Locked(store, () => Subjects(store, Arg(q, "course_id"))));

            // Shared with the study guides.
            app.MapGet("/papergenerator/getchapters", (HttpRequest q) => Locked(store, () =>
            {
                var rows = Rows(store, "chapters").Where(c => S(c["subject_id"]) == Arg(q, "subject_id")).OrderBy(c => Num(c["orderNo"]))
                    .Select(c => (JsonNode)new JsonObject { ["id"] = S(c["id"]), ["chapter_name"] = S(c["chapter_name"]), ["language"] = S(c["language"]) }).ToArray();
                return rows.Length == 0 ? R(201, "No chapter found") : R(200, Arr(rows));
            }));

            app.MapGet("/papergenerator/gettopics", (HttpRequest q) => Locked(store, () => Topics(store, Arg(q, "chapter_id"))));

            // SelectQuestionPage's list of one topic's questions.
            app.MapGet("/papergenerator/getquestions", (HttpRequest q) => Locked(store, () =>
            {
                var rows = Rows(store, "questions").Where(x => S(x["topic_id"]) == Arg(q, "topic_id")).Select(x => (JsonNode)PaperQuestion(store, x)).ToArray();
                return rows.Length == 0 ? R(201, "No question found") : R(200, Arr(rows));
            }));

            // GeneratePaper: number_of_que questions per subject, at random from its chosen topics and the level (0 = any).
            app.MapPost("/papergenerator/getquestions", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    var result = new JsonArray();
                    int total = 0;
                    foreach (var sub in (b["subject_arr"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        var topics = Strs(sub["topic_ids"]).ToList();
                        int.TryParse(S(sub["number_of_que"]), out int n);
                        var pool = Rows(store, "questions").Where(x => SubjectOf(store, x) == S(sub["sub_id"]) && (topics.Count == 0 || topics.Contains(S(x["topic_id"]))) && Level(x, S(b["question_level"]))).ToList();
                        if (pool.Count < n)
                            return R(201, $"The question bank holds only {pool.Count} questions of {SubjectName(store, S(sub["sub_id"]))} for the chosen topics and level.");
                        result.Add(new JsonObject { ["subject_id"] = S(sub["sub_id"]), ["data"] = Arr(pool.OrderBy(_ => Random.Shared.Next()).Take(n).Select(x => (JsonNode)PaperQuestion(store, x))) });
                        total += n;
                    }
                    return total == 0 ? R(201, "No question found") : R(200, result, new JsonObject { ["total_questions"] = total });
                });
            });

            // One question of the topic that the paper does not hold yet.
            app.MapPost("/papergenerator/refreshquestion", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    var ignore = Strs(b["ignore_ques"]).ToHashSet();
                    var pick = Rows(store, "questions").Where(x => S(x["topic_id"]) == S(b["topic_id"]) && !ignore.Contains(S(x["id"])) && Level(x, S(b["level"])))
                        .OrderBy(_ => Random.Shared.Next()).FirstOrDefault();
                    return pick == null ? R(201, "No other question of this topic is left in the question bank.") : R(200, Arr(new JsonNode[] { PaperQuestion(store, pick) }));
                });
            });

            app.MapPost("/papergenerator/Savepaper", async (HttpRequest q) =>
            {
                var b = await Routes.Body(q);
                return Locked(store, () =>
                {
                    var ids = Strs(b["question_list"]).ToList();
                    if (S(b["title"]).Trim() == "" || ids.Count == 0) return R(201, "A paper needs a title and questions.");
                    store.Table("papers").Add(new JsonObject
                    {
                        ["id"] = NextId(store, "papers"), ["title"] = S(b["title"]), ["course_id"] = S(b["course_id"]),
                        ["subject_ids"] = Arr(Strs(b["subject_id"]).Select(x => (JsonNode)x)), ["question_ids"] = Arr(ids.Select(x => (JsonNode)x)),
                        ["question_mark"] = S(b["question_mark"]), ["total_marks"] = S(b["total_marks"]), ["total_question"] = S(b["total_question"]),
                        ["created_date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                    });
                    return R(200, "Paper saved successfully");
                });
            });

            app.MapGet("/papergenerator/Paperlist", (HttpRequest q) => Locked(store, () =>
            {
                var rows = Rows(store, "papers").Where(p => S(p["course_id"]) == Arg(q, "course_id") && Strs(p["subject_ids"]).Contains(Arg(q, "subject_id")))
                    .OrderByDescending(p => S(p["created_date"])).Select(p => (JsonNode)new JsonObject
                    {
                        ["id"] = S(p["id"]), ["title"] = S(p["title"]), ["course"] = S(Row(store, "courses", S(p["course_id"]), "course_id")?["course_name"]),
                        ["subject"] = Arr(Strs(p["subject_ids"]).Select(x => (JsonNode)SubjectName(store, x))), ["created_date"] = S(p["created_date"]),
                        ["totalMarks"] = S(p["total_marks"]), ["questionCount"] = S(p["total_question"])
                    }).ToArray();
                return rows.Length == 0 ? R(201, "No paper found") : R(200, Arr(rows));
            }));
        }

        static IResult Subjects(Store s, string courseId)
        {
            var rows = Rows(s, "subjects").Where(x => S(x["course_id"]) == courseId)
                .Select(x => (JsonNode)new JsonObject { ["id"] = S(x["subject_id"]), ["name"] = S(x["subject_name"]) }).ToArray();
            return rows.Length == 0 ? R(201, "No subject found") : R(200, Arr(rows));
        }

        static IResult Topics(Store s, string chapterId)
        {
            var rows = Rows(s, "topics").Where(t => S(t["chapter_id"]) == chapterId)
                .Select(t => (JsonNode)new JsonObject { ["id"] = S(t["id"]), ["topic"] = S(t["topic"]), ["language"] = S(t["language"]) }).ToArray();
            return rows.Length == 0 ? R(201, "No topic found") : R(200, Arr(rows));
        }

        static bool Level(JsonObject x, string level) => level is "" or "0" || S(x["level"]) == level;

        /// <summary>A question as the paper generator shows it; count is how many saved papers hold it.</summary>
        static JsonObject PaperQuestion(Store s, JsonObject x)
        {
            var t = Topic(s, S(x["topic_id"]));
            return new JsonObject
            {
                ["id"] = S(x["id"]), ["question"] = S(x["question"]), ["option1"] = S(x["option1"]), ["option2"] = S(x["option2"]), ["option3"] = S(x["option3"]), ["option4"] = S(x["option4"]),
                ["language"] = S(t?["language"]), ["question_type"] = S(x["type"]), ["chapter_id"] = S(t?["chapter_id"]), ["topic_id"] = S(x["topic_id"]),
                ["count"] = Rows(s, "papers").Count(p => Strs(p["question_ids"]).Contains(S(x["id"]))).ToString()
            };
        }

        static JsonObject Topic(Store s, string id) => Row(s, "topics", id);
        static string SubjectOf(Store s, JsonObject question) => S(Row(s, "chapters", S(Topic(s, S(question["topic_id"]))?["chapter_id"]))?["subject_id"]);
        static string SubjectName(Store s, string id) => S(Row(s, "subjects", id, "subject_id")?["subject_name"]);
    }
}
