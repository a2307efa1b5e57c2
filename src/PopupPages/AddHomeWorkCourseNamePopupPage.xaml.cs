/*
 * Shows the given list of Batch items under the given title and sends the tapped one back to
 * whoever subscribed to the given message name.
 */
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Velvetec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    /// <summary>
    /// AddHomeWork's single-select list of course-batches or subjects; the tapped one goes back
    /// under the caller's message.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddHomeWorkCourseNamePopupPage : PopupPage
    {
        /// <summary>
        /// The message name the caller subscribes to, with this page type as sender and Batch as
        /// argument.
        /// </summary>
        readonly string subscribedMessage;

        public AddHomeWorkCourseNamePopupPage(string subscribedMessage, string popUpTitle, ObservableCollection<Batch> list)
        {
            InitializeComponent();
            this.subscribedMessage = subscribedMessage;
            lblTitle.Text = popUpTitle;
            listViewItems.ItemsSource = list;
        }

        async void ListViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The popup is closed before the message is sent, so the receiver runs its handler
            // with the popup already gone.
            await PopupNavigation.PopAsync(true);
            MessagingCenter.Send(this, subscribedMessage, (Batch)e.Item);
        }
    }
}
