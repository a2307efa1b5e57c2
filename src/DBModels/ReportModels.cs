namespace Velvetec.DBModels
{
    /// <summary>
    /// A subject's share of marks over the user's non-practice exams, in percent.
    /// </summary>
    public class SubjectReportModel
    {
        public string pkg_id { get; set; }
        public string pkg_name { get; set; }
        public double percentage { get; set; }
    }

    /// <summary>
    /// A chapter's share of marks; percentage_string is the text shown beside its bar.
    /// </summary>
    public class ChapterReportModel
    {
        public string chapterId { get; set; }
        public string chapter_name { get; set; }
        public string language { get; set; }
        public double percentage { get; set; }
        public string percentage_string { get; set; }
    }

    /// <summary>
    /// A topic's share of marks; percentage_string is the text shown beside its bar.
    /// </summary>
    public class TopicReportModel
    {
        public string topic { get; set; }
        public string language { get; set; }
        public double percentage { get; set; }
        public string percentage_string { get; set; }
    }
}
