/*
 * Shows the students of one homework as a list where tapping a row toggles whether that student's
 * homework is done, and posts the done students to the server when Save is tapped. The constructor
 * builds the heading from the homework's course, subject and batch. OnAppearing subscribes to the
 * submit reply under MesHomeWorkAssessmentSubmit and OnDisappearing removes that subscription.
 * requestWebServiceCall sends the request, and the reply arrives through that subscription: code
 * 200 closes the page, and several other codes show an alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessHomeWorkPage : ContentPage
    {

        #region DECLARATIONS

        private string course_name = "";
        private string batch_name = "";
        private string subject_name = "";
        private string pronounc_name = "";
        private string _datehomework = "";
        /// <summary>
        /// Holds the caller's own collection after the constructor runs, so toggling HomeWorkDone
        /// here also changes the caller's items.
        /// </summary>
        ObservableCollection<DetailAssess> _homeWorkAssesmentData;
        ObservableCollection<DetailAssess> _tempList;
        private string Standardname = "";

        #endregion

        #region DECLARATIONS  -  MESSAGE_CENTER_ASSESSHOMEWORK
        /// <summary>
        /// Message key for both the web call and the subscription, so the reply reaches this page's
        /// handler.
        /// </summary>
        public const string MesHomeWorkAssessmentSubmit = " HomeWorkAssessmentSubmit";
        #endregion

        private HomeWork _item;
        public AssessHomeWorkPage(ObservableCollection<DetailAssess> homeWorkAssesmentData, HomeWork item, string datehomework)
        {
            InitializeComponent();
            _item = item;
            course_name = item.course_name;
            // The second word of a course name with a space is read as the standard number and
            // given an ordinal suffix, e.g. "Standard 2" gives "2nd". Any value other than 1, 2 or
            // 3, including 11 or 12, gets "th".
            if (course_name.Contains(" "))
            {
                Standardname = course_name.Split(' ')[1];
                if (Standardname.Equals("1"))
                {
                    pronounc_name = "st";
                }
                else if (Standardname.Equals("2"))
                {
                    pronounc_name = "nd";
                }
                else if (Standardname.Equals("3"))
                {
                    pronounc_name = "rd";
                }
                else
                {
                    pronounc_name = "th";
                }

            }
            batch_name = item.batch_name;
            subject_name = item.subject_name;


            _homeWorkAssesmentData = new ObservableCollection<DetailAssess>();
            _tempList = new ObservableCollection<DetailAssess>();

            _homeWorkAssesmentData = homeWorkAssesmentData;
            lblAssessHomeWork.Text = item.title;
            // Without a space, the course name is shown as it is.
            if (course_name.Contains(" "))
            {
                lblStdandBatchName.Text = Standardname + pronounc_name + " Standard" + ", " + subject_name + " - " + batch_name;
            }
            else {
                lblStdandBatchName.Text = course_name + ", " + subject_name + " - " + batch_name;
            }
         
            AssessHomeWorkListview.ItemsSource = _homeWorkAssesmentData;
            _datehomework = datehomework;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Reply codes other than 200, 201, 202, 204 and 205 are ignored. Code 202 means the
            // save succeeded but the page stays open and shows the alert.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesHomeWorkAssessmentSubmit, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    Navigation.PopAsync();
                }
                else if ((int)jObj["code"] == 201)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "Request data not proper", "OK");
                }
                else if ((int)jObj["code"] == 202)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "Homework Assessment saved and User device not found. Homework Notification not sent", "OK");
                }
                else if ((int)jObj["code"] == 204)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "Student not found", "OK");
                }
                else if ((int)jObj["code"] == 205)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "Student not posted with assessment", "OK");
                }
            });
        }


        void AssessHomeWorkAssesmentListview_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // ItemIndex is parsed as the row's position in _homeWorkAssesmentData. It must be a
            // numeric string that matches that position, or the wrong student is toggled or the
            // lookup fails.
            int itemindex = int.Parse( ((DetailAssess)e.Item).ItemIndex);
            _homeWorkAssesmentData[itemindex].HomeWorkDone = !_homeWorkAssesmentData[itemindex].HomeWorkDone;
        }

        void AssessHomeWorkListview_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises this event again with null, and the null check stops
            // that from looping. The row also stays unhighlighted.
            if (e.SelectedItem != null)
            {
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;
            }
        }

        void SaveAssessHomeWorkButtonTapped(System.Object sender, System.EventArgs e)
        {
            requestWebServiceCall();
        }

        private void requestWebServiceCall()
        {
            // Only students marked done are sent. If none are marked, an empty array is still
            // posted.
            var newList = from x in _homeWorkAssesmentData
                          where x.HomeWorkDone == true
                          select x;
            _tempList = new ObservableCollection<DetailAssess>(newList);
            JArray jarray = new JArray();
            foreach (var structc in _tempList)
            {                                
                var jObj = new JObject();
                // Each done student is sent as uid with selectedvalue "1".
                jObj.Add("selectedvalue", "1");
                jObj.Add("uid", structc.uid);
                jarray.Add(jObj);
            }
            var csm = new CallWebService();
            csm.wsCallPost(RequestParameter.homeworkAssessmentSubmit(_item.id, _item.batch_id, jarray), "/homework/homeworkassessmentsubmit", MesHomeWorkAssessmentSubmit, true, true);            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing here is paired with subscribing in OnAppearing, so the handler is
            // registered only once when the page appears again.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesHomeWorkAssessmentSubmit);
        }
    }
}
