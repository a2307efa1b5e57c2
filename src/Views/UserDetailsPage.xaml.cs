/*
 * Fills the name and photo at once from the stored "name" and "url" properties. Each time the page
 * appears, it posts to /user/userdetails and overwrites the name and fills username, mobile and
 * batch from the reply's data object. The reply is handled only between OnAppearing and
 * OnDisappearing.
 */
using Newtonsoft.Json.Linq;
using Velvetec.Helpers;
using Velvetec.WebServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// The logged-in user's details, opened from the user header of the drawer: the stored name
    /// and photo at once, then what the server returns for RequestParameter.UserDetails.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserDetailsPage : ContentPage
    {
        readonly string MesUserDetailsCall = "MesUserDetailsCall";

        public UserDetailsPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // Each stored value is read only when its key exists, so a missing key leaves the
            // label or image as it is.
            if (Application.Current.Properties.ContainsKey("name"))
                lblName.Text = SharedPref.LoadApplicationProperty<string>("name");
            if (Application.Current.Properties.ContainsKey("url"))
                imgUser.Source = SharedPref.LoadApplicationProperty<string>("url");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUserDetailsCall, (s, jObj) =>
            {
                // HasValues is checked first, so an empty reply is never indexed for "code"; any
                // code other than 200 leaves the labels unchanged.
                if (jObj.HasValues && (int)jObj["code"] == 200)
                {
                    JObject data = (JObject)jObj["data"];
                    lblName.Text = (string)data["name"];
                    lblUsername.Text = "Username: " + (string)data["username"];
                    lblMobile.Text = "Mobile: " + (string)data["mobile"];
                    // The batch line stays blank when batch_name is missing or empty.
                    lblBatch.Text = string.IsNullOrEmpty((string)data["batch_name"]) ? "" : "Batch: " + (string)data["batch_name"];
                }
            });
            // Posted on every appearance, so returning to the page refreshes the details.
            new CallWebService().wsCallPost(RequestParameter.UserDetails(), "/user/userdetails", MesUserDetailsCall, true, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesUserDetailsCall);
        }
    }
}
