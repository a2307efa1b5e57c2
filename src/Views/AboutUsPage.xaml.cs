/*
 * Shows one of several school website pages, chosen by the page id passed to the constructor. On
 * appearing, WebServiceCall sets the title and posts to the matching endpoint. The page listens on
 * MessagingCenter under MesAboutUs and passes each reply to setAllData, which replaces the views
 * it added before with new ones built from the reply. The subscription lasts only while the page
 * is on screen. The back button removes the top page of the drawer's detail stack and may swap the
 * main page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velvetec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUsPage : ContentPage
    {
        /// <summary>
        /// Message key shared by every endpoint call, so one subscription serves whichever page id
        /// is shown.
        /// </summary>
        public const string MesAboutUs = "AboutUs";
        SitepagesMpdel sitepage;
        ObservableCollection<CommomModel> _allList;
        /// <summary>
        /// Picks the endpoint and title in WebServiceCall, and whether the banner is added in
        /// setAllData ("1" only).
        /// </summary>
        string _sitePageId;
        /// <summary>
        /// Views that setAllData put into mainContainer, kept so the next reply can remove exactly
        /// those before adding new ones.
        /// </summary>
        readonly List<View> _addedViews = new List<View>();
        public AboutUsPage(string value)
        {
                
            InitializeComponent();
                
            _sitePageId = value;
            _allList = new ObservableCollection<CommomModel>();

        }
        /// <summary>
        /// Returns true (back handled) whenever the "IsLoggedIn" key exists, even if its stored
        /// value is false; only then is the drawer page set as MainPage. Without the key it returns
        /// false and default back handling goes on.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            RemovePrviousPage();
            if (Application.Current.Properties.ContainsKey("IsLoggedIn"))
            {
                NavigationDrawerPage nav = new NavigationDrawerPage();
                LoginPage pg = new LoginPage();
                if (SharedPref.LoadApplicationProperty<bool>("IsLoggedIn"))
                {
                    Application.Current.MainPage = nav;
                }
            }
            else return false;
            return true;
        }
        private void RemovePrviousPage()
        {
            try
            {
                MasterDetailPage lefthandMenu = Application.Current.MainPage as MasterDetailPage;
                // With three pages on the stack, count is 3 and the page at index 2, the top one,
                // is removed. If MainPage is not a MasterDetailPage or the stack is empty, the
                // exception is swallowed.
                int count = lefthandMenu.Detail.Navigation.NavigationStack.Count;
                lefthandMenu.Detail.Navigation.RemovePage(lefthandMenu.Detail.Navigation.NavigationStack[count - 1]);
            }
            catch (System.Exception)
            {
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The call is started first and the handler is attached afterwards; both happen on
            // every appearance.
            WebServiceCall();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesAboutUs, (s, jObj) =>
            {
                    
                // An empty reply, or a code other than 200 or 201, leaves the page unchanged.
                if (jObj.HasValues)
                {
                    if (((int)jObj["code"]) == 200)
                    {
                        setAllData(jObj, true);
                    }
                    else if (((int)jObj["code"]) == 201)
                    {
                        setAllData(jObj, false);
                    }
                }
            });
        }

        void setAllData(JObject jObj, bool IsResponseSuccess)
        {
            // Clearing the tracked views first keeps repeated replies from stacking duplicate
            // content.
            foreach (var view in _addedViews)
            {
                mainContainer.Children.Remove(view);
            }
            _addedViews.Clear();
            if (IsResponseSuccess)
            {
                HtmlWebViewSource HTMLSource = new HtmlWebViewSource();

                // This clears the old collection, which is then replaced by the deserialized data
                // list on the next lines.
                _allList.Clear();
                sitepage = JsonConvert.DeserializeObject<SitepagesMpdel>(jObj.ToString());
                _allList = sitepage.data;
                // Each pass overwrites HTMLSource.Html, so the source ends up holding only the
                // last item's description wrapped in html and body tags.
                foreach (var data in _allList)
                {
                    string html = "<html>\n<body>\n" + data.desc + "</body>\n</html>";

                    HTMLSource.Html = html;
                }

                WebView webview = new WebView
                {
                    Source = HTMLSource,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand

                };

                var mainScrollView = new ScrollView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Fill,
                    Margin = 10,
                    IsClippedToBounds = true,
                    Content = webview
                };

                if (IsResponseSuccess)
                {
                    // Page "1" gets the banner above the web content; other ids get only the
                    // scroll view.
                    if (_sitePageId.Equals("1"))
                    {
                        mainContainer.Children.Add(TrackView(CreateDetailsLayout()));
                        mainContainer.Children.Add(TrackView(mainScrollView));
                    }
                    else
                    {
                        mainContainer.Children.Add(TrackView(mainScrollView));
                    }
                }
            }
            else
            {
                // On a 201 reply the banner is inserted at index 0 so it sits above the no-records
                // container, which is then shown.
                if (_sitePageId.Equals("1"))
                {
                    mainContainer.Children.Insert(0, TrackView(CreateDetailsLayout()));
                }
                noRecordsContainer.IsVisible = true;

            }
        }
        /// <summary>
        /// Records the view for removal by the next setAllData and returns it unchanged, so it can
        /// wrap an Add call.
        /// </summary>
        private View TrackView(View view)
        {
            _addedViews.Add(view);
            return view;
        }
        /// <summary>
        /// Builds a new banner each call: a 160-high image over a 5-high strip in the
        /// "theme_primary" resource color. A fresh instance can be added and removed on its own.
        /// </summary>
        static StackLayout CreateDetailsLayout()
        {
            var img = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "school_banner.png",
                Aspect = Aspect.AspectFill,
                BackgroundColor = Color.White,
                HeightRequest = 160
            };
            var cont = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 0,
                Margin = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Children =
            {
                img,
                new BoxView {HeightRequest = 5, WidthRequest = 1, BackgroundColor = (Color)Application.Current.Resources["theme_primary"]}
            }
            };

            return cont;
        }


        public void WebServiceCall()
        {
            CallWebService callWebSvr = new CallWebService();

            // Ids not listed here, such as "3", set no title and send no request, so no reply
            // arrives.
            if (_sitePageId.Equals("1"))
            {
                Title = "About Us";
                callWebSvr.wsCallPostWithoutInput("/website/aboutschool", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("2"))
            {
                Title = "Vision & Mission";
                callWebSvr.wsCallPostWithoutInput("/website/visionmission", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("4"))
            {
                Title = "Admission";
                callWebSvr.wsCallPostWithoutInput("/website/admission", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("5"))
            {
                Title = "Academic Activities";
                callWebSvr.wsCallPostWithoutInput("/website/academic", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("6"))
            {
                Title = "Fees Structure";
                callWebSvr.wsCallPostWithoutInput("/website/feesstructure", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("9"))
            {
                Title = "Academic Results";
                callWebSvr.wsCallPostWithoutInput("/website/results", MesAboutUs, true, true);
            }
            else if (_sitePageId.Equals("13"))
            {
                Title = "Recruitment";
                callWebSvr.wsCallPostWithoutInput("/website/Recruitment", MesAboutUs, true, true);
            }
        }

        protected override void OnDisappearing()
        {
            // Matches the Subscribe in OnAppearing, so a hidden page does not rebuild its content
            // when a reply comes in.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(
                this,
                MesAboutUs);
        }
    }
}
