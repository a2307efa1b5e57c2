/*
 * A list cell that, when tapped, broadcasts its bound attendance item through MessagingCenter so
 * listeners can react without holding a reference to the cell.
 */
using Velvetec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvetec.CustomViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceItemViewCell : ViewCell
    {

        public AttendanceItemViewCell()
        {
            InitializeComponent();
        }



        void ChildLayout_Tapped(object sender, System.EventArgs e)
        {
            // A BindingContext of any other type becomes null here, and the null is still sent.
            AttendanceItemModel model = (BindingContext as AttendanceItemModel);

            // Subscribers receive this only if they use the same sender type, argument type and
            // message name.
            MessagingCenter.Send<AttendanceItemViewCell, AttendanceItemModel>(this, "ChildLayoutClicked", model);


        }

    }

}
