/*
 * Models one selectable subject row with an id, name and item index, where setting IsSelected
 * notifies bindings of both the flag and the StateIcon derived from it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class SubjectsModel : INotifyPropertyChanged
    {
        public string subject_id { get; set; }
        public string subject_name { get; set; }
        public string ItemIndex { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check, so each set raises both notifications even when the
                // value stays the same.
                _isSelected = value;

                OnPropertyChanged("IsSelected");
                OnPropertyChanged("StateIcon");
            }
        }

        public string StateIcon
        {
            get
            {
                // False gives the empty box image, true the check mark.
                if (IsSelected == false)
                    return "ic_check_box.png";
                else
                    return "ic_check.png";
            }
        }

        #region INotifyPropertyChanged implementation 
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
