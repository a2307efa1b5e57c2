/*
 * Models one selectable row in a list picker, holding display text, ids, an index, language and a
 * blueprint_master record, with selection state that drives a checkbox icon.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class SelectionFromListModel : INotifyPropertyChanged
    {
        public Velvetec.DBModels.blueprint_master bluePrintMaster { get; set; }
        public string Text { get; set; }
        public string Id { get; set; }
        public int SelectedIndex { get; set; }
        public int chapterId { get; set; }
        public string language { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check, so every assignment raises the IsSelected and Icon
                // notifications even if the value is unchanged.
                _isSelected = value;

                OnPropertyChanged("IsSelected");
                OnPropertyChanged("Icon");
            }
        }

        public string Icon
        {
            get
            {
                // False shows the empty box, true the check mark.
                if (IsSelected == false)
                    return "ic_check_box.png";
                else
                    return "ic_check.png";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
