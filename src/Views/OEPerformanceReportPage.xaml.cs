/*
 * Shows how a chosen standard performed in online exams, subject by subject, as a column chart of
 * percentages. OnAppearing subscribes three MessagingCenter handlers and asks managePaper for the
 * standard list. The standard-list reply selects the first standard and calls WebServiceCall. The
 * performance reply fills listSubjects and rebuilds the chart through SetUpBarChart. Picking
 * another standard in the filter popup repeats the request. Standatd_id, StandardList and
 * listSubjects are shared between these handlers, and OnDisappearing removes all three
 * subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velvetec.Helpers;
using Velvetec.Models;
using static Velvetec.Models.OEPerformanceModel;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.CustomControls;

namespace Velvetec.Views
{
    /// <summary>
    /// Online exam performance report page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEPerformanceReportPage : ContentPage
    {
        /// <summary>
        /// Subjects drawn by SetUpBarChart; setAllData swaps in a new collection instead of filling
        /// this one.
        /// </summary>
        ObservableCollection<OEPerformanceResult> listSubjects;
        ObservableCollection<SelectionFromListModel> StandardList;

        /// <summary>
        /// Sent as the standard_id query parameter; it stays "0" until a standard is chosen or
        /// received.
        /// </summary>
        string Standatd_id = "0";

        /// <summary>
        /// Message names must match exactly between the sender and the subscriber, because
        /// MessagingCenter routes replies by these strings.
        /// </summary>
        public const string MesStandardListForCreate = "StandardListForCreate";
        public const string MesStandardList = "StandardList";
        readonly string MesPerformanceSubjectWiseListWebCall = "PerformanceSubjectWiseListWebCall";

        ManagePaperPage managePaper = new ManagePaperPage();

        public OEPerformanceReportPage()
        {
            InitializeComponent();

            listSubjects = new ObservableCollection<OEPerformanceResult>();
            StandardList = new ObservableCollection<SelectionFromListModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);

            OEForTeacherPage.IsWebServiceCall = false;

            // The reply to this fetch comes back under MesStandardListForCreate and is handled by
            // the third subscription below.
            managePaper.GetStandardList(MesStandardListForCreate);

            // Register Message for Performance summary
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesPerformanceSubjectWiseListWebCall, async (s, jObj) =>
            {
                // An object with no values is ignored, so the chart drawn before stays on screen.
                if (jObj.HasValues)
                {
                    // Only code 200 carries chart data. Code 201 (no results) and every other code
                    // redraw the chart with no columns.
                    if ((int)jObj["code"] == 200)
                    {
                        // On the empty-result and error paths the chart is still rebuilt, with
                        // zero columns, after the same 200 ms wait that setAllData uses.
                        setAllData(jObj);
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        listSubjects.Clear();
                        await Task.Delay(200);
                        SetUpBarChart();
                    }
                    else
                    {
                        listSubjects.Clear();
                        await Task.Delay(200);
                        SetUpBarChart();
                    }
                }
            });

            // Fired when the user picks a standard in StandardFilterPopupPage; the new request
            // shows the loader, unlike the automatic first request.
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardList, (s, obj) =>
            {
                lblStandard.Text = obj.Text;
                Standatd_id = obj.Id;

                WebServiceCall(true);
            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesStandardListForCreate, async (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    StandardList.Clear();
                    // The collection is replaced rather than refilled, so later popups receive
                    // this new list.
                    StandardList = managePaper.SetStandardAndSubject(jObj);

                    if (StandardList.Count != 0)
                    {
                        // The first standard is preselected, and its report is requested without a
                        // loader (false).
                        StandardList[0].IsSelected = true;
                        lblStandard.Text = StandardList[0].Text;
                        Standatd_id = StandardList[0].Id;

                        WebServiceCall(false);
                    }
                    else
                    {
                        // With no standards there is nothing to request, so any open popup is
                        // dismissed before the alert.
                        CloseLoadingIndicator();

                        await DisplayAlert(Constants.ManagePaperTitle, Constants.Nocourse, "OK");
                    }
                }
                else if ((int)jObj["code"] == 201)
                {
                    CloseLoadingIndicator();

                    // Code 201 carries a server message in "result", which is shown as is.
                    await DisplayAlert(Constants.ManagePaperTitle, (string)jObj["result"], "OK");
                }
                else
                {
                    CloseLoadingIndicator();
                }
            });
        }

        /// <summary>
        /// Pops only the top popup and only when one is open, so calling it with an empty stack
        /// does nothing; as async void, callers do not wait for it.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }

        /// <summary>
        /// Method to set all data in list
        /// </summary>
        /// <param name="jObj"></param>
        private async void setAllData(JObject jObj)
        {
            // Null values and unknown JSON members are skipped instead of failing deserialization.
            var jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            var rootObject = JsonConvert.DeserializeObject<OEPerformanceRootObject>(jObj.ToString(), jsonSettings);
            // The previous subject list is discarded; the chart shows only what this reply
            // contains.
            listSubjects = rootObject.result;

            await Task.Delay(200);

            SetUpBarChart();
        }

        private void WebServiceCall(bool IsLoaderTrue)
        {
            // For example, Standatd_id "12" gives the path
            // "/Onlineexam/StandardwiseAllusersPerformance&standard_id=12".
            string param = "&standard_id=" + Standatd_id;
            var cS = new CallWebService();
            // The reply is published under MesPerformanceSubjectWiseListWebCall, and IsLoaderTrue
            // is passed through as the third argument.
            cS.wsCallGet("/Onlineexam/StandardwiseAllusersPerformance" + param, MesPerformanceSubjectWiseListWebCall, IsLoaderTrue, true);
        }

        /// <summary>
        /// Method to set up the bar chart for display subject wise percentages
        /// </summary>
        private void SetUpBarChart()
        {
            // A new PlotModel is built on every call, so no series or labels carry over from an
            // earlier chart.
            var subjectModel = new PlotModel
            {
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.BottomCenter,
                LegendOrientation = LegendOrientation.Horizontal,
                PlotAreaBorderColor = OxyColors.Transparent,
                LegendBorderThickness = 0,
                IsLegendVisible = false
            };

            // The label format applies percent formatting to a fraction, so a value of 0.8567 is
            // labelled "85.67 %".
            var barChartSeries = new ColumnSeries
            {
                StrokeColor = OxyColors.Transparent,
                StrokeThickness = 1,
                LabelPlacement = LabelPlacement.Outside,
                TextColor = OxyColors.Black,
                LabelFormatString = "{0:.00 %}",
                FontSize = 10,
            };

            var barChartAxis = new CategoryAxis()
            {
                Position = AxisPosition.Bottom,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(Convert.ToByte(83), Convert.ToByte(83), Convert.ToByte(83)),
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = true,
                IsZoomEnabled = true,
                TextColor = OxyColor.FromRgb(Convert.ToByte(83), Convert.ToByte(83), Convert.ToByte(83)),
                FontSize = 8

            };

            // Each column and its axis label are added in the same loop, so column i sits above
            // subject i.
            barChartSeries.Items.Clear();
            for (int i = 0; i < listSubjects.Count; i++)
            {

                // Example: a percentage of 85.666 rounds to 85.67, is stored as 0.8567 and plotted
                // at about 86% on the 0–1 axis.
                var myValue = Math.Round(listSubjects[i].percentage, 2);
                barChartSeries.Items.Add(new ColumnItem
                {
                    Value = myValue / 100,
                    Color = OxyColor.FromRgb(Convert.ToByte(88), Convert.ToByte(217), Convert.ToByte(176))
                });

                barChartAxis.Labels.Add(listSubjects[i].subject);
            }

            barChartSeries.TouchStarted += (sender, e) =>
            {
                var info = barChartSeries.GetNearestPoint(e.Position, true);

                if (info != null)
                {
                    var i = Convert.ToInt32(info.Index);
                }
            };

            // The value axis is fixed from 0 to 1 and formatted with "0%", so 1 reads as 100%; pan
            // and zoom are off while the category axis allows both.
            var horizondalAxe = new LinearAxis()
            {
                Position = AxisPosition.Left,
                AxisDistance = 0,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(Convert.ToByte(83), Convert.ToByte(83), Convert.ToByte(83)),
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

            subjectModel.Series.Add(barChartSeries);
            subjectModel.Axes.Add(barChartAxis);
            subjectModel.Axes.Add(horizondalAxe);

            // Assigning the model replaces whatever the chart control showed before.
            subjectBarChart.Model = subjectModel;
        }

        void standardSelection_Tapped(object sender, System.EventArgs e)
        {
            // The popup gets the message name to reply on and the current StandardList, so the
            // MesStandardList handler receives the choice.
            PopupNavigation.PushAsync(new StandardFilterPopupPage(MesStandardList, Constants.SelectCourse, StandardList), true);
        }

        void BackToExam_Tapped(object sender, System.EventArgs e)
        {
            Navigation.PopAsync(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // These match the three subscriptions from OnAppearing, so a later OnAppearing does
            // not stack a second handler on each message.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesPerformanceSubjectWiseListWebCall);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesStandardListForCreate);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardList);
        }
    }
}
