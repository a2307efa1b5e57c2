using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// Label whose renderer picks a font from ClassId ("Gujarati" or another).
    /// </summary>
    public class CustomLabel : Label
    {
    }
}
