/*
 * Xamarin.Forms list cell whose layout is declared in its XAML, compiled at build time.
 */
namespace Velvetec.CustomViewCells
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsItemViewCell : ViewCell
    {
        public NotificationsItemViewCell()
        {
            // Loads the XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
