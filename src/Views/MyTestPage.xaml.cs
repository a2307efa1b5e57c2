/*
 * An empty page that only loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
 public partial class MyTestPage : ContentPage
 {
     public MyTestPage ()
     {
         InitializeComponent ();
     }
 }
}
