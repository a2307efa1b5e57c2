/*
 * Renders the shared Circle element on Android through a CircleView that is created once per
 * renderer and repainted whenever any property of the element changes. The view gets the screen
 * density and a reference to the element, so it can read the element's current values each time it
 * draws.
 */
using Android.Content;
using Velvetec.CustomControls;
using Velvetec.Droid.Controls;
using Velvetec.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Circle), typeof(CircleRenderer))]

namespace Velvetec.Droid.Renderers
{
    public class CircleRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<Circle, CircleView>
    {

        public CircleRenderer(Context context) : base(context)
        {
            // A ViewGroup skips its own drawing by default; this turns drawing back on for the
            // renderer.
            SetWillNotDraw(false);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Circle> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var shapeView = new CircleView(Resources.DisplayMetrics.Density, this.Context)
                    {
                        ShapeView = Element as Circle
                    };
                    SetNativeControl(shapeView);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            Control.Invalidate();
        }
    }
}
