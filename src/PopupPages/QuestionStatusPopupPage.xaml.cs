/*
 * Shows a status summary for a list of exam questions: the subject name, the total, and counts of
 * bookmarked, attempted and unattempted questions, plus one numbered circle per question coloured
 * by its status. The constructor fills the labels and places the circles five per pass. Tapping a
 * circle sends that question's 1-based number through MessagingCenter under the message name the
 * caller supplied, then closes the popup. The close image only pops when a popup is on the stack.
 */
using Velvetec.CustomControls;
using Velvetec.DBModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionStatusPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        List<OnlineExamQuestionMasterModel> questionList = new List<OnlineExamQuestionMasterModel>();
        private readonly string _subscribedMessage;
        int totalCount;
        public QuestionStatusPopupPage(string subscribedMessage, List<OnlineExamQuestionMasterModel> questionListFromMainPage)
        {
            InitializeComponent();
            _subscribedMessage = subscribedMessage;
            questionList = questionListFromMainPage;
            // The subject comes from the first question, so an empty list throws here.
            lblSubjectName.Text = questionList[0].subject_name;
            lblTotalQuestions.Text = (questionList.Count.ToString() + " Questions");
            // Bookmarked questions are counted whatever their answer, while the attempted and
            // not-attempted counts both exclude them, so the three counts add up to the total.
            lblTotalBookmarkedQuestions.Text = questionList.Where(x => x.is_bookmarked == 1).ToList().Count.ToString();
            lblTotalAttemptedQuestions.Text = questionList.Where(x => x.ans_given != 0 && x.is_bookmarked == 0).ToList().Count.ToString();
            lblTotalNotAttemptedQuestions.Text = questionList.Where(x => x.ans_given == 0 && x.is_bookmarked == 0).ToList().Count.ToString();
            // This is ceiling division by five: 12 questions give 12 / 5 = 2 with remainder 2, so
            // totalCount becomes 3.
            int temp = (questionList.Count / 5);
            if (questionList.Count % 5 > 0)
            {
                totalCount = temp + 1;
            }
            else
            {
                totalCount = temp;
            }
            // j is the running list index across all passes, and the check below stops the last
            // partial pass; 12 questions place 5, 5, then 2 circles.
            var j = 0;
            for (int i = 0; i < totalCount; i++)
            {
                for (int k = 0; k < 5; k++)
                {
                    if (j < questionList.Count)
                    {
                        // k (0 to 4) is passed as the first grid position and i as the second.
                        addCirclesInGrid(k, i, j);
                        j++;
                    }
                }
            }
        }

        private void addCirclesInGrid(int row, int column, int indexForList)
        {
            // ClassId carries the 1-based question number that the tap handler sends back to the
            // subscriber.
            Circle circle = new Circle
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 25,
                WidthRequest = 25,
                Stroke = 2,
                ClassId = (indexForList + 1).ToString()
            };
            var tapGestureRecogniser1 = new TapGestureRecognizer();
            tapGestureRecogniser1.Tapped += question_circle_tapped;
            circle.GestureRecognizers.Add(tapGestureRecogniser1);
            // A bookmark takes precedence over an answer, matching the exclusions in the
            // constructor's counts.
            if (questionList[indexForList].is_bookmarked == 1)
            {
                circle.StrokeColor = (Color)Application.Current.Resources["color_ff7e7e"];
            }
            else if (questionList[indexForList].ans_given != 0)
            {
                circle.StrokeColor = (Color)Application.Current.Resources["color_81cd72"];
            }
            else
            {
                circle.StrokeColor = (Color)Application.Current.Resources["color_fdad5e"];
            }
            circle.Margin = new Thickness(0, 0, 0, 0);
            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["montserrat_regular_8_9"],
                TextColor = (Color)Application.Current.Resources["color_000000"],
                Text = (indexForList + 1).ToString()
            };
            circle.Content = label;
            circlesContainer.Children.Add(circle, row, column);
        }

        private void question_circle_tapped(object sender, EventArgs e)
        {
            // The popup is popped below whether or not a message was sent.
            var temp = sender as Circle;
            var classId = temp.ClassId;
            if (classId != null)
            {
                MessagingCenter.Send<QuestionStatusPopupPage, string>(this, _subscribedMessage, classId);
            }
            PopupNavigation.PopAsync(true);
        }

        private void imgClose_Tapped(object sender, EventArgs e)
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                PopupNavigation.PopAsync(true);
            }
        }
    }
}
