/*
 * Shows one question and its four answer options as HTML in web views inside a popup. The
 * constructor stores the message string and question model, pairs the letters A to D with the
 * model's four option sources by index, and calls setDaynamicOptions to build the question view
 * and one row per option. The OK button closes the popup.
 */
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
        SelectQuestionsModel question;
        public QuestionOptionsPopupPage(string subscribedMessage, string popUpTitle, SelectQuestionsModel questionModel)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
            // This must be assigned before setDaynamicOptions runs, because that method reads
            // question.webQtitle. A null model throws NullReferenceException on the next
            // statement.
            question = questionModel;
            string[] optionLetters = { "A", "B", "C", "D" };
            // This order matches optionLetters, so index i pairs a letter with its source; for
            // example, index 2 pairs "C" with webOp3.
            HtmlWebViewSource[] optionSources = {question.webOp1,
                                     question.webOp2,
                                         question.webOp3,
                                          question.webOp4};
            setDaynamicOptions(optionLetters, optionSources);
        }
        public void setDaynamicOptions(string[] optionLetters, HtmlWebViewSource[] optionSources)
        {
            // The question's own HTML goes into stkQuestion, while the option rows go into
            // webViewStk.
            ExtendedWebView questionView = new ExtendedWebView();
            questionView.HorizontalOptions = LayoutOptions.Fill;
            questionView.HeightRequest = 20;
            questionView.Source = question.webQtitle;
            questionView.VerticalOptions = LayoutOptions.StartAndExpand;
            stkQuestion.Children.Add(questionView);
            // The count is fixed at 4 and is not taken from the arrays. Both optionLetters and optionSources must
            // therefore hold at least four items, or indexing throws IndexOutOfRangeException.
            for (int i = 0; i < 4; i++)
            {
                Grid imgGrid = new Grid();
                imgGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                imgGrid.ColumnSpacing = 0;
                imgGrid.BackgroundColor = Color.White;
                // The one-unit bottom margin leaves a thin gap between stacked option rows.
                imgGrid.Margin = new Thickness(0, 0, 0, 1);
                // Column 0 is Auto, so it sizes to the circle. Column 1 is the star column, so the
                // option's web view takes the remaining width.
                imgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                imgGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                imgGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Circle circle = new Circle();
                circle.HorizontalOptions = LayoutOptions.Start;
                circle.VerticalOptions = LayoutOptions.Center;
                circle.Stroke = 2;
                // The resource indexer throws if the key is missing, and the cast throws if the
                // value is not a Color.
                circle.StrokeColor = (Color)Application.Current.Resources["theme_primary"];
                circle.Margin = 0;
                circle.HeightRequest = 36;
                circle.WidthRequest = 36;
                circle.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
                Label optionLetterLabel = new Label();
                optionLetterLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
                optionLetterLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                optionLetterLabel.HorizontalTextAlignment = TextAlignment.Center;
                // A dynamic resource keeps the label's style tied to the dictionary entry, so
                // replacing that entry later restyles the label.
                optionLetterLabel.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_11_12");
                optionLetterLabel.TextColor = (Color)Application.Current.Resources["theme_primary"];
                optionLetterLabel.Text = optionLetters[i];
                circle.Content = optionLetterLabel;
                // Children.Add(view, left, top) places the lettered circle in column 0, row 0.
                imgGrid.Children.Add(circle, 0, 0);

                ExtendedWebView optionView = new ExtendedWebView();
                optionView.HorizontalOptions = LayoutOptions.Fill;
                optionView.HeightRequest = 20;
                optionView.Margin = new Thickness(7, 10, 10, 10);
                optionView.Source = optionSources[i];
                optionView.VerticalOptions = LayoutOptions.StartAndExpand;
                optionView.BackgroundColor = (Color)Application.Current.Resources["theme_primary"];
                // The option's web view takes column 1, row 0, beside its letter.
                imgGrid.Children.Add(optionView, 1, 0);

                // Rows are appended in loop order, so A to D appear from top to bottom.
                webViewStk.Children.Add(imgGrid);
            }
        }
        private void BtnOk_Clicked(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so the handler returns before the popup finishes closing.
            PopupNavigation.PopAsync();
        }
    }
}
