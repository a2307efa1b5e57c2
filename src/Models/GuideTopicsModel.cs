using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models.GuideTopicsModel
{
    /// <summary>
    /// One topic of a guide chapter. IsDownloaded is true while no local copy of its PDF exists
    /// (the list shows the download icon then), and raises a change on every set.
    /// </summary>
    public class TopicsResult : INotifyPropertyChanged
    {
        public string id { get; set; }
        public string topic { get; set; }
        public string language { get; set; }

        private bool _isDownloaded;
        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set
            {
                _isDownloaded = value;
                OnPropertyChanged("IsDownloaded");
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

    /// <summary>
    /// Reply of /Studymaterial/Gettopics: an int code plus the chapter's topics.
    /// </summary>
    public class GuideTopicsRootObject
    {
        public int code { get; set; }
        public ObservableCollection<TopicsResult> result { get; set; }
    }
}
