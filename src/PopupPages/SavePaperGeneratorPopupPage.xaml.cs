/*
 * Shows a popup asking for a paper title and, unless duplicating, a sets value. A valid Save
 * pushes the paper management page onto the opener's navigation stack, closes the popup, and
 * removes the page beneath the new one. The edit flag decides which fields show and whether sets
 * are validated.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SavePaperGeneratorPopupPage : PopupPage
    {
        bool isedit;
        Page _page;
        INavigation _navigation;
        public SavePaperGeneratorPopupPage(Page page, bool isEdit)
        {
            InitializeComponent();
            isedit = isEdit;
            _page = page;
            // The opener's navigation is kept so the next page lands on the opener's stack, not
            // the popup's.
            _navigation = page.Navigation;

            if (isedit)
            {
                PopUpTitle.Text = "Duplicate Paper";
                lblset.IsVisible = false;
                sets.IsVisible = false;
                lblErrSet.IsVisible = false;
                stkline.IsVisible = false;
            }
            else
            {
                PopUpTitle.Text = "Generate New Paper";
            }
        }

        async void Save_Clicked(System.Object sender, System.EventArgs e)
        {
            // Messages for fields now filled are cleared first, so a stale message does not linger
            // when the other field still fails.
            if (!string.IsNullOrWhiteSpace(title.Text))
            {
                lblErrtitle.Text = "";
            }

            if (!string.IsNullOrWhiteSpace(sets.Text) && !isedit)
            {
                lblErrSet.Text = "";
            }

            // Validation stops at the first failure, so the sets error appears only once the title
            // is filled.
            if (isvalidate())
            {
                lblErrtitle.Text = "";
                lblErrSet.Text = "";

                await _navigation.PushAsync(new Views.ManagePaperPage());

                await PopupNavigation.PopAsync(true);
                RemovePrviousPage();
            }
        }

        void RemovePrviousPage()
        {
            // Any failure here is swallowed, such as a main page that is not a MasterDetailPage or
            // a stack with fewer than two pages.
            try
            {
                MasterDetailPage masterDetail = Application.Current.MainPage as MasterDetailPage;

                // For a stack [A, B, ManagePaperPage], count is 3 and index 1 removes B.
                int count = masterDetail.Detail.Navigation.NavigationStack.Count;
                masterDetail.Detail.Navigation.RemovePage(masterDetail.Detail.Navigation.NavigationStack[count - 2]);
                this.Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        private void CloseTapped(System.Object sender, System.EventArgs e)
        {
            PopupNavigation.PopAsync(true);
        }

        public bool isvalidate()
        {
            if (string.IsNullOrWhiteSpace(title.Text))
            {
                lblErrtitle.Text = Helpers.Constants.ErrTitle;
                return false;
            }

            if (string.IsNullOrWhiteSpace(sets.Text) && !isedit)
            {
                lblErrSet.Text = Helpers.Constants.ErrSets;
                return false;
            }
            return true;
        }
    }
}
