// Stand-in for SkiaRate.Forms' RatingView (the package is not served here): Count shapes drawn from
// an SVG Path, Value of them filled with ColorOn (the app uses one full shape as an icon). Nothing
// is drawn headless; EnableTouchEvents comes from SKCanvasView as in the real control.
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace SkiaRate
{
    public class RatingView : SKCanvasView
    {
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(RatingView), 5);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(RatingView), 0d);
        public static readonly BindableProperty PathProperty = BindableProperty.Create(nameof(Path), typeof(string), typeof(RatingView));
        public static readonly BindableProperty ColorOnProperty = BindableProperty.Create(nameof(ColorOn), typeof(Color), typeof(RatingView), Color.Default);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(RatingView), 0f);

        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public string Path { get => (string)GetValue(PathProperty); set => SetValue(PathProperty, value); }
        public Color ColorOn { get => (Color)GetValue(ColorOnProperty); set => SetValue(ColorOnProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
    }
}
