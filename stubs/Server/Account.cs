// Stand-in for the school server (see Program.cs): the Account endpoints (login, logout, sign-up,
// OTPs, passwords) and the seed's date convention.
// Seeded logins (username / password): teacher / teacher123 (teacher), student / student123
// (batch 10-A), student2 / student234 (batch 9-A), trial / trial123 (student on a running trial,
// ends 10 days after the server starts), expired / expired123 (student whose trial ended 5 days
// before the server started).
// Seed dates: a string "@day+N" / "@day-N" ("@day+N|format" for another .NET date format than
// yyyy-MM-dd) anywhere in seed.json becomes that date counted from the server's start, at load.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Account(WebApplication app, Store store)
        {
            ResolveDays(store.Data);
        }

        /// <summary>Turns every "@day±N[|format]" string under node into a date relative to today.</summary>
        static void ResolveDays(JsonNode node)
        {
            foreach (var (key, index, child) in Children(node))
            {
                if (child is JsonValue v && v.TryGetValue(out string s) && s.StartsWith("@day"))
                {
                    var parts = s.Substring(4).Split('|');
                    var date = DateTime.Today.AddDays(int.Parse(parts[0], CultureInfo.InvariantCulture))
                        .ToString(parts.Length > 1 ? parts[1] : "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    if (node is JsonObject o) o[key] = date; else node.AsArray()[index] = date;
                }
                else if (child != null) ResolveDays(child);
            }
        }

        static List<(string, int, JsonNode)> Children(JsonNode node) => node switch
        {
            JsonObject o => o.Select(kv => (kv.Key, 0, kv.Value)).ToList(),
            JsonArray a => a.Select((c, i) => ((string)null, i, c)).ToList(),
            _ => new List<(string, int, JsonNode)>()
        };
    }
}
