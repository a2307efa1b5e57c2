/*
 * Code-behind for a Xamarin.Forms ContentView whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamsResultNotDeclaredView : ContentView
    {
        public ExamsResultNotDeclaredView()
        {
            // Builds the controls declared in the paired XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
