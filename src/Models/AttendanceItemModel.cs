/*
 * One batch row inside an attendance group: batch name and id, present and absent counts as
 * strings, a strip colour and the group index as text.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class AttendanceItemModel : INotifyPropertyChanged
    {
        public Color ItemStripColor { get; set; }
        public String batch_name { get; set; }
        public String batch_id { get; set; }

        public String AbsentStudents { get; set; }
        public String PresentStudents { get; set; }
        public string groupIndex { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// No setter in this class calls this, so property changes after binding are not announced
        /// unless a subclass raises them.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
