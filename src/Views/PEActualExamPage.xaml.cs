/*
 * Runs a timed exam screen. It loads an exam's questions and exam record through App.ExamDAUtil,
 * shows one question at a time as HTML in web views, and lets the user pick an option, skip, or
 * move through a numbered segment bar. selectedIndex is the shared cursor over questionsList and
 * is assigned only in the constructor and in SegmentValueChanged, which reads
 * segment.ItemSelected; Prev, Skip and Next move by setting segment.ItemSelected. Each answered or
 * skipped question is written back at once with updateDBExamDetails. The exam totals are written
 * by updateDBExamMaster only when doneManage ends the exam, either after the user confirms or when
 * the overall countdown reaches zero.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.DBModels;
using Velvetec.Helpers;
using System.Linq;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEActualExamPage : ContentPage
    {
        /// <summary>
        /// In-memory question rows for this exam and level. Handlers change ans_given, is_skip and
        /// time_taken here first, then updateDBExamDetails copies the current row back to the
        /// database.
        /// </summary>
        List<ExamQuestionMasterModel> questionsList;
        /// <summary>
        /// Labels "1" to "n" for the segment bar, where entry i belongs to question index i.
        /// Setting segment.ItemSelected to questionNoList[selectedIndex + 1] therefore selects the
        /// next question.
        /// </summary>
        List<string> questionNoList = new List<string>();
        /// <summary>
        /// Per-question text colours, parallel to questionsList. Skip and Next overwrite an entry
        /// with a different resource colour, so the bar shows skipped and answered questions apart.
        /// </summary>
        List<Color> questionColorList = new List<Color>();
        /// <summary>
        /// Per-question enabled flags, parallel to questionsList. Only index 0 starts true, and
        /// SegmentValueChanged sets a question's flag once it is shown.
        /// </summary>
        List<bool> questionEnableList = new List<bool>();
        string linkCss;
        int selectedIndex, ExamId, totalTimeDuration = 0;
        /// <summary>
        /// -1 means no option is chosen on the current question. Values 1 to 4 match the ans_given
        /// values QuestionAnswerDisplay restores. Skip refuses to run and Next refuses to move
        /// while it is not -1 or -1 respectively.
        /// </summary>
        int tappedOptionNo = -1;
        List<exam_master> examMasterObj;
        Countdown countdown, countdownQuestions;

        /// <summary>
        /// Millisecond timestamps shared by the Prev, Skip, Next and Done handlers to ignore taps
        /// that come too soon after the last accepted one.
        /// </summary>
        public long current_timestamp, previous_timestamp;

        /// <summary>
        /// Set once the exam is being finished, so the countdown handler calls doneManage(false) at
        /// most once. It is cleared only when the user declines the finish dialog.
        /// </summary>
        bool isFinishCalled = false;
        /// <summary>
        /// Filled in by doneManage just before updateDBExamMaster reads it.
        /// </summary>
        int totalTimeTaken = 0;
        string levelId = "0";

        public PEActualExamPage(int examId, string _levelid)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            levelId = _levelid;
            ExamId = examId;
            // levelId arrives as a string and is parsed here, so a non-numeric level throws before
            // anything is shown.
            questionsList = App.ExamDAUtil.GetExamQuesDetail(ExamId, int.Parse(levelId));

            // Builds the three parallel segment lists in question order, with every question
            // starting in the same colour and only the first one selectable.
            for (int i = 0; i < questionsList.Count; i++)
            {
                questionNoList.Add((i + 1).ToString());
                questionColorList.Add((Color)Application.Current.Resources["color_1f2327"]);
                if (i == 0)
                {
                    questionEnableList.Add(true);
                }
                else
                {
                    questionEnableList.Add(false);
                }
            }
            segment.IsTabEnabled = questionEnableList;
            segment.TextColor = questionColorList;
            segment.Children = questionNoList;
            linkCss = "<link rel='stylesheet' href='mycss.css' type='text/css'>";
            // Display and timers need at least one question, because QuestionAnswerDisplay and
            // setExamDetails both read index 0.
            if (questionsList != null && questionsList.Count > 0)
            {
                selectedIndex = 0;
                QuestionAnswerDisplay();
                // setExamDetails must run before the check below, because that is where
                // examMasterObj is loaded.
                setExamDetails();
                // Without an exam record no timer is started, so countdown and countdownQuestions
                // stay unset.
                if (examMasterObj != null && examMasterObj.Count > 0)
                {
                    string time = examMasterObj[0].time_duration;
                    // An empty or missing duration becomes "0" so int.Parse does not throw. A
                    // countdown of 0 can then finish the exam straight away through the timer
                    // handler.
                    if (time == null || time.Equals(""))
                    {
                        time = "0";
                    }
                    totalTimeDuration = int.Parse(time);
                    startTimer();
                    startQuestionTimer();
                }
            }
        }

        private void startTimer()
        {
            countdown = new Countdown();
            // Every property change is checked, but the finish path runs only the first time
            // RemainTime reads 0 while isFinishCalled is false.
            countdown.PropertyChanged += (sender, e) =>
            {
                if ((int)((Countdown)sender).RemainTime == 0 && !isFinishCalled)
                {
                    isFinishCalled = true;
                    // doneManage shows an alert and navigates, so it is queued on the UI thread
                    // rather than run inside the property-change callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.doneManage(false);
                    });
                }
            };

            countdown.StartUpdating(totalTimeDuration, false, 0, 1d);
            // The label text follows the countdown's RemainTime through CountdownConverter, so it
            // updates without explicit refresh calls.
            lblTotalTimeLeft.SetBinding(Label.TextProperty, new Binding("RemainTime", converter: new CountdownConverter()));
            lblTotalTimeLeft.BindingContext = countdown;
        }

        private void startQuestionTimer()
        {
            countdownQuestions = new Countdown();
            // Each call creates a fresh Countdown seeded with the current question's time_taken. A
            // revisited question therefore resumes from the value stored when the user left it.
            countdownQuestions.StartUpdating(totalTimeDuration, true, questionsList[selectedIndex].time_taken, 1d);
            lblQuestionTime.SetBinding(Label.TextProperty, new Binding("RemainTime", converter: new CountdownConverter()));
            lblQuestionTime.BindingContext = countdownQuestions;
        }

        private void setExamDetails()
        {
            // Initial labels describe question 0, and the counters start at zero until
            // updateExamDetails recomputes them.
            lblQuestionID.Text = "" + questionsList[0]._id;
            lblTotalQuestionCount.Text = "" + questionsList.Count;
            lblTotalAttemptedQues.Text = "0";
            lblTotalSkip.Text = "0";
            lblTotalTime.Text = "00 : 00 : 00";
            lblQuestionMark.Text = "" + questionsList[0].marks;

            // The exam record is fetched here, and only element 0 of the result is ever used on
            // this page.
            examMasterObj = App.ExamDAUtil.GetSubjectIdsFromExamId(ExamId);
            if (examMasterObj.Count > 0)
            {
                // An empty or missing time_duration is shown as 0, matching the constructor.
                string totaltime = Utility.setHourMinDisplay(string.IsNullOrEmpty(examMasterObj[0].time_duration) ? 0 : int.Parse(examMasterObj[0].time_duration));
                lblTotalTime.Text = totaltime;
                lblTotalTimeLeft.Text = totaltime;
                lblTotalMarks.Text = "" + examMasterObj[0].marks;
                string subName = "";
                // subject_id is a comma-separated list of numeric ids. For example, "3,7" becomes
                // the name for 3, a newline, then the name for 7. A non-numeric entry makes
                // int.Parse throw.
                String[] subjectIds = examMasterObj[0].subject_id.Split(',');
                for (int j = 0; j < subjectIds.Length; j++)
                {
                    if (j == 0)
                    {
                        subName = App.ExamDAUtil.FetchSubjectName(int.Parse(subjectIds[j]));
                    }
                    else
                    {
                        subName = subName + "\n" + App.ExamDAUtil.FetchSubjectName(int.Parse(subjectIds[j]));
                    }
                }
                lblSubjectNames.Text = subName;
            }
        }

        private void updateExamDetails()
        {
            lblQuestionID.Text = "" + questionsList[selectedIndex]._id;
            // An answer counts as attempted when ans_given is non-zero. Skipped questions are
            // summed from is_skip, which is set to 1 on skip and 0 on answer, so re-answering a
            // skipped question removes it from the skip total.
            lblTotalAttemptedQues.Text = "" + questionsList.Where(t => t.ans_given != 0).Count();
            lblTotalSkip.Text = "" + questionsList.Sum(t => t.is_skip);
            lblQuestionMark.Text = "" + questionsList[selectedIndex].marks;
            // The displayed question number is the segment's own label text, not selectedIndex.
            lblQuestionNumber.Text = segment.ItemSelected;
        }

        private void updateDBExamMaster()
        {
            // attempted_questions is parsed back from lblTotalAttemptedQues, so it reflects the
            // last updateExamDetails call. In practice mode (ispractice == 1) the skip count is
            // stored as 0. All other fields are copied from examMasterObj[0] or summed over
            // questionsList.
            exam_master tempModel = new exam_master
            {
                exam_id = examMasterObj[0].exam_id,
                bp_id = examMasterObj[0].bp_id,
                user_id = examMasterObj[0].user_id,
                subject_id = examMasterObj[0].subject_id,
                time_duration = examMasterObj[0].time_duration,
                ispractice = examMasterObj[0].ispractice,
                marks = examMasterObj[0].marks,
                exam_date = examMasterObj[0].exam_date,
                attempted_questions = int.Parse(lblTotalAttemptedQues.Text),
                help_taken_count = 0,
                total_questions = questionsList.Count,
                total_time_taken = totalTimeTaken,
                total_marks_got = questionsList.Sum(t => t.getmarks),
                total_correct_question = questionsList.Sum(t => t.is_correct),
                total_skip_count = (examMasterObj[0].ispractice == 1) ? 0 : questionsList.Sum(t => t.is_skip),
            };

            App.ExamDAUtil.UpdateExamDetail(tempModel);
        }

        private void updateDBExamDetails()
        {
            // Writes the current question's in-memory row, so callers set ans_given, is_skip and
            // time_taken before calling this.
            exam_questions_master examQues = new exam_questions_master
            {
                _id = questionsList[selectedIndex]._id,
                exam_id = questionsList[selectedIndex].exam_id,
                question_id = questionsList[selectedIndex].question_id,
                help_taken = questionsList[selectedIndex].help_taken,
                ans_given = questionsList[selectedIndex].ans_given,
                getmarks = questionsList[selectedIndex].getmarks,
                is_correct = questionsList[selectedIndex].is_correct,
                time_taken = questionsList[selectedIndex].time_taken,
                is_skip = questionsList[selectedIndex].is_skip,
                marks = questionsList[selectedIndex].marks,
                pkg_id = questionsList[selectedIndex].pkg_id,
                modified_date = questionsList[selectedIndex].modified_date,
                right_ans = questionsList[selectedIndex].right_ans,
                description = questionsList[selectedIndex].description,
                topic_id = questionsList[selectedIndex].topic_id,
            };

            App.ExamDAUtil.UpdateExamQuestionDetail(examQues);
        }

        private void QuestionAnswerDisplay()
        {
            // Every call builds new HtmlWebViewSource objects for the question and the four
            // options, each wrapped by generateHTMLString so the stylesheet link is included.
            QuestionWebView.HeightRequest = 50;
            HtmlWebViewSource questionSource = new HtmlWebViewSource();
            questionSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            questionSource.Html = generateHTMLString(questionsList[selectedIndex].question);
            QuestionWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            QuestionWebView.Source = questionSource;
            QuestionWebView.BindingContextChanged += (sender, args) => questionSource.BindingContext = questionSource.BindingContext;

            OptionAWebView.HeightRequest = 20;
            HtmlWebViewSource optionASource = new HtmlWebViewSource();
            optionASource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            optionASource.Html = generateHTMLString(questionsList[selectedIndex].option1);
            OptionAWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            OptionAWebView.Source = optionASource;
            OptionAWebView.BindingContextChanged += (sender, args) => optionASource.BindingContext = optionASource.BindingContext;

            OptionBWebView.HeightRequest = 20;
            HtmlWebViewSource optionBSource = new HtmlWebViewSource();
            optionBSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            optionBSource.Html = generateHTMLString(questionsList[selectedIndex].option2);
            OptionBWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            OptionBWebView.Source = optionBSource;
            OptionBWebView.BindingContextChanged += (sender, args) => optionBSource.BindingContext = optionBSource.BindingContext;

            OptionCWebView.HeightRequest = 20;
            HtmlWebViewSource optionCSource = new HtmlWebViewSource();
            optionCSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            optionCSource.Html = generateHTMLString(questionsList[selectedIndex].option3);
            OptionCWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            OptionCWebView.Source = optionCSource;
            OptionCWebView.BindingContextChanged += (sender, args) => optionCSource.BindingContext = optionCSource.BindingContext;

            OptionDWebView.HeightRequest = 20;
            HtmlWebViewSource optionDSource = new HtmlWebViewSource();
            optionDSource.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            optionDSource.Html = generateHTMLString(questionsList[selectedIndex].option4);
            OptionDWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            OptionDWebView.Source = optionDSource;
            OptionDWebView.BindingContextChanged += (sender, args) => optionDSource.BindingContext = optionDSource.BindingContext;

            // Restores the saved answer when a question is shown again. Any ans_given outside 1 to
            // 4, including 0, falls through to clearOptions, which resets tappedOptionNo to -1.
            if (questionsList[selectedIndex].ans_given == 1)
            {
                tappedOptionNo = 1;
                setSelectedAnsCircleManage(circle1, circle2, circle3, circle4);
                setSelectedAnsLabelManage(lblOption1, lblOption2, lblOption3, lblOption4);
            }
            else if (questionsList[selectedIndex].ans_given == 2)
            {
                tappedOptionNo = 2;
                setSelectedAnsCircleManage(circle2, circle1, circle3, circle4);
                setSelectedAnsLabelManage(lblOption2, lblOption1, lblOption3, lblOption4);
            }
            else if (questionsList[selectedIndex].ans_given == 3)
            {
                tappedOptionNo = 3;
                setSelectedAnsCircleManage(circle3, circle1, circle2, circle4);
                setSelectedAnsLabelManage(lblOption3, lblOption1, lblOption2, lblOption4);
            }
            else if (questionsList[selectedIndex].ans_given == 4)
            {
                tappedOptionNo = 4;
                setSelectedAnsCircleManage(circle4, circle1, circle2, circle3);
                setSelectedAnsLabelManage(lblOption4, lblOption1, lblOption2, lblOption3);
            }
            else
            {
                clearOptions();
            }
        }

        private void SegmentValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Stores the outgoing question's remaining time before selectedIndex changes, so
                // the value goes to the right row.
                questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                // ItemSelected is the 1-based label, so "3" gives index 2. Any exception in this
                // block, such as a non-numeric label, is swallowed and leaves the previous state
                // in place.
                selectedIndex = int.Parse(segment.ItemSelected) - 1;
                // Marks the shown question as reachable in the list given to segment.IsTabEnabled.
                questionEnableList[selectedIndex] = true;
                QuestionAnswerDisplay();
                updateExamDetails();
                // Restarts the per-question countdown from the new question's stored time_taken.
                this.startQuestionTimer();
            }
            catch (Exception)
            {
            }
        }

        private string generateHTMLString(string dbString)
        {
            // Question and option HTML is inserted unchanged into the body, after a head that
            // links mycss.css.
            return "<html><head>" + linkCss + "</head><body>" + dbString + "</body></html>";
        }

        private void PrevButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();

            // Debounce: a tap counts only if more than 500 ms passed since the last accepted tap.
            // For example, taps at 1000, 1300 and 1600 ms accept the first and third.
            // previous_timestamp is updated only for accepted taps.
            if (current_timestamp - previous_timestamp > 500)
            {
                // On the first question, Prev does nothing apart from refreshing the debounce
                // timestamp.
                if (selectedIndex != 0)
                {
                    questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    segment.ItemSelected = questionNoList[selectedIndex - 1];
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        private void SkipButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();

            if (current_timestamp - previous_timestamp > 500)
            {
                // A question with a chosen option cannot be skipped, so the user has to clear it
                // first.
                if (tappedOptionNo != -1)
                {
                    DisplayAlert(Constants.project_name, Constants.CannotSkipAfterSelection, Constants.okTitle);
                }
                else if (selectedIndex == questionsList.Count - 1)
                {
                    // Skipping the last question saves it and asks whether to finish, instead of
                    // moving on.
                    questionsList[selectedIndex].is_skip = 1;
                    questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_dee1e2"];
                    updateExamDetails();
                    updateDBExamDetails();
                    doneManage(true);
                }
                else if (selectedIndex < questionsList.Count - 1)
                {
                    // Skipping a middle question saves it and moves to the next label. Its colour
                    // entry changes even though no option was recorded.
                    questionsList[selectedIndex].is_skip = 1;
                    questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_dee1e2"];
                    questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                    updateDBExamDetails();
                    segment.ItemSelected = questionNoList[selectedIndex + 1];
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        private void NextButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();

            if (current_timestamp - previous_timestamp > 500)
            {
                // Next moves on only when an option is chosen. Otherwise it shows an alert and
                // stays put.
                if (tappedOptionNo != -1)
                {
                    if (selectedIndex == questionsList.Count - 1)
                    {
                        // On the last question, Next records the answer, resets the selection,
                        // refreshes the counters and asks whether to finish.
                        questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[selectedIndex].is_skip = 0;
                        checkForAnswer(tappedOptionNo);
                        tappedOptionNo = -1;
                        updateExamDetails();
                        updateDBExamDetails();
                        doneManage(true);
                    }
                    else if (selectedIndex < questionsList.Count - 1)
                    {
                        // tappedOptionNo is not reset here. QuestionAnswerDisplay sets it again
                        // from the next question's ans_given when that question is shown.
                        questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[selectedIndex].is_skip = 0;
                        checkForAnswer(tappedOptionNo);
                        updateDBExamDetails();
                        questionColorList[selectedIndex] = (Color)Application.Current.Resources["color_00b54d"];
                        segment.ItemSelected = questionNoList[selectedIndex + 1];
                    }
                }
                else
                {
                    DisplayAlert(Constants.project_name, Constants.SelectOptionToMove, Constants.okTitle);
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        private void DoneButtonTapped(object sender, EventArgs e)
        {
            current_timestamp = Utility.GetTimeStampOfCurentDateMilli();

            if (current_timestamp - previous_timestamp > 500)
            {
                // Done first records a chosen option on the current question, in the same way
                // whether or not it is the last one, and then asks whether to finish.
                if (tappedOptionNo != -1)
                {
                    if (selectedIndex == questionsList.Count - 1)
                    {
                        questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[selectedIndex].is_skip = 0;
                        checkForAnswer(tappedOptionNo);
                        tappedOptionNo = -1;
                        updateExamDetails();
                        updateDBExamDetails();
                        doneManage(true);
                    }
                    else if (selectedIndex < questionsList.Count - 1)
                    {
                        questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        questionsList[selectedIndex].is_skip = 0;
                        checkForAnswer(tappedOptionNo);
                        tappedOptionNo = -1;
                        updateExamDetails();
                        updateDBExamDetails();
                        doneManage(true);
                    }
                }
                else
                {
                    // With no option chosen, Done goes straight to the finish dialog and leaves
                    // the current row unsaved.
                    doneManage(true);
                }
                previous_timestamp = Utility.GetTimeStampOfCurentDateMilli();
            }
        }

        async void doneManage(bool isShowDialog)
        {
            // Set before any await so the countdown handler cannot start a second finish while the
            // dialog is open.
            isFinishCalled = true;
            if (isShowDialog)
            {
                // Everything after this alert waits for the user's answer. Only "yes" stops the
                // timers, saves totals and leaves the page.
                var result = await DisplayAlert(Constants.project_name, Constants.FinishExam, Constants.yesTitle, Constants.noTitle);
                if (result)
                {
                    // Time taken is the duration minus what is left on the overall countdown. For
                    // example, 3600 - 1200 gives 2400.
                    totalTimeTaken = totalTimeDuration - (int)countdown.RemainTime;
                    countdown.StopUpdating();
                    countdownQuestions.StopUpdating();
                    updateDBExamMaster();
                    await Navigation.PushAsync(new PEExamResultPage(ExamId));
                    Utility.RemovePrviousPage();
                }
                else
                {
                    // Declining re-arms the timeout path, so the countdown reaching zero can still
                    // end the exam.
                    isFinishCalled = false;
                }
            }
            else
            {
                // On timeout the whole duration is recorded as time taken, and the alert is shown
                // before the timers are stopped and the totals saved.
                totalTimeTaken = totalTimeDuration;
                await DisplayAlert(Constants.project_name, Constants.TimeOut, Constants.okTitle);

                countdown.StopUpdating();
                countdownQuestions.StopUpdating();
                updateDBExamMaster();
                await Navigation.PushAsync(new PEExamResultPage(ExamId));
                Utility.RemovePrviousPage();
            }
        }

        private void clearOptions()
        {
            // Clears only the on-screen choice and tappedOptionNo. The question's saved ans_given
            // is left as it is.
            tappedOptionNo = -1;
            setNormalCircleNextManage(circle1, circle2, circle3, circle4);
            setNormalLabelNextManage(lblOption1, lblOption2, lblOption3, lblOption4);
        }

        private void Option1_Tapped(object sender, EventArgs e)
        {
            // Tapping option 1 again toggles it off only when the question has no saved answer.
            // Once ans_given is set, every tap reselects option 1.
            if (questionsList[selectedIndex].ans_given == 0 && tappedOptionNo == 1)
            {
                clearOptions();
            }
            else
            {
                tappedOptionNo = 1;
                setSelectedAnsCircleManage(circle1, circle2, circle3, circle4);
                setSelectedAnsLabelManage(lblOption1, lblOption2, lblOption3, lblOption4);
            }
        }
    }
}
