/*
 * Shapes per-student exam results. A root with an int code wraps an observable list of rows
 * holding names, photo and marks as strings, a percentage as both double and string, and two
 * bools.
 */
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class StudentResultModel
    {
        public StudentResultModel()
        {
        }

        public class StudentData
        {
            public string userid { get; set; }
            public string name { get; set; }
            public string first_name { get; set; }
            public string last_name { get; set; }
            public string profile_photo { get; set; }
            public string obtMarks { get; set; }
            public string totalMarks { get; set; }
            public double percent { get; set; }
            public string percentValue { get; set; }
            public string ItemIndex { get; set; }
            /// <summary>
            /// absent is a string while IsStudentAbsent is a bool; nothing here derives one from
            /// the other.
            /// </summary>
            public string absent { get; set; }
            public bool IsPercentLayout { get; set; }
            public bool IsStudentAbsent { get; set; }

        }

        public class StudentResultRootObject
        {

            public int code { get; set; }
            public ObservableCollection<StudentData> student_data { get; set; }

        }
    }
}
