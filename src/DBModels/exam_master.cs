using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// One practice exam taken on the device. subject_id is a comma separated list of subject
    /// ids; exam_date is a timestamp and time_duration a number of seconds, both as text.
    /// </summary>
    public class exam_master
    {
        [PrimaryKey, AutoIncrement]
        public int exam_id { get; set; }
        public int user_id { get; set; }
        public string subject_id { get; set; }
        public int bp_id { get; set; }
        public string exam_date { get; set; }
        public string time_duration { get; set; }
        public int marks { get; set; }
        public int ispractice { get; set; }
        public int total_questions { get; set; }
        public int total_marks_got { get; set; }
        public int total_correct_question { get; set; }
        public int attempted_questions { get; set; }
        public int total_skip_count { get; set; }
        public int help_taken_count { get; set; }
        public int total_time_taken { get; set; }
    }
}
