/*
 * Turns taps on a grouped-list header cell into MessagingCenter messages that carry the cell's
 * bound group model. The two tap handlers each drop a tap that comes within 200 of their last
 * accepted tap. Each handler keeps its own pair of static timestamps, so this window is shared by
 * every instance of the cell.
 */
namespace Velvetec.CustomViewCells {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PESelectQueGroupHeaderViewCell : global::Xamarin.Forms.ViewCell {
        /// <summary>
        /// Statics shared by all cells; the pair without the suffix belongs to the header tap and
        /// the pair ending in 1 to the icon tap.
        /// </summary>
        public static long current_timestamp;
        public static long previous_timestamp;
        public static long current_timestamp1;
        public static long previous_timestamp1;
        
        public PESelectQueGroupHeaderViewCell() {
            this.InitializeComponent();
        }
        
        private void SelectQueHeader_Tapped(object sender, System.EventArgs e) {
            current_timestamp = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            if (((current_timestamp - previous_timestamp) 
                        > 200)) {
                // If the binding context is not a PESelectQueGroupModel, the cast gives null and
                // null is still sent.
                global::Velvetec.Models.PESelectQueGroupModel groupModelDataItem = (this.BindingContext as global::Velvetec.Models.PESelectQueGroupModel);
                global::Xamarin.Forms.MessagingCenter.Send<PESelectQueGroupHeaderViewCell, global::Velvetec.Models.PESelectQueGroupModel>(this, "ChildLayoutClicked", groupModelDataItem);
                // Only accepted taps move the window: a tap 150 after one is dropped, and one 250
                // after passes.
                previous_timestamp = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            }
        }
        
        private void GroupIcon_Tapped(object sender, System.EventArgs e) {
            current_timestamp1 = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            if (((current_timestamp1 - previous_timestamp1) 
                        > 200)) {
                global::Velvetec.Models.PESelectQueGroupModel groupModelDataItem = (this.BindingContext as global::Velvetec.Models.PESelectQueGroupModel);
                // Mirrors the header handler but uses its own timestamps, so an icon tap is not
                // suppressed by a recent header tap.
                global::Xamarin.Forms.MessagingCenter.Send<PESelectQueGroupHeaderViewCell, global::Velvetec.Models.PESelectQueGroupModel>(this, "ChechBoxClicked", groupModelDataItem);
                previous_timestamp1 = global::Velvetec.Helpers.Utility.GetTimeStampOfCurentDateMilli();
            }
        }
    }
}
