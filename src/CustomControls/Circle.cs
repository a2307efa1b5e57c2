using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// A round frame around its Content, drawn by the Android CircleRenderer with a Stroke wide
    /// border in StrokeColor and filled with FillColor.
    /// </summary>
    public class Circle : ContentView
    {
        public static readonly BindableProperty StrokeProperty = BindableProperty.Create(nameof(Stroke), typeof(double), typeof(Circle), 0d);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(Circle), Color.Default);
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(Circle), Color.Transparent);

        public double Stroke
        {
            get { return (double)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }
    }
}
