/*
 * Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyllabusPage : ContentPage
    {
        public SyllabusPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
