using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Velvetec.DBModels;
using Xamarin.Forms;

namespace Velvetec.DataAccess
{
    /// <summary>
    /// App.examResultUtil: a finished practice exam read back from the app database, its
    /// questions joined with a subject's question bank, and the result pages' formatting
    /// (exam_date is seconds since 1970, durations are seconds).
    /// </summary>
    public class ExamResultUtil
    {
        static SQLite.Net.SQLiteConnection Open(string dbName = "") => DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbName);

        public List<exam_master> GetExamDetail(int examId)
        {
            var conn = Open();
            var list = conn.Query<exam_master>("select * from db1.exam_master where exam_id = ?", examId);
            conn.Close();
            return list;
        }

        public List<exam_master> GetTimeDuration(int examId)
        {
            var conn = Open();
            var list = conn.Query<exam_master>("select exam_id, exam_date, time_duration from db1.exam_master where exam_id = ?", examId);
            conn.Close();
            return list;
        }

        /// <summary>The exam's questions from one subject's bank (dbName "{pkg_id}.sqlite").</summary>
        public List<ExamQuestionMasterModel> GetExamQuestionsDetail(int examId, string dbName)
        {
            var conn = Open(dbName);
            var list = conn.Query<ExamQuestionMasterModel>("select eq.*, eq.help_taken as help, qm.question, qm.answer, qm.option1, qm.option2, qm.option3, qm.option4"
                + " from db1.exam_questions_master eq inner join db2.question_master qm on qm._id = eq.question_id"
                + " where eq.exam_id = ? and eq.pkg_id = ?", examId, Path.GetFileNameWithoutExtension(dbName));
            conn.Close();
            return list;
        }

        /// <summary>The marks got in one subject of the exam.</summary>
        public int GetSubjectMarks(int examId, int subjectId)
        {
            var conn = Open();
            var marks = conn.ExecuteScalar<int>("select ifnull(sum(getmarks), 0) from db1.exam_questions_master where exam_id = ? and pkg_id = ?", examId, subjectId);
            conn.Close();
            return marks;
        }

        public string FetchSubjectName(int subjectId) => App.DAUtil.FetchSubjectName(subjectId);

        public string GetHHMMSSFromTimeStamp(string seconds) => TimeSpan.FromSeconds(long.Parse(seconds)).ToString(@"hh\:mm\:ss");

        public string GetHHMMFromTimeStamp(string timestamp) => Local(timestamp).ToString("hh:mm tt", CultureInfo.InvariantCulture);

        public string GetDateFromTimeStamp(string timestamp) => Local(timestamp).ToString("dd MMM, yyyy", CultureInfo.InvariantCulture);

        static DateTime Local(string timestamp) => DateTimeOffset.FromUnixTimeSeconds(long.Parse(timestamp)).LocalDateTime;

        /// <summary>A question's HTML fragment as a page with the app's stylesheet.</summary>
        public string generateHTMLString(string html) => "<html><head><link rel='stylesheet' href='mycss.css' type='text/css'></head><body>" + html + "</body></html>";
    }
}
