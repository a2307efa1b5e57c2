// Stand-in for the school's REST server that the app calls (the real one can't be had here):
// an ASP.NET Core minimal API over an in-memory store seeded from seed.json.
// Run: dotnet run --project stubs/Server [--urls http://127.0.0.1:5080]
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static class ServerHost
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.ClearProviders();
            var app = builder.Build();
            // The app appends "&k=v" to a path with no "?": route on the path before the first "&", the rest is the query.
            app.Use((ctx, next) =>
            {
                var p = ctx.Request.Path.Value; int i = p.IndexOf('&');
                if (i > 0) { ctx.Request.Path = p[..i]; ctx.Request.QueryString = new QueryString("?" + p[(i + 1)..] + ctx.Request.QueryString.Value.Replace('?', '&')); }
                return next();
            });
            app.UseRouting();
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            Routes.Account(app, store);
            Routes.Home(app, store);
            Routes.Website(app, store);
            Routes.Student(app, store);
            Routes.Teacher(app, store);
            Routes.Exams(app, store);
            Routes.OnlineExams(app, store);
            Routes.PracticeExams(app, store);
            Routes.PaperGenerator(app, store);
            Routes.Guides(app, store);
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }

    /// <summary>The server's data: seed.json loaded into one mutable JSON tree, changed by the POSTs.</summary>
    public class Store
    {
        public JsonObject Data;
        public readonly object Lock = new object();

        public static Store Load(string path) => new Store { Data = JsonNode.Parse(File.ReadAllText(path)).AsObject() };

        public JsonArray Table(string name) => Data[name] as JsonArray ?? (JsonArray)(Data[name] = new JsonArray());
    }

    public static partial class Routes
    {
        /// <summary>The reply shape the app's CallWebService reads: {"code":..,"message":..,"data":..}.</summary>
        public static IResult Reply(int code, string message, JsonNode data = null) =>
            Results.Content(new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data }.ToJsonString(), "application/json");

        /// <summary>The posted fields, from a form or from a JSON body.</summary>
        public static async Task<JsonObject> Body(HttpRequest request)
        {
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                var o = new JsonObject();
                foreach (var kv in form) o[kv.Key] = kv.Value.ToString();
                return o;
            }
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text) as JsonObject ?? new JsonObject();
        }
    }
}
