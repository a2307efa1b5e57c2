// Stand-in for SkiaSharp.Views.Forms' SKCanvasView (the package is not served here): a view with a
// drawing surface; nothing is drawn headless. SkiaRate's RatingView derives from it.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }
    }
}
