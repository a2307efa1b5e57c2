/*
 * Lets a user edit the homework held in HomeworkPage.selectedItem and save it to the server. The
 * constructor copies that item into the title, description, date labels and pickers, and loads its
 * image paths into the static imgList. Static references to this page's attachment strip and error
 * label let the static methods redraw the strip, open the camera or gallery popup and add a picked
 * file without a page instance. Saving validates the fields, then posts to
 * "/homework/edithomework" under the SaveHomeWork key. The reply is handled by the subscription
 * made in OnAppearing, which updates the selected item and pops the page.
 */
using Velvetec.CustomControls;
using Velvetec.Helpers;
using Velvetec.Models;
using Velvetec.PopupPages;
using Velvetec.WebServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SkiaRate;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditHomeWork : ContentPage
    {
        /// <summary>
        /// The same key is passed to wsCallPost and used to subscribe and unsubscribe, so the reply
        /// handler in OnAppearing is tied to this request by it.
        /// </summary>
        public const string SaveHomeWork = "SavehomeWork";
        /// <summary>
        /// These three are static and shared by every instance, and each new page overwrites them.
        /// The static methods below always act on the most recently constructed page.
        /// </summary>
        public static StackLayout refAttachmentStacklayout;
        public static Label refAttachmentErrorMsg;
        public static List<MediaFile> imgList = new List<MediaFile>();

        public EditHomeWork()
        {
            InitializeComponent();
            App.isFromEditHomework = true;
            refAttachmentStacklayout = EditStkAddImageContainer;
            refAttachmentErrorMsg = lblEditErrorMessage;
            // Course and batch are joined with no separator and the subject follows a dash: course
            // "10", batch "A" and subject "Math" give "10A-Math".
            lblEditstdwithsubject.Text = HomeworkPage.selectedItem.course_name + HomeworkPage.selectedItem.batch_name + "-" + HomeworkPage.selectedItem.subject_name;
            lblWdithomeWorktitle.Text = HomeworkPage.selectedItem.title;
            lblEdithomeWorkdescription.Text = HomeworkPage.selectedItem.description;
            setHomeworkAndDueDate();
            // The static list still holds the previous page's attachments, so it is emptied before
            // this item's images are added.
            imgList.Clear();
            if (HomeworkPage.selectedItem.images.Count != 0)
            {
                foreach (string img in HomeworkPage.selectedItem.images)
                {
                    // Existing server images are kept only as their trimmed path, and every other
                    // constructor argument is null.
                    imgList.Add(new MediaFile(img.Trim(), null, null, null));
                    // The redraw is queued for the main thread on each pass; every redraw clears
                    // the strip and draws the whole list.
                    ReGenrateAttachmentsList();
                }
            }
            else
            {
                // With no images there is nothing to redraw, so only the add tile is placed in the
                // strip.
                addPlusImageContainer();

            }


        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribed here and removed in OnDisappearing, so only a visible page reacts to the
            // save reply. The page pops on a 200 reply, and the selected homework is refreshed
            // when it holds a homework array; any other reply is told and the edit stays.
            MessagingCenter.Subscribe<CallWebService, JObject>(this, SaveHomeWork, async (sender, jobj) =>
            {
                // The reply must carry a numeric "code"; only exactly 200 counts as success.
                if ((int)jobj["code"] == 200)
                {
                    JArray lstHomeworks = jobj["data"]["homework"] as JArray;
                    if (lstHomeworks != null)
                    {
                        // Only the first element of the returned homework array is used.
                        HomeWork homework = JsonConvert.DeserializeObject<HomeWork>(lstHomeworks[0].ToString());
                        // When the "IsTeacher" property was never stored, neither the teacher flag
                        // nor the student flag is set.
                        if (Application.Current.Properties.ContainsKey("IsTeacher"))
                        {
                            if (SharedPref.LoadApplicationProperty<bool>("IsTeacher"))
                            {
                                homework.IsShowTeacher = true;
                            }
                            else
                            {
                                homework.IsShowStudent = true;
                                // Students see one flag image for status "Assigned" and the other
                                // flag image for any other status.
                                if (homework.assesment.homework_status.Equals("Assigned"))
                                {
                                    homework.assesment.imageset = "ic_flag_b.png";
                                }
                                else
                                {
                                    homework.assesment.imageset = "ic_flag_g.png";
                                }
                            }
                        }


                        // The display dates are rebuilt from the raw dates, so anything that reads
                        // HomeworkPage.selectedItem afterwards sees the saved version.
                        homework.homwork_formatted_date = Utility.getFormattedDateStr(homework.homework_date);
                        homework.due_formatted_date = Utility.getFormattedDateStr(homework.due_date);
                        HomeworkPage.selectedItem = homework;
                    }
                }
                else
                {
                    await DisplayAlert(Constants.project_name, "Something went wrong.", "OK");
                    return;
                }
                // This line is also reached on a 200 reply that has no homework array, so the page
                // still closes.
                await Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Accepts only the exact day-month-year shape with dashes and a four-digit year, parsed
        /// with the invariant culture. Any other shape throws a FormatException.
        /// </summary>
        private DateTime getDateObj(string date) => DateTime.ParseExact(date, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
        private String getDateStr(string date)
        {
            var dt = getDateObj(date);
            // No format provider is given, so the month abbreviation follows the current culture.
            return String.Format("{0:dd MMM, yyyy}", dt);
        }
        private void setHomeworkAndDueDate()
        {
            // If either stored date fails to parse, both labels and both pickers fall back to
            // today's date.
            try
            {
                lblEdithomeWorkStartDate.Text = getDateStr(HomeworkPage.selectedItem.homework_date);
                lblEdithomeWorkDueDate.Text = getDateStr(HomeworkPage.selectedItem.due_date);
                pickerFromDate.Date = getDateObj(HomeworkPage.selectedItem.homework_date);
                pickerToDate.Date = getDateObj(HomeworkPage.selectedItem.due_date);
            }
            catch (Exception)
            {
                DateTime dateTime = DateTime.Now.ToLocalTime();
                var strDateTime = string.Format("{0:dd MMM, yyyy}", dateTime);
                lblEdithomeWorkStartDate.Text = strDateTime;
                lblEdithomeWorkDueDate.Text = strDateTime;

                pickerFromDate.Date = dateTime;
                pickerToDate.Date = dateTime;
            }
        }
        void TitleEditor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CustomEntry entr = sender as CustomEntry;
            if (entr == null)
                return;
            var text = entr.Text;
            // A null text gives false here and clears the error. Writing the shortened text back
            // raises this handler again, so a pasted 103-character title is cut one character at a
            // time, three times, down to 100.
            if (text?.Length > 100)
            {
                text = text.Remove(text.Length - 1);

                entr.Text = text;
            }
            else
                lblEditTitleErrorMessage.Text = " ";
        }
        void DescriptionEditor_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            CustomEditor edr = sender as CustomEditor;
            if (edr == null)
                return;
            var text = edr.Text;

            // The same trimming applies here, with a limit of 255 characters.
            if (text?.Length > 255)
            {
                text = text.Remove(text.Length - 1);
                edr.Text = text;
            }
            else
                lblEditDescriptionErrorMessage.Text = " ";
        }
        void PickerToDate_Focused(object sender, FocusEventArgs e)
        {

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This pairs with the subscription in OnAppearing, so a page that is hidden or popped
            // no longer handles save replies.
            MessagingCenter.Unsubscribe<CallWebService, JObject>(this, SaveHomeWork);
        }
        private void EditHomeWorkButtonTapped(object sender, EventArgs e)
        {
            try
            {
                // The web call starts only after every field passes validation.
                if (checkvalidations())
                {
                    CallWebService();
                }
            }
            catch (Exception)
            {
            }
        }
        public static void ReGenrateAttachmentsList()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Each attachment is drawn with its index in imgList, so a tile's delete action
                // refers to its position in the list. Redrawing after every change keeps those
                // indexes current.
                if (refAttachmentStacklayout.Children != null)
                    refAttachmentStacklayout.Children.Clear();
                for (int i = 0; i < imgList.Count; i++)
                {
                    Utility.AddAttachmentWithDelete(refAttachmentStacklayout, imgList[i].Path, i);
                }
                // The add tile is appended only while fewer than Constants.attachmentCount
                // attachments exist. That removes the way to add more once the limit is reached.
                if (imgList.Count < Constants.attachmentCount)
                {
                    addPlusImageContainer();

                }
            });
        }
        private void fromCalenderImageTapped(object sender, EventArgs e)
        {

        }
        private void toCalenderImageTapped(object sender, EventArgs e)
        {
            // The due-date picker's minimum is set to tomorrow before the picker is opened. Focus
            // is queued on the main thread.
            DateTime dateTime = DateTime.Now.ToLocalTime();
            pickerToDate.MinimumDate = dateTime.AddDays(1);
            Device.BeginInvokeOnMainThread(() =>
            {
                pickerToDate.Focus();
            });
        }

        private void datePicker_DateSelectedfromCalender(object sender, DateChangedEventArgs e)
        {
            // The label is always rebuilt from the picker's date, in the same "dd MMM, yyyy" form
            // used at load.
            var dateTime = pickerFromDate.Date;
            var strDateTime = string.Format("{0:dd MMM, yyyy}", dateTime);
            lblEdithomeWorkStartDate.Text = strDateTime;
        }
        private void datePicker_DateSelectedtoCalender(object sender, DateChangedEventArgs e)
        {
            var dateTime = pickerToDate.Date;
            var strDateTime = string.Format("{0:dd MMM, yyyy}", dateTime);
            lblEdithomeWorkDueDate.Text = strDateTime;
        }

        static void addPlusImageContainer()
        {
            // The tile side is (ScreenWidth − 45) / 4, so a screen width of 365 gives 80.
            CustomStackLayout attachmentContainer = new CustomStackLayout()
            {
                Margin = new Thickness(2.5, 0),
                Padding = new Thickness(1),
                Stroke = 0,
                StrokeColor = (Color)Application.Current.Resources["theme_primary"],
                Orientation = StackOrientation.Horizontal,
                HeightRequest = (App.ScreenWidth - 40 - 5) / 4,
                WidthRequest = (App.ScreenWidth - 40 - 5) / 4,
                BackgroundColor = Color.White
            };

            // A one-item RatingView is used only to draw the ic_add SVG path in the theme colour.
            // Its touch input is disabled, so taps go to the container's gesture recognizer.
            RatingView imgPlus = new RatingView()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Count = 1,
                Value = 1,
                EnableTouchEvents = false,
                InputTransparent = false,
                IsEnabled = false,
                StrokeWidth = 1,
                HeightRequest = 23,
                WidthRequest = 23,
                ColorOn = (Color)Application.Current.Resources["theme_primary"],
                Path = SVGPaths.ic_add
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => {
                AttachmentTapped();
            };
            attachmentContainer.Children.Add(imgPlus);
            attachmentContainer.GestureRecognizers.Add(tap);
            // The tile is added to whichever strip the static reference holds, which is the latest
            // page's strip.
            refAttachmentStacklayout.Children.Add(attachmentContainer);
        }

        public static async void AttachmentTapped()
        {
            try
            {
                // iOS asks only for camera permission. Android asks for storage and then camera.
                // Other platforms skip both checks, and any refusal returns before the popup
                // opens.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (await Utility.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Camera, "To attach image camera permission is required.") != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }

                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    if (await Utility.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Storage, "To attach image storage permission is required.") != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }
                    if (await Utility.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Camera, "To attach image camera permission is required.") != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        return;
                    }
                }
                // Any earlier attachment error is cleared before the picker popup opens.
                refAttachmentErrorMsg.Text = " ";
                await PopupNavigation.PushAsync(new CameraGalleryPopupPage());
            }
            catch (System.Exception)
            {

            }
        }
        public static void setAttachments()
        {
            try
            {
                // The picked file is read from AttachmentImage.imgFile. When it is null, nothing
                // is added and the strip is not redrawn.
                if (AttachmentImage.imgFile != null)
                {
                    // A file is accepted only while the list holds fewer than
                    // Constants.attachmentCount items.
                    if (imgList.Count + 1 <= Constants.attachmentCount)
                    {
                        // The extension is the text after the last dot. Both comparisons ignore
                        // case, so "PNG" and "Jpg" are accepted, while a path with no dot is
                        // compared whole and rejected.
                        string extension = AttachmentImage.imgFile.Path.ToString().Split('.').Last();
                        if (extension.Equals("jpg", StringComparison.CurrentCultureIgnoreCase) || extension.Equals("jpeg", StringComparison.CurrentCultureIgnoreCase) || extension.Equals("png", StringComparison.InvariantCultureIgnoreCase))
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
                    // The strip is redrawn whether the file was added, rejected for its type or
                    // refused by the limit.
                    ReGenrateAttachmentsList();
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Uses the same day-month-year-with-dashes form that getDateObj parses.
        /// </summary>
        private string formateDate(DateTime date) => String.Format("{0:dd-MM-yyyy}", date);
        private void CallWebService()
        {
            var fromDate = formateDate(pickerFromDate.Date);
            var callWebService = new CallWebService();
            var jarrayImg = new JArray();

            // Every attachment, old or newly picked, is sent as an albumpath and path pair.
            foreach (MediaFile img in imgList)
            {
                var jObj = new JObject();
                jObj.Add("albumpath", img.AlbumPath);
                jObj.Add("path", img.Path);
                jarrayImg.Add(jObj);
            }

            // The request carries the item's id, batch and subject, the edited title and
            // description, the due date and the image array.
            callWebService.wsCallPost(RequestParameter.editHomeWork(HomeworkPage.selectedItem.id, HomeworkPage.selectedItem.batch_id, HomeworkPage.selectedItem.subject_id, lblWdithomeWorktitle.Text, lblEdithomeWorkdescription.Text, formateDate(pickerToDate.Date), jarrayImg), "/homework/edithomework", SaveHomeWork, true, true);
        }
        private bool checkvalidations()
        {
            // Checks run in order: title, then description, then the due-date label. The first
            // failure stops the checks, and each field error clears the other field's message.
            if (string.IsNullOrWhiteSpace(lblWdithomeWorktitle.Text))
            {
                lblEditTitleErrorMessage.Text = Constants.TitleField;
                lblEditDescriptionErrorMessage.Text = "";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblEdithomeWorkdescription.Text))
            {
                lblEditDescriptionErrorMessage.Text = Constants.DescriptionField;
                lblEditTitleErrorMessage.Text = "";
                return false;
            }
            else if (string.IsNullOrWhiteSpace(lblEdithomeWorkDueDate.Text))
            {
                // The alert is not awaited, so false is returned while the dialog is still
                // showing.
                DisplayAlert(Constants.project_name, "DueDate field cannot be empty!", "Ok");
                return false;
            }
            else
            {
                lblEditErrorMessage.Text = "";
            }
            return true;
        }
    }
}
