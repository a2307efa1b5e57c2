/*
 * Shows an image from a given source path in a popup and closes it when the close icon is tapped.
 * The constructor sets the image; on appearing, the image is stretched and its height is capped so
 * that it fits the screen with room for the close icon, which is also reserved as bottom padding.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeWorkImgPopupPage : PopupPage
    {        
        #region constructors
        public HomeWorkImgPopupPage(string pathImg)
        {
            InitializeComponent();
            ImgMain.Source = pathImg;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            ImgMain.Aspect = Aspect.Fill;
            // Worked example: on a phone, with screen 800, toolbar 56, status bar 24 and close
            // icon 30, the height is 800 - 56 - 24 - 100 - 46 - 36 = 538.
            double height = App.ScreenHeight - App.ToolbarHeight - App.StatusBarHeight - 
                (Device.Idiom == TargetIdiom.Tablet ? 70 : 100) - (StkCloseIc.Height + 16) - (StkCloseIc.Height + 6);

            // Caps the image only when it is taller than the space left, and skips the cap when
            // the computed height is within 1 of zero.
            if (ImgMain.Height > height && System.Math.Abs(height) > 1)
            {
                ImgMain.HeightRequest = height;

            }
            StkMain.Padding = new Thickness(0, 0, 0, StkCloseIc.Height + 6);
        }
        #endregion

        #region tapped events
        private void CloseTapped(object sender, System.EventArgs e)
        {
            // Removes the topmost popup from the popup stack.
            PopupNavigation.PopAsync();
        }
        #endregion
    }
}
