/*
 * Holds one picked media file in a static slot shared by every user of the class.
 */
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class AttachmentImage
    {
        public static MediaFile imgFile { get; set; }
    }
}
