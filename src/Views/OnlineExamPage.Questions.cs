/*
 * Runs the question-by-question flow of an online exam page. Three countdowns track the whole
 * exam, a periodic progress sync, and the time spent on the current question. The chosen option
 * waits in tappedOptionNo until checkForAnswer commits it to both the subject-wise list and the
 * full question list. When an uncommitted choice differs from the saved answer, the navigation
 * handlers hand off to webServiceNextQuestion instead of moving on. Otherwise they set the
 * segment's selected number, which SegmentValueChanged reads to load that question through
 * QuestionAnswerDisplay. Running out of time and the finish popup both end in
 * webServiceNextQuestion or webServiceEndExam.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Views;
using System.Net.Http;
using Newtonsoft.Json;
using Velvetec.Helpers;
using Rg.Plugins.Popup.Services;
using Velvetec.PopupPages;
using System.Linq;
using Velvetec.DBModels;

namespace Velvetec.Views
{
	public partial class OnlineExamPage : ContentPage
	{
        /// <summary>
        /// Starts the whole-exam countdown, binds its remaining time to the header label, and arms
        /// the timeout that ends the exam without asking.
        /// </summary>
        private void startTimer()
        {
            // Each call makes a new Countdown, so the label binding and the timeout handler belong
            // to this instance only.
            countdown = new Helpers.Countdown();
            countdown.PropertyChanged += (sender, e) =>
            {
                // PropertyChanged fires on every tick, so isFinishCalled keeps the timeout path
                // from running more than once. doneManage sets the same flag, so a user-started
                // finish also stops this branch.
                if ((int)((Countdown)sender).RemainTime == 0 && !isFinishCalled)
                {
                    isFinishCalled= true;
                    // doneManage shows an alert and navigates, so it is posted to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        doneManage(false);
                    });
                }
            };
            // RemainTime is treated as time left out of totalTimeDuration. doneManage and
            // finishExamYesButtonFunction get elapsed time as totalTimeDuration minus RemainTime.
            countdown.StartUpdating(totalTimeDuration, false, 0, 1);

            // Apply data-bindings
            lblTotalTimeLeft.SetBinding(Label.TextProperty, new Binding("RemainTime",
                                            converter: new Helpers.CountdownConverter()));

            // The binding source is the countdown itself, so the label updates from each
            // RemainTime change through CountdownConverter.
            lblTotalTimeLeft.BindingContext = countdown;
        }

        /// <summary>
        /// Starts a second countdown over the same duration, used only to call webServiceUpdateTime
        /// at steps of 30 elapsed units.
        /// </summary>
        private void startTimer30Sec()
        {
            countdown30Sec = new Helpers.Countdown();
            countdown30Sec.PropertyChanged += (sender, e) =>
            {
                // Elapsed time is the duration minus what is left. For example, with
                // totalTimeDuration 600 and RemainTime 570, tempTimer is 30, which passes both
                // checks.
                int tempTimer = totalTimeDuration - (int)((Countdown)sender).RemainTime;
                // is30secFinished keeps repeated events at the same elapsed value from calling the
                // service more than once. This handler only sets the flag and never clears it.
                if(tempTimer >= 30 && tempTimer % 30 == 0 && !is30secFinished)
                {
                    is30secFinished = true;
                    Device.BeginInvokeOnMainThread(() =>
                            {
                                webServiceUpdateTime();
                            });
                }
            };
            countdown30Sec.StartUpdating(totalTimeDuration, false, 0, 1);

        }

        /// <summary>
        /// Restarts the per-question timer from the current question's stored time_taken. The
        /// navigation handlers later write the timer's RemainTime back into time_taken, so the
        /// value carries over between visits to a question.
        /// </summary>
        private void startQuestionTimer()
        {
            countdownQuestions = new Helpers.Countdown();
            // The third argument is the saved time_taken of whichever question selectedIndex
            // points at when this runs. In the commit branch of SegmentValueChanged, that is still
            // the question being left.
            countdownQuestions.StartUpdating(totalTimeDuration, true, subWiseQuestionList[selectedIndex].time_taken, 1);
        }

        /// <summary>
        /// The header shows the segment's selected text as it stands, such as "3" for the third
        /// question.
        /// </summary>
        private void updateExamDetails()
        {
            lblQuestionNumber.Text = segment.ItemSelected;
        }
        /// <summary>
        /// Loads the current question and its four options into their web views as full HTML
        /// documents, then restores the highlighted option from the saved answer.
        /// </summary>
        private void QuestionAnswerDisplay()
        {
            // Each call builds new HtmlWebViewSource objects, so content is replaced rather than
            // updated, and each view's height request is reset to a small starting value.
            QuestionWebView.HeightRequest = 50;
            var htmlSource = new HtmlWebViewSource();
            htmlSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            // The question body goes through generateHTMLString, so the stylesheet in linkCss
            // applies to it.
            htmlSource.Html = generateHTMLString(subWiseQuestionList[selectedIndex].question);
            QuestionWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            QuestionWebView.Source = htmlSource;
            QuestionWebView.BindingContextChanged += (sender, args) => {
                htmlSource.BindingContext = htmlSource.BindingContext;
            };

            OptionAWebView.HeightRequest = 20;
            var htmlSourceA = new HtmlWebViewSource();
            htmlSourceA.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            // Options 1 to 4 map to option1 to option4 and to the A to D views. This matches the 1
            // to 4 numbering used by ans_given and tappedOptionNo.
            htmlSourceA.Html = generateHTMLString(subWiseQuestionList[selectedIndex].option1);
            OptionAWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            OptionAWebView.Source = htmlSourceA;
            OptionAWebView.BindingContextChanged += (sender, args) => {
                htmlSourceA.BindingContext = htmlSourceA.BindingContext;
            };

            OptionBWebView.HeightRequest = 20;
            var htmlSourceB = new HtmlWebViewSource();
            htmlSourceB.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            htmlSourceB.Html = generateHTMLString(subWiseQuestionList[selectedIndex].option2);
            OptionBWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            OptionBWebView.Source = htmlSourceB;
            OptionBWebView.BindingContextChanged += (sender, args) => {
                htmlSourceB.BindingContext = htmlSourceB.BindingContext;
            };

            OptionCWebView.HeightRequest = 20;
            var htmlSourceC = new HtmlWebViewSource();
            htmlSourceC.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            htmlSourceC.Html = generateHTMLString(subWiseQuestionList[selectedIndex].option3);
            OptionCWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            OptionCWebView.Source = htmlSourceC;
            OptionCWebView.BindingContextChanged += (sender, args) => {
                htmlSourceC.BindingContext = htmlSourceC.BindingContext;
            };

            OptionDWebView.HeightRequest = 20;
            var htmlSourceD = new HtmlWebViewSource();
            htmlSourceD.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            htmlSourceD.Html = generateHTMLString(subWiseQuestionList[selectedIndex].option4);
            OptionDWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            OptionDWebView.Source = htmlSourceD;
            OptionDWebView.BindingContextChanged += (sender, args) => {
                htmlSourceD.BindingContext = htmlSourceD.BindingContext;
            };

            
            // This restores the highlighted option from the saved ans_given, where 1 to 4 maps to
            // option A to D. tappedOptionNo and tempTappedOptionNo are set to match, so leaving
            // without a change is seen as "same answer" by the navigation handlers and a cancelled
            // finish restores this question's answer. Any other value, such as 0, means no
            // answer, and the options are cleared.
            if (subWiseQuestionList[selectedIndex].ans_given == 1)
            {
                tappedOptionNo = 1;
                setSelectedAnsCircleManage(circle1, circle2, circle3, circle4);
                setSelectedAnsLabelManage(lblOption1, lblOption2, lblOption3, lblOption4);
            }
            else if (subWiseQuestionList[selectedIndex].ans_given == 2)
            {
                tappedOptionNo = 2;
                setSelectedAnsCircleManage(circle2, circle1, circle3, circle4);
                setSelectedAnsLabelManage(lblOption2, lblOption1, lblOption3, lblOption4);
            }
            else if (subWiseQuestionList[selectedIndex].ans_given == 3)
            {
                tappedOptionNo = 3;
                setSelectedAnsCircleManage(circle3, circle1, circle2, circle4);
                setSelectedAnsLabelManage(lblOption3, lblOption1, lblOption2, lblOption4);
            }
            else if (subWiseQuestionList[selectedIndex].ans_given == 4)
            {
                tappedOptionNo = 4;
                setSelectedAnsCircleManage(circle4, circle1, circle2, circle3);
                setSelectedAnsLabelManage(lblOption4, lblOption1, lblOption2, lblOption3);
            }
            else {
                clearOptions();
            }
            tempTappedOptionNo = tappedOptionNo;
        }

        /// <summary>
        /// Handles a change of the selected question number. If a new, uncommitted choice exists,
        /// it commits that choice for the current question and calls the service. Otherwise it
        /// moves selectedIndex to the selected number and loads that question. In both cases the
        /// per-question timer restarts at the end.
        /// </summary>
        private void SegmentValueChanged(object sender, EventArgs e)
        {
            
            try
            {
                // A choice equal to the saved ans_given is not sent again. Only a pending choice
                // that changes the answer goes to the service.
                if (tappedOptionNo != -1 && subWiseQuestionList[selectedIndex].ans_given != tappedOptionNo)
                {

                    // Time and skip state are written to the subject-wise entry and to its
                    // matching entry in questionsList, so both lists hold the same values.
                    subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;

                    // isItemSelectedBeforeNext records that this commit came from a segment change
                    // rather than from a button.
                    isItemSelectedBeforeNext = true;
                    subWiseQuestionList[selectedIndex].is_skip = 0;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

                    checkForAnswer(tappedOptionNo);

                    // Clearing the pending choice after the commit stops a later navigation from
                    // committing it a second time.
                    tappedOptionNo = -1;
                    // The question's colour is chosen in this order: bookmarked wins over
                    // everything, then unanswered (ans_given 0), then answered. The same order
                    // recurs in the other handlers and in clearOptions.
                    if(subWiseQuestionList[selectedIndex].is_bookmarked == 1)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                    }
                    else if(subWiseQuestionList[selectedIndex].ans_given == 0){
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
                    }
                    else
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                    }
                    
                    //next
                    webServiceNextQuestion(NextQuestionServiceMessage, true, true);
                    
                }
                else {

                    // When the question timer reads exactly totalTimeDuration, the stored
                    // time_taken is left as it was instead of being overwritten.
                    if ((int)countdownQuestions.RemainTime != totalTimeDuration) 
                    {
                        subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                    }

                    // Segment labels are 1-based, so a selected "3" becomes selectedIndex 2. This
                    // expects ItemSelected to hold a number; a non-numeric value throws and skips
                    // the rest of the try block.
                    selectedIndex = int.Parse(segment.ItemSelected) - 1;
                    // The question just opened is marked in questionEnableList.
                    questionEnableList[selectedIndex] = true;
                    if (subWiseQuestionList[selectedIndex].is_bookmarked == 1)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                    }
                    else if (subWiseQuestionList[selectedIndex].ans_given == 0){
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
                    }
                    else{
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                    }
                    QuestionAnswerDisplay();
                    updateExamDetails();
                }
                // In the commit branch, selectedIndex has not changed, so the timer restarts from
                // the time just stored for the same question.
                startQuestionTimer();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Finds the position of a subject-wise item in questionsList through IndexOf. The callers
        /// use the result directly as an index, so each subject-wise item is expected to be present
        /// in questionsList.
        /// </summary>
        private int getItemIndexFromQuelist(OnlineExamQuestionMasterModel model)
        {
            return questionsList.IndexOf(model);
        }

        /// <summary>
        /// Wraps a stored fragment as a full page. For example, "&lt;p&gt;x&lt;/p&gt;" becomes
        /// "&lt;html&gt;&lt;head&gt;" + linkCss +
        /// "&lt;/head&gt;&lt;body&gt;&lt;p&gt;x&lt;/p&gt;&lt;/body&gt;&lt;/html&gt;".
        /// </summary>
        private string generateHTMLString(string dbString){
            return String.Concat("<html><head>" + linkCss + "</head><body>" +
                dbString, "</body></html>");
        }

        /// <summary>
        /// Moves to the previous question, or commits a changed choice first. It ignores taps that
        /// come within 500 of the last handled tap, measured by Utility's millisecond timestamp.
        /// </summary>
        private void PrevButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            if (current_timestamp - previous_timestamp > 500)
            {
                // On the first question, time_taken is not written here.
                if (selectedIndex != 0)
                {
                    subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                }
                if (tappedOptionNo != -1 && subWiseQuestionList[selectedIndex].ans_given != tappedOptionNo)
                {
                    // isPrevSelected marks that this commit came from the Previous button.
                    isPrevSelected = true;
                    subWiseQuestionList[selectedIndex].is_skip = 0;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

                    checkForAnswer(tappedOptionNo);

                    tappedOptionNo = -1;

                    if (subWiseQuestionList[selectedIndex].is_bookmarked == 1)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                    }
                    else if (subWiseQuestionList[selectedIndex].ans_given == 0)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
                    }
                    else
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                    }
                    
                    //next
                    webServiceNextQuestion(NextQuestionServiceMessage, true, true);
                }
                else {
                    
                    if (subWiseQuestionList[selectedIndex].is_bookmarked == 1)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                    }
                    else if (subWiseQuestionList[selectedIndex].ans_given == 0)
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
                    }
                    else
                    {
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                    }
                    // Setting the segment to the previous number hands loading over to
                    // SegmentValueChanged. On the first question only the colour is refreshed.
                    if (selectedIndex != 0)
                    {
                        segment.ItemSelected = questionNoList[selectedIndex - 1];
                    }
                }
                // The timestamp is refreshed only for taps that get through the 500 check, so a
                // quick run of taps is measured from the last one handled.
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        /// <summary>
        /// Moves forward, but first takes account of any pending choice. A changed choice is
        /// committed and sent to the service. An unchanged choice just advances, or shows an alert
        /// on the last question. With no choice, it saves the time and advances unless this is the
        /// last question.
        /// </summary>
        private void NextButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            if (current_timestamp - previous_timestamp > 500)
            {
                if (tappedOptionNo != -1)
                {
                    if (subWiseQuestionList[selectedIndex].ans_given != tappedOptionNo)
                    {
                        // On the last question the service is called with the literal
                        // "NextQuestionWSCall" instead of NextQuestionServiceMessage, and
                        // isPrevSelected is cleared. tappedOptionNo is not reset in this branch.
                        if (selectedIndex == subWiseQuestionList.Count - 1)
                        {
                            isPrevSelected = false;
                            subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                            subWiseQuestionList[selectedIndex].is_skip = 0;
                            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

                            checkForAnswer(tappedOptionNo);
                            updateExamDetails();
                            webServiceNextQuestion("NextQuestionWSCall", true, true);
                        }
                        else if (selectedIndex < subWiseQuestionList.Count - 1)
                        {
                            subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                            subWiseQuestionList[selectedIndex].is_skip = 0;
                            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

                            checkForAnswer(tappedOptionNo);
                            tappedOptionNo = -1;
                            // After a commit the question is answered, so only bookmarked (red) or
                            // answered (green) applies here.
                            if (subWiseQuestionList[selectedIndex].is_bookmarked == 0)
                            {
                                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                            }
                            else
                            {
                                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                            }

                            
                            webServiceNextQuestion(NextQuestionServiceMessage, true, true);
                        }
                    }
                    else
                    {
                        subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                        // This bound uses questionNoList, while the checks above use
                        // subWiseQuestionList. Both are used as if they had the same length.
                        if (selectedIndex < questionNoList.Count - 1)
                        {
                            segment.ItemSelected = questionNoList[selectedIndex + 1];
                        }
                        else
                        {
                            showLastQuestionAlertAsync();
                        }
                    }
                }
                else {
                    subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;

                    // With no pending choice on the last question, only the time is saved and
                    // nothing moves.
                    if (selectedIndex != subWiseQuestionList.Count - 1)
                    {
                        // Only a bookmarked question gets its colour refreshed before the move. An
                        // unanswered question keeps the colour it already has.
                        if (subWiseQuestionList[selectedIndex].is_bookmarked != 0)
                        {
                            questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
                        }
                        segment.ItemSelected = questionNoList[selectedIndex + 1];
                    }
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        private void DoneButtonTapped(object sender, EventArgs e)
        {
            DoneButtonFunction();
        }

        /// <summary>
        /// Opens the finish flow under the same 500 debounce. A pending choice is committed here
        /// only on the last question. On earlier questions it stays in tappedOptionNo for
        /// finishExamYesButtonFunction to commit.
        /// </summary>
        private void DoneButtonFunction()
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            if (current_timestamp - previous_timestamp > 500)
            {
                if (tappedOptionNo != -1)
                {
                    if (selectedIndex == subWiseQuestionList.Count - 1)
                    {
                        subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
                        subWiseQuestionList[selectedIndex].is_skip = 0;
                        questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

                        checkForAnswer(tappedOptionNo);
                        updateExamDetails();

                        doneManage(true);
                    }
                    else if (selectedIndex < subWiseQuestionList.Count - 1)
                    {
                        doneManage(true);
                    }
                }
                else
                {
                    doneManage(true);
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        /// <summary>
        /// Ends the exam, either by asking or, on timeout, directly. Setting isFinishCalled first
        /// stops the timer's timeout handler from also starting this.
        /// </summary>
        private async void doneManage(bool isShowDialog)
        {
            isFinishCalled = true;
            if (isShowDialog)
            {
                // The preview popup gets the finish message together with the subject groups and
                // subject list to summarise. No further step runs here.
                await PopupNavigation.PushAsync(new OEPreviewPopupPage(FinishExamPopupMessage, subjectWiseGroupList, subjectsPopupList), true);

            }
            else
            {
                // Total time is the elapsed part of this session plus previousTimeTaken. At
                // timeout RemainTime is 0, so with totalTimeDuration 1800 and previousTimeTaken
                // 120 the result is 1920.
                totalTimeTaken = (totalTimeDuration - (int)countdown.RemainTime) + previousTimeTaken;
                // The alert is awaited before the timers are stopped and the results are sent, so
                // those steps run only after the user dismisses it.
                await DisplayAlert(Constants.project_name, Constants.TimeOut, Constants.okTitle);
                countdown.StopUpdating();
                countdown30Sec.StopUpdating();
                if (tappedOptionNo != -1)
                {
                    // A pending choice is sent through webServiceNextQuestion with its last
                    // argument false; with no pending choice the exam ends directly.
                    webServiceNextQuestion(NextQuestionServiceMessage, true, false);
                }
                else
                {
                    webServiceEndExam(true, true);
                }
            }
            
        }
        /// <summary>
        /// Commits the current question's time, skip state and pending choice, then works out the
        /// total time and stops both background timers before sending.
        /// </summary>
        private void finishExamYesButtonFunction()
        {
            subWiseQuestionList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].time_taken = (int)countdownQuestions.RemainTime;
            subWiseQuestionList[selectedIndex].is_skip = 0;
            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_skip = 0;

            // This runs with whatever tappedOptionNo holds, including -1 when no option is chosen,
            // and it sets is_attampted either way.
            checkForAnswer(tappedOptionNo);

            updateExamDetails();
            // For example, with totalTimeDuration 1800, RemainTime 600 and previousTimeTaken 300,
            // this gives 1200 + 300 = 1500.
            totalTimeTaken = (totalTimeDuration - (int)countdown.RemainTime) + previousTimeTaken;
            countdown.StopUpdating();
            countdown30Sec.StopUpdating();
            // A pending answer is saved first; its reply ends the exam (isFinishCalled is set).
            if (tappedOptionNo != -1)
            {
                webServiceNextQuestion(NextQuestionServiceMessage, true, false);
            }
            else
            {
                webServiceEndExam(true, true);
            }
        }

        /// <summary>
        /// Cancels the finish. The last tapped or restored option goes back into tappedOptionNo,
        /// and isFinishCalled is cleared so the timeout can end the exam again.
        /// </summary>
        private void finishExamNoButtonFunction()
        {
            tappedOptionNo = tempTappedOptionNo;
            isFinishCalled = false;
        }

        private async void showLastQuestionAlertAsync()
        {
            await DisplayAlert(Constants.project_name, Constants.LastQuestionAlertMessage, Constants.Ok_btn);
        }

        /// <summary>
        /// Answering No goes straight on to DoneButtonFunction. Answering Yes does nothing here.
        /// </summary>
        private async void showBookmarkAlertAsync()
        {
            bool result = await DisplayAlert(Constants.project_name, Constants.BookmarkReviewAlertMessage, Constants.yesTitle, Constants.noTitle);
            if (!result)
            {
                DoneButtonFunction();
            }
        }

        /// <summary>
        /// Clears both the pending and the mirrored choice. It resets the four circles, labels and
        /// option grids, then recolours the question from its saved state, since nothing is pending
        /// any more.
        /// </summary>
        private void clearOptions()
        {
            tempTappedOptionNo = -1;
            tappedOptionNo = -1;
            setNormalCircleNextManage(circle1, circle2, circle3, circle4);
            setNormalLabelNextManage(lblOption1, lblOption2, lblOption3, lblOption4);
            if (subWiseQuestionList[selectedIndex].is_bookmarked == 1)
            {
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_ff7e7e"];
            }
            else if (subWiseQuestionList[selectedIndex].ans_given == 0)
            {
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_1f2327"];
            }
            else
            {
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
            }

        }

        /// <summary>
        /// Tapping the highlighted option again clears it, but only while the question has no saved
        /// answer. Once ans_given is set, a repeat tap just reselects the option, so a saved answer
        /// cannot be cleared this way.
        /// </summary>
        private void Option1_Tapped(object sender, EventArgs e)
        {
            if (subWiseQuestionList[selectedIndex].ans_given == 0 && tappedOptionNo == 1)
            {
                clearOptions();
            }
            else
            {
                tempTappedOptionNo = 1;
                tappedOptionNo = 1;
                setSelectedAnsCircleManage(circle1, circle2, circle3, circle4);
                setSelectedAnsLabelManage(lblOption1, lblOption2, lblOption3, lblOption4);
                // The question turns green as soon as an option is tapped, before the answer is
                // committed. Navigating without committing can leave it green.
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
            }
        }

        /// <summary>
        /// Works like Option1_Tapped, for option 2.
        /// </summary>
        private void Option2_Tapped(object sender, EventArgs e)
        {
            if (subWiseQuestionList[selectedIndex].ans_given == 0 && tappedOptionNo == 2)
            {
                clearOptions();
            }
            else
            {
                tempTappedOptionNo = 2;
                tappedOptionNo = 2;
                setSelectedAnsCircleManage(circle2, circle1, circle3, circle4);
                setSelectedAnsLabelManage(lblOption2, lblOption1, lblOption3, lblOption4);
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
            }
            
        }

        /// <summary>
        /// Works like Option1_Tapped, for option 3.
        /// </summary>
        private void Option3_Tapped(object sender, EventArgs e)
        {
            if (subWiseQuestionList[selectedIndex].ans_given == 0 && tappedOptionNo == 3)
            {
                clearOptions();
            }
            else
            {
                tempTappedOptionNo = 3;
                tappedOptionNo = 3;
                setSelectedAnsCircleManage(circle3, circle1, circle2, circle4);
                setSelectedAnsLabelManage(lblOption3, lblOption1, lblOption2, lblOption4);
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
            }
            
        }

        /// <summary>
        /// Works like Option1_Tapped, for option 4.
        /// </summary>
        private void Option4_Tapped(object sender, EventArgs e)
        {
            if (subWiseQuestionList[selectedIndex].ans_given == 0 && tappedOptionNo == 4)
            {
                clearOptions();
            }
            else
            {
                tempTappedOptionNo = 4;
                tappedOptionNo = 4;
                setSelectedAnsCircleManage(circle4, circle1, circle2, circle3);
                setSelectedAnsLabelManage(lblOption4, lblOption1, lblOption2, lblOption3);
                questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
            }
        }

        /// <summary>
        /// Records buttonIndex as the answer in both lists and scores it against the stored correct
        /// answer.
        /// </summary>
        private void checkForAnswer(int buttonIndex)
        {
            subWiseQuestionList[selectedIndex].is_attampted = 1;
            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_attampted = 1;
            // answer and marks are stored as strings and parsed with int.Parse, so a non-numeric
            // value throws FormatException. For example, answer "3" with buttonIndex 3 and marks
            // "4" gives is_correct 1 and getmarks 4. With buttonIndex 2 it gives is_correct 0 and
            // getmarks 0.
            int correctAnsFromDB = int.Parse(subWiseQuestionList[selectedIndex].answer);
            subWiseQuestionList[selectedIndex].ans_given = buttonIndex;
            questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].ans_given = buttonIndex;
            if (correctAnsFromDB == buttonIndex)
            {
                subWiseQuestionList[selectedIndex].is_correct = 1;
                subWiseQuestionList[selectedIndex].getmarks = int.Parse(subWiseQuestionList[selectedIndex].marks);

                questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_correct = 1;
                questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].getmarks = int.Parse(subWiseQuestionList[selectedIndex].marks);
            }
            else
            {
                subWiseQuestionList[selectedIndex].is_correct = 0;
                subWiseQuestionList[selectedIndex].getmarks = 0;

                questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].is_correct = 0;
                questionsList[getItemIndexFromQuelist(subWiseQuestionList[selectedIndex])].getmarks = 0;
            }
        }

        /// <summary>
        /// The first circle gets the selected style and the other three the plain style. Callers
        /// put the chosen option first; the order of the rest does not matter.
        /// </summary>
        private void setSelectedAnsCircleManage(Velvetec.CustomControls.Circle c1, Velvetec.CustomControls.Circle c2, Velvetec.CustomControls.Circle c3, Velvetec.CustomControls.Circle c4)
        {
            c1.FillColor = (Color)Application.Current.Resources["theme_primary"];
            c1.Stroke = 0;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;

            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;
        }

        /// <summary>
        /// Follows the same order as setSelectedAnsCircleManage: the first label is white on the
        /// filled circle, and the rest use the theme colour.
        /// </summary>
        private void setSelectedAnsLabelManage(Label l1, Label l2, Label l3, Label l4)
        {
            l1.TextColor = Color.White;
            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }

        /// <summary>
        /// Puts all four circles in the plain style. It also brings every option grid back to full
        /// opacity and enabled, so tapping works again after anything that dimmed or disabled them.
        /// </summary>
        private void setNormalCircleNextManage(Velvetec.CustomControls.Circle c1, Velvetec.CustomControls.Circle c2, Velvetec.CustomControls.Circle c3, Velvetec.CustomControls.Circle c4)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c1.Stroke = 2;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;

            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;

            gridOption1.Opacity = 1.0;
            gridOption1.IsEnabled = true;

            gridOption2.Opacity = 1.0;
            gridOption2.IsEnabled = true;

            gridOption3.Opacity = 1.0;
            gridOption3.IsEnabled = true;

            gridOption4.Opacity = 1.0;
            gridOption4.IsEnabled = true;
            
        }
	}
}
