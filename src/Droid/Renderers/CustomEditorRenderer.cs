/*
 * Removes the default Android background from a CustomEditor's native text field and shows the
 * element's placeholder text and color as the native hint. The values are read once, when the
 * element is attached.
 */
using Velvetec.CustomControls;
using Velvetec.Droid.Renderers;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]

namespace Velvetec.Droid.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {
                Control.Background = null;
                // The cast throws for a plain Editor, but the export attribute maps this renderer
                // to CustomEditor.
                var element = (CustomEditor)Element;
                Control.Hint = element.Placeholder;
                Control.SetHintTextColor(element.PlaceholderColor.ToAndroid());
            }
        }

    }
}
