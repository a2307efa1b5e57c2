/*
 * A reusable content view that styles its XAML-declared calendar control in code: white borders
 * and out-of-month dates, no week numbers, a full-month-and-year title, and black navigation
 * arrows.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPCalendarView : ContentView
    {
        public SPCalendarView()
        {
            // This must run first because it creates CalenderView from the XAML, so setting any
            // property below before it would hit a null field.
            InitializeComponent();

            CalenderView.BorderColor = Color.White;
            CalenderView.BorderWidth = 2;
            CalenderView.ShowNumberOfWeek = false;
            CalenderView.OuterBorderWidth = 0;
            CalenderView.DatesFontSize = 12;
            CalenderView.DatesTextColorOutsideMonth = Color.White;
            CalenderView.TitleLabelFontSize = 15;
            CalenderView.SelectedBorderColor = Color.White;
            CalenderView.TitleLabelFormat = "MMMM yyyy";
            CalenderView.SelectedFontSize = 12;
            CalenderView.TitleLeftArrowTextColor = Color.Black;
            CalenderView.TitleRightArrowTextColor = Color.Black;
            CalenderView.WeekdaysFontSize = 14;
        }
    }
}
