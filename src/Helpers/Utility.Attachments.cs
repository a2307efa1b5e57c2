using Velvetec.Views;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// Adds one attachment tile (the image and a delete mark) to a homework page's row. Delete
        /// takes the image out of the page's list (EditHomeWork's while App.isFromEditHomework,
        /// else AddHomeWork's) and redraws the row.
        /// </summary>
        public static void AddAttachmentWithDelete(StackLayout layout, string path, int index, string classId = null)
        {
            double side = (App.ScreenWidth - 40 - 5) / 4;
            var delete = new Label { Text = "X", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(4, 0) };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                var images = App.isFromEditHomework ? EditHomeWork.imgList : AddHomeWork.imgList;
                if (index < images.Count)
                {
                    images.RemoveAt(index);
                }
                if (App.isFromEditHomework)
                {
                    EditHomeWork.ReGenrateAttachmentsList();
                }
                else
                {
                    AddHomeWork.ReGenrateAttachmentsList();
                }
            };
            delete.GestureRecognizers.Add(tap);
            layout.Children.Add(new Grid
            {
                ClassId = classId ?? index.ToString(),
                Margin = new Thickness(2.5, 0),
                HeightRequest = side,
                WidthRequest = side,
                Children = { new Image { Source = path, Aspect = Aspect.AspectFill }, delete }
            });
        }
    }
}
