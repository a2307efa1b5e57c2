/*
 * Shows courses as expandable groups of batches fetched from the web service. On appearing, the
 * page either requests /master/courseBatchList or reuses its cached groups, then subscribes to the
 * reply message and to taps on batch cells. UpdateListView parses the reply into SPGroupModel
 * groups of SPItemModel batches, each with a random background color. A batch tap opens the
 * filtered batch page with all groups, the tapped batch's group and its name, and both
 * subscriptions are dropped when the page disappears.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.CustomViewCells;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SPStandardBatchListPage : ContentPage {
		/// <summary>
		/// OnAppearing reads this once and then resets it to true, so a false value skips only one
		/// fetch and reuses the groups already built.
		/// </summary>
		public static bool IsWebServiceCall = true;
		private ObservableCollection<SPGroupModel> _SPGroupList;
		public const string MesCourseWiseBatchList = "CourseWiseBatchList";

		public SPStandardBatchListPage() {
			InitializeComponent();

			NavigationPage.SetBackButtonTitle(this, "");
			_SPGroupList = new ObservableCollection<SPGroupModel>();
			StudentProfileExpandableListView.GroupHeaderTemplate =
				new DataTemplate(typeof(SPGroupHeaderViewCell));
			StudentProfileExpandableListView.ItemTemplate = new DataTemplate(typeof(SPItemViewCell));
		}

		protected override void OnAppearing() {
			base.OnAppearing();
			try {
				Utility.SetMasterDetailsGesture(true);
				SPStandardWithFilterBatchListPage.IsWebserviceCall = true;
				if (IsWebServiceCall){
					WebServiceCall();
				} else{
					StudentProfileExpandableListView.ItemsSource = _SPGroupList;
				}

			} catch (Exception e) {
			}

			IsWebServiceCall = true;
			// The reply's code picks the view: 200 rebuilds the groups, while 201 hides the list
			// and shows the empty-state container.
			MessagingCenter.Subscribe<CallWebService, JObject>(this, MesCourseWiseBatchList,
				(s, jObj) => {
					try {
						if ((int)jObj["code"] == 200) {
							UpdateListView(jObj);
						} else if ((int)jObj["code"] == 201) {
							StudentProfileExpandableListView.IsVisible = false;
							noRecordsContainer.IsVisible = true;
						}
					} catch (Exception e) {
					}
				});

			MessagingCenter.Subscribe<SPItemViewCell, SPItemModel>(this, "SPChildLayoutClicked",
				(s, arg) => {

					var Batch_Name = arg.Batch_Name;
					try {
						// Finds the course group holding the tapped batch; if no group or more
						// than one contains it, Single throws and no page is pushed.
						var SPGroup = _SPGroupList.Single(x => x.Contains(arg));
						Navigation.PushAsync(new SPStandardWithFilterBatchListPage(_SPGroupList, SPGroup, Batch_Name));
					} catch (Exception e) {
					}
				});
		}

		void WebServiceCall() {
			var callService = new CallWebService();
			callService.wsCallGet("/master/courseBatchList", MesCourseWiseBatchList, true, true);
		}

		void UpdateListView(JObject jObj) {
			var groupList = (JArray)jObj["course_data"];
			// Cleared first so that a repeated reply does not append duplicate groups.
			_SPGroupList.Clear();

			var totalItems = 0;

			foreach (var item in groupList) {
				var SPGroupInfo = new SPGroupModel();

				SPGroupInfo.Id = (string)item["id"];
				SPGroupInfo.Course_Name = (string)item["course_name"];
				// GroupIndex is the zero-based position as text, so the third course gets "2".
				SPGroupInfo.GroupIndex = totalItems.ToString();

				var _SPItemList = (JArray)item["batch"];

				foreach (var n in _SPItemList) {
					var standardItem = new SPItemModel();
					standardItem.Id = (string)n["id"];
					standardItem.Batch_Name = (string)n["batch_name"];
					standardItem.ItemBGColor = Utility.RandomColorGenerator();
					SPGroupInfo.Add(standardItem);
				}

				_SPGroupList.Add(SPGroupInfo);
				totalItems++;
			}

			StudentProfileExpandableListView.ItemsSource = _SPGroupList;
			// An empty course_data array shows the empty state; otherwise the list is made visible
			// again, undoing an earlier 201 reply.
			if (_SPGroupList.Count == 0) {
				StudentProfileExpandableListView.IsVisible = false;
				noRecordsContainer.IsVisible = true;
			}

			else {
				StudentProfileExpandableListView.IsVisible = true;
				noRecordsContainer.IsVisible = false;

			}
		}

		protected override void OnDisappearing() {
			MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesCourseWiseBatchList);
			MessagingCenter.Unsubscribe<SPItemViewCell, SPItemModel>(this, "SPChildLayoutClicked");
		}
	}
}
