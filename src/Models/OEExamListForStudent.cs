namespace Velvetec.Models
{
    /// <summary>
    /// An online exam in the student's list, as read from the exam-list reply. status "1" means
    /// completed; index is the row's place in its sorted list.
    /// </summary>
    public class OEExamListForStudent
    {
        public string id { get; set; }
        public string course { get; set; }
        public string course_id { get; set; }
        public string batch { get; set; }
        public string batch_id { get; set; }
        public string subject { get; set; }
        public string subject_id { get; set; }
        public string paper_id { get; set; }
        public string paper_name { get; set; }
        public string paper_course { get; set; }
        public string paper_subject { get; set; }
        public string examDate { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string exam_datetime { get; set; }
        public string exam_duration { get; set; }
        public string totalMarks { get; set; }
        public string questionCount { get; set; }
        public string flag { get; set; }
        public string status { get; set; }
        public int index { get; set; }

        /// <summary>The row's Start button shows while the exam can be started now (flag "1").</summary>
        public bool isVisibleStartBtn => flag == "1";
    }
}
