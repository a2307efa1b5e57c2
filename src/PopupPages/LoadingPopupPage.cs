using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Velvetec.PopupPages
{
    /// <summary>
    /// The spinner shown while a web call runs; CallWebService pushes it and pops it.
    /// </summary>
    public class LoadingPopupPage : PopupPage
    {
        public LoadingPopupPage()
        {
            CloseWhenBackgroundIsClicked = false;
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = (Color)Application.Current.Resources["theme_primary"],
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
