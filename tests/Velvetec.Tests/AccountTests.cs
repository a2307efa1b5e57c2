/*
 * Checks the account flows end to end through the console: sign-up by mobile number with OTP and
 * registration, forgot and reset password, changing a password from the menu, and their error
 * cases. OTP codes are read from the store's "otps" table, and users from "users", always under
 * Store.Lock. Sign-up and forgot-password steps run inside School, which switches on the school
 * build for the steps and then clears the position and photo environment variables. The tests that
 * change an existing user's password put it back with SetPassword in a finally block, because
 * every test in the collection shares the same store.
 */
using System.Text.Json.Nodes;
using Velvetec.Server;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>Sign up, forgot and reset password, change password from the menu.</summary>
    [Collection("App")]
    public class AccountTests
    {
        readonly AppFixture app;
        public AccountTests(AppFixture app) => this.app = app;

        [Fact]
        public void SignUpFromTheLoginPageEndsHomeAndTheNewCredentialsLogIn()
        {
            var photo = Path.Combine(app.DataFolder, "me.png");
            // A few bytes are enough here: the test only checks that the stored photo is their
            // base64 text.
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            School(() =>
            {
                // The position is expected back as the user's latitude "18.52", and the photo file
                // is what the Gallery pick below supplies.
                Environment.SetEnvironmentVariable("VELVETEC_POSITION", "18.52,73.85");
                Environment.SetEnvironmentVariable("VELVETEC_PHOTO", photo);
                GetOtpPage("9811111111");
                // Otp reads the newest register code stored for this number.
                TypeOtp(Otp("9811111111", "register"));
                Assert.StartsWith("== RegistrationPage", app.Do("tap SUBMIT"));
                FillRegistration("pass1234");
                // A city may be of two words.
                app.Do("type etLocation \"New Delhi\"");
                var details = app.Do("tap REGISTER");
                Assert.StartsWith("== UserRegistrationPage", details);
                Assert.Contains("lblStandardName: A", details);
                // Editing the details and picking from the gallery attaches the photo written
                // above.
                app.Do("tap registrationEdit");
                app.Do("tap Gallery");
                foreach (var c in new[] { "type etFirstname Asha", "type etMiddleName Ravi", "type etLastname Patil", "tap Female", "tap DOB", "date dpDOB 2010-05-01",
                    "type etContact1 9822222222", "type etContact2 9833333333" })
                    app.Do(c);
                // A name, like a city, may be of two words.
                app.Do("type etMiddleName \"Ravi Kumar\"");
                // Submitting the details leads to choosing a username and password.
                Assert.StartsWith("== ChangePasswordPage", app.Do("tap Submit"));
                app.Do("type etUsername asha");
                app.Do("type etPassword asha1234");
                app.Do("type etConfirmPassword asha1234");
                Assert.StartsWith("== HomeUpgradationPage", app.Do("tap Submit"));
                var user = User("username", "asha");
                // The stored name is first and last name with a space and no middle name, gender
                // is "F" from Female, and course_id "2" comes from standard row 2 in
                // FillRegistration.
                Assert.Equal(("Asha Patil", "F", "2010-05-01", "18.52", "9833333333", "2"), (S(user, "name"), S(user, "gender"), S(user, "dob"), S(user, "latitude"), S(user, "contact2"), S(user, "course_id")));
                Assert.Equal(("New Delhi", "Ravi Kumar"), (S(user, "location"), S(user, "middlename")));
                Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(photo)), S(user, "photo"));
                Assert.StartsWith("== HomeUpgradationPage", app.LogIn("asha", "asha1234"));
                // The mobile number with the registration password is refused, so only the
                // username and password chosen last can log in.
                Assert.Contains("Invalid username or password.", app.LogIn("9811111111", "pass1234"));
            });
        }

        [Fact]
        public void ForgotPasswordSetsANewPasswordAndTheOldIsRefused()
        {
            School(() =>
            {
                try
                {
                    app.LoggedOut();
                    // The mobile number is typed into the username field, and Forgot password?
                    // sends the OTP to it.
                    app.Do("type etUsername 9800000007");
                    Assert.Contains("Alert: Velvetec School: OTP has been sent to your mobile number.", app.Do("tap Forgot password?"));
                    app.Do("answer OK");
                    TypeOtp(Otp("9800000007", "forgot"));
                    Assert.StartsWith("== ResetPasswordPage", app.Do("tap SUBMIT"));
                    app.Do("type etPassword forgot456");
                    app.Do("type etConfirmPassword forgot456");
                    Assert.Contains("Alert: Velvetec School: Your password has been reset.", app.Do("tap Submit"));
                    Assert.StartsWith("== LoginPage", app.Do("answer OK"));
                    // The LogIn calls show that this number belongs to student4.
                    Assert.Contains("Invalid username or password.", app.LogIn("student4", "student456"));
                    Assert.StartsWith("== HomeUpgradationPage", app.LogIn("student4", "forgot456"));
                }
                finally { SetPassword("7", "student456"); }
            });
        }

        [Fact]
        public void ChangePasswordFromTheMenusPopupRefusesTheOldPasswordAfterwards()
        {
            try
            {
                // The old password is typed into etUsername on this popup, as the following lines
                // do.
                app.LogIn("student3", "student345");
                app.Do("menu");
                Assert.StartsWith("== Popup ChangePasswordPopupPage", app.Do("tap Change Password"));
                app.Do("type etUsername not-my-password");
                app.Do("type etPassword fresh345");
                app.Do("type etConfirmPassword fresh345");
                // A wrong old password is refused and the popup stays open for the next try.
                Assert.Contains("Alert: Velvetec School: Old password is incorrect.", app.Do("tap Submit"));
                app.Do("answer OK");
                app.Do("type etUsername student345");
                var changed = app.Do("tap Submit");
                Assert.StartsWith("== HomePage", changed);
                Assert.Contains("Alert: Velvetec School: Password changed successfully.", changed);
                app.Do("answer OK");
                Assert.Contains("Invalid username or password.", app.LogIn("student3", "student345"));
                Assert.StartsWith("== HomePage", app.LogIn("student3", "fresh345"));
            }
            finally { SetPassword("6", "student345"); }
        }

        // The sign-up OTP page tells a wrong code and stays; the forgot page stays too; nothing is verified or changed.
        [Fact]
        public void AWrongOtpIsToldAndChangesNothing()
        {
            School(() =>
            {
                GetOtpPage("9844444444");
                // Uses "1111" unless that is the real code, and then "2222", so the typed code is
                // always wrong.
                TypeOtp(Otp("9844444444", "register") == "1111" ? "2222" : "1111");
                var screen = app.Do("tap SUBMIT");
                Assert.StartsWith("== OTPVerificationPage", screen);
                Assert.Contains("Label lblErrOtp: OTP verification failed.", screen);
                app.LoggedOut();
                app.Do("type etUsername 9800000005");
                app.Do("tap Forgot password?");
                app.Do("answer OK");
                TypeOtp(Otp("9800000005", "forgot") == "1111" ? "2222" : "1111");
                Assert.StartsWith("== ForgotPasswordOTPPage", app.Do("tap SUBMIT"));
                lock (app.Store.Lock)
                    Assert.DoesNotContain(app.Store.Table("otps").OfType<JsonObject>(), o => S(o, "mobile_no") is "9844444444" or "9800000005" && (bool)o["verified"]);
            });
        }

        // A mismatched confirm password is told by each form that asks for one, and nothing is sent.
        [Fact]
        public void AMismatchedConfirmPasswordIsToldAndNothingIsSent()
        {
            School(() =>
            {
                app.LoggedOut();
                app.Do("type etUsername 9800000006");
                app.Do("tap Forgot password?");
                app.Do("answer OK");
                TypeOtp(Otp("9800000006", "forgot"));
                app.Do("tap SUBMIT");
                app.Do("type etPassword one1234");
                app.Do("type etConfirmPassword two1234");
                // Cleared just before submit, so only the submit's requests would be recorded.
                app.Requests.Clear();
                Assert.Contains("Label lblErrConfirmPassword: The passwords do not match.", app.Do("tap Submit"));
                GetOtpPage("9855555555");
                TypeOtp(Otp("9855555555", "register"));
                // No position is set here, because School cleared it after the sign-up test, so
                // the app asks about location; "Maybe later" goes on without it.
                Assert.Contains("Your location service is disable.", app.Do("tap SUBMIT"));
                app.Do("answer Maybe later");
                FillRegistration("one1234");
                // Overrides the confirm password FillRegistration typed, making the two differ.
                app.Do("type etConfirmPassword two1234");
                app.Requests.Clear();
                // On the registration form the mismatch is shown under the lblErrContact2 label.
                Assert.Contains("Label lblErrContact2: The passwords do not match.", app.Do("tap REGISTER"));
                // No path under /user/ means the registration was not sent.
                Assert.DoesNotContain(app.Requests, p => p.StartsWith("/user/"));
            });
            // The menu's change-password popup is tested outside School, in the default build.
            app.LogIn("student3", "student345");
            app.Do("menu");
            app.Do("tap Change Password");
            app.Do("type etUsername student345");
            app.Do("type etPassword one1234");
            app.Do("type etConfirmPassword two1234");
            app.Requests.Clear();
            Assert.Contains("Alert: Velvetec School: The passwords do not match.", app.Do("tap Submit"));
            app.Do("answer OK");
            // Here the mismatch is caught before any request, and the store still holds the old
            // password.
            Assert.Empty(app.Requests);
            Assert.Equal("student345", S(User("id", "6"), "password"));
        }

        [Fact]
        public void AKnownMobileNumberIsRefusedOnTheMobilePage()
        {
            School(() =>
            {
                app.LoggedOut();
                app.Do("tap Register now");
                // This number already belongs to a user, so no OTP is sent and the page stays on
                // the mobile step.
                app.Do("type etMobile 9800000002");
                var screen = app.Do("tap SEND OTP");
                Assert.StartsWith("== MobileVerifiedPage", screen);
                Assert.Contains("Label lblErrMobile: This mobile number already exists.", screen);
            });
        }

        /// <summary>
        /// Starts from a fresh login page and opens Register now; the assert makes a refused number
        /// fail here, not later.
        /// </summary>
        void GetOtpPage(string mobile)
        {
            app.LoggedOut();
            app.Do("tap Register now");
            app.Do("type etMobile " + mobile);
            Assert.StartsWith("== OTPVerificationPage", app.Do("tap SEND OTP"));
        }

        /// <summary>
        /// Fills the whole registration form with standard row 2 and the same password in both
        /// fields; callers override a field by typing it again afterwards.
        /// </summary>
        void FillRegistration(string password)
        {
            foreach (var c in new[] { "type etFirstname Asha", "type etMiddleName Ravi", "type etLastname Patil", "type etLocation Pune", "tap Female",
                "tap DOB", "date dpDOB 2010-05-01", "tap SelectStandardContainer", "row 2", "tap OK", "type etPassword " + password, "type etConfirmPassword " + password })
                app.Do(c);
        }

        /// <summary>
        /// Types one character into each of the four boxes txt_otpCode1 to txt_otpCode4; a code
        /// shorter than four characters throws.
        /// </summary>
        void TypeOtp(string otp)
        {
            for (int i = 0; i < 4; i++)
                app.Do($"type txt_otpCode{i + 1} {otp[i]}");
        }

        // The OTP the server printed for the number: read from its store, as the person reads the console.
        string Otp(string mobile, string purpose)
        {
            // Last keeps the newest code when a number has several for the same purpose, and it
            // throws if there is none.
            lock (app.Store.Lock)
                return S(app.Store.Table("otps").OfType<JsonObject>().Last(o => S(o, "mobile_no") == mobile && S(o, "purpose") == purpose), "otp");
        }

        /// <summary>
        /// Single throws unless exactly one user matches, so a duplicate or a missing user fails
        /// the test at once.
        /// </summary>
        JsonObject User(string field, string value)
        {
            lock (app.Store.Lock)
                return app.Store.Table("users").OfType<JsonObject>().Single(u => S(u, field) == value);
        }

        /// <summary>
        /// Writes the password straight into the store under the lock, without going through the
        /// app.
        /// </summary>
        void SetPassword(string id, string password)
        {
            lock (app.Store.Lock)
                Accounts.User(app.Store, id)["password"] = password;
        }

        static string S(JsonObject o, string key) => Accounts.S(o[key]);

        /// <summary>
        /// AppFixture.School needs a result, so the steps are wrapped to return 0; the finally
        /// clears both variables even when a step throws.
        /// </summary>
        static void School(Action steps)
        {
            try { AppFixture.School(() => { steps(); return 0; }); }
            finally
            {
                Environment.SetEnvironmentVariable("VELVETEC_POSITION", null);
                Environment.SetEnvironmentVariable("VELVETEC_PHOTO", null);
            }
        }
    }
}
