/*
 * Drives the app through the fixture's text console from the login page. Each command returns the
 * screen as text headed by the page name, and Requests collects the server paths called, so a
 * check can show that nothing was sent.
 */
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>The start and logging in, through the login page.</summary>
    [Collection("App")]
    public class StartTests
    {
        readonly AppFixture app;
        public StartTests(AppFixture app) => this.app = app;

        [Fact]
        public void AFreshInstallOpensOnTheLoginPage()
        {
            // Starts logged out so the result does not depend on an earlier fact's session.
            app.LoggedOut();
            var screen = app.Console.Screen();
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("Entry etUsername: [Username]", screen);
        }

        [Theory]
        [InlineData("student", "wrong-password", "Invalid username or password.")]
        [InlineData("nobody", "student123", "Username does not exist.")]
        public void AWrongPasswordOrUserShowsTheServersRefusalAndStays(string user, string password, string refusal)
        {
            var screen = app.LogIn(user, password);
            Assert.StartsWith("== LoginPage", screen);
            Assert.Contains("lblErrPassword: " + refusal, screen);
        }

        [Fact]
        public void AnEmptyFieldIsToldOnThePageAndNothingIsSent()
        {
            app.LoggedOut();
            app.Do("type etPassword student123");
            // Cleared after typing, so the emptiness checked at the end covers only the two LOGIN
            // taps.
            app.Requests.Clear();
            var screen = app.Do("tap LOGIN");
            Assert.Contains("lblErrUsername: Please enter the username.", screen);
            app.Do("type etUsername student");
            // Typing "" empties the password while the username is now filled, so the second tap
            // meets the other empty field.
            app.Do("type etPassword \"\"");
            screen = app.Do("tap LOGIN");
            Assert.Contains("lblErrPassword: Please enter the password.", screen);
            Assert.StartsWith("== LoginPage", screen);
            Assert.Empty(app.Requests);
        }

        [Fact]
        public void StartedAgainTheRememberedUserGoesStraightHome()
        {
            app.LogIn("student", "student123");
            // The restart keeps the session just made by logging in.
            app.Restart();
            Assert.StartsWith("== HomePage", app.Console.Screen());
        }
    }
}
