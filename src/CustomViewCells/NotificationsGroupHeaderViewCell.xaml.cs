using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsGroupHeaderViewCell : ViewCell
    {
        /// <summary>
        /// Builds the grey header row of one day; its label binds the group's Date.
        /// </summary>
        public NotificationsGroupHeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
