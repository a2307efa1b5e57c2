/*
 * News items. A root with a numeric code holds entries with a message, description, date and strip
 * colour. Each entry has an expand state, and a change to it also refreshes an arrow icon.
 */
using Velvetec.Helpers;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class NewsAndEventModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<EventList> data { get; set; }
    }

    public class EventList : INotifyPropertyChanged
    {
        private bool _isExpanded;
        public EventList()
        { }
        /// <summary>
        /// Copies all five members, including the expand state, so the new item toggles
        /// independently of e.
        /// </summary>
        public EventList(EventList e)
        {
            this.message = e.message;
            this.description = e.description;
            this.date = e.date;
            this.ItemStripColor = e.ItemStripColor;
            this.IsExpanded = e.IsExpanded;
        }

        public string message { get; set; }
        public string description { get; set; }
        public string date { get; set; }
        public Color ItemStripColor { get; set; }
        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                this._isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
                // StateIcon is computed from IsExpanded and has to be announced with it for a
                // bound arrow to update.
                this.OnPropertyChanged("StateIcon");
            }
        }

        public String StateIcon
        {
            get
            {
                // Collapsed gives the down arrow, expanded gives the up arrow.
                return !this.IsExpanded ? SVGPaths.ic_downarrow : SVGPaths.ic_uparrow;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
