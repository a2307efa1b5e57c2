// Stand-in for the school server (see Program.cs): the Website endpoints (the guest "about school"
// pages). Store keys: website_pages (page name -> HTML), website_contact, faculties, keypersons,
// gallery (image names, served as blank placeholders), news, events, inquiries (what the form posts).
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Website(WebApplication app, Store store)
        {
            foreach (var page in new[] { "aboutschool", "visionmission", "admission", "academic", "feesstructure", "results", "Recruitment" })
                app.MapPost("/website/" + page, () =>
                {
                    lock (store.Lock)
                    {
                        var html = School.S(store.Data["website_pages"]?[page]);
                        return html == "" ? Reply(201, "No data found") : Reply(200, "", new JsonArray(new JsonObject { ["id"] = "1", ["desc"] = html }));
                    }
                });

            app.MapPost("/website/faculties", () => School.People(store, "faculties"));
            app.MapPost("/website/keyperson", () => School.People(store, "keypersons"));

            app.MapPost("/website/gallery", (HttpRequest req) =>
            {
                lock (store.Lock)
                    return Reply(200, "", new JsonArray(School.Rows(store, "gallery")
                        .Select(g => (JsonNode)new JsonObject { ["name"] = School.Url(req, "/uploads/gallery/" + School.S(g["name"])) }).ToArray()));
            });
            app.MapGet("/uploads/gallery/{name}", (string name) =>
            {
                lock (store.Lock)
                    return School.Row(store, "gallery", "name", name) == null ? Results.NotFound() : Results.File(School.BlankPng, "image/png");
            });

            app.MapPost("/website/contactus", () =>
            {
                lock (store.Lock)
                    return store.Data["website_contact"] is JsonObject c ? Reply(200, "", c.DeepClone()) : Reply(201, "No data found");
            });

            app.MapPost("/website/inquiry", async (HttpRequest req) =>
            {
                var f = await Body(req);
                f["received"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                lock (store.Lock) store.Table("inquiries").Add(f);
                Console.WriteLine("Admission inquiry received: " + f.ToJsonString());
                return Reply(200, "", "Thank you, your inquiry has been received. The school will contact you soon.");
            });

            app.MapPost("/website/newsevents", () =>
            {
                lock (store.Lock)
                    return Reply(200, "", new JsonArray(School.Rows(store, "news").OrderByDescending(n => School.S(n["date"])).Select(n => (JsonNode)new JsonObject
                    {
                        ["message"] = School.S(n["message"]), ["description"] = School.S(n["description"]), ["date"] = School.Fmt(School.S(n["date"]), "dd MMM, yyyy")
                    }).ToArray()));
            });

            // Events grouped by their type, each date written as the page parses it: "05th Mar, 2024".
            app.MapGet("/events/events", () =>
            {
                lock (store.Lock)
                {
                    var groups = School.Rows(store, "events").GroupBy(e => School.S(e["type"])).Select((g, i) => (JsonNode)new JsonObject
                    {
                        ["id"] = (i + 1).ToString(), ["name"] = g.Key,
                        ["events"] = new JsonArray(g.OrderBy(e => School.S(e["start_date"])).Select(e => (JsonNode)new JsonObject
                        {
                            ["title"] = School.S(e["title"]), ["desc"] = School.S(e["desc"]),
                            ["start_date"] = School.EventDay(School.S(e["start_date"])), ["end_date"] = School.EventDay(School.S(e["end_date"])),
                            ["start_time"] = School.S(e["start_time"]), ["end_time"] = School.S(e["end_time"])
                        }).ToArray())
                    }).ToArray();
                    return groups.Length == 0 ? Reply(201, "No events found") : School.Json(new JsonObject { ["code"] = 200, ["event_data"] = new JsonArray(groups) });
                }
            });
        }
    }

    public static partial class School
    {
        public static IResult People(Store store, string table)
        {
            lock (store.Lock)
                return Routes.Reply(200, "", new JsonArray(Rows(store, table).Select(p => p.DeepClone()).ToArray()));
        }

        public static string EventDay(string day)
        {
            int d = Day(day).Day;
            var suffix = d % 100 is 11 or 12 or 13 ? "th" : (d % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" };
            return Fmt(day, "dd") + suffix + Fmt(day, " MMM, yyyy");
        }
    }
}
