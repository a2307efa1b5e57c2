/*
 * One exam result record. It holds integer marks and string marks, a percentage in two separately
 * named string fields, timing strings and a list of subjects. A nested root type wraps an
 * observable collection of these records.
 */
using Velvetec.Helpers;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class ExamDetail
    {
        public string examName { get; set; }
        /// <summary>
        /// obtMarks and totalMarks are integers, while obtainMarks and examMarks hold text; nothing
        /// ties the two pairs together.
        /// </summary>
        public int obtMarks { get; set; }
        public int totalMarks { get; set; }
        public string percent { get; set; }
        public string examinationId { get; set; }
        public string subject_name { get; set; }
        public string date { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string time { get; set; }
        public string examMarks { get; set; }
        public string obtainMarks { get; set; }
        public string persent { get; set; }
        public System.Collections.Generic.List<SPPersonalinfo.Subject> subjects { get; set; }
        public class ExamDetailRootObject
        {
            public ObservableCollection<ExamDetail> exam_details { get; set; }
        }

    }
}
