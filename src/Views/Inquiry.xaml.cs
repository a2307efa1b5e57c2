/*
 * Drives an admission inquiry form: the user picks a standard and a medium from popup lists, fills
 * in text fields and a date, and submits. OnAppearing builds the two pick lists and subscribes to
 * three MessagingCenter keys: one for each popup selection and one for the web service reply.
 * OnDisappearing removes those subscriptions. Submitting runs checkvalidations, which stops at the
 * first empty or placeholder field and shows its error label; CallWebService then posts every
 * field value. A reply with code 200 shows the returned data in an alert and resets the fields to
 * their placeholder text.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inquiry : ContentPage
    {

        /// <summary>
        /// Message key shared by the post in CallWebService and the reply subscription in
        /// OnAppearing. Both must use this same string, or the reply never reaches the handler.
        /// </summary>
        private readonly String Mesinquirylist = "Mesinquirylist";
        /// <summary>
        /// Key passed to StandardFilterPopupPage in StkStandardTapped and used as the subscription
        /// key whose handler fills lblSelectedStandard.
        /// </summary>
        public const string StandardList = "Standardlist";
        /// <summary>
        /// Key passed to the medium popup in StkSubjectTapped and used as the subscription key
        /// whose handler fills lblSubjectInquiry.
        /// </summary>
        public const string SubjectList = "Subjectlist";
        /// <summary>
        /// Ordinal items 1st to 12th offered by the standard popup. The list is filled in
        /// standartdlistAdd, not in the constructor.
        /// </summary>
        ObservableCollection<SelectionFromListModel> _standardList;
        /// <summary>
        /// Medium choices for the second popup, rebuilt with three fixed entries each time the page
        /// appears.
        /// </summary>
        ObservableCollection<SelectionFromListModel> _subjectlist;
        public Inquiry(String value)
        {
            // InitializeComponent must run first, because the handlers below attach to controls it
            // creates from the XAML.
            InitializeComponent();
            _standardList = new ObservableCollection<SelectionFromListModel>();
            _subjectlist = new ObservableCollection<SelectionFromListModel>();

            // Losing focus copies the picker's date into lblinquirydate, which is the text that
            // validation reads and the web call sends.
            datePicker.Unfocused += DatePicker_UnFocused;
            // Each Focused handler blanks the error label of its field, so a message from the last
            // failed submit disappears once the user returns to that field.
            lblboardname.Focused += Board_Focused;
            lblfirstname.Focused += FirstName_Focused;
            lbladdress.Focused += Address_Focused;
            lblinquirydate.Focused += InquiryDate_Focused;
            lblphonenumber.Focused += PhoneNumber_Focused;
            lblpreviousschool.Focused += PreviousSchool_Focused;
            lblpresentschool.Focused += PresentSchool_Focused;
            lblpreviousresult.Focused += PreviousResult_Focused;
            lblinquiryremark.Focused += Remark_Focused;


        }
        private void Board_Focused(object sender, FocusEventArgs e)
        {
            lblboardErrorMessage.Text = " ";
        }
        private void FirstName_Focused(object sender, FocusEventArgs e)
        {
            lblFirstNameErrorMessage.Text = " ";
        }
        private void Address_Focused(object sender, FocusEventArgs e)
        {
            lblAddressErrorMessage.Text = " ";
        }
        private void InquiryDate_Focused(object sender, FocusEventArgs e)
        {
            lblInquiryDateErrorMessage.Text = " ";
        }
        private void PhoneNumber_Focused(object sender, FocusEventArgs e)
        {
            lblPhoneNumberErrorMessage.Text = " ";
        }
        private void PreviousSchool_Focused(object sender, FocusEventArgs e)
        {
            lblPreviousErrorMessage.Text = " ";
        }
        private void PresentSchool_Focused(object sender, FocusEventArgs e)
        {
            lblPresentErrorMessage.Text = "";
        }
        private void PreviousResult_Focused(object sender, FocusEventArgs e)
        {
            lblPreviousResultErrorMessage.Text = "";
        }
        private void Remark_Focused(object sender, FocusEventArgs e)
        {
            lblRemarkErrorMessage.Text = "";
        }
        private void DatePicker_UnFocused(object sender, FocusEventArgs e)
        {
            DateTime chosenDate = datePicker.Date;
            // Formats the date as a two-digit day, abbreviated month name, comma and four-digit
            // year. This string, not the DateTime, is what later gets posted.
            lblinquirydate.Text = chosenDate.ToString("dd MMM, yyyy");

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Lists are rebuilt before subscribing. standartdlistAdd clears them first, so
            // returning to the page does not double the entries.
            standartdlistAdd();
            // Subscriptions made here are removed in OnDisappearing. Without that pairing, each
            // visit would add another handler, and one message would run once per visit.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, StandardList, (s, obj) =>
            {
                lblSelectedStandard.Text = obj.Text;
            });
            // Uses the same sender and argument types as the standard subscription, so only the
            // key tells the two popups' results apart.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, SubjectList, (s, obj) =>
            {
                lblSubjectInquiry.Text = obj.Text;
            });

            // Receives the inquiry reply posted under Mesinquirylist. Only a code of 200 changes
            // anything; any other code leaves the form as the user filled it.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, Mesinquirylist, (sender, jobj) =>
            {
                int code;
                code = (int)jobj["code"];
                if (code == 200)
                {
                    // DisplayAlert is not awaited, so the fields below are reset while the alert
                    // is still on screen.
                    DisplayAlert(Constants.project_name, (String)jobj["data"], "OK");
                    // These are the same placeholder strings that checkvalidations treats as
                    // unselected, so a reset form fails validation until the user picks again.
                    lblSelectedStandard.Text = "Select Standard";
                    lblSubjectInquiry.Text = "Select Medium";
                    lblboardname.Text = "";
                    lblfirstname.Text = "";
                    lblmiddlename.Text = "";
                    lbllastname.Text = "";
                    lbladdress.Text = "";
                    // DOB is the date placeholder that checkvalidations rejects, so a new date
                    // must be picked before the next submit.
                    lblinquirydate.Text = "DOB";
                    lblphonenumber.Text = "";
                    lblphonenumbertwo.Text = "";
                    lblpreviousschool.Text = "";
                    lblpresentschool.Text = "";
                    lblpreviousresult.Text = "";
                    lblinquiryremark.Text = "";

                }
            });


        }
        private void StkStandardTapped(object sender, EventArgs e)
        {
            // Blanks the course error before opening the popup, as the Focused handlers do for
            // text fields.
            lblInquiryCourseErrorMessage.Text = " ";
            // The popup receives the key, a title from Constants and the shared list. The chosen
            // item's Text comes back through the StandardList subscription.
            PopupNavigation.PushAsync(
                    new StandardFilterPopupPage(StandardList, Constants.SelectCourse, _standardList), true);
        }
        private void StkSubjectTapped(object sender, EventArgs e)
        {
            lblInquirySubjectErrorMessage.Text = " ";
            // Same pattern as the standard popup, but with the medium list and the SubjectList
            // key, so the pick lands in lblSubjectInquiry.
            PopupNavigation.PushAsync(
                   new StandardFilterPopupPage(SubjectList, Constants.SelectMedium, _subjectlist), true);
        }
        private void standartdlistAdd()
        {
            _standardList.Clear();
            _subjectlist.Clear();
            // Index 0 stays null and slots 1 to 12 hold the labels. Because i never exceeds 12, i
            // % 100 equals i, so the second test in each branch only excludes 11 and 12. For
            // example, 1 gives 1st, 2 gives 2nd, 3 gives 3rd, 11 gives 11th and 12 gives 12th.
            string[] strings = new string[13];
            for (int i = 1; i < 13; i++)
            {
                int rem = i % 10, rem2 = i % 100;
                if ((rem) == 1 && (rem2) != 11)
                    strings[i] = i + "st";
                else if ((rem) == 2 && (rem2) != 12)
                    strings[i] = i + "nd";
                else if ((rem) == 3 && (rem2) != 13)
                    strings[i] = i + "rd";
                else
                    strings[i] = i + "th";

                // Id and Text are the same ordinal string. The label shown after a pick is
                // therefore also the value sent to the server.
                _standardList.Add(new SelectionFromListModel
                {
                    Id = strings[i],
                    Text = strings[i]

                });
            }


            // Medium entries carry numeric ids, but the subscription copies only Text into
            // lblSubjectInquiry, and that text is what gets posted.
            _subjectlist.Add(new SelectionFromListModel
            {
                Id = "1",
                Text = "English"
            });
            _subjectlist.Add(new SelectionFromListModel
            {
                Id = "2",
                Text = "Gujarti"
            });

            _subjectlist.Add(new SelectionFromListModel
            {
                Id = "3",
                Text = "Hindi"
            });

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribes with the same sender types and keys used in OnAppearing, so handlers do
            // not pile up across visits to the page.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, Mesinquirylist);

            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, StandardList);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, SubjectList);
        }
        private void SubmitButtonTapped(object sender, EventArgs e)
        {
            // Any exception from validation or from starting the web call is caught and dropped,
            // which leaves the form as it was with no message shown.
            try
            {
                if (checkvalidations())
                {
                    // Runs only when every field passed. The response arrives later through the
                    // Mesinquirylist subscription, not as a return value.
                    CallWebService();
                }
            }
            catch (Exception)
            {

            }

        }
        private void CallWebService()
        {
            // Joins the three name parts with no separator, so a first name "A", middle name "B"
            // and last name "C" are sent as "ABC".
            string fullname = lblfirstname.Text + lblmiddlename.Text + lbllastname.Text;
            CallWebService wb = new CallWebService();
            // Argument order must match the parameters of RequestParameter.inquirylist. The
            // standard and medium go as their display text, and the date goes as the formatted
            // label. The request is posted to /website/inquiry and its reply is announced under
            // Mesinquirylist.
            wb.wsCallPost(RequestParameter.inquirylist(lblSelectedStandard.Text, lblSubjectInquiry.Text,
                 lblboardname.Text, fullname,lbladdress.Text, lblinquirydate.Text,
                lblphonenumber.Text, lblphonenumbertwo.Text, lblpreviousschool.Text, lblpresentschool.Text, 
                lblpreviousresult.Text, lblinquiryremark.Text), "/website/inquiry", Mesinquirylist, true,true);
        }
        /// <summary>
        /// Checks fields in screen order and stops at the first failure. That field's label gets
        /// its message from Constants, the other labels are set blank, and the method returns
        /// false. It returns true only when no check fails.
        /// </summary>
        private Boolean checkvalidations()
        {
            // A label still showing its placeholder counts as unselected. This is the same text
            // the success handler writes back.
            if (string.IsNullOrWhiteSpace(lblSelectedStandard.Text) || lblSelectedStandard.Text.Equals("Select Standard"))
            {
                lblInquiryCourseErrorMessage.Text = Constants.StandardField;
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = "";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblSubjectInquiry.Text) || lblSubjectInquiry.Text.Equals("Select Medium"))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = Constants.SubjectField;
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;

            }
            else if (string.IsNullOrWhiteSpace(lblboardname.Text))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = Constants.BoardField;
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblfirstname.Text))
            {
                // The name branches also blank the middle and last name error labels along with
                // the others.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = Constants.FullnameField;
                lblMiddleNameErrorMessage.Text = " ";
                lblLastNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblmiddlename.Text))
            {
                // Middle and last name are each required on their own, and all three parts feed
                // the fullname built in CallWebService.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblMiddleNameErrorMessage.Text = Constants.MiddleNameField;
                lblLastNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lbllastname.Text))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblMiddleNameErrorMessage.Text = " ";
                lblLastNameErrorMessage.Text = Constants.LastNameField;
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lbladdress.Text))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = Constants.AddressField;
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblinquirydate.Text) || lblinquirydate.Text.Equals("DOB"))
            {
                // The date label is filled only by the picker's Unfocused handler, so it keeps the
                // DOB placeholder until a date is chosen and the picker closes.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = Constants.DobField;
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblphonenumber.Text))
            {
                // The first phone number must be non-blank; lblphonenumbertwo has no check and may
                // be sent empty.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = Constants.PhoneNumberField;
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblpreviousschool.Text))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = Constants.PreviousField;
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblpresentschool.Text))
            {
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = Constants.PresentField;
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblpreviousresult.Text))
            {
                // Blanking here follows the same pattern as the other branches, so that only the
                // previous-result label shows a message.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = "";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = Constants.previousResultField;
                lblRemarkErrorMessage.Text = " ";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblinquiryremark.Text))
            {
                // Remark is the last check. A non-blank remark with every earlier field filled
                // reaches the final return.
                lblInquiryCourseErrorMessage.Text = " ";
                lblInquirySubjectErrorMessage.Text = " ";
                lblboardErrorMessage.Text = " ";
                lblFirstNameErrorMessage.Text = " ";
                lblAddressErrorMessage.Text = " ";
                lblInquiryDateErrorMessage.Text = " ";
                lblPhoneNumberErrorMessage.Text = " ";
                lblPreviousErrorMessage.Text = " ";
                lblPresentErrorMessage.Text = " ";
                lblPreviousResultErrorMessage.Text = " ";
                lblRemarkErrorMessage.Text = Constants.RemarkField;
                return false;
            }

            // Reached only when every check above passed. Any leftover error text stays until the
            // matching field is focused or a later submit rewrites it.
            return true;
        }
        private void StkdateTapped(object sender, EventArgs e)
        {
            // Focus is queued on the main thread. Focusing the picker opens its dialog, and
            // closing the dialog fires DatePicker_UnFocused, which fills the date label.
            Device.BeginInvokeOnMainThread(() =>
            {
                datePicker.Focus();
            });

        }
    }
}
