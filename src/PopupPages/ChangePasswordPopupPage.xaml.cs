/*
 * Runs a password-change popup: submit validates three entries and posts them, and the reply
 * returns through MessagingCenter under MesChangePasswordCall. The handler is subscribed only
 * between OnAppearing and OnDisappearing; on code 200 it stores the new password and closes the
 * popup.
 */
using Velvetec.Helpers;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using Velvetec.WebServices;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPopupPage : PopupPage
    {
        /// <summary>
        /// Message key shared by the post in btnSubmit_Tapped and the subscription, so both must
        /// use the same value.
        /// </summary>
        readonly string MesChangePasswordCall = "ChangePasswordCall";

        public ChangePasswordPopupPage()
        {
            InitializeComponent();
    
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesChangePasswordCall, async (sender, jObj) =>
            {
                // HasValues is checked before indexing, so an empty reply goes straight to the
                // fallback alert.
                if (jObj.HasValues && (int)jObj["code"] == 200)
                {
                    // The stored password is the one the silent re-login sends.
                    SharedPref.SaveApplicationProperty<string>("password", etPassword.Text);
                    await PopupNavigation.PopAsync();
                }
                // Shown on success and failure alike; on success it appears after the popup is
                // popped.
                await Application.Current.MainPage.DisplayAlert(Constants.project_name, jObj.HasValues ? (string)jObj["data"] : "Something went wrong.", Constants.Ok_btn);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesChangePasswordCall);
        }

        void btnSubmit_Tapped(object sender, EventArgs e)
        {
            // Checks run in order: empty username or password, then empty confirmation, then
            // mismatch, so "abc" against "abd" yields ErrPasswordsMatch.
            string error = string.IsNullOrEmpty(etUsername.Text) || string.IsNullOrEmpty(etPassword.Text) ? Constants.ErrPassMes
                : string.IsNullOrEmpty(etConfirmPassword.Text) ? Constants.ErrConfirmPassMes
                : !etPassword.Text.Equals(etConfirmPassword.Text) ? Constants.ErrPasswordsMatch : null;
            if (error != null)
            {
                DisplayAlert(Constants.project_name, error, Constants.Ok_btn);
                return;
            }
            // The result arrives later through the subscription, not as a return value.
            new CallWebService().wsCallPost(RequestParameter.changePassword(etUsername.Text, etPassword.Text, etConfirmPassword.Text), "/user/changePassword", MesChangePasswordCall, true, true);
        }

        void btnClose_Tapped(object sender, EventArgs e)
        {
            PopupNavigation.PopAsync();
        }
    }
}
