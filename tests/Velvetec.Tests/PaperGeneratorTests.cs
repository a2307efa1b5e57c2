/*
 * Drives the teacher's paper-generator screens through the fixture's text console, and checks both
 * what the screens show and the rows the server store holds. Each test begins at a login through
 * OpenPaperGenerator or NewPaper, so no test relies on the screen state another left behind. Pick
 * and NewPaper chain console commands in the order the pages expect. Every store read or write
 * goes under app.Store.Lock. Tests that add rows remove them afterwards, so the other tests on the
 * shared fixture keep seeing the seeded data.
 */
using System.Text.Json.Nodes;
using Velvetec.Server;
using Xunit;

namespace Velvetec.Tests
{
    /// <summary>The teacher's paper generator, through its screens.</summary>
    [Collection("App")]
    public class PaperGeneratorTests
    {
        /// <summary>
        /// One fixture instance is shared by every class in the "App" collection, and xUnit does
        /// not run the tests of one collection in parallel, so the console and store are never
        /// driven by two tests at once.
        /// </summary>
        readonly AppFixture app;
        public PaperGeneratorTests(AppFixture app) => this.app = app;

        /// <summary>The teacher logs in and opens the paper generator from the side menu.</summary>
        string OpenPaperGenerator()
        {
            // Every helper returns the screen text from its last command, so callers can assert on
            // the page they land on.
            app.LogIn("teacher", "teacher123");
            app.Do("menu");
            return app.Do("row NavigationDrawerList 12");
        }

        /// <summary>Taps a drop-down, picks a row of its popup and confirms.</summary>
        string Pick(string dropDown, int row)
        {
            // The popup only takes the chosen row once OK is tapped, so the returned screen is the
            // page after the choice is applied.
            app.Do("tap " + dropDown);
            app.Do("row " + row);
            return app.Do("tap OK");
        }

        /// <summary>From the paper list: Add, course Standard 10, Mathematics (and Science) with their counts.</summary>
        string NewPaper(int maths, int science = 0)
        {
            OpenPaperGenerator();
            app.Do("tap Add");
            // Row 2 of the standard picker gives "Standard 10", which the list test asserts.
            Pick("lblStandard", 2);
            // The first check box ticks Mathematics; the typed count goes into that subject's
            // entry.
            app.Do("tap [ic_check_box.png]#1");
            app.Do("type Mathematics " + maths);
            // With no Science count there is no further command whose screen could be returned, so
            // the current screen is read directly.
            if (science == 0)
                return app.Console.Screen();
            // The same "#1" selector is tapped again for the second subject; it is resolved
            // against the screen as it is after the first tick.
            app.Do("tap [ic_check_box.png]#1");
            return app.Do("type Science " + science);
        }

        JsonObject[] Papers()
        {
            // ToArray copies the matches under the lock, so callers can enumerate them after it is
            // released; OfType drops any node that is not an object.
            lock (app.Store.Lock)
                return app.Store.Table("papers").OfType<JsonObject>().ToArray();
        }

        [Fact]
        public void TheSavedPapersAreListedByCourseAndSubject()
        {
            // Before a course is chosen, the list shows no paper at all.
            Assert.Contains("No paper found", OpenPaperGenerator());
            var screen = Pick("lblStandard", 2);
            Assert.Contains("lblStandard: Standard 10", screen);
            Assert.Contains("row 1: Weekly Test 2 | Mathematics | Questions: 5 | Marks: 5", screen);
            // "Unit Test 1" covers two subjects, so it is the only seeded paper that stays when
            // the subject filter moves to Science.
            Assert.Contains("row 2: Unit Test 1 | Mathematics,Science | Questions: 6 | Marks: 12", screen);
            screen = Pick("lblSubject", 2);
            Assert.Contains("lblSubject: Science", screen);
            Assert.Contains("row 1: Unit Test 1", screen);
            Assert.DoesNotContain("Weekly Test 2", screen);
        }

        [Fact]
        public void APaperIsGeneratedFromTheChosenTopicsRefreshedAndSavedWithItsTotals()
        {
            // The count is taken first, so the later "one more paper" check holds whatever rows
            // earlier tests left.
            var before = Papers().Length;
            // Two Mathematics questions and one Science question: the saved paper must come to 3
            // questions.
            NewPaper(2, 1);
            app.Do("type etBluePrintTitle Term Paper");
            Pick("lblLevel", 3);
            Pick("lblMark", 2);
            // The question-bank picker cancelled keeps the one bank chosen.
            app.Do("tap DatabaseSelection");
            app.Do("tap Cancel");
            Assert.StartsWith("== SelectChapterTopicPage", app.Do("tap Next"));
            app.Do("tap Real Numbers");
            app.Do("tap Euclid's Division Lemma");
            // Switching to the second subject and using Select All gives Science its topics, so
            // validation passes for both subjects.
            Pick("lblSubject", 2);
            app.Do("tap Select All");
            var screen = app.Do("tap Next");
            // The topic's two medium questions, at 2 marks each.
            Assert.StartsWith("== GeneratePaper", screen);
            Assert.Contains("totalQuestions: 2", screen);
            Assert.Contains("totalmark: 4", screen);
            Assert.Contains("Web: The HCF of 135 and 225 is", screen);
            Assert.Contains("Web: In Euclid's division lemma", screen);
            // The topic's one medium question not in the paper replaces the first.
            JsonObject other;
            lock (app.Store.Lock)
            {
                // DeepClone is needed because a JsonNode that already belongs to one array cannot
                // be added to another. Copying question 3 keeps its topic and level, so only the
                // id and text differ.
                other = (JsonObject)School.Row(app.Store, "questions", "id", "3").DeepClone();
                other["id"] = "99";
                other["question"] = "The HCF of 12 and 18 is";
                app.Store.Table("questions").Add(other);
            }
            try { screen = app.Do("tap Refresh#1"); }
            finally { lock (app.Store.Lock) app.Store.Table("questions").Remove(other); }
            Assert.Contains("Web: The HCF of 12 and 18 is", screen);
            Assert.Contains("totalQuestions: 2", screen);
            // The Science view of the same paper keeps its single question.
            Assert.Contains("totalQuestions: 1", Pick("lblSubject", 2));
            screen = app.Do("tap Generate Paper");
            Assert.Contains("The paper was generated successfully.", screen);
            app.Do("answer OK");
            screen = Pick("lblStandard", 2);
            // Totals trace as 3 questions at 2 marks each, 2 + 1 = 3 and 3 × 2 = 6.
            Assert.Contains("row 1: Term Paper | Mathematics,Science | Questions: 3 | Marks: 6", screen);

            var papers = Papers();
            Assert.Equal(before + 1, papers.Length);
            // The new paper is taken as the last row of the table.
            var saved = papers[^1];
            var ids = saved["question_ids"].AsArray().Select(x => (string)x).ToList();
            Assert.Equal("2", (string)saved["course_id"]);
            Assert.Equal("6", (string)saved["total_marks"]);
            Assert.Equal(3, ids.Count);
            Assert.Contains("99", ids);
            // After the refresh, exactly one of the two original Mathematics questions is left
            // beside id 99.
            Assert.Single(ids, id => id is "2" or "3");
            Assert.Single(ids, id => id is "14" or "15" or "17" or "18");
            // Removing the paper keeps the seeded list rows in place for the listing test, whose
            // row numbers it checks.
            lock (app.Store.Lock)
                app.Store.Table("papers").Remove(saved);
        }

        [Fact]
        public void AMissingTitleAndMoreQuestionsThanTheBankHoldsAreTold()
        {
            NewPaper(30);
            // The title is still empty, so Next stays on the create page and shows the title
            // error.
            var screen = app.Do("tap Next");
            Assert.StartsWith("== CreatePaperPage", screen);
            Assert.Contains("lblErrBPtitle: Please enter the title.", screen);
            app.Do("type etBluePrintTitle Big Paper");
            app.Do("tap Next");
            app.Do("tap Select All");
            screen = app.Do("tap Next");
            Assert.StartsWith("== GeneratePaper", screen);
            // Thirty Mathematics questions are more than the bank holds, so no paper is built and
            // no Generate Paper button is offered.
            Assert.Contains("No question found", screen);
            Assert.DoesNotContain("Generate Paper", screen);
        }

        // Validation stops at the first missing part: the subjects, then each subject's count.
        [Fact]
        public void ASubjectAndEachSubjectsCountAreRequired()
        {
            OpenPaperGenerator();
            app.Do("tap Add");
            app.Do("type etBluePrintTitle Term Paper");
            var screen = app.Do("tap Next");
            Assert.Contains("lblErrSubjectSelection: Please select the subject.", screen);
            app.Do("tap [ic_check_box.png]#1");
            screen = app.Do("tap Next");
            // Once a subject is ticked, the next missing part is its count. The page does not move
            // on while either error shows.
            Assert.Contains("lblErrNoOfQues: Please enter the number of questions.", screen);
            Assert.StartsWith("== CreatePaperPage", screen);
        }

        // Every subject needs a topic; going back to a subject shows its own chapters' topics.
        [Fact]
        public void EachSubjectNeedsATopicAndKeepsItsOwnChapters()
        {
            NewPaper(1, 1);
            app.Do("type etBluePrintTitle Term Paper");
            app.Do("tap Next");
            app.Do("tap Select All");
            var screen = app.Do("tap Next");
            // Select All only covered the first subject, so Science still has no topic and Next is
            // refused.
            Assert.Contains("lblErrSelectoption: Please select topics for all subjects.", screen);
            Pick("lblSubject", 2);
            app.Do("tap Life Processes");
            Pick("lblSubject", 1);
            // Tapping Polynomials after switching back must list that chapter's topics and none of
            // Science's.
            screen = app.Do("tap Polynomials");
            Assert.Contains("Zeroes of a Polynomial", screen);
            Assert.DoesNotContain("Nutrition", screen);
        }

        // A chapter opened in one subject does not stay open in a subject with fewer chapters.
        [Fact]
        public void AChapterOpenedInOneSubjectLeavesTheOtherSubjectsChaptersToOpen()
        {
            // The extra chapter is tapped while Mathematics is shown, so that subject has a
            // chapter the second subject lacks.
            var chapter = new JsonObject { ["id"] = "9", ["subject_id"] = "4", ["chapter_name"] = "Statistics", ["language"] = "English", ["orderNo"] = 3 };
            lock (app.Store.Lock) app.Store.Table("chapters").Add(chapter);
            try
            {
                NewPaper(1, 1);
                app.Do("type etBluePrintTitle Term Paper");
                app.Do("tap Next");
                app.Do("tap Statistics");
                Pick("lblSubject", 2);
                // Life Processes in the other subject still opens to its own topics after a
                // chapter was expanded in the first.
                Assert.Contains("Nutrition", app.Do("tap Life Processes"));
            }
            finally { lock (app.Store.Lock) app.Store.Table("chapters").Remove(chapter); }
        }

        // The topic's third question is of another level than the one chosen.
        [Fact]
        public void RefreshingWhenTheTopicHasNoOtherQuestionAtTheLevelIsTold()
        {
            // Only two Mathematics questions at the chosen level, which the existing comment notes
            // are all the topic holds at that level.
            NewPaper(2);
            app.Do("type etBluePrintTitle Term Paper");
            Pick("lblLevel", 3);
            app.Do("tap Next");
            app.Do("tap Real Numbers");
            app.Do("tap Euclid's Division Lemma");
            Assert.Contains("totalQuestions: 2", app.Do("tap Next"));
            // Refreshing the second question has nothing left at the level to swap in, so an alert
            // is raised instead.
            var screen = app.Do("tap Refresh#2");
            Assert.Contains("Alert: Alert: No other question of this topic is left in the question bank.", screen);
            // Dismissing the alert leaves the paper at its two questions.
            Assert.Contains("totalQuestions: 2", app.Do("answer Ok"));
        }
    }
}
