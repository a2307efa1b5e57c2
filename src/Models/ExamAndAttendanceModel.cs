/*
 * Course-wise batch lists. A root with a numeric code holds courses, and each course holds its
 * batches. Each batch carries a selection flag, and a checkbox icon follows that flag through
 * change notifications.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class CourseWiseBatchListModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<CourseData> course_data { get; set; }
    }
    public class CourseData
    {
        public string id { get; set; }
        public string course_name { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Batch> batch { get; set; }
    }

   
    public class Batch : INotifyPropertyChanged
    {
        private bool _isSelected;
        public String id { get; set; }
        public String batch_name { get; set; }
        /// <summary>
        /// CourseAndBatch and CourseId are plain settable fields next to id and batch_name; nothing
        /// here fills them from the owning CourseData.
        /// </summary>
        public String CourseAndBatch { get; set; }
        public String CourseId { get; set; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                // Icon depends on IsSelected, so both names are raised on each set, even when the
                // value is unchanged.
                OnPropertyChanged("Icon");
            }
        }

        public string Icon
        {
            get
            {
                // Selected maps to ic_check.png, anything else to ic_check_box.png.
                if (IsSelected)
                {
                    return "ic_check.png";
                }
                else
                { return "ic_check_box.png";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
