/*
 * Models attendance grouped by course. Each group is an observable list of batch rows that also
 * carries the course name, the course id and an Expanded flag. A root type wraps a plain list of
 * these groups with a Success string.
 */
using Velvetec.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class AttendanceGroupModel : ObservableCollection<AttendanceItemModel>, System.ComponentModel.INotifyPropertyChanged
    {
        public string course_name { get; set; }
        public string course_id { get; set; }

        private bool _expanded;
        public bool Expanded
        {
            get { return this._expanded; }
            set
            {
                // Notifies only on a real change, so assigning the value it already has raises
                // nothing.
                if (this._expanded != value)
                {
                    this._expanded = value;
                    this.OnPropertyChanged("Expanded");
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

    }

    public class AttendanceGroupRootObject
    {
        public List<AttendanceGroupModel> Data { get; set; }
        public string Success { get; set; }
    }
}
