using System;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionOptionsPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        readonly string _subscribedMessage;
        SelectQuestionsModel qList;
        public QuestionOptionsPopupPage(string subscribedMessage, string popUpTitle, SelectQuestionsModel Questionlist)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
            qList = new SelectQuestionsModel();
            qList = Questionlist;
            string[] AB = { "A", "B", "C", "D" };
            HtmlWebViewSource[] optons = {qList.webOp1,
                                     qList.webOp2,
                                         qList.webOp3,
                                          qList.webOp4};
            // Builds the question title and the four answer rows. It must run after
            // InitializeComponent, because it adds children to stkQuestion and webViewStk, which
            // are only set after that call.
            setDaynamicOptions(AB, optons);
        }
        public void setDaynamicOptions(string[] srNo, HtmlWebViewSource[] Qoption)
        {
            ExtendedWebView lab = new ExtendedWebView();
            lab.HorizontalOptions = LayoutOptions.Fill;
            // A height of 20 is only a starting request. ExtendedWebView is expected to resize
            // itself once the HTML has loaded.
            lab.HeightRequest = 20;
            lab.Source = qList.webQtitle;
            lab.VerticalOptions = LayoutOptions.StartAndExpand;
            stkQuestion.Children.Add(lab);
            // The count is fixed at 4 and is not taken from the arrays. Both srNo and Qoption must
            // therefore hold at least four items, or indexing throws IndexOutOfRangeException.
            for (int i = 0; i < 4; i++)
            {
                Grid imgGrid = new Grid();
                imgGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                imgGrid.ColumnSpacing = 0;
                imgGrid.BackgroundColor = Color.White;
                imgGrid.Margin = new Thickness(0, 0, 0, 1);
                // Column 0 is the star column, so it takes the remaining width. Column 1 is Auto,
                // so it sizes to the web view. That makes the circle column the wide one.
                imgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                imgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                imgGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Circle circle = new Circle();
                circle.HorizontalOptions = LayoutOptions.Start;
                circle.VerticalOptions = LayoutOptions.Center;
                circle.Stroke = 2;
                circle.StrokeColor = (Color)Application.Current.Resources["theme_primary"];
                circle.Margin = 0;
                circle.HeightRequest = 36;
                circle.WidthRequest = 36;
                circle.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
                Label lab2 = new Label();
                lab2.HorizontalOptions = LayoutOptions.CenterAndExpand;
                lab2.VerticalOptions = LayoutOptions.CenterAndExpand;
                lab2.HorizontalTextAlignment = TextAlignment.Center;
                // SetDynamicResource keeps the style tied to the resource key, so a later change
                // to that resource is picked up. The colours below are read once, and the cast
                // throws if a key is missing or is not a Color.
                lab2.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_11_12");
                lab2.TextColor = (Color)Application.Current.Resources["theme_primary"];
                lab2.Text = srNo[i];
                circle.Content = lab2;
                imgGrid.Children.Add(circle, 0, 0);

                ExtendedWebView lab3 = new ExtendedWebView();
                lab3.HorizontalOptions = LayoutOptions.Fill;
                lab3.HeightRequest = 20;
                lab3.Margin = new Thickness(7, 10, 10, 10);
                lab3.Source = Qoption[i];
                lab3.VerticalOptions = LayoutOptions.StartAndExpand;
                lab3.BackgroundColor = (Color)Application.Current.Resources["theme_primary"];
                imgGrid.Children.Add(lab3, 1, 0);

                webViewStk.Children.Add(imgGrid);
            }
        }
        private void BtnOk_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the pop animation
            // ends.
            PopupNavigation.PopAsync();
        }
    }
}
