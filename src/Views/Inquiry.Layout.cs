/*
 * Builds the Inquiry page's view tree in code: a vertical scroll view holding one stack of rows
 * for the standard and medium selectors, the text entries, the address and remark editors, a
 * date-of-birth selector with a hidden date picker, and a submit button. Every input row is
 * followed by its own error label. The views are kept in fields so the rest of the class can read
 * values and show messages. Styles and the theme colour come from application resources, so those
 * keys must exist before the page is built.
 */
namespace Velvetec.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Velvetec.CustomControls;
    using Velvetec.Helpers;
    using SkiaRate;
    
    
    public partial class Inquiry : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// Light grey backdrop for the scroll view and the standard and DOB rows, against which the
        /// white field boxes stand out.
        /// </summary>
        private static readonly Color PageBackgroundColor = Color.FromRgb(242, 244, 245);
        private static readonly Color FieldTextColor = Color.FromRgb(31, 35, 39);
        
        // The views InitializeComponent builds and the code-behind reads.
        private CustomStackLayout stkSelectStd, subkectdescription, stkboard, stkFistName, stkMiddleName, stkLastName, stkaddress, stkDob,
            stkPhoneNumber, stkPhoneNumbertwo, stkPreviousSchool, stkPresentSchool, stkPreviousResult, stkRemark;
        /// <summary>
        /// Error labels, one per input row, added directly below their row.
        /// </summary>
        private Label lblSelectedStandard, lblSubjectInquiry, lblinquirydate, lblInquiryCourseErrorMessage, lblInquirySubjectErrorMessage,
            lblboardErrorMessage, lblFirstNameErrorMessage, lblMiddleNameErrorMessage, lblLastNameErrorMessage, lblAddressErrorMessage,
            lblInquiryDateErrorMessage, lblPhoneNumberErrorMessage, lblPhoneNumbertwoErrorMessage, lblPreviousErrorMessage,
            lblPresentErrorMessage, lblPreviousResultErrorMessage, lblRemarkErrorMessage;
        /// <summary>
        /// Single-line inputs; the two phone entries also get a numeric keyboard.
        /// </summary>
        private CustomEntry lblboardname, lblfirstname, lblmiddlename, lbllastname, lblphonenumber, lblphonenumbertwo, lblpreviousschool,
            lblpresentschool, lblpreviousresult;
        private CustomEditor lbladdress, lblinquiryremark;
        /// <summary>
        /// Added hidden; the DOB row is the visible control for picking a date.
        /// </summary>
        private CustomDatePicker datePicker;
        
        /// <summary>
        /// Children are added top-down, so the order of the Add calls is the order on screen. The
        /// fields stay null until this runs, so it must come before any code reads them.
        /// </summary>
        private void InitializeComponent() {
            Title = "Inquiry";
            
            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = ScrollOrientation.Vertical,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0),
                BackgroundColor = PageBackgroundColor
            };
            
            var mainLayout = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            
            // Standard
            var standardRow = CreateRowLayout();
            standardRow.BackgroundColor = PageBackgroundColor;
            stkSelectStd = CreateSelectorLayout(new OnPlatform<Thickness> { Android = new Thickness(14), iOS = new Thickness(5) }, StkStandardTapped);
            lblSelectedStandard = CreateSelectorLabel("Select Standard");
            stkSelectStd.Children.Add(lblSelectedStandard);
            stkSelectStd.Children.Add(CreateDropDownImage());
            standardRow.Children.Add(stkSelectStd);
            mainLayout.Children.Add(standardRow);
            lblInquiryCourseErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblInquiryCourseErrorMessage);
            
            // Medium
            var mediumRow = CreateRowLayout();
            subkectdescription = CreateSelectorLayout(new OnPlatform<Thickness> { Android = new Thickness(14), iOS = new Thickness(5) }, StkSubjectTapped);
            lblSubjectInquiry = CreateSelectorLabel("Select Medium");
            subkectdescription.Children.Add(lblSubjectInquiry);
            subkectdescription.Children.Add(CreateDropDownImage());
            mediumRow.Children.Add(subkectdescription);
            mainLayout.Children.Add(mediumRow);
            lblInquirySubjectErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblInquirySubjectErrorMessage);
            
            // Board
            var boardRow = CreateRowLayout();
            stkboard = CreateFieldLayout();
            lblboardname = CreateEntry("Board GSEB,CBSE");
            stkboard.Children.Add(lblboardname);
            boardRow.Children.Add(stkboard);
            mainLayout.Children.Add(boardRow);
            lblboardErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblboardErrorMessage);
            
            // First name
            var firstNameRow = CreateRowLayout();
            stkFistName = CreateFieldLayout();
            lblfirstname = CreateEntry("First Name");
            stkFistName.Children.Add(lblfirstname);
            firstNameRow.Children.Add(stkFistName);
            mainLayout.Children.Add(firstNameRow);
            lblFirstNameErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblFirstNameErrorMessage);
            
            // Middle name
            var middleNameRow = CreateRowLayout();
            stkMiddleName = CreateFieldLayout();
            lblmiddlename = CreateEntry("Middle Name");
            stkMiddleName.Children.Add(lblmiddlename);
            middleNameRow.Children.Add(stkMiddleName);
            mainLayout.Children.Add(middleNameRow);
            lblMiddleNameErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblMiddleNameErrorMessage);
            
            // Last name
            var lastNameRow = CreateRowLayout();
            stkLastName = CreateFieldLayout();
            lbllastname = CreateEntry("Last Name");
            stkLastName.Children.Add(lbllastname);
            lastNameRow.Children.Add(stkLastName);
            mainLayout.Children.Add(lastNameRow);
            lblLastNameErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblLastNameErrorMessage);
            
            // Address
            var addressRow = CreateRowLayout();
            stkaddress = CreateFieldLayout();
            stkaddress.Padding = new Thickness(8, 0, 8, 0);
            stkaddress.VerticalOptions = LayoutOptions.StartAndExpand;
            lbladdress = CreateEditor("Address");
            stkaddress.Children.Add(lbladdress);
            addressRow.Children.Add(stkaddress);
            mainLayout.Children.Add(addressRow);
            lblAddressErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblAddressErrorMessage);
            
            // Date of birth
            var dobRow = CreateRowLayout();
            dobRow.BackgroundColor = PageBackgroundColor;
            stkDob = CreateSelectorLayout(new OnPlatform<Thickness> { Android = new Thickness(14, 14, 14, 14), iOS = new Thickness(11, 11, 11, 11) }, StkdateTapped);
            lblinquirydate = CreateSelectorLabel("DOB");
            stkDob.Children.Add(lblinquirydate);
            var calendarIcon = new RatingView
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColorOn = (Color)FindStaticResource("theme_primary"),
                EnableTouchEvents = false,
                InputTransparent = false,
                IsEnabled = false,
                StrokeWidth = 1f,
                HeightRequest = new OnPlatform<double> { Android = 20d, iOS = 18d },
                WidthRequest = new OnPlatform<double> { Android = 20d, iOS = 18d }
            };
            calendarIcon.SetValue(RatingView.CountProperty, 1);
            calendarIcon.SetValue(RatingView.ValueProperty, 1d);
            calendarIcon.SetValue(RatingView.PathProperty, SVGPaths.ic_cal);
            stkDob.Children.Add(calendarIcon);
            dobRow.Children.Add(stkDob);
            mainLayout.Children.Add(dobRow);
            
            datePicker = new CustomDatePicker
            {
                VerticalOptions = LayoutOptions.Center,
                Format = "yyyy-mm-dd",
                IsVisible = false
            };
            mainLayout.Children.Add(datePicker);
            lblInquiryDateErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblInquiryDateErrorMessage);
            
            // Phone number
            var phoneRow = CreateRowLayout();
            stkPhoneNumber = CreateFieldLayout();
            lblphonenumber = CreateEntry("Phone Number");
            lblphonenumber.Keyboard = Keyboard.Numeric;
            stkPhoneNumber.Children.Add(lblphonenumber);
            phoneRow.Children.Add(stkPhoneNumber);
            mainLayout.Children.Add(phoneRow);
            lblPhoneNumberErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblPhoneNumberErrorMessage);
            
            // Second phone number
            var phoneTwoRow = CreateRowLayout();
            stkPhoneNumbertwo = CreateFieldLayout();
            lblphonenumbertwo = CreateEntry("Phone Number 2");
            lblphonenumbertwo.Keyboard = Keyboard.Numeric;
            stkPhoneNumbertwo.Children.Add(lblphonenumbertwo);
            phoneTwoRow.Children.Add(stkPhoneNumbertwo);
            mainLayout.Children.Add(phoneTwoRow);
            lblPhoneNumbertwoErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblPhoneNumbertwoErrorMessage);
            
            // Previous school
            var previousSchoolRow = CreateRowLayout();
            stkPreviousSchool = CreateFieldLayout();
            lblpreviousschool = CreateEntry("Previous School");
            stkPreviousSchool.Children.Add(lblpreviousschool);
            previousSchoolRow.Children.Add(stkPreviousSchool);
            mainLayout.Children.Add(previousSchoolRow);
            lblPreviousErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblPreviousErrorMessage);
            
            // Present school
            var presentSchoolRow = CreateRowLayout();
            stkPresentSchool = CreateFieldLayout();
            lblpresentschool = CreateEntry("Present School");
            stkPresentSchool.Children.Add(lblpresentschool);
            presentSchoolRow.Children.Add(stkPresentSchool);
            mainLayout.Children.Add(presentSchoolRow);
            lblPresentErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblPresentErrorMessage);
            
            // Previous result
            var previousResultRow = CreateRowLayout();
            stkPreviousResult = CreateFieldLayout();
            lblpreviousresult = CreateEntry("Previous Result");
            stkPreviousResult.Children.Add(lblpreviousresult);
            previousResultRow.Children.Add(stkPreviousResult);
            mainLayout.Children.Add(previousResultRow);
            lblPreviousResultErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblPreviousResultErrorMessage);
            
            // Remark
            var remarkRow = CreateRowLayout();
            stkRemark = CreateFieldLayout();
            stkRemark.Padding = new Thickness(8, 0, 8, 0);
            stkRemark.VerticalOptions = LayoutOptions.StartAndExpand;
            lblinquiryremark = CreateEditor("Remark");
            stkRemark.Children.Add(lblinquiryremark);
            remarkRow.Children.Add(stkRemark);
            mainLayout.Children.Add(remarkRow);
            lblRemarkErrorMessage = CreateErrorLabel();
            mainLayout.Children.Add(lblRemarkErrorMessage);
            
            // Submit button
            var submitRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 15, 10, 16),
                Spacing = 0,
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent
            };
            var submitFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 22f,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 10, 0, 10),
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = (Color)FindStaticResource("theme_primary")
            };
            var submitTap = new TapGestureRecognizer();
            submitTap.Tapped += SubmitButtonTapped;
            submitFrame.GestureRecognizers.Add(submitTap);
            var submitContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                Margin = new Thickness(0)
            };
            var submitLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                Text = "SUBMIT",
                Style = (Style)FindStaticResource("montserrat_regular_13_14")
            };
            submitContent.Children.Add(submitLabel);
            submitFrame.Content = submitContent;
            submitRow.Children.Add(submitFrame);
            mainLayout.Children.Add(submitRow);
            
            scrollView.Content = mainLayout;
            Content = scrollView;
        }
        
        /// <summary>
        /// The resource dictionary indexer throws if the key is missing, and the caller's cast
        /// fails if the value has another type.
        /// </summary>
        private static object FindStaticResource(string key) {
            return Application.Current.Resources[key];
        }
        
        private static StackLayout CreateRowLayout() {
            return new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
        }
        
        /// <summary>
        /// Horizontal, so the label sits at the start and the icon is pushed to the end. The tap
        /// recognizer covers the whole box, not just the label or icon.
        /// </summary>
        private static CustomStackLayout CreateSelectorLayout(Thickness padding, EventHandler tapped) {
            var layout = new CustomStackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                ClassId = "AttendanceChildLayout",
                Padding = padding
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            layout.GestureRecognizers.Add(tap);
            return layout;
        }
        
        private static Label CreateSelectorLabel(string text) {
            return new Label
            {
                Style = (Style)FindStaticResource("montserrat_light_12_13_label"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = FieldTextColor,
                Text = text
            };
        }
        
        private static Image CreateDropDownImage() {
            return new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_dropdown_grey.png"
            };
        }
        
        /// <summary>
        /// Vertical box with padding 8 on every side; the address and remark rows change this to
        /// horizontal padding only.
        /// </summary>
        private static CustomStackLayout CreateFieldLayout() {
            return new CustomStackLayout
            {
                Spacing = 0,
                Padding = new Thickness(8),
                Margin = new Thickness(0, 5, 0, 0),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                ClassId = "AttendanceChildLayout"
            };
        }
        
        /// <summary>
        /// The placeholder text is the only visible prompt, since these rows have no separate
        /// caption label.
        /// </summary>
        private static CustomEntry CreateEntry(string placeholder) {
            return new CustomEntry
            {
                Style = (Style)FindStaticResource("montserrat_light_12_13_entry"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = FieldTextColor,
                Placeholder = placeholder
            };
        }
        
        /// <summary>
        /// The fixed height of 80 gives room for several lines. The placeholder is set through the
        /// bindable property because it is not a settable member in the initializer.
        /// </summary>
        private static CustomEditor CreateEditor(string placeholder) {
            var editor = new CustomEditor
            {
                HeightRequest = 80d,
                Style = (Style)FindStaticResource("montserrat_light_12_13_entry"),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = FieldTextColor
            };
            editor.SetValue(CustomEditor.PlaceholderProperty, placeholder);
            return editor;
        }
        
        /// <summary>
        /// The text starts as a single space rather than empty, so the label keeps one line of
        /// height before any message is shown.
        /// </summary>
        private static Label CreateErrorLabel() {
            return new Label
            {
                Style = (Style)FindStaticResource("montserrat_regular_12_13"),
                Text = " ",
                Margin = new Thickness(0),
                TextColor = Color.Red
            };
        }
    }
}
