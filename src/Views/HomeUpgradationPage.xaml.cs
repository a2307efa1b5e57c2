using System;
using System.Collections.ObjectModel;

using FFImageLoading.Forms;

using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.Views;
using Newtonsoft.Json;

using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Permissions.Abstractions;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeUpgradationPage : ContentPage
    {
        public static Action EmulateBackPressed;
        /// <summary>
        /// Starts false, so every back press is intercepted and turned into an exit prompt; once
        /// the user confirms, it is set to true and later back presses are passed on to the system.
        /// </summary>
        bool AcceptBack;
        /// <summary>
        /// Points to the most recently constructed instance, because init assigns it each time a
        /// page is built.
        /// </summary>
        public static HomeUpgradationPage homeUpgradationPage;

        public static readonly string MesCheckUserLoginCall = "MesCheckUserLoginCall";

        public const string MessagingCenterForAmontandList = "ListOfAmountAndPackage";
        public const string MessagePermissionAlert = "MessagePermissionAlert";

        ObservableCollection<PaymentAmount> _AmountAndDataList;
        /// <summary>
        /// Filled in by CheckExpiry from stored application properties, and only when both the
        /// expiry date key and the package type key exist.
        /// </summary>
        public string expirydate = "";
        public string packageType = "";
        string code = "";
        public HomeUpgradationPage()
        {
            init();
        }

        void init()
        {
            InitializeComponent();
            homeUpgradationPage = this;
        }

        public static void ClearPopupStack()
        {
            // Only the topmost popup is removed, and the pop is not awaited; an empty stack leaves
            // everything unchanged.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync();
            }
        }

        /// <summary>
        /// Text and image are updated only when both stored keys are present. Package type "1"
        /// hides the package image. Any other type shows the image for non-teachers and leaves it
        /// unchanged for teachers. Separately, an expiry flag of "1" pushes the expiry popup.
        /// </summary>
        public async void CheckExpiry()
        {
            string expiryflag = SharedPref.LoadApplicationProperty<string>("expiry_flag");

            if (Application.Current.Properties.ContainsKey("expiry_date") && Application.Current.Properties.ContainsKey("package_type"))
            {
                expirydate = SharedPref.LoadApplicationProperty<string>("expiry_date");
                packageType = SharedPref.LoadApplicationProperty<string>("package_type");
                var finalExpressionExp = "Your free trial package will expire on " + expirydate + ". Please upgrade now to get full access.";

                updatePackageDate.Text = finalExpressionExp;
                NavigationPage.SetBackButtonTitle(this, "");
                if (!string.IsNullOrEmpty(packageType) && packageType.Equals("1"))
                {
                    packageTypeImage.IsVisible = false;
                }
                else
                {
                    if (!GetUserType())
                        packageTypeImage.IsVisible = true;
                }
            }
            if (expiryflag.Equals("1"))
            {
                PopupNavigation.PushAsync(new ExpiryPopupPage(), true);
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed on each appearance and removed in OnDisappearing, so only one handler is
            // active at a time; it reruns CheckExpiry once the login call reports back.
            MessagingCenter.Subscribe<LoginHelper, int>(this, "LoginCallBack", (sender, status) =>
            {
                CheckExpiry();
            });
            // The expiry check runs exactly once per appearance: either after the login web call
            // finishes, which happens only when login is unchecked and the device is online, or
            // directly here.
            if (!App.isLoginCheked && CrossConnectivity.Current.IsConnected)
            {
                new LoginHelper().LoginWebServiceCall(this);
            }
            else
            {
                CheckExpiry();
            }

            // The payment popup sends the chosen package back through this message, and its code
            // selects what PaymentPage opens with.
            MessagingCenter.Subscribe<PaymentPopupPage, PaymentAmount>(this, "SelectPackage", (sender, arg) =>
            {
                Navigation.PushAsync(new PaymentPage(arg.code));
            });
        }

        /// <summary>
        /// Returns false when the IsTeacher key has never been stored.
        /// </summary>
        public static bool GetUserType()
        {
            bool isTeacher = false;
            if (Application.Current.Properties.ContainsKey("IsTeacher"))
            {
                isTeacher = SharedPref.LoadApplicationProperty<bool>("IsTeacher");
            }
            return isTeacher;
        }

        void Payment_Clicked(object sender, EventArgs e)
        {
            // The package the user picks comes back through the SelectPackage message handled in
            // OnAppearing.
            new HomePageHelper().OpenPaymentpopup(this);
        }

        void OnlineExamTapped(object sender, EventArgs e)
        {
            // Navigation is delegated to the drawer page, keyed by a section name string.
            NavigationDrawerPage.HandleCallFromHomePage("examgeneration");
        }

        void PracticleExamTapped(object sender, EventArgs e)
        {
            NavigationDrawerPage.HandleCallFromHomePage("practicetest");
        }
        void GuideTapped(object sender, EventArgs e)
        {
            NavigationDrawerPage.HandleCallFromHomePage("guide");
        }

        void AppUsageTapped(object sender, EventArgs e)
        {
            NavigationDrawerPage.HandleCallFromHomePage("parent_control");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscriptions in OnAppearing so handlers are not stacked across
            // appearances.
            MessagingCenter.Unsubscribe<PaymentPopupPage, PaymentAmount>(this, "SelectPackage");
            MessagingCenter.Unsubscribe<LoginHelper, int>(this, "LoginCallBack");
        }

        protected override bool OnBackButtonPressed()
        {
            if (AcceptBack)
            {
                return false;
            }
            else
            {
                PromptForExit();
                // Returning true consumes the back press while the confirmation dialog is shown.
                return true;
            }
        }

        async void PromptForExit()
        {
            var result = await DisplayAlert(Constants.project_name, Constants.AlertAppCloseMes, Constants.yesTitle, Constants.noTitle);
            // Answering no leaves AcceptBack false, so the page stays and the next back press
            // prompts again.
            if (result)
            {
                AcceptBack = true;
                // AcceptBack is set first so that the back press this triggers is let through
                // rather than prompting again.
                EmulateBackPressed.Invoke();
            }
        }
    }
}
