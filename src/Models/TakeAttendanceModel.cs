/*
 * Models one student in an attendance list, with ids, name, image URL, status text and item index,
 * and a presence flag that picks a checkbox icon and notifies bindings when it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class TakeAttendanceModel : INotifyPropertyChanged
    {
        public string User_Id { get; set; }
        public string Student_Id { get; set; }
        public string Student_Name { get; set; }
        public string Student_ImageURL { get; set; }
        public string Student_status { get; set; }

        public string ItemIndex { get; set; }


        bool _isPresent;
        public bool IsPresent
        {
            get { return _isPresent; }
            set
            {
                // Returns early on an unchanged value, so only real toggles fire IsPresent and
                // StateIcon.
                if (_isPresent == value) return;
                _isPresent = value;

                OnPropertyChanged("IsPresent");
                OnPropertyChanged("StateIcon");
            }
        }

        public string StateIcon
        {
            get
            {
                // Not present shows the empty box, present the check mark.
                if (IsPresent == false)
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
