/*
 * Runs a four-box one-time-code screen for password recovery. Each time the page appears, it
 * requests a code for the stored mobile number and subscribes to three MessagingCenter replies.
 * The send, resend and verify requests in WebServiceCalls pass the same message names, so each
 * reply reaches its own handler. A one-shot 30 second timer enables the resend link, and a
 * successful resend greys the link again and restarts the timer. Submit checks that every box
 * holds one digit and joins the boxes into the code to verify; a 200 reply replaces the main page
 * with the reset page.
 */
using Velvetec.Helpers;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordOTPPage : ContentPage
    {
        #region Variable Declaration
        /// <summary>
        /// These names are shared by the requests, the subscriptions and the unsubscribes in
        /// OnDisappearing, so a change here must keep all three in step.
        /// </summary>
        public string MesGetOtpService = "MesGetOtpService";
        public string MesOtpVerifiedService = "MessageVerifiyOtp";
        public string MesResendOtpVerifiedService = "resendOtp";

        /// <summary>
        /// This is the full, unmasked number, used in every request URL and handed to the reset
        /// page.
        /// </summary>
        private string UserMobileNumber;
        #endregion

        #region Constructor   
        public ForgotPasswordOTPPage(string usernameMobileNo)
        {
            InitializeComponent();
            UserMobileNumber = usernameMobileNo;
            // Only the last four characters are kept, so 1234567890 shows as +91 ******7890; a
            // value shorter than four characters makes Substring throw.
            lblMobileno.Text = "+91 ******" + usernameMobileNo.Substring(usernameMobileNo.Length - 4);
            // The resend link starts greyed and disabled until the timer below fires.
            lblresend.TextColor = Color.Gray;
            resendContainer.IsEnabled = false;
            boxview1.BackgroundColor = Color.Gray;

            // All four boxes share one handler that trims extra characters and moves focus by
            // ClassId.
            txt_otpCode1.TextChanged += OnTextChanged;
            txt_otpCode2.TextChanged += OnTextChanged;
            txt_otpCode3.TextChanged += OnTextChanged;
            txt_otpCode4.TextChanged += OnTextChanged;

            startTimer();
        }
        #endregion
        #region Event Handlers   

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so coming back to the page sends a fresh code
            // request.
            WebServiceCalls(1);

            // Only a 200 reply shows the server's result text; a 400 reply is received and
            // ignored.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesGetOtpService, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    var result = (string)jObj["result"];
                    DisplayAlert(Constants.project_name, result, Constants.Ok_btn);
                }
                else if ((int)jObj["code"] == 400)
                {
                }
            });
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesOtpVerifiedService, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    // Setting MainPage replaces the whole page tree rather than pushing a page
                    // onto a navigation stack.
                    Application.Current.MainPage = new ResetPasswordPage(UserMobileNumber);
                }
                else if ((int)jObj["code"] == 400)
                {
                }
            });
            // On success the link is greyed and disabled again, and a new 30 second wait begins.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesResendOtpVerifiedService, (sender, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    lblresend.TextColor = Color.Gray;
                    resendContainer.IsEnabled = false;
                    boxview1.BackgroundColor = Color.Gray;
                    DisplayAlert(Constants.project_name, Constants.ResentOTP, Constants.Ok_btn);
                    startTimer();
                }
                else if ((int)jObj["code"] == 400)
                {
                }
            });
        }

        /// <summary>
        /// start resend timer 
        /// </summary>
        private void startTimer()
        {
            // Returning false makes the callback run once, so each call enables the link a single
            // time, 30 seconds later; Device.StartTimer runs the callback on the UI thread, which
            // lets it touch the controls.
            Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                lblresend.TextColor = Color.White;
                resendContainer.IsEnabled = true;
                boxview1.BackgroundColor = Color.White;
                return false;
            });
        }

        /// <summary>
        /// Resend OTP verification
        /// </summary>
        private void ResendOtp_Tapped(object sender, EventArgs e)
        {
            WebServiceCalls(2);
        }

        /// <summary>
        /// Event handler for submit button
        /// </summary>
        private void Submit_Clicked(object sender, EventArgs e)
        {
            // Clears any earlier error before validating.
            lblErrOtp.Text = " ";
            if (IsValidate())
            {
                WebServiceCalls(3);
            }
        }
        #region Custom Methods  
        /// <summary>
        /// Validates all input fields with the proper error messages 
        /// </summary>
        public bool IsValidate()
        {
            lblErrOtp.Text = " ";
            // Empty or whitespace boxes are checked first, so they get the missing-code message
            // rather than the invalid-code one.
            if (string.IsNullOrEmpty(txt_otpCode1.Text) || string.IsNullOrWhiteSpace(txt_otpCode1.Text) ||
                string.IsNullOrEmpty(txt_otpCode2.Text) || string.IsNullOrWhiteSpace(txt_otpCode2.Text) ||
                string.IsNullOrEmpty(txt_otpCode3.Text) || string.IsNullOrWhiteSpace(txt_otpCode3.Text) ||
                string.IsNullOrEmpty(txt_otpCode4.Text) || string.IsNullOrWhiteSpace(txt_otpCode4.Text))
            {
                lblErrOtp.Text = Constants.ErrsOtp;
                return false;
            }
            else if (checkSpecialCharacter(txt_otpCode1.Text) || checkSpecialCharacter(txt_otpCode2.Text) || checkSpecialCharacter(txt_otpCode3.Text) || checkSpecialCharacter(txt_otpCode4.Text))
            {
                // Any box holding a non-digit, such as "a" or "-", gets the invalid-code message.
                lblErrOtp.Text = Constants.ErrsValidOtp;
                return false;
            }
            return true;
        }

        private bool checkSpecialCharacter(string text)
        {
            // The pattern matches any single non-digit character, so "7" passes while "7a" or " "
            // is flagged.
            Regex reg = new Regex("[^0-9]");
            // Empty text also counts as invalid.
            if (string.IsNullOrEmpty(text))
                return true;

            if (reg.IsMatch(text))
                return true;
            else
                return false;
        }
        #region WebService Calling    
        /// <summary>
        /// 1 sends a code, 2 resends it and 3 verifies it. Each passes the message name that its
        /// OnAppearing handler listens for; any other number does nothing.
        /// </summary>
        private void WebServiceCalls(int serviceNumber)
        {
            CallWebService ws = new CallWebService();
            switch (serviceNumber)
            {
                case 1:
                    string url1 = "/user/Forgotsendotp&mobile_no=" + UserMobileNumber;
                    ws.wsCallGet(url1, MesGetOtpService, true, true);
                    break;
                case 2:
                    string url3 = "/user/Resendforgototp&mobile_no=" + UserMobileNumber;
                    ws.wsCallGet(url3, MesResendOtpVerifiedService, true, true);
                    break;
                case 3:
                    // The four boxes are joined in order, so boxes holding 1, 2, 3 and 4 give
                    // otp=1234.
                    string url2 = "/user/Forgototpverification&mobile_no=" + UserMobileNumber + "&otp=" + txt_otpCode1.Text + txt_otpCode2.Text + txt_otpCode3.Text + txt_otpCode4.Text;
                    ws.wsCallGet(url2, MesOtpVerifiedService, true, true);
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// After trimming, a non-empty box moves focus forward, and the last box keeps focus. Any
        /// non-empty text takes a forward branch, so the backward branches run only when a box is
        /// empty: clearing box 4, 3 or 2 steps back one box, while clearing box 1 moves nothing.
        /// This depends on the boxes' ClassIds being otpCode1 to otpCode4.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            string val = entry.Text;

            // Typing a second character, such as "57", trims the box to "5". Assigning Text raises
            // this handler again with one character, which ends the trimming.
            if (val.Length > 1)
            {
                entry.Text = TextChanged(val);
            }

            //this will allow us to go to next line by using id 
            if (entry.ClassId == "otpCode1" && entry.Text.Length >= 1) //we assume by length of 1;
                txt_otpCode2.Focus();
            else if (entry.ClassId == "otpCode2" && entry.Text.Length >= 1)//they has be class is as same as it number;
                txt_otpCode3.Focus();
            else if (entry.ClassId == "otpCode3" && entry.Text.Length >= 1)
                txt_otpCode4.Focus();
            else if (entry.ClassId == "otpCode4" && entry.Text.Length >= 1)
                txt_otpCode4.Focus();

            //this for the delete button allow to move backword 
            else if (entry.ClassId == "otpCode4" && entry.Text.Length <= 1)
                txt_otpCode3.Focus();
            else if (entry.ClassId == "otpCode3" && entry.Text.Length <= 1)
                txt_otpCode2.Focus();
            else if (entry.ClassId == "otpCode2" && entry.Text.Length <= 1)
                txt_otpCode1.Focus();
        }
        /// <summary>
        /// Drops the last character, so "57" becomes "5"; callers pass only strings longer than one
        /// character, since Remove would throw on an empty string.
        /// </summary>
        public static string TextChanged(string text)
        {
            text = text.Remove(text.Length - 1); // Remove Last character
            return text;
        }
        /// <summary>
        /// Clears the error label on each edit and cuts longer text down to its first character,
        /// like OnTextChanged but without moving focus. The sender must be a CustomEntry. T2Changed
        /// to T4Changed repeat this for the other boxes.
        /// </summary>
        private void T1Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var entry = sender as CustomControls.CustomEntry;
            var val = entry.Text;
            if (val.Length > 1)
            {
                entry.Text = val.Remove(val.Length - 1); // Remove Last character
            }

        }
        private void T2Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var entry = sender as CustomControls.CustomEntry;
            var val = entry.Text;
            if (val.Length > 1)
            {
                entry.Text = val.Remove(val.Length - 1); // Remove Last character
            }

        }
        private void T3Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var entry = sender as CustomControls.CustomEntry;
            var val = entry.Text;
            if (val.Length > 1)
            {
                entry.Text = val.Remove(val.Length - 1); // Remove Last character
            }

        }
        private void T4Changed(object sender, TextChangedEventArgs e)
        {
            lblErrOtp.Text = " ";
            var entry = sender as CustomControls.CustomEntry;
            var val = entry.Text;
            if (val.Length > 1)
            {
                entry.Text = val.Remove(val.Length - 1); // Remove Last character
            }

        }
        #endregion
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the three subscriptions here pairs with the Subscribe calls in OnAppearing,
            // so appearing again does not register duplicate handlers.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGetOtpService);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesOtpVerifiedService);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesResendOtpVerifiedService);
        }
        #endregion
    }
}
