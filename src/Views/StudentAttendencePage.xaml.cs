/*
 * Shows a student's attendance on a calendar control. When the page appears it requests attendance
 * for the stored id and subscribes to the reply message. A code 200 reply sets the calendar's date
 * range from start_date and end_date and marks each listed date in red, not selectable; codes 201
 * and 202 show a "No Data Found" alert. The subscription is removed when the page disappears.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velvetec.Helpers;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using XamForms.Controls;

namespace Velvetec.Views
{
	public partial class StudentAttendencePage : ContentPage
	{
		/// <summary>
		/// The web call and the subscription must use this same key for the reply to reach the
		/// handler.
		/// </summary>
		public const string MesUserwiseAttendanceWebCall = "UserwiseAttendanceWebCall";

		/// <summary>
		/// Never cleared, so each code 200 reply adds its dates to those already held.
		/// </summary>
		List<SpecialDate> selectedDates;
		public StudentAttendencePage()
		{
			InitializeComponent();
			CalenderView1.BorderColor = Color.White;
			CalenderView1.BorderWidth = 2;
			CalenderView1.ShowNumberOfWeek = false;
			CalenderView1.OuterBorderWidth = 0;
			CalenderView1.DatesFontSize = 12;
			CalenderView1.DatesTextColorOutsideMonth = Color.White;
			CalenderView1.DatesBackgroundColorOutsideMonth = Color.White;
			CalenderView1.TitleLabelFontSize = 15;
            CalenderView1.SelectedBorderColor = Color.White;
			CalenderView1.TitleLabelFormat = "MMMM yyyy";
			CalenderView1.SelectedFontSize = 12;
            CalenderView1.TitleLeftArrowBackgroundColor = Color.White;
            CalenderView1.TitleRightArrowBackgroundColor = Color.White;
            CalenderView1.TitleLeftArrowTextColor = Color.Black;
            CalenderView1.TitleRightArrowTextColor = Color.Black;
            CalenderView1.WeekdaysFontSize = 14;
            
            selectedDates = new List<SpecialDate>();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			WebServiceCall();

			// Any exception in the handler, such as a missing or non-numeric code or an
			// unparseable date, is caught and ignored, leaving the calendar unchanged or partly
			// filled.
			MessagingCenter.Subscribe<CallWebService, JObject>(this, MesUserwiseAttendanceWebCall, (sender, jObj) =>
			{
				if (jObj.HasValues)
				{
					try
					{
						if ((int)jObj["code"] == 200)
						{
							setAllData(jObj);
						}
						else if ((int)jObj["code"] == 201)
						{
							ShowDialogDataNotFound();
						}
						else if ((int)jObj["code"] == 202)
						{
							ShowDialogDataNotFound();
						}
					}
					catch (Exception)
					{
					}
				}

			});
		}

		void setAllData(JObject jObj)
		{
			JArray planner = (JArray)jObj["attendence_data"];

			// A dd/MM/yyyy value is rewritten as MM/dd/yyyy at midnight, then parsed back below;
			// M/d also accepts the zero-padded form, so the result is that same day at midnight.
			string Minimum_date = DateTime.ParseExact((string)jObj["start_date"], "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
			string Maximum_date = DateTime.ParseExact((string)jObj["end_date"], "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MM/dd/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);

			CalenderView1.MaxDate = DateTime.ParseExact(Maximum_date, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
			CalenderView1.MinDate = DateTime.ParseExact(Minimum_date, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);

			foreach (var item in planner)
			{
				// The cast below requires this resource to be a Color.
				var color = Application.Current.Resources["color_f98282"];

				SpecialDate specialdate = new SpecialDate(DateTime.ParseExact((string)item["date"], "dd/MM/yyyy", CultureInfo.InvariantCulture))
                {
                    BackgroundColor = (Color)color,
					TextColor = Color.DarkRed,
					BorderColor = Color.White,
					BorderWidth=7,
                    Selectable = false,
                    BackgroundPattern = new BackgroundPattern(1)
                    {
                        Pattern = new List<Pattern> {
                            new Pattern {WidthPercent=1, HightPercent=1,Color=(Color)color},
                        }
                    }
                };
				selectedDates.Add(specialdate);
			}
			// The whole accumulated list is assigned at once.
			CalenderView1.SpecialDates = selectedDates;
		}

		void ShowDialogDataNotFound()
		{
			Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Found", "OK");
		}

        void WebServiceCall()
		{
			// With no stored id, the request goes out with an empty id.
			var id = "";
			if (Application.Current.Properties.ContainsKey("id"))
			{
				id = SharedPref.LoadApplicationProperty<string>("id");
			}

			var para = "&id=" + id;
			CallWebService wsGet = new CallWebService();
			wsGet.wsCallGet("/attendence/UserwiseAttendance" + para, MesUserwiseAttendanceWebCall, true, true);
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// OnAppearing subscribes each time the page shows, so this keeps handlers from piling
			// up.
			MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesUserwiseAttendanceWebCall);
		}
	}
}
