/*
 * Models one expandable chapter group in a question-selection list. The group itself is an
 * observable collection of topic items and adds selection state that picks a three-way check icon.
 * Setting IsSelected or isPartialPresent to a new value raises change notifications, so a bound
 * icon re-reads StateIcon.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class PESelectQueGroupModel : ObservableCollection<PESelectQueItemModel>, INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Chapter_Name { get; set; }
        public string language { get; set; }

        public string GroupIndex { get; set; }
        public bool IsExpand { get; set; }

        bool _isPartialPresent;
        public bool isPartialPresent
        {
            get { return _isPartialPresent; }
            set
            {
                // Returns early when the value is unchanged, so reassigning the same state raises
                // no notifications.
                if (_isPartialPresent == value) return;
                _isPartialPresent = value;

                OnPropertyChanged("IsPresent");
                OnPropertyChanged("StateIcon");
            }
        }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;

                OnPropertyChanged("IsPresent");
                OnPropertyChanged("StateIcon");
            }
        }

        public string StateIcon
        {
            get {
                // Selected wins over partial: when IsSelected is true the full check shows
                // regardless of isPartialPresent. For example, IsSelected false and
                // isPartialPresent true gives the gray icon, and both false gives the empty box.
                if (IsSelected == false)
                    return isPartialPresent ? "ic_check_gray.png" : "ic_check_box.png";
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
