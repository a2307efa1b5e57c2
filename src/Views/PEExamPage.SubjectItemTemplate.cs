/*
 * Builds the row template for the page's subject list: each row is a white horizontal strip with a
 * label showing the item's package name and a cached icon showing its state. The nested
 * SubjectItemTemplate produces one such row through its root page, which must be set before
 * LoadDataTemplate is called.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Velvetec.Views
{
	public partial class PEExamPage : ContentPage
    {
        /// <summary>
        /// Static, so one value is shared by every PEExamPage instance; it starts empty.
        /// </summary>
        public static string SubIdForQuesNotFound = string.Empty;

        #region DataTemplates For Tabs
        private DataTemplate CreateSubjectItemTemplate()
        {
            // The factory runs once per created cell, so every row gets its own label, image and
            // stack.
            return new DataTemplate(() =>
            {
                var stack = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.White, Padding = new OnPlatform<Thickness>() { Android = new Thickness(8, 10, 8, 10), iOS = new Thickness(8, 10, 8, 10) } };
                var lbl = new Label { Style = Application.Current.Resources["montserrat_light_12_13_label"] as Style, TextColor = (Color)Application.Current.Resources["color_1f2327"], HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                var img = new CachedImage { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.CenterAndExpand, Margin = new Thickness(0, 0, 10, 0) };

                // Binding paths resolve against each row's BindingContext, the list item it shows.
                lbl.SetBinding(Label.TextProperty, new Binding("packageMaster.pkg_name"));
                img.SetBinding(CachedImage.SourceProperty, new Binding("StateIcon"));
                // The image's ClassId carries the row's ItemIndex, so the index travels with the
                // icon view.
                img.SetBinding(ClassIdProperty, new Binding("ItemIndex"));
                // The icon is square: 18 by 18 on Android, 15 by 15 on iOS.
                img.HeightRequest = new OnPlatform<double>(){Android = 18 , iOS = 15 };
                img.WidthRequest = new OnPlatform<double>() { Android = 18, iOS = 15 };

                // The label goes in first and expands, which pushes the end-aligned icon to the
                // right edge.
                stack.Children.Add(lbl);
                stack.Children.Add(img);

                return new ViewCell { View = stack };
            });
        }
        #endregion

        /// <summary>
        /// The subject list's row loader (InitializeComponent hands it to the row template): each
        /// row is CreateSubjectItemTemplate's cell.
        /// </summary>
        class SubjectItemTemplate
        {
            public object[] parentValues;
            public PEExamPage root;

            /// <summary>
            /// Each call builds a fresh template and cell; a null root throws here.
            /// </summary>
            public object LoadDataTemplate() => root.CreateSubjectItemTemplate().CreateContent();
        }
    }
}
