namespace Velvetec.Views {
    using FFImageLoading.Forms;
    using FFImageLoading.Transformations;
    using Velvetec.CustomControls;
    using Velvetec.Helpers;
    using Xamarin.Forms;
    
    
    /// <summary>
    /// UserRegistrationPage
    /// </summary>
    public partial class UserRegistrationPage : global::Xamarin.Forms.ContentPage {
        
        private Label lblStandardName, lblErrFirstname, lblErrMiddlename, lblErrLastName, lblGender, lblMale, lblFemale, lblErrDate, lblDOB, lblErrDOBName, lblErrContact1, lblErrContact2, lblBackToLogin;
        private CachedImage userImage, registrationEdit, imgMale, imgFemale, imgBottom;
        private CustomEntry etFirstname, etMiddleName, etLastname, etContact1, etContact2;
        private CustomDatePicker dpDOB;

        private void InitializeComponent() {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Resource<Color>("theme_primary");

            double iconHeight = ForIdiom(ForPlatform(18d, 16d), ForPlatform(18d, 16d));
            Thickness fieldPadding = ForPlatform(new Thickness(5, 0, 0, 0), new Thickness(0, 4, 0, 4));

            var root = new RelativeLayout();
            var scroll = new ScrollView();
            var content = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            var title = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Constants.StudentDetails,
                Style = Resource<Style>("login_title"),
                FontSize = Resource<double>("text_size_18_19"),
                Margin = ForIdiom(
                    ForPlatform(new Thickness(16, 15, 16, 0), new Thickness(16, 30, 16, 0)),
                    ForPlatform(new Thickness(20, 23, 20, 0), new Thickness(20, 38, 20, 0)))
            };
            content.Children.Add(title);

            lblStandardName = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Text = "11th Standard, Science - A",
                Margin = new Thickness(16, 0, 0, 0),
                Style = Resource<Style>("avenirltstd_book_15_16"),
                FontSize = Resource<double>("text_size_15_16")
            };
            content.Children.Add(lblStandardName);

            var form = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = ForPlatform(new Thickness(16, 18, 16, 0), new Thickness(16, 18, 16, 0))
            };

            // Profile picture
            var imageRow = new StackLayout {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };
            double userImageSize = ForIdiom(ForPlatform(80d, 75d), ForPlatform(90d, 65d));
            userImage = new CachedImage {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("registration_user.png"),
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(5, 5, 0, 5),
                HeightRequest = userImageSize,
                WidthRequest = userImageSize
            };
            userImage.Transformations.Add(new CircleTransformation { BorderSize = 3d, BorderHexColor = "#ffffff" });
            imageRow.Children.Add(userImage);

            double editSize = ForIdiom(ForPlatform(22d, 18d), ForPlatform(25d, 22d));
            registrationEdit = new CachedImage {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(-22, 18, 0, 0),
                Source = ImageSource.FromFile("ic_registration_edit.png"),
                HeightRequest = editSize,
                WidthRequest = editSize
            };
            var userImageTap = new TapGestureRecognizer();
            userImageTap.Tapped += UserImage_Tapped;
            registrationEdit.GestureRecognizers.Add(userImageTap);
            imageRow.Children.Add(registrationEdit);
            form.Children.Add(imageRow);

            // First name
            var firstNameFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var firstNameRow = CreateFieldRow(fieldPadding);
            firstNameRow.Children.Add(CreateFieldIcon("ic_user.png", new Thickness(5, 0, 0, 0), iconHeight));
            etFirstname = new CustomEntry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Default,
                Placeholder = Constants.FirstName,
                Style = Resource<Style>("montserrat_light_14_15")
            };
            firstNameRow.Children.Add(etFirstname);
            firstNameFrame.Content = firstNameRow;
            form.Children.Add(firstNameFrame);

            var firstNameError = CreateErrorRow(15d);
            lblErrFirstname = CreateErrorLabel();
            firstNameError.Children.Add(lblErrFirstname);
            form.Children.Add(firstNameError);

            // Middle name
            var middleNameFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var middleNameRow = CreateFieldRow(fieldPadding);
            middleNameRow.Children.Add(CreateFieldIcon("ic_user.png", new Thickness(5, 0, 0, 0), iconHeight));
            etMiddleName = new CustomEntry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Placeholder = Constants.MiddleName,
                Style = Resource<Style>("montserrat_light_14_15")
            };
            middleNameRow.Children.Add(etMiddleName);
            middleNameFrame.Content = middleNameRow;
            form.Children.Add(middleNameFrame);

            var middleNameError = CreateErrorRow(16d);
            lblErrMiddlename = CreateErrorLabel();
            middleNameError.Children.Add(lblErrMiddlename);
            form.Children.Add(middleNameError);

            // Last name
            var lastNameFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var lastNameRow = CreateFieldRow(fieldPadding);
            lastNameRow.Children.Add(CreateFieldIcon("ic_user.png", new Thickness(5, 0, 0, 0), iconHeight));
            etLastname = new CustomEntry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Placeholder = Constants.LastName,
                Style = Resource<Style>("montserrat_light_14_15")
            };
            lastNameRow.Children.Add(etLastname);
            lastNameFrame.Content = lastNameRow;
            form.Children.Add(lastNameFrame);

            var lastNameError = CreateErrorRow(16d);
            lblErrLastName = CreateErrorLabel();
            lastNameError.Children.Add(lblErrLastName);
            form.Children.Add(lastNameError);

            // Gender
            var genderRow = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16d,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
            lblGender = new Label {
                VerticalOptions = LayoutOptions.Start,
                Text = "Gender",
                TextColor = Resource<Color>("color_ffffff"),
                Style = Resource<Style>("montserrat_regular_13_14")
            };
            genderRow.Children.Add(lblGender);
            form.Children.Add(genderRow);

            var genderGrid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 8d,
                RowSpacing = 0d
            };
            genderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            genderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var maleFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            Grid.SetColumn(maleFrame, 0);
            var maleTap = new TapGestureRecognizer();
            maleTap.Tapped += MaleGestureRecognizer_Tapped;
            maleFrame.GestureRecognizers.Add(maleTap);
            var maleRow = CreateFieldRow(fieldPadding);
            lblMale = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Male",
                TextColor = Resource<Color>("color_acacac"),
                Margin = new Thickness(0, 10, 0, 10),
                Style = Resource<Style>("montserrat_light_14_15")
            };
            maleRow.Children.Add(lblMale);
            imgMale = new CachedImage {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("ic_check.png"),
                Margin = new Thickness(5, 0, 5, 0),
                HeightRequest = iconHeight
            };
            maleRow.Children.Add(imgMale);
            maleFrame.Content = maleRow;
            genderGrid.Children.Add(maleFrame);

            var femaleFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            Grid.SetColumn(femaleFrame, 1);
            var femaleTap = new TapGestureRecognizer();
            femaleTap.Tapped += FemaleGestureRecognizer_Tapped;
            femaleFrame.GestureRecognizers.Add(femaleTap);
            var femaleRow = CreateFieldRow(ForPlatform(new Thickness(5, 0, 5, 0), new Thickness(0, 4, 0, 4)));
            lblFemale = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Female",
                TextColor = Resource<Color>("color_acacac"),
                Margin = new Thickness(0, 10, 0, 10),
                Style = Resource<Style>("montserrat_light_14_15")
            };
            femaleRow.Children.Add(lblFemale);
            imgFemale = new CachedImage {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile("ic_check_gray.png"),
                Margin = new Thickness(5, 0, 0, 0),
                HeightRequest = iconHeight
            };
            femaleRow.Children.Add(imgFemale);
            femaleFrame.Content = femaleRow;
            genderGrid.Children.Add(femaleFrame);
            form.Children.Add(genderGrid);

            var genderError = CreateErrorRow(16d);
            lblErrDate = CreateErrorLabel();
            genderError.Children.Add(lblErrDate);
            form.Children.Add(genderError);

            // Date of birth
            var dobFrame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var dobRow = CreateFieldRow(fieldPadding);
            var dobTap = new TapGestureRecognizer();
            dobTap.Tapped += DOB_Tapped;
            dobRow.GestureRecognizers.Add(dobTap);
            lblDOB = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = Constants.DOB,
                TextColor = Resource<Color>("color_acacac"),
                Margin = new Thickness(0, 10, 0, 10),
                Style = Resource<Style>("montserrat_light_14_15")
            };
            dobRow.Children.Add(lblDOB);
            dobRow.Children.Add(CreateFieldIcon("ic_reg_calender.png", new Thickness(0, 0, 5, 0), iconHeight));
            dpDOB = new CustomDatePicker {
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            dpDOB.DateSelected += datePicker_DateSelected;
            dpDOB.Unfocused += datePicker_Unfocused;
            dobRow.Children.Add(dpDOB);
            dobFrame.Content = dobRow;
            form.Children.Add(dobFrame);

            var dobError = CreateErrorRow(16d);
            lblErrDOBName = CreateErrorLabel();
            dobError.Children.Add(lblErrDOBName);
            form.Children.Add(dobError);

            // Contact 1
            var contact1Frame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var contact1Row = CreateFieldRow(fieldPadding);
            contact1Row.Children.Add(CreateFieldIcon("ic_reg_mobile.png", new Thickness(5, 0, 0, 0), iconHeight));
            etContact1 = new CustomEntry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Numeric,
                Placeholder = Constants.Contact1,
                Style = Resource<Style>("montserrat_light_14_15")
            };
            contact1Row.Children.Add(etContact1);
            contact1Frame.Content = contact1Row;
            form.Children.Add(contact1Frame);

            var contact1Error = CreateErrorRow(16d);
            lblErrContact1 = CreateErrorLabel();
            contact1Error.Children.Add(lblErrContact1);
            form.Children.Add(contact1Error);

            // Contact 2
            var contact2Frame = new Frame {
                Style = Resource<Style>("login_entry_frame"),
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(4, 2, 4, 2)
            };
            var contact2Row = CreateFieldRow(fieldPadding);
            contact2Row.Children.Add(CreateFieldIcon("ic_reg_mobile.png", new Thickness(5, 0, 0, 0), iconHeight));
            etContact2 = new CustomEntry {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Numeric,
                Placeholder = Constants.Contact2,
                Style = Resource<Style>("montserrat_light_14_15")
            };
            contact2Row.Children.Add(etContact2);
            contact2Frame.Content = contact2Row;
            form.Children.Add(contact2Frame);

            var contact2Error = CreateErrorRow(16d);
            lblErrContact2 = CreateErrorLabel();
            contact2Error.Children.Add(lblErrContact2);
            form.Children.Add(contact2Error);

            content.Children.Add(form);

            // Back to login
            var backToLogin = new StackLayout {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Spacing = 0d,
                Margin = new Thickness(16, 8, 0, 0)
            };
            var backToLoginTap = new TapGestureRecognizer();
            backToLoginTap.Tapped += BackToLogin_Tapped;
            backToLogin.GestureRecognizers.Add(backToLoginTap);
            lblBackToLogin = new Label {
                Text = Constants.BackToLogin,
                TextColor = Resource<Color>("color_ffffff"),
                Style = Resource<Style>("montserrat_regular_13_14")
            };
            backToLogin.Children.Add(lblBackToLogin);
            backToLogin.Children.Add(new BoxView {
                HeightRequest = 1d,
                WidthRequest = 1d,
                BackgroundColor = Color.White
            });
            content.Children.Add(backToLogin);

            // Submit
            var submitRow = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 4, 0, 16),
                Padding = ForIdiom(new Thickness(16, 0, 16, 0), new Thickness(20, 15, 20, 0))
            };
            var submitFrame = new Frame {
                HasShadow = false,
                CornerRadius = 16f,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(30, 8, 30, 8),
                Margin = new Thickness(0, 5, 0, 0)
            };
            var submitTap = new TapGestureRecognizer();
            submitTap.Tapped += BtnSubmit_Clicked;
            submitFrame.GestureRecognizers.Add(submitTap);
            submitFrame.Content = new Label {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Resource<Color>("theme_primary"),
                Text = Constants.Submit,
                Style = Resource<Style>("avenirltstd_book_15_16")
            };
            submitRow.Children.Add(submitFrame);
            content.Children.Add(submitRow);

            scroll.Content = content;
            root.Children.Add(scroll,
                widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
                heightConstraint: Constraint.RelativeToParent(parent => parent.Height));

            imgBottom = new CachedImage {
                HeightRequest = 130d,
                WidthRequest = 130d,
                MinimumHeightRequest = 130d,
                MinimumWidthRequest = 130d,
                Source = ImageSource.FromFile("login_bottom.png")
            };
            root.Children.Add(imgBottom,
                Constraint.RelativeToParent(parent => parent.Width - 130d),
                Constraint.RelativeToParent(parent => parent.Height - 100d));

            Content = root;
        }

        private static StackLayout CreateFieldRow(Thickness padding) {
            return new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = padding
            };
        }

        private static CachedImage CreateFieldIcon(string source, Thickness margin, double height) {
            return new CachedImage {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromFile(source),
                Margin = margin,
                HeightRequest = height
            };
        }

        private static StackLayout CreateErrorRow(double height) {
            return new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = height,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0d
            };
        }

        private static Label CreateErrorLabel() {
            return new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Style = Resource<Style>("montserrat_light_11_12"),
                Text = " "
            };
        }

        private static T Resource<T>(string key) {
            return (T)Application.Current.Resources[key];
        }

        private static T ForPlatform<T>(T android, T iOS) {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default(T);
        }

        private static T ForIdiom<T>(T phone, T tablet) {
            if (Device.Idiom == TargetIdiom.Phone)
                return phone;
            if (Device.Idiom == TargetIdiom.Tablet)
                return tablet;
            return default(T);
        }
    }
}
