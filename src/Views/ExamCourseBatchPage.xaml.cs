/*
 * Shows courses as list groups, with each course's batches as items, and opens the exam list for a
 * tapped batch. On appearing, the static IsWebServiceCall flag decides between requesting the
 * course-batch list and rebinding the groups already held. The page then subscribes to the web
 * reply, which UpdateListView turns into groups, and to cell taps, which NavigateToNextPage
 * handles. OnDisappearing drops both subscriptions, so they exist only while the page is shown.
 */
using Velvetec.CustomViewCells;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamCourseBatchPage : ContentPage
    {
        /// <summary>
        /// Key used both to tag the outgoing request and to subscribe to its reply, so the two must
        /// stay identical.
        /// </summary>
        string MesExamCourseBatchWebCall = "ExamCourseBatchWebCall";
        ObservableCollection<ExamGroupModel> _ExamGroupList;
        List<string> _CourseAndBatchList;

        public ExamCourseBatchPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            _ExamGroupList = new ObservableCollection<ExamGroupModel>();
            _CourseAndBatchList = new List<string>();

            ExamCourseBatchListView.GroupHeaderTemplate = new DataTemplate(typeof(ExamCourseBatchGroupHeaderViewCell));
            ExamCourseBatchListView.ItemTemplate = new DataTemplate(typeof(ExamCourseBatchItemViewCell));
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            Utility.SetMasterDetailsGesture(true);
            ExamListWithFilterPage.IsWebServiceCall = true;
            // The flag is reset to true right after, so clearing it skips the fetch for one
            // appearance only and rebinds the cached groups.
            if (IsWebServiceCall)
            {
                WebServiceCall();
            }
            else
            {
                ExamCourseBatchListView.ItemsSource = _ExamGroupList;
            }
            IsWebServiceCall = true;

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesExamCourseBatchWebCall, (s, jObj) =>
            {
                try
                {
                    // 200 fills the list and 201 shows the empty-state container. Any other code,
                    // or an exception such as a missing field, leaves the view as it was.
                    if ((int)jObj["code"] == 200)
                    {
                        UpdateListView(jObj);
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        ExamCourseBatchListView.IsVisible = false;
                        noRecordsContainer.IsVisible = true;
                    }
                }
                catch (Exception) { }
            });
            MessagingCenter.Subscribe<ExamCourseBatchItemViewCell, ExamItemModel>(this, "ExamChildLayoutClicked", (s, arg) =>
            {
                NavigateToNextPage(arg);
            });
        }

        /// <summary>
        /// Each course_data entry becomes a group whose GroupIndex is its zero-based position. Each
        /// batch becomes an item whose CourseBatchName joins the two names, so course "BSc" with
        /// batch "A" gives "BSc - A". That name is also appended to _CourseAndBatchList in the same
        /// order.
        /// </summary>
        private void UpdateListView(JObject jObj)
        {
            JArray courseDataArray = (JArray)jObj["course_data"];
            ExamCourseBatchListView.IsVisible = true;
            noRecordsContainer.IsVisible = false;
            _ExamGroupList.Clear();
            int i = 0;
            int totalRecord = 0;
            _ExamGroupList.Clear();
            _CourseAndBatchList.Clear();
            
            foreach (var item in courseDataArray)
            {
                ExamGroupModel examGroupModel = new ExamGroupModel();
                examGroupModel.Id = (string)item["id"];
                examGroupModel.Course_Name = (string)item["course_name"];

                examGroupModel.GroupIndex = i.ToString();
                foreach (var batchEntry in (JArray)item["batch"])
                {
                    ExamItemModel examItemModel = new ExamItemModel();
                    examItemModel.Id = (string)batchEntry["id"];
                    examItemModel.Batch_Name = (string)batchEntry["batch_name"];
                    examItemModel.CourseBatchName = examGroupModel.Course_Name + " - " + examItemModel.Batch_Name;
                    examItemModel.ItemBGColor = Utility.RandomColorGenerator();
                    _CourseAndBatchList.Add(examItemModel.CourseBatchName);

                    examGroupModel.Add(examItemModel);
                }
                totalRecord++;
                _ExamGroupList.Add(examGroupModel);
                i++;

            }
            ExamCourseBatchListView.ItemsSource = _ExamGroupList;
        }

        private void NavigateToNextPage(ExamItemModel arg)
        {
            try
            {
                // If no group, or more than one, contains the tapped item, Single throws and the
                // catch skips navigation.
                var item = _ExamGroupList.Single(x => x.Contains(arg));
                Navigation.PushAsync(new ExamListWithFilterPage(_ExamGroupList, _CourseAndBatchList, item.Course_Name, arg.Batch_Name));
            }
            catch (Exception) { }
        }

        private void WebServiceCall()
        {
            CallWebService wsCall = new CallWebService();
            // The result comes back through MessagingCenter under MesExamCourseBatchWebCall, not
            // as a return value.
            wsCall.wsCallGet("/master/courseBatchList", MesExamCourseBatchWebCall, true, true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // These calls must mirror the subscriptions in OnAppearing so that taps and replies
            // are not handled while the page is hidden.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesExamCourseBatchWebCall);
            MessagingCenter.Unsubscribe<ExamCourseBatchItemViewCell, ExamItemModel>(this, "ExamChildLayoutClicked");
        }
        /// <summary>
        /// Static, so the value is shared by every instance of this page.
        /// </summary>
        public static bool IsWebServiceCall = true;
    }
}
