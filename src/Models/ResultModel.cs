/*
 * Shapes an exam result: a root with a string code wraps a Results object holding the student
 * count, rank, one exam-wide summary and a per-subject list. The summary and each subject entry
 * repeat the same score breakdown of correct, incorrect and unattempted counts, marks, accuracy,
 * timing and percentage, all as strings, plus a solution_flag bool.
 */
using System.Collections.Generic;

namespace Velvetec.Models
{
    public class ResultModel
    {
        public string code { get; set; }
        public Results result { get; set; }
    }

    public class Results
    {
        /// <summary>
        /// student_count is an int while rank is a string.
        /// </summary>
        public int student_count { get; set; }
        public string rank { get; set; }
        public Exam exam { get; set; }
        public List<SubjectList> subjects { get; set; }
    }

    public class SubjectList
    {
        public string pm_subject { get; set; }
        public string subjectName { get; set; }
        public string correct_count { get; set; }
        public string incorrect_count { get; set; }
        public string unattempetd { get; set; }
        public string totalMarks { get; set; }
        public string get_marks { get; set; }
        public string positive_marks { get; set; }
        public string negativeMarks { get; set; }
        public string accuracy { get; set; }
        public string avg_time_ques_sec { get; set; }
        public string percentage { get; set; }
        public string time_taken { get; set; }
       

        /// <summary>
        /// solution_flag is held per subject as well as on Exam, so each subject can carry its own
        /// value.
        /// </summary>
        public bool solution_flag { get; set; }

        /// <summary>
        /// index is an int with no counterpart on Exam.
        /// </summary>
        public int index { get; set; }
    }

    public class Exam
    {
        public string rankUser { get; set; }
        public string examDate { get; set; }
        public string exam_duration { get; set; }
        public string time_taken { get; set; }
        public string correct_count { get; set; }
        public string incorrect_count { get; set; }
        public string unattempetd { get; set; }
        public string totalMarks { get; set; }
        public string get_marks { get; set; }
        public string positive_marks { get; set; }
        public string negativeMarks { get; set; }
        public string accuracy { get; set; }
        public string avg_time_ques_sec { get; set; }
        public string percentage { get; set; }
        public bool solution_flag { get; set; }
    }
}
