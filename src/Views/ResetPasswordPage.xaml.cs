using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Linq;
using Velvetec.WebServices;
using Velvetec.Helpers;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        /// <summary>
        /// The mes forgot password service
        /// </summary>
        public string MesForgotPasswordService = "MesForgotPasswordService";

        /// <summary>
        /// The user mobile number
        /// </summary>
        String userMobileNumber;
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetPasswordPage"/> class.
        /// </summary>
        /// <param name="UserMobileNumber">The user mobile number.</param>
        public ResetPasswordPage(string UserMobileNumber)
        {
            InitializeComponent();
            userMobileNumber = UserMobileNumber;
        }

        /// <summary>
        /// Called when [appearing].
        /// </summary>
		protected override void OnAppearing()
        {
			base.OnAppearing();
            // Subscribes every time the page appears and nothing here unsubscribes, so a repeat
            // appearance adds another handler for the same message key. The null source filter
            // accepts the message from any CallWebService sender.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesForgotPasswordService, (sender, jObj) =>
            {
                // Only a code of 200 is acted on; any other code leaves the user on this page with
                // no message shown.
                if ((int)jObj["code"] == 200)
                {
                    // The alert is raised on the current main page, which the next line replaces
                    // right away.
                    Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Constants.project_name, Constants.PasswordResetSuccess, Constants.Ok_btn);
                    // Replacing MainPage drops the whole navigation stack, so the user cannot go
                    // back to this page.
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
            }, null);

		}

		/// <summary>
		/// return type in mean of edittext is null or passwords match
		/// </summary>
		/// <returns></returns>
		private bool IsValidate()
		{
			if (string.IsNullOrEmpty(etPassword.Text))
			{
                // Every failure clears the password label and shows its message under the confirm
                // field only.
                lblErrPassword.Text = " ";
                lblErrConfirmPassword.Text = Constants.ErrPassMes;
                return false;
			}

            if (string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                lblErrPassword.Text = " ";
                lblErrConfirmPassword.Text = Constants.ErrConfirmPassMes;
                return false;
            }

            // Equals is an ordinal, case-sensitive comparison, so "Abc" and "abc" do not match.
            if (!etPassword.Text.Equals(etConfirmPassword.Text))
            {
                lblErrPassword.Text = " ";
                lblErrConfirmPassword.Text = Constants.ErrPasswordsMatch;
                return false;
            }

            // The checks above already guarantee both fields are filled, so this condition is
            // always true here.
            if (!string.IsNullOrEmpty(etPassword.Text) && !string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                return true;
            }
            return false;
		}

        /// <summary>
        /// Handles the Clicked event of the BtnSubmit control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            if (IsValidate())
            {
                // call reset password webservices here
                OnWebServiceCall();
            }
        }

        /// <summary>
        /// Called when [web service call].
        /// </summary>
        void OnWebServiceCall()
        {
            CallWebService ws = new CallWebService();
            // The message key passed here must equal the one subscribed to in OnAppearing, or the
            // reply is never handled.
            ws.wsCallPost(RequestParameter.changePassword(userMobileNumber, etPassword.Text), "/user/ForgotPassword", MesForgotPasswordService, true, true);
        }
	}
}
