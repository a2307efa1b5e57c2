using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// How many questions of one type ("O-n", n marks each) a blueprint takes from one chapter.
    /// </summary>
    public class blueprint_detail_master
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int bp_id { get; set; }
        public int subject_id { get; set; }
        public int chapter_id { get; set; }
        public string question_type { get; set; }
        public int total_question { get; set; }
        public int standard_id { get; set; }
        public int marks { get; set; }
        public string created_date { get; set; }
        public string modified_date { get; set; }
    }
}
