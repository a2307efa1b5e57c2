using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// One question of a practice exam and how it was answered. _id is set by the caller (exam
    /// id followed by question id); pkg_id is the subject whose question bank holds question_id.
    /// </summary>
    public class exam_questions_master
    {
        [PrimaryKey]
        public long _id { get; set; }
        public int exam_id { get; set; }
        public int question_id { get; set; }
        public int pkg_id { get; set; }
        public int topic_id { get; set; }
        public int level { get; set; }
        public int marks { get; set; }
        public int right_ans { get; set; }
        public int getmarks { get; set; }
        public string description { get; set; }
        public int ans_given { get; set; }
        public int is_correct { get; set; }
        public int is_skip { get; set; }
        public int help_taken { get; set; }
        public int time_taken { get; set; }
        public string modified_date { get; set; }
    }
}
