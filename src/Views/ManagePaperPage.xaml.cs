/*
 * Loads the list of papers for a chosen standard and subject from the server and shows it in a
 * list view. Server responses and popup selections both arrive through MessagingCenter, and
 * handlers are subscribed in OnAppearing and removed in OnDisappearing. OnAppearing requests
 * standards, and the standard handler picks the first one and requests its subjects. The subject
 * handler then picks the first subject and requests papers, and the paper handler fills the list
 * or shows the empty-state label. A popup choice restarts the chain at the subject step or the
 * paper step.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
    public partial class ManagePaperPage : ContentPage
    {
        //define subject observable list as a collection
        ObservableCollection<SelectionFromListModel> SubjectList;
        ObservableCollection<SelectionFromListModel> StandardList;
        public ObservableCollection<ManagePaperModel> listOfPapaers;
       
        /// <summary>
        /// Each key is used with two sender types, StandardFilterPopupPage and CallWebService, and
        /// MessagingCenter tells those subscriptions apart by sender and argument type as well as
        /// by message.
        /// </summary>
        public const string MesStandardList = "StandardList";
        public const string MesSubjectList = "SubjectList";
        public const string MesPaperList = "PaperList";
     
        

        /// <summary>
        /// Static, so it is shared by all instances; when it is false on appearing, no standard
        /// request is made and the lists already loaded are kept.
        /// </summary>
        public static  bool IsCallWs= true;

        public ManagePaperPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            SubjectList = new ObservableCollection<SelectionFromListModel>();
            StandardList = new ObservableCollection<SelectionFromListModel>();
            listOfPapaers = new ObservableCollection<ManagePaperModel>();
           
            // Every new instance of the page starts with loading enabled, whatever another page
            // set the flag to.
            IsCallWs = true;
        }

       

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(true);
            // Subscribing before any request is sent ensures the responses have a handler to
            // reach.
            subscriber();
            Utility.SetMasterDetailsGesture(true);
            // Runs on every appearance, including a return from CreatePaperPage, which this page
            // pushes.
            CreatePaperPage.isWsCall = true;
            SelectChapterTopicPage.isWsCall = true;
            if (IsCallWs)
            {
                GetStandardList(MesStandardList);//get Standard list from server
            }
        }


        #region method
        public void subscriber()
        {
            //if sujject is selection form popup page
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectList, (s, obj) =>
            {
                lblSubject.Text = obj.Text;//set selected subject in selected subject frame 
                var standard = StandardList.SingleOrDefault(t => t.IsSelected == true);//find select standad
                GetPaperList(true,standard.Id,obj.Id);
            });
            //if standard is selection form popup page
            MessagingCenter.Subscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardList, (s, obj) =>
            {
               
                lblStandard.Text = obj.Text;//set selected standard in selected standard frame 
                // Both loader flags are false here; the subject response then requests papers for
                // the first subject.
                GetSubjectList(false,obj.Id,MesSubjectList,false);

            });
            //standard responce
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesStandardList, async (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)//chek web servie responce in '200' (successfull)
                {
                    StandardList.Clear();//clear list 
                    // The old collection is cleared before being replaced, so a popup still
                    // holding it sees an empty list.
                    StandardList = SetStandardAndSubject(jObj);//set standard list
                    if (StandardList.Count != 0)//chek standard list count
                    {
                        StandardList[0].IsSelected = true;//set first standard item with selected 
                        lblStandard.Text = StandardList[0].Text;//set standard label in first item text 
                        // The loader opened by the standard request stays open, because the stop
                        // flag is false; the paper request closes it later.
                        GetSubjectList(false,StandardList[0].Id,MesSubjectList,false);//this methode get subject list for this page using Id and Messages ,Create paper page using messsages;
                    }
                    else//chek when no item in standard list 
                    {
                        CloseLoadingIndicator();
                        await DisplayAlert(Constants.ManagePaperTitle, Constants.Nocourse, "OK");
                    }
                }
                else if ((int)jObj["code"] == 201)
                {
                    CloseLoadingIndicator();
                    await DisplayAlert(Constants.ManagePaperTitle, (string)jObj["result"], "OK");
                }
            });
            //subject responce
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesSubjectList, async (s, jObj) =>
            {
                try 
                {
                if ((int)jObj["code"] == 200)//chek web servie responce in '200' (successfull)
                {
                    SubjectList.Clear();//clear list 
                    SubjectList = SetStandardAndSubject(jObj);//set subject list
                    if (SubjectList.Count != 0)//chek subject list count
                    {
                        SubjectList[0].IsSelected = true;//set first subject item with selected 
                        lblSubject.Text = SubjectList[0].Text;//set subkect label in first item text 
                        // Unlike the popup path, this lookup matches the standard by the label
                        // text, ignoring case; "Class 10" on the label would match an item named
                        // "class 10". The label therefore has to hold the name of an item in
                        // StandardList.
                        var selectStandard = StandardList.SingleOrDefault(x => x.Text.Equals(lblStandard.Text, StringComparison.CurrentCultureIgnoreCase));//selected standard object
       
                        // Passing false avoids opening a second loader over the one that is still
                        // open.
                        GetPaperList(false, selectStandard.Id, SubjectList[0].Id);
                    }
                    else//chek when no item in subject list 
                    {
                        CloseLoadingIndicator();
                        await DisplayAlert(Constants.ManagePaperTitle, Constants.Nosubject, "OK");
                    }
                }
                else if ((int)jObj["code"] == 201)
                {
                    CloseLoadingIndicator();
                    await DisplayAlert(Constants.ManagePaperTitle, (string)jObj["result"], "OK");
                }
                }
                catch (Exception   )
                {
     
                   
                }
            });
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesPaperList, (s, jObj) =>
            {
                // Clearing before the code check means any non-200 response falls through to the
                // empty state.
                listOfPapaers.Clear();
                if ((int)jObj["code"] == 200)//chek web servie responce in '200' (successfull)
                {
                    listOfPapaers = SetPaperListmodel(jObj);
                }
                if (listOfPapaers.Count == 0 )
                {
                    // ItemsSource is reset to null so rows from a previous standard or subject are
                    // not left behind in the hidden list.
                    ExamsListview.ItemsSource = null;
                    ExamsListview.IsVisible = false;
                    NolistFound.IsVisible = true;
                }
                else
                {
                    ExamsListview.ItemsSource = listOfPapaers;
                    ExamsListview.IsVisible = true;
                    NolistFound.IsVisible = false;

                }
            });
        }


        /// <summary>
        /// Pops only the topmost popup, and only when one exists, so calling it with no loader open
        /// does nothing. Being async void, callers cannot await it.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }

        #endregion

        #region event
        /// <summary>
        /// All five subscriptions are removed so that a hidden page ignores responses, and so the
        /// next OnAppearing does not register the handlers twice.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesSubjectList);
            MessagingCenter.Unsubscribe<StandardFilterPopupPage, SelectionFromListModel>(this, MesStandardList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesPaperList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesSubjectList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesStandardList);

        }

        void AddPaper_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CreatePaperPage());
        }
   
        private void subjectSelection_Tapped(object sender, EventArgs e)
        {
            // The popup is given the message key, which makes its selection return to the matching
            // subscriber in this page.
            if (SubjectList.Count != 0)
                PopupNavigation.PushAsync(new StandardFilterPopupPage(MesSubjectList, Constants.SelectSubject, SubjectList));
        }

        private void standardSelection_Tapped(object sender, EventArgs e)
        {
            if (StandardList.Count != 0)
                PopupNavigation.PushAsync(new StandardFilterPopupPage(MesStandardList, Constants.SelectStandard, StandardList));
        }

       
        void Listview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
        void Listview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection stops the row from staying highlighted and lets the same row
            // be selected again; that clear raises this event again with null, which the check
            // ignores.
            if (e.SelectedItem != null) ((ListView) sender).SelectedItem = null;
        }
        #endregion

        #region Ws Methodes

        /// <summary>
        /// Maps each object in "result" to an id and name pair with every item unselected; an empty
        /// array yields an empty collection.
        /// </summary>
        public ObservableCollection<SelectionFromListModel> SetStandardAndSubject(JObject jObj)
         {
             ObservableCollection<SelectionFromListModel> lst = new ObservableCollection<SelectionFromListModel>();

             foreach (var item in (JArray)jObj["result"])
             {
                 SelectionFromListModel obj = new SelectionFromListModel();
                 obj.Id = (string)item["id"];
                 obj.Text = (string)item["name"];
                 obj.IsSelected = false;
                 lst.Add(obj);
             }
             return lst;
         }
        /// <summary>
        /// Each paper's "subject" array is joined with commas, so ["Physics","Chemistry"] becomes
        /// "Physics,Chemistry" and an empty array gives "".
        /// </summary>
        public ObservableCollection<ManagePaperModel> SetPaperListmodel(JObject jObj)
        {
            ObservableCollection<ManagePaperModel> lst = new ObservableCollection<ManagePaperModel>();
            JArray jArray = (JArray)jObj["result"];
            string subjectNames = "";
            
            foreach (var item in jArray)
            {

                ManagePaperModel obj = new ManagePaperModel();
                obj.id = (string)item["id"];
                obj.title = (string)item["title"];
                var subject = (JArray)item["subject"];
                for (int i = 0; i < subject.Count; i++)
                    if (i == 0)
                        subjectNames = (string)subject[i];
                    else
                        subjectNames = subjectNames + "," + (string)subject[i];
                obj.subject =subjectNames;
                // The raw created_date string is converted to display form by Utility before it is
                // stored.
                obj.created_date =Utility.getDateForPaperGeneration((string)item["created_date"]);
                obj.course = (string)item["course"];
                obj.totalMarks = (string)item["totalMarks"];
                obj.questionCount = (string)item["questionCount"];
                lst.Add(obj);
                // subjectNames is shared across iterations, so it is reset here to keep one
                // paper's subjects out of the next.
                subjectNames = "";
            }
            return lst;
        }

        #region WebServiceCall
        /// <summary>
        /// The flags open the loader but leave it open, because it has to span the subject and
        /// paper requests that follow.
        /// </summary>
        public   void GetStandardList(string msgCenter)
        {
            CallWebService webService = new CallWebService();
            webService.wsCallGet("/papergenerator/Getcourses", msgCenter,true,false);
        }

        /// <summary>
        /// isStartLoader and isStopLoader are passed through to wsCallGet unchanged, and msgCenter
        /// chooses which subscriber receives the response.
        /// </summary>
        public void GetSubjectList(bool isStartLoader, string standardId, string msgCenter,bool isStopLoader)
        {
            CallWebService service = new CallWebService();
            //call subject list
            string url = "/papergenerator/Getsubjects&course_id=" + standardId;
            service.wsCallGet(url, msgCenter, isStartLoader, isStopLoader);
        }

        #endregion
        public void GetPaperList(bool isStartLoader, string standardId, string subjectId)
        {
            CallWebService service = new CallWebService();
            //call paper list
            string url = "/papergenerator/Paperlist&subject_id=" + subjectId + "&course_id=" + standardId;
            // The final true closes the loader once the paper list arrives, ending the request
            // chain.
            service.wsCallGet(url, MesPaperList, isStartLoader,true);
        }
        
        #endregion
    }
}
