using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// ProgressBar whose renderer tints the bar with ProgressColor (inherited from ProgressBar).
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
    }
}
