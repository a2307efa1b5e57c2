using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    /// <summary>One chapter of an exam's syllabus list; binds chapter_name.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyllabusItemViewCell : ViewCell
    {
        public SyllabusItemViewCell()
        {
            InitializeComponent();
        }
    }
}
