/*
 * Homework assessment sheet. A root with a numeric code holds one entry per student with name,
 * uid, photo and status text. Each entry also has a done flag that drives a checkbox icon through
 * change notifications.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static Velvetec.Models.OEPaperModel;

namespace Velvetec.Models
{
    public class HomeWorkAssesmentModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<DetailAssess> data { get; set; }
       
    }

    public  class DetailAssess : INotifyPropertyChanged
    {
       /// <summary>
       /// Public field, so writing it directly skips both notifications that the HomeWorkDone
       /// setter raises.
       /// </summary>
       public bool _homeWorkDone;
        public string name { get; set; }
        public string uid { get; set; }
        public  string photo { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Done maps to ic_check.png, otherwise ic_check_box.png.
        /// </summary>
        public string CheckedIcon { get { return HomeWorkDone ? "ic_check.png" : "ic_check_box.png"; } }
        public string ItemIndex { get; set; }

        public bool HomeWorkDone
        {
            get
            {
                return _homeWorkDone;
            }

            set
            {
                _homeWorkDone = value;
                // CheckedIcon is announced before HomeWorkDone, on every set, including sets to
                // the current value.
                NotifyPropertyChanged("CheckedIcon");
                NotifyPropertyChanged("HomeWorkDone");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
