namespace Velvetec.CustomViewCells {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PESelectQueItemViewCell : global::Xamarin.Forms.ViewCell {
        public static long current_timestamp;
        public static long previous_timestamp;
        
        public PESelectQueItemViewCell() {
            this.InitializeComponent();
        }
        
        private void ChildLayout_Tapped(object sender, System.EventArgs e) {
            current_timestamp = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            if (((current_timestamp - previous_timestamp) 
                        > 200)) {
                global::Velvetec.Models.PESelectQueItemModel navigateTestQueDataItem = (this.BindingContext as global::Velvetec.Models.PESelectQueItemModel);
                global::Xamarin.Forms.MessagingCenter.Send<PESelectQueItemViewCell, global::Velvetec.Models.PESelectQueItemModel>(this, "TopicClicked", navigateTestQueDataItem);
                previous_timestamp = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            }
        }
        
        /// <summary>
        /// Not debounced. It sends the same message as a row tap, so subscribers cannot tell the
        /// two apart.
        /// </summary>
        private void ItemIcon_Tapped(object sender, System.EventArgs e) {
            global::Velvetec.Models.PESelectQueItemModel navigateTestQueDataItem = (this.BindingContext as global::Velvetec.Models.PESelectQueItemModel);
            global::Xamarin.Forms.MessagingCenter.Send<PESelectQueItemViewCell, global::Velvetec.Models.PESelectQueItemModel>(this, "TopicClicked", navigateTestQueDataItem);
        }
    }
}
