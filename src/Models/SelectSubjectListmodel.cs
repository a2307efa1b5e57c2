/*
 * Shapes a subject list response: an int code and an observable list of id-and-name pairs.
 */
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class SubjectListmodel
    {
      
        public int code { get; set; }
        public ObservableCollection<Datum> data { get; set; }

    }

    public class Datum
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
