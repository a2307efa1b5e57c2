/*
 * Faculty directory data. A root with a numeric code holds faculty entries, each with photo, name,
 * designation, education, subjects, work experience and description text. Each entry also has
 * three display flags that announce their changes.
 */
using System.ComponentModel;

namespace Velvetec.Models
{
    public class FacultiesDataModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Facultieslist> data { get; set; }
    }

    public class Facultieslist
    {
        /// <summary>
        /// Backing values for IsSubEdu, IsDes and IsExperiance; none of them is derived from the
        /// text fields.
        /// </summary>
        private bool _isSubEdu;
        private bool _isdes;
        private bool _experiance;
        public string id { get; set; }
        public string photo { get; set; }
        public string name { get; set; }
        public string designation { get; set; }
        public string education { get; set; }
        public string subjects { get; set; }
        public string work_experience { get; set; }
        public string desc { get; set; }

        public bool IsSubEdu
        {
            get
            {
                return _isSubEdu;
            }
            set
            {
                _isSubEdu = value;
                // Each of the three flag setters raises its own name on every assignment,
                // including repeats of the same value.
                OnPropertyChanged("IsSubEdu");
            }
        }

        public bool IsDes
        {
            get
            {
                return _isdes;
            }
            set
            {
                _isdes = value;
                OnPropertyChanged("IsDes");
            }
        }

        public bool IsExperiance
        {
            get
            {
                return _experiance;
            }
            set
            {
                _experiance = value;
                OnPropertyChanged("IsExperiance");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only by the three flag setters; the text fields are plain auto-properties and
        /// raise nothing.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
