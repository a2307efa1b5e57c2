/*
 * Describes one scheduled online exam as a flat record of course, batch, subject and paper ids and
 * names, dates, times, duration and marks, all as strings. Several bool flags let a view bind to
 * them for showing or hiding parts of an item. A nested root object wraps a string code with an
 * observable list of these records, so a bound list updates as items are added or removed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Velvetec.Models
{
    public class OnlineExamModel : INotifyPropertyChanged
    {
        public OnlineExamModel()
        {
        }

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
        /// <summary>
        /// The only list-valued field: one paper can name several subjects.
        /// </summary>
        public List<string> paper_subject { get; set; }
        public string totalMarks { get; set; }
        public string questionCount { get; set; }
        public string flag { get; set; }

        public string examDate { get; set; }
        public string exam_end_date { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }

        public int ItemIndex { get; set; }

        public string exam_duration { get; set; }
        public string negative_marks { get; set; }
        public string ExamTitle { get; set; }

        public bool IsPublishedVisible { get; set; }
        public bool IsDraftedVisible { get; set; }
        public bool IsStartedVisible { get; set; }
        public bool IsArrowVisible { get; set; }
        public bool IsPaperNameVisible { get; set; }

        #region INotifyPropertyChanged implementation 
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the caller's member name; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public class OnlineExamRootObject
        {
            public string code { get; set; }
            public ObservableCollection<OnlineExamModel> result { get; set; }
        }

        public bool IsCancelExamVisible { get; set; }
    }
}
