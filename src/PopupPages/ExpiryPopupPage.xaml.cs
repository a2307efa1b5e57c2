/*
 * A popup that the back button cannot close; its button opens the payment popup through a helper,
 * and on leaving it stops listening for payment popup messages.
 */
using System;
using System.Collections.ObjectModel;
using Velvetec.Helpers;
using Velvetec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiryPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        ObservableCollection<PaymentAmount> amountAndDataList;
        public ExpiryPopupPage()
        {
            InitializeComponent();
        }

        string code = "";
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so it does not close this popup.
            return true;
        }

        void Button_Clicked(object sender, System.EventArgs e)
        {
          new HomePageHelper().OpenPaymentpopup(this);
        }


        protected override void OnAppearing()
        {
            base.OnAppearing(); ;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Drops this page's payment popup subscription so a hidden page gets no messages.
            MessagingCenter.Unsubscribe<PaymentPopupPage, PaymentAmount>(this, "PaymentPopupPage");
        }
    }
}
