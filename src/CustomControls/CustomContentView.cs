using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// ContentView used by the fees list template; it adds nothing.
    /// </summary>
    public class CustomContentView : ContentView
    {
    }
}
