using Velvetec.Helpers;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPopupPage : PopupPage
    {
        public ChangePasswordPopupPage()
        {
            InitializeComponent();
    
        }

        /// <summary>
        /// Runs when the rounded Submit frame is tapped.
        /// </summary>
        void btnSubmit_Tapped(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to the header close icon and also to all three lock icons beside the password
        /// fields, so tapping any of them runs this.
        /// </summary>
        void btnClose_Tapped(object sender, EventArgs e)
        {

        }
    }
}
