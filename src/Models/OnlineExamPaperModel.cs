/*
 * Online exam data types, each grouped inside a container class. They cover course and batch
 * results, per-student exam results with marks, percentage and rank, exam papers with subjects and
 * counts, and per-subject performance percentages. Each container nests its own root type, which
 * pairs a code with an observable collection.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Velvetec.Models
{
    public class OECourseBatchModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Nested Batch, distinct from the top-level Velvetec.Models.Batch; qualify it outside this
        /// class.
        /// </summary>
        public class Batch
        {
            public string id { get; set; }
            public string batch_name { get; set; }
            /// <summary>
            /// CourseBatch is a plain field; nothing here builds it from batch_name.
            /// </summary>
            public string CourseBatch { get; set; }
        }

        public class Result
        {
            public string id { get; set; }
            public string course_name { get; set; }
            public string name { get; set; }
            public string batch_name { get; set; }
        }

        public class CourseBatchRootObject
        {
            public int code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<Result> result { get; set; }
        }

        /// <summary>
        /// The container's event does not cover its nested types, which implement no change
        /// notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    internal class OEExamResultModel
    {
        public class OEExamResultRootObject
        {
            public int code { get; set; }
            /// <summary>
            /// The rows are instances of the enclosing OEExamResultModel, and total_attendents
            /// travels beside them as a string.
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<OEExamResultModel> result { get; set; }
            public string total_attendents { get; set; }
        }

        public string user_id { get; set; }
        /// <summary>
        /// result, absent and rank are integers that this class does not interpret.
        /// </summary>
        public int result { get; set; }
        public string name { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string profile_photo { get; set; }
        public string obtMarks { get; set; }
        public string totalMarks { get; set; }
        /// <summary>
        /// The percentage exists both as a float and as a preformatted string; nothing here keeps
        /// the two in step.
        /// </summary>
        public float percent { get; set; }
        public string percentWithSign { get; set; }
        public int absent { get; set; }
        public int rank { get; set; }
        /// <summary>
        /// These display flags are plain values set independently of absent.
        /// </summary>
        public bool IsPercentageView { get; set; }
        public bool IsStudentAbsent { get; set; }
    }

    public class OEPaperModel : INotifyPropertyChanged
    {
        public class OEPaperListModel
        {
            public string id { get; set; }
            public string course { get; set; }
            /// <summary>
            /// subject is a list of strings, while totalMarks and questionCount are text rather
            /// than numbers.
            /// </summary>
            public List<string> subject { get; set; }
            public string title { get; set; }
            public string totalMarks { get; set; }
            public string questionCount { get; set; }

        }

        public class OEPaperRootObject
        {
            /// <summary>
            /// Here code is a string, unlike the integer code in CourseBatchRootObject and
            /// OEExamResultRootObject.
            /// </summary>
            public string code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<OEPaperListModel> result { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class OEPerformanceModel
    {
        public class OEPerformanceResult
        {
            public string subject_id { get; set; }
            public string subject { get; set; }
            /// <summary>
            /// percentage is a double here, where other result types keep their percentages as a
            /// float or as text.
            /// </summary>
            public double percentage { get; set; }
        }

        public class OEPerformanceRootObject
        {
            public string code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<OEPerformanceResult> result { get; set; }
        }
    }
}
