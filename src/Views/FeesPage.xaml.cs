/*
 * Shows the signed-in student's fees on two tabs, Paid and Unpaid, both filled from one web
 * response. OnAppearing starts the request when IsNeedWebCall is set and subscribes to the message
 * that carries the reply. The reply is deserialized, split by status into PaidList and UnpaidList,
 * flagged for what each row shows, and the Paid tab is displayed. The tab handlers swap the
 * ListView's ItemsSource between the two lists. OnDisappearing removes the subscription, so
 * replies are handled only while the page is on screen.
 */
using System;
using System.Collections.ObjectModel;
using Velvetec.Helpers;
using static Velvetec.Models.FeesModel;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeesPage : ContentPage
    {
        ObservableCollection<FeesResult> AllFeesList;
        ObservableCollection<FeesResult> PaidList;
        ObservableCollection<FeesResult> UnpaidList;
        /// <summary>
        /// Set true by the constructor and false once a reply is processed, so reappearing skips
        /// the request; being public and static, it is shared by every instance and readable from
        /// outside the page.
        /// </summary>
        public static bool IsNeedWebCall;
        /// <summary>
        /// Used both as the message name passed to wsCallGet and as the subscription key, so the
        /// two must match for the reply to reach this page.
        /// </summary>
        readonly string MesFeeListWebCall = "FeeListWebCall";
        StackLayout paid_container, unpaid_container, noRecordsContainer;
        Label lblPaid_selection, lbl_unpaid;
        BoxView line_paid_selection, line_unpaid;
        ListView PaidUnpaidListview;


        bool _isPaidSelected;
        /// <summary>
        /// The setter restyles both tabs: the chosen label takes theme_primary and its underline is
        /// drawn in that colour, while the other label takes color_202324 and its underline turns
        /// white. The getter tells ItemTapped which list to write back into.
        /// </summary>
        bool IsPaidSelected
        {
            set
            {
                _isPaidSelected = value;
                if (_isPaidSelected)
                {
                    Color selectedcolor = (Color)Application.Current.Resources["theme_primary"];
                    Color unselectedcolor = (Color)Application.Current.Resources["color_202324"];
                    lblPaid_selection.TextColor = selectedcolor;
                    lblPaid_selection.BackgroundColor = Color.White;
                    lbl_unpaid.TextColor = unselectedcolor;
                    lbl_unpaid.BackgroundColor = Color.White;
                    line_unpaid.BackgroundColor = Color.White;
                    line_paid_selection.BackgroundColor = selectedcolor;
                }
                else
                {
                    Color selectedcolor = (Color)Application.Current.Resources["theme_primary"];
                    Color unselectedcolor = (Color)Application.Current.Resources["color_202324"];
                    lbl_unpaid.TextColor = selectedcolor;
                    lbl_unpaid.BackgroundColor = Color.White;
                    lblPaid_selection.TextColor = unselectedcolor;
                    lblPaid_selection.BackgroundColor = Color.White;
                    line_unpaid.BackgroundColor = selectedcolor;
                    line_paid_selection.BackgroundColor = Color.White;
                }
            }
            get
            {
                return _isPaidSelected;
            }
        }

        public FeesPage()
        {
            InitializeComponent();
            IsNeedWebCall = true;
            IsPaidSelected = true;
            AllFeesList = new ObservableCollection<FeesResult>();
            PaidList = new ObservableCollection<FeesResult>();
            UnpaidList = new ObservableCollection<FeesResult>();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (IsNeedWebCall)
            {
                CallWebService();
            }
            // The subscription is added on every appearance and removed in OnDisappearing, keeping
            // at most one handler active.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesFeeListWebCall, (s, jObj) =>
            {

                // Ignoring nulls and unknown members lets fields that are missing or extra in the
                // response deserialize without throwing.
                var serializerSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                var result = JsonConvert.DeserializeObject<FeesRootObject>(jObj.ToString(), serializerSettings);
                AllFeesList = result.result;
                SetPaidUnpaidLists();
                IsNeedWebCall = false;
            });

        }
        private void SetPaidUnpaidLists()
        {
            PaidList.Clear();
            UnpaidList.Clear();
            // Only fees_status 1 counts as paid; any other value, such as 0 or 2, lands in
            // UnpaidList.
            for (int i = 0; i < AllFeesList.Count; i++)
            {
                if (AllFeesList[i].fees_status == 1)
                {
                    PaidList.Add(AllFeesList[i]);
                }
                else
                {
                    UnpaidList.Add(AllFeesList[i]);
                }
            }
            for (int i = 0; i < PaidList.Count; i++)
            {
                // The match is exact and case-sensitive, so only "Cash" hides the cash-related
                // part of the row; any other payment_type shows it.
                if (PaidList[i].payment_type == "Cash")
                {
                    PaidList[i].IsCashVisible = false;
                }
                else
                {
                    PaidList[i].IsCashVisible = true;
                }
                PaidList[i].IsPaidDateTransactionTypeVisible = true;
                PaidList[i].IsStartEndDateVisible = false;
                // Stores the item's position within its own list as text; ItemTapped parses it
                // back to replace that slot, so the third paid item gets "2".
                PaidList[i].index = i.ToString();
            }
            for (int i = 0; i < UnpaidList.Count; i++)
            {
                UnpaidList[i].IsPaidDateTransactionTypeVisible = false;
                UnpaidList[i].IsStartEndDateVisible = true;
                UnpaidList[i].index = i.ToString();
            }

            // After every reload the page returns to the Paid tab, whichever tab was showing
            // before.
            IsPaidSelected = true;
            if (PaidList.Count > 0)
            {
                PaidUnpaidListview.ItemsSource = PaidList;
                PaidUnpaidListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
            else
            {
                PaidUnpaidListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
        }

        private void CallWebService()
        {
            // Without a stored "id" the request is still sent, ending in "&id=" with no value.
            string student_ID = "";

            if (Application.Current.Properties.ContainsKey("id"))
            {
                student_ID = SharedPref.LoadApplicationProperty<string>("id");
            }

            string url = "&id=" + student_ID;
            CallWebService cws = new CallWebService();
            // The message name routes the reply to the subscription made in OnAppearing.
            cws.wsCallGet("/fees/Studentfees" + url, MesFeeListWebCall, true, true);
        }
        /// <summary>
        /// Shows PaidList, or the no-records container when it is empty; unpaid_container_Tapped
        /// does the same for UnpaidList.
        /// </summary>
        void paid_container_Tapped(System.Object sender, System.EventArgs e)
        {
            IsPaidSelected = true;
            if (PaidList.Count > 0)
            {
                PaidUnpaidListview.ItemsSource = PaidList;
                PaidUnpaidListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
            else
            {
                PaidUnpaidListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
        }

        void unpaid_container_Tapped(System.Object sender, System.EventArgs e)
        {
            IsPaidSelected = false;
            if (UnpaidList.Count > 0)
            {
                PaidUnpaidListview.ItemsSource = UnpaidList;
                PaidUnpaidListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
            else
            {
                PaidUnpaidListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
        }
        async void feeStructure_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new FeesStructurePage());
        }
        void ListviewPaid_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            // Flips IsLayoutVisible, then replaces the slot named by index with a new FeesResult
            // built from the item, so the collection raises a replace and the row redraws. This
            // relies on IsPaidSelected matching the ItemsSource shown, which the tab handlers keep
            // in step by setting both together.
            FeesResult selecdedItem = e.Item as FeesResult;
            if (IsPaidSelected)
            {
                selecdedItem.IsLayoutVisible = !selecdedItem.IsLayoutVisible;
                PaidList[int.Parse(selecdedItem.index)] = new FeesResult(selecdedItem);
            }
            else
            {

                selecdedItem.IsLayoutVisible = !selecdedItem.IsLayoutVisible;
                UnpaidList[int.Parse(selecdedItem.index)] = new FeesResult(selecdedItem);

            }
        }
        /// <summary>
        /// Clearing the selection leaves no highlight, so the same row can be tapped again; the
        /// reset raises ItemSelected once more with null, and the check ends that second pass.
        /// </summary>
        void ListviewPaid_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
                ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// Opens the same page as feeStructure_Clicked, for a tap gesture instead of a button.
        /// </summary>
        async void FeeStructure_Tapped(System.Object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new FeesStructurePage());
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Without this, a reply arriving while another page is showing would still update this
            // page's lists.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesFeeListWebCall);
        }
    }
}
