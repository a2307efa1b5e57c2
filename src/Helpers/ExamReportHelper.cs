/*
 * Works out, for the logged-in student, a score percentage per package across all non-practice
 * exams. It runs one SQL query on the merged SQLite connection, where the exam tables sit under
 * the db1 alias, and closes the connection before returning.
 */
using System.Collections.Generic;
using Velvetec.DBModels;
using Xamarin.Forms;
using SQLite.Net;

namespace Velvetec.Helpers
{
    public class ExamReportHelper
    {
        SQLiteConnection mergedDBConn;
        public ExamReportHelper()
        {
        }


        public List<SubjectReportModel> GetSubjectReportList()
        {
            mergedDBConn = DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB("");
            // The student id comes from the "id" property that LoginHelper.StoreLoginData saves,
            // so login must have stored it before this runs.
            int student_id = int.Parse(SharedPref.LoadApplicationProperty<string>("id"));
            // Multiplying by 100.0 makes the division floating point: getmarks summing to 30 out
            // of marks summing to 40 gives 75.0, not 0. Results are grouped by pkg_id.
            var _examMasterList = mergedDBConn.Query<SubjectReportModel>(
               "select eq.pkg_id, pg.pkg_name,((SUM(eq.getmarks) * 100.0)/(SUM(eq.marks))) " +
                " as percentage from db1.exam_questions_master eq inner join package_master " +
                " pg on eq.pkg_id=pg.pkg_id where eq.exam_id IN" +
                "(select e.exam_id from db1.exam_master e where e.ispractice = 0 and e.user_id=" + student_id + ")" + " group by eq.pkg_id"
                );
            mergedDBConn.Close();
            return _examMasterList;  
        }
    }
}
