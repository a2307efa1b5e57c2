/*
 * Supplies SQLite connections to shared code through the Xamarin.Forms dependency service. Each
 * method resolves a database file in the documents folder. If the file is not there yet, the
 * method first copies a prepopulated database of the same name from the app assets, so later runs
 * open the copied file and keep its changes. The two merge methods open one file as the main
 * database and attach files under the aliases db1 and db2, so one query can name tables in several
 * files. Each call opens a new connection, which is left for the caller to close.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ICSharpCode.SharpZipLib.Core;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(Velvetec.Droid.SqliteService))]

namespace Velvetec.Droid
{
    public class SqliteService : ISQLite
    {
        public SqliteService() { }

        public SQLite.Net.SQLiteConnection GetConnection()
        {
            var sqliteFilename = "velvetec_master.sqlite";
            // On Xamarin.Android this resolves to the app's private files directory.
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); // Documents folder
            string path = Path.Combine(documentsPath, sqliteFilename);
            
            System.Console.WriteLine(path);
            // This is where we copy in the prepopulated database
            if (!File.Exists(path))
            {
                // Open throws if the asset is absent. Because this happens before File.Create, a
                // missing asset leaves no empty file behind.
                Stream s = Android.App.Application.Context.Assets.Open(sqliteFilename);
                byte[] buffer = new byte[4096];

                using (FileStream writeStream = File.Create(path))
                {
                    // Copies through the 4096-byte buffer until the asset stream ends. The using
                    // block closes the new file before SQLite opens it.
                    StreamUtils.Copy(s, writeStream, buffer);
                }

            }
            // The platform object tells SQLite.Net which native SQLite binding to use for the
            // connection.
            var plat = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
            var conn = new SQLite.Net.SQLiteConnection(plat, path);

            // Return the database connection 
            return conn;
        }

        /// <summary>
        /// Follows the same copy-then-open steps as GetConnection, but for the separate
        /// AppUsage.sqlite file, so usage data stays apart from the main database.
        /// </summary>
        public SQLite.Net.SQLiteConnection GetAppUsageConnection()
        {
            var sqliteFilename = "AppUsage.sqlite";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); // Documents folder
            string path = Path.Combine(documentsPath, sqliteFilename);

            System.Console.WriteLine(path);
            // This is where we copy in the prepopulated database
            if (!File.Exists(path))
            {
                Stream s = Android.App.Application.Context.Assets.Open(sqliteFilename);
                byte[] buffer = new byte[4096];

                using (FileStream writeStream = File.Create(path))
                {
                    StreamUtils.Copy(s, writeStream, buffer);
                }

            }
            var plat = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
            var conn = new SQLite.Net.SQLiteConnection(plat, path);

            // Return the database connection 
            return conn;
        }

        /// <summary>
        /// Copies readStream to writeStream in 256-byte chunks until Read returns 0. It then closes
        /// both streams, so neither can be used after the call.
        /// </summary>
        void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // write the required bytes
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }

        /// <summary>
        /// Opens velvetec_master.sqlite as the main database and attaches it again as db1. When
        /// dbName is given, it also attaches that file as db2. Any failure returns null instead of
        /// throwing, so callers must check for null.
        /// </summary>
        public SQLite.Net.SQLiteConnection GetMergeDBConnectionForSelectedDB(String dbName)
        {
            try
            {
                // Only the master file is copied from the assets here; the dbName file is not.
                var sqliteFilenames = new string[] { "velvetec_master.sqlite" };
                string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);// Documents folder

                foreach (var sqliteFilename in sqliteFilenames)
                {
                    var path = Path.Combine(documentsPath, sqliteFilename);
                    System.Console.WriteLine(path);
                    // This is where we copy in the prepopulated database
                    if (!File.Exists(path))
                    {
                        Stream s = Android.App.Application.Context.Assets.Open(sqliteFilename);
                        byte[] buffer = new byte[4096];

                        using (FileStream writeStream = File.Create(path))
                        {
                            StreamUtils.Copy(s, writeStream, buffer);
                        }

                    }
                }


                var plat = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
                String path1 = Path.Combine(documentsPath, sqliteFilenames[0]);
                var conn = new SQLite.Net.SQLiteConnection(plat, path1);
                

                // The main file is also reachable as db1, so queries written with db1 names work
                // against it.
                conn.CreateCommand("ATTACH DATABASE ? AS db1", path1).ExecuteNonQuery();
                // A null, empty or blank dbName skips db2, leaving only main and db1.
                if (!String.IsNullOrWhiteSpace(dbName))
                {
                    // dbName is joined to the documents folder. Under Path.Combine rules, a rooted
                    // dbName replaces the folder entirely.
                    String path2 = Path.Combine(documentsPath, dbName);
                    conn.CreateCommand("ATTACH DATABASE ? AS db2", path2).ExecuteNonQuery();
                }
                    
                // Return the database connection 
                return conn;
            }
            catch (System.Exception ex)
            {
                // Only the message text is logged. The exception type and stack trace are dropped.
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Array order matters here: index 0 (velvetec.sqlite) becomes the main database and db1,
        /// and index 1 (velvetec_master.sqlite) becomes db2. Both files are copied from the assets
        /// first if they are absent.
        /// </summary>
        public SQLite.Net.SQLiteConnection GetMergeDBConnection()
        {
            try
            {
                var sqliteFilenames = new string[] { "velvetec.sqlite", "velvetec_master.sqlite" };
                string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); // Documents folder

                SQLite.Net.SQLiteConnection conn = null;

                // velvetec.sqlite is copied before velvetec_master.sqlite. If the first copy
                // throws, the second is not attempted and null is returned.
                foreach (var sqliteFilename in sqliteFilenames)
                {
                    var path = Path.Combine(documentsPath, sqliteFilename);

                    System.Console.WriteLine(path);
                    // This is where we copy in the prepopulated database
                    if (!File.Exists(path))
                    {
                        Stream s = Android.App.Application.Context.Assets.Open(sqliteFilename);
                        byte[] buffer = new byte[4096];

                        using (FileStream writeStream = File.Create(path))
                        {
                            StreamUtils.Copy(s, writeStream, buffer);
                        }

                    }
                }


                var plat = new SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroidN();
                String path1 = Path.Combine(documentsPath, sqliteFilenames[0]);
                String path2 = Path.Combine(documentsPath, sqliteFilenames[1]);

                conn = new SQLite.Net.SQLiteConnection(plat, path1);

                conn.CreateCommand("ATTACH DATABASE ? AS db1", path1).ExecuteNonQuery();
                // If this second ATTACH fails, the catch below returns null instead of the open
                // connection.
                conn.CreateCommand("ATTACH DATABASE ? AS db2", path2).ExecuteNonQuery();
                    
                // Return the database connection 
                return conn;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the documents folder, which holds every database file these methods create,
        /// whatever packageId is passed.
        /// </summary>
        public string GetDatabasePath(string packageId)
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        }
    }
}
