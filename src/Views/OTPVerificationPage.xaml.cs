/*
 * Verifies a four-digit OTP sent to the mobile number passed in from the previous page, and offers
 * a resend after a 30-second wait. Each digit sits in its own single-character entry.
 * OnTextChanged trims extra input and moves focus forward or back, and IsValidate checks that all
 * four are digits before OtpVerified sends them joined. Server replies arrive as MessagingCenter
 * messages, subscribed in OnAppearing and removed in OnDisappearing. A verified code opens the
 * registration page, and a successful resend shows the server's text and restarts the wait.
 */
using System;
using System.Text.RegularExpressions;
using Velvetec.Helpers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.WebServices;
namespace Velvetec.Views
{
    public partial class OTPVerificationPage : ContentPage
    {
        string _MoNo = " ";
        string _CountryCode = " ";
        Countdown countdown;

        /// <summary>
        /// These names must match the ones passed to wsCallGet in OtpVerified and resendOtp so the
        /// subscriptions receive the replies.
        /// </summary>
        public string MesotpVerified = "Verifiy Otp";
        public string MesResendotpVerified = "resendOtp";

        public OTPVerificationPage(string MobileNumer, string CountryCode)
        {
            InitializeComponent();
            _MoNo = MobileNumer;
            _CountryCode = CountryCode;

            // Shows only the last four digits, e.g. code "+91" and "9876543210" give "+91
            // ******3210"; the number needs at least four characters or Substring throws.
            lblMobileno.Text = _CountryCode + " ******" + MobileNumer.Substring(MobileNumer.Length - 4);

            // Resend starts disabled and greyed out until the first timer fires.
            lblresend.TextColor = Color.Gray;
            resendContainer.IsEnabled = false;
            boxview1.BackgroundColor = Color.Gray;

            txt_otpCode1.TextChanged += this.OnTextChanged;
            txt_otpCode2.TextChanged += this.OnTextChanged;
            txt_otpCode3.TextChanged += this.OnTextChanged;
            txt_otpCode4.TextChanged += this.OnTextChanged;

            startTimer();
        }

        private void startTimer()
        {
            // Returning false makes the timer fire once, 30 seconds after each start, re-enabling
            // and whitening the resend control.
            Device.StartTimer(new TimeSpan(0, 0, 30), () =>
             {
                 lblresend.TextColor = Color.White;
                 resendContainer.IsEnabled = true;
                 boxview1.BackgroundColor = Color.White;
                 return false;
             });
        }


        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Xamarin.Forms.Entry;
            var text = entry.Text;
            // Keeps only the first typed character, e.g. "47" becomes "4"; setting Text raises
            // this handler again with the shortened text.
            if (text.Length > 1)
            {
                entry.Text = TextChanged(text);
            }
            // A filled box moves focus to the next one, and the last box keeps focus. Because the
            // forward checks come first, the backward branches below run only when a box is empty,
            // as after a deletion; the first box has no backward move.
            if (entry.ClassId == "otpCode1" && entry.Text.Length >= 1)
            {
                txt_otpCode2.Focus();
            }
            else if (entry.ClassId == "otpCode2" && entry.Text.Length >= 1)
            {
                txt_otpCode3.Focus();
            }
            else if (entry.ClassId == "otpCode3" && entry.Text.Length >= 1)
            {
                txt_otpCode4.Focus();
            }
            else if (entry.ClassId == "otpCode4" && entry.Text.Length >= 1)
            {
                txt_otpCode4.Focus();
            }
            else if (entry.ClassId == "otpCode4" && entry.Text.Length <= 1)
            {
                txt_otpCode3.Focus();
            }
            else if (entry.ClassId == "otpCode3" && entry.Text.Length <= 1)
            {
                txt_otpCode2.Focus();
            }
            else if (entry.ClassId == "otpCode2" && entry.Text.Length <= 1)
            {
                txt_otpCode1.Focus();
            }

        }
        /// <summary>
        /// Drops the last character, e.g. "ab" gives "a".
        /// </summary>
        public static string TextChanged(string text)
        {
            return text = text.Remove(text.Length - 1);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

           

            subScribe();
        }

        public void subScribe()
        {
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesotpVerified, (sender, jObj) =>
            {
                // Other codes leave the page as it is.
                if ((int)jObj["code"] == 200)
                {

                    Navigation.PushAsync(new RegistrationPage(_MoNo));
                }
                else if ((int)jObj["code"] == 201)
                {
                    lblErrOtp.Text = Constants.OTPVerificationFailed;
                }
            }, null);
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesResendotpVerified, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    showDialog(jObj);
                    // After a successful resend the control is disabled again and the 30-second
                    // wait restarts; any other code leaves it enabled.
                    lblresend.TextColor = Color.Gray;
                    resendContainer.IsEnabled = false;
                    boxview1.BackgroundColor = Color.Gray;
                    startTimer();
                }

            }, null);
        }

        private void showDialog(JObject jObj)
        {
            DisplayAlert(Constants.project_name, (string)jObj["result"], Constants.okTitle);
        }

        public void OtpVerified()
        {

            CallWebService cws = new CallWebService();

            // Joins the four boxes into one code, e.g. "&mobile_no=9876543210&otp=1234".
            string userdata = "&mobile_no=" + _MoNo + "&otp=" + txt_otpCode1.Text + txt_otpCode2.Text + txt_otpCode3.Text + txt_otpCode4.Text;

            cws.wsCallGet("/user/Otpverification" + userdata, MesotpVerified, true, true);
        }


        public void resendOtp()
        {

            CallWebService cws = new CallWebService();

            // Resend identifies the user by mobile number only.
            string userdata = "&mobile_no=" + _MoNo;

            cws.wsCallGet("/user/Resendotp" + userdata, MesResendotpVerified, true, true);
        }

        private void Submit_Clicked(object sender, EventArgs e)
        {
            lblErrOtp.Text = " ";

            if (IsValidate())
            {
                OtpVerified();

            }
        }

        private void ResendOtp_Tapped(object sender, EventArgs e)
        {
            lblErrOtp.Text = " ";

            resendOtp();
        }
        public Boolean IsValidate()
        {
            lblErrOtp.Text = " ";

            // Each box must hold a non-blank character; the digit check follows separately so the
            // two cases show different messages.
            if (string.IsNullOrEmpty(txt_otpCode1.Text) || string.IsNullOrWhiteSpace(txt_otpCode1.Text) || string.IsNullOrEmpty(txt_otpCode2.Text) || string.IsNullOrWhiteSpace(txt_otpCode2.Text) || string.IsNullOrEmpty(txt_otpCode3.Text) || string.IsNullOrWhiteSpace(txt_otpCode3.Text) || string.IsNullOrEmpty(txt_otpCode4.Text) || string.IsNullOrWhiteSpace(txt_otpCode4.Text))
            {
                lblErrOtp.Text = Constants.ErrsOtp;
                return false;
            }
            if (checkSpecialCharacter(txt_otpCode1.Text) || checkSpecialCharacter(txt_otpCode2.Text) || checkSpecialCharacter(txt_otpCode3.Text) || checkSpecialCharacter(txt_otpCode4.Text))

            {
                lblErrOtp.Text = Constants.ErrsValidOtp;
                return false;
            }
            return true;
        }

        private bool checkSpecialCharacter(string text)
        {
            // Same rule as on the mobile page: true when text is empty or contains any non-digit,
            // so one letter in any box fails validation.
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



        /// <summary>
        /// T1Changed through T4Changed share this body: they clear the error as soon as a box is
        /// edited and cap it at one character, as OnTextChanged does.
        /// </summary>
        private void T1Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            if (text.Length > 1)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }

        private void T2Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            if (text.Length > 1)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }

        private void T3Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            if (text.Length > 1)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }

        private void T4Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var myEntry = sender as Xamarin.Forms.Entry;
            var text = myEntry.Text;
            if (text.Length > 1)
            {
                myEntry.Text = text.Remove(text.Length - 1);
            }
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            
            // Removing both subscriptions keeps replies that arrive after leaving the page from
            // pushing another registration page or showing alerts.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesotpVerified);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesResendotpVerified);
        }

    }

}
