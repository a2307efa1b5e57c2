/*
 * Shows a popup list of options in which a tap leaves exactly one item flagged as selected, by
 * setting IsSelected across the collection the caller passed in. OK closes the popup and sends the
 * chosen item through MessagingCenter under the message name given at construction. Cancel closes
 * it after restoring the selection recorded when the popup opened. Because the caller's own
 * collection is edited, its flags change as soon as an item is tapped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Models;
using Rg.Plugins.Popup.Pages;
using Velvetec.Helpers;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardFilterPopupPage : PopupPage
    {
        private const double RowHeight = 31;
        private readonly ObservableCollection<SelectionFromListModel> _list;
        private readonly string _subscribedMessage;

        private SelectionFromListModel _selectedItem;
        private SelectionFromListModel _selectedStartItem;

        public StandardFilterPopupPage(
            string subscribedMessage, 
            string popUpTitle,
            ObservableCollection<SelectionFromListModel> list)
        {
            InitializeComponent();

            _subscribedMessage = subscribedMessage;
            lblTitle.Text = popUpTitle;

            _list = list;
            listViewItems.ItemsSource = _list;

            // The list grows with its items but is capped at half the screen; for example, 5 rows
            // give 155, plus 10 for 165.
            var listHeight = RowHeight * _list.Count;

            if (listHeight >= App.ScreenHeight / 2)
            {
                listViewItems.HeightRequest = App.ScreenHeight / 2;
            }
            else
            {
                listViewItems.HeightRequest = listHeight + 10;
            }
                
            // Disable ItemSelect for ListView for avoid any focus events
            listViewItems.ItemSelected += (sender, e) =>
            {
                // don't do anything if we just de-selected the row
                if (listViewItems.SelectedItem != null)
                {
                    // de-select the row
                    ((ListView)sender).SelectedItem = null;
                }
            };

            // This must run after the list is assigned, so that Cancel has the opening selection
            // to restore.
            setSelectedItem();
        }

        private void setSelectedItem()
        {
            foreach (var item in _list)
            {
                if (item.IsSelected)
                {
                    // Only the first flagged item is kept; if none is flagged, Cancel restores
                    // nothing.
                    _selectedStartItem = item;
                    return;
                }
            }
        }

        private void listViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            foreach (var item in _list)
            {
                // The tapped item is matched with Equals, and every other item is cleared.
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

        private void BtnOk_Clicked(object sender, EventArgs e)
        {
            if (_selectedItem == null)
            {
                // With no tap, this falls back to the item already flagged; SingleOrDefault throws
                // if more than one is flagged.
                _selectedItem = _list.SingleOrDefault(t => t.IsSelected);
            }

            PopupNavigation.PopAsync(true);

            // Nothing is sent when no item is selected.
            if (_selectedItem != null)
            {
                MessagingCenter.Send(this, _subscribedMessage, _selectedItem);
            }
        }

        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            if (_selectedStartItem != null)
            {
                foreach (var item in _list)
                {
                    // Items are matched by Text, so every item sharing the start item's Text ends
                    // up selected.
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

            PopupNavigation.PopAsync(true);
        }
    }
}
