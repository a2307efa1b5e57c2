// Stand-in for ProgressRingControl.Forms.Plugin's ProgressRing (the package is not served here): a
// ProgressBar (Progress 0..1) with the ring's colours and thickness.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : ProgressBar
    {
        public static readonly BindableProperty RingThicknessProperty = BindableProperty.Create(nameof(RingThickness), typeof(double), typeof(ProgressRing), 5d);
        public static readonly BindableProperty RingBaseColorProperty = BindableProperty.Create(nameof(RingBaseColor), typeof(Color), typeof(ProgressRing), Color.Gray);
        public static readonly BindableProperty RingProgressColorProperty = BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Accent);

        public double RingThickness { get => (double)GetValue(RingThicknessProperty); set => SetValue(RingThicknessProperty, value); }
        public Color RingBaseColor { get => (Color)GetValue(RingBaseColorProperty); set => SetValue(RingBaseColorProperty, value); }
        public Color RingProgressColor { get => (Color)GetValue(RingProgressColorProperty); set => SetValue(RingProgressColorProperty, value); }
    }
}
