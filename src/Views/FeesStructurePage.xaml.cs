/*
 * Shows a student's fee structure. Each time the page appears it requests the fee list for the
 * stored student id. The reply comes back as a MessagingCenter message keyed by a fixed name, not
 * as a return value. The handler deserializes it and shows either the list or an empty-state
 * container. Subscribing in OnAppearing and unsubscribing in OnDisappearing are paired so handlers
 * don't pile up over visits.
 */
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeesStructurePage : ContentPage
    {
        System.Collections.ObjectModel.ObservableCollection<FeesStructureModel> FeesList;
        /// <summary>
        /// The web call and the subscription must both use this name, or the reply never reaches
        /// this page.
        /// </summary>
        private static readonly string MesFeeStructureListWebCall = "FeeStructureListWebCall";
		public FeesStructurePage ()
		{
			InitializeComponent ();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CallWebService();
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesFeeStructureListWebCall, (s, jObj) =>
            {
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                // Null values and unknown JSON members are ignored rather than failing, so extra
                // server fields don't break parsing.
                FeesStructureModel.FeesStructureRootObject eventRootObject = JsonConvert.DeserializeObject<FeesStructureModel.FeesStructureRootObject>(jObj.ToString(), settings);
                FeesList = eventRootObject?.result;
                // A null root, a null result or an empty list all fall through to the empty-state
                // branch.
                if (FeesList != null && FeesList.Count > 0)
                {
                    ListviewFeeStructure.ItemsSource = FeesList;
                    ListviewFeeStructure.IsVisible = true;
                    noRecordsContainer.IsVisible = false;
                }
                else
                {
                    ListviewFeeStructure.IsVisible = false;
                    noRecordsContainer.IsVisible = true;
                }
            }, null);
        }

        private void CallWebService()
        {
            // With no stored "id", the query is sent as "&id=" with an empty value.
            string strStudId = "";
            if (Application.Current.Properties.ContainsKey("id"))
            {
                strStudId = SharedPref.LoadApplicationProperty<string>("id");
            }

            string strStudentID = "&id=" + strStudId;
            CallWebService objCallWebService = new CallWebService();
            objCallWebService.wsCallGet("/fees/Feestructure" + strStudentID, MesFeeStructureListWebCall, true, true);
		}

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the handler stops the page from handling the message after it is hidden.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesFeeStructureListWebCall);
        }
    }
}
