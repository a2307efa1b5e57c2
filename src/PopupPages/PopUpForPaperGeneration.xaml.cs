/*
 * Shows a popup of choices and keeps one choice by setting IsSelected on the caller's own list. OK
 * closes the popup and sends the chosen item through MessagingCenter under the caller's message
 * key. Cancel first restores the selection the list had on opening.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.Helpers;
using Velvetec.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopUpForPaperGeneration
	{
		const double RowHeight = 31;
		readonly ObservableCollection<SelectionFromListModel> _list;
		readonly string _subscribedMessage;
		SelectionFromListModel _selectedItem;
		SelectionFromListModel _selectedStartItem;
		public PopUpForPaperGeneration(string subscribedMessage, string popUpTitle, ObservableCollection<SelectionFromListModel> list)
		{
			InitializeComponent();
			_subscribedMessage = subscribedMessage;
			lblTitle.Text = popUpTitle;
			_list = list;
			listViewItems.ItemsSource = _list;
			// Height is 31 per row, capped at half the screen; for example, 5 rows give 155 + 10 =
			// 165.
			double viewHeight = RowHeight * _list.Count;
			if (viewHeight >= App.ScreenHeight / 2){
				listViewItems.HeightRequest = App.ScreenHeight / 2;
			}
			else
			{
				listViewItems.HeightRequest = viewHeight + 10;
			}
			// Clearing SelectedItem drops the ListView's own highlight, so the choice is tracked
			// through IsSelected instead.
			listViewItems.ItemSelected += (s, e) => 
			{
				if (listViewItems.SelectedItem != null)
				{
					((ListView)s).SelectedItem = null;
				}
			};
			setSelectedItem();
		}
		/// <summary>
		/// Keeps the first item already marked selected so Cancel can restore it.
		/// </summary>
		void setSelectedItem(){
			foreach (var item in _list)
			{
				if (item.IsSelected){
					_selectedStartItem = item;
					return;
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
			if (_selectedItem == null)
			{
				// With no tap, this falls back to the preselected item; SingleOrDefault throws if
				// several are marked.
				_selectedItem = _list.SingleOrDefault(t => t.IsSelected);
			}
			PopupNavigation.PopAsync();
			if (_selectedItem != null)
			{
				MessagingCenter.Send(this, _subscribedMessage, _selectedItem);
			}


		}
		void BtnCancel_Clicked(object sender, EventArgs e)
		{
			if (_selectedStartItem!=null){
				foreach (var item in _list)
				{
					// Items are matched by Text, so every item with duplicate text becomes
					// selected.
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
