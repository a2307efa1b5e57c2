/*
 * Shows one student's result for a single online exam. The constructor fills the exam details from
 * the list model, and OnAppearing sends a GET request for the result. The reply comes back through
 * MessagingCenter under a shared message name. Code 200 fills the obtained marks and time taken,
 * and code 201 marks the student absent. OnDisappearing removes the subscription.
 */
using System;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.WebServices;
using Velvetec.Helpers;
using Velvetec.Models;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEResultPage : ContentPage
    {
		string exam_id = "";
		/// <summary>
		/// The request and the subscription both use this message name, which is how the reply gets
		/// matched to this page.
		/// </summary>
		readonly string MesOnlineExamResultWebCall = "OnlineExamResultWebCall";

		public OEResultPage (OEExamListForStudent model)
		{
			InitializeComponent();
			exam_id = model.id;

			lblStandard1.Text = model.course + " - " +  model.batch;
			lblTotalMarks1.Text = model.totalMarks;
			lblDate1.Text = model.examDate;
			lblExamStartTime1.Text = model.startTime;
			lblExamEndTime1.Text = model.endTime;
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();
			OEForStudentPage.IsWebServiceCall = false;
			WebServiceCall();

			// Only codes 200 and 201 change the labels. An empty object or any other code leaves
			// them as they were.
			MessagingCenter.Subscribe<CallWebService, JObject>(this, MesOnlineExamResultWebCall, (s, jObj) => {

				if (jObj.HasValues) {
					if ((int)jObj["code"] == 200) {
						setAllData(jObj);

					} else if ((int)jObj["code"] == 201) {
						ShowDialogAsync();
					}
				}
			});
		}

		/// <summary>
		/// A missing or empty field shows "-" instead.
		/// </summary>
		void setAllData(JObject jObj)
		{
			JObject result = (JObject)jObj ["result"];
			string obtained = (string)result ["get_marks"];
			string timeTaken = (string)result ["time_taken"];

			if (!string.IsNullOrEmpty (obtained)) {
				lblObtainedMarks1.Text = obtained;
			} else {
				lblObtainedMarks1.Text = "-";
			}

			if (!string.IsNullOrEmpty (timeTaken)) {
				lblTotalTimeTaken1.Text = timeTaken;
			} else {
				lblTotalTimeTaken1.Text = "-";
			}
		}

		void ShowDialogAsync()
		{
			lblObtainedMarks1.Text = "-";
			lblTotalTimeTaken1.Text = "-";
			DisplayAlert (Constants.project_name, "Student was absent in exam", Constants.okTitle);
		}

		void WebServiceCall()
		{
			string uId = "";
			// If no id is stored, uId stays empty and the query sends an empty user_id.
			if(Xamarin.Forms.Application.Current.Properties.ContainsKey("id")) {
				uId = SharedPref.LoadApplicationProperty<string>("id");
			}

			// For example, uId "7" and exam_id "12" give "&user_id=7&exam_id=12".
			string user = "&user_id=" + uId + "&exam_id=" + exam_id;
			var wsCall = new CallWebService();
			wsCall.wsCallGet("/onlineexam/Examresult" + user, MesOnlineExamResultWebCall, true, true);
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			// This pairs with the Subscribe in OnAppearing, so each appearance has only one
			// handler.
			MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesOnlineExamResultWebCall);
		}
	}
}
