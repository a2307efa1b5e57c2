/*
 * Shapes a list of subject-wise online exam results: a root with a string code and an observable
 * list of entries, each with course, batch, subject, marks and timing strings plus a percentage
 * held as both double and string.
 */
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class OESubwiseExamResultModel
    {
        public OESubwiseExamResultModel()
        {
        }

        public class OEResult
        {
            public string id { get; set; }
            public string course { get; set; }
            public string batch { get; set; }
            public string subject { get; set; }
            public string totalMarks { get; set; }
            public string examDate { get; set; }
            public string startTime { get; set; }
            public string endTime { get; set; }
            public string get_marks { get; set; }
            public double percentage { get; set; }
            public string percentageString { get; set; }
        }



        public class OESubwiseExamResultRootObject
        {
            /// <summary>
            /// code is a string here, while several other roots in this namespace use int.
            /// </summary>
            public string code { get; set; }
            public ObservableCollection<OEResult> result { get; set; }

        }

    }
}
