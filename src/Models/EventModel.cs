/*
 * Events grouped by category. A root holds a collection of groups, and each group holds an id, a
 * name, an observable collection of events and two visibility flags. Each event carries dates,
 * times, a strip colour and an expand state, and a change to that state also refreshes its arrow
 * icon.
 */
using Velvetec.Helpers;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    class EventsModel
    {
    }

    public class Event: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsExpanded; in this class only the property writes it, so both
        /// notifications fire with every change.
        /// </summary>
        private bool _isExpanded;
        public int id { get; set; }
        public string title { get; set; }

        public string desc { get; set; }
        public string start_time { get; set; }

        public string start_date { get; set; }

        public string end_time { get; set; }

        public string end_date { get; set; }

        public Color ItemStripColor { get; set; }

        public Event()
        {
        }

        /// <summary>
        /// Builds a separate instance from the id, text, dates, colour and expand state of eve, so
        /// toggling one leaves the other unchanged.
        /// </summary>
        public Event(Event eve)
        {
           this.id = eve.id;
           this.title = eve.title;
           this.desc = eve.desc;
           this.start_time = eve.start_time;
           this.start_date = eve.start_date;
           this.end_time = eve.end_time;
           this.end_date = eve.end_date;
           this.ItemStripColor = eve.ItemStripColor;
           // Assigned through the property, so the copy raises its own change events, which reach
           // no handler because none can be attached inside the constructor.
           this.IsExpanded = eve.IsExpanded;
        }

        public bool IsExpanded
        {
            get { return this._isExpanded; }
            set
            {
                this._isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
                // StateIcon is computed from IsExpanded, so it has to be announced here or a bound
                // arrow keeps showing the old direction.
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

    public class EventData
    {
        public string id { get; set; }
        public string name { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Event> events { get; set; }
        /// <summary>
        /// These two flags are set independently; nothing here keeps one the opposite of the other.
        /// </summary>
        public bool IsListviewVisible { get; set; }
        public bool IsNoDataFound { get; set; }
    }


    public class EventRootObject
    {
        public System.Collections.ObjectModel.ObservableCollection<EventData> event_data { get; set; }
        
    }
}
