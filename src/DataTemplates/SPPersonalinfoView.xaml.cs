/*
 * Code-behind for a Xamarin.Forms content view whose XAML is compiled at build time.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.DataTemplates
{
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class SPPersonalinfoView : global::Xamarin.Forms.ContentView
	{
		public SPPersonalinfoView ()
		{
			// Builds the child elements declared in the paired XAML; skipping it leaves the view
			// empty.
			InitializeComponent ();
		}
    }
}
