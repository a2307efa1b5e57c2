/*
 * Runs a page for entering one homework item: course and batch, subject, title, description, start
 * and due dates, and up to Constants.attachmentCount images, which it then posts to the server.
 * OnAppearing fills the dates and asks for the course-batch list once, and it subscribes to
 * MessagingCenter keys that carry both web replies and popup choices. Choosing a batch asks for
 * that course's subjects, and saving validates the form before posting. The image list and two
 * control references are static, so the public static attachment methods work without a page
 * instance, but only after a constructor has set those references.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using SkiaRate;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;


namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddHomeWork : ContentPage
    {
        /// <summary>
        /// Key for two messages: the course-batch web reply (sender CallWebService, JObject) and
        /// the batch picked in the popup (sender AddHomeWorkCourseNamePopupPage, Batch);
        /// MessagingCenter tells them apart by sender and argument types.
        /// </summary>
        public const string MesCourseWiseBatchList = "CourseWiseBatchList";
        /// <summary>
        /// Used the same two ways as MesCourseWiseBatchList, for the subject reply and the picked
        /// subject.
        /// </summary>
        public const string SubjectList = "SubjectList";
        public const string SaveHomeWork = "SavehomeWork";
        /// <summary>
        /// Refilled by UpdateListView; the popup is given _batchList, not this list.
        /// </summary>
        private ObservableCollection<CourseData> _CourseWisebatchList;
        /// <summary>
        /// Flattened batches from all courses, each tagged with its course; an empty list makes
        /// OnAppearing fetch again and blocks the course popup.
        /// </summary>
        private ObservableCollection<Batch> _batchList;
        /// <summary>
        /// Subjects reuse Batch: CourseAndBatch holds the subject name and id holds the subject id.
        /// </summary>
        private ObservableCollection<Batch> _subjectlist;
        /// <summary>
        /// Set by each constructor, so it points at the newest page's label.
        /// </summary>
        public static Label refAttachmentErrorMsg;
        /// <summary>
        /// Shared by every page instance; the constructor clears it so a new page starts with no
        /// images.
        /// </summary>
        public static List<MediaFile> imgList = new List<MediaFile>();
        /// <summary>
        /// Earliest allowed due date: now plus one day on first appearance, then the chosen start
        /// date plus one day.
        /// </summary>
        public DateTime tommrow;
        /// <summary>
        /// These three ids stay empty until a popup choice sets them; subjectId is emptied again
        /// whenever a new subject list arrives.
        /// </summary>
        private string courseId = "";
        private string batchId = "";
        private string subjectId = "";
        private static StackLayout refAttachmentStacklayout;

        public AddHomeWork()
        {
            InitializeComponent();
            App.isFromEditHomework = false;
            // Clears the static list before the references below are reassigned and the "+" tile
            // is drawn.
            imgList.Clear();
            refAttachmentErrorMsg = lblAttachmentErrorMessage;
            // Must be set before addPlusImageContainer, which adds its tile to this layout.
            refAttachmentStacklayout = StkAddImageContainer;
            pickerFromDate.Focused += PickerFromDate_Focused;
            pickerToDate.Focused += PickerToDate_Focused;
            _CourseWisebatchList = new ObservableCollection<CourseData>();
            _batchList = new ObservableCollection<Batch>();
            _subjectlist = new ObservableCollection<Batch>();
            addPlusImageContainer();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            HomeworkPage.IsWebServiceCall = false;

            // With batches already loaded, later appearances keep the entered dates; if the first
            // reply was not 200 the list stays empty and the next appearance asks again.
            if (_batchList.Count == 0)
            {
                var date = DateTime.Now.ToLocalTime();
                tommrow = DateTime.Now.AddDays(1);
                var date1 = string.Format("{0:dd MMM, yyyy}", tommrow);
                var today = string.Format("{0:dd MMM, yyyy}", date);
                lblAddhomeWorkStartDate.Text = today;
                lblAddhomeWorkDueDate.Text = date1;
                // The start date cannot be earlier than the current time.
                pickerFromDate.MinimumDate = date;
                pickerToDate.Date = tommrow;
                requestgetCourseAndBatch();
            }

            // Replies with any code but 200 are ignored, leaving the batch list empty.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, MesCourseWiseBatchList, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    UpdateListView(jObj);
                }
            });

            // A picked batch sets the label and both ids, then asks for subjects; the subject
            // reply resets the subject label and id.
            MessagingCenter.Subscribe<AddHomeWorkCourseNamePopupPage, Batch>(this, AddHomeWork.MesCourseWiseBatchList, (sender, arg) =>
            {

                lblAddhomeWorkCourseName.Text = arg.CourseAndBatch;

                courseId = arg.CourseId;
                batchId = arg.id;

                requestSubject();
            });

            MessagingCenter.Subscribe<AddHomeWorkCourseNamePopupPage, Batch>(this, AddHomeWork.SubjectList, (sender, arg) =>
            {
                lblAddhomeWorkSubjectName.Text = arg.CourseAndBatch;
                subjectId = arg.id;
            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, SubjectList, (s, jObj) =>
            {
                if ((int)jObj["code"] == 200)
                {
                    UpdateSubjectList(jObj);
                }
            });

            MessagingCenter.Subscribe<CallWebService, JObject>(this, AddHomeWork.SaveHomeWork, async (sender, jobj) =>
            {
                // Any reply but 200 is told, and the entered homework stays on the page.
                if (!jobj.HasValues || (int)jobj["code"] != 200)
                {
                    await DisplayAlert(Constants.project_name, "Something went wrong.", "OK");
                    return;
                }
                // Tells HomeworkPage it should call the server when it shows again.
                HomeworkPage.IsWebServiceCall = true;            
                // Popping the page runs OnDisappearing, which drops all subscriptions.
                await Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Static so ReGenrateAttachmentsList can call it. The tile is square, a quarter of the
        /// screen width less 45 units: a width of 400 gives (400 - 40 - 5) / 4 = 88.75. Tapping it
        /// runs AttachmentTapped.
        /// </summary>
        private static void addPlusImageContainer()
        {
            var stkHomeWorkDocument = new CustomStackLayout
            {
                Margin = new Thickness(2.5, 0),
                Padding = new Thickness(1),
                Stroke = 0,
                StrokeColor = (Color)Application.Current.Resources["theme_primary"],
                Orientation = StackOrientation.Horizontal,
                HeightRequest = ((App.ScreenWidth - 40) - 5) / 4,
                WidthRequest = ((App.ScreenWidth - 40) - 5) / 4,
                BackgroundColor = Color.White
            };

            // A one-item RatingView with Value 1 draws the add-image SVG path filled in the theme
            // colour.
            var imgstkHomeWorkDocument1 = new RatingView
            {
                ColorOn = (Color)Application.Current.Resources["theme_primary"],
                Path = SVGPaths.ic_addimage,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                EnableTouchEvents = false,
                InputTransparent = false,
                IsEnabled = false,
                StrokeWidth = 1,
                Count = 1,
                Value = 1
            };

            var grstkHomeWorkDocument = new TapGestureRecognizer();
            grstkHomeWorkDocument.Tapped += (s, e) => { AttachmentTapped(); };
            stkHomeWorkDocument.Children.Add(imgstkHomeWorkDocument1);
            stkHomeWorkDocument.GestureRecognizers.Add(grstkHomeWorkDocument);
            refAttachmentStacklayout.Children.Add(stkHomeWorkDocument);
        }

        private void PickerFromDate_Focused(object sender, FocusEventArgs e)
        {
        }

        private void PickerToDate_Focused(object sender, FocusEventArgs e)
        {
            // Set on every focus so the minimum follows the latest start date.
            pickerToDate.MinimumDate = tommrow;
        }

        void TitleEditor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as CustomEntry;
            if (editor == null)
            {
                return;
            }

            var text = editor.Text;

            // Only one character is dropped per pass, but setting Text raises TextChanged again,
            // so 103 characters become 102, 101, then 100; the return keeps the error label
            // unchanged while trimming.
            if (text?.Length > 100)
            {
                text = text.Remove(text.Length - 1);
                editor.Text = text;
                return;
            }

            lblTitleErrorMessage.Text = " ";
        }

        void DescriptionEditor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as CustomEditor;
            if (editor == null)
            {
                return;
            }

            var text = editor.Text;

            // Same trimming as the title, at 255 characters.
            if (text?.Length > 255)
            {
                text = text.Remove(text.Length - 1);
                editor.Text = text;
                return;
            }

            lblDescriptionErrorMessage.Text = " ";
        }

        void fromCalenderImageTapped(object sender, EventArgs e)
        {
            // Focusing a DatePicker brings up its date dialog; the call is queued on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                pickerFromDate.Focus();

            });
        }

        void toCalenderImageTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                pickerToDate.Focus();

            });
        }

        private void requestSubject()
        {
            var wsCallObj = new CallWebService();
            // Posts the course id; the reply comes back under SubjectList and reaches
            // UpdateSubjectList.
            wsCallObj.wsCallPost(RequestParameter.getSubject(courseId), "/master/subject", SubjectList, true, true);
        }

        private void UpdateListView(JObject jObj)
        {
            // Cast to JArray, so course_data must be an array.
            var item = jObj["course_data"];
            var items = JsonConvert.DeserializeObject<ObservableCollection<CourseData>>(((JArray)item).ToString());

            _CourseWisebatchList.Clear();
            _batchList.Clear();

            foreach (CourseData data in items)
            {
                foreach (Batch batch in data.batch)
                {
                    // For example, course "Physics" with batch "A" is shown as "Physics - A".
                    batch.CourseAndBatch = data.course_name + " - " + batch.batch_name;
                    batch.CourseId = data.id;
                    _batchList.Add(batch);
                }
                _CourseWisebatchList.Add(data);
            }
        }

        private void UpdateSubjectList(JObject jObj)
        {
            // Each element gives a name and id; the old list is cleared first.
            JArray data = (JArray)jObj["data"];
            _subjectlist.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                Batch batch = new Batch();
                JObject jData = (JObject)((JArray)jObj["data"]).ElementAt(i);
                batch.CourseAndBatch = (string)jData["name"];
                batch.id = (string)jData["id"];
                _subjectlist.Add(batch);
            }

            // Resetting the label and id means a subject from the previous course is never sent;
            // checkvalidations rejects the "Select Subject" text.
            lblAddhomeWorkSubjectName.Text = "Select Subject";
            subjectId = "";
        }

        private void requestgetCourseAndBatch()
        {
            var wsCallObj = new CallWebService();
            // The GET reply arrives under MesCourseWiseBatchList and is handled by the first
            // subscription in OnAppearing.
            wsCallObj.wsCallGet("/master/courseBatchList", AddHomeWork.MesCourseWiseBatchList, true, true);
        }

        private void StkCourseTapped(object sender, EventArgs e)
        {
            if (_batchList.Count != 0)
            {
                lblCourseErrorMessage.Text = " ";
                // The key passed in matches the subscription that takes the chosen batch.
                PopupNavigation.PushAsync(new AddHomeWorkCourseNamePopupPage(AddHomeWork.MesCourseWiseBatchList, Constants.SelectCourse, _batchList), true);
            }
            else
            {
                lblCourseErrorMessage.Text = "Course List is empty.";
            }
        }

        private void StkSubjectTapped(object sender, EventArgs e)
        {
            lblSubjectErrorMessage.Text = " ";
            // Compares with the placeholder text; while the label still reads it, only an alert is
            // shown. The subject popup opens even if the subject list is empty.
            if ((lblAddhomeWorkCourseName.Text) == "Select Course-Select Batch")
            {
                DisplayAlert(Constants.project_name, Constants.SelectCourseListFirst, "OK");
            }
            else
            {
                PopupNavigation.PushAsync(new AddHomeWorkCourseNamePopupPage(SubjectList, Constants.SelectSubject, _subjectlist), true);
            }
        }

        protected override void OnDisappearing()
        {
            // All five subscriptions are removed; OnAppearing adds them again, so handlers do not
            // pile up.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, MesCourseWiseBatchList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, SubjectList);
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, SaveHomeWork);
            MessagingCenter.Unsubscribe<AddHomeWorkCourseNamePopupPage, Batch>(this, MesCourseWiseBatchList);
            MessagingCenter.Unsubscribe<AddHomeWorkCourseNamePopupPage, Batch>(this, SubjectList);
        }

        /// <summary>
        /// On iOS it checks only camera permission; on Android it checks storage, then camera. Any
        /// denial returns with no message, and other platforms skip the checks. Exceptions are
        /// swallowed because the method is async void.
        /// </summary>
        private static async void AttachmentTapped()
        {
            try
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    var CameraPermissionStatus = await Utility.CheckPermissions(Permission.Camera, "To attach image camera permission is required.");
                    if (CameraPermissionStatus != PermissionStatus.Granted)
                    {
                        return;
                    }
                }
                else if (Device.RuntimePlatform == "Android")
                {
                    var StoragePermissionStatus = await Utility.CheckPermissions(Permission.Storage, "To attach image storage permission is required.");
                    if (StoragePermissionStatus != PermissionStatus.Granted)
                    {
                        return;
                    }

                    var CameraPermissionStatus = await Utility.CheckPermissions(Permission.Camera, "To attach image camera permission is required.");
                    if (CameraPermissionStatus != PermissionStatus.Granted)
                    {
                        return;
                    }
                }
                refAttachmentErrorMsg.Text = " ";
                // The error label is cleared only after the permissions pass.
                await PopupNavigation.PushAsync(new CameraGalleryPopupPage(false, false), true);
            }
            catch (Exception)
            {
                
            }
        }

        public static void setAttachments()
        {
            try
            {
                if (AttachmentImage.imgFile != null)
                {
                    // With a limit of 3 and 2 images attached, 2 + 1 <= 3 allows the add; with 3
                    // attached, the limit message is shown.
                    if (imgList.Count + 1 <= Constants.attachmentCount)
                    {
                        var imgsplit = AttachmentImage.imgFile.Path;
                        // The extension is the text after the last dot; a path with no dot yields
                        // the whole path and is rejected. The jpg, jpeg and png checks ignore
                        // case.
                        var ext = imgsplit.Split('.').Last();
                        if ((ext.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) || ext.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase) || ext.Equals("png", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            imgList.Add(AttachmentImage.imgFile);
                        }
                        else
                        {
                            refAttachmentErrorMsg.Text = "Please upload attachment with .jpeg or .png extension";
                        }

                    }
                    else
                    {
                        refAttachmentErrorMsg.Text = "Attachment limit exceeded.";
                    }
                    // The tiles are rebuilt whether or not the image was added.
                    ReGenrateAttachmentsList();
                }
            }
            catch (Exception)
            {
            }
        }

        public static void ReGenrateAttachmentsList()
        {
            // Rebuilding runs on the main thread because it changes layout children; each image
            // tile is given its list index.
            Device.BeginInvokeOnMainThread(() => {
                refAttachmentStacklayout.Children.Clear();
            for (var i = 0; i < imgList.Count; i++)
            {
                Utility.AddAttachmentWithDelete(refAttachmentStacklayout, imgList[i].Path, i, "");
            }
            // Shows the "+" tile only while fewer than Constants.attachmentCount images are
            // attached; setAttachments checks the same limit.
            if (imgList.Count < Constants.attachmentCount)
            {
                addPlusImageContainer();
            }
            });
        }

        void SaveHomeWorkButtonTapped(object sender, EventArgs e)
        {
            try
            {
                // Posting only happens when every check passes; exceptions are swallowed.
                var valid = checkvalidations();

                if (valid)
                {
                    CallWebService();
                }
            }
            catch (Exception)
            {
            }
        }

        private void CallWebService()
        {
            var wsCallObj = new CallWebService();
            JArray attechments = new JArray();
            // Each image is sent as its album path and local path strings; the file contents are
            // not read here.
            foreach (MediaFile file in imgList)
            {
                JObject document = new JObject();
                document.Add("albumpath", file.AlbumPath);
                document.Add("path", file.Path);
                attechments.Add(document);
            }
            // Both dates are sent as day-month-year with two-digit day and month; the reply comes
            // back under SaveHomeWork.
            wsCallObj.wsCallPost(RequestParameter.addHomeWork(batchId, subjectId, lblAddhomeWorktitle.Text, lblAddhomeWorkdescription.Text, formateDate(pickerFromDate.Date), formateDate(pickerToDate.Date), attechments), "/homework/addhomework", AddHomeWork.SaveHomeWork, true, true);
        }

        private string formateDate(DateTime date)
        {
            return string.Format("{0:dd-MM-yyyy}", date);
        }

        void datePicker_DateSelectedfromCalender(object sender, DateChangedEventArgs e)
        {
            DateTime date = pickerFromDate.Date;
            var date1 = string.Format("{0:dd MMM, yyyy}", date);
            lblAddhomeWorkStartDate.Text = date1;
            // Choosing a start date moves the due date, picker and label, to the next day.
            tommrow = pickerFromDate.Date.AddDays(1);
            pickerToDate.MinimumDate = tommrow;
            pickerToDate.Date = tommrow;

            var date2 = string.Format("{0:dd MMM, yyyy}", tommrow);
            lblAddhomeWorkDueDate.Text = date2;
        }

        void datePicker_DateSelectedtoCalender(object sender, DateChangedEventArgs e)
        {
            // Only the label changes; tommrow and the start date stay as they were.
            DateTime date = pickerToDate.Date;
            var date1 = string.Format("{0:dd MMM, yyyy}", date);
            lblAddhomeWorkDueDate.Text = date1;
        }

        /*
         * this method is to check the validations for fields on Add home work page and return the value accordingly
         */
        private bool checkvalidations()
        {
            // Checks run in order and stop at the first failure, which shows that field's message
            // and blanks the others. The date checks use alerts instead, and attachments are
            // optional.
            if (string.IsNullOrWhiteSpace(lblAddhomeWorkCourseName.Text) || lblAddhomeWorkCourseName.Text.Equals("Select Course-Select Batch"))
            {
                lblCourseErrorMessage.Text = Constants.CourseField;
                lblSubjectErrorMessage.Text = " ";
                lblTitleErrorMessage.Text = " ";
                lblDescriptionErrorMessage.Text = " ";
                return false;
            }
            if (string.IsNullOrWhiteSpace(lblAddhomeWorkSubjectName.Text) || lblAddhomeWorkSubjectName.Text.Equals("Select Subject"))
            {
                lblSubjectErrorMessage.Text = Constants.SubjectField;
                lblCourseErrorMessage.Text = " ";
                lblTitleErrorMessage.Text = " ";
                lblDescriptionErrorMessage.Text = " ";
                return false;
            }
            if (string.IsNullOrWhiteSpace(lblAddhomeWorktitle.Text))
            {
                lblTitleErrorMessage.Text = Constants.TitleField;
                lblCourseErrorMessage.Text = " ";
                lblSubjectErrorMessage.Text = " ";
                lblDescriptionErrorMessage.Text = " ";
                return false;
            }
            if (string.IsNullOrWhiteSpace(lblAddhomeWorkdescription.Text))
            {
                lblDescriptionErrorMessage.Text = Constants.DescriptionField;
                lblCourseErrorMessage.Text = " ";
                lblSubjectErrorMessage.Text = " ";
                lblTitleErrorMessage.Text = " ";
                return false;
            }
            if (string.IsNullOrWhiteSpace(lblAddhomeWorkStartDate.Text))
            {
                DisplayAlert("Alert", "StartDate field cannot be empty!", "Ok");
                return false;
            }
            if (string.IsNullOrWhiteSpace(lblAddhomeWorkDueDate.Text))
            {
                DisplayAlert("Alert", "DueDate field cannot be empty!", "Ok");
                return false;
            }
            // Clears any attachment message on success.
            lblAttachmentErrorMessage.Text = "";
            return true;
        }

        void lblAddhomeWorktitle_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the title moves the cursor to the description.
            lblAddhomeWorkdescription.Focus();
        }
    }
}
