using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// ProgressBar whose renderer tints the bar with ProgressColor.
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(CustomProgressBar), Color.Default);

        public Color ProgressColor
        {
            get { return (Color)GetValue(ProgressColorProperty); }
            set { SetValue(ProgressColorProperty, value); }
        }
    }
}
