using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    /// <summary>
    /// Asks before a homework is deleted; Yes sends "YesDeleteClick" with the homework id to HomeWorkDetail.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteHomeWorkPopupPage : PopupPage
    {
        readonly string homeworkId;

        public DeleteHomeWorkPopupPage(string id)
        {
            InitializeComponent();
            homeworkId = id;
        }

        async void Yes_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
            MessagingCenter.Send(this, "YesDeleteClick", homeworkId);
        }

        async void No_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }
    }
}
