using System;
using System.Linq;
using Xamarin.Forms;
using Velvetec.Helpers;

namespace Velvetec.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AttendancePage : global::Xamarin.Forms.ContentPage {

        global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel> _AttendanceGroupList;

        global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel> _expandedGroups;
        global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel> _tempGroups;

        private readonly string MesUpdateListView = "UpdateListView";
        private readonly string MesPresentAbsentCountWebCall = "PresentAbsentCount";
        private readonly string MesChildLayoutClicked = "ChildLayoutClicked";
        
        public static bool IsWebServiceCall = true;        
        
        public AttendancePage () {
            this.InitializeComponent ();
            NavigationPage.SetBackButtonTitle(this, "");
            this.tbDate.Text = "Today";
            
            _AttendanceGroupList = new global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel>();
            _expandedGroups = new global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel>();
            this.AttendanceExpandableListView.GroupHeaderTemplate = new DataTemplate(() => new Velvetec.CustomViewCells.AttendanceGroupHeaderViewCell());
            this.AttendanceExpandableListView.ItemTemplate = new DataTemplate(() => new Velvetec.CustomViewCells.AttendanceItemViewCell());
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            TakeAttendancePage.IsWebServiceCall = true;
            if(IsWebServiceCall)
            {
                WebServiceCalling();
            }
            else
            {
               this.AttendanceExpandableListView.ItemsSource = _AttendanceGroupList; 
            }

            IsWebServiceCall = true;
            MessagingCenter.Subscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesPresentAbsentCountWebCall, (s, jObj) =>
            { 
                try
                {
                    if((int)jObj["code"] == 200)
                    {
                        var jsonDataObj = (Newtonsoft.Json.Linq.JArray)jObj["data"];
                        _AttendanceGroupList = new global::System.Collections.ObjectModel.ObservableCollection<Velvetec.Models.AttendanceGroupModel>();
                        UpdateListView(jsonDataObj);
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        AttendanceExpandableListView.IsVisible = false;
                        noRecordsContainer.IsVisible = true;
                    }
                }
                catch(Exception)
                {

                }
            });

            MessagingCenter.Subscribe<CustomViewCells.AttendanceItemViewCell, Models.AttendanceItemModel>(this, MesChildLayoutClicked, (s, arg) =>{
                string batchId = arg.batch_id;
                string batchName = arg.batch_name;
                try
                {
                    Models.AttendanceGroupModel course = _AttendanceGroupList.Single(x => x.Contains(arg));
                    Navigation.PushAsync(new TakeAttendancePage(batchId, batchName, course.course_name));
                }
                catch(Exception)
                {
                    
                }
            });
        }

        private void WebServiceCalling()
        {
            WebServices.CallWebService call = new WebServices.CallWebService();
            call.wsCallPostWithoutInput("/attendence/CourseBatchList", MesPresentAbsentCountWebCall, true, true);
        }

        private void UpdateListView(Newtonsoft.Json.Linq.JArray dataArray)
        {
            try
            {
                int grpIndex = 0;
                // To Iterate Json Data Array
                foreach (var obj in dataArray)
                {
                    Models.AttendanceGroupModel group = new Models.AttendanceGroupModel();
                    Newtonsoft.Json.Linq.JObject courseListObj = (Newtonsoft.Json.Linq.JObject)obj["course_list"];
                    group.course_name = (string)courseListObj["course_name"];
                    group.course_id = (string)courseListObj["course_id"];

                    foreach (var itemObj in (Newtonsoft.Json.Linq.JArray)courseListObj["batch_list"])
                    {
                        Models.AttendanceItemModel item = new Models.AttendanceItemModel();
                        item.batch_name = (string)itemObj["batch_name"];
                        item.batch_id = (string)itemObj["batch_id"];
                        Newtonsoft.Json.Linq.JObject numJsonObj = (Newtonsoft.Json.Linq.JObject)itemObj["0"];
                        string  presentCount = (string)numJsonObj["present"];
                        string absentCount = (string)numJsonObj["absent"];
                        if(absentCount == null || absentCount.Equals("0"))
                        {
                            if(presentCount == null || presentCount.Equals("0"))
                            {
                                absentCount = "-";
                                presentCount = "-";
                            }
                        }
                        item.AbsentStudents = absentCount;
                        item.PresentStudents = presentCount;
                        item.groupIndex = grpIndex.ToString();
                        item.ItemStripColor = Utility.RandomColorGenerator();
                        group.Add(item);
                    }
                    grpIndex++;
                    _AttendanceGroupList.Add(group);
                }
                Device.BeginInvokeOnMainThread (() => 
                {
                    if(this.AttendanceExpandableListView.ItemsSource != null)
                    {
                        this.AttendanceExpandableListView.ItemsSource = null;
                        this.AttendanceExpandableListView.ItemsSource = this._AttendanceGroupList;
                    }
                    else
                    {
                        this.AttendanceExpandableListView.ItemsSource = this._AttendanceGroupList;
                    }
                });

                if(_AttendanceGroupList.Count == 0)
                {
                    AttendanceExpandableListView.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
                else
                {
                    AttendanceExpandableListView.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                }
            }
            catch(Exception)
            {
                
            }
        }

        private void ShowDialog()
        {
            Application.Current.MainPage.DisplayAlert(Constants.project_name, "Data Not Found", "OK");
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<WebServices.CallWebService, Newtonsoft.Json.Linq.JObject>(this, MesPresentAbsentCountWebCall);
            MessagingCenter.Unsubscribe<CustomViewCells.AttendanceItemViewCell, Models.AttendanceItemModel>(this, MesChildLayoutClicked);
        }
    }
}
