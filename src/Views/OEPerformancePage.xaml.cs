/*
 * Shows the signed-in user's exam performance per subject as a bar chart, and opens a detail page
 * when a bar is touched. On appearing, the page either requests data from a web service or, when
 * the static flag is false, reattaches the chart it built earlier. The response comes back through
 * a MessagingCenter subscription keyed by a message name, is deserialized into a subject list, and
 * the chart is rebuilt from that list. The subscription exists only between OnAppearing and
 * OnDisappearing.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Velvetec.Helpers;
using Velvetec.Models;
using static Velvetec.Models.OEPerformanceModel;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEPerformancePage : ContentPage
    {
        /// <summary>
        /// Starts empty and is replaced whole by setAllData. It is later passed, with the touched
        /// bar's index, to the details page.
        /// </summary>
        ObservableCollection<OEPerformanceResult> listSubjects;

        /// <summary>
        /// Message name shared by the request in WebServiceCall and the subscription in
        /// OnAppearing. The two must match for the response to reach this page.
        /// </summary>
        readonly string MesPerformanceSubjectWiseListWebCall = "PerformanceSubjectWiseListWebCall";
        /// <summary>
        /// Static, so it is shared across instances. True makes the next OnAppearing fetch. It is
        /// cleared after every appearance, so returning to this page reuses plotModel without a new
        /// request.
        /// </summary>
        public static bool IsWebServiceCall = true;
        /// <summary>
        /// Null until SetUpBarChart first runs.
        /// </summary>
        PlotModel plotModel;
        public OEPerformancePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            listSubjects = new ObservableCollection<OEPerformanceResult>();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);

            // Sets the other page's static flag so that page requests fresh data when it next
            // appears.
            OEForStudentPage.IsWebServiceCall = true;
            if (IsWebServiceCall)
                WebServiceCall();
            else
                subjectBarChart.Model = plotModel;
            IsWebServiceCall = false;
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesPerformanceSubjectWiseListWebCall,
                async (s, jObj) =>
                {
                    // An empty JObject is ignored, and no chart is rebuilt.
                    if (jObj.HasValues)
                    {
                        if ((int) jObj["code"] == 200)
                        {
                            setAllData(jObj);
                        }
                        else if ((int) jObj["code"] == 201)
                        {
                            // Code 201 and any other non-200 code both wait 200 ms and redraw from
                            // the current listSubjects. On a first load that list is still empty,
                            // so the chart has no columns.
                            await Task.Delay(200);
                            SetUpBarChart();
                        }
                        else
                        {
                            await Task.Delay(200);
                            SetUpBarChart();
                        }
                    }
                });
        }

        void ShowDialogAsync()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Found", "OK");
        }

        async void setAllData(JObject jObj)
        {
            JsonSerializerSettings microsoftDateFormatSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            // Deserializes the whole response. Unknown members and null values are ignored rather
            // than raising errors.
            var rootObject =
                JsonConvert.DeserializeObject<OEPerformanceRootObject>(jObj.ToString(), microsoftDateFormatSettings);

            listSubjects = rootObject.result;

            await Task.Delay(200);
            SetUpBarChart();
        }
        void WebServiceCall()
        {
            string userId = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                userId = SharedPref.LoadApplicationProperty<string>("id");
            }

            // userId stays empty when no "id" property is stored, so the query then carries an
            // empty user_id.
            string urlParameters = "&user_id=" + userId;
            CallWebService callWebService = new CallWebService();
            // Nothing is returned here. The response is published under the message name and
            // handled by the subscription set up in OnAppearing.
            callWebService.wsCallGet("/Onlineexam/SubjectwisePerformance" + urlParameters,
                MesPerformanceSubjectWiseListWebCall, true, true);
        }

        void SetUpBarChart()
        {
            // A new model is built on every call, so repeated responses replace the chart instead
            // of stacking series onto it.
            plotModel = new PlotModel
            {
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.BottomCenter,
                LegendOrientation = LegendOrientation.Horizontal,
                PlotAreaBorderColor = OxyColors.Transparent,
                LegendBorderThickness = 0,
                IsLegendVisible = false

            };

            ColumnSeries series1 = new ColumnSeries
            {
                StrokeColor = OxyColors.Transparent,
                StrokeThickness = 1,
                LabelPlacement = LabelPlacement.Outside,
                TextColor = OxyColors.Black,
                LabelFormatString = "{0:.00 %}",
                FontSize = 10,
            };

            LinearAxis yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                AxislineStyle = LineStyle.Solid,
                AxislineColor = OxyColor.FromRgb(83, 83, 83),
                ExtraGridlineStyle = LineStyle.Solid,
                ExtraGridlineColor = OxyColor.FromRgb(83, 83, 83),
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineColor = OxyColors.Transparent,
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                TextColor = OxyColor.FromRgb(83, 83, 83),
                FontSize = 8,
                Maximum = 100,
                Minimum = 0
            };

            CategoryAxis categoryAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                AxislineStyle = LineStyle.Solid,
                AxislineColor =  OxyColor.FromRgb(83, 83, 83),
                MinimumPadding = 0,
                AxislineThickness = 1,
                MinorTickSize = 0,
                MajorTickSize = 0,
                IsPanEnabled = true,
                IsZoomEnabled = true,
                TextColor = OxyColor.FromRgb(83, 83, 83),
                FontSize = 8
            };

            series1.Items.Clear();
            for (int i = 0; i < listSubjects.Count; i++)
            {
                // Example: a percentage of 87.456 rounds to 87.46 and is stored as 0.8746. The "%"
                // label format multiplies by 100 and shows "87.46 %", and the "0%" axis format
                // shows 0.5 as 50%.
                var val = Math.Round(listSubjects[i].percentage, 2);
                series1.Items.Add(new ColumnItem
                {
                    Value = (val / 100),
                    Color = OxyColor.FromRgb(88, 217, 176),
                });
                // Labels are added in the same order as the columns, so column index i matches
                // listSubjects[i]. The touch handler relies on this.
                categoryAxis.Labels.Add(listSubjects[i].subject);

            }

            series1.TouchStarted += (sender, e) =>
            {

                var nearestPoint = series1.GetNearestPoint(e.Position, true);
                if (nearestPoint != null)
                {

                    // GetNearestPoint gives a double index, and Convert.ToInt32 rounds it to the
                    // nearest column position in listSubjects.
                    var item = Convert.ToInt32(nearestPoint.Index);
                    Navigation.PushAsync(new OEPerformanceDetailsPage(listSubjects, item));


                }
            };
            
            // Despite its name, this is the left value axis that gets added to the model. Its
            // maximum of 1.1 sits above a full 100% column (value 1.0), which leaves space for
            // that column's outside label.
            LinearAxis customXAxis = new LinearAxis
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
                Maximum = 1.1,
                Minimum = 0,

                StringFormat = "0%"

            };
            plotModel.Series.Add(series1);
            plotModel.Axes.Add(categoryAxis);
            plotModel.Axes.Add(customXAxis);
     
            subjectBarChart.Model = plotModel;
        }

        /// <summary>
        /// Opens the student page. OnAppearing already set that page's flag, so it fetches its
        /// data.
        /// </summary>
        void ViewResult_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OEForStudentPage());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the handler while the page is hidden, and OnAppearing adds it again. This
            // keeps the handler from being registered twice and stops responses from being handled
            // while the page is off screen.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesPerformanceSubjectWiseListWebCall);
        }
    }
}
