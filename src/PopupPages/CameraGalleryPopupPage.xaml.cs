using System;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Velvetec.Models;
using Velvetec.Views;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    /// <summary>
    /// Takes a photo or picks one from the gallery into AttachmentImage.imgFile, then hands it to
    /// the page that opened it: the student's photo on UserRegistrationPage, else the homework
    /// attachments (EditHomeWork's while App.isFromEditHomework, AddHomeWork's otherwise).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraGalleryPopupPage : PopupPage
    {
        readonly bool isUserImage;

        public CameraGalleryPopupPage(bool isUserImage = false, bool isCameraOnly = false)
        {
            InitializeComponent();
            this.isUserImage = isUserImage;
            btnGallery.IsVisible = !isCameraOnly;
        }

        async void Camera_Clicked(object sender, EventArgs e) => await Choose(CrossMedia.Current.TakePhotoAsync());

        async void Gallery_Clicked(object sender, EventArgs e) => await Choose(CrossMedia.Current.PickPhotoAsync());

        async void Cancel_Clicked(object sender, EventArgs e) => await PopupNavigation.PopAsync(true);

        async Task Choose(Task<MediaFile> pick)
        {
            var file = await pick;
            await PopupNavigation.PopAsync(true);
            if (file == null)
            {
                return;
            }
            AttachmentImage.imgFile = file;
            if (isUserImage)
            {
                UserRegistrationPage.setImage();
            }
            else if (App.isFromEditHomework)
            {
                EditHomeWork.setAttachments();
            }
            else
            {
                AddHomeWork.setAttachments();
            }
        }
    }
}
