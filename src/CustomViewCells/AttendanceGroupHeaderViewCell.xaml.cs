using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    /// <summary>Course header of AttendancePage's grouped batch list (AttendanceGroupModel.course_name).</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendanceGroupHeaderViewCell : ViewCell
    {
        public AttendanceGroupHeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
