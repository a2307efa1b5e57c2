using System.Collections.Generic;
using SQLite.Net;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Xamarin.Forms;

namespace Velvetec.DataAccess
{
    /// <summary>
    /// App.DAUtil: the user's downloaded subjects and blueprints in the app database, and what
    /// a subject's question bank ("{pkg_id}.sqlite", attached as db2) holds for a blueprint.
    /// </summary>
    public class DataAccessUtil
    {
        static SQLiteConnection Open(string dbName = "") => DependencyService.Get<ISQLite>().GetMergeDBConnectionForSelectedDB(dbName);

        static int UserId => int.Parse(SharedPref.LoadApplicationProperty<string>("id"));

        /// <summary>The current user's packages whose question bank is downloaded.</summary>
        public List<package_master> GetAllSubjects()
        {
            var conn = Open();
            var list = conn.Query<package_master>("select * from db1.package_master where user_id = ? and download_status = 1", UserId);
            conn.Close();
            return list;
        }

        /// <summary>The current user's blueprints in the order saved; bpId 0 gives all of them.</summary>
        public List<blueprint_master> GetBluePrintList(int bpId)
        {
            var conn = Open();
            var list = bpId == 0
                ? conn.Query<blueprint_master>("select * from db1.blueprint_master where user_id = ? order by bp_id", UserId)
                : conn.Query<blueprint_master>("select * from db1.blueprint_master where user_id = ? and bp_id = ?", UserId, bpId);
            conn.Close();
            return list;
        }

        public List<blueprint_detail_master> GetBlueprintDetail(int bpId)
        {
            var conn = Open();
            var list = conn.Query<blueprint_detail_master>("select * from db1.blueprint_detail_master where bp_id = ?", bpId);
            conn.Close();
            return list;
        }

        public List<chapter_master> GetChaperList(int subjectId, string dbName)
        {
            var conn = Open(dbName);
            var list = conn.Query<chapter_master>("select * from db2.chapter_master order by orderNo");
            conn.Close();
            return list;
        }

        /// <summary>
        /// Each option question type ("O-n") of a chapter, or of the whole subject when
        /// allChapters, with how many questions the bank holds of it.
        /// </summary>
        public List<QuestionCount> GetQuestionTypeWithTotalQuestions(int subjectId, int chapterId, bool allChapters, string dbName)
        {
            var conn = Open(dbName);
            var list = conn.Query<QuestionCount>("select question_type, count(*) as question_count from db2.question_master"
                + " where question_type like 'O%' and (? or chapterId = ?) group by question_type order by question_type", allChapters, chapterId);
            conn.Close();
            return list;
        }

        public string FetchSubjectName(int subjectId)
        {
            var conn = Open();
            var name = conn.ExecuteScalar<string>("select pkg_name from db1.package_master where pkg_id = ?", subjectId.ToString());
            conn.Close();
            return name;
        }

        public void Savedata(blueprint_master blueprint) => Write(conn => conn.Insert(blueprint));

        public void EditBlueprintmaster(blueprint_master blueprint) => Write(conn => conn.Update(blueprint));

        public void SaveBlueprintDetail(blueprint_detail_master detail) => Write(conn => conn.Insert(detail));

        /// <summary>Updates a saved row; a row added while editing (id 0) is inserted.</summary>
        public void EditBlueprintDetail(blueprint_detail_master detail) => Write(conn => detail.id == 0 ? conn.Insert(detail) : conn.Update(detail));

        public void DeleteBluePrint(blueprint_master blueprint) => Write(conn => conn.Delete(blueprint));

        public void DeleteBluePrintFromDetailMaster(int bpId) => Write(conn => conn.Execute("delete from blueprint_detail_master where bp_id = ?", bpId));

        static void Write(System.Func<SQLiteConnection, int> write)
        {
            var conn = DependencyService.Get<ISQLite>().GetConnection();
            write(conn);
            conn.Close();
        }
    }
}
