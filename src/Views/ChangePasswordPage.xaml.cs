/*
 * Collects a new username and password, checks them on the device, posts them to the server and
 * handles the reply delivered through MessagingCenter. The subscription is added in OnAppearing
 * and removed in OnDisappearing, so replies are handled only while the page is on screen. On code
 * 200 the returned account data and module flags are stored as application properties and the main
 * page is replaced by the navigation drawer. Codes 201 to 203 show a server message in an alert.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : ContentPage
    {
        string imgImb = "";
        string UserId = "";
        string Username = "";

        /// <summary>
        /// The user id is kept so OnWebServiceCall can send it with the new credentials.
        /// </summary>
        public ChangePasswordPage(string userId)
        {
            InitializeComponent();
            UserId = userId;
        }

        /// <summary>
        /// This name is given to wsCallPost as the message to publish and is also used by Subscribe
        /// and Unsubscribe, so all three must match for the reply to reach this page.
        /// </summary>
        public static readonly string MesChangeUsernameCall = "ChangeUsernameCall";

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The reply is read by casting jObj["code"] to int. Codes outside 200 to 203 fall
            // through every branch and are ignored without a message.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesChangeUsernameCall, (sender, jObj) =>
            {
                if (jObj.HasValues)
                {
                    if ((int)jObj["code"] == 200)
                    {
                        SaveUserData(jObj);
                    }else if((int)jObj["code"] == 201)
                    {
                        // For code 201, data.username is an array and the loop keeps only its last
                        // entry. So ["taken", "too short"] shows "too short", and an empty array
                        // shows an empty message.
                        JArray usernameResponseJarr = (JArray)((JObject)jObj["data"])["username"];
                        string username = "";
                        foreach (var item in usernameResponseJarr)
                        {
                            username = (string)item;

                        }
                        ShowDisplayAlert(username);
                    }else if ((int)jObj["code"] == 202 || (int)jObj["code"] == 203)
                    {
                        // Codes 202 and 203 carry their message as a plain string in data.
                        ShowDisplayAlert((string)jObj["data"]);
                    }
                }
            });
        }

        private void ShowDisplayAlert(string mes)
        {
            DisplayAlert(Constants.project_name, mes, "OK");
        }

        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // Error labels are reset to a single space, the same value IsValidate writes when it
            // clears a label.
            if (IsValidate())
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = " ";
                lblErrConfirmPassword.Text = " ";
                OnWebServiceCall();
            }
        }

        /// <summary>
        /// Reads the data object of a success reply and writes each value to application properties
        /// before switching the main page.
        /// </summary>
        private void SaveUserData(JObject jObj)
        {
            JObject jObjData = (JObject)jObj["data"];

            string id = (string)jObjData["id"];
            SharedPref.SaveApplicationProperty<string>("id", id);

            string userType = (string)jObjData["userType"];

            // The Equals comparison is exact and case-sensitive, so only "Admin" or "teacher" set
            // IsTeacher to true.
            if (userType.Equals("Admin") || userType.Equals("teacher"))
            {
                SharedPref.SaveApplicationProperty<bool>("IsTeacher", true);
            }
            else
            {
                SharedPref.SaveApplicationProperty<bool>("IsTeacher", false);
            }

            string name = (string)jObjData["name"];
            SharedPref.SaveApplicationProperty<string>("name", name);

            bool firstLogin = (bool)jObjData["firstLogin"];
            SharedPref.SaveApplicationProperty<bool>("firstLogin", firstLogin);

            string url = (string)jObjData["url"];
            SharedPref.SaveApplicationProperty<string>("url", url);

            // The module flags sit two levels down, under data.module_list.data.
            JObject module_list = (JObject)((JObject)jObjData["module_list"])["data"];

            string studentprofile = (string)module_list["studentprofile"];
            SaveModuleValue("studentprofile", studentprofile);

            string attendance = (string)module_list["attendance"];
            SaveModuleValue("attendance", attendance);

            string complainbox = (string)module_list["complainbox"];
            SaveModuleValue("complainbox", complainbox);

            string downloads = (string)module_list["downloads"];
            SaveModuleValue("downloads", downloads);

            string events = (string)module_list["events"];
            SaveModuleValue("events", events);

            string examgeneration = (string)module_list["examgeneration"];
            SaveModuleValue("examgeneration", examgeneration);

            string examination = (string)module_list["examination"];
            SaveModuleValue("examination", examination);

            string homework = (string)module_list["homework"];
            SaveModuleValue("homework", homework);

            string lessonplanning = (string)module_list["lessonplanning"];
            SaveModuleValue("lessonplanning", lessonplanning);

            string notification = (string)module_list["notification"];
            SaveModuleValue("notification", notification);

            string papergenerator = (string)module_list["papergenerator"];
            // For teacher accounts papergenerator follows the server flag. Other accounts always
            // get "0", which SaveModuleValue stores as false.
            if (userType.Equals("Admin") || userType.Equals("teacher"))
            {
                SaveModuleValue("papergenerator", papergenerator);
            }
            else
            {
                SaveModuleValue("papergenerator", "0");
            }

            string practicetest = (string)module_list["practicetest"];
            SaveModuleValue("practicetest", practicetest);

            string syllabus = (string)module_list["syllabus"];
            SaveModuleValue("syllabus", syllabus);

            string timetable = (string)module_list["timetable"];
            SaveModuleValue("timetable", timetable);

            string parent_control = (string)module_list["parent_control"];
            SaveModuleValue("parent_control", parent_control);

            string guide = (string)module_list["guide"];
            SaveModuleValue("guide", guide);

            // The stored username and password come from the entry fields, not from the reply.
            SharedPref.SaveApplicationProperty<string>("username", etUsername.Text);
            SharedPref.SaveApplicationProperty<string>("password", etPassword.Text);
            SharedPref.SaveApplicationProperty<bool>("IsLoggedIn", true);
            SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);
            

            NavigationDrawerPage navigationDrawer = new NavigationDrawerPage() { Title = "Dashboard" };

            // The page is swapped inside BeginInvokeOnMainThread because this code runs from the
            // messaging callback, which may not be on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Application.Current.MainPage = navigationDrawer;
                }
                catch (Exception e)
                {

                }
            });
        }

        /// <summary>
        /// Turns a server flag into a bool. Only the exact string "1" gives true; null, "0" or any
        /// other value gives false.
        /// </summary>
        private void SaveModuleValue(string ModuleName, string Value)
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

        private void OnWebServiceCall()
        {
            CallWebService callWebService = new CallWebService();
            // The request header is built from the stored user id and the text the user entered.
            HeaderRequestParameter headerRequestParameter = RequestParameter.ChangeUsernameAndPassword(UserId, etUsername.Text, etPassword.Text);
            callWebService.wsCallPost(headerRequestParameter, "/user/ChangepasswordUsername", MesChangeUsernameCall, true, true);
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failure, setting only that field's
        /// error label. For example, a filled username with an empty password clears the username
        /// label, sets the password label and returns false. The last condition always holds once
        /// the earlier checks pass, so reaching it returns true.
        /// </summary>
        private bool IsValidate()
        {
            if (string.IsNullOrEmpty(etUsername.Text))
            {
                lblErrPassword.Text = " ";
                lblErrUsername.Text = Constants.ErrUnameMes;
                return false;
            }
            else if (string.IsNullOrEmpty(etPassword.Text))
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = Constants.ErrPassMes;
                return false;
            }
            else if (string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                lblErrUsername.Text = " ";
                lblErrConfirmPassword.Text = Constants.ErrConfirmPassMes;
                return false;
            }
            else if (!etPassword.Text.Equals(etConfirmPassword.Text))
            {
                lblErrUsername.Text = " ";
                lblErrPassword.Text = " ";
                lblErrConfirmPassword.Text = Constants.ErrPasswordsMatch;
                return false;
            }
            else if(!string.IsNullOrEmpty(etUsername.Text) && !string.IsNullOrEmpty(etPassword.Text) && !string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                return true;
            }
            return false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscription here pairs it with Subscribe in OnAppearing, so a reply
            // that arrives after the page has gone is not handled by it.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesChangeUsernameCall);
        }
    }
}
