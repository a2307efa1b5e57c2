/*
 * Shows one subject's per-exam results from a subject list passed in, and lets the user switch
 * subject through a popup or open a single exam's result page. The constructor picks the shown
 * subject by index and builds the popup items with that subject marked. OnAppearing requests the
 * results and subscribes to two MessagingCenter messages: one carries the web response, the other
 * the popup's choice. OnDisappearing removes both subscriptions. The response's exams are
 * reformatted in place and bound to the list view, and a tapped exam is turned back into the model
 * the result page takes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Rg.Plugins.Popup.Services;

using SkiaRate;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvetec.Helpers;
using Velvetec.Models;
using static Velvetec.Models.OEPerformanceModel;
using static Velvetec.Models.OESubwiseExamResultModel;
using Velvetec.PopupPages;
using Velvetec.WebServices;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OEPerformanceDetailsPage : ContentPage
    {
        private ObservableCollection<OEResult> listExams;
        private ObservableCollection<OEPerformanceResult> listSubjects;

        private string subjectName = "";
        ObservableCollection<SelectionFromListModel> popUpSubjectList;

        readonly string MesOnlineExamResultWebCall = "OnlineExamResultWebCall";
        readonly string MesOnlineExamSubExamFilterPopupCall = "OnlineExamSubExamFilterPopupCall";

        /// <summary>
        /// itemIndex must lie within ListSubjects; an index out of range throws before the popup
        /// items are built.
        /// </summary>
        public OEPerformanceDetailsPage ( ObservableCollection<OEPerformanceResult> ListSubjects,int itemIndex )
        {
            InitializeComponent ();
            listSubjects = ListSubjects;
            lblSubjectName.Text = listSubjects [itemIndex].subject;

            popUpSubjectList = new ObservableCollection<SelectionFromListModel> ();
            SetUpPopItems ();
        }
        /// <summary>
        /// Marks an item selected by comparing display text with the label, so two subjects sharing
        /// a name would both be marked.
        /// </summary>
        void SetUpPopItems ( )
        {
            for ( int i = 0; i < listSubjects.Count; i++ )
            {
                SelectionFromListModel obj = new SelectionFromListModel ();
                obj.Id = listSubjects [i].subject_id;
                obj.Text = listSubjects [i].subject;
                if ( obj.Text.Equals ( lblSubjectName.Text ) )
                {
                    obj.IsSelected = true;
                }
                else
                {
                    obj.IsSelected = false;
                }
                popUpSubjectList.Add ( obj );
            }
        }
        protected override void OnAppearing ( )
        {
            base.OnAppearing ();
            Utility.SetMasterDetailsGesture ( false );
            OEPerformancePage.IsWebServiceCall = false;
            WebServiceCall ();

            MessagingCenter.Subscribe <CallWebService , JObject> ( this , MesOnlineExamResultWebCall , ( s , jObj ) =>
            {
                // Only code 200 binds data and 201 goes to ShowDialogAsync; any other code leaves
                // the list as it was.
                if ( jObj.HasValues )
                {
                    if ( ( int )jObj ["code"] == 200 )
                    {
                        setAllData ( jObj );
                    }
                    else if ( ( int )jObj ["code"] == 201 )
                    {
                        ShowDialogAsync ();
                    }
                }
            } );

            // The chosen text becomes the label, and WebServiceCall looks the subject id up from
            // that text, so it must match a subject name exactly.
            MessagingCenter.Subscribe <StandardFilterPopupPage , SelectionFromListModel> ( this , MesOnlineExamSubExamFilterPopupCall , ( s , arg ) =>
             {
                 lblSubjectName.Text = arg.Text;
                 WebServiceCall ();
             } );
        }
        void setAllData ( JObject jObj )
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            OESubwiseExamResultRootObject result = JsonConvert.DeserializeObject<OESubwiseExamResultRootObject> ( jObj.ToString () , settings );

            foreach ( var obj in result.result )
            {
                obj.examDate = Utility.getDateForExamlist ( obj.examDate );
                // The string is built before the division, so 87.456 shows as "87.46%" while
                // percentage becomes 0.87456; swapping the lines would show "0.87%".
                obj.percentageString = Math.Round ( obj.percentage , 2 ).ToString () + "%";
                obj.percentage = obj.percentage / 100;

                // startTime is overwritten with "start To end", the form that
                // chaptersListview_ItemTapped splits apart again.
                obj.startTime = Utility.getTimeForExamlist ( obj.startTime ) + " To " + Utility.getTimeForExamlist ( obj.endTime );
            }
            chaptersListview.ItemsSource = result.result;
        }
        void ShowDialogAsync ( )
        {

        }

        void WebServiceCall ( )
        {
            // When no "id" property is stored, the request still goes out with an empty user_id.
            String id = "";
            if ( Application.Current.Properties.ContainsKey ( "id" ) )
            {
                id = SharedPref.LoadApplicationProperty<String> ( "id" );
            }
            string subject_id = "";
            // SingleOrDefault throws if two subjects share the label's name, and a null result
            // throws when subject_id is read.
            subject_id = listSubjects.SingleOrDefault ( x => x.subject.Equals ( lblSubjectName.Text ) ).subject_id;
            // For user 5 and subject 3 this appends "&user_id=5&subject_id=3" to the endpoint
            // path.
            string tag = "&user_id=" + id + "&subject_id=" + subject_id;
            CallWebService service = new CallWebService ();
            service.wsCallGet ( "/onlineexam/ExamwiseSubjectwisePerformance" + tag , MesOnlineExamResultWebCall , true , true );
        }
        void SubjectPopup_Tapped ( object sender , System.EventArgs e )
        {
            // The popup receives the message name, so it can send the chosen item back to the
            // subscription made in OnAppearing.
            PopupNavigation.PushAsync ( new StandardFilterPopupPage ( MesOnlineExamSubExamFilterPopupCall , Constants.SelectSubject , popUpSubjectList ) , true );
        }
        void chaptersListview_ItemTapped ( object sender , ItemTappedEventArgs e )
        {
            // A tapped exam opens its result; startTime holds "start To end" (setAllData).
            var exam = ( OEResult )e.Item;
            // The first piece is the start time and the last piece is the end time; if " To " is
            // missing, both equal the whole string.
            var times = exam.startTime.Split ( new [] { " To " } , StringSplitOptions.None );
            Navigation.PushAsync ( new OEResultPage ( new OEExamListForStudent { id = exam.id , course = exam.course , batch = exam.batch , totalMarks = exam.totalMarks , examDate = exam.examDate , startTime = times [0] , endTime = times [times.Length - 1] } ) );

        }

        void chaptersListview_ItemSelected ( object sender , SelectedItemChangedEventArgs e )
        {

        }
        protected override void OnDisappearing ( )
        {
            base.OnDisappearing ();

            // OnAppearing subscribes again each time the page shows, so removing both
            // subscriptions here keeps the handlers from being registered while the page is
            // hidden.
            MessagingCenter.Unsubscribe<CallWebService , JObject> ( this , MesOnlineExamResultWebCall );
            MessagingCenter.Unsubscribe<StandardFilterPopupPage , SelectionFromListModel> ( this , MesOnlineExamSubExamFilterPopupCall );
        }
    }
}
