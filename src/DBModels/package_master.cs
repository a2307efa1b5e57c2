using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A question-bank package known to the device for one user. download_status is 1 once
    /// downloaded; an update is due while downloaded_version differs from latest_version.
    /// </summary>
    public class package_master
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public string pkg_id { get; set; }
        public string pkg_name { get; set; }
        public string db_name { get; set; }
        public string url_link { get; set; }
        public int user_id { get; set; }
        public int latest_version { get; set; }
        public int downloaded_version { get; set; }
        public int download_status { get; set; }
        public string created_date { get; set; }
        public string last_downloaded_date { get; set; }
        public string last_updated_date { get; set; }
    }
}
