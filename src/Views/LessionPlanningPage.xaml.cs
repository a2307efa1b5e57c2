using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// The lesson plan module of the menu and home tiles; the app has no lesson plans to show, so,
    /// like ComplainPage, it shows the no-records panel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessionPlanningPage : ContentPage
    {
        public LessionPlanningPage()
        {
            InitializeComponent();
        }
    }
}
