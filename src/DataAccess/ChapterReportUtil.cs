/*
 * Reports one subject's share of marks per chapter or per topic as a percentage, over the current
 * user's non-practice exams. Each query opens a connection with the app database as db1 and the
 * subject's question bank as db2, joins the exam answers to the bank's questions by question id,
 * and closes the connection after reading.
 */
using System.Collections.Generic;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Xamarin.Forms;

namespace Velvetec.DataAccess
{
    /// <summary>
    /// App.ChapterReportDAUtil: a subject's share of marks per chapter and per topic over the
    /// user's non-practice exams (as ExamReportHelper does per subject), in percent.
    /// </summary>
    public class ChapterReportUtil
    {
        /// <summary>
        /// Parameters bind in order, pkg_id then user id. The 100.0 keeps the division real, so
        /// getmarks 6 out of marks 8 gives 75.0 rather than 0.
        /// </summary>
        const string Marks = "(SUM(eq.getmarks) * 100.0) / SUM(eq.marks) as percentage from db1.exam_questions_master eq"
            + " inner join db2.question_master qm on qm._id = eq.question_id"
            + " where eq.pkg_id = ? and eq.exam_id in (select e.exam_id from db1.exam_master e where e.ispractice = 0 and e.user_id = ?)";

        public List<ChapterReportModel> GetChapterList(string sub_id)
        {
            var conn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(sub_id + ".sqlite");
            var list = conn.Query<ChapterReportModel>("select qm.chapterId, qm.chapter_name, qm.language, " + Marks
                + " group by qm.chapterId order by qm.chapterId", sub_id, UserId);
            conn.Close();
            return list;
        }

        public List<TopicReportModel> GetTopicList(string sub_id, string chapterId)
        {
            var conn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(sub_id + ".sqlite");
            // The chapter filter extends the where clause of Marks, so chapterId binds third.
            var list = conn.Query<TopicReportModel>("select qm.topic, qm.language, " + Marks
                + " and qm.chapterId = ? group by qm.topicId order by qm.topicId", sub_id, UserId, chapterId);
            conn.Close();
            return list;
        }

        static int UserId => int.Parse(SharedPref.LoadApplicationProperty<string>("id"));
    }
}
