/*
 * Fetches the signed-in user's weekly timetable and draws it as a grid of tappable cells.
 * OnAppearing clears the cached data, starts the request through WebServiceCall and subscribes to
 * the reply under the TimeTableServiceMessage key; OnDisappearing removes that subscription. The
 * reply handler fills WeekDays, ClassTimings and timetableList, then calls CreateWeekLabels for
 * the header row and CreateTimeTables for the body. Each body cell is a button whose ClassId holds
 * the lesson as JSON, and WeekHourClickedEvent passes that JSON to TimetablePopupPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetablePage : ContentPage
    {
        const int RowHeight = 6;
        /// <summary>
        /// Column headers for both grids. Index 0 is always the empty string, which sits above the
        /// start-time column, so the day names begin at index 1.
        /// </summary>
        public string[] WeekDays;
        /// <summary>
        /// One entry per period, in response order. Its count sets the number of grid rows, and
        /// each row is matched to lessons by its start_time.
        /// </summary>
        public List<ClassTimingsModel> ClassTimings;
        List<Label> weelLabels=new List<Label>();
        List<Button> timetableButtons = new List<Button>();
        /// <summary>
        /// Lessons per day. The key is the day name as it appears in timetable_data, and
        /// CreateTimeTables looks it up with the strings from WeekDays.
        /// </summary>
        public Dictionary<string, List<TimetableModel>> timetableList = new Dictionary<string, List<TimetableModel>> { };
        /// <summary>
        /// Maps a subject name, or the reserved key "Break", to its cell colour, so every cell of
        /// one subject shares a colour. It is cleared on each appearance, so the colours are chosen
        /// again every time the page is shown.
        /// </summary>
        public Dictionary<string, Color> timetableColorList = new Dictionary<string, Color> { };
        string TimeTableServiceMessage = "TimeTableServiceMessage";
        /// <summary>
        /// Stays false unless the stored property exists. It selects both the endpoint and the text
        /// shown on each cell.
        /// </summary>
        bool IsTeacher;
        public TimetablePage()
        {
            InitializeComponent();
            if(Application.Current.Properties.ContainsKey("IsTeacher") == true)
            {
                IsTeacher = SharedPref.LoadApplicationProperty<bool>("IsTeacher");
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            // Both caches are reset before the new request. timetableList.Add would otherwise
            // throw for days already present from an earlier appearance.
            timetableList.Clear();
            timetableColorList.Clear();
            WebServiceCall();

            // The handler receives the parsed reply from CallWebService under the same message key
            // that WebServiceCall passes to wsCallGet.
            MessagingCenter.Subscribe(this, TimeTableServiceMessage, (CallWebService sender, JObject jObj) => {
              // An empty reply object, a code other than 200, or no class timings all show
              // noRecordsContainer in place of the grid.
              if(jObj.HasValues)
                {
                    if ((int)jObj["code"] == 200)
                    {
                        JArray jWeekDays = (JArray)jObj["week_days"];
                        if (jWeekDays != null)
                        {
                            // One slot more than the response holds, to make room for the blank
                            // header at index 0. For example, ["Mon","Tue"] becomes ["", "Mon",
                            // "Tue"], which gives three columns.
                            WeekDays = new string[jWeekDays.Count + 1];
                            WeekDays[0] = "";
                            for (int i = 0; i < jWeekDays.Count; i++)
                            {
                                WeekDays[i + 1] = (string)jWeekDays[i];
                            }
                            if (stkContainer.Children != null)
                            {
                                // Removes the previous timetable grid, because CreateTimeTables
                                // adds a new one rather than replacing it.
                                stkContainer.Children.Clear();
                            }
                            CreateWeekLabels(WeekDays.Count());
                    }

                        JArray jClassTiming = (JArray)jObj["class_timings"];
                        if (jClassTiming != null)
                        {
                            ClassTimings = new List<ClassTimingsModel>();

                            for (int i = 0; i < jClassTiming.Count; i++)
                            {
                                JObject jSubObj = (JObject)jClassTiming[i];
                                ClassTimingsModel cTime = new ClassTimingsModel();
                                cTime.start_time = (string)jSubObj["start_time"];
                                cTime.end_time = (string)jSubObj["end_time"];
                                // is_break is kept as a string. A value of "1" marks a break row
                                // in CreateTimeTables.
                                cTime.is_break = (string)jSubObj["is_break"];
                                ClassTimings.Add(cTime);
                            }

                            var jTimeTableData = (JObject)jObj["timetable_data"];
                            // Turns timetable_data into day name → array of lessons.
                            Dictionary<string, JArray> jPairs = jTimeTableData.ToObject<Dictionary<string, JArray>>();

                            foreach (KeyValuePair<string, JArray> k in jPairs)
                            {
                                string day = k.Key;
                                JArray dayResult = k.Value;
                                if (dayResult.Count == 0)
                                {
                                    try
                                    {
                                        // Add throws if the day is already present. The catch then
                                        // keeps the existing list and moves to the next day.
                                        timetableList.Add(day, new List<TimetableModel>());
                                        continue;
                                    }
                                    catch (Exception)
                                    {
                                        continue;
                                    }
                                }
                                try
                                {
                                    // A day whose lessons fail to deserialize gets an empty list in
                                    // timetableList.
                                    var tmp = JsonConvert.DeserializeObject<List<TimetableModel>>(dayResult.ToString());
                                    timetableList.Add(day, tmp);

                                }
                                catch (Exception)
                                {
                                    // Also covers Add throwing on a duplicate day, in which case
                                    // the list already stored is kept.
                                    if (!timetableList.ContainsKey(day))
                                    {
                                        timetableList.Add(day, new List<TimetableModel>());
                                    }
                                } 
                            }

                                // Rows come from the period count and columns from the week days
                                // plus the time column. With zero timings the grid is empty, and
                                // the check below hides it.
                                CreateTimeTables(ClassTimings.Count(), WeekDays.Count());


                                if (ClassTimings.Count == 0)
                                {
                                    MainContainer.IsVisible = false;
                                    noRecordsContainer.IsVisible = true;
                                }
                                else
                                {
                                    MainContainer.IsVisible = true;
                                    noRecordsContainer.IsVisible = false;
                                }
                         
                        }

                    }
                    else
                    {
                        MainContainer.IsVisible = false;
                        noRecordsContainer.IsVisible = true;
                    }
                }
                else
                {
                    MainContainer.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            }, null);

        }

        /// <summary>
        /// Builds a single auto-height row of equal star-width columns holding the day names. It
        /// goes into stkWeekContainer, apart from the body grid, and clears any earlier header
        /// first.
        /// </summary>
        protected void CreateWeekLabels(int columnCount)
        {
            ColumnDefinition column = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            RowDefinition row = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };

            weelLabels.Clear();
            stkWeekContainer.Children.Clear();
            Grid grid = new Grid { VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.CenterAndExpand, Padding = 0, BackgroundColor = (Color)App.Current.Resources["color_f2f4f5"], RowSpacing = 0, ColumnSpacing = 2 };

            for (int i = 0; i < columnCount; i++)
            {
                grid.ColumnDefinitions.Add(column);
            }

            grid.RowDefinitions = new RowDefinitionCollection { row };
            for (int i = 0; i < columnCount; i++)
            {
                // Each label is also kept in weelLabels, which is cleared on every rebuild.
                weelLabels.Add(new Label { Text = WeekDays[i], FontSize = 12, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, TextColor = (Color)App.Current.Resources["theme_primary"] });
                var mylabel = weelLabels.Last();
                grid.Children.Add(mylabel, i, 0);
            }
            stkWeekContainer.Children.Add(grid);
        }

        void WebServiceCall()
        {
            // When no id is stored, the request is still sent, with an empty user_id.
            string id = "";
            if (Application.Current.Properties.ContainsKey("id") == true)
            {
                id = SharedPref.LoadApplicationProperty<string>("id");
            }

            // This query fragment is appended unchanged to whichever endpoint path is chosen
            // below.
            string urlParamters = "&user_id=" + id;

            string url = "";
            if (IsTeacher == true)
            {
                url = "/timetable/EmployeeTimetable" + urlParamters;
            }
            else
            {
                url = "/timetable/StudentTimetable" + urlParamters;
            }


            CallWebService WS = new CallWebService();
            // The request only starts here. The result comes back asynchronously through the
            // MessagingCenter subscription made in OnAppearing.
            WS.wsCallGet(url, TimeTableServiceMessage, true, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnAppearing subscribes again on every appearance, so removing the subscription here
            // keeps one handler per visit.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, TimeTableServiceMessage);
        }

        /// <summary>
        /// For example, 3 timings and WeekDays ["", "Mon", "Tue"] give a 3×3 grid of 60-unit rows.
        /// Column 0 holds the three start-time labels, and the other six cells are buttons.
        /// </summary>
        protected void CreateTimeTables(int rowCount, int columnCount)
        {
            ColumnDefinition column = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)};
            RowDefinition row = new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) };

            timetableButtons.Clear();
            Grid grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = 0, BackgroundColor = Color.White, Margin = 0, RowSpacing = 1, ColumnSpacing = 1 };
            for (int i = 0; i < columnCount; i++)
            {
                grid.ColumnDefinitions.Add(column);
            }

            for (int i = 0; i < rowCount; i++)
            {
                grid.RowDefinitions.Add(row);
            }
           
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    if (j == 0)
                    {
                        // The time column shows only start_time, not end_time.
                        grid.Children.Add(new Label { Text = (ClassTimings[i].start_time), FontSize = 9, HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment= TextAlignment.Center, VerticalOptions = LayoutOptions.FillAndExpand, TextColor = (Color)App.Current.Resources["color_000000"], BackgroundColor = (Color)App.Current.Resources["color_f2f4f5"] }, j, i);
                    }
                    else
                    {
                        // Defaults for a cell with no lesson and no break: empty text, the neutral
                        // colour and an empty JSON object ("{}") as ClassId. Tapping such a cell
                        // opens nothing.
                        string buttonName = "";
                        Color buttonColor = (Color)App.Current.Resources["color_f2f4f5"];
                        // Cells are matched to a row by exact start_time string equality with the
                        // class timing, so a lesson whose start_time differs in any way (format,
                        // seconds) from the timing list never appears. Throws KeyNotFoundException
                        // if a week day has no entry in timetableList, e.g. when the response
                        // leaves it out of timetable_data.
                        TimetableModel timetableResult = timetableList[WeekDays[j]].FirstOrDefault(p => p.start_time == ClassTimings[i].start_time);
                        JObject jTimetableData = new JObject();
                        if (timetableResult != null)
                        {
                            // Writes the day onto the shared model object so it can be carried
                            // into the popup data below.
                            timetableResult.weekDay = WeekDays[j];
                            if (IsTeacher == true)
                            {
                                buttonName = timetableResult.subject_name + "\n" + timetableResult.course_name +" "+ timetableResult.batch_name;
                            }
                            else
                            {
                                buttonName = timetableResult.subject_name + "\n" + timetableResult.teacher_name;
                            }
                            // A subject that already has a colour reuses it. Otherwise random
                            // colours are drawn until one differs from every colour already
                            // assigned, and that colour is stored for the subject.
                            if (timetableColorList.ContainsKey(timetableResult.subject_name))
                            {
                                buttonColor = timetableColorList[timetableResult.subject_name];
                            }
                            else
                            {
                                bool match = false;
                                buttonColor = Utility.RandomColorGenerator();
                                while (!match)
                                {
                                    bool loopingStatus = true;
                                    foreach (KeyValuePair<string, Color> k in timetableColorList)
                                    {
                                        if (buttonColor == k.Value)
                                        {
                                            match = false;
                                            loopingStatus = false;
                                            buttonColor = Utility.RandomColorGenerator();
                                            break;

                                        }
                                    }
                                    if (loopingStatus == true)
                                    {
                                        match = true;
                                    }
                                }
                                timetableColorList.Add(timetableResult.subject_name, buttonColor);
                            }

                            // These fields are what TimetablePopupPage receives, as the string
                            // stored in the button's ClassId.
                            jTimetableData.Add("start_time", timetableResult.start_time);
                            jTimetableData.Add("end_time", timetableResult.end_time);
                            jTimetableData.Add("teacher_name", timetableResult.teacher_name);
                            jTimetableData.Add("subject_name", timetableResult.subject_name);
                            jTimetableData.Add("course_name", timetableResult.course_name);
                            jTimetableData.Add("batch_name", timetableResult.batch_name);
                            jTimetableData.Add("weekDay", timetableResult.weekDay);
                            // Stored as the Color's R, G and B components, joined with commas.
                            jTimetableData.Add("color", buttonColor.R+","+ buttonColor.G+ "," + buttonColor.B);
                        }
                        else if(ClassTimings[i].is_break.Equals("1"))
                        {
                            buttonName = "Break";

                            // Every break cell shares the colour stored under "Break", chosen with
                            // the same random no-repeat search used for subjects.
                            if (timetableColorList.ContainsKey("Break"))
                            {
                                buttonColor = timetableColorList["Break"];
                            }
                            else
                            {
                                bool match = false;
                                buttonColor = Utility.RandomColorGenerator();
                                while (!match)
                                {
                                    bool loopingStatus = true;
                                    foreach (KeyValuePair<string, Color> k in timetableColorList)
                                    {
                                        if (buttonColor == k.Value)
                                        {
                                            match = false;
                                            loopingStatus = false;
                                            buttonColor = Utility.RandomColorGenerator();
                                            break;
                                        }
                                    }
                                    if (loopingStatus == true)
                                    {
                                        match = true;
                                    }
                                }
                                timetableColorList.Add("Break", buttonColor);
                            }
                        }

                        // ClassId carries the serialized lesson rather than an identifier, and the
                        // click handler forwards it as-is.
                        timetableButtons.Add(new CustomControls.CustomButton { Text = buttonName, ClassId=jTimetableData.ToString(), FontSize=6, TextColor = Color.White, BorderRadius = 0, Margin = 0, BackgroundColor = buttonColor, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand });
                        var btn = timetableButtons.Last();
                        btn.Clicked += WeekHourClickedEvent;
                        grid.Children.Add(btn, j, i);
                    }
                }
            }
            stkContainer.Children.Add(grid);
        }

        protected async void WeekHourClickedEvent(object s, EventArgs a)
        {
            // Closes any open popup first, so that at most one timetable popup is shown at a time.
            await PopupNavigation.PopAllAsync(true);
            var clickedButton = (s as Button);
            string buttonText = clickedButton.Text;
            string buttonId = clickedButton.ClassId;
            // Empty cells and break cells, matched case-insensitively on their text, do not open a
            // popup. Any other cell pushes the popup with its lesson JSON.
            if (!buttonText.Equals("") && !(buttonText.Equals("Break", StringComparison.InvariantCultureIgnoreCase)))
            {
                await PopupNavigation.PushAsync(new TimetablePopupPage(buttonId), true);
            }
        }
        
    }
}
