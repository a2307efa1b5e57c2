/*
 * Shows the payment page for a chosen package in a WebView and leaves the page when the payment
 * ends or is cancelled. The constructor builds the payment URL from the host, the stored user id
 * and the package code. OnAppearing adds the WebView once and subscribes to the cancel-transaction
 * message. Each finished navigation is checked for a last path segment of "success" or "faliure".
 * The back button asks the user to confirm and, on yes, posts a cancel request whose reply message
 * pops the page. OnDisappearing removes the message subscriptions.
 */
using Velvetec.Helpers;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {

        /// <summary>
        /// Static, so it is shared by every instance, and each constructor overwrites it before the
        /// WebView reads it in OnAppearing.
        /// </summary>
        public static string PaymenttUrl = "";
        public static readonly string MesCheckUserLoginCall = "UserLoginCall";
        public static readonly string MesCancelTransactionWebCall = "MesCancelTransactionCall";
        string _valueofPackage = "";
        string userId = "";
        string url = "";
        /// <summary>
        /// OnAppearing runs each time the page is shown again, so this flag keeps a second WebView
        /// from being added to the container.
        /// </summary>
        bool webViewAdded = false;

        public PaymentPage(string code)
        {
            InitializeComponent();
            _valueofPackage = code;
            userId = Helpers.SharedPref.LoadApplicationProperty<string>("id");
            PaymenttUrl = App.Host + "index.php?r=PaymentIntegration/confirmpayment&userid=" + userId + "&package=" + _valueofPackage;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Helpers.Utility.SetMasterDetailsGesture(false);

            if (!webViewAdded)
            {
            webViewAdded = true;
            var webview = new WebView()
            {
                Source = PaymenttUrl,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            ScrollView contentScroll = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = 10,
                IsClippedToBounds = true,
                Content = webview
            };
            mainContainer.Children.Add(contentScroll);

            webview.Navigated += OnNavigationComplete;
            }


            // Runs on every appearance; the matching unsubscribe in OnDisappearing keeps the
            // handler from being registered more than once.
            MessagingCenter.Subscribe<CallWebService, string>(this, MesCancelTransactionWebCall, async (s, arg) =>
            {
                App.isLoginCheked = false;
                await Navigation.PopAsync();
                await DisplayAlert(Constants.project_name, Constants.MesCancelTransactionSuccess, "OK");
            });

        }

        private void OnNavigationComplete(object sender, WebNavigatedEventArgs e)
        {
            url = e.Url;
            // For "…/confirmpayment/success" the last element is "success". A URL ending in '/'
            // gives an empty last element, which matches neither case.
            var temp = url.Split('/');
            var page = temp.Last();

            if (page.Equals("success"))
            {
                Navigation.PopAsync();
                App.isLoginCheked = false;
                DisplayAlert(Constants.project_name, "Payment Success.", "Ok");
            }
            // The comparison is exact and case-sensitive, so this spelling must match the final
            // segment of the URL the payment site navigates to.
            if (page.Equals("faliure"))
            {
                Navigation.PopAsync();
                DisplayAlert(Constants.project_name, "Payment failed.\nPlease try again.", "Ok");
            }
        }

        /// <summary>
        /// Sends empty credentials unless both keys are stored. The reply is posted under
        /// MesCheckUserLoginCall.
        /// </summary>
        public void WebServiceCall()
        {
            string username = "";
            string password = "";

            if (App.Current.Properties.ContainsKey("username") && App.Current.Properties.ContainsKey("password"))
            {
                username = SharedPref.LoadApplicationProperty<string>("username");
                password = SharedPref.LoadApplicationProperty<string>("password");
            }

            CallWebService callWebService = new CallWebService();
            callWebService.wsCallPost(RequestParameter.UserLogin(username, password), "/user/login", MesCheckUserLoginCall, true, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            //unsubscribe message senter
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesCheckUserLoginCall);
            MessagingCenter.Unsubscribe<CallWebService, string>(this, MesCancelTransactionWebCall);

        }

        protected override bool OnBackButtonPressed()
        {
            // The override must return at once, so the confirmation dialog runs in this queued
            // callback. Returning true keeps the page open until the cancel reply pops it.
            Device.BeginInvokeOnMainThread(async () => {

                var answer = await DisplayAlert(Constants.CancelTransaction, Constants.CancelTransactionAlertMessage, Constants.Yes, Constants.No);
                if (answer == true)
                {
                    CancelTransactionWebServiceCall();
                }
            });

            return true;

        }

        void CancelTransactionWebServiceCall()
        {
            CallWebService callWebService = new CallWebService();
            // The reply comes back as the MesCancelTransactionWebCall message that the OnAppearing
            // subscription handles.
            callWebService.wsCallPostCancelTransaction("paymentIntegration/pgResponse", MesCancelTransactionWebCall, true, true);
        }

    }

}
