/*
 * Runs one practice exam on a single page: it loads the exam's questions for an exam id and level,
 * shows the current question and its four options as HTML in web views, and runs an overall
 * countdown plus a per-question timer. The user taps an option, locks it (which scores and saves
 * that question), may take one fifty-fifty help per question, and moves on with Next. Finishing,
 * either confirmed by the user or forced when the overall countdown reaches zero, writes the exam
 * totals and opens the result page. The handlers share selectedIndex, isLocked, isHelpTaken,
 * tappedOptionNo and isFinishCalled. The constructor must call setExamDetails before the timers
 * start, because it loads examMasterObj, which the duration and the final save read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvetec.Helpers;
using Velvetec.DBModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEExamPracticePage : ContentPage
    {
        public PEExamPracticePage(int examId, string _levelid)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            ExamId = examId;
            levelId = _levelid;
            // levelId arrives as a string and is parsed here, so a non-numeric level throws in the
            // constructor.
            questionsList = App.ExamDAUtil.GetExamQuesDetail(ExamId, int.Parse(levelId));
            for(int i=0;i< questionsList.Count;i++)
            {
                // Question numbers are 1-based strings, for example "1", "2", "3" for three
                // questions; SegmentValueChanged turns them back into 0-based indexes.
                questionNoList.Add((i+1).ToString());
            }

            // One false per question, so every tab starts disabled and NextButtonTapped moves the
            // selection in code.
            segment.IsTabEnabled = questionNoList.ConvertAll(q => false);
            segment.Children = questionNoList;
            // Every HTML page built by generateHTMLString puts this link in its head.
            linkCss = "<link rel='stylesheet' href='mycss.css' type='text/css'>";
            if (questionsList != null && questionsList.Count > 0)
            {
                selectedIndex = 0;
                QuestionAnswerDisplay();
                setExamDetails();
                if (examMasterObj != null && examMasterObj.Count > 0)
                {
                    string timeDuration = examMasterObj[0].time_duration;
                    // A null or empty duration counts as 0, so int.Parse gets a number instead of
                    // throwing on an empty string.
                    if (timeDuration == null || timeDuration.Equals(""))
                    {
                        timeDuration = "0";
                    }
                    totalTimeDuration = int.Parse(timeDuration);
                    startTimer();
                    startQuestionTimer();
                }
            }
        }

        /// <summary>
        /// Tab labels for the segment, kept in step with questionsList by index.
        /// </summary>
        private List<string> questionNoList = new List<string>();

        #region ClassLevelVariables
        List<ExamQuestionMasterModel> questionsList;
        string linkCss;
        int selectedIndex, ExamId;
        /// <summary>
        /// These counts appear in the labels and are written to the exam master when the exam
        /// finishes.
        /// </summary>
        int attemptedQuestionsCount, helpTakenCount, totalTimeDuration;
        bool isLocked;
        bool isHelpTaken;
        String levelId = "0";
        List<exam_master> examMasterObj;
        /// <summary>
        /// Holds the 1-based option the user tapped; -1 means no option is chosen, and locking is
        /// then refused.
        /// </summary>
        int tappedOptionNo = -1;
        Countdown countdown;
        Countdown countdownQuestions;
        /// <summary>
        /// Set once finishing starts; it blocks option taps, locking and help, and stops the
        /// countdown from finishing a second time.
        /// </summary>
        bool isFinishCalled;
        int totalTimeTaken;
        #endregion

        void startTimer()
        {
            countdown = new Countdown();
            countdown.PropertyChanged += (sender, e) =>
            {
                // The flag makes the time-out path run only once, even if the countdown raises
                // PropertyChanged again at zero.
                if (((Countdown)sender).RemainTime == 0 && !isFinishCalled)
                {
                    isFinishCalled = true;
                    // doneManage shows alerts and navigates, so it is marshalled onto the main
                    // thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        doneManage(false);
                        return;
                    });
                }
            };
            // The overall countdown starts from the full duration minus the time already recorded
            // on the questions; for example, 3600 with stored times of 120 and 80 starts at 3400.
            countdown.StartUpdating(totalTimeDuration - questionsList.Sum(t => t.time_taken), false);
            lblTotalTimeLeft.SetBinding(Label.TextProperty, new Binding("RemainTime", BindingMode.Default, new CountdownConverter()));
            lblTotalTimeLeft.BindingContext = countdown;
        }

        void startQuestionTimer()
        {
            countdownQuestions = new Countdown();
            // A fresh question timer is built for each question and seeded with that question's
            // stored time_taken; LockButtonTapped stops the previous one before Next calls this
            // again.
            countdownQuestions.StartUpdating(totalTimeDuration,true, questionsList[selectedIndex].time_taken);
            lblQuestionTime.SetBinding(Label.TextProperty, new Binding("RemainTime", BindingMode.Default, new CountdownConverter()));
            lblQuestionTime.BindingContext = countdownQuestions;
        }

        void stopQuestionTimer()
        {
            if(countdownQuestions != null)
            {
                countdownQuestions.StopUpdating();
            }
        }

        void setExamDetails()
        {
            // Reads index 0 because this runs only from the constructor, when selectedIndex is 0.
            lblQuestionID.Text = "" + questionsList[0]._id;
            lblTotalQuestionCount.Text = "" + questionsList.Count;
            lblTotalAttemptedQues.Text = "0";
            lblHelpTaken.Text = "0";
            lblTotalTime.Text = "00 : 00 : 00";
            lblQuestionMark.Text = "" + questionsList[0].marks;
            examMasterObj = App.ExamDAUtil.GetSubjectIdsFromExamId(ExamId);
            if (examMasterObj.Count > 0)
            {
                // The same formatted text fills the total-time and time-left labels; startTimer
                // later binds the time-left label to the live countdown.
                string timeDuration = Utility.setHourMinDisplay(int.Parse(string.IsNullOrEmpty(examMasterObj[0].time_duration) ? "0" : examMasterObj[0].time_duration));
                lblTotalTime.Text = timeDuration;
                lblTotalTimeLeft.Text = timeDuration;
                lblTotalMarks.Text = "" + examMasterObj[0].marks;
                string textConcat = "";
                // subject_id is a comma-separated list of ids; each name is looked up and the
                // names are joined with newlines, so "3,7" gives the name for 3, a newline, then
                // the name for 7.
                string[] subjectIds = examMasterObj[0].subject_id.Split(',');
                for (int i = 0; i < subjectIds.Length; i++)
                {
                    if (i == 0)
                    {
                        textConcat = App.ExamDAUtil.FetchSubjectName(int.Parse(subjectIds[i]));
                    }
                    else
                    {
                        textConcat = textConcat + "\n" + App.ExamDAUtil.FetchSubjectName(int.Parse(subjectIds[i]));
                    }
                }
                lblSubjectNames.Text = textConcat;
            }
        }

        void updateExamDetails()
        {
            lblQuestionID.Text = "" + questionsList[selectedIndex]._id;
            lblTotalAttemptedQues.Text = "" + attemptedQuestionsCount;
            lblHelpTaken.Text = "" + helpTakenCount;
            lblQuestionMark.Text = "" + questionsList[selectedIndex].marks;
        }

        void updateDBExamMaster()
        {
            // The fields that describe the exam are copied from the loaded row, and the result
            // fields are totalled from the in-memory questions. The skip total is forced to 0 when
            // ispractice is 1.
            exam_master model = new exam_master
            {
                exam_id = examMasterObj[0].exam_id,
                bp_id = examMasterObj[0].bp_id,
                user_id = examMasterObj[0].user_id,
                subject_id = examMasterObj[0].subject_id,
                time_duration = examMasterObj[0].time_duration,
                ispractice = examMasterObj[0].ispractice,
                marks = examMasterObj[0].marks,
                exam_date = examMasterObj[0].exam_date,
                attempted_questions = attemptedQuestionsCount,
                help_taken_count = helpTakenCount,
                total_questions = questionsList.Count,
                total_time_taken = totalTimeTaken,
                total_marks_got = questionsList.Sum(t => t.getmarks),
                total_correct_question = questionsList.Sum(t => t.is_correct),
                total_skip_count = examMasterObj[0].ispractice==1?0:questionsList.Sum(t => t.is_skip),
            };
            App.ExamDAUtil.UpdateExamDetail(model);
        }

        void updateDBExamDetails()
        {
            // Copies the current question as it stands after locking, so the answer, score and
            // time_taken set in LockButtonTapped are what get saved.
            exam_questions_master model = new exam_questions_master
            {
                _id = questionsList[selectedIndex]._id,
                exam_id = questionsList[selectedIndex].exam_id,
                question_id = questionsList[selectedIndex].question_id,
                help_taken= questionsList[selectedIndex].help_taken,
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
            App.ExamDAUtil.UpdateExamQuestionDetail(model);
        }

        void QuestionAnswerDisplay()
        {
            // Each of the five views is shrunk to 20 and given a new HTML source for the question
            // or option at selectedIndex.
            QuestionWebView.HeightRequest = 20;
            HtmlWebViewSource source = new HtmlWebViewSource();
            source.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            source.Html = generateHTMLString(questionsList[selectedIndex].question);
            QuestionWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDesc");
            QuestionWebView.Source = source;
            QuestionWebView.BindingContextChanged += (sender, args) =>
            {
                // WORKAROUND
                source.BindingContext = source.BindingContext;
            };

            OptionAWebView.HeightRequest = 20;
            HtmlWebViewSource sourceGridA = new HtmlWebViewSource();
            sourceGridA.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            sourceGridA.Html = generateHTMLString(questionsList[selectedIndex].option1);
            OptionAWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescA");
            OptionAWebView.Source = sourceGridA;
            OptionAWebView.BindingContextChanged += (sender, args) =>
            {
                // WORKAROUND
                sourceGridA.BindingContext = sourceGridA.BindingContext;
            };

            OptionBWebView.HeightRequest = 20;
            HtmlWebViewSource sourceGridB = new HtmlWebViewSource();
            sourceGridB.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            sourceGridB.Html = generateHTMLString(questionsList[selectedIndex].option2);
            OptionBWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescB");
            OptionBWebView.Source = sourceGridB;
            OptionBWebView.BindingContextChanged += (sender, args) =>
            {
                // WORKAROUND
                sourceGridB.BindingContext = sourceGridB.BindingContext;
            };

            OptionCWebView.HeightRequest = 20;
            HtmlWebViewSource sourceGridC = new HtmlWebViewSource();
            sourceGridC.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            sourceGridC.Html = generateHTMLString(questionsList[selectedIndex].option3);
            OptionCWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescC");
            OptionCWebView.Source = sourceGridC;
            OptionCWebView.BindingContextChanged += (sender, args) =>
            {
                // WORKAROUND
                sourceGridC.BindingContext = sourceGridC.BindingContext;
            };

            OptionDWebView.HeightRequest = 20;
            HtmlWebViewSource sourceGridD = new HtmlWebViewSource();
            sourceGridD.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            sourceGridD.Html = generateHTMLString(questionsList[selectedIndex].option4);
            OptionDWebView.SetBinding(HtmlWebViewSource.HtmlProperty, "HTMLDescD");
            OptionDWebView.Source = sourceGridD;
            OptionDWebView.BindingContextChanged += (sender, args) =>
            {
                // WORKAROUND
                sourceGridD.BindingContext = sourceGridD.BindingContext;
            };
        }

        void SegmentValueChanged(System.Object sender, System.EventArgs e)
        {
            try
            {
                // ItemSelected holds the 1-based number string, so "3" selects index 2; parse
                // failures are ignored and leave the current question shown.
                selectedIndex = int.Parse(segment.ItemSelected) - 1;
                QuestionAnswerDisplay();
            }
            catch (Exception)
            {

            }
        }


        String generateHTMLString(string dbString)
        {
            // Concatenation turns a null dbString into an empty body rather than throwing.
            return "<html><head>" + linkCss + "</head><body>" + dbString + "</body></html>";
        }

        void FiftyFiftyButtonTapped(System.Object sender, System.EventArgs e)
        {
            // Help is allowed once per question, because Next clears isHelpTaken; it is blocked
            // after locking or once finishing has started.
            if (!isFinishCalled && !isHelpTaken && !isLocked)
            {
                isHelpTaken = true;
                helpTakenCount++;
                questionsList[selectedIndex].help_taken = 1;
                // answer is read as the 1-based number of the correct option, the same numbering
                // as gridOption1 to gridOption4.
                int rightAnsIndex = int.Parse(questionsList[selectedIndex].answer);
                getRandomOptionsRemovedfor5050(rightAnsIndex);
                updateExamDetails();
            }
        }

        private void getRandomOptionsRemovedfor5050(int rightAnsIndex)
        {
            // Hides two different wrong options. oldnumber remembers only the last pick, which is
            // enough to keep the two picks apart because there are just two.
            int oldnumber = -1;
            Random rnd = new Random();
            int i = 0;
            while (i < 2)
            {
                // Next(1, 5) returns 1 to 4. For example, with 3 correct, the picks 1, 1 and 4
                // hide option 1, reject the repeated 1, then hide option 4.
                int randomOption = rnd.Next(1, 5);
                if (randomOption != rightAnsIndex && oldnumber != randomOption)
                {
                    oldnumber = randomOption;
                    // If the user had chosen an option that is now hidden, the choice is cleared,
                    // so locking asks for a new one.
                    if (tappedOptionNo == oldnumber)
                    {
                        tappedOptionNo = -1;
                    }
                    if (oldnumber == 1)
                    {
                        gridOption1.Opacity = 0.0;
                        gridOption1.IsEnabled = false;
                    }
                    else if (oldnumber == 2)
                    {
                        gridOption2.Opacity = 0.0;
                        gridOption2.IsEnabled = false;
                    }
                    else if (oldnumber == 3)
                    {
                        gridOption3.Opacity = 0.0;
                        gridOption3.IsEnabled = false;
                    }
                    else if (oldnumber == 4)
                    {
                        gridOption4.Opacity = 0.0;
                        gridOption4.IsEnabled = false;
                    }
                    i++;
                }
            }
        }

        void LockButtonTapped(System.Object sender, System.EventArgs e)
        {
            if (!isFinishCalled)
            {
                // Locking needs a chosen option and happens once per question; later taps on Lock
                // do nothing until Next clears isLocked.
                if (tappedOptionNo != -1)
                {
                    if (!isLocked)
                    {
                        attemptedQuestionsCount++;
                        isLocked = !isLocked;
                        checkForAnswer(tappedOptionNo);
                        // The question timer's RemainTime is stored as time_taken before the row
                        // is saved; the same value seeds the timer if this question's timer starts
                        // again.
                        questionsList[selectedIndex].time_taken = (int)countdownQuestions.RemainTime;
                        updateExamDetails();
                        updateDBExamDetails();
                        stopQuestionTimer();
                        // After the timer stops, the label shows the recorded time instead of a
                        // live binding.
                        lblQuestionTime.Text = Utility.setHourMinDisplay(questionsList[selectedIndex].time_taken);
                    }
                }
                else
                {
                    DisplayAlert(Constants.project_name, Constants.SelectAnswerToLockQuestion, Constants.okTitle);
                }
            }
        }

        void NextButtonTapped(System.Object sender, System.EventArgs e)
        {
            // Once finishing has started, Next only goes to the finish confirmation.
            if (isFinishCalled)
            {
                doneManage(true);
            }
            else
            {
                if (isLocked)
                {
                    // Next on the last locked question asks to finish instead of moving.
                    if (selectedIndex == questionsList.Count - 1)
                    {
                        doneManage(true);
                    }
                    else
                    {
                        if (selectedIndex < questionsList.Count - 1)
                        {
                            segment.ItemSelected = questionNoList[selectedIndex + 1];
                            lblQuestionNumber.Text = segment.ItemSelected;
                            updateExamDetails();
                            startQuestionTimer();
                        }
                        // Resetting the selection, lock, help flag and tapped option prepares the
                        // newly selected question for input.
                        setNormalCircleNextManage(circle1, circle2, circle3, circle4);
                        setNormalLabelNextManage(lblOption1, lblOption2, lblOption3, lblOption4);
                        isLocked = false;
                        isHelpTaken = false;
                        tappedOptionNo = -1;
                    }
                }
                else
                {
                    DisplayAlert(Constants.project_name, Constants.LockQuestionToMove, Constants.okTitle);
                }
            }
        }

        void DoneButtonTapped(System.Object sender, System.EventArgs e)
        {
            doneManage(true);
        }

        async void doneManage(bool isShowDialog)
        {
            // The flag is raised before the dialog, so taps on options, Lock and help are ignored
            // while the dialog is open.
            isFinishCalled = true;
            if (isShowDialog)
            {
                var answer = await DisplayAlert(Constants.project_name, Constants.FinishExam, Constants.yesTitle, Constants.noTitle);
                if (answer)
                {
                    // Time taken is the duration minus the time left; for example, 3600 with 1000
                    // left gives 2600.
                    totalTimeTaken = totalTimeDuration - (int)countdown.RemainTime;
                    countdown.StopUpdating();
                    countdownQuestions.StopUpdating();
                    updateDBExamMaster();
                    await Navigation.PushAsync(new PEExamResultPage(ExamId));
                    Utility.RemovePrviousPage();
                }
                else
                {
                    // Declining lets the exam continue; the timers were not stopped, so they keep
                    // running.
                    isFinishCalled = false;
                }
            }
            else
            {
                // On time-out the whole duration counts as time taken, and the alert is awaited
                // before saving and navigating.
                totalTimeTaken = totalTimeDuration;
                await DisplayAlert(Constants.project_name, Constants.TimeOut, Constants.okTitle);
                countdown.StopUpdating();
                countdownQuestions.StopUpdating();
                updateDBExamMaster();
                await Navigation.PushAsync(new PEExamResultPage(ExamId));
                Utility.RemovePrviousPage();
            }
        }

        /// <summary>
        /// Each option handler records its 1-based number and passes its own circle and label first
        /// to the selection helpers, with the other three after it.
        /// </summary>
        void Option1_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!isLocked && !isFinishCalled)
            {
                tappedOptionNo = 1;
                setSelectedAnsCircleManage(circle1, circle2, circle3, circle4);
                setSelectedAnsLabelManage(lblOption1, lblOption2, lblOption3, lblOption4);
            }
        }

        void Option2_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!isLocked && !isFinishCalled)
            {
                tappedOptionNo = 2;
                setSelectedAnsCircleManage(circle2, circle1, circle3, circle4);
                setSelectedAnsLabelManage(lblOption2, lblOption1, lblOption3, lblOption4);
            }
        }

        void Option3_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!isLocked && !isFinishCalled)
            {
                tappedOptionNo = 3;
                setSelectedAnsCircleManage(circle3, circle1, circle2, circle4);
                setSelectedAnsLabelManage(lblOption3, lblOption1, lblOption2, lblOption4);
            }
        }

        void Option4_Tapped(System.Object sender, System.EventArgs e)
        {
            if (!isLocked && !isFinishCalled)
            {
                tappedOptionNo = 4;
                setSelectedAnsCircleManage(circle4, circle1, circle2, circle3);
                setSelectedAnsLabelManage(lblOption4, lblOption1, lblOption2, lblOption3);
            }
        }
    }
}
