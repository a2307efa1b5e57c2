/*
 * Code-behind for an exam item list cell that publishes a tap on its layout, together with the
 * bound item, through MessagingCenter.
 */
using Velvetec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.CustomViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamCourseBatchItemViewCell : ViewCell
    {
        public ExamCourseBatchItemViewCell()
        {
            InitializeComponent();
        }

        void ExamChildLayout_Tapped(object sender, System.EventArgs e)
        {
            var model = BindingContext as ExamItemModel;
            // Receivers must subscribe with this exact sender type, payload type and message name;
            // model is null if the BindingContext is not an ExamItemModel.
            MessagingCenter.Send<ExamCourseBatchItemViewCell, ExamItemModel>(this, "ExamChildLayoutClicked", model);
        }
    }
}
