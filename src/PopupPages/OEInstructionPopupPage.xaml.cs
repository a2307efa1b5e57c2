/*
 * Shows a popup that closes when its close control is tapped, and on start-test broadcasts the
 * message name given at construction through MessagingCenter, then closes.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Helpers;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEInstructionPopupPage : PopupPage
    {
        /// <summary>
        /// Message name chosen by whoever opens the popup, so one page can trigger different
        /// listeners.
        /// </summary>
        private readonly string _subscribedMessage;

        #region CONSTRUCTOR

        public OEInstructionPopupPage(string subscribedMessage)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
        }

        #endregion

        #region EVENT HANDLERS

        private void btnClose_Tapped(object sender, EventArgs e)
        {
            // Pops only when some popup is on the stack, so a tap with nothing open does nothing.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync(true);
            }
        }

        private void AllTheBest_Tapped(object sender, EventArgs e)
        {
        }

        private void StartTest_Tapped(object sender, EventArgs e)
        {
            // Subscribers registered for this page type and message name receive an empty-string
            // argument.
            MessagingCenter.Send(this, _subscribedMessage, "");

            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync(true);
            }
        }

        #endregion
    }
}
