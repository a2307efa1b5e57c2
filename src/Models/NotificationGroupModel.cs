/*
 * Notifications grouped by date. Each group is an observable list of notification items and
 * carries its date as a string. Item additions and removals are reported through the collection's
 * own change events.
 */
using System;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class NotificationGroupModel : System.Collections.ObjectModel.ObservableCollection<NotificationItemModel>, System.ComponentModel.INotifyPropertyChanged
    {
        public String Date { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
