using Velvetec.Helpers;
using Velvetec.Views;
using Xamarin.Forms;

namespace Velvetec
{
    public partial class App
    {
        /// <summary>
        /// A user whose login is remembered (IsLoggedIn, stored by LoginPage) opens on the drawer
        /// with its home page, which checks the stored login again; anyone else on the login page.
        /// </summary>
        partial void SetMainPage()
        {
            if (SharedPref.IsContains("IsLoggedIn") && SharedPref.LoadApplicationProperty<bool>("IsLoggedIn"))
            {
                MainPage = new NavigationDrawerPage { Title = "Dashboard" };
            }
            else
            {
                MainPage = new NavigationPage(new LoginPage());
            }
        }
    }
}
