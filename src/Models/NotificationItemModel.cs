/*
 * One notification with its type, description and time details as text and a strip colour; all are
 * plain auto-properties, so no setter raises PropertyChanged.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class NotificationItemModel : INotifyPropertyChanged
    {
        public string type { get; set; }
        public string description { get; set; }
        public string time_details { get; set; }
        public Color ItemStripColor { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
