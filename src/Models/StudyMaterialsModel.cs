/*
 * Shapes study material downloads: a root with an int code holds an observable list of groups,
 * each with an id, name and observable list of files. Each file carries a title, name, url and a
 * download flag that notifies bindings when set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    class StudyMaterialsModel
    {
        public StudyMaterialsModel()
        {
        }
    }

    public class Studymateriallist : INotifyPropertyChanged
    {
        public string title { get; set; }
        public string name { get; set; }
        public string url { get; set; }

        /// <summary>
        /// The backing store is itself a private auto-property rather than a field. The public
        /// property reads and writes it and raises IsNeedToDownloaded on every set, changed or not.
        /// </summary>
        private bool _isNeedToDownloaded{ get; set; }
        public bool IsNeedToDownloaded
        {
            get { return _isNeedToDownloaded; }
            set
            {
                _isNeedToDownloaded = value;
                OnPropertyChanged("IsNeedToDownloaded");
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

    public class StudyData
    {
        public string id { get; set; }
        public string name { get; set; }

        public ObservableCollection<Studymateriallist> studymateriallist { get; set; }
    }

    public class StudyMaterialsRootObject
    {
        public int code { get; set; }
        public ObservableCollection<StudyData> study_data { get; set; }
    }
}
