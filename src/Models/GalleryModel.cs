/*
 * Gallery listing: a numeric code and an observable collection of entries that carry only a name.
 */
namespace Velvetec.Models
{
    public class GalleryModel
    {
        public int code { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<GalleryList> data { get; set; }
    }
    public class GalleryList
    {
        public string name { get; set; }
    }
}
