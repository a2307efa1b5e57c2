namespace Velvetec.CustomViewCells
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Specialities view cell group header.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPGroupHeaderViewCell: ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Velvetec.CustomViewCells.SPGroupHeaderViewCell"/> class.
        /// </summary>
        public SPGroupHeaderViewCell()
        {
            // Loads the compiled XAML: a 40-unit shaded bar whose label binds Course_Name from the
            // group's context.
            InitializeComponent();
        }
    }
}
