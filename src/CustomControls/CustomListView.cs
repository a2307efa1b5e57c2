using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// ListView used by the popups and pages; it adds nothing.
    /// </summary>
    public class CustomListView : ListView
    {
    }
}
