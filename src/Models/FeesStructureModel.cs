/*
 * A fee category with its amount as text, plus a nested root that wraps an observable collection
 * of these under a numeric code.
 */
namespace Velvetec.Models
{
    public class FeesStructureModel
    {
        public string amount { get; set; }
        public string category { get; set; }

        public class FeesStructureRootObject
        {
            public int code { get; set; }
            public System.Collections.ObjectModel.ObservableCollection<FeesStructureModel> result { get; set; }
        }
    }
}
