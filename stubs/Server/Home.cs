// Stand-in for the school server (see Program.cs): the Home endpoints: the store's packages, the
// student's documents (seed key "documents", served as text files) and the payment gateway. The
// gateway is billing and can't be had here: its stand-in always ends unpaid (the confirm page, while
// it "contacts the gateway", refreshes after 3 seconds to the failure URL PaymentPage watches for,
// ".../faliure"). Nothing marks a package paid.
using System.Net;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Home(WebApplication app, Store store)
        {
            ((IApplicationBuilder)app).Properties[nameof(Store)] = store;
            app.MapGet("/master/Packagedetails", () => Accounts.Result(200, new JsonArray(store.Table("packages").Select(p => (JsonNode)new JsonObject
            {
                ["code"] = Accounts.S(p["code"]), ["amount"] = Accounts.S(p["amount"]), ["actual_amount"] = Accounts.S(p["actual_amount"]),
                ["description"] = Accounts.S(p["description"]), ["lastdate"] = DateTime.Today.AddDays((int)p["days"]).ToString("yyyy-MM-dd")
            }).ToArray())));
            app.MapMethods("/index.php", new[] { "GET", "POST" }, (HttpRequest req) => Accounts.Gateway(store, req));
            // The student's documents (DownloadsPage): the store's documents of the user's course, grouped by subject.
            app.MapGet("/Studymaterial/Getdocuments", (HttpRequest req) =>
            {
                lock (store.Lock)
                {
                    var course = Accounts.S(Accounts.User(store, req.Query["user_id"].ToString())?["course_id"]);
                    var groups = store.Table("documents").OfType<JsonObject>().Where(d => course != "" && Accounts.S(d["course_id"]) == course)
                        .GroupBy(d => Accounts.S(d["subject_id"])).Select(g => (JsonNode)new JsonObject
                        {
                            ["id"] = g.Key,
                            ["name"] = Accounts.S(store.Table("subjects").OfType<JsonObject>().FirstOrDefault(x => Accounts.S(x["subject_id"]) == g.Key)?["subject_name"]),
                            ["studymateriallist"] = new JsonArray(g.Select(d => (JsonNode)new JsonObject
                            {
                                ["title"] = Accounts.S(d["title"]), ["name"] = Accounts.S(d["name"]),
                                ["url"] = req.Scheme + "://" + req.Host + "/uploads/documents/" + Accounts.S(d["name"])
                            }).ToArray())
                        }).ToArray();
                    return School.Json(new JsonObject { ["code"] = 200, ["study_data"] = new JsonArray(groups) });
                }
            });
            app.MapGet("/uploads/documents/{name}", (string name) =>
            {
                var d = store.Table("documents").OfType<JsonObject>().FirstOrDefault(x => Accounts.S(x["name"]) == name);
                return d == null ? Results.NotFound() : Results.Text(Accounts.S(d["text"]), "text/plain");
            });
        }

        /// <summary>The store a server built by ServerHost.Build serves (for tests).</summary>
        public static Store StoreOf(WebApplication app) => (Store)((IApplicationBuilder)app).Properties[nameof(Store)];
    }

    public static partial class Accounts
    {
        /// <summary>index.php?r=PaymentIntegration/confirmpayment (records an unpaid transaction, then the failure
        /// page), PaymentIntegration/faliure, and paymentIntegration/pgResponse (cancels the last unpaid one).</summary>
        internal static IResult Gateway(Store store, HttpRequest req)
        {
            var r = req.Query["r"].ToString().ToLowerInvariant();
            lock (store.Lock)
            {
                var txns = store.Table("transactions");
                if (r == "paymentintegration/confirmpayment")
                {
                    var p = store.Table("packages").OfType<JsonObject>().FirstOrDefault(x => S(x["code"]) == req.Query["package"].ToString());
                    var u = User(store, req.Query["userid"].ToString());
                    if (p == null || u == null) return Html("Payment", "Unknown user or package.", "faliure");
                    txns.Add(new JsonObject { ["user_id"] = S(u["id"]), ["package"] = S(p["code"]), ["amount"] = S(p["amount"]), ["status"] = "unpaid", ["time"] = DateTime.Now.ToString("s") });
                    return Html("Confirm payment", $"{S(u["name"])}: {S(p["description"])}, Rs. {S(p["amount"])}. Contacting the payment gateway...", "faliure");
                }
                if (r == "paymentintegration/faliure") return Html("Payment failed", "The payment was not completed.", null);
                if (r == "paymentintegration/pgresponse")
                {
                    var t = txns.OfType<JsonObject>().LastOrDefault(x => S(x["status"]) == "unpaid");
                    if (t != null) t["status"] = "cancelled";
                    return Results.Text("{\"status\":\"failure\",\"message\":\"Transaction cancelled.\"}", "application/json");
                }
            }
            return Results.NotFound();
        }

        /// <summary>A plain page; with next, it refreshes after 3 seconds to index.php?r=PaymentIntegration/{next}.</summary>
        static IResult Html(string title, string text, string next) => Results.Content(
            "<html><head><title>" + WebUtility.HtmlEncode(title) + "</title>" +
            (next == null ? "" : "<meta http-equiv=\"refresh\" content=\"3;url=/index.php?r=PaymentIntegration/" + next + "\">") +
            "</head><body><h1>" + WebUtility.HtmlEncode(title) + "</h1><p>" + WebUtility.HtmlEncode(text) + "</p></body></html>", "text/html");
    }
}
