/*
 * Gives a CustomStackLayout a GradientDrawable background whose look is chosen by the element's
 * ClassId. A fixed set of ClassId values selects hard-coded stroke widths, stroke colors and
 * corner radii. Any other ClassId, including none, uses the element's own Stroke, StrokeColor,
 * CornerRadius and BackgroundColor. The drawable is built on each element change and is not
 * updated when those properties change later.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Velvetec;
using Velvetec.CustomControls;
using Velvetec.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(CustomStackLayout), typeof(CustomStackLayoutRenderer))]
namespace Velvetec.Droid.Renderers
{
    public class CustomStackLayoutRenderer : VisualElementRenderer<CustomStackLayout>
    {
        GradientDrawable _normal;
        public CustomStackLayoutRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomStackLayout> e)
        {
            base.OnElementChanged(e);
            // A fresh drawable each time keeps settings from an earlier element from carrying
            // over.
            _normal = new GradientDrawable();

            if (e.NewElement != null)
            {
                // The comparisons are exact and case-sensitive, and the first match wins.
                if (e.NewElement.ClassId == "AttendanceChildLayout")
                {
                    _normal.SetStroke(1, Color.FromHex("#c2c6c7").ToAndroid());
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    _normal.SetCornerRadius(3);
                    Background = _normal;
                }
                else if (e.NewElement.ClassId == "TakeAttendanceBottomLayout")
                {
                    _normal.SetStroke(1, Color.FromHex("#c2c6c7").ToAndroid());
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    _normal.SetCornerRadius(3);
                    Background = _normal;
                }
                else if (e.NewElement.ClassId == "FilterButtonLayout")
                {
                    // There is no SetColor here, so only the border is drawn and the fill stays
                    // transparent.
                    _normal.SetCornerRadius(7);
                    _normal.SetStroke(3, Color.FromHex("#414656").ToAndroid());
                    Background = _normal;
                }
                else if (e.NewElement.ClassId == "FilterButtonLayoutNotSelected")
                {
                    _normal.SetCornerRadius(7);
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    Background = _normal;
                }
                else if (e.NewElement.ClassId == "HomePageLayout")
                {
                    _normal.SetCornerRadius(7);
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    // An 8-pixel transparent stroke adds no visible border around the filled
                    // shape.
                    _normal.SetStroke(8, Color.Transparent.ToAndroid());
                    Background = _normal;
                }
                else if (e.NewElement.ClassId == "SyllabusPage")
                {
                    _normal.SetCornerRadius(25);
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    _normal.SetStroke(3, Color.FromHex("#949ca0").ToAndroid());
                    Background = _normal;
                }
                else
                {
                    // Stroke is truncated to an int, so 1.7 gives a 1-pixel stroke. The drawable
                    // reads CornerRadius as raw pixels, not density-independent units.
                    _normal.SetStroke((int)e.NewElement.Stroke, e.NewElement.StrokeColor.ToAndroid());
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    _normal.SetCornerRadius((float)e.NewElement.CornerRadius);
                    Background = _normal;
                }
            }
        }
    }

}
