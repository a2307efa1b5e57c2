/*
 * A popup that lets the user pick one entry from a caller-supplied list, keeping the choice in
 * each item's IsSelected flag. Tapping a row marks it and clears the rest; OK closes the popup and
 * broadcasts the chosen item through MessagingCenter under the caller's message name. Cancel
 * restores the selection that existed when the popup opened, then closes. The list is the caller's
 * own collection, so these flag changes are visible to the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PGSubjectsChangePopupPage : PopupPage
    {
        const double RowHeight = 31;

        readonly ObservableCollection<SelectionFromListModel> _list;
        readonly string _subscribedMessage;

        SelectionFromListModel _selectedItem;
        SelectionFromListModel _selectedStartItem;
        /// <summary>
        /// Counts OK presses so that only the first one closes the popup and sends the message.
        /// </summary>
        int totalTapped;

        public PGSubjectsChangePopupPage(string subscribedMessage, string popUpTitle, ObservableCollection<SelectionFromListModel> list)
        {
            InitializeComponent();

            _subscribedMessage = subscribedMessage;
            lblTitle.Text = popUpTitle;
            _list = list;
            listViewItems.ItemsSource = _list;
            totalTapped = 0;

            // Each row takes 31 units, so 5 items give 155; the list is capped at half the screen
            // height, otherwise 10 is added (165).
            var calculatedHeight = RowHeight * _list.Count;

            if (calculatedHeight >= (App.ScreenHeight / 2))
                listViewItems.HeightRequest = (App.ScreenHeight / 2);
            else
                listViewItems.HeightRequest = calculatedHeight + 10;

            // Clears the ListView's own selection right away; the chosen row is shown only through
            // IsSelected.
            listViewItems.ItemSelected += (s, e) =>
            {
                if (listViewItems.SelectedItem != null)
                    ((ListView)s).SelectedItem = null;
            };

            setSelectedItem();
        }

        private void setSelectedItem()
        {
            foreach (var item in _list)
            {
                if (item.IsSelected)
                {
                    // Only the first pre-selected item is remembered as the state Cancel returns
                    // to.
                    _selectedStartItem = item;
                    break;
                }
            }
        }

        void listViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            foreach (var item in _list)
            {
                if (item.Equals(e.Item))
                {
                    _selectedItem = item;
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            GC.Collect();
        }

        void BtnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // When nothing was tapped, falls back to the item already flagged when the popup
                // opened.
                if (_selectedItem == null)
                    _selectedItem = _list.SingleOrDefault(t => t.IsSelected);

                if (totalTapped != 0)
                    return;
                totalTapped = totalTapped + 1;


                // The pop is not awaited, so the message goes out while the popup is still
                // closing.
                PopThisPageAsync();

                if (_selectedItem != null)
                    MessagingCenter.Send(this, _subscribedMessage, _selectedItem);

                
            }
            catch { }
        }

        async void PopThisPageAsync()
        {
            await PopupNavigation.PopAsync();
        }

        void BtnCancel_Clicked(object sender, EventArgs e)
        {
            if (_selectedStartItem != null)
            {
                foreach (var item in _list)
                {
                    // Matching is by Text, so every item sharing that text becomes selected again.
                    if (item.Text.Equals(_selectedStartItem.Text))
                    {
                        item.IsSelected = true;
                    }
                    else
                    {
                        item.IsSelected = false;
                    }
                }
            }

            PopupNavigation.PopAsync();
        }
    }
}
