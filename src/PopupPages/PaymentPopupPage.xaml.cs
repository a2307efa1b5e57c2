/*
 * Shows a popup list of payment amounts sized to the screen, tracks which item the user taps, and
 * on OK closes all popups and sends the chosen item through MessagingCenter under the caller's
 * message name. Tapping flags only the tapped item as IsSelected, so OK can fall back to the
 * flagged item. Cancel closes only the top popup and sends nothing.
 */
#region
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.Helpers;
using Velvetec.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#endregion

namespace Velvetec.PopupPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentPopupPage 
    {

        private const double RowHeight = 95;

		private readonly string _subscribedMessage;
		private PaymentAmount _selectedItem;
		private readonly ObservableCollection<PaymentAmount> _list;

		public PaymentPopupPage(string subscribedMessage, string PopUpTitle, ObservableCollection<PaymentAmount> list)
		{
			InitializeComponent();
			this._subscribedMessage = subscribedMessage;

			_list = list;
			PaymentNamelblTitle.Text = PopUpTitle;
			PaymentnamelistViewItems.ItemsSource = _list;
		    // Example: 3 items give 285; with a screen height of 800 (half is 400) the list gets
		    // 340, while 6 items give 570 and are capped at 445.
		    double dblRowHeight =RowHeight * _list.Count;
		    if (dblRowHeight >= (App.ScreenHeight/2))
		    {
                PaymentnamelistViewItems.HeightRequest = (App.ScreenHeight / 2)+45;
            }

		    else
		    {
		        PaymentnamelistViewItems.HeightRequest = dblRowHeight + 55;
            }
          


            PaymentnamelistViewItems.ItemSelected += (s, e) =>
		    {
		        ListView x = (ListView)s;
		        // Clearing SelectedItem fires ItemSelected again with null, which this check stops
		        // from looping.
		        if (PaymentnamelistViewItems.SelectedItem!=null)
		        {
                    x.SelectedItem = null;
                }
                
		    };

        }

        private void PaymentnameBtnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_selectedItem == null)
                {
                    // SingleOrDefault throws if more than one item is flagged, and the empty catch
                    // then means nothing is sent.
                    _selectedItem = _list.SingleOrDefault(t => t.IsSelected);
                }
                if (_selectedItem != null)
                {
                    ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        private async void ShowDialog()
		{
			// The message is sent only after the popups finish closing.
			await PopupNavigation.PopAllAsync(true);
            if (_selectedItem != null)
            {
                MessagingCenter.Send(this, _subscribedMessage, _selectedItem);
            }
		}

		private void PaymentnameBtnCancel_Clicked(object sender, EventArgs e)
		{
		    PopupNavigation.PopAsync(true);
        }

        private void PaymentnamelistViewItems_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			foreach (var item in _list)
			{
				if (item.Equals(e.Item))
				{
					_selectedItem=item;
					item.IsSelected = true;
				}
				else
				{
					item.IsSelected = false;
				}
			}
		    GC.Collect();
		}
	}
}
