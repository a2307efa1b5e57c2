using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A question of a subject's question bank ({pkg_id}.sqlite). question_type is "O-n" for an
    /// option question worth n marks; answer is the number (1-4) of the right option.
    /// </summary>
    public class question_master
    {
        [PrimaryKey]
        public int _id { get; set; }
        public int subjectId { get; set; }
        public int chapterId { get; set; }
        public string chapter_name { get; set; }
        public int topicId { get; set; }
        public string topic { get; set; }
        public string question { get; set; }
        public string option1 { get; set; }
        public string option2 { get; set; }
        public string option3 { get; set; }
        public string option4 { get; set; }
        public string answer { get; set; }
        public string description { get; set; }
        public string question_type { get; set; }
        public string language { get; set; }
        public int level { get; set; }
    }
}
