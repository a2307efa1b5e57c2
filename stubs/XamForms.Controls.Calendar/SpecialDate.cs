// Stand-in for XamForms.Controls.Calendar's SpecialDate, BackgroundPattern and Pattern (the package
// is not served here): a date the calendar marks, with the colours and fill it is marked with.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class SpecialDate
    {
        public SpecialDate(DateTime date) => Date = date;

        public DateTime Date { get; set; }
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public bool Selectable { get; set; }
        public BackgroundPattern BackgroundPattern { get; set; }
    }

    public class BackgroundPattern
    {
        public BackgroundPattern(int columns) => Columns = columns;

        public int Columns { get; }
        public List<Pattern> Pattern { get; set; }
    }

    public class Pattern
    {
        public Color Color { get; set; }
        public float WidthPercent { get; set; }
        public float HightPercent { get; set; }
    }
}
