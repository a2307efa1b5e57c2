/*
 * Exam schedule data. A root with a numeric code and a template selector string holds exams. Each
 * exam holds its subjects and two visibility flags, and each subject maps its result-declared flag
 * to a status icon.
 */
using System.Collections.Generic;

namespace Velvetec.Models
{
    class ExamSubjectModel
    {
    }

    public class Subject
    {
        public string result { get; set; }
        public string subjectId { get; set; }
        public string examDate { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string subjectName { get; set; }
        public bool IsResultDeclared { get; set; }

        public string StateIcon
        {
            get
            {
                // An undeclared result shows ic_point_new.png and a declared one ic_green.png;
                // IsResultDeclared raises no event, so a bound icon reflects only the value
                // present when it was read.
                return !IsResultDeclared ? "ic_point_new.png" : "ic_green.png";
            }
        }
    }

    public class ExamDatum
    {
        public string examinationId { get; set; }
        public string examinationName { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public List<Subject> subjects { get; set; }
        public bool IsListviewVisible { get; set; }
        public bool IsNoDataFound { get; set; }
    }

    public class ExamRootObject
    {
        public int code { get; set; }
        public string templateSelector { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ExamDatum> data { get; set; }
    }
}
