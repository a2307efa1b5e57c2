/*
 * Shapes a site pages response: an int code with an observable list of id and description pairs.
 */
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class SitepagesMpdel
    {
        public int code { get; set; }
        public ObservableCollection<CommomModel> data { get; set; }
    }

    public class CommomModel
    {
        public string id { get; set; }
        public string desc { get; set; }
    }
}
