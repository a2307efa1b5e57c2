// Stand-in for SQLite.Net-PCL (the package is not served here): its connection hands on to
// sqlite-net-pcl's SQLite.SQLiteConnection, which does the real work (Query, Insert, Update,
// Delete, CreateCommand, Table, Close) on the file. The platform argument only marks the device.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroidN : Interop.ISQLitePlatform
    {
    }
}

namespace SQLite.Net
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(Interop.ISQLitePlatform platform, string databasePath) : base(databasePath)
        {
        }
    }
}
