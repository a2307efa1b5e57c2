/*
 * Shows the result summary for a finished exam in one of three ways: from an online exam's
 * question list, from a stored exam record looked up by id, or from a local question list. The
 * list-based constructors store their inputs in fields and call SettingExamDetail, which fills the
 * examDetailGrid1 labels and a single subject row. The id constructor calls GetExamDetail, which
 * fills examDetailGrid and builds one row per subject. Tapping the review element opens
 * PEResultDetailsPage with whichever data the constructor stored.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using System.Linq;
using Velvetec.DBModels;
using Velvetec.Helpers;

namespace Velvetec.Views
{
	public partial class PEExamResultPage : ContentPage
	{
        /// <summary>
        /// Exam id used only by the stored-exam path, for lookup and per-subject marks.
        /// </summary>
        int _examId;
        /// <summary>
        /// Starts as an empty record so the review handler can read ispractice; GetExamDetail
        /// replaces it with the looked-up record.
        /// </summary>
        exam_master examDetail = new exam_master();
        /// <summary>
        /// Subject ids split from the record's comma-separated subject_id; filled by GetExamDetail
        /// and passed on to the details page.
        /// </summary>
        string[] subIdsArr;
        string SubjectName;
        string TotalMarks;
        string ExamTime;
        int TotalTimeTaken;
        bool isFromOnlineExam;
        List<OnlineExamQuestionMasterModel> OnlineExamQuestionList;
        List<ExamQuestionMasterModel> QuestionList;

        /// <summary>
        /// Online-exam path: the summary comes from the given values and the per-question flags in
        /// questionList.
        /// </summary>
        public PEExamResultPage(string subjectName,string totalMarks,string examTime,int totalTimeTaken, List<OnlineExamQuestionMasterModel> questionList)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            TotalTimeTaken = totalTimeTaken;
            SubjectName = subjectName;
            TotalMarks = totalMarks;
            ExamTime = examTime;
            OnlineExamQuestionList = questionList;
            var reviewTapGestureRecgnizer = new TapGestureRecognizer();
            reviewTapGestureRecgnizer.NumberOfTapsRequired = 1;
            // The lambda reads OnlineExamQuestionList and ExamTime when tapped, so it shows the
            // page's current field values.
            reviewTapGestureRecgnizer.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new PEResultDetailsPage(subjectName, ExamTime, true,OnlineExamQuestionList));
            };
            review.GestureRecognizers.Add(reviewTapGestureRecgnizer);
            SettingExamDetail();
          
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Sets a static flag on OEForStudentPage each time this page appears, including when
            // the user returns from the details page.
            OEForStudentPage.IsWebServiceCall = true;
        }
        /// <summary>
        /// Stored-exam path: all values come from App.examResultUtil by exam id.
        /// </summary>
        public PEExamResultPage(int examid)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            _examId = examid;       
            var reviewTapGestureRecgnizer = new TapGestureRecognizer();
            reviewTapGestureRecgnizer.NumberOfTapsRequired = 1;
            reviewTapGestureRecgnizer.Tapped += async (s, e) =>
            {
                // subIdsArr and examDetail are set by GetExamDetail at the end of this
                // constructor, which runs before any tap can reach this handler.
                await Navigation.PushAsync(new PEResultDetailsPage(examid,subIdsArr, examDetail.ispractice));
            };
            review.GestureRecognizers.Add(reviewTapGestureRecgnizer);

            GetExamDetail();
            
        }
        /// <summary>
        /// Local-list path: no subject name, marks or time taken are passed in, so those fields
        /// keep their defaults.
        /// </summary>
        public PEExamResultPage(List<ExamQuestionMasterModel> questionList)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            QuestionList = questionList;
            var reviewTapGestureRecgnizer = new TapGestureRecognizer();
            reviewTapGestureRecgnizer.NumberOfTapsRequired = 1;
            review.GestureRecognizers.Add(reviewTapGestureRecgnizer);
            SettingExamDetail();
        }
        public void SettingExamDetail()
        {
           
            // Counts from the online list when present, else from QuestionList.
            totalQuestion1.Text = (OnlineExamQuestionList != null ? OnlineExamQuestionList.Count : QuestionList.Count).ToString();
            // When OnlineExamQuestionList is null, as on the local-list path, the first Sum throws
            // and the catch leaves the correct and attempted labels unchanged.
            try
            {
                timetaken1.Text = App.examResultUtil.GetHHMMSSFromTimeStamp(TotalTimeTaken.ToString());
                // Sums the is_correct values across questions; with 0/1 values, three correct out
                // of five gives 3.
                correctanswer1.Text = OnlineExamQuestionList.Sum(y => y.is_correct).ToString();
                attempQuestion1.Text = OnlineExamQuestionList.Sum(y => y.is_attampted).ToString();
            }
            catch (Exception)
            {
                
            }
            examDetailGrid1.IsVisible = true;
            // One 40-unit row holding the subject name on the left and the marks on the right.
            var subjectWithMarks = new Grid();
            subjectWithMarks.HorizontalOptions = LayoutOptions.FillAndExpand;
            subjectWithMarks.VerticalOptions = LayoutOptions.Start;
            subjectWithMarks.ColumnSpacing = 0;
            subjectWithMarks.RowSpacing = 1;
            subjectWithMarks.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            subjectWithMarks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
        
            var subMarks = new StackLayout();
            subMarks.Spacing = 0;
  
            subMarks.Orientation = StackOrientation.Horizontal;
            var subMarks1 = new Label
            {
                Text = SubjectName,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
            };
            subMarks1.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");
            subMarks.Children.Add(subMarks1);
            var marks = new Label
            {
                Text = TotalMarks+" Marks",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = (Color)Application.Current.Resources["theme_primary"]
            };
            marks.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");
            subMarks.Children.Add(marks);
            subjectWithMarks.Children.Add(subMarks, 0, 0);
            frame.Content = subjectWithMarks;
        }
        public void GetExamDetail()
        {
            
            examDetailGrid.IsVisible = true;
            List<exam_master> examDetailList = App.examResultUtil.GetExamDetail(_examId);
            // Takes the first record; an empty result list throws here.
            examDetail = examDetailList[0];
            totalQuestion.Text = examDetail.total_questions.ToString();
            timetaken.Text = App.examResultUtil.GetHHMMSSFromTimeStamp(examDetail.total_time_taken.ToString());
            correctanswer.Text = examDetail.total_correct_question.ToString();
            attempQuestion.Text = examDetail.attempted_questions.ToString();
            // Practice exams show the help-taken count in this slot; other exams reuse it for the
            // skip count.
            if (examDetail.ispractice == 1)
            {
                lblhelpTaken.Text = "Help Taken";
                helptaken.Text = examDetail.help_taken_count.ToString();
            }
            else
            {
                lblhelpTaken.Text = "Total Skip";
                helptaken.Text = examDetail.total_skip_count.ToString();
            }
            var subIds = examDetail.subject_id;
            // For example, subject_id "3,7" gives two entries and so two rows below.
            subIdsArr = subIds.Split(',');
            var subjectWithMarks = new Grid();
            subjectWithMarks.HorizontalOptions = LayoutOptions.FillAndExpand;
            subjectWithMarks.VerticalOptions = LayoutOptions.Start;
            subjectWithMarks.ColumnSpacing = 0;
            subjectWithMarks.RowSpacing = 1;
            subjectWithMarks.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Each id adds a 40-unit row at index i; Int32.Parse throws on any entry that is not a
            // plain integer, including an empty piece from a trailing comma.
            for (int i = 0; i < subIdsArr.Length; i++)
            {
                subjectWithMarks.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                var subMarks = new StackLayout();
                subMarks.Spacing = 0;
                subMarks.Orientation = StackOrientation.Horizontal;
                var subMarks1=new Label
                {
                    Text = App.examResultUtil.FetchSubjectName(Int32.Parse(subIdsArr[i])),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment=TextAlignment.Start,
                };
                subMarks1.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");
                subMarks.Children.Add(subMarks1);
                var marks = new Label
                {
                    Text = App.examResultUtil.GetSubjectMarks(_examId, Int32.Parse(subIdsArr[i]))+" Marks",
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = (Color)Application.Current.Resources["theme_primary"]
                };
                marks.SetDynamicResource(VisualElement.StyleProperty, "montserrat_regular_13_14");
                subMarks.Children.Add(marks);
                subjectWithMarks.Children.Add(subMarks, 0, i);
                // Reassigns the same grid on every pass; the frame ends up showing all rows after
                // the loop.
                frame.Content = subjectWithMarks;
            }
            
        }
    }
}
