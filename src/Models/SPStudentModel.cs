/*
 * Describes one student row with string ids, names and a photo path plus an item index, and nests
 * a root object pairing a Success string with an observable list of these rows.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Velvetec.Models
{
    public class SPStudentModel : INotifyPropertyChanged
    {
        public string userid { get; set; }
        public string id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        /// <summary>
        /// full_name is its own field beside first_name and last_name; nothing here builds it from
        /// them.
        /// </summary>
        public string full_name { get; set; }
        public string profile_photo { get; set; }

        public string item_index { get; set; }

        #region INotifyPropertyChanged implementation 
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public class SPStudentModelRootObject
        {
            public ObservableCollection<SPStudentModel> Data { get; set; }
            public string Success { get; set; }
        }
    }
}
