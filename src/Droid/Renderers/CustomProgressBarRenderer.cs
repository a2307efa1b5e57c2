/*
 * Colors the native progress indicator of a CustomProgressBar with the element's ProgressColor.
 * This happens once, when the element is attached, so later ProgressColor changes are not applied
 * here.
 */
using Android.Content;
using Velvetec.CustomControls;
using Velvetec.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomProgressBar), typeof(CustomProgressBarRenderer))]
namespace Velvetec.Droid.Renderers
{
    public class CustomProgressBarRenderer : ProgressBarRenderer
    {
        public CustomProgressBarRenderer(Context con) : base(con) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {
                var element = (CustomProgressBar)Element;
                // Both a SrcIn color filter on the drawable and a tint list on the bar are set, so
                // the bar takes ProgressColor through either path.
                Control.ProgressDrawable.SetColorFilter(element.ProgressColor.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcIn);
                Control.ProgressTintList = Android.Content.Res.ColorStateList.ValueOf(element.ProgressColor.ToAndroid());
            }
        }
    }
}
