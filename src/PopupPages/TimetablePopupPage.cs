/*
 * Shows one timetable entry, parsed from a JSON string, in a popup. The constructor reads the
 * teacher flag, fills the weekday map, then sets the background colour, day, time range, subject
 * and a name line from the JSON fields. Teachers see course and batch on that line, and other
 * users see the teacher's name. Tapping OK closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velvetec.Helpers;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetablePopupPage : PopupPage
	{
        JObject jobj;
        /// <summary>
        /// Stays false unless the "IsTeacher" application property exists.
        /// </summary>
        bool IsTeacher = false;
        public Dictionary<String, String> weekDayList = new Dictionary<String, String>();

        public TimetablePopupPage(String jsonStr)
        {
			InitializeComponent();

			if (Xamarin.Forms.Application.Current.Properties.ContainsKey("IsTeacher"))
			{
				IsTeacher = SharedPref.LoadApplicationProperty<Boolean>("IsTeacher");
			}
            // Must run before the weekday lookup below, or every code would fall through to its
            // raw text.
            setUpWeekDayArr();
            jobj = JObject.Parse(jsonStr);

            // Expects three fractions from 0 to 1, which are scaled to 0–255 and truncated:
            // "0.5,1,0" gives 127,255,0. Any other part count leaves the background unchanged.
            String[] colorArr = ((String)jobj["color"]).Split(',');
            if (colorArr.Length == 3)
            {
                int red = (int)(double.Parse(colorArr[0], CultureInfo.InvariantCulture) * 255);
                int green = (int)(double.Parse(colorArr[1], CultureInfo.InvariantCulture) * 255);
                int blue= (int)(double.Parse(colorArr[2], CultureInfo.InvariantCulture) * 255);
                StkBackground.BackgroundColor = Color.FromRgb(red, green, blue);
            }

            // Codes not in the map, such as "Monday", are shown as given.
            if (weekDayList.ContainsKey((string)jobj["weekDay"]))
            {
                lblWeekDay.Text = weekDayList[(string)jobj["weekDay"]];
            }
            else {
                lblWeekDay.Text = (string)jobj["weekDay"];
            }
            lblTimings.Text = (string)jobj["start_time"] + " To " + (string)jobj["end_time"];
            lblSubjectName.Text = (string)jobj["subject_name"];
            if (IsTeacher)
            {
                
                lblTeacherName.Text = (string)jobj["course_name"] + " " + (string)jobj["batch_name"];
            }
            else {
                
                lblTeacherName.Text = (string)jobj["teacher_name"];
            }
            
        }

        void OkButtonTapped(object sender, EventArgs e)
        {
            PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Add throws on a duplicate key, so this runs only once, from the constructor.
        /// </summary>
        void setUpWeekDayArr()
        {
            weekDayList.Add("MON", "Monday");
            weekDayList.Add("TUE", "Tuesday");
            weekDayList.Add("WED", "Wednesday");
            weekDayList.Add("THU", "Thursday");
            weekDayList.Add("FRI", "Friday");
            weekDayList.Add("SAT", "Saturday");
            weekDayList.Add("SUN", "Sunday");
        }


    }
}
