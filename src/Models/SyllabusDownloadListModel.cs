/*
 * Shapes a list of downloadable packages: a root with an int code and a list of rows, each with
 * string id, name, version, link and index plus an int download status.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Velvetec.Models
{
    public class PackageDataModel : INotifyPropertyChanged
    {
        public string package_id { get; set; }
        public string package_name { get; set; }
        public string version { get; set; }
        public string link { get; set; }
        public string index { get; set; }
        /// <summary>
        /// downloadStatus is an auto-property, so a new value reaches a bound view only if
        /// OnPropertyChanged is called for it.
        /// </summary>
        public int downloadStatus { get; set; }

        #region INotifyPropertyChanged implementation 
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }


    public class PackageData
    {
        public int code { get; set; }
        public List<PackageDataModel> package_data { get; set; }
    }
}
