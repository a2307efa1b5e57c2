/*
 * Wraps calls to the app's web service in a connectivity check, an optional loading popup and a
 * "Try Again" alert, and hands results to the rest of the app through MessagingCenter under a
 * caller-supplied message key instead of returning them. Each public method pushes the popup when
 * asked, builds the URI from App.BaseUrl (App.Host for the cancel call), sends the request, checks
 * the HTTP status and then a status inside the body, and sends the parsed JObject, or the raw text
 * for the cancel call, to subscribers. On failure the alert's accept button calls the same method
 * again with the same arguments. Whatever the request methods push is closed through
 * CloseLoadingIndicator, and the IsLoaderClose flag decides whether success closes it here or
 * leaves it open for the subscriber.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Velvetec.PopupPages;
using Plugin.Connectivity;

namespace Velvetec.WebServices
{
    /// <summary>
    /// Subscribers receive this instance as sender, so they subscribe with CallWebService as the
    /// sender type and JObject as the argument type, or string for wsCallPostCancelTransaction.
    /// </summary>
    public class CallWebService
    {
        /// <summary>
        /// To call the asyn get service tasks
        /// </summary>
        public async void wsCallGet(string AppendUrl, string subcribedString, bool shouldLoadingShow, bool IsLoaderClose)
        {
            // When offline no request is made and no popup is pushed; the branch at the end only
            // decides whether to show a dialog.
            if (CrossConnectivity.Current.IsConnected)
            {
                // Everything from pushing the popup to reading the body's "code" sits in this try,
                // so a bad URI, a network error, a body that is not a JSON object or a "code" that
                // is missing or not a number all end in the catch below.
                try
                {

                    LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
                    // The popup is pushed only when shouldLoadingShow is true; each call,
                    // including each retry, creates and pushes its own page.
                    if (loadingPopupPage != null && shouldLoadingShow)
                    {
                        await PopupNavigation.PushAsync(loadingPopupPage, true);
                    }


                    // Plain concatenation with no separator added, so either the base URL must end
                    // with a slash or AppendUrl must start with one.
                    Uri uri = new Uri(App.BaseUrl + AppendUrl);


                    var client = new HttpClient();


                    // GetAsync does not throw for error statuses; the status is tested below.
                    HttpResponseMessage responseGet = await client.GetAsync(uri);

                    await responseGet.Content.ReadAsStringAsync();


                    // HTTP success means any 2xx status; the body's own "code" field is a second,
                    // separate check.
                    if (responseGet.IsSuccessStatusCode)
                    {

                        JObject response = JObject.Parse(await responseGet.Content.ReadAsStringAsync());

                        // With IsLoaderClose true the popup is closed before subscribers run; with
                        // false it stays open so a subscriber or a follow-up call can close it.
                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }


                        // The body must be an object with a numeric "code": for example
                        // {"code":201,...} gives 201 and is sent on, while {"code":400,...} falls
                        // to the alert.
                        int code = (int)response["code"];
                        // A body code outside 200 to 204 sends nothing and asks the user to retry
                        // instead.
                        if (code == 200 || code == 201 || code == 202 || code == 203 || code == 204)
                        {
                            MessagingCenter.Send(this, subcribedString, response);
                        }
                        else
                        {
                            if (shouldLoadingShow && !IsLoaderClose)
                            {
                                CloseLoadingIndicator();
                            }

                            // DisplayAlert returns true when the user taps "Try Again" and false
                            // for "Cancel".
                            var isYesResp = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                            if (isYesResp)
                            {
                                // The retry is a new call that is not awaited, so this call ends
                                // while the retry runs with the same URL, key and flags.
                                wsCallGet(AppendUrl, subcribedString, shouldLoadingShow, IsLoaderClose);
                            }
                        }

                    }
                    else if ((int)responseGet.StatusCode == 500)
                    {

                        // An HTTP 500 reaches subscribers as an empty JObject instead of showing
                        // an alert, so handlers for this key must cope with a response that has no
                        // "code" or other keys; the popup stays open unless IsLoaderClose is true.
                        JObject response = new JObject();
                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }
                        MessagingCenter.Send(this, subcribedString, response);

                    }
                    else
                    {

                        // Any other non-2xx status closes the popup whatever the flags are; with
                        // shouldLoadingShow false this pops whatever popup is on top, if there is
                        // one.
                        CloseLoadingIndicator();

                        var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                        if (isYes)
                        {
                            wsCallGet(AppendUrl, subcribedString, shouldLoadingShow, IsLoaderClose);
                        }

                    }

                }
                catch (Exception ex)
                {

                    // Every exception in the try is handled the same way: close the top popup and
                    // offer a retry.
                    CloseLoadingIndicator();

                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallGet(AppendUrl, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }
            }
            else
            {
                // The offline dialog shows only while the app-wide flag is set, and never for the
                // "AuthenticatePractiseTestMessage" key, which stays silent offline.
                if (App.IsToShowInternetConnectivityDialog && !subcribedString.Equals("AuthenticatePractiseTestMessage"))
                {
                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "No internet connection.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallGet(AppendUrl, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                    App.IsToShowInternetConnectivityDialog = false;
                }
            }
        }

        /// <summary>
        /// To call the asyn post service tasks
        /// </summary>
        public async void wsCallPost(FormUrlEncodedContent content, string urlToAppend, string subcribedString, bool shouldLoadingShow, bool IsLoaderClose)
        {
            // Same flow as wsCallGet, but it sends form-encoded fields and has no special case for
            // HTTP 500.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {

                    LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
                    if (loadingPopupPage != null && shouldLoadingShow)
                    {
                        await PopupNavigation.PushAsync(loadingPopupPage, true);
                    }

                    // string.Format with string.Empty replaces any "{0}" in BaseUrl with nothing
                    // and returns a base with no placeholders unchanged; a stray brace in BaseUrl
                    // throws FormatException, which the catch handles.
                    Uri uri = new Uri(string.Format(App.BaseUrl, string.Empty) + urlToAppend);


                    var client = new HttpClient();


                    // The same content object is passed again on every retry below.
                    HttpResponseMessage response = await client.PostAsync(uri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        JObject responseResult = JObject.Parse(await response.Content.ReadAsStringAsync());

                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }

                        // This overload also accepts 205, one code more than the other methods;
                        // "code" is read once per comparison, and a missing one throws into the
                        // catch.
                        if ((int)responseResult["code"] == 200 || (int)responseResult["code"] == 201 || (int)responseResult["code"] == 202 || (int)responseResult["code"] == 203 || (int)responseResult["code"] == 204 || (int)responseResult["code"] == 205)
                        {
                            MessagingCenter.Send(this, subcribedString, responseResult);
                        }
                        else
                        {

                            // Unlike wsCallGet, the popup is not closed before this alert, so with
                            // shouldLoadingShow true and IsLoaderClose false it stays open under
                            // the dialog.
                            var isYesResp = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                            if (isYesResp)
                            {
                                wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                            }

                        }

                    }
                    else
                    {

                        // A non-2xx status always closes the top popup before offering the retry.
                        CloseLoadingIndicator();

                        var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                        if (isYes)
                        {
                            wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                        }

                    }

                }
                catch (Exception ex)
                {

                    // Network, URI, parse and "code" errors all come here.
                    CloseLoadingIndicator();

                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }
            }
            else
            {



                // The offline dialog depends only on the flag: this method neither clears it nor
                // exempts any message key.
                if (App.IsToShowInternetConnectivityDialog)
                {
                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "No internet connection.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }

            }

        }

        /// <summary>
        /// To call the asyn post service tasks
        /// </summary>
        public async void wsCallPost(StringContent content, string urlToAppend, string subcribedString, bool shouldLoadingShow, bool IsLoaderClose)
        {

            // Same as the form overload, but the body and its content type come from the caller's
            // StringContent, and only 200 to 204 count as success.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
                    if (loadingPopupPage != null && shouldLoadingShow)
                    {
                        await PopupNavigation.PushAsync(loadingPopupPage, true);
                    }

                    // Same URI rule as the other POSTs: any "{0}" in BaseUrl becomes empty, then
                    // urlToAppend is appended.
                    Uri uri = new Uri(string.Format(App.BaseUrl, string.Empty) + urlToAppend);


                    var client = new HttpClient();


                    HttpResponseMessage response = await client.PostAsync(uri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        JObject responseResult = JObject.Parse(await response.Content.ReadAsStringAsync());

                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }

                        // Body codes 200 to 204 are sent to subscribers; anything else leads to
                        // the alert below.
                        if ((int)responseResult["code"] == 200 || (int)responseResult["code"] == 201 || (int)responseResult["code"] == 202 || (int)responseResult["code"] == 203 || (int)responseResult["code"] == 204)
                        {
                            MessagingCenter.Send(this, subcribedString, responseResult);
                        }
                        else
                        {

                            var isYesResp = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                            if (isYesResp)
                            {
                                // Retries reuse the same StringContent object.
                                wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                            }

                        }

                    }
                    else
                    {

                        // A non-2xx status closes the popup regardless of the flags.
                        CloseLoadingIndicator();

                        var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                        if (isYes)
                        {
                            wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                        }

                    }

                }
                catch (Exception ex)
                {

                    // Exceptions close the top popup and offer a retry.
                    CloseLoadingIndicator();

                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }
            }
            else
            {


                // No message-key exemption and no flag reset here, unlike wsCallGet.
                if (App.IsToShowInternetConnectivityDialog)
                {
                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "No internet connection.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPost(content, urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }

            }

        }

        /// <summary>
        /// To call the asyn post service tasks
        /// </summary>
        public async void wsCallPostWithoutInput(string urlToAppend, string subcribedString, bool shouldLoadingShow, bool IsLoaderClose)
        {
            // Same flow as the other POSTs, for endpoints that take no request body.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
                    if (loadingPopupPage != null && shouldLoadingShow)
                    {
                        await PopupNavigation.PushAsync(loadingPopupPage, true);
                    }
                    // Same URI rule as the other POSTs: BaseUrl with any "{0}" removed, then
                    // urlToAppend.
                    Uri uri = new Uri(string.Format(App.BaseUrl, string.Empty) + urlToAppend);


                    var client = new HttpClient();


                    // Passing null content sends the POST with an empty body.
                    HttpResponseMessage response = await client.PostAsync(uri, null);

                    if (response.IsSuccessStatusCode)
                    {
                        JObject responseResult = JObject.Parse(await response.Content.ReadAsStringAsync());

                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }

                        // Body codes 200 to 204 are sent to subscribers; anything else leads to
                        // the alert.
                        if ((int)responseResult["code"] == 200 || (int)responseResult["code"] == 201 || (int)responseResult["code"] == 202 || (int)responseResult["code"] == 203 || (int)responseResult["code"] == 204)
                        {
                            MessagingCenter.Send(this, subcribedString, responseResult);
                        }
                        else
                        {

                            var isYesResp = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                            if (isYesResp)
                            {
                                wsCallPostWithoutInput(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                            }

                        }

                    }
                    else
                    {

                        // A non-2xx status closes the popup whatever the flags are, then offers a
                        // retry.
                        CloseLoadingIndicator();

                        var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                        if (isYes)
                        {
                            wsCallPostWithoutInput(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                        }

                    }

                }
                catch (Exception ex)
                {

                    // Exceptions close the top popup and offer a retry with the same arguments.
                    CloseLoadingIndicator();

                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPostWithoutInput(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }
            }
            else
            {

                // Shows the offline dialog only while the app-wide flag is set; the flag is not
                // changed here.
                if (App.IsToShowInternetConnectivityDialog)
                {
                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "No internet connection.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPostWithoutInput(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }

            }

        }

        /// <summary>
        /// To call the asyn post service tasks
        /// </summary>
        public async void wsCallPostCancelTransaction(string urlToAppend, string subcribedString, bool shouldLoadingShow, bool IsLoaderClose)
        {
            // Sends a bodiless POST to a route built on App.Host rather than App.BaseUrl, and
            // treats the reply as text, not JSON.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    LoadingPopupPage loadingPopupPage = new LoadingPopupPage();
                    if (loadingPopupPage != null && shouldLoadingShow)
                    {
                        await PopupNavigation.PushAsync(loadingPopupPage, true);
                    }
                    string http = App.Host;
                    // Host plus "index.php?r=" plus urlToAppend, so urlToAppend is the route value
                    // of the query string; formatting with string.Empty strips any "{0}" from
                    // Host.
                    Uri uri = new Uri(string.Format(http+ "index.php?r=", string.Empty) + urlToAppend);


                    var client = new HttpClient();


                    HttpResponseMessage response = await client.PostAsync(uri, null);

                    if (response.IsSuccessStatusCode)
                    {
                       // The body is kept as a raw string, so no JSON parse or "code" check can
                       // throw here.
                       var responseResult = await response.Content.ReadAsStringAsync();

                        if (IsLoaderClose)
                        {
                            CloseLoadingIndicator();
                        }

                        // Dispatch depends only on the text "failure" appearing somewhere in the
                        // body, matched case-sensitively: a body containing "status":"failure" is
                        // sent to subscribers, while any body without that word leads to the retry
                        // alert.
                        if (responseResult.ToString().Contains("failure"))
                        {
                            // Subscribers to this key receive the raw response text as a string,
                            // not a JObject.
                            MessagingCenter.Send(this, subcribedString, responseResult.ToString());
                        }
                        else
                        {

                            var isYesResp = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                            if (isYesResp)
                            {
                                wsCallPostCancelTransaction(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                            }

                        }

                    }
                    else
                    {

                        // A non-2xx status closes the popup and offers a retry.
                        CloseLoadingIndicator();

                        var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                        if (isYes)
                        {
                            wsCallPostCancelTransaction(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                        }

                    }

                }
                catch (Exception ex)
                {

                    // Exceptions, such as a malformed URI built from App.Host, close the top popup
                    // and offer a retry.
                    CloseLoadingIndicator();

                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "Something went wrong.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPostCancelTransaction(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }
            }
            else
            {

                // The offline dialog depends only on the app-wide flag, which is not changed here.
                if (App.IsToShowInternetConnectivityDialog)
                {
                    var isYes = await Application.Current.MainPage.DisplayAlert("Alert!", "No internet connection.", "Try Again", "Cancel");
                    if (isYes)
                    {
                        wsCallPostCancelTransaction(urlToAppend, subcribedString, shouldLoadingShow, IsLoaderClose);
                    }
                }

            }

        }

        /// <summary>
        /// Pops the topmost popup with animation, whatever page it is, so if another popup sits
        /// above the loading page, that one is closed instead. Callers do not wait for the pop to
        /// finish.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            // With nothing on the popup stack the call does nothing, so calling it when no loader
            // was pushed is allowed.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }

    }
}
