/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled ahead of time; the constructor
 * builds its controls, and the handlers receive tap, list item selection and list item tap events.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEEditBlueprintPage : ContentPage
    {
        public PEEditBlueprintPage()
        {
            // Builds the controls declared in the XAML; fields for named elements stay null until
            // this runs.
            InitializeComponent();
        }

        async void ForAllChapterContainer_Tapped(object sender, EventArgs e)
        {
              }
        async void SubjectnameListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }

        async void SubjectnameListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {

        }

        async void Next_Tapped(object sender, EventArgs e)
        {
              }
    }
}
