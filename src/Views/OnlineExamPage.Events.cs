/*
 * Holds the online exam page's tap handlers, back-button handling and small helpers that restyle
 * labels and Circle controls. The colors come from the application resource dictionary. The
 * bookmark handler keeps two lists in step: the per-subject question list the page shows and the
 * full question list. It also updates the current question's palette color and stores the
 * remaining countdown time. The tap handlers open popups that reply through MessagingCenter keys.
 * OnDisappearing removes those subscriptions along with the web service ones, so the page stops
 * getting messages once it is off screen.
 */
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
	public partial class OnlineExamPage : ContentPage
	{
        #region Methods
        /// <summary>
        /// Resets all four labels to the theme primary color; each resource key must exist in the
        /// application resources or the lookup throws.
        /// </summary>
        void setNormalLabelNextManage(Label l1, Label l2, Label l3, Label l4)
        {
            l1.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }
        /// <summary>
        /// Gives a circle the red resource fill and removes its outline by setting Stroke to 0.
        /// </summary>
        void setRedCircleColorManage(CustomControls.Circle c1)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f35858"];
            c1.Stroke = 0;
        }
        void setGreenCircleColorManage(CustomControls.Circle c1)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_00b54d"];
            c1.Stroke = 0;
        }
        /// <summary>
        /// Restores up to three circles to the neutral fill with a Stroke of 2; c3 may be null, but
        /// c1 and c2 may not.
        /// </summary>
        void setNormalCircleColorManage(CustomControls.Circle c1, CustomControls.Circle c2, CustomControls.Circle c3)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c1.Stroke = 2;
            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;
            if (c3 != null)
            {
                c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
                c3.Stroke = 2;
            }
        }
        void setLabelRedGreenManage(Label l1)
        {
            l1.TextColor = Color.White;
        }
        /// <summary>
        /// As with the circle reset, the third label is optional and is skipped when null.
        /// </summary>
        void setNormalLabelColorManage(Label l1, Label l2, Label l3)
        {
            l1.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            if (l3 != null)
            {
                l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page is not popped
        /// by default; doneManage(true) decides what happens instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            doneManage(true);
            return true;
        }

        async void Report_Question_Tapped(object sender, EventArgs e)
        {
            // Passes the current question's subject name; the popup replies under
            // ReportErrorPopupMessage, which OnDisappearing unsubscribes.
            await PopupNavigation.PushAsync(new ReportErrorPopupPage(ReportErrorPopupMessage, subWiseQuestionList[selectedIndex].subject_name));
        }

        void Bookmark_Question_Tapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            // Debounce: a tap that comes within 500 of the last accepted tap, by the millisecond
            // timestamp helper, does nothing, and previous_timestamp only advances when a tap is
            // accepted.
            if (current_timestamp - previous_timestamp > 500)
            {
                // Toggles the bookmark on the per-subject entry and mirrors it into questionsList
                // at the index getItemIndexFromQuelist returns, so both lists agree.
                if (subWiseQuestionList[selectedIndex].is_bookmarked == 0)
                {
                    subWiseQuestionList[selectedIndex].is_bookmarked = 1;
                    questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];

                    //maintain Orginal list
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_bookmarked = 1;
                    // Saves the question countdown's RemainTime, cast to int, on both lists
                    // alongside the bookmark change.
                    subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                    DisplayAlert(Constants.project_name, Constants.BookmarkAlertMessage, Constants.okTitle);
                }
                else
                {
                    subWiseQuestionList[selectedIndex].is_bookmarked = 0;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_bookmarked = 0;
                    // Unbookmarking picks the palette color from answer state: ans_given of 0
                    // gives the unanswered color, and any other value gives the answered green.
                    if (subWiseQuestionList[selectedIndex].ans_given == 0)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
                    }
                    else
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                    }

                    //maintain Orginal list
                    subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                    DisplayAlert(Constants.project_name, Constants.BookmarkRemoveAlertMessage, Constants.okTitle);
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        async void QuestionList_Tapped(object sender, EventArgs e)
        {
            // Opens the status popup over the current subject's question list; its replies use
            // QuestionStatusPopupMessage.
            await PopupNavigation.PushAsync(new QuestionStatusPopupPage(QuestionStatusPopupMessage, subWiseQuestionList));
        }

        async void SubjectNamesPopup_Tapped(object sender, EventArgs e)
        {
            // The chosen subject comes back as a SelectionFromListModel under
            // SubjectListPopupMessage, matching the unsubscribe in OnDisappearing.
            await PopupNavigation.PushAsync(new StandardFilterPopupPage(SubjectListPopupMessage, Constants.SelectSubject, subjectsPopupList));
        }
        #endregion

        #region Background
        /// <summary>
        /// MessagingCenter only removes a subscription whose message key, sender type and payload
        /// type all match, so each call here must keep the same generic types as its subscription.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clears the four CallWebService keys first, then the popup replies and the
            // report-error service reply.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, OnlineExamServiceMessage);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, NextQuestionServiceMessage);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, EndExamServiceMessage);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, UpdateTimeServiceMessage);

            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, SubjectListPopupMessage);
            MessagingCenter.Unsubscribe<ReportErrorPopupPage, string>(this, ReportErrorPopupMessage);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, ReportErrorWebServiceMessage);
            MessagingCenter.Unsubscribe<OEPreviewPopupPage, string>(this, FinishExamPopupMessage);
        }
        #endregion
    }
}
