using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// DatePicker used by the forms; it adds nothing.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}
