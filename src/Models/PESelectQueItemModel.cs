/*
 * Models one selectable topic row inside a chapter group, carrying ids, indexes and language as
 * strings plus references to a question_master and a chapter_master record. Toggling IsSelected
 * notifies bindings of both the flag and its derived StateIcon.
 */
using Velvetec.DBModels;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class PESelectQueItemModel : INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Topic_Name { get; set; }
        public string ItemIndex { get; set; }
        public string GroupIndex { get; set; }
        public string language { get; set; }


        public question_master TopicMasterObj { get; set; }
        public chapter_master ChpterMasterObj { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Skips work when the value is unchanged, so repeated assignments don't re-fire
                // notifications.
                if (_isSelected == value) return;
                _isSelected = value;

                OnPropertyChanged("IsSelected");
                OnPropertyChanged("StateIcon");
            }
        }

        public string StateIcon
        {
            get
            {
                // Two-state icon: empty box when not selected, check mark when selected.
                if (IsSelected == false)
                    return "ic_check_box.png";
                else
                    return "ic_check.png";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
