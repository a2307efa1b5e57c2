/*
 * Opens the expiry popup and the package payment popup. OpenPaymentpopup registers a one-shot
 * MessagingCenter handler, then requestPackageListAmonut sends a GET for package details using the
 * same message name. The handler expects CallWebService to publish the JSON response under that
 * name. On code 200, UpdateListView turns the result array into PaymentAmount rows, which are
 * shown in a PaymentPopupPage.
 */
using System;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Velvetec.PopupPages;
using Velvetec.Models;
using Velvetec.WebServices;

namespace Velvetec.Helpers
{
    class HomePageHelper
    {
        /// <summary>
        /// The subscription and the request both use this name, so the response reaches the handler
        /// only while the two match.
        /// </summary>
        public const string MessagingCenterForAmontandList = "ListOfAmountAndPackage";

        public void upgradeAction(Page thisobj)
        {
            // The push is not awaited, so this returns before the popup's animation finishes.
            PopupNavigation.PushAsync(new ExpiryPopupPage(), true);
        }

        public void OpenPaymentpopup(Page thisobj)
        {
            // The handler is subscribed before the request is sent, so a response that arrives
            // quickly is not missed.
            Xamarin.Forms.MessagingCenter.Subscribe<CallWebService, JObject>(
            this,
            MessagingCenterForAmontandList,
            (s, jObj) =>
            {
                // Unsubscribing first means each call handles only one response. Codes other than
                // 200 are dropped without showing anything.
                MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MessagingCenterForAmontandList);
                var code = (int)jObj["code"];
                ObservableCollection<PaymentAmount> _AmountAndDataList;
                if (code == 200)
                {
                    _AmountAndDataList = UpdateListView(jObj);
                    PopupNavigation.PushAsync(new PaymentPopupPage("SelectPackage", Constants.AmountAndPackageTitle, _AmountAndDataList), true);
                }
            });
            requestPackageListAmonut();
        }



        public void requestPackageListAmonut()
        {
            CallWebService callWs = new CallWebService();

            callWs.wsCallGet("/master/Packagedetails",
                      MessagingCenterForAmontandList,
                      true,
                      true);
        }

        /// <summary>
        /// Assumes a "result" array of objects. Amounts get Constants.Rupees and a space in front,
        /// so "499" becomes the rupee prefix followed by " 499". Lastdate gets "Expired On " in
        /// front. An empty array gives an empty collection.
        /// </summary>
        ObservableCollection<PaymentAmount> UpdateListView(JObject jObj)
        {
            ObservableCollection<PaymentAmount> _AmountAndDataList = new ObservableCollection<PaymentAmount>();
            var jArray = jObj["result"] as JArray;
            for (int i = 0; i < jArray.Count; i++)
            {
                JObject innerJSonObject = jArray[i] as JObject;
                PaymentAmount pay = new PaymentAmount();
                var code = (string)innerJSonObject["code"];
                pay.code = code;
                var amount = Constants.Rupees + " " + (string)innerJSonObject["amount"];
                pay.amount = amount;

                pay.actual_amount = Constants.Rupees + " " + (string)innerJSonObject["actual_amount"];


                var description = (string)innerJSonObject["description"];
                pay.description = description;
                var lastdate = "Expired On " + (string)innerJSonObject["lastdate"];
                pay.lastdate = lastdate;
                _AmountAndDataList.Add(pay);
            }
            return _AmountAndDataList;
        }
    }
}
