using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// Button used for the timetable cells; it adds nothing.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
