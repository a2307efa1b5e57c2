/*
 * Shows a popup page built from its XAML, which closes itself when the close control is tapped.
 */
using FFImageLoading.Forms;
using Velvetec.Helpers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComingSoonPopupPage : PopupPage
    {
        public ComingSoonPopupPage()
        {
            InitializeComponent();
        }        

        void btnClose_Tapped(object sender, EventArgs e)
        {
            // Pops only while a popup is open; the animated pop is not awaited, so the handler
            // returns without waiting for it.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync(true);
            }
        }
    }
}
