using System;
using FFImageLoading.Forms;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Xamarin.Forms;

namespace Velvetec.Views
{
    public partial class RegistrationPage : ContentPage
    {
        private CustomEntry etFirstname, etMiddleName, etLastname, etLocation, etPassword, etConfirmPassword;
        private Label lblErrFirstname, lblErrMiddlename, lblErrLastName, lblErrLocation, lblGender, lblMale, lblFemale, lblErrDate, lblDOB, lblErrDOBName, lblStandardFilter, lblErrContact1, lblErrContact2;
        private CachedImage imgMale, imgFemale, imgBottom;
        private CustomDatePicker dpDOB;
        private CustomStackLayout SelectStandardContainer;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = (Color)GetStaticResource("theme_primary");

            var lblLogin = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Constants.StudentDetails,
                Style = (Style)GetStaticResource("login_title"),
                FontSize = (double)GetStaticResource("text_size_18_19"),
                Margin = IdiomValue(
                    PlatformValue(new Thickness(16, 15, 16, 0), new Thickness(16, 30, 16, 0)),
                    PlatformValue(new Thickness(20, 23, 20, 0), new Thickness(20, 38, 20, 0)))
            };

            var sl = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };
            sl.Children.Add(lblLogin);

            var formLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformValue(new Thickness(16, 18, 16, 0), new Thickness(16, 18, 16, 0))
            };

            etFirstname = CreateEntry(Constants.FirstName, false);
            etFirstname.Keyboard = Keyboard.Chat;
            etFirstname.SetValue(CustomEntry.ReturnTypeProperty, Velvetec.CustomControls.ReturnType.Next);
            etFirstname.Completed += etFirstname_Completed;
            formLayout.Children.Add(CreateEntryFrame(null, "ic_user.png", etFirstname));
            lblErrFirstname = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(15, lblErrFirstname));

            etMiddleName = CreateEntry(Constants.MiddleName, false);
            etMiddleName.Keyboard = Keyboard.Chat;
            etMiddleName.SetValue(CustomEntry.ReturnTypeProperty, Velvetec.CustomControls.ReturnType.Next);
            etMiddleName.Completed += etMiddleName_Completed;
            formLayout.Children.Add(CreateEntryFrame(new Thickness(0, 5, 0, 0), "ic_user.png", etMiddleName));
            lblErrMiddlename = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrMiddlename));

            etLastname = CreateEntry(Constants.LastName, false);
            etLastname.Keyboard = Keyboard.Chat;
            etLastname.SetValue(CustomEntry.ReturnTypeProperty, Velvetec.CustomControls.ReturnType.Next);
            etLastname.Completed += etLastname_Completed;
            formLayout.Children.Add(CreateEntryFrame(new Thickness(0, 5, 0, 0), "ic_user.png", etLastname));
            lblErrLastName = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrLastName));

            etLocation = CreateEntry(Constants.Location, false);
            etLocation.Keyboard = Keyboard.Chat;
            etLocation.SetValue(CustomEntry.ReturnTypeProperty, Velvetec.CustomControls.ReturnType.Done);
            etLocation.Completed += etLocation_Completed;
            formLayout.Children.Add(CreateEntryFrame(new Thickness(0, 5, 0, 0), "ic_city.png", etLocation));
            lblErrLocation = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrLocation));

            lblGender = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                Text = "Gender",
                TextColor = (Color)GetStaticResource("color_ffffff"),
                Style = (Style)GetStaticResource("montserrat_regular_13_14")
            };
            var genderRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 16,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            genderRow.Children.Add(lblGender);
            formLayout.Children.Add(genderRow);

            var genderGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 8,
                RowSpacing = 0
            };
            genderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            genderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            lblMale = CreateOptionLabel("Male");
            imgMale = CreateIcon("ic_check.png", LayoutOptions.End, new Thickness(5, 0, 5, 0));
            genderGrid.Children.Add(CreateOptionFrame(0, lblMale, imgMale, new Thickness(5, 0, 0, 0), MaleGestureRecognizer_Tapped));

            lblFemale = CreateOptionLabel("Female");
            imgFemale = CreateIcon("ic_check_gray.png", LayoutOptions.End, new Thickness(5, 0, 0, 0));
            genderGrid.Children.Add(CreateOptionFrame(1, lblFemale, imgFemale, new Thickness(5, 0, 5, 0), FemaleGestureRecognizer_Tapped));
            formLayout.Children.Add(genderGrid);

            lblErrDate = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrDate));

            lblDOB = CreateOptionLabel(Constants.DOB);
            dpDOB = new CustomDatePicker
            {
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            dpDOB.DateSelected += datePicker_DateSelected;
            dpDOB.Unfocused += datePicker_Unfocused;

            var dobLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = PlatformValue(new Thickness(5, 0, 0, 0), new Thickness(0, 4, 0, 4))
            };
            var dobTapGestureRecognizer = new TapGestureRecognizer();
            dobTapGestureRecognizer.Tapped += DOB_Tapped;
            dobLayout.GestureRecognizers.Add(dobTapGestureRecognizer);
            dobLayout.Children.Add(lblDOB);
            dobLayout.Children.Add(CreateIcon("ic_reg_calender.png", LayoutOptions.Start, new Thickness(0, 0, 5, 0)));
            dobLayout.Children.Add(dpDOB);

            var gvDOB = CreateFrame(new Thickness(0, 5, 0, 0));
            gvDOB.Content = dobLayout;
            formLayout.Children.Add(gvDOB);
            lblErrDOBName = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrDOBName));

            lblStandardFilter = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Select Standard",
                Style = (Style)GetStaticResource("montserrat_regular_13_14"),
                TextColor = (Color)GetStaticResource("color_1f2327")
            };
            var imgStandardSelection = new CachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_dropdown_grey.png",
                Margin = new Thickness(0, 0, 7, 0),
                HeightRequest = PlatformValue(15d, 13d),
                WidthRequest = PlatformValue(15d, 13d)
            };
            SelectStandardContainer = new CustomStackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                ClassId = "AttendanceChildLayout",
                Padding = PlatformValue(new Thickness(10, 10, 10, 10), new Thickness(15, 15, 15, 15))
            };
            SelectStandardContainer.SetValue(CustomStackLayout.CornerRadiusProperty, 4d);
            var standardFilterTapGestureRecognizer = new TapGestureRecognizer();
            standardFilterTapGestureRecognizer.Tapped += StandardFilter_Tapped;
            SelectStandardContainer.GestureRecognizers.Add(standardFilterTapGestureRecognizer);
            SelectStandardContainer.Children.Add(lblStandardFilter);
            SelectStandardContainer.Children.Add(imgStandardSelection);
            formLayout.Children.Add(SelectStandardContainer);

            etPassword = CreateEntry("Password", true);
            formLayout.Children.Add(CreateEntryFrame(new Thickness(0, 20, 0, 0), "ic_reg_mobile.png", etPassword));
            lblErrContact1 = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrContact1));

            etConfirmPassword = CreateEntry("Confirm Password", true);
            formLayout.Children.Add(CreateEntryFrame(new Thickness(0, 5, 0, 0), "ic_reg_mobile.png", etConfirmPassword));
            lblErrContact2 = CreateErrorLabel();
            formLayout.Children.Add(CreateErrorRow(16, lblErrContact2));

            sl.Children.Add(formLayout);

            var lblBtnSubmit = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)GetStaticResource("theme_primary"),
                Text = "REGISTER",
                Style = (Style)GetStaticResource("avenirltstd_book_15_16")
            };
            var gvBtnSubmit = new Frame
            {
                HasShadow = false,
                CornerRadius = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(30, 8, 30, 8),
                Margin = new Thickness(0, 5, 0, 0),
                Content = lblBtnSubmit
            };
            var BtnSubmit_SignUpGestureRecognizer = new TapGestureRecognizer();
            BtnSubmit_SignUpGestureRecognizer.Tapped += BtnSubmit_Clicked;
            gvBtnSubmit.GestureRecognizers.Add(BtnSubmit_SignUpGestureRecognizer);

            var submitLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 4, 0, 16),
                Padding = IdiomValue(new Thickness(16, 0, 16, 0), new Thickness(20, 15, 20, 0))
            };
            submitLayout.Children.Add(gvBtnSubmit);
            sl.Children.Add(submitLayout);

            var scrollview = new ScrollView { Content = sl };
            RelativeLayout.SetWidthConstraint(scrollview, Constraint.RelativeToParent(parent => parent.Width));
            RelativeLayout.SetHeightConstraint(scrollview, Constraint.RelativeToParent(parent => parent.Height));

            imgBottom = new CachedImage
            {
                HeightRequest = 130,
                WidthRequest = 130,
                MinimumHeightRequest = 130,
                MinimumWidthRequest = 130,
                Source = "login_bottom.png"
            };
            RelativeLayout.SetXConstraint(imgBottom, Constraint.RelativeToParent(parent => parent.Width - 130));
            RelativeLayout.SetYConstraint(imgBottom, Constraint.RelativeToParent(parent => parent.Height - 100));

            var rlt = new RelativeLayout();
            ((System.Collections.Generic.ICollection<View>)rlt.Children).Add(scrollview);
            ((System.Collections.Generic.ICollection<View>)rlt.Children).Add(imgBottom);

            var nameScope = new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            Xamarin.Forms.Internals.INameScope scope = nameScope;
            scope.RegisterName("etFirstname", etFirstname);
            scope.RegisterName("lblErrFirstname", lblErrFirstname);
            scope.RegisterName("etMiddleName", etMiddleName);
            scope.RegisterName("lblErrMiddlename", lblErrMiddlename);
            scope.RegisterName("etLastname", etLastname);
            scope.RegisterName("lblErrLastName", lblErrLastName);
            scope.RegisterName("etLocation", etLocation);
            scope.RegisterName("lblErrLocation", lblErrLocation);
            scope.RegisterName("lblGender", lblGender);
            scope.RegisterName("lblMale", lblMale);
            scope.RegisterName("imgMale", imgMale);
            scope.RegisterName("lblFemale", lblFemale);
            scope.RegisterName("imgFemale", imgFemale);
            scope.RegisterName("lblErrDate", lblErrDate);
            scope.RegisterName("lblDOB", lblDOB);
            scope.RegisterName("dpDOB", dpDOB);
            scope.RegisterName("lblErrDOBName", lblErrDOBName);
            scope.RegisterName("SelectStandardContainer", SelectStandardContainer);
            scope.RegisterName("lblStandardFilter", lblStandardFilter);
            scope.RegisterName("etPassword", etPassword);
            scope.RegisterName("lblErrContact1", lblErrContact1);
            scope.RegisterName("etConfirmPassword", etConfirmPassword);
            scope.RegisterName("lblErrContact2", lblErrContact2);
            scope.RegisterName("imgBottom", imgBottom);

            Content = rlt;
        }

        private static object GetStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static T PlatformValue<T>(T android, T iOS)
        {
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default(T);
        }

        private static T IdiomValue<T>(T phone, T tablet)
        {
            if (Device.Idiom == TargetIdiom.Phone)
                return phone;
            if (Device.Idiom == TargetIdiom.Tablet)
                return tablet;
            return default(T);
        }

        private static CachedImage CreateIcon(string source, LayoutOptions horizontalOptions, Thickness margin)
        {
            return new CachedImage
            {
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = source,
                Margin = margin,
                HeightRequest = IdiomValue(PlatformValue(18d, 16d), PlatformValue(18d, 16d))
            };
        }

        private static Frame CreateFrame(Thickness? margin)
        {
            var frame = new Frame { Style = (Style)GetStaticResource("login_entry_frame") };
            if (margin.HasValue)
                frame.Margin = margin.Value;
            frame.Padding = new Thickness(4, 2, 4, 2);
            return frame;
        }

        private static Frame CreateEntryFrame(Thickness? margin, string icon, CustomEntry entry)
        {
            var frame = CreateFrame(margin);
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = PlatformValue(new Thickness(5, 0, 0, 0), new Thickness(0, 8, 0, 8))
            };
            layout.Children.Add(CreateIcon(icon, LayoutOptions.Start, new Thickness(5, 0, 0, 0)));
            layout.Children.Add(entry);
            frame.Content = layout;
            return frame;
        }

        private static CustomEntry CreateEntry(string placeholder, bool isPassword)
        {
            var entry = new CustomEntry();
            if (isPassword)
                entry.IsPassword = true;
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.VerticalOptions = LayoutOptions.CenterAndExpand;
            entry.Placeholder = placeholder;
            entry.Style = (Style)GetStaticResource("montserrat_light_14_15");
            return entry;
        }

        private static Label CreateErrorLabel()
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)GetStaticResource("montserrat_light_11_12"),
                Text = " "
            };
        }

        private static StackLayout CreateErrorRow(double height, Label errorLabel)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = height,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            row.Children.Add(errorLabel);
            return row;
        }

        private static Label CreateOptionLabel(string text)
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = text,
                TextColor = (Color)GetStaticResource("color_acacac"),
                Margin = new Thickness(10, 10, 0, 10),
                Style = (Style)GetStaticResource("montserrat_light_14_15")
            };
        }

        private static Frame CreateOptionFrame(int column, Label label, CachedImage check, Thickness androidPadding, EventHandler tapped)
        {
            var frame = CreateFrame(new Thickness(0));
            Grid.SetColumn(frame, column);
            var gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += tapped;
            frame.GestureRecognizers.Add(gestureRecognizer);

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Padding = PlatformValue(androidPadding, new Thickness(0, 4, 0, 4))
            };
            layout.Children.Add(label);
            layout.Children.Add(check);
            frame.Content = layout;
            return frame;
        }
    }
}
