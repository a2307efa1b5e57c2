/*
 * Holds two plain data shapes for exam papers. One is a per-topic blueprint row with int counts of
 * questions. The other is a paper summary whose fields, including marks and question count, are
 * all kept as strings.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class ExamBlueprintModel
    {
        public ExamBlueprintModel()
        {
        }

        public int topic_id { get; set; }
        public int chapter_id { get; set; }
        public string pkg_id { get; set; }
        /// <summary>
        /// Both counts are ints, unlike the string ids and counts in ManagePaperModel.
        /// </summary>
        public int total_questions_of_topic { get; set; }
        public int target_questions { get; set; }

    }

    public class ManagePaperModel : INotifyPropertyChanged
    {
        public ManagePaperModel() { }

        public string id { get; set; }
        public string title { get; set; }
        public string course { get; set; }
        public string subject { get; set; }
        public string created_date { get; set; }
        public string totalMarks { get; set; }
        public string questionCount { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fills in the caller's member name when none is passed, and the null-conditional invoke
        /// skips raising when no handler is attached.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
