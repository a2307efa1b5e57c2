using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    /// <summary>
    /// One fee record of FeesPage: category and amount; a tap on the row (IsLayoutVisible) opens its details.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryItemCell : ViewCell
    {
        public HistoryItemCell()
        {
            InitializeComponent();
        }
    }
}
