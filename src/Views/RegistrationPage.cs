/*
 * Collects a new user's registration details, validates them and posts them to the registration
 * web service, then routes the user according to the reply code. Course options and registration
 * results arrive asynchronously: each CallWebService call is given a message name, and the
 * matching MessagingCenter subscription set up in OnAppearing handles the reply. Those
 * subscriptions are removed in OnDisappearing, so they bracket each visit to the page. Location is
 * gathered into static fields through the geolocator plugin, with "0.0" fallbacks when permission
 * or the location service is refused. A code of 200 stores the credentials and logs in, which
 * replaces the main page with the navigation drawer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        /// <summary>
        /// Choices shown in the standard popup; recreated empty on each OnAppearing and filled by
        /// the course list reply handler.
        /// </summary>
        ObservableCollection<SelectionFromListModel> courseList;
        public RegistrationPage(string mobileno)
        {
            InitializeComponent();
            _moNo = mobileno;
            NavigationPage.SetHasNavigationBar(this, false);
            // Set only after InitializeComponent because the setter changes imgMale and imgFemale,
            // which exist only once the XAML is loaded; male is the starting choice.
            IsMaleSelected = true;
            // Keeps a date of birth in the future from being picked.
            dpDOB.MaximumDate = DateTime.Now;

            etPassword.TextChanged += (object sender, TextChangedEventArgs args) =>
            {

                string text = etPassword.Text;

                // Trims one character per event, but assigning Text raises TextChanged again, so a
                // paste of 13 characters is cut to 12, 11, then 10, where the check stops the
                // recursion.
                if (text.Length > _limit)
                {

                    text = text.Remove(text.Length - 1);

                    etPassword.Text = text;

                }

            };
            // Same cap as the password entry, so both entries hold at most _limit characters when
            // IsValidate compares them.
            etConfirmPassword.TextChanged += (object sender, TextChangedEventArgs args) =>
            {

                string text = etConfirmPassword.Text;

                if (text.Length > _limit)
                {

                    text = text.Remove(text.Length - 1);

                    etConfirmPassword.Text = text;

                }

            };
        }



        /// <summary>
        /// Requests the course list; the reply is handled by the MesGetCourseList subscription made
        /// in OnAppearing, not by a return value.
        /// </summary>
        public void GetStandard()
        {
            var callService = new CallWebService();
            callService.wsCallGet("/papergenerator/Getcourses", MesGetCourseList, true, true);
        }

        public static Geocoder geoCoder;
        public bool IsLocationOn;
        private string Username;
        /// <summary>
        /// Static, so these values are shared by every instance of the page; WebServiceCall sends
        /// Latitute and Logitude with the registration.
        /// </summary>
        public static string Logitude;
        public static string Latitute;
        public static string _moNo;
        public static string Location;
        /// <summary>
        /// Asks for location permission with an explanatory message; without it the coordinates
        /// fall back to "0.0" and Location to a single space, so the request always has some value
        /// when permission is refused.
        /// </summary>
        public async void LocationPermission()
        {
            if (await Utility.CheckPermissions(Permission.Location, "For tagging location, location permission is required.") == PermissionStatus.Granted)
            {
                GetCurrentLocation();
            }
            else
            {
                Logitude = "0.0";
                Location = " ";
                Latitute = "0.0";

            }
        }
        /// <summary>
        /// Returns true when the user taps "OK", which GetCurrentLocation takes as consent to open
        /// the location settings.
        /// </summary>
        public static async Task<bool> Alertshow()
        {
            return await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, "Your location service is disable.Please turn on for get your location.", "OK", "Maybe later");
        }
        /// <summary>
        /// Branches on whether the device location service is on: if off, the user either goes to
        /// settings or gets the "0.0" fallback values; if on, GetLocation reads the position.
        /// </summary>
        public static async void GetCurrentLocation()
        {
            var locator = CrossGeolocator.Current;
            // Plugin.Geolocator takes this accuracy in meters.
            locator.DesiredAccuracy = 50;

            if (!locator.IsGeolocationEnabled)
            {
                bool dialogButtonStatus = await Alertshow();
                if (dialogButtonStatus)
                {
                    openSetting();
                }
                else
                {
                    Logitude = "0.0";
                    Latitute = "0.0";
                    Location = " ";
                }
            }
            else
            {
                GetLocation(locator);
            }
        }

        /// <summary>
        /// Waits up to 60000 ms (one minute) for a fix; if the call throws or times out, the
        /// exception is swallowed and Logitude and Latitute keep whatever they held before, which
        /// is null if nothing set them earlier.
        /// </summary>
        public static async void GetLocation(IGeolocator locator)
        {
            try
            {
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 60000);
                Logitude = position.Longitude.ToString();
                Latitute = position.Latitude.ToString();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Marks App.IsFromSetting and opens the Android location source settings screen through an
        /// intent started on Forms.Context.
        /// </summary>
        public static void openSetting()
        {
            App.IsFromSetting = true;
            global::Android.Content.Intent intent = new global::Android.Content.Intent(global::Android.Provider.Settings.ActionLocationSourceSettings);
            Forms.Context.StartActivity(intent);
        }


        /// <summary>
        /// Message names tie each outgoing request or popup to its MessagingCenter handler; they
        /// must match the names used when subscribing and unsubscribing.
        /// </summary>
        readonly string MesGetCourseList = "GetCourseList";
        readonly string MesStandardSelection = "StandardSelection";

        /// <summary>
        /// Course id sent as the standard on registration; set by the first course in the reply or
        /// by a popup selection, and empty until one of those happens.
        /// </summary>
        string standardId = "";
        /// <summary>
        /// Each appearance rebuilds the course list, requests courses, asks for location and
        /// re-subscribes the handlers that OnDisappearing removes.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
           
            courseList = new ObservableCollection<SelectionFromListModel>();
            GetStandard();
            geoCoder = new Geocoder();
            LocationPermission();

            // The popup reports the chosen course back here; the label shows its name and
            // standardId takes its id for the request.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection, (sender, arg) =>
            {
                lblStandardFilter.Text = arg.Text;
                standardId = arg.Id;

            });
            // Handles the course list reply: on code 200 the "result" array is copied into
            // courseList as id/name pairs; for other codes the list is left as it was.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetCourseList, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    var jsonArray = (JArray)jObj["result"];

                    courseList.Clear();
                    for (int i = 0; i <= jsonArray.Count - 1; i++)
                    {
                        JObject jsonObject = (JObject)jsonArray[i];

                        SelectionFromListModel model = new SelectionFromListModel();
                        model.Id = (string)jsonObject["id"];
                        model.Text = (string)jsonObject["name"];
                        // The first course is preselected, so a user who never opens the popup
                        // still registers with a course, for example the first entry's id becomes
                        // standardId.
                        if (i == 0)
                        {
                            model.IsSelected = true;
                            standardId = model.Id;

                        }
                        else
                        {
                            model.IsSelected = false;
                        }
                        courseList.Add(model);
                    }
                    // Guards the label update against an empty "result" array, where courseList[0]
                    // would throw.
                    if (courseList.Count != 0)
                    {
                        lblStandardFilter.Text = courseList[0].Text;
                    }
                }
                else
                {
                    int code = (int)jObj["code"];
                }
            });

            // Runs once login finishes: it marks the session as logged in, clears the
            // username-change redirect flag and swaps the main page to the dashboard drawer.
            MessagingCenter.Subscribe<LoginHelper, int>(this, "LoginCallBack", (sender, status) =>
            {
                App.isLoginCheked = true;
                SharedPref.SaveApplicationProperty("IsLoggedIn", true);
                SharedPref.SaveApplicationProperty("RedirectToChangeUsername", false);
                // Removes itself so a later callback does not replace the main page a second time;
                // OnDisappearing does not remove this subscription.
                MessagingCenter.Unsubscribe<LoginHelper, int>(this, "LoginCallBack");
                var menuPage = new NavigationDrawerPage
                {
                    Title = "Dashboard"
                };
                // Assigning MainPage is UI work, so it is queued onto the main thread; any
                // exception from the swap is swallowed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        Xamarin.Forms.Application.Current.MainPage = menuPage;
                    }
                    catch (Exception)
                    {

                    }
                });
            });


            // Routes the registration reply by its "code" value; an empty JObject means no usable
            // reply and shows a generic error instead.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesRegistrationStudent, async (sender, jObj) =>
                {
                    if (jObj.HasValues)
                    {
                        try
                        {
                            int code = (int)jObj["code"];



                            // On 200 the user is told registration worked, then the credentials
                            // are saved and a login request starts; the LoginCallBack handler
                            // above finishes the flow.
                            if (code == 200)
                            {

                                await DisplayAlert(Constants.project_name, "Registered successfully.", "OK");

                                // The mobile number passed to the constructor serves as the
                                // username.
                                SharedPref.SaveApplicationProperty<string>("username", _moNo);
                                SharedPref.SaveApplicationProperty<string>("password", etPassword.Text);

                                new LoginHelper().LoginWebServiceCall(this);

                            }
                            else if (code == 202)
                            {
                                // A 202 reply carries user and batch details in "data", which are
                                // handed to UserRegistrationPage.
                                var data = (JObject)jObj["data"];

                                NavigatetoAnotherPageAsync(data);

                            }
                            else if (code == 205)
                            {
                                // A 205 reply sets the redirect flag and opens ChangePasswordPage
                                // with the returned user id; batch_id is read but not passed on.
                                var data = (JObject)jObj["data"];
                                string UserId = (string)data["user_id"];
                                string BatchId = (string)data["batch_id"];
                                SharedPref.SaveApplicationProperty("RedirectToChangeUsername", true);

                                NavigateToChangeUsernamePasswordPage(UserId);
                            }
                            else if (code == 201)
                            {
                                // A 201 reply carries a message string in "data", shown as an
                                // alert on the current main page.
                                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, (string)jObj["data"], "OK");
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        // Reached when the reply object has no values.
                        DialogShow();
                    }
                });
        }

        void DialogShow()
        {
            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, "Something went wrong.", "OK");

        }
        /// <summary>
        /// Reads the fields from a 202 reply and pushes UserRegistrationPage on this page's
        /// navigation stack; "msg" is read but not passed.
        /// </summary>
        private async void NavigatetoAnotherPageAsync(JObject Data)
        {
            var msg = (string)Data["msg"];
            var user_id = (string)Data["user_id"];
            var batch_id = (string)Data["batch_id"];
            var batch_name = (string)Data["batch_name"];

            await Navigation.PushAsync(new UserRegistrationPage(user_id, batch_id, batch_name));

        }

        private async void NavigateToChangeUsernamePasswordPage(string userId)
        {
            await Navigation.PushAsync(new ChangePasswordPage(userId));
        }

        private void ShowDisplayAlert(string mes)
        {
            this.DisplayAlert(Constants.project_name, mes, "ok");
        }
        /// <summary>
        /// Stores a flag as true only for the exact string "1"; null or any other value, such as
        /// "0" or "true", stores false.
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

        /// <summary>
        /// Sends the registration only when every check passes, clearing the error labels before
        /// posting.
        /// </summary>
        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            if (IsValidate())
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                WebServiceCall();
            }
        }

        /// <summary>
        /// Checks fields in a fixed order and stops at the first failure, showing only that field's
        /// error and blanking the other labels, so at most one error is visible at a time.
        /// </summary>
        private bool IsValidate()
        {
            // Blank or whitespace-only names fail here before the character check.
            if (string.IsNullOrEmpty(etFirstname.Text) || string.IsNullOrWhiteSpace(etFirstname.Text))
            {
                lblErrFirstname.Text = Constants.ErrFnameMes;
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (checkStringValidation(etFirstname.Text) || etFirstname.Text.Length < 3)
            {
                // Rejects first names with characters other than letters, spaces and hyphens, or
                // shorter than 3 characters, e.g. "Al"; the middle name has no minimum length.
                lblErrFirstname.Text = Constants.ErrCoorectFnameMes;
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(etMiddleName.Text) || string.IsNullOrWhiteSpace(etMiddleName.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = Constants.ErrMnameMes;
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (checkStringValidation(etMiddleName.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = Constants.ErrCorrectMnameMes;
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(etLastname.Text) || string.IsNullOrWhiteSpace(etLastname.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = Constants.ErrLnameMes;
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (checkStringValidation(etLastname.Text) || etLastname.Text.Length < 3)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = Constants.ErrCorrectLnameMes;
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(etLocation.Text) || string.IsNullOrWhiteSpace(etLocation.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = Constants.ErrMsgCity;
                return false;
            }
            else if (checkStringValidation(etLocation.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = Constants.ErrcorrectMsgCity;
                return false;
            }

            else if (lblDOB.Text.Equals("DOB", StringComparison.CurrentCultureIgnoreCase))
            {
                // lblDOB keeps its "DOB" placeholder until datePicker_DateSelected writes a date,
                // so this detects that no date was picked; the comparison ignores case.
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = Constants.ErrDOBMes;
                lblErrContact1.Text = " ";
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(etPassword.Text) || string.IsNullOrWhiteSpace(etPassword.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = Constants.ErrPasswMes;
                lblErrContact2.Text = " ";
                lblErrLocation.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(etConfirmPassword.Text) || string.IsNullOrWhiteSpace(etConfirmPassword.Text))
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = Constants.ErrReEnterPassMes;
                lblErrLocation.Text = " ";
                return false;
            }
            else if (etPassword.Text != etConfirmPassword.Text)
            {
                lblErrFirstname.Text = " ";
                lblErrMiddlename.Text = " ";
                lblErrLastName.Text = " ";
                lblErrDOBName.Text = " ";
                lblErrContact1.Text = " ";
                lblErrContact2.Text = Constants.ErrNotmatchMes;
                lblErrLocation.Text = " ";
                return false;
            }


            // All earlier branches returned on failure, so this only confirms the fields are
            // non-empty before reporting success.
            if (!string.IsNullOrEmpty(etFirstname.Text) && !string.IsNullOrEmpty(etMiddleName.Text)
                       && !string.IsNullOrEmpty(etLastname.Text) && !string.IsNullOrEmpty(etLocation.Text)
                       && !string.IsNullOrEmpty(lblDOB.Text) && !string.IsNullOrEmpty(etPassword.Text)
                       && !string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for text that is invalid: null, empty, or containing any character outside
        /// a-z, A-Z, space and hyphen; "Ann-Marie" returns false while "Ann1" returns true.
        /// </summary>
        private bool checkStringValidation(string text)
        {
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^a-zA-Z -]");
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            else if (rgx.IsMatch(text))
            {
                return true;
            }

            return false;
        }

        public string imgBase64 = "";
        private void WebServiceCall()
        {
            // The request carries gender as "M" or "F", taken from the radio-style selection.
            string Gender = "M";
            if (IsMaleSelected)
            {
                Gender = "M";
            }
            else
            {
                Gender = "F";
            }

            var callService = new CallWebService();
            // Posts the form with the standard id, the static coordinates and the mobile number;
            // the reply arrives through the MesRegistrationStudent subscription.
            callService.wsCallPost(RequestParameter.RegisterUser(etFirstname.Text, etLastname.Text, etMiddleName.Text,
                lblDOB.Text, etPassword.Text, standardId, Gender, etLocation.Text, Latitute, Logitude, _moNo),
                "/user/Registeruser", MesRegistrationStudent, true, true);

        }

        private void DOB_Tapped(object sender, EventArgs e)
        {
            dpDOB.Focus();
        }

        private void datePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Formats the picked date as year-month-day, e.g. 5 March 2004 becomes "2004-03-05",
            // and the black text replaces the placeholder look.
            lblDOB.Text = string.Format("{0:yyyy-MM-dd}", dpDOB.Date);
            lblDOB.TextColor = Color.Black;
        }

        private void datePicker_Unfocused(object sender, FocusEventArgs e)
        {

        }

        private void BackToLogin_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private void etFirstname_Completed(object sender, EventArgs e)
        {
            etMiddleName.Focus();
        }

        private void etMiddleName_Completed(object sender, EventArgs e)
        {
            etLastname.Focus();
        }

        private void etLastname_Completed(object sender, EventArgs e)
        {
            etLocation.Focus();
        }

        private void etLocation_Completed(object sender, EventArgs e)
        {

        }

        public static string userImagePath = "";
        public static CachedImage UserImage;

        private void MaleGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IsMaleSelected = true;
        }

        private void FemaleGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            IsMaleSelected = false;
        }

        private bool _isMaleSelected;
        /// <summary>
        /// Setting the value also swaps the check images, so the two options always show opposite
        /// states.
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
        /// Opens the course popup with the current list; the choice comes back through the
        /// MesStandardSelection subscription.
        /// </summary>
        private void StandardFilter_Tapped(object sender, EventArgs e)
        {
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesStandardSelection, Constants.SelectCourse, courseList));
        }

        /// <summary>
        /// Removes the reply and popup handlers so a hidden page does not react to messages and the
        /// next OnAppearing does not add duplicates.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesRegistrationStudent);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetCourseList);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardSelection);
        }
        /// <summary>
        /// Maximum length for both password entries, enforced by the TextChanged handlers set up in
        /// the constructor.
        /// </summary>
        private int _limit = 10;
    }
}
