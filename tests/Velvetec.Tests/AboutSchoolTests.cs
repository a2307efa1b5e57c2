/*
 * Drives the app through the shared AppFixture console and checks the guest About Us pages, opened
 * from the login screen, against the server's Store. Expected text is read from the Store under
 * Store.Lock, and the screen the console prints is matched against it. Open moves from a drawer
 * row number to a page, Table snapshots a store table, and PageText flattens the server's HTML
 * into the text the page shows. The class also covers the inquiry form's submit and validation,
 * news, the logged-in Events page, and a page the store has no text for. It is in the "App"
 * collection, so it shares one app and one server with the other screen tests and runs one test at
 * a time, and the one test that removes store data restores it in a finally block.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Velvetec.Server;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>The guest "about school" pages, opened from the login page's About Us.</summary>
    [Collection("App")]
    public class AboutSchoolTests
    {
        readonly AppFixture app;
        /// <summary>
        /// xUnit passes in the single collection fixture, so every test here works on the same app
        /// and store.
        /// </summary>
        public AboutSchoolTests(AppFixture app) => this.app = app;

        /// <summary>From a fresh install, the login page's About Us, then the drawer's row (0: the first page).</summary>
        string Open(int row)
        {
            // LoggedOut deletes the stored properties and restarts the activity, so the app opens
            // on the login page whatever the previous test left on screen.
            app.LoggedOut();
            var screen = app.Do("tap \"About Us\"");
            // Row 0 stands for the page About Us opens directly, so no drawer is needed.
            if (row == 0) return screen;
            // Rows are the drawer's entries as the console numbers them; for example, row 9 is
            // Academic Results in the theory data below.
            app.Do("menu");
            return app.Do("row " + row);
        }

        /// <summary>
        /// Deep-clones under the store lock so the test can walk a detached copy while the server
        /// may change the original; the cast fails if the table is not a JSON array.
        /// </summary>
        JsonArray Table(string name) { lock (app.Store.Lock) return (JsonArray)app.Store.Table(name).DeepClone(); }

        /// <summary>
        /// Replaces each tag with a space, decodes entities, then collapses whitespace runs and
        /// trims; "&lt;p&gt;Fees &amp;amp; dues&lt;/p&gt;\n&lt;b&gt;2&lt;/b&gt;" gives "Fees &amp;
        /// dues 2". Tags are stripped before decoding, so an encoded "&amp;lt;" stays as text and
        /// is not taken for a tag.
        /// </summary>
        static string PageText(string html) => Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), @"\s+", " ").Trim();

        /// <summary>
        /// Each case pairs a drawer row with its website_pages key and the page title; keys are
        /// used exactly as given, including the capitalised "Recruitment".
        /// </summary>
        [Theory]
        [InlineData(0, "aboutschool", "About Us")]
        [InlineData(2, "visionmission", "Vision & Mission")]
        [InlineData(4, "admission", "Admission")]
        [InlineData(5, "academic", "Academic Activities")]
        [InlineData(6, "feesstructure", "Fees Structure")]
        [InlineData(9, "results", "Academic Results")]
        [InlineData(13, "Recruitment", "Recruitment")]
        public void EachSectionShowsTheServersText(int row, string page, string title)
        {
            string html;
            // The HTML is read from the store the server answers from, so the expected text
            // matches whatever the store holds at run time.
            lock (app.Store.Lock) html = School.S(app.Store.Data["website_pages"][page]);
            var screen = Open(row);
            Assert.StartsWith($"== AboutUsPage: {title} ==", screen);
            // The page's web view is printed as "Web: " followed by its flattened text.
            Assert.Contains("Web: " + PageText(html), screen);
        }

        [Theory]
        [InlineData(7, "faculties", "Faculties")]
        [InlineData(8, "keypersons", "Key Persons")]
        public void FacultiesAndKeyPersonsListTheStoresPeople(int row, string table, string title)
        {
            // Faculties and Key Persons open the same Faculties page with different titles and
            // different store tables.
            var screen = Open(row);
            Assert.StartsWith($"== Faculties: {title} ==", screen);
            var people = Table(table);
            // Guards the loop below so an empty table cannot pass it vacuously.
            Assert.NotEmpty(people);
            foreach (var person in people)
                Assert.Contains($": {School.S(person["name"])} | {School.S(person["designation"])} |", screen);
        }

        [Fact]
        public void TheGalleryListsItsImagesAndATappedOneOpensLarge()
        {
            var screen = Open(3);
            // Builds each image's label from VELVETEC_SERVER, which the fixture sets to the
            // server's bound address, followed by uploads/gallery/ and the row's name, all in
            // brackets.
            var images = Table("gallery").Select(g => $"[{Environment.GetEnvironmentVariable("VELVETEC_SERVER")}/uploads/gallery/{School.S(g["name"])}]").ToList();
            Assert.NotEmpty(images);
            foreach (var image in images)
                Assert.Contains("Image: " + image, screen);
            // Taps the last image by its bracketed label; the popup must show the same source.
            screen = app.Do("tap " + images[^1]);
            Assert.StartsWith("== Popup HomeWorkImgPopupPage", screen);
            Assert.Contains("Image ImgMain: " + images[^1], screen);
        }

        [Fact]
        public void ContactUsShowsTheAddressMailPhonesAndAPinAtTheSchool()
        {
            JsonNode c;
            // Clones the contact object under the lock so the local S helper reads a stable copy.
            lock (app.Store.Lock) c = app.Store.Data["website_contact"].DeepClone();
            string S(string key) => School.S(c[key]);
            var screen = Open(11);
            // The address label holds the address, then a line break, then city and pincode;
            // carriage returns are removed so a CRLF break still matches.
            Assert.Contains($"lblSchoolAdress: {S("address")}\n{S("city")} {S("pincode")}", screen.Replace("\r", ""));
            Assert.Contains("lblUseEmail: " + S("email"), screen);
            Assert.Contains("lblContactNumberOne: " + S("contact_no1"), screen);
            Assert.Contains("lblContactNumbertwo: " + S("contact_no2"), screen);
            // Parses the stored coordinates as doubles and prints them with the invariant culture,
            // so a stored "18.5200" would be expected as "Pin 18.52, ..." with a dot whatever the
            // machine's culture.
            var at = string.Format(CultureInfo.InvariantCulture, "Pin {0}, {1}:", double.Parse(S("latitude"), CultureInfo.InvariantCulture), double.Parse(S("longitude"), CultureInfo.InvariantCulture));
            Assert.Contains(at, screen);
        }

        /// <summary>
        /// Fills every inquiry field except the remark, in screen order. Standard row 10 is
        /// expected to store "10th" and subject row 1 "English", and the picked date 2012-03-05 is
        /// expected back as "05 Mar, 2012".
        /// </summary>
        void FillInquiry()
        {
            app.Do("tap lblSelectedStandard");
            app.Do("row 10");
            app.Do("tap OK");
            app.Do("tap lblSubjectInquiry");
            app.Do("row 1");
            app.Do("tap OK");
            app.Do("type lblboardname GSEB");
            app.Do("type lblfirstname Asha");
            app.Do("type lblmiddlename K");
            app.Do("type lbllastname Patel");
            app.Do("type lbladdress \"4 Lake Road\"");
            // Tapping the date row opens the picker; the date command then sets it.
            app.Do("tap stkDob");
            app.Do("date datePicker 2012-03-05");
            app.Do("type lblphonenumber 9800000001");
            app.Do("type lblphonenumbertwo 9800000002");
            app.Do("type lblpreviousschool \"Green School\"");
            app.Do("type lblpresentschool \"Hill School\"");
            app.Do("type lblpreviousresult 85%");
        }

        [Fact]
        public void TheInquiryFormSendsWhatWasTypedAndTheServerStoresIt()
        {
            Open(12);
            FillInquiry();
            app.Do("type lblinquiryremark \"Wants science\"");
            // The count is taken just before submit, so exactly one new row proves a single stored
            // inquiry.
            var before = Table("inquiries").Count;
            var screen = app.Do("tap SUBMIT");
            Assert.Contains("Alert: Velvetec School: Thank you, your inquiry has been received.", screen);
            var stored = Table("inquiries");
            Assert.Equal(before + 1, stored.Count);
            var row = stored[^1];
            Assert.Equal("10th", School.S(row["standard"]));
            Assert.Equal("English", School.S(row["medium"]));
            // The stored full name joins first, middle and last with no separator: "Asha" + "K" +
            // "Patel" gives "AshaKPatel".
            Assert.Equal("AshaKPatel", School.S(row["fullname"]));
            Assert.Equal("05 Mar, 2012", School.S(row["date_of_birth"]));
            Assert.Equal("Hill School", School.S(row["present_school"]));
            Assert.Equal("Wants science", School.S(row["remarks"]));
            // Dismissing the alert resets the form, so the standard label shows its placeholder
            // again.
            screen = app.Do("answer OK");
            Assert.Contains("lblSelectedStandard: Select Standard", screen);
        }

        // Each required field is checked in screen order; the medium's own placeholder counts as not chosen.
        [Fact]
        public void AnEmptyRequiredFieldIsToldAndNothingIsSent()
        {
            Open(12);
            // Clearing the recorded paths limits the final check to requests made by this test.
            app.Requests.Clear();
            Assert.Contains("lblInquiryCourseErrorMessage: Please select the standard.", app.Do("tap SUBMIT"));
            app.Do("tap lblSelectedStandard");
            app.Do("row 10");
            app.Do("tap OK");
            Assert.Contains("lblInquirySubjectErrorMessage: Please enter the subject.", app.Do("tap SUBMIT"));
            // FillInquiry picks the standard again and fills every field but the remark, so the
            // remark is the last check left to fail.
            FillInquiry();
            Assert.Contains("lblRemarkErrorMessage: Please enter the remark.", app.Do("tap SUBMIT"));
            // No request to the inquiry path means none of the three failed submits reached the
            // server.
            Assert.DoesNotContain("/website/inquiry", app.Requests);
        }

        [Fact]
        public void NewsAndEventsListTheStoresItems()
        {
            var screen = Open(10);
            Assert.StartsWith("== NewsandEvents: News / Events ==", screen);
            foreach (var item in Table("news"))
                Assert.Contains($": {School.S(item["message"])} | {School.Fmt(School.S(item["date"]), "dd MMM, yyyy")}", screen);
        }

        [Fact]
        public void TheEventsPageGroupsByTypeAndOpensOnTheEventNearestToday()
        {
            var events = Table("events").OfType<JsonObject>().ToList();
            // Picks the event whose start date is closest to today on either side; on a tie,
            // OrderBy is stable, so the earlier one in store order wins.
            var nearest = events.OrderBy(e => Math.Abs((School.Day(School.S(e["start_date"])) - DateTime.Today).Ticks)).First();
            // The Events page is opened from a student's home, not from the guest pages.
            app.LogIn("student", "student123");
            var screen = app.Do("tap Events");
            foreach (var type in events.Select(e => School.S(e["type"])).Distinct())
                Assert.Contains("Button: " + type, screen);
            Assert.Contains(School.S(nearest["title"]), screen);
            // Only the nearest event's type group is shown at first, so no title of another type
            // may appear.
            foreach (var other in events.Where(e => School.S(e["type"]) != School.S(nearest["type"])))
                Assert.DoesNotContain(School.S(other["title"]), screen);
            var sports = events.Where(e => School.S(e["type"]) == "Sports").Select(e => School.S(e["title"])).ToList();
            screen = app.Do("tap Sports");
            // Tapping the Sports button switches the list to that group.
            Assert.All(sports, title => Assert.Contains(title, screen));
        }

        // Each tap replaces the event by a copy that keeps its place, so a second tap folds the same row.
        [Fact]
        public void AnEventOpensAndFoldsByItsOwnRow()
        {
            app.LogIn("student", "student123");
            app.Do("tap Events");
            app.Do("tap Sports");
            // Sorting by the start_date text gives the order the list is expected to show, so
            // index 1 is list row 2.
            var sports = Table("events").OfType<JsonObject>().Where(e => School.S(e["type"]) == "Sports").OrderBy(e => School.S(e["start_date"])).ToList();
            string first = School.S(sports[0]["desc"]), second = School.S(sports[1]["desc"]);
            var screen = app.Do("row eventsListview 2");
            Assert.Contains(second, screen);
            screen = app.Do("row eventsListview 2");
            // The second tap on the same row must fold it; the first event, never tapped, must
            // stay folded.
            Assert.DoesNotContain(second, screen);
            Assert.DoesNotContain(first, screen);
            // The first event's title still shows, so folding replaced only its own row.
            Assert.Contains(School.S(sports[0]["title"]), screen);
        }

        [Fact]
        public void ASectionTheServerHasNoTextForShowsDataNotFound()
        {
            JsonNode saved;
            // Removes the "results" page and keeps its node; saved is null if the key was absent.
            lock (app.Store.Lock) saved = app.Store.Data["website_pages"].AsObject().Remove("results", out var node) ? node : null;
            try
            {
                // Row 9 opens Academic Results, whose text is now missing.
                var screen = Open(9);
                Assert.Contains("Label: Data Not Found!", screen);
                Assert.DoesNotContain("Web:", screen);
            }
            finally { lock (app.Store.Lock) app.Store.Data["website_pages"]["results"] = saved; }
        }
    }
}
