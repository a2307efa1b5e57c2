/*
 * A Xamarin.Forms page that reports exam performance in three tabs: a line chart of exam scores
 * over a date range, a column chart of per-subject percentages, and a chapter list for one chosen
 * subject. The constructor sets a default fifteen-day window, turns it into timestamps and loads
 * the subject popup and the first subject's chapters. The line chart is built from the last ten
 * exams at once when the window holds no exams, and otherwise on first appearance. Picker handlers
 * recompute the timestamps and rebuild the line chart, and the subject popup reports its choice
 * back through MessagingCenter while the page is subscribed.
 */
using System;
using System.Collections.Generic;
using Velvetec.CustomControls;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEPerformanceReportPage : ContentPage
    {
        /// <summary>
        /// Guards the one-time range chart in OnAppearing and also makes
        /// pickerFromDate_DateSelected do nothing. Setting pickerFromDate.Date in the constructor
        /// can raise DateSelected, and this keeps that from running a query before setup ends.
        /// </summary>
        bool IsFirstTime = true;

        List<string> tabNames;

        /// <summary>
        /// Only CurrentSelectedToDateTime is read back, as the "MM/dd/yyyy HH:mm:ss" string parsed
        /// into ToDateTimestamp.
        /// </summary>
        string CurrentSelectedFromDateTime;
        string CurrentSelectedToDateTime;

        /// <summary>
        /// Range bounds from Utility.GetTimeStampOfDate, passed as strings to FetchExamsResultList.
        /// </summary>
        long FromDateTimestamp, ToDateTimestamp;

        List<exam_master> listExams;
        List<SubjectReportModel> listSubjects;
        List<SubjectReportModel> popUpItemsList;
        System.Collections.ObjectModel.ObservableCollection<SelectionFromListModel> popUpList;
        List<ChapterReportModel> listChapters;

        /// <summary>
        /// Message key used when opening the popup, subscribing and unsubscribing; all three must
        /// use the same value or the subject choice is never received.
        /// </summary>
        string MesFromPerformancePage = "FromPerformancePage";
        /// <summary>
        /// Subject whose chapters are listed; set from the first popup item and from each popup
        /// message, and passed on to PEPRTopicListPage.
        /// </summary>
        string sub_id;

        public PEPerformanceReportPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            // All three containers start hidden; only segmentBar_ValueChanged makes one visible.
            barChartContainer.IsVisible = false;
            lineChartContainer.IsVisible = false;
            chapterListviewContainer.IsVisible = false;

            tabNames = new List<string>();
            listExams = new List<exam_master>();
            listSubjects = new List<SubjectReportModel>();
            popUpItemsList = new List<SubjectReportModel>();
            popUpList = new System.Collections.ObjectModel.ObservableCollection<SelectionFromListModel>();
            listChapters = new List<ChapterReportModel>();

            tabNames.Add("Exam");
            tabNames.Add("Subject");
            tabNames.Add("Chapter");

            segmentBar.Children = tabNames;

            pickerFromDate.MaximumDate = DateTime.Now;
            pickerFromDate.Date = DateTime.Now.AddDays(-15);

            // The To picker's minimum follows the From date, so the range cannot be inverted.
            pickerToDate.MinimumDate = pickerFromDate.Date;
            pickerToDate.MaximumDate = DateTime.Now;

            CurrentSelectedFromDateTime = string.Format("{0:MM/dd/yyyy}", pickerFromDate.Date);
            CurrentSelectedToDateTime = string.Format("{0:MM/dd/yyyy}", DateTime.Now);

            lblFromDate.Text = CurrentSelectedFromDateTime;
            lblToDate.Text = CurrentSelectedToDateTime;

            FromDateTimestamp = Utility.GetTimeStampOfDate(pickerFromDate.Date);

            var currentSelectedDate = string.Format("{0:MM/dd/yyyy}", pickerToDate.Date);
            var currentSelectedTime = string.Format("{0:HH:mm:ss}", DateTime.Now);
            CurrentSelectedToDateTime = currentSelectedDate + " " + currentSelectedTime;

            // The end of the range is the picked day plus the current clock time, so exams taken
            // earlier today still fall inside the range. The string is built and parsed with the
            // same 24-hour "HH:mm:ss" pattern, so no AM/PM designator is needed; a null provider
            // means the current culture is used for both.
            var selectedDate = DateTime.ParseExact(CurrentSelectedToDateTime, "MM/dd/yyyy HH:mm:ss", null);
            ToDateTimestamp = Utility.GetTimeStampOfDate(selectedDate);

            // This query only decides which chart to build first. When it is empty, the last ten
            // exams are charted at once and IsFirstTime is cleared, so OnAppearing does not
            // replace them with an empty range chart.
            listExams = App.ExamDAUtil.FetchExamsResultList(FromDateTimestamp.ToString(), ToDateTimestamp.ToString());

            if (listExams.Count <= 0)
            {
                SetUpLineChart(true);
                IsFirstTime = false;
            }

            // Runs during construction so the subject label and chapter list are ready before the
            // Chapter tab is shown.
            SetUpPopupItems();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Only the first appearance builds the range chart; later appearances keep whatever
            // chart the pickers last produced.
            if (IsFirstTime == true)
            {
                IsFirstTime = false;
                SetUpLineChart(false);
            }

            // Subscribed on each appearance and removed in OnDisappearing, so each appearance
            // holds one subscription.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesFromPerformancePage, (sender, arg) =>
            {
                sub_id = arg.Id;
                lblSubjectName.Text = arg.Text;
                SetUpChapterList(arg.Id);
            });
        }
        /// <summary>
        /// Any tab text other than "Subject" or "Exam" falls through to the chapter list.
        /// </summary>
        async void segmentBar_ValueChanged(System.Object sender, System.EventArgs e)
        {
            var value = segmentBar.ItemSelected;
            if (value.Equals("Subject", StringComparison.OrdinalIgnoreCase))
            {
                barChartContainer.IsVisible = true;
                lineChartContainer.IsVisible = false;
                chapterListviewContainer.IsVisible = false;

                // The bar chart is built only after its container is visible and a 200 ms pause
                // has passed. It is rebuilt from the database on every switch to this tab.
                await System.Threading.Tasks.Task.Delay(200);
                SetUpBarChart();
            }
            else if (value.Equals("Exam", StringComparison.OrdinalIgnoreCase))
            {
                barChartContainer.IsVisible = false;
                lineChartContainer.IsVisible = true;
                chapterListviewContainer.IsVisible = false;
            }
            else
            {
                barChartContainer.IsVisible = false;
                lineChartContainer.IsVisible = false;
                chapterListviewContainer.IsVisible = true;
            }
        }

        /// <summary>
        /// With IsFromConstructor true the last ten exams are charted, ignoring the date range;
        /// otherwise the exams between FromDateTimestamp and ToDateTimestamp are charted.
        /// </summary>
        void SetUpLineChart(bool IsFromConstructor)
        {
            if(!IsFromConstructor)
            {
                listExams.Clear();

                listExams = App.ExamDAUtil.FetchExamsResultList(FromDateTimestamp.ToString(), ToDateTimestamp.ToString());
            }
            else
            {
                listExams.Clear();

                listExams = App.ExamDAUtil.FetchLast10ExamList();
            }

            var myModel = new PlotModel
            {
                PlotAreaBorderColor = OxyColors.Transparent
            };

            var lineSeries1 = new LineSeries
            {
                StrokeThickness = 1,
                LineStyle = LineStyle.Solid,
                Color = OxyColor.FromRgb(88, 217, 176),
                MarkerType = MarkerType.Circle,
                MarkerStrokeThickness = 3,
                MarkerFill = OxyColor.FromRgb(88, 217, 176)
            };

            // Each point has x = list index and y = score as a fraction. Example: total_marks_got
            // 45 of marks 60 gives 75, then 0.75, which the "0%" axis shows as 75%. A marks value
            // of zero makes the double division give Infinity or NaN rather than throw.
            for (int i = 0; i < listExams.Count; i++)
            {
                var yValue = Convert.ToDouble(listExams[i].total_marks_got);
                var marks = Convert.ToDouble(listExams[i].marks);
                var percentage = (yValue * 100) / marks;

                lineSeries1.Points.Add(new DataPoint(i, percentage / 100.0));
            }

            // Fixed 0–1 range labelled as percentages, with pan and zoom off so the scale stays
            // put.
            var valYaxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(83, 83, 83),
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColor.FromRgb(83, 83, 83),
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.None,
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                TextColor = OxyColor.FromRgb(83, 83, 83),
                FontSize = 8,
                Maximum = 1.0,
                Minimum = 0.0,
                IntervalLength = 20,
                StringFormat = "0%"
            };

            myModel.Axes.Add(valYaxis);

            var xaxis1 = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(83, 83, 83),
                MajorGridlineColor = OxyColors.White,
                MinorGridlineStyle = LineStyle.Solid,
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = true,
                IsZoomEnabled = true,
                IsAxisVisible = true,
                TicklineColor = OxyColors.Transparent,
                TextColor = OxyColor.FromRgb(83, 83, 83),
                FontSize = 8
            };

            // Labels are added in the same order as the points, so label i ("E" plus exam_id) sits
            // under point i.
            for (var i = 0; i < listExams.Count; i++)
            {
                xaxis1.Labels.Add("E" + listExams[i].exam_id);
            }

            myModel.Axes.Add(xaxis1);

            myModel.Series.Add(lineSeries1);
            examLineChart.Model = myModel;
        }
        /// <summary>
        /// One column per subject from GetSubjectReportList. Unlike the line chart, it ignores the
        /// date pickers.
        /// </summary>
        void SetUpBarChart()
        {
            listSubjects.Clear();
            listSubjects = App.ExamReportDAUtil.GetSubjectReportList();

            var myModel = new PlotModel
            {
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.BottomCenter,
                LegendOrientation = LegendOrientation.Horizontal,
                PlotAreaBorderColor = OxyColors.Transparent,
                LegendBorderThickness = 0,
                IsLegendVisible = false
            };

            var series = new ColumnSeries
            {
                StrokeColor = OxyColors.Transparent,
                StrokeThickness = 1,
                LabelPlacement = LabelPlacement.Outside,
                TextColor = OxyColors.Black,
                LabelFormatString = "{0:.00 %}",
                FontSize = 10
            };

            var categoryAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(83, 83, 83),
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = true,
                IsZoomEnabled = true,
                TextColor = OxyColor.FromRgb(83, 83, 83),
                FontSize = 8
            };

            series.Items.Clear();

            for (var i = 0; i < listSubjects.Count; i++)
            {
                // Example: a percentage of 66.666 rounds to 66.67 and is stored as 0.6667. The
                // "{0:.00 %}" label multiplies by 100 again and shows 66.67 %.
                double per = Math.Round(listSubjects[i].percentage, 2);
                series.Items.Add(new ColumnItem { Value = per / 100.0, Color = OxyColor.FromRgb(88, 217, 176) });
                categoryAxis.Labels.Add(listSubjects[i].pkg_name);
            }

            // Fixed 0–1 value axis matching the fractional column values; AbsoluteMinimum keeps it
            // from showing below zero.
            var axisPass = new LinearAxis
            {
                Position = AxisPosition.Left,
                AxisDistance = 0,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(83, 83, 83),
                AxislineThickness = 1,
                MinimumPadding = 0,
                MaximumPadding = 0.06,
                AbsoluteMinimum = 0,
                FontSize = 10,
                IsAxisVisible = true,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.None,
                Maximum = 1,
                Minimum = 0,
                IntervalLength = 20,
                StringFormat = "0%"
            };

            myModel.Series.Add(series);
            myModel.Axes.Add(categoryAxis);
            myModel.Axes.Add(axisPass);
            subjectVerticalBarChart.Model = myModel;
        }
        /// <summary>
        /// Builds the popup's selection list from the subject report, marks the first subject
        /// selected and makes it the current sub_id. Items are appended to popUpList, which the
        /// popup page receives directly.
        /// </summary>
        void SetUpPopupItems()
        {
            popUpItemsList.Clear();
            popUpItemsList = App.ExamReportDAUtil.GetSubjectReportList();

            for (int i = 0; i < popUpItemsList.Count; i++)
            {
                var filterModel = new SelectionFromListModel();
                filterModel.Id = popUpItemsList[i].pkg_id;

                if (i == 0)
                {
                    sub_id = popUpItemsList[i].pkg_id;
                    filterModel.IsSelected = true;
                }
                else
                {
                    filterModel.IsSelected = false;
                }

                filterModel.Text = popUpItemsList[i].pkg_name;
                popUpList.Add(filterModel);
            }

            // With no subjects, the filter row and list are hidden and only the no-records view
            // shows.
            if (popUpList.Count != 0)
            {
                lblSubjectName.Text = popUpList[0].Text;
                SetUpChapterList(popUpList[0].Id);
            }
            else
            {
                SubjectsFilterContainer.IsVisible = false;
                chaptersListview.IsVisible = false;
                noRecordsContainerInListview.IsVisible = true;
            }
        }
        /// <summary>
        /// The parameter hides the field of the same name, so this method does not change the field
        /// sub_id.
        /// </summary>
        void SetUpChapterList(string sub_id)
        {
            listChapters.Clear();
            listChapters = App.ChapterReportDAUtil.GetChapterList(sub_id);

            foreach (var item in listChapters)
            {
                // Order matters: the display string is built from the raw percentage before it is
                // scaled to a fraction. Example: 42.456 gives "42.46%" and percentage 0.42456;
                // swapping the lines would show "0.42%".
                item.percentage_string = Math.Round(item.percentage, 2).ToString() + "%";
                item.percentage = item.percentage / 100.0;
            }

            chaptersListview.ItemsSource = listChapters;

            // The subject filter stays visible when a subject has no chapters, so the user can
            // pick another one.
            if (listChapters.Count == 0)
            {
                SubjectsFilterContainer.IsVisible = true;
                chaptersListview.IsVisible = false;
                noRecordsContainerInListview.IsVisible = true;
            }
            else
            {
                SubjectsFilterContainer.IsVisible = true;
                chaptersListview.IsVisible = true;
                noRecordsContainerInListview.IsVisible = false;
            }
        }

        void chaptersListview_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing the selection keeps the row from staying highlighted; navigation is handled
            // in chaptersListview_ItemTapped.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }
        void pickerFromDate_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            if (!IsFirstTime)
            {
                CurrentSelectedFromDateTime = pickerFromDate.Date.ToString();
                // In every branch the To picker's minimum becomes the From date; only a From date
                // later than the old minimum also sets the maximum to one month after it.
                var compareFirst = DateTime.Compare(pickerFromDate.Date, pickerToDate.MinimumDate);
                if (compareFirst < 0)
                {
                    pickerToDate.MinimumDate = pickerFromDate.Date;
                }
                else if (compareFirst == 0)
                {
                    pickerToDate.MinimumDate = pickerFromDate.Date;
                }
                else
                {
                    pickerToDate.MaximumDate = pickerFromDate.Date.AddMonths(1);
                    pickerToDate.MinimumDate = pickerFromDate.Date;
                }

                // The To picker's maximum becomes one month after the From date, or now if that
                // would be in the future. Example: a From date 40 days back caps To at about 10
                // days back; a From date 10 days back caps it at now.
                var compareSecond = DateTime.Compare(pickerFromDate.Date.AddMonths(1), DateTime.Now);
                if (compareSecond < 0)
                {
                    pickerToDate.MaximumDate = pickerFromDate.Date.AddMonths(1);
                }
                else if (compareSecond == 0)
                {
                    pickerToDate.MaximumDate = pickerFromDate.Date.AddMonths(1);
                }
                else
                {
                    pickerToDate.MaximumDate = DateTime.Now;
                }

                lblFromDate.Text = string.Format("{0:MM/dd/yyyy}", pickerFromDate.Date);
                lblToDate.Text = string.Format("{0:MM/dd/yyyy}", pickerToDate.Date);

                FromDateTimestamp = Utility.GetTimeStampOfDate(pickerFromDate.Date);

                // Builds the end bound the same way as the constructor: picked To day plus current
                // clock time, parsed back with the same pattern.
                var currentSelectedDate = string.Format("{0:MM/dd/yyyy}", pickerToDate.Date);
                var currentSelectedTime = string.Format("{0:HH:mm:ss}", DateTime.Now);
                CurrentSelectedToDateTime = currentSelectedDate + " " + currentSelectedTime;

                var selectedDate = DateTime.ParseExact(CurrentSelectedToDateTime, "MM/dd/yyyy HH:mm:ss", null);
                ToDateTimestamp = Utility.GetTimeStampOfDate(selectedDate);

                // Rebuilds the line chart from the new range, even if it is empty.
                SetUpLineChart(false);
            }
        }
        /// <summary>
        /// Unlike the From handler, this one does not check IsFirstTime, and FromDateTimestamp is
        /// left as it was.
        /// </summary>
        void pickerToDate_DateSelected(System.Object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            lblToDate.Text = string.Format("{0:MM/dd/yyyy}", pickerToDate.Date);

            var currentSelectedDate = string.Format("{0:MM/dd/yyyy}", pickerToDate.Date);
            var currentSelectedTime = string.Format("{0:HH:mm:ss}", DateTime.Now);
            CurrentSelectedToDateTime = currentSelectedDate + " " + currentSelectedTime;

            var selectedDate = DateTime.ParseExact(CurrentSelectedToDateTime, "MM/dd/yyyy HH:mm:ss", null);
            ToDateTimestamp = Utility.GetTimeStampOfDate(selectedDate);

            SetUpLineChart(false);
        }

        void fromCalenderImageTapped(object sender, EventArgs e)
        {
            // Tapping the calendar image focuses the picker, which opens its date dialog.
            pickerFromDate.Focus();
        }
        void toCalenderImageTapped(object sender, EventArgs e)
        {
            pickerToDate.Focus();
        }

        void SubjectPopup_Tapped(object sender, EventArgs e)
        {
            // The popup gets the message key and the shared popUpList; its choice comes back to
            // the subscriber registered in OnAppearing.
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesFromPerformancePage, Constants.SelectSubject, popUpList), true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesFromPerformancePage);
        }

        void chaptersListview_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var item = e.Item as ChapterReportModel;
            // Passes the field sub_id, which holds the last subject set by SetUpPopupItems or the
            // popup message.
            Navigation.PushAsync(new PEPRTopicListPage(sub_id, item.chapter_name, item.chapterId, item.language));
        }
    }
}
