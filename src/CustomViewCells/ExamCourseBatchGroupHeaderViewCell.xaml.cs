/*
 * Code-behind for a list cell used as a group header; it only loads its compiled XAML layout.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamCourseBatchGroupHeaderViewCell : ViewCell
    {
        public ExamCourseBatchGroupHeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
