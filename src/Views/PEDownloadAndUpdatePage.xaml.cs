/*
 * Shows the practice-test packages available to the signed-in user and lets them download or
 * update each one. OnAppearing authenticates the device and, on success, requests the package
 * list. That response is merged into the local package_master table, rows no longer sent by the
 * server are deleted, and the list view is rebuilt from the table. Tapping a download icon
 * authenticates again and then downloads the zip for the matching row while a progress popup is
 * shown. When the popup sends "FromDownloadProgress", the zip is extracted to a .sqlite file and
 * the row is marked as downloaded. The path and zipFileName fields hold the values of the most
 * recent download, and the unzip step reads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using FFImageLoading.Forms;
using Android.OS;
using FFImageLoading.Transformations;
using Velvetec.DataTemplates;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using ICSharpCode.SharpZipLib.Core;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEDownloadAndUpdatePage : ContentPage
    {
        ObservableCollection<PackageDataModel> updateList;
        /// <summary>
        /// Rows bound to updateListview, rebuilt from the database by GetAndDisplayPackageList;
        /// their ItemIndex is the row position that DownloadTapped's ClassId is matched against.
        /// </summary>
        ObservableCollection<PackageMasterModel> packagesList;
        /// <summary>
        /// Packages from the last successful server response, in server order; PackageSizeList is
        /// filled in step with it, so the same index refers to the same package in both.
        /// </summary>
        ObservableCollection<PackageMasterModel> DownloadUpdateList;
        ObservableCollection<double> PackageSizeList;

        /// <summary>
        /// Rows for this user as last read from the database; the server-response handler and
        /// checkForDeletedPackage compare against this snapshot.
        /// </summary>
        public List<package_master> databasePackageList;

        PackageMasterModel downloadModel;
        const string GetPractiseTestPackage = "GetPractiseTestpackageMessage";
        bool IsAlertShown=false;
        /// <summary>
        /// path is the downloaded zip's location and zipFileName is the package id; both are set by
        /// DownloadPackage and read later by the unzip handler.
        /// </summary>
        string path = ""; string zipFileName = "";
        string db_path;
        /// <summary>
        /// Set by UnzipFile: true only when at least one file entry was written.
        /// </summary>
        bool unzipSucceeded;
        string pathString = "";
        private SQLite.Net.SQLiteConnection conn;

        /// <summary>
        /// Set to false before a download starts and to true when the progress popup reports
        /// completion.
        /// </summary>
        public static bool IsFromDownloadProgressMessagingCenter;
        public int user_id;
        /// <summary>
        /// Routes the next successful authentication: true loads the package list, false downloads
        /// the package chosen by DownloadTapped.
        /// </summary>
        public bool IsNeedToCallPackageWs;
        const string AuthenticatePractiseTestDownloadMessage = "AuthenticatePractiseTestDownloadMessage";

        /// <summary>
        /// Opens the shared SQLite connection and reads the stored user id. Convert.ToInt32 turns a
        /// missing (null) id into 0, and non-numeric text throws.
        /// </summary>
        public PEDownloadAndUpdatePage()
        {
            InitializeComponent();
            conn = DependencyService.Get<ISQLite>().GetConnection();
            updateList = new ObservableCollection<PackageDataModel>();
            DownloadUpdateList = new ObservableCollection<PackageMasterModel>();
            databasePackageList = new List<package_master>();           
            packagesList = new ObservableCollection<PackageMasterModel>();
            PackageSizeList = new ObservableCollection<double>();
            string userId = "";
            userId = SharedPref.LoadApplicationProperty<string>("id");
            user_id = Convert.ToInt32(userId);
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Helpers.Utility.SetMasterDetailsGesture(false);

            try
            {
                // Set before authenticating so that the first successful response loads the list
                // instead of starting a download.
                IsNeedToCallPackageWs = true;
                webServiceCallAuthenticate(true, false);

                MessagingCenter.Subscribe<CallWebService, JObject>(this, AuthenticatePractiseTestDownloadMessage, async (sender, jObj) =>
                {
                    if ((int)jObj["code"] == 200)
                    {
                        if (IsNeedToCallPackageWs)
                        {
                            IsNeedToCallPackageWs = false;
                            callWebService();
                        }
                        else
                        {
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                // Single needs exactly one row whose ItemIndex equals the ClassId
                                // stored by DownloadTapped; ItemIndex is the position assigned in
                                // GetAndDisplayPackageList.
                                PackageMasterModel package = this.packagesList.Single(t => t.ItemIndex == this.classId);
                                if (package != null)
                                {
                                    downloadModel = new PackageMasterModel();
                                    downloadModel = package;
                                    DownloadPackage(downloadModel);
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert!", "No internet connection.", "Ok");
                            }
                        }
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        await DisplayAlert(Constants.project_name, Constants.LoggedInwithDifferentDevice, Constants.okTitle);
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                });

                MessagingCenter.Subscribe<CallWebService, JObject>(this, GetPractiseTestPackage, (sender, jObj) =>
                {
                    int webserviceCode = (int)jObj["code"];

                    if (webserviceCode == 200)
                    {
                        IsAlertShown = false;

                        JArray post = (JArray)jObj["package_data"];
                        DownloadUpdateList.Clear();
                        PackageSizeList.Clear();

                        for (int j = 0; j < post.Count; j++)
                        {
                            JObject jOb = (JObject)post.ElementAt(j);

                            PackageMasterModel pacModel = new PackageMasterModel();
                            package_master pac_DBModel = new package_master();

                            // This index only serves DownloadUpdateList; displayed rows get their
                            // own ItemIndex from the database order.
                            pacModel.ItemIndex = j.ToString();

                            var package_id = (string)jOb["package_id"];
                            pac_DBModel.pkg_id = package_id;

                            var package_name = (string)jOb["package_name"];
                            pac_DBModel.pkg_name = package_name;

                            // The package id also serves as the database name, the zip name and
                            // the base of the extracted .sqlite file name.
                            pac_DBModel.db_name = package_id;
                            pac_DBModel.last_downloaded_date = "";

                            var link = (string)jOb["link"];
                            pac_DBModel.url_link = link;

                            var version = (string)jOb["version"];
                            var size = (double)jOb["size"];

                            // Sizes are kept in the order of the server array.
                            // GetAndDisplayPackageList finds a row's size by matching its pkg_id
                            // in DownloadUpdateList.
                            PackageSizeList.Add(size);

                            // Check Whether Package is present in DB or Not

                            var IsPresentInDB = databasePackageList.SingleOrDefault(t => t.pkg_id.Equals(pac_DBModel.pkg_id));
                            // Reusing the existing id makes InsertPackageInDB update the row
                            // instead of inserting a duplicate.
                            if (IsPresentInDB != null)
                            {
                                // If package already existe - UPDATE IT
                                pac_DBModel.id = IsPresentInDB.id;
                                pac_DBModel.created_date = IsPresentInDB.created_date;
                                // Only the millisecond part of the current time (0 to 999) is
                                // stored as text. int.Parse throws if version is not an integer.
                                pac_DBModel.last_updated_date = DateTime.Now.Millisecond.ToString();
                                pac_DBModel.latest_version = int.Parse(version);
                                // Download status and downloaded version are carried over, so a
                                // row downloaded at version 2 whose latest_version becomes 3 shows
                                // as needing an update.
                                pac_DBModel.download_status = IsPresentInDB.download_status;
                                pac_DBModel.downloaded_version = IsPresentInDB.downloaded_version;
                                pac_DBModel.user_id = user_id;
                            }
                            else
                            {
                                // If package is not present in DB - INSERT IT

                                // First time add
                                var date = DateTime.Now.Millisecond;
                                pac_DBModel.created_date = date.ToString();
                                pac_DBModel.last_updated_date = date.ToString();
                                pac_DBModel.latest_version = int.Parse(version);
                                pac_DBModel.download_status = 0; // 0 - not downloaded, 1 - downloaded
                                pac_DBModel.downloaded_version = 0; // 0 - default, latestversion - dwnloaded successfully
                                pac_DBModel.user_id = user_id;
                            }

                            // SAVE OR UPDATE IN DB
                            InsertPackageInDB(pac_DBModel);

                            // Add to LIST after adding/updating in DB
                            pacModel.packageMaster = pac_DBModel;
                            DownloadUpdateList.Add(pacModel);
                        }

                        //CHECK HERE IF PACKAGE IS DELETED - CHECK IN PACKAGEMODEL LIST
                        checkForDeletedPackage();

                        GetAndDisplayPackageList();
                    }
                    else if (webserviceCode == 201)
                    {
                        // Code 201 means there are no packages, so the list is hidden and the
                        // empty-state container is shown.
                        String package_data = (string)jObj["package_data"];
                        stkUpdateCount.IsVisible = false;
                        updateListview.IsVisible = false;
                        noRecordsContainer.IsVisible = true;
                    }
                    else if (webserviceCode == 202)
                    {
                        // Code 202 carries a server message in package_data, and that message is
                        // shown as is.
                        String message = (string)jObj["package_data"];
                        ShowDialog(message);
                    }
                });

                // Sent by the progress popup once the download has finished; from here on, the
                // work relies on the path and zipFileName that DownloadPackage left behind.
                MessagingCenter.Subscribe<DisplayDownloadProgressPopupPage>(this, "FromDownloadProgress", (sender) =>
                {
                    IsFromDownloadProgressMessagingCenter = true;

                    db_path = DependencyService.Get<ISQLite>().GetDatabasePath(zipFileName);
                    UnzipFile(path, db_path);

                    // The row is found by pkg_id, which is the same value as zipFileName.
                    package_master modelItem = databasePackageList.SingleOrDefault(x => x.pkg_id == zipFileName);

                    if (modelItem != null && unzipSucceeded)
                    {
                        package_master updateModelItem = new package_master();
                        updateModelItem.id = modelItem.id;
                        updateModelItem.pkg_id = modelItem.pkg_id;
                        updateModelItem.pkg_name = modelItem.pkg_name;
                        updateModelItem.created_date = modelItem.created_date;
                        updateModelItem.last_updated_date = modelItem.last_updated_date;
                        updateModelItem.latest_version = modelItem.latest_version;
                        updateModelItem.db_name = modelItem.db_name;
                        updateModelItem.url_link = modelItem.url_link;
                        updateModelItem.download_status = 1;
                        // Setting downloaded_version to latest_version, for example 3 and 3, makes
                        // GetAndDisplayPackageList hide the download icon for this row.
                        updateModelItem.downloaded_version = modelItem.latest_version;
                        updateModelItem.last_downloaded_date = DateTime.Now.Millisecond.ToString();
                        updateModelItem.user_id = user_id;
                        conn.Update(updateModelItem);
                    }
                    else if (!unzipSucceeded)
                    {
                        ShowDialog("Downloading failed");
                    }

                    // The list is refreshed after unzipping, and the icon state follows the
                    // database row.
                    GetAndDisplayPackageList();
                });

                // Shows what is already stored locally; a later package-list response rebuilds the
                // list.
                GetAndDisplayPackageList();               
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The alert task is not awaited, so the caller carries on at once.
        /// </summary>
        void ShowDialog(String message)
        {
            DisplayAlert(Constants.project_name, message, Constants.okTitle);
        }

        /// <summary>
        /// Deletes local rows whose pkg_id is absent from the latest server list. For example, with
        /// stored ids A, B, C and server ids A, C, row B is deleted.
        /// </summary>
        void checkForDeletedPackage()
        {
            for (int i = 0; i < databasePackageList.Count; i++)
            {
                bool isDeleted = true;
                for (int j = 0; j < DownloadUpdateList.Count; j++)
                {
                    if (databasePackageList[i].pkg_id == DownloadUpdateList[j].packageMaster.pkg_id)
                    {
                        isDeleted = false;
                        break;
                    }
                }

                if (isDeleted)
                {
                    //DELETE PACKAGE WHEN DELETED AT SERVER
                    DeletePackage(databasePackageList[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the displayed rows from the database, attaching each row's size and deciding
        /// whether its download icon is shown. The ListView is detached while the collection is
        /// refilled and reattached afterwards.
        /// </summary>
        public void GetAndDisplayPackageList()
        {
            updateListview.ItemsSource = null;
            packagesList.Clear();
            databasePackageList = GetAllPackagesList();
            // With no stored rows, ItemsSource stays null and the visibility of the list and
            // empty-state views is left unchanged.
            if (databasePackageList.Count > 0)
            {
                for (int i = 0; i < databasePackageList.Count; i++)
                {
                    PackageMasterModel model = new PackageMasterModel();
                    model.packageMaster = databasePackageList[i];
                    model.ItemIndex = i.ToString();
                    // The size is found by pkg_id, not by row position: if the package is third in
                    // DownloadUpdateList, PackageSizeList[2] is used. If there is no server data
                    // yet, the size is 0.
                    int sizeIndex = DownloadUpdateList.ToList().FindIndex(t => t.packageMaster.pkg_id == model.packageMaster.pkg_id);
                    model.size = sizeIndex >= 0 && sizeIndex < PackageSizeList.Count ? PackageSizeList[sizeIndex] : 0;

                    // The icon is hidden only when the package has been downloaded and its
                    // downloaded version equals the latest version; version 2 against latest 3
                    // shows the icon.
                    if (model.packageMaster.download_status == 1 && model.packageMaster.downloaded_version == model.packageMaster.latest_version)
                    {
                        model.IsDownloadVisible = false;
                    }
                    else
                    {
                        model.IsDownloadVisible = true;
                    }

                    packagesList.Add(model);
                }
               
                updateListview.ItemsSource = this.packagesList;
                countUpdatesAvailable();

                if (packagesList.Count == 0)
                {
                    stkUpdateCount.IsVisible = false;
                    updateListview.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
                else
                {
                    stkUpdateCount.IsVisible = true;
                    updateListview.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Counts the rows that still show a download icon. For example, two such rows out of five
        /// give "Update Available (2)"; none hides the banner.
        /// </summary>
        private void countUpdatesAvailable()
        {
            var latestVersions = packagesList.Where(t => t.IsDownloadVisible == true);
            if (latestVersions.Count() > 0)
            {
                lblUpdatesCount.Text = "Update Available (" + latestVersions.Count() + ")";
                stkUpdateCount.IsVisible = true;
            }
            else
            {
                lblUpdatesCount.Text = " ";
                stkUpdateCount.IsVisible = false;
            }
        }

        /// <summary>
        /// An id of 0 marks a row that is not in the table yet.
        /// </summary>
        public void InsertPackageInDB(package_master package)
        {
            if (package.id != 0)
                conn.Update(package);
            else
                conn.Insert(package);
        }

        /// <summary>
        /// Restricts the rows to the current user_id, so rows of other users in the same database
        /// are left out.
        /// </summary>
        public List<package_master> GetAllPackagesList()
        {
            return conn.Query<package_master>("select * from package_master where user_id = ?", user_id);
        }

        public void DeletePackage(package_master pkg)
        {
            conn.Delete(pkg);
            
        }

        /// <summary>
        /// Closes any open popups and removes all three subscriptions, so the handlers stop running
        /// while the page is hidden and OnAppearing can register them afresh.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAllAsync(true);
            }
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, GetPractiseTestPackage);
            MessagingCenter.Unsubscribe<DisplayDownloadProgressPopupPage>(this, "FromDownloadProgress");
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, AuthenticatePractiseTestDownloadMessage);
        }
        
        /// <summary>
        /// Requests the package list for this user; the message name passed here is the one
        /// OnAppearing subscribes to for the response.
        /// </summary>
        void callWebService()
        {
            try
            {
                string isFsComplete = "&user_id=" + user_id;
                
                string url = "/master/GetPractisetestPck" + isFsComplete;
                CallWebService webService = new CallWebService();
                webService.wsCallGet(url, GetPractiseTestPackage, false, true);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Authenticates the user and device; the reply arrives under
        /// AuthenticatePractiseTestDownloadMessage, and IsNeedToCallPackageWs decides what that
        /// reply does.
        /// </summary>
        void webServiceCallAuthenticate(bool shouldLoadingShow, bool IsLoaderClose)
        {
            string url = "";
            string additionalParams = "";
            string useridget = "";
            // If no id is stored, the user_id parameter is sent empty.
            if (Application.Current.Properties.ContainsKey("id"))
            {
                useridget = SharedPref.LoadApplicationProperty<string>("id");
            }
            additionalParams = "&user_id=" + useridget + "&device_id=" + App.DeviceId;
            url = "/master/Authenticatepractisetest" + additionalParams;
            CallWebService webService = new CallWebService();
            webService.wsCallGet(url, AuthenticatePractiseTestDownloadMessage, shouldLoadingShow, IsLoaderClose);
        }
        
        /// <summary>
        /// ClassId of the last tapped download icon, compared with ItemIndex when authentication
        /// succeeds.
        /// </summary>
        public string classId = "";

        /// <summary>
        /// Stores which row was tapped and authenticates again. Because IsNeedToCallPackageWs is
        /// already false by then, a successful reply starts the download instead of reloading the
        /// list.
        /// </summary>
        void DownloadTapped(object sender, EventArgs e)
        {
            try
            {
                classId = ((CachedImage)sender).ClassId;
                webServiceCallAuthenticate(true, true);               
            }
            catch (Exception ex)
            {

            }
        }
        
        /// <summary>
        /// Checks storage permission, validates the file name and target path, then starts an
        /// asynchronous download of the package zip into the app folder on external storage while
        /// showing the progress popup.
        /// </summary>
        async void DownloadPackage(PackageMasterModel package)
        {
            try
            {
                var status = await Helpers.Utility.CheckPermissions(Permission.Storage, Constants.StoragePermissionMessage);
                if (status != PermissionStatus.Granted)
                {
                    return;
                }

                String url = package.packageMaster.url_link;
                double fileSize = package.size;
                // pkg_id becomes the zip name and the .sqlite name, so it must not contain
                // directory parts.
                if (!IsPlainFileName(package.packageMaster.pkg_id))
                {
                    await DisplayAlert(Constants.project_name, "Error in Downloading. File Not Found.", "Ok");
                    return;
                }
                zipFileName = package.packageMaster.pkg_id;

                if (url != null)
                {
                    string root = null;

                    root = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                    
                    string strFileName = url;
                    pathString = root + "/" + Constants.project_name + "/";

                    System.IO.Directory.CreateDirectory(pathString);
                    // Path.Combine with a single argument returns it unchanged, so path is the app
                    // folder followed by url.
                    path = System.IO.Path.Combine(pathString + url);
                    // Rejects a url that would resolve outside the app folder, for example one
                    // containing "../"; path is cleared so the unzip cleanup deletes nothing.
                    if (!IsInsideFolder(path, pathString))
                    {
                        path = "";
                        await DisplayAlert(Constants.project_name, "Error in Downloading. File Not Found.", "Ok");
                        return;
                    }
                 
                    WebClient webClient = new WebClient();
                    try
                    {
                        IsFromDownloadProgressMessagingCenter = false;
                        await PopupNavigation.PushAsync(new PopupPages.DisplayDownloadProgressPopupPage(fileSize), true);
                        // Progress and completion are handled by the popup's static handlers, not
                        // by this page.
                        webClient.DownloadProgressChanged += PopupPages.DisplayDownloadProgressPopupPage.WebClient_DownloadProgressChanged;
                        webClient.DownloadFileCompleted += PopupPages.DisplayDownloadProgressPopupPage.WebClient_DownloadFileCompleted;
                        // DownloadFileAsync returns at once. Completion is reported through the
                        // "FromDownloadProgress" message sent by the progress popup once the file
                        // is written, not through an event handled here.
                        webClient.DownloadFileAsync(new Uri(App.DownloadUrl + "/uploads/packages/" + strFileName), path);
                        IsAlertShown = false;
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert(Constants.project_name, "Error in Downloading. File Not Found.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Runs on the main thread. On error or cancellation it shows an alert; otherwise it writes
        /// the received bytes to the current path.
        /// </summary>
        private void WebClient_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (e.Error != null || e.Cancelled)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, "Downloading failed", "Ok");
                    }
                    else
                    {
                        byte[] data = e.Result;
                        System.IO.File.WriteAllBytes(path, data);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Extracts the downloaded zip at FileName into outFolder and then deletes the zip. Any
        /// exception is swallowed, which leaves unzipSucceeded false.
        /// </summary>
        private void UnzipFile(string FileName, string outFolder)
        {
            ICSharpCode.SharpZipLib.Zip.ZipFile zipInputStream = null;
            unzipSucceeded = false;
            bool extracted = false;
            try
            {
                zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipFile(System.IO.File.OpenRead(FileName));
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zipInputStream)
                {
                    if (entry.IsFile)
                    {
                        // Every file entry is written to the same name, zipFileName plus
                        // ".sqlite", so if the archive holds several files, the last one
                        // overwrites the others.
                        var fileName = zipFileName + ".sqlite";

                        var filePath = System.IO.Path.Combine(outFolder, fileName);
                        if (!IsInsideFolder(filePath, outFolder))
                        {
                            continue;
                        }
                        
                        byte[] buffer = new byte[4096];
                        var zipStream = zipInputStream.GetInputStream(entry);

                        using (System.IO.FileStream fileStreamUnZip = System.IO.File.Create(filePath))
                        {
                            StreamUtils.Copy(zipStream, fileStreamUnZip, buffer);
                        }
                        extracted = true;
                    }
                }
                // Success requires that at least one entry was written; an archive with only
                // directory entries counts as a failure.
                unzipSucceeded = extracted;
            }
            catch(Exception e)
            {

            }
            finally
            {
                if (zipInputStream != null)
                {
                    // With IsStreamOwner set, Close also closes the FileStream opened on the zip,
                    // so the file can be deleted next.
                    zipInputStream.IsStreamOwner = true;
                    zipInputStream.Close();

                    // The zip is removed only if it was opened; a file that failed to open is left
                    // in place.
                    if (path.Length > 0 && System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);
                    }
                }
            }
        }
        
        /// <summary>
        /// Accepts a bare name only. For example, "pkg12" passes, while "../pkg12" fails because
        /// GetFileName returns "pkg12", which differs from the input.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return !string.IsNullOrEmpty(name) && name == System.IO.Path.GetFileName(name) && name != "." && name != "..";
        }

        /// <summary>
        /// Adds a trailing separator to the folder before comparing. This way "/data/app/x.zip" is
        /// inside "/data/app", but "/data/apps/x.zip" is not, even though the string "/data/apps"
        /// starts with "/data/app".
        /// </summary>
        private static bool IsInsideFolder(string filePath, string folder)
        {
            string fullFolder = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(filePath);
            return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
        }

        /// <summary>
        /// Reads all subject_master rows through a connection obtained anew from the ISQLite
        /// service.
        /// </summary>
        public List<subject_master> GetChaperList()
        {
            return DependencyService.Get<ISQLite>().GetConnection().Query<subject_master>("select * from subject_master");
        }

        private void downloadListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void downloadListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// Requests the package list again without authenticating first.
        /// </summary>
        void ToolbarItemClicked(System.Object sender, System.EventArgs e)
        {
            callWebService();
        }

        private void UpdateAll_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clears the selection so no row stays highlighted. Clearing raises ItemSelected again
        /// with null, which the null check ignores.
        /// </summary>
        private void updateListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        private void updateListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
    }
}
