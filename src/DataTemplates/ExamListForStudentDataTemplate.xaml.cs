using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.DataTemplates
{
    /// <summary>One exam of ExamListForStudentPage's carousel: its subjects (ExamsSubjectsDatum.subjects) and total percentage.</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamListForStudentDataTemplate : ContentView
    {
        public ExamListForStudentDataTemplate()
        {
            InitializeComponent();
        }
    }
}
