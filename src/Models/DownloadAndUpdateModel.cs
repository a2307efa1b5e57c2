/*
 * One subject row whose downloaded and downloading states are held as strings rather than
 * booleans.
 */
namespace Velvetec.Models
{
    public class DownloadAndUpdateModel
    {
        public string SubjectName { get; set; }
        public string IsDownloaded { get; set; }
        bool _isExpanded { get; set; }
        public string IsDownloading { get; set; }
    }

}
