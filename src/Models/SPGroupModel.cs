/*
 * Models a course group in a grouped list. SPGroupModel is an observable collection of batch items
 * with an id, course name, index and batch count, while SPItemModel carries a batch name, id and
 * background colour. SPGroupRootObject holds a Success string and a list of AttendanceGroupModel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class SPGroupModel : ObservableCollection<SPItemModel>,INotifyPropertyChanged
    {
        public string Id { get; set; }

        public string Course_Name { get; set; }
        public string GroupIndex { get; set; }
        public int BatchCount { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class SPGroupRootObject
    {
        public List<AttendanceGroupModel> Data { get; set; }
        public string Success { get; set; }
    }


    public class SPItemModel
    {
        public SPItemModel()
        {
        }

        /// <summary>
        /// ItemBGColor is a Xamarin.Forms Color, so a view can bind a row background directly to
        /// it.
        /// </summary>
        public Color ItemBGColor { get; set; }
        public string Batch_Name { get; set; }
        public string Id { get; set; }

        #region INotifyPropertyChanged implementation 
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion



    }


}
