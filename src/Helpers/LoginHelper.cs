/*
 * Logs in again with stored credentials and caches the user's profile and module switches in
 * application properties. LoginWebServiceCall subscribes a one-shot handler, then POSTs to
 * /user/login. On 200, StoreLoginData saves the profile. On 201, the user is told the password
 * changed, logged out and sent to LoginPage. After any code, a LoginCallBack message is sent.
 * StoreLoginData reads the response's data object and stores each module flag as a bool through
 * SaveModuleValue, with some flags overridden by user type.
 */
using System;
using Newtonsoft.Json.Linq;
using Velvetec.Views;
using Xamarin.Forms;
using Velvetec.WebServices;
using Velvetec.Helpers;

namespace Velvetec.Helpers
{
    class LoginHelper
    {
        public void LoginWebServiceCall(Page thisobj)
        {
            // The subscription and the POST must use the same message name for the response to
            // reach this handler.
            string MesCheckUserLoginCall = "MesCheckUserLoginCall";
            MessagingCenter.Subscribe<CallWebService, JObject>(
                this,
                MesCheckUserLoginCall,
                (sender, jObj) =>
                {
                    // Unsubscribing first limits the handler to one response per call.
                    // isLoginCheked is set whatever code comes back.
                    MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesCheckUserLoginCall);
                    App.isLoginCheked = true;
                    var code = (int)jObj["code"];
                    if (code == 200)
                    {
                        StoreLoginData(jObj);
                    }
                    else if (code == 201)
                    {
                        // The alert is not awaited, so the flags are cleared and the root page is
                        // replaced straight after it is shown.
                        App.Current.MainPage.DisplayAlert(
                            Constants.project_name,
                            Constants.PasswordChanged,
                            Constants.okTitle);
                        SharedPref.SaveApplicationProperty<bool>("IsLoggedIn", false);
                        SharedPref.SaveApplicationProperty<bool>("RedirectToChangeUsername", false);
                        Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                    // Sent with 1 for every code, so listeners learn only that the check finished,
                    // not whether it succeeded.
                    MessagingCenter.Send(this, "LoginCallBack", 1);
                });


            // Empty strings are sent unless both username and password keys exist.
            string username = "";
            string password = "";
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("username") &&
                Xamarin.Forms.Application.Current.Properties.ContainsKey("password"))
            {
                username = SharedPref.LoadApplicationProperty<string>("username");
                password = SharedPref.LoadApplicationProperty<string>("password");
            }
            CallWebService callWs = new CallWebService();
            callWs.wsCallPost(RequestParameter.UserLogin(username, password),
                "/user/login",
                MesCheckUserLoginCall,
                true,
                true);
        }

        /// <summary>
        /// Expects data, data.userType and data.module_list.data to be present. A missing userType
        /// fails at Equals, and a missing firstLogin fails the bool cast.
        /// </summary>
        public static void StoreLoginData(JObject jObj)
        {
            JObject dataObj = (JObject)jObj["data"];
            var id = (string)dataObj["id"];
            SharedPref.SaveApplicationProperty<string>("id", id);

            var userType = (string)dataObj["userType"];
            // The match is exact and case-sensitive: "Admin" or "teacher" sets IsTeacher true,
            // while "Teacher" or "student" sets it false.
            if (userType.Equals("Admin") || userType.Equals("teacher"))
            {
                SharedPref.SaveApplicationProperty<bool>("IsTeacher", true);
            }
            else
            {
                SharedPref.SaveApplicationProperty<bool>("IsTeacher", false);
            }

            var name = (string)dataObj["name"];
            SharedPref.SaveApplicationProperty<string>("name", name);

            var firstLogin = (bool)dataObj["firstLogin"];
            SharedPref.SaveApplicationProperty<bool>("firstLogin", firstLogin);

            var url = (string)dataObj["url"];
            SharedPref.SaveApplicationProperty<string>("url", url);
            
            var expiry_date = (string)dataObj["expiry_date"];
            // The date is written only when non-empty, so an empty value leaves any earlier stored
            // date in place.
            if(!string.IsNullOrEmpty(expiry_date))
            {
                 SharedPref.SaveApplicationProperty<string>("expiry_date", expiry_date);
            }

            var expiry_flag = (string)dataObj["expiry_flag"];
            // Unlike expiry_date, expiry_flag and package_type are saved even when null.
            SharedPref.SaveApplicationProperty<string>("expiry_flag", expiry_flag);

            var package_type = (string)dataObj["package_type"];
            SharedPref.SaveApplicationProperty<string>("package_type", package_type);

            // The switches sit two levels down, at data.module_list.data.
            JObject moduleListObj = (JObject)((JObject)dataObj["module_list"])["data"];

            var studentprofile = (string)moduleListObj["studentprofile"];
            SaveModuleValue("studentprofile", studentprofile);

            var attendance = (string)moduleListObj["attendance"];
            SaveModuleValue("attendance", attendance);

            var complainbox = (string)moduleListObj["complainbox"];
            SaveModuleValue("complainbox", complainbox);

            var downloads = (string)moduleListObj["downloads"];
            SaveModuleValue("downloads", downloads);

            var events = (string)moduleListObj["events"];
            SaveModuleValue("events", events);

            var examgeneration = (string)moduleListObj["examgeneration"];
            SaveModuleValue("examgeneration", examgeneration);

            var examination = (string)moduleListObj["examination"];
            SaveModuleValue("examination", examination);

            var homework = (string)moduleListObj["homework"];
            SaveModuleValue("homework", homework);

            var lessonplanning = (string)moduleListObj["lessonplanning"];
            SaveModuleValue("lessonplanning", lessonplanning);

            var notification = (string)moduleListObj["notification"];
            SaveModuleValue("notification", notification);


            var papergenerator = (string)moduleListObj["papergenerator"];
            // Only Admin and teacher users keep the server's paper generator switch; other users
            // have it stored as off.
            if (userType.Equals("Admin") || userType.Equals("teacher"))
            {
                SaveModuleValue("papergenerator", papergenerator);
            }
            else
            {
                SaveModuleValue("papergenerator", "0");
            }

            var practicetest = (string)moduleListObj["practicetest"];
            SaveModuleValue("practicetest", practicetest);
            var syllabus = (string)moduleListObj["syllabus"];
            SaveModuleValue("syllabus", syllabus);

            var timetable = (string)moduleListObj["timetable"];
            SaveModuleValue("timetable", timetable);

            var parent_control = (string)moduleListObj["parent_control"];
            // This flag is stored as off whatever the server sends.
            SaveModuleValue("parent_control", "0");

            var guide = (string)moduleListObj["guide"];
            SaveModuleValue("guide", guide);

            var questionbank = (string)moduleListObj["questionbank"];
            SaveModuleValue("questionbank", questionbank);

            var fees = (string)moduleListObj["fees"];
            // This is the reverse of papergenerator: Admin and teacher users have fees stored as
            // off, and other users keep the server value.
            if (userType.Equals("Admin") || userType.Equals("teacher"))
            {
                SaveModuleValue("fees", "0");
            }
            else
            {
                SaveModuleValue("fees", fees);
            }
        }

        /// <summary>
        /// Only the exact string "1" enables a module. null, "0", "true" and " 1" all store false.
        /// </summary>
        private static void SaveModuleValue(String ModuleName, String Value)
        {
            if (Value != null && Value.Equals("1"))
            {
                // Module enabled
                SharedPref.SaveApplicationProperty<bool>(ModuleName, true);
            }
            else
            {
                SharedPref.SaveApplicationProperty<bool>(ModuleName, false);
            }
        }
    }
}
