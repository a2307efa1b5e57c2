using Android.Content;
using Velvetec.CustomControls;

namespace Velvetec.Droid.Controls
{
    /// <summary>
    /// The native view that CircleRenderer shows for a Circle (its FillColor, Stroke and
    /// StrokeColor). Views draw nothing on the headless platform, so it only holds its element.
    /// </summary>
    public class CircleView : Android.Views.View
    {
        public CircleView(float density, Context context) : base(context)
        {
        }

        public Circle ShapeView { get; set; }
    }
}
