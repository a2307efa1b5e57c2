// Stand-in for the school server (see Program.cs): the Account endpoints (login, logout, sign-up,
// OTPs, passwords) and the seed's date convention. The handlers live in class Accounts so their
// helpers cannot clash with the other areas' members of Routes.
// Seeded logins (username / password): teacher / teacher123 (teacher), student / student123
// (batch id 2, course 2), student2 / student234 (batch id 1, course 1), trial / trial123 (student on a running trial,
// ends 10 days after the server starts), expired / expired123 (student whose trial ended 5 days
// before the server started). Login also takes the user's mobile number as the username.
// Seed dates: a string "@day+N" / "@day-N" ("@day+N|format" for another .NET date format than
// yyyy-MM-dd) anywhere in seed.json becomes that date counted from the server's start, at load.
// OTPs are printed on this server's console (the only way a stand-in reaches the person).
// A user's "stage" is "details" after /user/Registeruser, "credentials" after
// /user/RegisterStudent, and gone once /user/ChangepasswordUsername sets the first username.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Account(WebApplication app, Store store)
        {
            Accounts.ResolveDays(store.Data);
            Accounts.Map(app, store);
        }
    }

    public static partial class Accounts
    {
        internal static void Map(WebApplication app, Store store)
        {
            app.MapPost("/user/login", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = Find(store, "username", S(f["username"])) ?? Find(store, "mobile", S(f["username"]));
                    if (u == null) return Routes.Reply(204, "", "Username does not exist.");
                    if (S(u["password"]) != S(f["password"])) return Routes.Reply(201, "", "Invalid username or password.");
                    if (S(u["stage"]) == "details")
                        return Routes.Reply(202, "", new JsonObject { ["msg"] = "Please complete the student details.", ["user_id"] = S(u["id"]), ["batch_id"] = S(u["batch_id"]), ["batch_name"] = S(School.Batch(store, S(u["batch_id"]))?["batch_name"]) });
                    if (S(u["stage"]) == "credentials")
                        return Routes.Reply(205, "", new JsonObject { ["user_id"] = S(u["id"]), ["batch_id"] = S(u["batch_id"]) });
                    u["device_id"] = S(f["device_id"]);
                    return Routes.Reply(200, "Login successful", LoginData(u, req));
                }
            });

            app.MapPost("/user/Logout", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = User(store, S(f["user_id"]));
                    if (u == null) return Routes.Reply(201, "Logout failed", "User not found.");
                    u["device_id"] = "";
                    store.Table("logouts").Add(new JsonObject { ["user_id"] = S(u["id"]), ["device_id"] = S(f["device_id"]), ["time"] = DateTime.Now.ToString("s") });
                    return Routes.Reply(200, "Logged out successfully", "Logged out successfully");
                }
            });

            // The drawer's user details page: {id} as a form.
            app.MapPost("/user/userdetails", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = User(store, S(f["id"]));
                    if (u == null) return Routes.Reply(201, "", "User not found.");
                    var batch = S(School.Batch(store, S(u["batch_id"]))?["batch_name"]);
                    var course = School.CourseName(store, u);
                    return Routes.Reply(200, "", new JsonObject { ["name"] = S(u["name"]), ["username"] = S(u["username"]), ["mobile"] = S(u["mobile"]),
                        ["batch_name"] = batch == "" ? "" : course + "-" + batch });
                }
            });

            // Sign-up: the mobile number must be new; the OTP issued for it must be verified before Registeruser.
            app.MapGet("/user/Mobileverrificationsendotp", (HttpRequest req) => SendOtp(store, req, "register", false));
            app.MapGet("/user/Resendotp", (HttpRequest req) => SendOtp(store, req, "register", false));
            app.MapGet("/user/Otpverification", (HttpRequest req) => VerifyOtp(store, req, "register", 201));
            app.MapGet("/user/Forgotsendotp", (HttpRequest req) => SendOtp(store, req, "forgot", true));
            app.MapGet("/user/Resendforgototp", (HttpRequest req) => SendOtp(store, req, "forgot", true));
            app.MapGet("/user/Forgototpverification", (HttpRequest req) => VerifyOtp(store, req, "forgot", 400));

            app.MapPost("/user/Registeruser", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                var mobile = S(f["mobile_no"]);
                lock (store.Lock)
                {
                    if (Find(store, "mobile", mobile) != null) return Routes.Reply(201, "", "Mobile number already registered.");
                    var batch = store.Table("batches").OfType<JsonObject>().FirstOrDefault(b => S(b["course_id"]) == S(f["standard"]));
                    if (batch == null) return Routes.Reply(201, "", "Please select a standard.");
                    if (!TakeOtp(store, mobile, "register")) return Routes.Reply(201, "", "Mobile number is not verified.");
                    var reg = store.Data["registration"];
                    var id = (store.Table("users").Select(x => int.Parse(S(x["id"]))).DefaultIfEmpty(0).Max() + 1).ToString();
                    store.Table("users").Add(new JsonObject
                    {
                        ["id"] = id, ["username"] = mobile, ["password"] = S(f["password"]),
                        ["name"] = (S(f["firstname"]) + " " + S(f["lastname"])).Trim(), ["userType"] = "student", ["mobile"] = mobile,
                        ["firstname"] = S(f["firstname"]), ["middlename"] = S(f["middlename"]), ["lastname"] = S(f["lastname"]),
                        ["dob"] = S(f["dob"]), ["gender"] = S(f["gender"]), ["location"] = S(f["location"]),
                        ["latitude"] = S(f["latitude"]), ["longitude"] = S(f["longitude"]),
                        ["course_id"] = S(batch["course_id"]), ["batch_id"] = S(batch["batch_id"]), ["url"] = "", ["firstLogin"] = true,
                        ["expiry_date"] = DateTime.Today.AddDays((int)reg["trial_days"]).ToString("yyyy-MM-dd"), ["package_type"] = "2",
                        ["device_id"] = S(f["device_id"]), ["stage"] = "details", ["module_list"] = reg["module_list"].DeepClone()
                    });
                    return Routes.Reply(202, "", new JsonObject { ["msg"] = "Registered successfully.", ["user_id"] = id, ["batch_id"] = S(batch["batch_id"]), ["batch_name"] = S(batch["batch_name"]) });
                }
            });

            app.MapPost("/user/RegisterStudent", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = User(store, S(f["user_id"]));
                    if (u == null) return Routes.Reply(201, "", "User not found.");
                    foreach (var k in new[] { "firstname", "middlename", "lastname", "dob", "contact1", "contact2", "gender" }) u[k] = S(f[k]);
                    u["name"] = (S(f["firstname"]) + " " + S(f["lastname"])).Trim();
                    if (f["user_img"] is JsonArray imgs && imgs.Count > 0 && S(imgs[0]["file"]) != "")
                    {
                        u["photo"] = S(imgs[0]["file"]);
                        u["url"] = "/uploads/users/" + S(u["id"]) + Path.GetExtension(S(imgs[0]["filename"]));
                    }
                    if (S(u["stage"]) == "details") u["stage"] = "credentials";
                    return Routes.Reply(200, "Student details saved.", new JsonObject { ["id"] = S(u["id"]) });
                }
            });

            app.MapGet("/uploads/users/{file}", (string file) =>
            {
                var u = User(store, Path.GetFileNameWithoutExtension(file));
                return u?["photo"] == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(S(u["photo"])), "image/" + Path.GetExtension(file).TrimStart('.'));
            });

            // Registration's standard list; the paper generator, guides and online exams read the same list.
            app.MapGet("/papergenerator/Getcourses", () => Result(200,
                new JsonArray(store.Table("courses").Select(c => (JsonNode)new JsonObject { ["id"] = S(c["course_id"]), ["name"] = S(c["course_name"]) }).ToArray())));

            app.MapPost("/user/ChangepasswordUsername", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = User(store, S(f["user_id"]));
                    if (u == null) return Routes.Reply(203, "", "User not found.");
                    var other = Find(store, "username", S(f["user_name"])) ?? Find(store, "mobile", S(f["user_name"]));
                    if (other != null && other != u) return Routes.Reply(201, "", new JsonObject { ["username"] = new JsonArray("Username " + S(f["user_name"]) + " has already been taken.") });
                    if (S(f["password"]) != S(f["repeat_password"])) return Routes.Reply(202, "", "Passwords do not match.");
                    u["username"] = S(f["user_name"]);
                    u["password"] = S(f["password"]);
                    u["firstLogin"] = false;
                    u["device_id"] = S(f["device_id"]);
                    u.Remove("stage");
                    return Routes.Reply(200, "Username and password changed.", LoginData(u, req));
                }
            });

            app.MapPost("/user/ForgotPassword", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = Find(store, "mobile", S(f["mobile_no"]));
                    if (u == null || S(f["password"]) != S(f["repeat_password"]) || !TakeOtp(store, S(f["mobile_no"]), "forgot"))
                        return Routes.Reply(201, "", "Password could not be reset.");
                    u["password"] = S(f["password"]);
                    return Routes.Reply(200, "", "Password reset successfully.");
                }
            });

            // Change password from the menu: {user_id, old_password, password, repeat_password} as JSON or form.
            app.MapPost("/user/changePassword", async (HttpRequest req) =>
            {
                var f = await Routes.Body(req);
                lock (store.Lock)
                {
                    var u = User(store, S(f["user_id"]));
                    if (u == null || S(u["password"]) != S(f["old_password"])) return Routes.Reply(201, "", "Old password is incorrect.");
                    if (S(f["password"]) == "" || S(f["password"]) != S(f["repeat_password"])) return Routes.Reply(202, "", "Passwords do not match.");
                    u["password"] = S(f["password"]);
                    return Routes.Reply(200, "", "Password changed successfully.");
                }
            });
        }

        /// <summary>The value as text ("" for none).</summary>
        public static string S(JsonNode n) => School.S(n);

        /// <summary>The user with this id, or null.</summary>
        public static JsonObject User(Store store, string id) => School.User(store, id);

        static JsonObject Find(Store store, string field, string value) => value == "" ? null : School.Row(store, "users", field, value);

        /// <summary>The device check: true when deviceId is the one the user's last login recorded.</summary>
        public static bool SameDevice(Store store, string userId, string deviceId)
        {
            lock (store.Lock) { var u = User(store, userId); return u != null && deviceId != "" && S(u["device_id"]) == deviceId; }
        }

        /// <summary>Expired when the user's expiry_date (yyyy-MM-dd) is before today.</summary>
        public static bool Expired(JsonObject u) =>
            !DateTime.TryParseExact(S(u["expiry_date"]), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) || d < DateTime.Today;

        /// <summary>A reply whose payload is under "result" (the key some pages read instead of "data").</summary>
        public static IResult Result(int code, JsonNode result) =>
            School.Json(new JsonObject { ["code"] = code, ["message"] = "", ["result"] = result });

        /// <summary>What LoginHelper.StoreLoginData and ChangePasswordPage read from "data".</summary>
        static JsonObject LoginData(JsonObject u, HttpRequest req) => new JsonObject
        {
            ["id"] = S(u["id"]), ["username"] = S(u["username"]), ["name"] = S(u["name"]), ["userType"] = S(u["userType"]),
            ["firstLogin"] = (bool?)u["firstLogin"] ?? false,
            ["url"] = S(u["url"]) == "" ? "" : req.Scheme + "://" + req.Host + S(u["url"]),
            ["course_id"] = S(u["course_id"]), ["batch_id"] = S(u["batch_id"]),
            ["expiry_date"] = S(u["expiry_date"]), ["expiry_flag"] = Expired(u) ? "1" : "0", ["package_type"] = S(u["package_type"]),
            ["module_list"] = new JsonObject { ["data"] = u["module_list"]?.DeepClone() ?? new JsonObject() }
        };

        /// <summary>Issues a new 4-digit OTP for the mobile number (sign-up: a new number; forgot: a user's number).</summary>
        static IResult SendOtp(Store store, HttpRequest req, string purpose, bool mustExist)
        {
            var mobile = req.Query["mobile_no"].ToString();
            lock (store.Lock)
            {
                if ((Find(store, "mobile", mobile) != null) != mustExist)
                    return mustExist ? Routes.Reply(400, "Mobile number is not registered.") : Result(201, "Mobile number already exists.");
                var otps = store.Table("otps");
                foreach (var o in otps.OfType<JsonObject>().Where(o => S(o["mobile_no"]) == mobile && S(o["purpose"]) == purpose).ToList()) otps.Remove(o);
                var otp = Random.Shared.Next(1000, 10000).ToString();
                otps.Add(new JsonObject { ["mobile_no"] = mobile, ["purpose"] = purpose, ["otp"] = otp, ["verified"] = false });
                Console.WriteLine($"OTP for {mobile} ({purpose}): {otp}");
                return Result(200, "OTP has been sent to your mobile number.");
            }
        }

        static IResult VerifyOtp(Store store, HttpRequest req, string purpose, int wrongCode)
        {
            lock (store.Lock)
            {
                var o = store.Table("otps").OfType<JsonObject>().FirstOrDefault(o => S(o["mobile_no"]) == req.Query["mobile_no"].ToString() && S(o["purpose"]) == purpose);
                if (o == null || S(o["otp"]) != req.Query["otp"].ToString()) return Routes.Reply(wrongCode, "OTP verification failed.");
                o["verified"] = true;
                return Result(200, "OTP verified.");
            }
        }

        /// <summary>Consumes the verified OTP of this purpose for the mobile number; false when there is none.</summary>
        static bool TakeOtp(Store store, string mobile, string purpose)
        {
            var o = store.Table("otps").OfType<JsonObject>().FirstOrDefault(o => S(o["mobile_no"]) == mobile && S(o["purpose"]) == purpose && (bool)o["verified"]);
            return o != null && store.Table("otps").Remove(o);
        }

        /// <summary>Turns every "@day±N[|format]" string under node into a date relative to today.</summary>
        internal static void ResolveDays(JsonNode node)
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
