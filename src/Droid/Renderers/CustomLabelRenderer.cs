/*
 * Loads a font from the app assets for CustomLabel text, chosen by the element's ClassId.
 * "Gujarati" in any letter case selects CHANDANA.TTF, and any other non-empty ClassId selects
 * times.ttf.
 */
using Android.Content;
using Android.Graphics;
using Velvetec.CustomControls;
using Velvetec.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomLabel), typeof(CustomLabelRenderer))]
namespace Velvetec.Droid.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                // Any exception, such as a missing asset file, is caught silently, and the label
                // keeps the typeface it had.
                try
                {
                    // A label with no ClassId keeps the platform's default typeface.
                    if (!string.IsNullOrEmpty(e.NewElement.ClassId))
                    {
                        if (e.NewElement.ClassId.Equals("Gujarati", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // A new Typeface is loaded from the assets for each label created.
                            var typefaces = Typeface.CreateFromAsset(global::Xamarin.Forms.Forms.Context.ApplicationContext.Assets, "CHANDANA.TTF");
                            Control.Typeface = typefaces;
                        }
                        else
                        {
                            var typefaces = Typeface.CreateFromAsset(global::Xamarin.Forms.Forms.Context.ApplicationContext.Assets, "times.ttf");
                            Control.Typeface = typefaces;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
