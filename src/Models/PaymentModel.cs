/*
 * Shapes a payment response: an int code with an observable list of amounts, each a row of strings
 * that also carries selection state for a checkbox-style list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class PaymentModel
    {
        public int code { get; set; }

        public ObservableCollection<PaymentAmount> Result { get; set; }
    }

    public class PaymentAmount : INotifyPropertyChanged
    {
        public string code { get; set; }
        public string amount { get; set; }
        public string description { get; set; }
        public string lastdate { get; set; }
        public string actual_amount { get; set; }
        bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // There is no equality check, so every assignment, even of the same value, raises
                // both notifications.
                _isSelected = value;

                OnPropertyChanged("IsSelected");
                OnPropertyChanged("Icon");
            }
        }

        public string Icon
        {
            get
            {
                // Icon maps false to the empty box and true to the check mark.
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
