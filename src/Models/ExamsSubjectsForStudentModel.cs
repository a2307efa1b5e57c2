/*
 * A student's exams with per-subject results, with every type nested inside one container class. A
 * root with a numeric code holds exam entries. Each entry carries marks, a percentage, result text
 * and visibility flags plus its subject list. Each subject holds dates, times, marks, and absence
 * and result flags.
 */
using System.Collections.Generic;

namespace Velvetec.Models
{
    public class ExamsSubjectsForStudentModel
    {
        /// <summary>
        /// Outside this class the bare name Subject resolves to the top-level
        /// Velvetec.Models.Subject, so qualify this one.
        /// </summary>
        public class Subject
        {
            public string subject_name { get; set; }
            public string date { get; set; }
            public string startTime { get; set; }
            public string endTime { get; set; }
            public string examMarks { get; set; }
            public string obtMarks { get; set; }
            public string persent { get; set; }
            public string subjectId { get; set; }
            public string examDate { get; set; }
            public string subjectName { get; set; }
            public string absent { get; set; }
            /// <summary>
            /// These flags are independent plain values; nothing here keeps IsResultNotDeclared the
            /// opposite of IsResultDeclared or keeps IsStudentAbsent in step with absent.
            /// </summary>
            public bool IsShowPercentLayout { get; set; }
            public bool IsStudentAbsent { get; set; }
            public bool IsResultDeclared { get; set; }
            public bool IsResultNotDeclared { get; set; }

            public string StateIcon
            {
                get
                {
                    // Same mapping as the top-level Subject: not declared gives ic_point_new.png,
                    // declared gives ic_green.png.
                    return !IsResultDeclared ? "ic_point_new.png" : "ic_green.png";
                }
            }
        }

        public class ExamsSubjectsDatum
        {
            public string result { get; set; }
            public string examName { get; set; }
            public int obtMarks { get; set; }
            public int totalMarks { get; set; }
            public string percent { get; set; }
            public string examinationId { get; set; }
            public string startDate { get; set; }
            public string endDate { get; set; }
            /// <summary>
            /// Inside this container the bare name Subject resolves to the nested class above, so
            /// this list holds the student-side subjects.
            /// </summary>
            public List<Subject> subjects { get; set; }
            public string examinationName { get; set; }
            public bool IsShowPercentageLayout { get; set; }
            public bool IsListviewContainerVisible { get; set; }
            public bool IsNoDataFound { get; set; }
        }

        public class ExamsSubjectsRootObject
        {
            public int code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<ExamsSubjectsDatum> data { get; set; }
        }
    }
}
