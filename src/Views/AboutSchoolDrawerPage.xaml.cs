/*
 * Builds a side drawer of school information entries and shows the page picked from it in the
 * detail area. The constructor fills menuList with thirteen MasterPageMenuModel entries, opens an
 * AboutUsPage for code "1" and highlights the matching entry. OnMenuItemSelected maps the tapped
 * entry's title to a numeric code string, creates the entry's TargetType with that code, and then
 * calls SetSelectedItemColor to restyle every entry. SetSelectedItemColor finds the selected entry
 * by Title, so two entries with the same title would both be highlighted. The log-in tap leaves
 * the drawer entirely by replacing the application's main page.
 */
namespace Velvetec.Views {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Velvetec.Helpers;
    using Velvetec.Models;
    using Plugin.Permissions.Abstractions;
    
    
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AboutSchoolDrawerPage : Xamarin.Forms.MasterDetailPage {
        private MasterPageMenuModel AboutUs;
        private MasterPageMenuModel VisionMision;
        private MasterPageMenuModel Gallery;
        private MasterPageMenuModel Admission;
        private MasterPageMenuModel AcademicActivities;
        private MasterPageMenuModel FeesStructurel;
        private MasterPageMenuModel Faculties;
        private MasterPageMenuModel keyPerson;
        private MasterPageMenuModel AcademicResults;
        private MasterPageMenuModel NewsEvents;
        private MasterPageMenuModel ContactUs;
        private MasterPageMenuModel inquiry;
        private MasterPageMenuModel Recruitment;

        /// <summary>
        /// Holds the drawer entries in display order. It is also the list that SetSelectedItemColor
        /// walks, so it must be filled before that method runs.
        /// </summary>
        public List<MasterPageMenuModel> menuList { get; set; }

        public AboutSchoolDrawerPage() {
            InitializeComponent();
            menuList = new List<MasterPageMenuModel>();
            menuList.Clear();

            // Several entries share AboutUsPage as TargetType. The selection handler tells them
            // apart only by the code string it passes to that page.
            AboutUs = new MasterPageMenuModel { Title = "About Us", Icon = "ic_aboutus.png", ActiveIcon = "ic_aboutus_s.png", NonActiveIcon = "ic_aboutus.png", SvgPath = SVGPaths.AboutSchool, TargetType = typeof(AboutUsPage) };
            VisionMision = new MasterPageMenuModel { Title = "Vision & Mission", Icon = "ic_visionmission.png", ActiveIcon = "ic_visionmission_s.png", NonActiveIcon = "ic_visionmission.png", SvgPath = SVGPaths.ic_vision_and_mission_s, TargetType = typeof(AboutUsPage) };
            this.Gallery = new MasterPageMenuModel { Title = "Gallery", Icon = "ic_gallery.png", ActiveIcon = "ic_gallery_s.png", NonActiveIcon = "ic_gallery.png", SvgPath = SVGPaths.ic_gallery_s, TargetType = typeof(Gallery) };
            Admission = new MasterPageMenuModel { Title = "Admission", Icon = "ic_admission.png", ActiveIcon = "ic_admission_s.png", NonActiveIcon = "ic_admission.png", SvgPath = SVGPaths.ic_admission_s, TargetType = typeof(AboutUsPage) };
            AcademicActivities = new MasterPageMenuModel { Title = "Academic Activities", Icon = "ic_academicactivities.png", ActiveIcon = "ic_academicactivities_s.png", NonActiveIcon = "ic_academicactivities.png", SvgPath = SVGPaths.ic_academic_activities_s, TargetType = typeof(AboutUsPage) };
            FeesStructurel = new MasterPageMenuModel { Title = "Fees Structure", Icon = "ic_feesstructure.png", ActiveIcon = "ic_feesstructure_s.png", NonActiveIcon = "ic_feesstructure.png", SvgPath = SVGPaths.ic_fee_structure_s, TargetType = typeof(AboutUsPage) };
            this.Faculties = new MasterPageMenuModel { Title = "Faculties", Icon = "ic_faculties.png", ActiveIcon = "ic_faculties_s.png", NonActiveIcon = "ic_faculties.png", SvgPath = SVGPaths.ic_faculty_s, TargetType = typeof(Faculties) };
            keyPerson = new MasterPageMenuModel { Title = "Key Persons", Icon = "ic_keypersons.png", ActiveIcon = "ic_keypersons_s.png", NonActiveIcon = "ic_keypersons.png", SvgPath = SVGPaths.ic_keypersons_s, TargetType = typeof(Faculties) };
            AcademicResults = new MasterPageMenuModel { Title = "Academic Results", Icon = "ic_academicresults.png", ActiveIcon = "ic_academicresults_s.png", NonActiveIcon = "ic_academicresults.png", SvgPath = SVGPaths.ic_academicresults_s, TargetType = typeof(AboutUsPage) };
            NewsEvents = new MasterPageMenuModel { Title = "News / Events", Icon = "ic_newsevents.png", ActiveIcon = "ic_newsevents_s.png", NonActiveIcon = "ic_newsevents.png", SvgPath = SVGPaths.ic_newsevents_s, TargetType = typeof(NewsandEvents) };
            this.ContactUs = new MasterPageMenuModel { Title = "Contact Us", Icon = "ic_contactus.png", ActiveIcon = "ic_contactus_s.png", NonActiveIcon = "ic_contactus.png", SvgPath = SVGPaths.ic_contactus_s, TargetType = typeof(ContactUs) };
            inquiry = new MasterPageMenuModel { Title = "Inquiry", Icon = "ic_inquiry.png", ActiveIcon = "ic_inquiry_s.png", NonActiveIcon = "ic_inquiry.png", SvgPath = SVGPaths.ic_inquiry_s, TargetType = typeof(Inquiry) };
            Recruitment = new MasterPageMenuModel { Title = "Recruitment", Icon = "ic_recruitment.png", ActiveIcon = "ic_recruitment_s.png", NonActiveIcon = "ic_recruitment.png", SvgPath = SVGPaths.ic_recruitment_s, TargetType = typeof(AboutUsPage) };

            menuList.Add(AboutUs);
            menuList.Add(VisionMision);
            menuList.Add(this.Gallery);
            menuList.Add(Admission);
            menuList.Add(AcademicActivities);
            menuList.Add(FeesStructurel);
            menuList.Add(this.Faculties);
            menuList.Add(keyPerson);
            menuList.Add(AcademicResults);
            menuList.Add(NewsEvents);
            menuList.Add(this.ContactUs);
            menuList.Add(inquiry);
            menuList.Add(Recruitment);

            // Opens with About Us and code "1", the same pair the handler uses for that entry, so
            // the first screen matches the highlight applied next.
            Detail = new NavigationPage(new AboutUsPage("1"));
            SetSelectedItemColor(AboutUs);
            AboutSchoolDrawelist.ItemsSource = menuList;
        }

        /// <summary>
        /// Restyles every entry in place. The match gets the theme_primary text and icon colour and
        /// its ActiveIcon. All other entries get black text, a grey icon colour, a white stripe and
        /// NonActiveIcon.
        /// </summary>
        private void SetSelectedItemColor(MasterPageMenuModel menu) {
            // Any exception, such as a missing resource key or cast failure, is caught and
            // dropped. The entries then stay as far as the loop got, and the list is not rebound.
            try {
                foreach (MasterPageMenuModel entry in menuList) {
                    if (entry.Title == menu.Title) {
                        entry.CellColor = Color.White;
                        entry.SelectedTextColor = (Color)Application.Current.Resources["theme_primary"];
                        entry.Icon = entry.ActiveIcon;
                        entry.SvgColor = (Color)Application.Current.Resources["theme_primary"];
                    } else {
                        entry.CellColor = Color.White;
                        entry.CellStripeColor = Color.White;
                        entry.SelectedTextColor = (Color)Application.Current.Resources["color_000000"];
                        entry.Icon = entry.NonActiveIcon;
                        entry.SvgColor = (Color)Application.Current.Resources["color_737373"];
                    }
                }
                // Assigning the same list reference again would not count as a change. Clearing it
                // first makes the ListView rebuild its cells from the entries just mutated.
                AboutSchoolDrawelist.ItemsSource = null;
                AboutSchoolDrawelist.ItemsSource = menuList;
            } catch (Exception) {
            }
        }

        /// <summary>
        /// The code comes from the entry's Title, so a title edited in the constructor must be
        /// edited here as well. For example, tapping "Fees Structure" yields "6", and because its
        /// TargetType is AboutUsPage the detail becomes a NavigationPage around new
        /// AboutUsPage("6"). No branch matches "Gallery", so that entry keeps the initial value.
        /// </summary>
        private async void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e) {
            MasterPageMenuModel item = (MasterPageMenuModel)e.SelectedItem;
            string itemnumber = "";
            if (item.Title.Equals("About Us")) {
                itemnumber = "1";
            } else if (item.Title.Equals("Vision & Mission")) {
                itemnumber = "2";
            } else if (item.Title.Equals("Admission")) {
                itemnumber = "4";
            } else if (item.Title.Equals("Academic Activities")) {
                itemnumber = "5";
            } else if (item.Title.Equals("Fees Structure")) {
                itemnumber = "6";
            } else if (item.Title.Equals("Faculties")) {
                itemnumber = "7";
            } else if (item.Title.Equals("Key Persons")) {
                itemnumber = "8";
            } else if (item.Title.Equals("Academic Results")) {
                itemnumber = "9";
            } else if (item.Title.Equals("News / Events")) {
                itemnumber = "10";
            } else if (item.Title.Equals("Contact Us")) {
                itemnumber = "11";
            } else if (item.Title.Equals("Inquiry")) {
                itemnumber = "12";
            } else if (item.Title.Equals("Recruitment")) {
                itemnumber = "13";
            }

            // Every branch builds the page through Activator with one string argument. Each
            // TargetType therefore needs a public constructor that takes a single string, or
            // CreateInstance throws.
            if (item.TargetType == typeof(AboutUsPage)) {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, new object[] { itemnumber }));
            } else if (itemnumber.Equals("11")) {
                // When location permission is not granted, the method returns before changing
                // Detail, the highlight or IsPresented. The previous page stays shown and the
                // drawer stays open.
                if (await Utility.CheckPermissions(Permission.Location, "For tagging location, location permission is required.") != PermissionStatus.Granted) {
                    return;
                }
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, new object[] { itemnumber }));
            } else {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType, new object[] { itemnumber }));
            }
            // Runs only after a page has been created, so the highlight always follows the page
            // actually shown.
            SetSelectedItemColor(item);
            // Closes the drawer so the new detail page is visible.
            IsPresented = false;
        }

        private void LogInTapped(object sender, EventArgs e) {
            RedirectPage();
        }

        /// <summary>
        /// Checks the stored flag before reading it. A missing "IsLoggedIn" key and a stored false
        /// both lead to the login page, and only a stored true leads to the dashboard.
        /// </summary>
        private static void RedirectPage() {
            if (Application.Current.Properties.ContainsKey("IsLoggedIn")) {
                if (SharedPref.LoadApplicationProperty<bool>("IsLoggedIn")) {
                    // Replacing MainPage discards this drawer page and its navigation stack, so no
                    // back step returns here.
                    Application.Current.MainPage = new NavigationDrawerPage { Title = "Dashboard" };
                    return;
                }
                Application.Current.MainPage = new NavigationPage(new LoginPage());
                return;
            }
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }
    }
}
