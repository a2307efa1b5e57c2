/*
 * Runs a login screen: it checks the typed username and password, posts them to a login web
 * service, and acts on the reply that arrives through MessagingCenter under the MesUserLoginCall
 * key. OnAppearing subscribes the reply handlers and OnDisappearing removes them, so replies reach
 * this page only while it is shown. The reply's numeric code picks the outcome: store session data
 * and swap the main page for a drawer page, show a message under the password field, or open a
 * registration or change-password page. A second subscription fills a package-amount list from a
 * call started by the static requestPackageListAmonut.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Set from the entries on each login attempt, so the success handler saves exactly the
        /// values that were sent.
        /// </summary>
        string Username;
        string Password;
        public const string MessagingCenterForAmontandList = "ListOfAmountAndPackage";
        public const string MesUserLoginCall = "MesUserLoginCall";
        /// <summary>
        /// Filled by UpdateListView, which clears it first, so each reply replaces the earlier list
        /// instead of adding to it.
        /// </summary>
        ObservableCollection<PaymentAmount> _AmountAndDataList;
        List<string> ModuleListing;

        string code = "";
        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            lblErrUsername.Text = "";
            lblErrPassword.Text = "";

            _AmountAndDataList = new ObservableCollection<PaymentAmount>();

            // The forgot-password row's visibility is set only here; OnAppearing sets the about
            // and register rows again but leaves this one as it is.
            if (App.IsVelvetecSchool)
            {
                stkAboutUs.IsVisible = false;
                stkRegister.IsVisible = true;
                stkForgotPassword.IsVisible = true;
            }
            else
            {
                stkAboutUs.IsVisible = true;
                stkRegister.IsVisible = false;
                stkForgotPassword.IsVisible = false;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (App.IsVelvetecSchool)
            {
                stkAboutUs.IsVisible = false;
                stkRegister.IsVisible = true;
            }
            else
            {
                stkAboutUs.IsVisible = true;
                stkRegister.IsVisible = false;
            }

            ModuleListing = new List<string>();

            // The key matches the one OnWebServiceCall passes to wsCallPost, so this handler
            // receives that call's reply. A reply with no values goes to the generic alert in the
            // else branch.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUserLoginCall, (sender, jObj) =>
            {
                if (jObj.HasValues)
                {
                    try
                    {
                        // If "code" is missing or not numeric, the cast throws and the catch below
                        // ends the handler without changing the screen.
                        int code = (int)jObj["code"];

                        if (code == 200)
                        {
                            // On code 200 the session data and saved credentials are written
                            // before the main page changes, so the drawer page can read them.
                            LoginHelper.StoreLoginData(jObj);

                            SharedPref.SaveApplicationProperty("username", Username);
                            SharedPref.SaveApplicationProperty("password", Password);

                            App.isLoginCheked = true;

                            SharedPref.SaveApplicationProperty<bool>("IsLoggedIn", true);
                            // Cleared here and set to true only by the 205 branch, so it shows
                            // which of the two branches ran last.
                            SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);

                            NavigationDrawerPage drawerPage = new NavigationDrawerPage()
                            {
                                Title = "Dashboard",
                            };

                            // The page swap is posted to the main thread because it changes the UI
                            // from inside a message callback.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    Application.Current.MainPage = drawerPage;
                                }
                                catch (Exception)
                                {

                                }
                            });
                        }
                        else if (code == 203)
                        {
                            // Code 203 shows the reply's "msg" text, while 201 and 204 show "data"
                            // as text.
                            lblErrPassword.Text = (string)jObj["msg"];
                        }
                        else if (code == 201)
                        {
                            lblErrPassword.Text = (string)jObj["data"];
                        }
                        else if (code == 202)
                        {
                            // For code 202, "data" must be an object; NavigatetoAnotherPageAsync
                            // reads the user and batch fields from it.
                            JObject data1 = (JObject)jObj["data"];
                            NavigatetoAnotherPageAsync(data1);
                        }
                        else if (code == 204)
                        {
                            lblErrPassword.Text = (string)jObj["data"];
                        }
                        else if (code == 205)
                        {
                            // Only user_id from "data" is passed on; the flag is saved before the
                            // page changes.
                            JObject data = (JObject)jObj["data"];
                            string user_id_ = (string)data["user_id"];
                            string id = (string)data["batch_id"];

                            SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", true);
                            NavigateToChangeUsernamePasswordPage(user_id_);
                        }
                    }
                    catch (Exception)
                    {

                    }

                }
                else
                {
                    DialogShow();
                }
            });

            // Unlike the login handler, this one does not check HasValues first, and only code 200
            // causes any change.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MessagingCenterForAmontandList, (s, jObj) =>
            {
                int Code = (int)jObj["code"];

                if (Code == 200)
                {

                    UpdateListView(jObj);
                }
                else if (Code == 201)
                {

                }

            });

        }


        /// <summary>
        /// Expects a "result" array. Each entry gets formatted text: an amount of "500" becomes
        /// Constants.Rupees plus " 500", and a lastdate value gets "Expired On " put in front of
        /// it.
        /// </summary>
        private void UpdateListView(JObject jObj)
        {
            JArray Jdata = (JArray)jObj["result"];

            _AmountAndDataList.Clear();

            for (int i = 0; i < Jdata.Count; i++)
            {
                JObject temp = (JObject)Jdata[i];
                PaymentAmount obj = new PaymentAmount
                {
                    code = (string)temp["code"],
                    amount = Constants.Rupees + " " + (string)temp["amount"],
                    description = (string)temp["description"],
                    lastdate = "Expired On " + (string)temp["lastdate"],
                };

                _AmountAndDataList.Add(obj);
            }

        }

        /// <summary>
        /// Static, so it can be called without a page instance. The reply is handled only if a
        /// LoginPage is currently subscribed, meaning it is between OnAppearing and OnDisappearing.
        /// </summary>
        public static void requestPackageListAmonut()
        {

            CallWebService callWebService = new CallWebService();
            callWebService.wsCallGet("/master/Packagedetails", MessagingCenterForAmontandList, true, true);


        }

        /// <summary>
        /// Replaces the whole main page with a new navigation stack instead of pushing onto the
        /// current one.
        /// </summary>
        private void NavigateToChangeUsernamePasswordPage(string id)
        {
            Application.Current.MainPage = new NavigationPage(new ChangePasswordPage(id));
        }


        /// <summary>
        /// Pushes onto this page's own navigation stack, so back navigation returns to the login
        /// page.
        /// </summary>
        async void NavigatetoAnotherPageAsync(JObject Data)
        {
            string msg = (string)Data["msg"];
            string user_id_ = (string)Data["user_id"];
            string batch_id_ = (string)Data["batch_id"];
            string batch_name_ = (string)Data["batch_name"];

            await Navigation.PushAsync(new UserRegistrationPage(user_id_, batch_id_, batch_name_));

        }

        private void DialogShow()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "Something went wrong.", "OK");
        }

        /// <summary>
        /// Stores true only for the exact string "1". Null, "0", " 1" and any other value store
        /// false.
        /// </summary>
        public static void SaveModuleValue(string ModuleName, string Value)
        {
            if (Value != null && Value.Equals("1"))
            {
                SharedPref.SaveApplicationProperty<bool>(ModuleName, true);
            }
            else
            {

                SharedPref.SaveApplicationProperty<bool>(ModuleName, false);
            }

        }

        /// <summary>
        /// Removes both subscriptions so replies that come after the page is hidden do not update
        /// it.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesUserLoginCall);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MessagingCenterForAmontandList);
        }

        /// <summary>
        /// The fields are assigned before validation so the success handler can later save these
        /// same values.
        /// </summary>
        private void BtnLogin_Clicked(object sender, System.EventArgs e)
        {
            Username = etUsername.Text;
            Password = etPassword.Text;
            if (IsValidate(Username, Password))
            {
                // A single space, not an empty string, clears the error labels after a valid
                // attempt.
                lblErrUsername.Text = " ";
                lblErrPassword.Text = " ";
                OnWebServiceCall(Username, Password);
            }
        }

        void OnWebServiceCall(string username, string password)
        {
            CallWebService callWebService = new CallWebService();
            callWebService.wsCallPost(RequestParameter.UserLogin(username, password), "/user/login", MesUserLoginCall, true, true);
        }

        /// <summary>
        /// The username is checked first, so only one error message shows at a time. The other
        /// label is blanked so an earlier message does not stay.
        /// </summary>
        bool IsValidate(string username, string password)
        {
            if (string.IsNullOrEmpty(username))
            {
                lblErrUsername.Text = Constants.ErrUnameMes;
                lblErrPassword.Text = " ";
                return false;
            }
            else if (string.IsNullOrEmpty(password))
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = Constants.ErrPassMes;
                return false;
            }
            else if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the main page with the about drawer, posted to the main thread like the login
        /// success path.
        /// </summary>
        private void BtnAboutSchool_Clicked(object sender, EventArgs e)
        {
            AboutSchoolDrawerPage drawerPage = new AboutSchoolDrawerPage()
            {
                Title = "About Us",
            };

            Task.Delay(300);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Application.Current.MainPage = drawerPage;
                }
                catch (Exception)
                {

                }
            });
        }

        async void Register_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MobileVerifiedPage());
        }

        /// <summary>
        /// Pressing return in the username entry moves focus to the password entry.
        /// </summary>
        private void etUsername_Completed(object sender, EventArgs e)
        {
            etPassword.Focus();
        }

        /// <summary>
        /// Same as the login button, so pressing return in the password entry submits the form.
        /// </summary>
        private void etPassword_Completed(object sender, EventArgs e)
        {
            Username = etUsername.Text;
            Password = etPassword.Text;
            if (IsValidate(Username, Password))
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = " ";
                OnWebServiceCall(Username, Password);
            }
        }

        /// <summary>
        /// Opens the OTP page only for a username that passes IsUsernameValidate, and passes the
        /// typed text to that page.
        /// </summary>
        private void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            if (IsUsernameValidate())
            {
                Application.Current.MainPage = new ForgotPasswordOTPPage(etUsername.Text);
            }
        }

        /// <summary>
        /// Checks run in this order: empty, then non-digit characters, then length. For example,
        /// "98765abcde" fails with ErrUnameMes2, and "12345" fails with ErrUnameMes3.
        /// </summary>
        bool IsUsernameValidate()
        {
            if (string.IsNullOrEmpty(etUsername.Text))
            {
                lblErrUsername.Text = Constants.ErrUnameMes;
                lblErrPassword.Text = " ";
                return false;
            }

            else if (!IsDigitsOnly(etUsername.Text))
            {
                lblErrUsername.Text = Constants.ErrUnameMes2;
                lblErrPassword.Text = " ";
                return false;
            }
            else if (etUsername.Text.Length != 10)
            {
                lblErrUsername.Text = Constants.ErrUnameMes3;
                lblErrPassword.Text = " ";
                return false;
            }
            else
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = " ";
                return true;
            }
        }
        /// <summary>
        /// Accepts only ASCII '0' to '9'. An empty string returns true, but the caller rejects
        /// empty input before calling this.
        /// </summary>
        bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Each call removes one trailing character once the text is over 20 characters. Assigning
        /// Text raises TextChanged again, so a 25-character paste is cut one character at a time
        /// down to 20.
        /// </summary>
        private void EtUsername_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = etUsername.Text;

            if (text.Length > 20)
            {
                text = text.Remove(text.Length - 1);
                etUsername.Text = text;

            }
        }
    }
}
