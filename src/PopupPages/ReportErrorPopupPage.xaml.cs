/*
 * Shows a popup where the user picks one of three error kinds and passes the choice back through
 * MessagingCenter. Each tap handler stores the code "1", "2" or "3", sends it under the message
 * name the opener supplied, then closes the topmost popup. To get the code, the opener must
 * subscribe to that name with ReportErrorPopupPage as the sender type.
 */
using Velvetec.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportErrorPopupPage : PopupPage
    {
        /// <summary>
        /// The message name chosen by the opener. Subscribers must listen on exactly this string.
        /// </summary>
        private readonly string _subscribedMessage;
        /// <summary>
        /// Holds the code of the last tapped option. Each handler overwrites it before sending.
        /// </summary>
        private string report_id = "1";
        public ReportErrorPopupPage(string subscribedMessage, string subjectName)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
            lblSubjectName.Text = "Report an error";
        }

        private void imgClose_Tapped(object sender, EventArgs e)
        {
            // Closing pops only when at least one popup is on the stack. No message is sent, so
            // subscribers receive nothing.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync();
            }
        }

        private void QuestionHasError_Tapped(object sender, EventArgs e)
        {
            report_id = "1";
            // The send happens before the pop. With a message name of "ReportError", a subscriber
            // gets "1" while the popup is still shown.
            MessagingCenter.Send<ReportErrorPopupPage, string>(this, _subscribedMessage, report_id);
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync();
            }
        }

        private void AnswerHasError_Tapped(object sender, EventArgs e)
        {
            report_id = "2";
            MessagingCenter.Send<ReportErrorPopupPage, string>(this, _subscribedMessage, report_id);
            if (PopupNavigation.PopupStack.Count > 0)
            {
                 PopupNavigation.PopAsync();
            }
        }

        private void OtherReasonError_Tapped(object sender, EventArgs e)
        {
            report_id = "3";
            // "3" covers any reason not matched by the question or answer options.
            MessagingCenter.Send<ReportErrorPopupPage, string>(this, _subscribedMessage, report_id);
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync();
            }
        }
    }
}
