using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// Editor without the native underline; the renderer shows Placeholder in PlaceholderColor.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}
