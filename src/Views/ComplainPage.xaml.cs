/*
 * Code-behind for the complaint page; its constructor only builds the layout defined in XAML.
 */
using Velvetec.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComplainPage : ContentPage
    {
        public ComplainPage()
        {
            InitializeComponent();
        }
    }
}
