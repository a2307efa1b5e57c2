using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// Entry whose keyboard action key comes from the app's own ReturnType (hiding Entry.ReturnType).
    /// The renderer calls InvokeCompleted when that key is pressed.
    /// </summary>
    public class CustomEntry : Entry
    {
        public new static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(CustomEntry), ReturnType.Done);

        public new ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        /// <summary>
        /// Raises Completed, as the keyboard's action key does.
        /// </summary>
        public void InvokeCompleted()
        {
            SendCompleted();
        }
    }
}
