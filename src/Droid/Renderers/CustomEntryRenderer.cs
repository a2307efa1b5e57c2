/*
 * Sets up the native text field for a CustomEntry. It removes the default background, maps the
 * element's ReturnType to an Android keyboard action, and passes that keyboard action back to the
 * element as Completed. An entry whose ClassId is "AttendanceChildLayout" also gets a bordered
 * background with rounded corners, filled with the element's background color.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Velvetec.CustomControls;
using Velvetec.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ReturnType = Velvetec.CustomControls.ReturnType;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Velvetec.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        /// <summary>
        /// Rebuilt on every element change, so a drawable made for an earlier element is not
        /// reused.
        /// </summary>
        GradientDrawable _normal;
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            _normal = new GradientDrawable();

            var entry = (CustomEntry)Element;
            if (Control != null)
            {
                Control.Background = null;
                SetReturnType((CustomEntry)Element);
                // Removing the handler before adding it keeps exactly one handler attached when
                // OnElementChanged runs again for the same native control.
                Control.EditorAction -= OnEditorAction;
                Control.EditorAction += OnEditorAction;
                // The comparison is exact and case-sensitive.
                if (e.NewElement.ClassId == "AttendanceChildLayout")
                {
                    _normal.SetCornerRadius(3);
                    _normal.SetColor(e.NewElement.BackgroundColor.ToAndroid());
                    _normal.SetStroke(1, Color.FromHex("#c2c6c7").ToAndroid());
                    // The drawable goes on the renderer view itself, not on Control, so the border
                    // wraps the whole renderer.
                    Background = _normal;
                }
            }
        }

        void OnEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs args)
        {
            var entry = (CustomEntry)Element;
            // Only Next keeps focus, so the keyboard can move on to the next field. Every other
            // return type drops focus first. Completed is raised in all cases.
            if (entry.ReturnType != ReturnType.Next)
            {
                entry.Unfocus();
            }
            entry.InvokeCompleted();
        }

        void SetReturnType(CustomEntry entry)
        {

            // Any value not listed, including an unset one, falls to Done, so the keyboard always
            // shows some action.
            switch (entry.ReturnType)
            {
                case ReturnType.Go:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Go;
                    Control.SetImeActionLabel("Go", Android.Views.InputMethods.ImeAction.Go);
                    break;
                case ReturnType.Next:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Next;
                    Control.SetImeActionLabel("Next", Android.Views.InputMethods.ImeAction.Next);
                    break;
                case ReturnType.Send:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Send;
                    Control.SetImeActionLabel("Send", Android.Views.InputMethods.ImeAction.Send);
                    break;
                case ReturnType.Search:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
                    Control.SetImeActionLabel("Search", Android.Views.InputMethods.ImeAction.Search);
                    break;
                default:
                    Control.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                    Control.SetImeActionLabel("Done", Android.Views.InputMethods.ImeAction.Done);
                    break;
            }
        }
    }
}
