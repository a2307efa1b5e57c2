/*
 * Collects a mobile number, checks locally that it is exactly ten digits, and asks the server to
 * send an OTP to it. The request goes through CallWebService, and the reply comes back as a
 * MessagingCenter message named by MesGetOtp. The page listens for that message only while
 * visible: it subscribes in OnAppearing and unsubscribes in OnDisappearing. On code 200 it opens
 * the OTP page with the typed number and country code, and on 201 it shows the already-registered
 * message.
 */
using System;
using System.Text.RegularExpressions;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Xamarin.Forms.Xaml;
using Velvetec.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Velvetec.Views;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using FFImageLoading.Forms;

namespace Velvetec.Views
{
    public partial class MobileVerifiedPage : ContentPage
    {
        /// <summary>
        /// Message name shared by the request in CallWebservice and the subscription; both must use
        /// the same string or the reply is never received.
        /// </summary>
        public string MesGetOtp = "GetOtp";

        public MobileVerifiedPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            subscriber();
        }

        public void subscriber()
        {
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetOtp, (sender, jObj) =>
            {
                lblErrMobile.Text = " ";

                // Codes other than 200 and 201 leave the page unchanged apart from the cleared
                // error label.
                if ((int)jObj["code"] == 200)
                {
                    string jobj = (string)jObj["result"];
                    Navigation.PushAsync(new OTPVerificationPage(etMobile.Text, etCountryCode.Text));
                }
                else if((int)jObj["code"] == 201)
                {
                    lblErrMobile.Text = Constants.MobileNumberAlreadyExist;
                }
            }, null);
        }

        public void CallWebservice()
        {
            CallWebService cws = new CallWebService();

            // Only the number is sent, e.g. "&mobile_no=9876543210" appended to the path; the
            // country code stays on the device.
            string userdata = "&mobile_no=" + etMobile.Text;

            cws.wsCallGet("/user/Mobileverrificationsendotp" + userdata, MesGetOtp, true, true);
        }

        private void Send_Clicked(object sender, EventArgs e)
        {
            lblErrMobile.Text = " ";

            if (IsValidate())
            {
                CallWebservice();
            }
        }

        private void Back_Clicked(object sender, EventArgs e)
        {
           
            lblErrMobile.Text = " ";
            Navigation.PopAsync();
        }
        private void etCountryCode_Completed(object sender, EventArgs e)
        {
            etMobile.Focus();
        }

        private void etMobile_Completed(object sender, EventArgs e)
        {
            if (IsValidate())
            {
                CallWebservice();
            }
        }

        public Boolean IsValidate()
        {


            if (string.IsNullOrEmpty(etMobile.Text) || string.IsNullOrWhiteSpace(etMobile.Text))
            {
                lblErrMobile.Text = Constants.ErrMobile;
                return false;
            }

            // MonoChanged caps the entry at ten characters, so passing this check means exactly
            // ten digits.
            if (etMobile.Text.Length < 10 || checkSpecialCharacter(etMobile.Text))

            {
                lblErrMobile.Text = Constants.ErrsValidMobile;
                return false;
            }
            return true;
        }

        private bool checkSpecialCharacter(string text)
        {
            // Returns true for empty text or text holding any non-digit, e.g. "98765a4321" gives
            // true and "9876543210" gives false.
            Regex regexItem = new Regex("[^0-9]");

            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            if (regexItem.IsMatch(text))
            {
                return true;
            }
            return false;
        }

        private void CountryCodeChanged(object sender, TextChangedEventArgs e)
        {
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            // Removes only the last character, but assigning Text raises TextChanged again, so a
            // pasted longer value is trimmed one character per call until three remain.
            if (text.Length > 3)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }

        private void MonoChanged(object sender, TextChangedEventArgs e)
        {
            lblErrMobile.Text = " ";
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            if (text.Length > 10)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }

        protected override void OnDisappearing()

        {
            base.OnDisappearing();
            // Without this the handler stays registered, and a later reply could push another OTP
            // page from a page no longer shown.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetOtp);
        }
    }
}
