using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A saved exam blueprint (app database). pkg_id and subject_id hold the comma separated ids
    /// of its subjects; dates are timestamps as text.
    /// </summary>
    public class blueprint_master
    {
        [PrimaryKey, AutoIncrement]
        public int bp_id { get; set; }
        public string bp_title { get; set; }
        public string pkg_id { get; set; }
        public string subject_id { get; set; }
        public int user_id { get; set; }
        public int grand_total { get; set; }
        public int total_questions { get; set; }
        public bool is_forallchapter { get; set; }
        public string created_date { get; set; }
        public string modified_date { get; set; }
    }
}
