namespace Velvetec.CustomViewCells
{
    using System;
    using Velvetec.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Sp item view cell.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPItemViewCell: ViewCell
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="Velvetec.CustomViewCells.SPItemViewCell"/> class.
        /// </summary>
        public SPItemViewCell()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Raised by the row's tap recognizer in the XAML.
		/// </summary>
		void SPChildLayout_Tapped(object sender, EventArgs e)
		{
			var model = BindingContext as SPItemModel;
			// Subscribers must match sender type SPItemViewCell and this exact message name; a
			// context that isn't SPItemModel is sent as null.
			MessagingCenter.Send(this, "SPChildLayoutClicked", model);
		}
	}
}
