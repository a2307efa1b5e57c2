namespace Velvetec
{
    /// <summary>
    /// Opens the app's local SQLite databases; the platform registers it with DependencyService
    /// (Droid: SqliteService). Each call returns a new connection that the caller closes.
    /// </summary>
    public interface ISQLite
    {
        SQLite.Net.SQLiteConnection GetConnection();
        SQLite.Net.SQLiteConnection GetAppUsageConnection();
        /// <summary>The app database, attached as db1, and dbName (if given) attached as db2; null on failure.</summary>
        SQLite.Net.SQLiteConnection GetMergeDBConnectionForSelectedDB(string dbName);
        /// <summary>velvetec.sqlite as db1 and velvetec_master.sqlite as db2; null on failure.</summary>
        SQLite.Net.SQLiteConnection GetMergeDBConnection();
        /// <summary>The folder that holds the database files.</summary>
        string GetDatabasePath(string packageId);
    }
}
