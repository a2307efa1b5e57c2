/*
 * Shows a popup list where each tap flips an item's IsSelected flag. The caller's collection is
 * bound as-is, so every tap edits the caller's items directly. The constructor records which items
 * were ticked at open. OK sends the ticked items to MessagingCenter subscribers under the given
 * message key and closes the popup. Cancel puts the recorded ticks back and closes without sending
 * anything.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Velvetec.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Velvetec.Helpers;
using Rg.Plugins.Popup.Pages;

namespace Velvetec.PopupPages
{
    public partial class MultipleBatchSelectionPopupPage : PopupPage
    {
        private const double RowHeight = 31;

        /// <summary>
        /// This is the caller's own collection, not a copy, so changes to IsSelected show up
        /// wherever these items are used.
        /// </summary>
        private readonly ObservableCollection<SelectionFromListModel> _list;
        private readonly string _subscribedMessage;
        private SelectionFromListModel _selectedItem;
        private readonly List<SelectionFromListModel> _selectedStartItems = new List<SelectionFromListModel>();

        public MultipleBatchSelectionPopupPage(string subscribedMessage, string popUpTitle,
            ObservableCollection<SelectionFromListModel> list)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
            lblTitle.Text = popUpTitle;
            _list = list;
            listViewItems.ItemsSource = _list;
            // The list height is 31 per row, capped at half the screen. For example, with 10 rows
            // and a 1000-high screen, 310 is under 500, so the request is 320. With 20 rows, 620
            // reaches 500, so the request is 500.
            var height = RowHeight * _list.Count;
            if (height >= App.ScreenHeight / 2)
            {
                listViewItems.HeightRequest = App.ScreenHeight / 2;
            }
            else
            {
                listViewItems.HeightRequest = height + 10;
            }

            listViewItems.ItemSelected += (s, e) =>
            {
                // Clearing the selection lets the same row be tapped again. The null check stops
                // the ItemSelected event raised by that clearing from looping.
                if (listViewItems.SelectedItem != null) ((ListView) s).SelectedItem = null;
            };
            // This must run before any tap, or Cancel would restore ticks made after the popup
            // opened.
            setSelectedItem();
        }

        //set the selected item to be selected at the first time when list displays
        private void setSelectedItem()
        {
            // Every ticked item is remembered for Cancel.
            _selectedStartItems.AddRange(_list.Where(t => t.IsSelected));
        }

        void listViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            foreach (var s in _list)
            {

                if (s.Equals(e.Item))
                {
                    if (!s.IsSelected)
                    {
                        s.IsSelected = true;
                    }

                    else
                    {
                        s.IsSelected = false;
                    }

                }

            }

            GC.Collect();


        }
        private void BtnOk_Clicked(object sender, EventArgs e)
        {

            // ToList fixes the result now. Subscribers must use this page type as the sender and
            // List<SelectionFromListModel> as the argument.
            var selectedList = _list.Where(t => t.IsSelected).ToList();
            PopupNavigation.PopAsync();
            MessagingCenter.Send(this, _subscribedMessage, selectedList);
        }

        private void BtnCancel_Clicked(object sender, EventArgs e)
        {

            // Cancel restores exactly the ticks present when the popup opened.
            {
                foreach (var list in _list)
                {
                    // Items ticked at open are re-ticked and all others are cleared.
                    if (_selectedStartItems.Contains(list))
                    {
                        list.IsSelected = true;
                    }
                    else
                    {
                        list.IsSelected = false;
                    }
                }

            }
            PopupNavigation.PopAsync();

        }
    }
}
