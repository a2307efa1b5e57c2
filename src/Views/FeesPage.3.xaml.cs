/*
 * Builds in code the row template for a list of fee records. Each row is a ViewCell with two
 * parts. The header shows a point image, the item's category and amount, and a single display-only
 * rating shape. The details section has caption/value rows, each shown or hidden by a boolean on
 * the bound item. The helpers share one styling path: FindResource looks in the page's resources
 * and then the application's, and PlatformSize picks an Android or iOS size. All bindings are
 * string paths resolved against each row's item.
 */
using System;
using Velvetec.Helpers;
using Velvetec.Assets;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;
using Velvetec.Views;
using Velvetec.CustomControls;
using Velvetec.Models;
using Velvetec.Service;
using Velvetec.DataAccess;
using Velvetec.DataBase;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using TK.CustomMap;
using TK.CustomMap.Models;
using FFImageLoading.Forms;
using OxyPlot;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using XamForms.Controls;
using Rg.Plugins.Popup.Services;


using Xamarin.Forms.PlatformConfiguration.AndroidSpecific.AppCompat;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using TK.CustomMap.Api.OSM;
using Velvetec.Resources;
using Plugin.Connectivity;
using SkiaRate;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FeesPage : ContentPage
    {
        public FeesPage()
        {
            // Loads the page's XAML. This includes any page-level resources, which FindResource
            // checks first when cells are created later.
            InitializeComponent();
        }

        /// <summary>
        /// Every read returns a new DataTemplate. The list calls CreateFeeCell once per cell it
        /// needs, so each cell gets its own controls bound to its own item.
        /// </summary>
        public DataTemplate FeeItemTemplate => new DataTemplate(CreateFeeCell);

        private object CreateFeeCell()
        {
            // This grid has two rows and two columns. Column 0 is auto-sized for the point image
            // and column 1 takes the rest. Row 0 holds the image and category, and row 1 holds the
            // amount grid in column 1, leaving column 0 empty there.
            var summaryGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                RowSpacing = 0d
            };
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

            // The image requests 8 units on Android and 6 on iOS. On any other platform
            // PlatformSize returns 0, so the image requests no size.
            var pointImage = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Source = "ic_point_new.png",
                HeightRequest = PlatformSize(8d, 6d),
                WidthRequest = PlatformSize(8d, 6d)
            };
            Grid.SetColumn(pointImage, 0);
            Grid.SetRow(pointImage, 0);
            summaryGrid.Children.Add(pointImage);

            var categoryLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = FindResource<Style>("montserrat_regular_13_14"),
                TextColor = FindResource<Color>("color_1f2327")
            };
            // The category text comes from the item's "category" property.
            categoryLabel.SetBinding(Label.TextProperty, "category");
            Grid.SetRow(categoryLabel, 0);
            Grid.SetColumn(categoryLabel, 1);
            summaryGrid.Children.Add(categoryLabel);

            // This nested grid sits under the category in row 1, column 1. Its 5-unit bottom
            // padding separates the amount from the details below.
            var amountGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0d, 0d, 0d, 5d)
            };
            Grid.SetRow(amountGrid, 1);
            Grid.SetColumn(amountGrid, 1);
            amountGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });

            var amountCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = FindResource<Style>("montserrat_regular_11_12"),
                TextColor = FindResource<Color>("color_1f2327"),
                Text = "Amount: "
            };
            Grid.SetRow(amountCaption, 0);
            Grid.SetColumn(amountCaption, 0);
            amountGrid.Children.Add(amountCaption);

            var amountValue = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = FindResource<Style>("montserrat_regular_11_12"),
                TextColor = FindResource<Color>("theme_primary")
            };
            // Only the amount value uses the theme colour, which sets it apart from its fixed
            // "Amount: " caption.
            amountValue.SetBinding(Label.TextProperty, "amount");
            Grid.SetRow(amountValue, 0);
            Grid.SetColumn(amountValue, 1);
            amountGrid.Children.Add(amountValue);

            summaryGrid.Children.Add(amountGrid);

            // The horizontal layout places the summary grid first and the rating holder after it,
            // so the rating appears to the right of the text.
            var headerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(16d, 0d, 16d, 3d)
            };
            headerLayout.Children.Add(summaryGrid);

            // The holder requests 16/13 units, one unit more than the rating's 15/12, so the shape
            // fits inside it.
            var ratingHolder = new StackLayout
            {
                IsVisible = true,
                HeightRequest = PlatformSize(16d, 13d),
                WidthRequest = PlatformSize(16d, 13d)
            };

            // Touch events are off and the control is disabled, so users cannot change the rating.
            // It only shows a state.
            var stateRating = new RatingView
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                ColorOn = FindResource<Color>("theme_primary"),
                EnableTouchEvents = false,
                InputTransparent = false,
                IsEnabled = false,
                StrokeWidth = 1f,
                HeightRequest = PlatformSize(15d, 12d),
                WidthRequest = PlatformSize(15d, 12d)
            };
            // Count 1 with value 1 draws exactly one shape at its full value. The shape itself
            // comes from the item's StateIcon, bound through PathProperty.
            stateRating.SetValue(RatingView.CountProperty, 1);
            stateRating.SetValue(RatingView.ValueProperty, 1d);
            stateRating.SetBinding(RatingView.PathProperty, "StateIcon");
            ratingHolder.Children.Add(stateRating);
            headerLayout.Children.Add(ratingHolder);

            // This empty block is sized like the point image (8/6 units). Placed before the
            // details, it lines the detail text up with the category column above.
            var bulletSpacer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = PlatformSize(8d, 6d),
                WidthRequest = PlatformSize(8d, 6d)
            };

            var detailsList = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical
            };
            // Rows are grouped by visibility flag. Paid date and transaction type follow
            // IsPaidDateTransactionTypeVisible. The heading, bank name and check number follow
            // IsCashVisible. Start and end dates follow IsStartEndDateVisible.
            detailsList.Children.Add(CreateDetailRow("IsPaidDateTransactionTypeVisible", 0,
                CreateCaptionLabel("Paid Date", "color_1f2327"), CreateValueLabel("collection_date")));
            detailsList.Children.Add(CreateDetailRow("IsPaidDateTransactionTypeVisible", 1,
                CreateCaptionLabel("Transaction Type", "color_1f2327"), CreateValueLabel("payment_type")));
            // This row passes only a caption, in the theme colour, so it acts as a heading with no
            // value beside it.
            detailsList.Children.Add(CreateDetailRow("IsCashVisible", 2,
                CreateCaptionLabel("Transaction Details", "theme_primary")));
            detailsList.Children.Add(CreateDetailRow("IsCashVisible", 3,
                CreateCaptionLabel("Bank Name", "color_1f2327"), CreateValueLabel("name_of_bank")));
            detailsList.Children.Add(CreateDetailRow("IsCashVisible", 4,
                CreateCaptionLabel("Check Number", "color_1f2327"), CreateValueLabel("cheque_dd_no")));
            detailsList.Children.Add(CreateDetailRow("IsStartEndDateVisible", null,
                CreateCaptionLabel("Start Date", "color_1f2327"), CreateValueLabel("start_date")));
            detailsList.Children.Add(CreateDetailRow("IsStartEndDateVisible", null,
                CreateCaptionLabel("End Date", "color_1f2327"), CreateValueLabel("end_date")));

            var detailsRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };
            detailsRow.Children.Add(bulletSpacer);
            detailsRow.Children.Add(detailsList);

            var detailsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(16d, 0d, 16d, 5d)
            };
            // IsLayoutVisible hides the whole details section whatever the individual row flags
            // say, leaving only the header.
            detailsLayout.SetBinding(StackLayout.IsVisibleProperty, "IsLayoutVisible");
            detailsLayout.Children.Add(detailsRow);

            // Zero spacing keeps the header and details touching. The 5-unit bottom margin
            // separates one cell from the next.
            var rootLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Spacing = 0d,
                Margin = new Thickness(0d, 0d, 0d, 5d)
            };
            rootLayout.Children.Add(headerLayout);
            rootLayout.Children.Add(detailsLayout);

            // List views expect a template to produce a Cell, so the root layout is wrapped as the
            // View of a ViewCell.
            return new Xamarin.Forms.ViewCell { View = rootLayout };
        }

        /// <summary>
        /// Adds the given children left to right in a horizontal row and binds the row's visibility
        /// to a boolean path on the item. For example, ("IsCashVisible", 3, caption, value) sets
        /// row 3 and column 1 and hides the row whenever IsCashVisible is false. A null gridRow
        /// skips the row and column settings.
        /// </summary>
        private StackLayout CreateDetailRow(string visibilityPath, int? gridRow, params View[] children)
        {
            var row = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };
            if (gridRow.HasValue)
            {
                Grid.SetRow(row, gridRow.Value);
                Grid.SetColumn(row, 1);
            }
            row.SetBinding(StackLayout.IsVisibleProperty, visibilityPath);
            foreach (var child in children)
            {
                row.Children.Add(child);
            }
            return row;
        }

        private Label CreateCaptionLabel(string text, string colorKey)
        {
            // StartAndExpand lets the caption take the spare width of its row. This pushes the
            // value label, which uses End, to the right edge.
            return new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = FindResource<Style>("montserrat_regular_11_12"),
                TextColor = FindResource<Color>(colorKey),
                Text = text
            };
        }

        private Label CreateValueLabel(string bindingPath)
        {
            // Values use the medium font weight and captions use regular, so values stand out at
            // the same size.
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Style = FindResource<Style>("montserrat_medium_11_12"),
                TextColor = FindResource<Color>("color_1f2327")
            };
            // The text is bound to the given path, for example "cheque_dd_no" for the check number
            // row.
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }

        /// <summary>
        /// Page resources win over application resources for the same key. If the key is in neither
        /// dictionary, the application indexer throws. If the stored value is not of type T, the
        /// cast throws. Either way, the cell being built fails.
        /// </summary>
        private T FindResource<T>(string key)
        {
            object value;
            if (this.Resources != null && this.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            return (T)Xamarin.Forms.Application.Current.Resources[key];
        }

        /// <summary>
        /// Compares Device.RuntimePlatform with the platform names. For example, PlatformSize(16d,
        /// 13d) gives 16 on Android and 13 on iOS. Every other platform gets 0, so elements sized
        /// this way request no size there.
        /// </summary>
        private static double PlatformSize(double android, double ios)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    return android;
                case Device.iOS:
                    return ios;
                default:
                    return 0d;
            }
        }
    }
}
