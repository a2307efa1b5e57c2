/*
 * Shows a photo gallery page. When the page appears it posts to the gallery endpoint through
 * CallWebService and listens on MessagingCenter under MesGallery for the JSON reply. A code of 200
 * copies the "data" array into the static list and lays the images out three per row in a grid
 * inside the photo stack layout. A code of 201, or an empty array, shows the no-records container
 * instead. The subscription is removed when the page disappears.
 */
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvetec.WebServices;
using Velvetec.Models;

namespace Velvetec.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class Gallery : ContentPage
	{
		/// <summary>
		/// Message key passed to the web service call and used by the subscriber, so both sides
		/// must use this same value.
		/// </summary>
		public const string MesGallery = "MesGallery";

		/// <summary>
		/// Static, so it is shared by every Gallery instance; each constructor call replaces it.
		/// </summary>
		static ObservableCollection<GalleryList> _List;

		static StackLayout refAssetImageStacklayout;

		public Gallery(String value)
		{
			InitializeComponent ();

			_List = new ObservableCollection<GalleryList> ();

			refAssetImageStacklayout = stkAssetPhotos;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The request is sent before the subscription below is registered.
			webservicecall();

			// OnDisappearing unsubscribes, so each time the page is shown there is a single live
			// handler.
			MessagingCenter.Subscribe<CallWebService, JObject> (this, MesGallery, (s, jObj) =>
			{
				if (jObj.HasValues)
				{
					if ((int) jObj["code"] == 200)
					{
						setAllData(jObj);
					}
					else if ((int) jObj["code"] == 201)
					{
						scrollAssetPhotos.IsVisible = false;
						noRecordsContainer.IsVisible = true;
					}
				}
			}, null);
		}

		void setAllData(JObject jObj)
		{
			// Cleared first so a repeated reply does not append duplicates.
			_List.Clear();

			String arrayDefaulthometown = ((JArray) jObj["data"]).ToString();
			var defaulthometown = JsonConvert.DeserializeObject<ObservableCollection<GalleryList>>(arrayDefaulthometown);
			foreach (var item in defaulthometown)
			{
				_List.Add(item);
			}

			if (_List.Count == 0)
			{
				scrollAssetPhotos.IsVisible = false;
				noRecordsContainer.IsVisible = true;
			}
			else
			{
				scrollAssetPhotos.IsVisible = true;
				noRecordsContainer.IsVisible = false;
				setUpGrid();
			}
		}

		private void setUpGrid()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Removes the grid from an earlier reply so that grids do not stack up.
				if (refAssetImageStacklayout != null && refAssetImageStacklayout.Children.Count != 0)
				{
					refAssetImageStacklayout.Children.Clear();
				}
					
				var grid = new Grid
				{
					ColumnSpacing = 5,
					RowSpacing = 5,
				};
				// Integer division leaves a partial last row without a sized definition: 7 items
				// give 2 defined rows, while the seventh item is placed in row 2.
				int noOfRows = _List.Count / 3;

				grid.RowDefinitions.Clear();
				grid.ColumnDefinitions.Clear();

				grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = new GridLength(1, GridUnitType.Star)
					});

				grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = new GridLength(1, GridUnitType.Star)
					});

				grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = new GridLength(1, GridUnitType.Star)
					});
				for (int j = 0; j < noOfRows; j++)
				{
					grid.RowDefinitions.Add(new RowDefinition
						{
							Height = (App.ScreenWidth - 40 - 5) / 3
						});
				}
				int r;

				for (r = 0; r < _List.Count; r++)
				{
					CustomControls.CustomStackLayout CustomStackLayout = new CustomControls.CustomStackLayout()
					{
						Padding = 1,
						Stroke = 2,
						StrokeColor = (Color) Application.Current.Resources["theme_primary"],
						Orientation = StackOrientation.Vertical,
						ClassId = _List[r].name,
						BackgroundColor = Color.White

					};
					FFImageLoading.Forms.CachedImage CreatedByProfileImage = new FFImageLoading.Forms.CachedImage()
						{
							Source = _List[r].name,
							HeightRequest = ((App.ScreenWidth - 40 - 5) / 3),
							WidthRequest = ((App.ScreenWidth - 40 - 5) / 3),
							Aspect = Aspect.AspectFill
						};

					CustomStackLayout.Children.Add(CreatedByProfileImage);

					int rownumber = 0;
					int colnumber = 0;

					// Item index maps to a cell row-major: index 4 gives row 1, column 1.
					rownumber = r / 3;
					var column = r % 3;
					if (column == 0)
					{
						colnumber = 0;
					}
					else if (column == 1)
					{
						colnumber = 1;
					}
					else
					{
						colnumber = 2;
					}


					grid.Children.Add(CustomStackLayout, colnumber, rownumber);

					//Click to view gallery pictures
					TapGestureRecognizer viewClicked = new TapGestureRecognizer();
					viewClicked.Tapped += (s, e) =>
					{
						// The sender is the tapped cell, and its ClassId holds the item's name,
						// which is also the image source.
						Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(new PopupPages.HomeWorkImgPopupPage((s as CustomControls.CustomStackLayout).ClassId));
					};
					CustomStackLayout.GestureRecognizers.Add(viewClicked);


				}
				if (refAssetImageStacklayout != null)
				{
					refAssetImageStacklayout.Children.Add(grid);
				}
			});
		}

		private void webservicecall()
		{
			var wsMan = new CallWebService();

			wsMan.wsCallPostWithoutInput("/website/gallery", MesGallery, shouldLoadingShow: true, IsLoaderClose: true);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// Pairs with the Subscribe call in OnAppearing.
			MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesGallery);

		}
	}
}
