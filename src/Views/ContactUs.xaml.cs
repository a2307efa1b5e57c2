/*
 * Shows contact details and a map location fetched from a web endpoint. Each time the page appears
 * it checks location permission, starts a POST request and subscribes to its reply, which
 * MessagingCenter delivers under the MesContactUs key. A reply with code 200 fills the labels,
 * binding context and map pin, and code 201 shows a "No Data Found" alert. OnDisappearing removes
 * the subscription.
 */
using System;
using System.Threading.Tasks;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions.Abstractions;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Point = TK.CustomMap.Position;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUs : ContentPage
    {
        private ConatctData mapdatalist;

        private Point _pinPosition;
        /// <summary>
        /// Key shared by the request in WebserviceCalling and the subscription in setupData, so
        /// both must use the same value.
        /// </summary>
        readonly string MesContactUs = "MesContactUs";

        public ContactUs(string value)
        {  

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
           
               
                base.OnAppearing();
                // This runs on every appearance, so each visit checks permission again and sends a
                // new request.
                setupData();
        }
        async void setupData()
        {
            var currentPermissionStatus = await Utility.CheckPermissions(Permission.Location, "For tagging location, location permission is required.");
            if (currentPermissionStatus != PermissionStatus.Granted)
            {
                // Without granted permission no request or subscription is made, so the page stays
                // empty.
                return;
            }

            WebserviceCalling();

            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesContactUs, (sender, jObj) =>
            {
                if (jObj.HasValues)
                {
                    // Any code other than 200 or 201 is ignored.
                    if ((int)jObj["code"] == 200)
                    {
                        setAllData(jObj);
                    }
                    else if ((int)jObj["code"] == 201)
                    {
                        ShowDialogAsync();
                    }
                }
            }, null);
        }
        void setAllData(JObject jObj)
        {
            try
            {
                JObject Data = (JObject)jObj["data"];

                mapdatalist = JsonConvert.DeserializeObject<ConatctData>(Data.ToString());
                // Line breaks are stripped from the street part before city and pincode are added.
                // For example, address "A\r\nB", city "C" and pincode "D" give "AB\nC D".
                string address = mapdatalist.address.Replace("\r\n", string.Empty) + "\n" + mapdatalist.city + " " + mapdatalist.pincode;

                lblSchoolAdress.Text = address;
                lblUseEmail.Text = mapdatalist.email;
                lblContactNumberOne.Text = mapdatalist.contact_no1;
                lblContactNumbertwo.Text = mapdatalist.contact_no2;

                // The flag is set before BindingContext is assigned, so the bindings read its
                // final value.
                if (!mapdatalist.contact_no2.Equals(""))
                {
                    mapdatalist.IsShowSecondNumber = true;
                }
                BindingContext = mapdatalist;
                mapview.Pins = new List<TKCustomMapPin> {
                        new TKCustomMapPin {
                            // Latitude and longitude arrive as strings. A parse failure jumps to
                            // the catch, leaving the labels filled but no pin.
                            Position = new Point(Double.Parse(mapdatalist.latitude), Double.Parse(mapdatalist.longitude)),
                        IsDraggable = false,
                        IsCalloutClickable=true,
                        ShowCallout= true, IsVisible=true,
                        DefaultPinColor = Color.FromHex("#6268BA"),
                        Subtitle= address,
                    },

                };
                // Centres the map on the pin with a 5 km radius and animates the move.
                mapview.MoveToMapRegion(MapSpan.FromCenterAndRadius(new Point(Double.Parse(mapdatalist.latitude), Double.Parse(mapdatalist.longitude)), Distance.FromKilometers(5)), true);
            }
            catch (Exception ex)
            {

            }
        }
        private async Task ShowDialogAsync()
        {

            await Application.Current.MainPage.DisplayAlert(Constants.project_name, "No Data Found", "OK");

        }

        void MapPinClicked(object sender, TKGenericEventArgs<TKCustomMapPin> e)
        {
            try
            {
                // Clears the selection after each pin click.
                this.mapview.SelectedPin = null;
            }
            catch (Exception ex)
            {

            }
        }

        void WebserviceCalling()
        {
            CallWebService webService = new CallWebService();
            webService.wsCallPostWithoutInput("/website/contactus", MesContactUs, true, true);
        }

        protected override void OnDisappearing()
        {
            // Stops this page from handling replies while it is hidden.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesContactUs);
        }



    }
}
