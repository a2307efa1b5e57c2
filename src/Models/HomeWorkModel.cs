/*
 * Homework listings. A root with a numeric code holds homework entries. Each entry has title,
 * description, course, batch and subject names and ids, raw and formatted dates, and a list of
 * image strings. Each entry also has two notifying role flags, a nested assessment record and a
 * set of action flags.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Velvetec.Models
{
    public class HomeWorkModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<HomeWork> data { get; set; }
    }

    public class HomeWork : INotifyPropertyChanged
    {
        private bool _isShowTeacher;
        private bool _isShowStudent;
        public string id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string subject_name { get; set; }
        public string course_name { get; set; }
        public string batch_name { get; set; }
        public string homework_date { get; set; }
        public string due_date { get; set; }
        /// <summary>
        /// The formatted dates are separate fields; nothing here derives them from homework_date or
        /// due_date.
        /// </summary>
        public string homwork_formatted_date { get; set; }
        public string due_formatted_date { get; set; }
        public string batch_id { get; set; }
        public string subject_id { get; set; }
        public List<string> images { get; set; }
        /// <summary>
        /// Nothing in this class creates assesment or actions, so both stay null until assigned.
        /// </summary>
        public Assesment assesment { get; set; }
        public Actions actions { get; set; }

        public bool IsShowTeacher
        {
            get
            {
                return _isShowTeacher;
            }
            set
            {
                _isShowTeacher = value;
                // Raised on every assignment, even when the value does not change; IsShowStudent
                // works the same way and is set independently.
                OnPropertyChanged("IsShowTeacher");
            }
        }

        public bool IsShowStudent
        {
            get
            {
                return _isShowStudent;
            }
            set
            {
                _isShowStudent = value;
                OnPropertyChanged("IsShowStudent");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Assesment
    {
        public string student_id { get; set; }
        public string homework_status { get; set; }
        public string homework_id { get; set; }

        public string imageset { get; set; }
        /// <summary>
        /// Two separate plain flags; nothing keeps exactly one of them true.
        /// </summary>
        public bool IsSvgImageShow { get; set; }
        public bool IsNormalImageShow { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Three plain boolean flags, edit, delete and assesment, each false until set.
    /// </summary>
    public class Actions
    {
        public bool edit { get; set; }
        public bool delete { get; set; }
        public bool assesment { get; set; }
    }
}
