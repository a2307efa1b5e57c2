/*
 * Collects a student's registration details (first, middle and last name, date of birth, two
 * contact numbers, gender and a photo), checks them, and posts them with the photo as Base64 to
 * "/user/RegisterStudent". A photo chosen through the camera/gallery popup is read from
 * AttachmentImage.imgFile; the static setImage shows it through the static UserImage handle and
 * sets the shared IsImageSelected flag that validation requires. The web service answers through
 * MessagingCenter under MesRegistrationStudent. OnAppearing subscribes and OnDisappearing
 * unsubscribes, so responses are handled only while the page is on screen. A 200 reply opens
 * ChangePasswordPage with the new id, while 201 and 202 show the server's message.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserRegistrationPage : ContentPage
    {
        /// <summary>
        /// Path of the last accepted image, written by setImage. Being static, it is shared by
        /// every instance of the page.
        /// </summary>
        public static string userImagePath;
        /// <summary>
        /// Static handle to this page's image control so the static setImage can reach it without
        /// an instance. It is assigned in OnAppearing; before that it is null and setinImage's
        /// catch swallows the failure.
        /// </summary>
        public static FFImageLoading.Forms.CachedImage UserImage;

        private bool _isMaleSelected;

        /// <summary>
        /// The setter keeps the two check icons in step: true checks male and grays female, false
        /// does the reverse. There is no state with neither chosen.
        /// </summary>
        private bool IsMaleSelected
        {
            get
            {
                return _isMaleSelected;
            }
            set
            {
                _isMaleSelected = value;
                if (value)
                {
                    imgMale.Source = "ic_check.png";
                    imgFemale.Source = "ic_check_gray.png";
                }
                else
                {
                    imgMale.Source = "ic_check_gray.png";
                    imgFemale.Source = "ic_check.png";
                }
            }
        }

        /// <summary>
        /// Only builds the UI: the ids stay empty, and gender, the date cap and the contact
        /// limiters are not set up.
        /// </summary>
        public UserRegistrationPage()
        {
            InitializeComponent();
        }

        private string userId = "", batchId = "", batchName = "";
        public string imgBase64 = "";

        /// <summary>
        /// Maximum length of each contact entry. It equals the literal 10 that IsValidate uses as a
        /// minimum, so a number that passes has exactly 10 characters.
        /// </summary>
        int _limit = 10;
        /// <summary>
        /// Keeps the ids for the request, defaults gender to male, shows the batch name, caps the
        /// birth date and installs the length limiters.
        /// </summary>
        public UserRegistrationPage(string UserId, string BatchId, string BatchName)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            userId = UserId;
            batchId = BatchId;
            batchName = BatchName;
            IsMaleSelected = true;
            lblStandardName.Text = batchName;

            // Taken once at construction, so no date after the moment the page was built can be
            // picked.
            dpDOB.MaximumDate = DateTime.Now;

            // Setting Text raises TextChanged again, so a pasted 13-character number loses one
            // trailing character per event until 10 remain.
            etContact1.TextChanged += (sender, args) =>
            {
                string text = etContact1.Text;
                if (text.Length > _limit)
                {
                    text = text.Remove(text.Length - 1); // Removes last character
                    etContact1.Text = text;
                }

            };

            // Same trimming as the first contact entry, also bound by _limit.
            etContact2.TextChanged += (sender, args) =>
            {
                string text = etContact2.Text;
                if (text.Length > _limit)
                {
                    text = text.Remove(text.Length - 1); // Removes last character
                    etContact2.Text = text;
                }

            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshes the static handle each time the page shows, so setImage targets the
            // current instance.
            UserImage = userImage;
            // The reply must carry an integer "code". For 201 and 202, "data" is cast to a string,
            // and for 200 it must be an object with "id". Any cast failure is swallowed with no
            // message to the user.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesRegistrationStudent, (sender, jObj) =>
            {
                var x = (jObj.HasValues);
                if (x == true)
                {
                    try
                    {
                        int code = (int)jObj["code"];
                        if (code == 200)
                        {
                            // on success
                            var jsonData = (JObject)jObj["data"];
                            NavigateToChangeUsernamePasswordPage((string)jsonData["id"]);
                            // Clears the shared flag after success, so a later registration needs
                            // a new image pick.
                            IsImageSelected = false;
                        }
                        else if (code == 202)
                        {
                            ShowDisplayAlert((string)jObj["data"]);
                            // Stores false under "RedirectToChangeUsername" for both error codes,
                            // so the 201 and 202 branches act the same.
                            SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);
                        }
                        else if (code == 201)
                        {
                            ShowDisplayAlert((string)jObj["data"]);
                            SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);
                        }

                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }


        /// <summary>
        /// Declared async void and started from the message handler, so the handler carries on
        /// before the push finishes.
        /// </summary>
        private async void NavigateToChangeUsernamePasswordPage(string userId)
        {
            await Navigation.PushAsync(new ChangePasswordPage(userId));
        }

        /// <summary>
        /// Set values in SharedPrefrence
        /// </summary>
        /// <param name="jObj"></param>
        private void SaveUserData(JObject jObj)
        {

            // Save user id in SharedPref
            var jsonData = (JObject)jObj["data"];
            // Stores data.id, then each field below under its own key. A missing "data" object
            // throws here, and nothing catches it in this method.
            string id = (string)jsonData["id"];
            SharedPref.SaveApplicationProperty("id", id);
            // Save user type in SharedPref
            string usertype = (string)jsonData["userType"];
            // Both comparisons are case-sensitive: "Admin" and "teacher" store true, while "admin"
            // or "Teacher" store false.
            if (usertype.Equals("Admin") || usertype.Equals("teacher"))
            {
                SharedPref.SaveApplicationProperty("IsTeacher", true);
            }
            else
            {
                SharedPref.SaveApplicationProperty("IsTeacher", false);
            }
            // Save user name in SharedPref
            string name = (string)jsonData["name"];
            SharedPref.SaveApplicationProperty("name", name);
            // Save first login in SharedPref
            bool firstLogin = (bool)jsonData["firstLogin"];
            SharedPref.SaveApplicationProperty("firstLogin", firstLogin);
            // Save url in SharedPref
            string url = (string)jsonData["url"];
            SharedPref.SaveApplicationProperty("url", url);
            // Save expiry date in SharedPref
            string expiry_date = (string)jsonData["expiry_date"];
            if (string.IsNullOrEmpty(expiry_date))
            {
                SharedPref.SaveApplicationProperty("expiry_date", expiry_date);
            }
            else
            {
                SharedPref.SaveApplicationProperty("expiry_date", expiry_date);
            }
            // Save expiry flag in SharedPref
            string expiry_flag = (string)jsonData["expiry_flag"];
            SharedPref.SaveApplicationProperty("expiry_flag", expiry_flag);
            // Save package type in SharedPref
            string package_type = (string)jsonData["package_type"];
            SharedPref.SaveApplicationProperty("package_type", package_type);

            // The module flags sit two levels down, in module_list.data. Each one goes through
            // SaveModuleValue, so a missing flag is stored as false.
            var obj = (JObject)((JObject)jsonData["module_list"])["data"];

            // Save module studentprofile in SharedPref
            string studentprofile = (string)obj["studentprofile"];
            SaveModuleValue("studentprofile", studentprofile);
            // Save module attendance in SharedPref
            string attendance = (string)obj["attendance"];
            SaveModuleValue("attendance", attendance);
            // Save module complainbox in SharedPref
            string complainbox = (string)obj["complainbox"];
            SaveModuleValue("complainbox", complainbox);
            // Save module downloads in SharedPref
            string downloads = (string)obj["downloads"];
            SaveModuleValue("downloads", downloads);
            // Save module events in SharedPref
            string events = (string)obj["events"];
            SaveModuleValue("events", events);
            // Save module examgeneration in SharedPref
            string examgeneration = (string)obj["examgeneration"];
            SaveModuleValue("examgeneration", examgeneration);
            // Save module examination in SharedPref
            string examination = (string)obj["examination"];
            SaveModuleValue("examination", examination);
            // Save module homework in SharedPref
            string homework = (string)obj["homework"];
            SaveModuleValue("homework", homework);
            // Save module lessonplanning in SharedPref
            string lessonplanning = (string)obj["lessonplanning"];
            SaveModuleValue("lessonplanning", lessonplanning);
            // Save module notification in SharedPref
            string notification = (string)obj["notification"];
            SaveModuleValue("notification", notification);
            // Save module practicetest in SharedPref
            string practicetest = (string)obj["practicetest"];
            SaveModuleValue("practicetest", practicetest);
            // Save module syllabus in SharedPref
            string syllabus = (string)obj["syllabus"];
            SaveModuleValue("syllabus", syllabus);
            // Save module timetable in SharedPref
            string timetable = (string)obj["timetable"];
            SaveModuleValue("timetable", timetable);

            SharedPref.SaveApplicationProperty<bool>("IsLoggedIn", true);

            var page = new NavigationDrawerPage { Title = "Dashboard" };

            // Replacing MainPage on the UI thread makes the dashboard the new root, so Back cannot
            // return to this page.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Application.Current.MainPage = page;
                }
                catch (Exception)
                {
                }
            });

        }

        /// <summary>
        /// DisplayAlert is not awaited, so this returns while the alert is still open.
        /// </summary>
        private void ShowDisplayAlert(string mes)
        {
            DisplayAlert(Constants.project_name, mes, "ok");
        }

        /// <summary>
        /// Only the exact string "1" turns a module on. Null, "0" or "true" all store false.
        /// </summary>
        private void SaveModuleValue(string ModuleName, string Value)
        {
            if (Value != null && Value.Equals("1"))
            {
                SharedPref.SaveApplicationProperty(ModuleName, true);
            }
            else
            {
                SharedPref.SaveApplicationProperty(ModuleName, false);
            }
        }

        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // A single space, not an empty string, is the cleared value this page uses for every
            // error label.
            if (IsValidate())
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                WebServiceCall();    //web service call
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Only that field's error
        /// shows, and the others are blanked. For example, first name "Al" fails the first check
        /// even when both contacts are empty.
        /// </summary>
        private bool IsValidate()
        {
            // Short-circuiting matters: checkStringValidation returns true for null, so Length is
            // never read on a null name.
            if (checkStringValidation(etFirstname.Text) || etFirstname.Text.Length < 3)
            {
                lblErrFirstname.Text = Constants.ErrFnameMes;
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                return false;
            }
            else if (checkStringValidation(etMiddleName.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = Constants.ErrMnameMes;
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                return false;
            }
            else if (checkStringValidation(etLastname.Text) || etLastname.Text.Length < 3)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = Constants.ErrLnameMes;
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                return false;
            }
            else if (lblDOB.Text.Equals("DOB", StringComparison.InvariantCultureIgnoreCase))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = Constants.ErrDOBMes;
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                return false;
            }
            else if (String.IsNullOrEmpty(etContact1.Text) || etContact1.Text.Length < 10)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = Constants.ErrContact1Mes;
                lblErrContact2.Text = " ";
                return false;
            }
            else if (String.IsNullOrEmpty(etContact2.Text) || etContact2.Text.Length < 10)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = Constants.ErrContact2Mes;
                return false;
            }
            else if (!IsImageSelected)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                DisplayAlert(Constants.project_name, "Please select an image to upload", "OK");
                return false;
            }
            else if (!String.IsNullOrEmpty(etFirstname.Text) && !String.IsNullOrEmpty(etMiddleName.Text) && !String.IsNullOrEmpty(etLastname.Text) && !String.IsNullOrEmpty(lblDOB.Text) && !String.IsNullOrEmpty(etContact1.Text) && !String.IsNullOrEmpty(etContact2.Text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the text is invalid: null, blank, or holding any character outside A
        /// to Z, a to z, space and hyphen. For example, "Anne Marie" passes, and accented letters
        /// fail.
        /// </summary>
        private bool checkStringValidation(string text)
        {
            // One disallowed character anywhere is enough to match. The pattern is built anew on
            // each call.
            System.Text.RegularExpressions.Regex regex1 = new System.Text.RegularExpressions.Regex(@"[^a-zA-Z -]");
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            else if (regex1.IsMatch(text))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Derives the gender code, file name and MIME type from AttachmentImage.imgFile, reads the
        /// whole file into memory, encodes it as Base64 and sends it with the form fields.
        /// </summary>
        private async void WebServiceCall()
        {
            string gender = "";
            string fileName = "";
            string fileType = "";
            if (IsMaleSelected)
            {
                gender = "M";
            }
            else
            {
                gender = "F";
            }

            // The path is split on '/'. For "/storage/pics/me.photo.JPG" the file name is
            // "me.photo.JPG" and the extension is "JPG", giving "image/jpeg". Any other extension
            // would leave fileType empty.
            String fileNameWithPath = AttachmentImage.imgFile.Path;
            string[] spearedbyPath = fileNameWithPath.Split('/');
            fileName = spearedbyPath.Last();

            string[] spearedbyDot = fileNameWithPath.Split('.');
            string ext = spearedbyDot.Last();

            if (ext.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) || ext.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase))
            {
                fileType = "image/jpeg";
            }
            else if (ext.Equals("png", StringComparison.InvariantCultureIgnoreCase))
            {
                fileType = "image/png";
            }

            Stream stream = AttachmentImage.imgFile.GetStream();
            // The buffer is sized from stream.Length, so the stream has to report its length. The
            // cast to int limits the file to int.MaxValue bytes.
            byte[] bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);
            imgBase64 = Convert.ToBase64String(bytes);

            CallWebService callWebService = new CallWebService();
            // lblDOB.Text is sent in the yyyy-MM-dd form written by datePicker_DateSelected. The
            // reply comes back through the MesRegistrationStudent subscription made in
            // OnAppearing.
            callWebService.wsCallPost(RequestParameter.UserRegistration(userId, batchId, etFirstname.Text, etLastname.Text, etMiddleName.Text,
                lblDOB.Text, etContact1.Text, etContact2.Text, gender, fileName, fileType, "0", imgBase64), "/user/RegisterStudent", MesRegistrationStudent,
                true, true);
        }


        private void DOB_Tapped(object sender, EventArgs e)
        {
            // Tapping the date label opens the picker by giving it focus.
            dpDOB.Focus();
        }

        private void datePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Writes the chosen date as yyyy-MM-dd, which also ends the "DOB" placeholder state
            // that IsValidate checks. Black text marks the value as entered.
            lblDOB.Text = string.Format("{0:yyyy-MM-dd}", dpDOB.Date);
            lblDOB.TextColor = Color.Black;
        }
        private void datePicker_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void BackToLogin_Tapped(object sender, EventArgs e)
        {
            // Goes back to the previous page without awaiting the pop.
            Navigation.PopAsync();
        }

        private void UserImage_Tapped(object sender, EventArgs e)
        {
            CheckPermissionAndSelectImage();
        }


        /// <summary>
        /// iOS asks only for the camera. Android asks for storage first, then the camera. Any
        /// refusal returns quietly without opening the popup, and exceptions are swallowed.
        /// </summary>
        private async void CheckPermissionAndSelectImage()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    var cameraPermissionStatus = await Utility.CheckPermissions(Permission.Camera, "To upload image camera permission is required.");
                    if (PermissionStatus.Granted != cameraPermissionStatus)
                        return;
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    var storagePermissionStatus = await Utility.CheckPermissions(Permission.Storage, "To upload image storage permission is required.");
                    if (PermissionStatus.Granted != storagePermissionStatus)
                        return;

                    var cameraPermissionStatus = await Utility.CheckPermissions(Permission.Camera, "To upload image camera permission is required.");
                    if (PermissionStatus.Granted != cameraPermissionStatus)
                        return;
                }

                // The popup is pushed with animation. The chosen file is later shown through
                // setImage.
                await PopupNavigation.PushAsync(new CameraGalleryPopupPage(true, false), true);


            }
            catch (Exception)
            {
            }

        }


        /// <summary>
        /// Message for a file that is not jpeg or png, matching the extensions that setImage
        /// accepts.
        /// </summary>
        public void ShowDialog()
        {
            DisplayAlert(Constants.project_name, "Please upload attachment with .jpeg or .png extension", "OK");
        }

        private void MaleGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // Through the IsMaleSelected setter this also swaps the check icons, and
            // WebServiceCall later sends "M".
            IsMaleSelected = true;
        }

        private void FemaleGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IsMaleSelected = false;
        }

        /// <summary>
        /// Ignores a null file and any extension other than jpg, jpeg or png. In those cases the
        /// earlier image, path and IsImageSelected stay unchanged. Exceptions are swallowed.
        /// </summary>
        public static void setImage()
        {
            try
            {
                if (AttachmentImage.imgFile != null)
                {
                    String fileNameWithPath = AttachmentImage.imgFile.Path;
                    string[] spearedbyDot = fileNameWithPath.Split('.');
                    string ext = spearedbyDot.Last();
                    // The jpg and jpeg tests use the current culture and the png test the
                    // invariant culture. All three ignore case, so "PNG" is accepted.
                    if (ext.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) || ext.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                        ext.Equals("png", StringComparison.InvariantCultureIgnoreCase))
                    {
                        userImagePath = AttachmentImage.imgFile.Path;
                        setinImage(userImagePath);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        private static void setinImage(string userImagePath)
        {

            // The image update and flag change run on the UI thread, since setImage is static and
            // may be called from elsewhere.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    UserImage.Source = userImagePath;
                    IsImageSelected = true;
                }
                catch (Exception)
                {
                }
            });

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Drops the subscription so a reply that arrives while the page is hidden neither
            // navigates nor alerts. OnAppearing subscribes again when the page returns.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesRegistrationStudent);
        }
    }
}
