/*
 * Caps two entry fields at three characters by dropping the last character whenever a text change
 * leaves more.
 */
using System.Collections.Generic;
using Velvetec.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
    public partial class PEExamPage : ContentPage
    {
        protected void TimeSurationChanged(object sender, TextChangedEventArgs e)
        {
            var view = sender as CustomEntry;
            string text = view.Text;
            if (text.Length > 3)
            {
                // Setting Text raises TextChanged again, so a five-character paste shrinks to
                // four, then three, one character per call.
                view.Text = text.Remove(text.Length - 1);
            }
        }
        private void noofQuesChanged(object sender, TextChangedEventArgs e)
        {
           var view = sender as CustomEntry ;
            string text = view.Text;
            if (text.Length > 3)
            {
                // Same three-character cap as the duration field above.
                view.Text = text.Remove(text.Length - 1);
            }
        }
    }
}
