/*
 * Shows the per-student results of one exam for a batch and subject. The constructor stores the
 * identifiers and fills the header labels. OnAppearing either starts a web request or rebinds the
 * list already held, then subscribes to the reply message named by MesExamsStudentsListWebCall. A
 * code 200 reply goes to setAllData, which deserializes, formats each row and shows either the
 * list or the empty-records container. A code 201 reply shows the empty container. OnDisappearing
 * removes the subscription that each appearance adds.
 */
#pragma warning disable 109
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Velvetec.Views {
	
	
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ExamDetailsPage : global::Xamarin.Forms.ContentPage {
		
		private string subjectId;
		
		private string subjectName;
		
		private string examId;
		
		private string examName;
		
		private string examDate;
		
		private string examTime;
		
		private string batchId;
		
		private global::Velvetec.Models.StudentResultModel.StudentResultRootObject rootObject;
		
		private global::System.Collections.ObjectModel.ObservableCollection<global::Velvetec.Models.StudentResultModel.StudentData> _studentList;
		
		private readonly string MesExamsStudentsListWebCall = "ExamsStudentsListWebCall";

		/// <summary>
		/// When false, the next OnAppearing skips the request and rebinds _studentList. OnAppearing
		/// resets it to true, so only one appearance is skipped.
		/// </summary>
		public static bool IsWebServiceCall = true;

		public ExamDetailsPage(string ExamId, string ExamName, string SubjectId, string SubjectName, string ExamDate, string ExamTime, string BatchId) {
			this.InitializeComponent();
			examId = ExamId;
			examName = ExamName;
			subjectId = SubjectId;
			subjectName = SubjectName;
			examDate = ExamDate;
			examTime = ExamTime.ToUpper();
			batchId = BatchId;
			_studentList = new System.Collections.ObjectModel.ObservableCollection<Models.StudentResultModel.StudentData>();
			this.Title = examName;
			tbDate.Text = examDate;
			lblSubjectName.Text = subjectName;
			lblExamTime.Text = examTime;
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			Views.ExamListWithFilterPage.IsWebServiceCall = false;
			if (IsWebServiceCall) {
				WebServiceCall();
			}
			else {
				StudentsListview.ItemsSource = _studentList;
			}
			IsWebServiceCall = true;
			// The handler is registered after WebServiceCall has started the request.
			MessagingCenter.Subscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesExamsStudentsListWebCall, (sender, jObj) => {
				if (jObj.HasValues) {
					try {
						// A missing or non-numeric "code" throws, and the empty catch swallows it,
						// leaving the page unchanged.
						if ((int)jObj["code"] == 200)
                        {
							setAllData(jObj);

						}
						else if ((int)jObj["code"] == 201)
						{
							StudentsListview.IsVisible = false;
							noRecordsContainer.IsVisible = true;
						}
						
					}
					catch (Exception e) {
						
					}
				}
			});
		}

		private void setAllData(Newtonsoft.Json.Linq.JObject jObj)
        {
			// The old collection is cleared, then the field is pointed at the newly deserialized
			// list, so ItemsSource has to be reassigned below.
			_studentList.Clear();
			JsonSerializerSettings jsonSettings = new JsonSerializerSettings {
				NullValueHandling = NullValueHandling.Ignore,
				MissingMemberHandling = MissingMemberHandling.Ignore
			};
			var res = jObj.ToString();
			rootObject = JsonConvert.DeserializeObject<Models.StudentResultModel.StudentResultRootObject>(res, jsonSettings);
			_studentList = rootObject.student_data;
			var itemCount = 0;
			foreach (var item in _studentList)
			{
				item.name = item.first_name + " " + item.last_name;
				// The row's zero-based position is stored as text.
				item.ItemIndex = itemCount.ToString();
				// An absent value of "1" shows "-" for marks and hides the percent layout.
				if (item.absent.Equals("1"))
				{
					item.obtMarks = "-";
					item.IsStudentAbsent = true;
					item.IsPercentLayout = false;
				}
				else
				{
					item.IsStudentAbsent = false;
					item.IsPercentLayout = true;
				}

				
				var percent = item.percent;
				// Truncates to two decimals rather than rounding. For example, 87.456 becomes
				// 8745.6, then 8745, then 87.45, shown as "87.45%". This also runs for absent
				// students.
				var truncatedPercent = Math.Truncate(percent * 100) / 100;
				var percentText = string.Format("{0:N2}%", truncatedPercent);
				
				item.percentValue = percentText;
				itemCount = itemCount + 1;
			}
			
			StudentsListview.ItemsSource = _studentList;
			if (_studentList.Count == 0)
			{
				StudentsListview.IsVisible = false;
				noRecordsContainer.IsVisible = true;
			}
			else
			{
				StudentsListview.IsVisible = true;
				noRecordsContainer.IsVisible = false;
			}
		}

		private void WebServiceCall() {
			// Each parameter carries its own leading "&" and is appended directly to the endpoint
			// path.
			String param2 = "&batch_id=" + batchId;
			String param3 = "&exam_id=" + examId;
			String param4 = "&subject_id=" + subjectId;
			String parameter = param2 + param3 + param4;
			WebServices.CallWebService callWebService = new WebServices.CallWebService();
			// The reply is published under MesExamsStudentsListWebCall, which the OnAppearing
			// subscription handles.
			callWebService.wsCallGet("/master/BatchwithSubjectresult" + parameter, MesExamsStudentsListWebCall, true, true);
		}

		private void ShowDialogDataNotFound() {
			App.Current.MainPage.DisplayAlert(Helpers.Constants.project_name, "No Data Found", "OK"); 
		}

		private void student_info_Tapped(object sender, EventArgs e) {
			var img =  sender as FFImageLoading.Forms.CachedImage;
			// ClassId is parsed as a position in _studentList. A non-numeric or out-of-range value
			// throws here.
			var itemId = Int32.Parse(img.ClassId);
			var userId = _studentList[itemId ].userid;
			Navigation.PushAsync(new SPProfileInfoPage(userId,3));

		}

	

		private void StudentsListview_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = e.Item as Models.StudentResultModel.StudentData;
			// Uses the tapped item itself, not its index.
			Navigation.PushAsync(new SPProfileInfoPage(item.userid, 3));
		}
		private void StudentsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
			if (e.SelectedItem == null) return; // has been set to null, do not 'process' tapped event
			((ListView)sender).SelectedItem = null; // de-select the row
		}

		protected override void OnDisappearing() {
			base.OnDisappearing();
			// Without this, each later appearance would add another subscription for the same
			// message.
			MessagingCenter.Unsubscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesExamsStudentsListWebCall);
		}
	}
}
