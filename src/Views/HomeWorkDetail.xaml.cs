/*
 * Shows one homework item read from HomeworkPage.selectedItem, with a teacher layout or a student
 * status flag chosen by the stored "IsTeacher" property, and a row of image thumbnails that each
 * open a popup when tapped. OnAppearing fills the labels and subscribes to three MessagingCenter
 * messages, and OnDisappearing removes them, so replies are handled only while the page is
 * showing. Web requests go through CallWebService together with a message name, and the reply
 * comes back under that name. An assessment reply builds a DetailAssess list and opens
 * AssessHomeWorkPage. A delete confirmation from the popup sends a delete request, and its reply
 * closes this page and refreshes HomeworkPage for the shown date.
 */
using System;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using FFImageLoading.Forms;
using Velvetec.CustomControls;
using Rg.Plugins.Popup.Services;
using Velvetec.Helpers;
using Velvetec.WebServices;
using Velvetec.Models;
using Velvetec.PopupPages;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeWorkDetail : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance and reassigned in each constructor;
        /// setHomeWorkDetails adds thumbnails to the container of the most recently constructed
        /// page.
        /// </summary>
        static StackLayout refAttachmentStacklayout;
        /// <summary>
        /// Passed to CallWebService as the reply message name and used again to subscribe and
        /// unsubscribe, so all of these must use the same string.
        /// </summary>
        public const string MesDeleteHomeWork = "DeleteHomeWork";
        public const string MesHomeWorkAssessmentStudents = "HomeWorkAssessmentStudents";
        /// <summary>
        /// Recreated on each setHomeWorkDetails call, filled by UpdateAssessHomeWorkList and handed
        /// to AssessHomeWorkPage.
        /// </summary>
        public ObservableCollection<DetailAssess> homeWorkAssesmentData;

        string homework_id = "";
        string batch_id;
        string homeworkid = "";
        string dt_string = "";
        string _dateofdetail = "";

        /// <summary>
        /// The date text is shown as given and later parsed with the pattern "dd MMM, yyyy" in the
        /// delete reply handler, so callers must pass it in that format.
        /// </summary>
        public HomeWorkDetail(string dateofdetail)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            this._dateofdetail = dateofdetail;
            refAttachmentStacklayout = StkAttachmentContainers;
        }

        /// <summary>
        /// Runs on every appearance and dereferences HomeworkPage.selectedItem with no null check,
        /// so an item must be selected before this page is shown.
        /// </summary>
        private void setHomeWorkDetails()
        {
            homework_id = HomeworkPage.selectedItem.id;
            this.batch_id = HomeworkPage.selectedItem.batch_id;
            homeWorkAssesmentData = new ObservableCollection<DetailAssess>();
            lblHomeWorkDetailDate.Text = _dateofdetail;
            lblHomeWorkDetailDescription.Text = HomeworkPage.selectedItem.title;
            lblHomeWorkDeatilSubjectName.Text = HomeworkPage.selectedItem.subject_name;

            // When the "IsTeacher" key is absent, neither the teacher nor the student section is
            // made visible, but the shared labels below are still filled.
            if (Application.Current.Properties.ContainsKey("IsTeacher"))
            {
                if (SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
                {
                    teacherShowStandard.IsVisible = true;
                    lblHomeWorkDeatilCouseName.Text = HomeworkPage.selectedItem.course_name;
                    lblHomeWorkDeatilBatchName.Text = HomeworkPage.selectedItem.batch_name;
                    // The item's assessment action flag decides whether the assessment stack or
                    // its alternative is made visible.
                    if (HomeworkPage.selectedItem.actions.assesment) {
                        stkAssesmentTrue.IsVisible = true;
                    }
                    else
                    {
                        stkAssesmentFalse.IsVisible = true;
                    }
                }
                else
                {
                    stkStudentShowStatus.IsVisible = true;
                    lblHomeWorkDeatilHomeWorkImage.IsVisible = true;

                    // Exact, case-sensitive match: "Assigned" gives the SVG flag, "Pending" gives
                    // the red flag, and any other status gives the green flag. A null status would
                    // throw here.
                    if (HomeworkPage.selectedItem.assesment.homework_status.Equals("Assigned"))
                    {
                        lblHomeWorkDeatilHomeWorkImage.Source = SVGPaths.ic_flag_b;
                    }
                    else if (HomeworkPage.selectedItem.assesment.homework_status.Equals("Pending"))
                    {
                        lblHomeWorkDeatilHomeWorkImage.Source = "ic_flag_r.png";
                    }
                    else
                    {
                        lblHomeWorkDeatilHomeWorkImage.Source = "ic_flag_g.png";
                    }

                    lblHomeWorkDeatilHomeWorkStatus.Text = HomeworkPage.selectedItem.assesment.homework_status;
                }
            }

            lblHomeWorkDetailFullDescription.Text = HomeworkPage.selectedItem.description;
            lblHomeWorkDeatilHomeWorkDate.Text = HomeworkPage.selectedItem.homwork_formatted_date;
            lblHomeWorkDeatilDueDate.Text = HomeworkPage.selectedItem.due_formatted_date;
            lblHomeWorkDetailFullDescription.Text = HomeworkPage.selectedItem.description;

            // Clearing first stops thumbnails from piling up, because this method runs again each
            // time the page reappears.
            if (refAttachmentStacklayout.Children != null)
            {
                refAttachmentStacklayout.Children.Clear();
            }

            for (int i = 0; i < HomeworkPage.selectedItem.images.Count; i++)
            {
                CustomStackLayout objCustomStackLayout = new CustomStackLayout
                {
                    Margin = new Thickness(2.5, 0),
                    Padding = new Thickness(1),
                    Stroke = 0,
                    StrokeColor = (Color)Application.Current.Resources["theme_primary"],
                    Orientation = StackOrientation.Vertical,
                    ClassId = HomeworkPage.selectedItem.images[i]
                };

                // Square thumbnails sized to a quarter of the screen width after subtracting 45,
                // so a 405-wide screen gives 90 by 90.
                var imgItem = new CachedImage { Source = HomeworkPage.selectedItem.images[i], HeightRequest = ((App.ScreenWidth - 40 - 5) / 4), WidthRequest = ((App.ScreenWidth- 40 - 5) / 4), Aspect = Aspect.Fill };
                objCustomStackLayout.Children.Add(imgItem);

                refAttachmentStacklayout.Children.Add(objCustomStackLayout);
                TapGestureRecognizer objAttebdanceTapGestureRecognizer = new TapGestureRecognizer();
                // The image URL is taken from the tapped layout's ClassId through the sender, not
                // from the loop variable, so each thumbnail opens its own image.
                objAttebdanceTapGestureRecognizer.Tapped += (s, e) => {
                    Device.BeginInvokeOnMainThread(() => {
                        PopupNavigation.PushAsync(new HomeWorkImgPopupPage((s as CustomStackLayout).ClassId),true);
                    });
                };
                objCustomStackLayout.GestureRecognizers.Add(objAttebdanceTapGestureRecognizer);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            HomeworkPage.IsWebServiceCall = false;
            setHomeWorkDetails();

            // Only code 200 builds the list; codes 201 to 203 show an alert, and any other code is
            // ignored without feedback.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesHomeWorkAssessmentStudents, (s, jObj) =>

            {
                if ((int)jObj["code"] == 200)
                {
                    UpdateAssessHomeWorkList(jObj);
                }
                else if ((int)jObj["code"] == 201)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name,"Request data not proper","OK");
                }
                else if ((int)jObj["code"] == 202)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "Homework not found with given id", "OK");
                }
                else if ((int)jObj["code"] == 203)
                {
                    Application.Current.MainPage.DisplayAlert(Constants.project_name, "There are no student allocated to this batch", "OK");
                }
            });

            // The delete popup sends this message with the homework id after the user confirms.
            MessagingCenter.Subscribe<DeleteHomeWorkPopupPage, string>(this, "YesDeleteClick", (sender, _homeworkId) =>
            {
                homeworkid = _homeworkId;
                RequestDeleteService();
            });

            // Converts the shown date back to yyyy-MM-dd and pops this page whatever the reply
            // code is. HomeworkPage is reloaded for that date only on code 200. ParseExact throws
            // if the label text does not match the pattern.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesDeleteHomeWork, (s, jObj) =>
            {
                string f_date = lblHomeWorkDetailDate.Text;
                DateTime mDate = DateTime.ParseExact(f_date, "dd MMM, yyyy", null);
                string dt = mDate.ToString("yyyy-MM-dd");
                this.dt_string = dt;
                Navigation.PopAsync();
                if ((int)jObj["code"] == 200)
                {
                    HomeworkPage.WebServiceCall(dt_string);
                }
            });
        }

        private void RequestDeleteService()
        {
            CallWebService objCallWebService = new CallWebService();
            // The reply is handled by the MesDeleteHomeWork subscription made in OnAppearing.
            objCallWebService.wsCallPost(RequestParameter.deleteHomeWork(homeworkid), "/homework/deletehomework", MesDeleteHomeWork, true, true);
        }

        /// <summary>
        /// Expects "data" to be an array of objects with name, uid, photo and status. A status of
        /// "0" means not done, any other value means done, and a missing status throws. ItemIndex
        /// records each entry's position as a string.
        /// </summary>
        private void UpdateAssessHomeWorkList(JObject jObj)
        {
            var jData = (JArray)jObj["data"];
            homeWorkAssesmentData.Clear();
            for (int i = 0; i < jData.Count; i++)
            {
                DetailAssess _detailAssess = new DetailAssess();
                var jAssessDataDic = (JObject)jData[i];
                _detailAssess.name = (string)jAssessDataDic["name"];
                _detailAssess.uid = (string)jAssessDataDic["uid"];
                _detailAssess.photo = (string)jAssessDataDic["photo"];
                if (((string)jAssessDataDic["status"]).Equals("0"))
                {
                    _detailAssess.HomeWorkDone = false;
                }
                else
                {
                    _detailAssess.HomeWorkDone = true;
                }
                _detailAssess.ItemIndex = i.ToString();
                homeWorkAssesmentData.Add(_detailAssess);
            }
            Navigation.PushAsync(new AssessHomeWorkPage(homeWorkAssesmentData,HomeworkPage.selectedItem, lblHomeWorkDetailDate.Text));
        }

        /// <summary>
        /// All three subscriptions are removed here, so a reply that arrives after the page has
        /// disappeared is not handled by this page.
        /// </summary>
        protected override void OnDisappearing() 
		{
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesHomeWorkAssessmentStudents);
            MessagingCenter.Unsubscribe<DeleteHomeWorkPopupPage, string>(this, "YesDeleteClick");
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesDeleteHomeWork);

        }

        void stkEditOnTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new EditHomeWork());
        }

        /// <summary>
        /// The popup gets the selected id and answers through the "YesDeleteClick" message handled
        /// in OnAppearing.
        /// </summary>
        async void DeleteHomeWork_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PushAsync(new DeleteHomeWorkPopupPage(HomeworkPage.selectedItem.id), true);
        }

        void AssesHomeWork_Clicked(object sender, EventArgs e)
        {
            requestWebServiceCall();
        }

        /// <summary>
        /// Sends the selected item's id and batch; the reply is handled by the
        /// MesHomeWorkAssessmentStudents subscription.
        /// </summary>
        void requestWebServiceCall()
        {
            CallWebService objCallWebService = new CallWebService();
            objCallWebService.wsCallPost(RequestParameter.homeworkAssessment(HomeworkPage.selectedItem.id , HomeworkPage.selectedItem.batch_id), "/homework/HomeworkAssessmentStudents", MesHomeWorkAssessmentStudents, true, true);
        }
    }
}
