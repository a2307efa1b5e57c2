using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    /// <summary>The subject heading of an exam's syllabus list; binds subject_name.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyllabusGroupHeaderViewCell : ViewCell
    {
        public SyllabusGroupHeaderViewCell()
        {
            InitializeComponent();
        }
    }
}
