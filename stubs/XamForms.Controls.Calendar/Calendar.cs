// Stand-in for XamForms.Controls.Calendar's Calendar (the package is not served here): a view that
// holds the month's look, the date range and the marked dates (SpecialDates) the pages set, and
// draws one month as text: a title with arrows to the month before and after, then a line a week,
// where a marked date reads [d] and a date outside MinDate..MaxDate reads (d).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class Calendar : ContentView
    {
        static BindableProperty Create<T>(string name, T defaultValue = default) => BindableProperty.Create(name, typeof(T), typeof(Calendar), defaultValue);

        public static readonly BindableProperty SpecialDatesProperty = Create<List<SpecialDate>>(nameof(SpecialDates));
        public static readonly BindableProperty MinDateProperty = Create<DateTime?>(nameof(MinDate));
        public static readonly BindableProperty MaxDateProperty = Create<DateTime?>(nameof(MaxDate));
        public static readonly BindableProperty StartDayProperty = Create(nameof(StartDay), DayOfWeek.Sunday);
        public static readonly BindableProperty MultiSelectDatesProperty = Create<bool>(nameof(MultiSelectDates));
        public static readonly BindableProperty DisableDatesLimitToMaxMinRangeProperty = Create<bool>(nameof(DisableDatesLimitToMaxMinRange));
        public static readonly BindableProperty ShowInBetweenMonthLabelsProperty = Create(nameof(ShowInBetweenMonthLabels), true);
        public static readonly BindableProperty ShowNumberOfWeekProperty = Create<bool>(nameof(ShowNumberOfWeek));
        public static readonly BindableProperty BorderColorProperty = Create(nameof(BorderColor), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = Create(nameof(BorderWidth), 3);
        public static readonly BindableProperty OuterBorderWidthProperty = Create(nameof(OuterBorderWidth), 3);
        public static readonly BindableProperty DatesFontSizeProperty = Create(nameof(DatesFontSize), 14d);
        public static readonly BindableProperty DatesFontFamilyProperty = Create<string>(nameof(DatesFontFamily));
        public static readonly BindableProperty DatesBackgroundColorOutsideMonthProperty = Create(nameof(DatesBackgroundColorOutsideMonth), Color.Default);
        public static readonly BindableProperty DatesTextColorOutsideMonthProperty = Create(nameof(DatesTextColorOutsideMonth), Color.Default);
        public static readonly BindableProperty SelectedBorderColorProperty = Create(nameof(SelectedBorderColor), Color.Default);
        public static readonly BindableProperty SelectedBorderWidthProperty = Create(nameof(SelectedBorderWidth), 3);
        public static readonly BindableProperty SelectedFontSizeProperty = Create(nameof(SelectedFontSize), 14d);
        public static readonly BindableProperty SelectedFontFamilyProperty = Create<string>(nameof(SelectedFontFamily));
        public static readonly BindableProperty DisabledBackgroundColorProperty = Create(nameof(DisabledBackgroundColor), Color.Default);
        public static readonly BindableProperty DisabledBorderColorProperty = Create(nameof(DisabledBorderColor), Color.Default);
        public static readonly BindableProperty DisabledBorderWidthProperty = Create(nameof(DisabledBorderWidth), 3);
        public static readonly BindableProperty DisabledTextColorProperty = Create(nameof(DisabledTextColor), Color.Default);
        public static readonly BindableProperty DisabledFontSizeProperty = Create(nameof(DisabledFontSize), 14d);
        public static readonly BindableProperty DisabledFontFamilyProperty = Create<string>(nameof(DisabledFontFamily));
        public static readonly BindableProperty TitleLabelFormatProperty = Create(nameof(TitleLabelFormat), "MMM yyyy");
        public static readonly BindableProperty TitleLabelFontSizeProperty = Create(nameof(TitleLabelFontSize), 24d);
        public static readonly BindableProperty TitleLabelFontFamilyProperty = Create<string>(nameof(TitleLabelFontFamily));
        public static readonly BindableProperty TitleLabelTextColorProperty = Create(nameof(TitleLabelTextColor), Color.Default);
        public static readonly BindableProperty TitleLeftArrowTextColorProperty = Create(nameof(TitleLeftArrowTextColor), Color.Default);
        public static readonly BindableProperty TitleLeftArrowBackgroundColorProperty = Create(nameof(TitleLeftArrowBackgroundColor), Color.Default);
        public static readonly BindableProperty TitleRightArrowTextColorProperty = Create(nameof(TitleRightArrowTextColor), Color.Default);
        public static readonly BindableProperty TitleRightArrowBackgroundColorProperty = Create(nameof(TitleRightArrowBackgroundColor), Color.Default);
        public static readonly BindableProperty WeekdaysTextColorProperty = Create(nameof(WeekdaysTextColor), Color.Default);
        public static readonly BindableProperty WeekdaysFontSizeProperty = Create(nameof(WeekdaysFontSize), 18d);
        public static readonly BindableProperty WeekdaysFontFamilyProperty = Create<string>(nameof(WeekdaysFontFamily));

        DateTime shown = DateTime.Today;
        readonly Label title = new Label();
        readonly StackLayout weeks = new StackLayout();

        public Calendar()
        {
            Button Arrow(string text, int months)
            {
                var arrow = new Button { Text = text };
                arrow.Clicked += (s, e) => { shown = shown.AddMonths(months); Draw(); };
                return arrow;
            }
            Content = new StackLayout { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Arrow("<", -1), title, Arrow(">", 1) } }, weeks } };
            PropertyChanged += (s, e) => { if (e.PropertyName is nameof(SpecialDates) or nameof(MinDate) or nameof(MaxDate) or nameof(StartDay) or nameof(TitleLabelFormat)) Draw(); };
            Draw();
        }

        /// <summary>
        /// Draw writes the shown month as text labels only. The colour, border, font, week-number
        /// and between-month-label properties are stored but never read here, whereas the library's
        /// calendar applies them to its grid of date buttons.
        /// </summary>
        void Draw()
        {
            var first = new DateTime(shown.Year, shown.Month, 1);
            title.Text = first.ToString(TitleLabelFormat, CultureInfo.InvariantCulture);
            var marked = (SpecialDates ?? new List<SpecialDate>()).Select(d => d.Date.Date).ToHashSet();
            string Day(DateTime d) => marked.Contains(d) ? $"[{d.Day}]" : d < MinDate?.Date || d > MaxDate?.Date ? $"({d.Day})" : d.Day.ToString();
            weeks.Children.Clear();
            var days = Enumerable.Range(0, DateTime.DaysInMonth(first.Year, first.Month)).Select(i => first.AddDays(i)).ToList();
            int lead = ((int)first.DayOfWeek - (int)StartDay + 7) % 7;
            // Each line holds only days of the shown month, so the first line is shorter by lead
            // and no days of the months around it appear, unlike the library, which fills its grid
            // with them. For example, a month starting on a Wednesday with StartDay Sunday gives
            // lead 3, so the first line holds the 1st to the 4th and the next starts at the 5th.
            for (int w = 0; w * 7 - lead < days.Count; w++)
                weeks.Children.Add(new Label { Text = string.Join(" ", days.Skip(Math.Max(0, w * 7 - lead)).Take(w == 0 ? 7 - lead : 7).Select(Day)) });
        }

        public List<SpecialDate> SpecialDates { get => (List<SpecialDate>)GetValue(SpecialDatesProperty); set => SetValue(SpecialDatesProperty, value); }
        public DateTime? MinDate { get => (DateTime?)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }
        public DateTime? MaxDate { get => (DateTime?)GetValue(MaxDateProperty); set => SetValue(MaxDateProperty, value); }
        public DayOfWeek StartDay { get => (DayOfWeek)GetValue(StartDayProperty); set => SetValue(StartDayProperty, value); }
        /// <summary>
        /// This stub has no way to select a date, so this flag changes nothing, unlike the library,
        /// where it lets several dates be selected at once.
        /// </summary>
        public bool MultiSelectDates { get => (bool)GetValue(MultiSelectDatesProperty); set => SetValue(MultiSelectDatesProperty, value); }
        public bool DisableDatesLimitToMaxMinRange { get => (bool)GetValue(DisableDatesLimitToMaxMinRangeProperty); set => SetValue(DisableDatesLimitToMaxMinRangeProperty, value); }
        public bool ShowInBetweenMonthLabels { get => (bool)GetValue(ShowInBetweenMonthLabelsProperty); set => SetValue(ShowInBetweenMonthLabelsProperty, value); }
        public bool ShowNumberOfWeek { get => (bool)GetValue(ShowNumberOfWeekProperty); set => SetValue(ShowNumberOfWeekProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int BorderWidth { get => (int)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public int OuterBorderWidth { get => (int)GetValue(OuterBorderWidthProperty); set => SetValue(OuterBorderWidthProperty, value); }
        public double DatesFontSize { get => (double)GetValue(DatesFontSizeProperty); set => SetValue(DatesFontSizeProperty, value); }
        public string DatesFontFamily { get => (string)GetValue(DatesFontFamilyProperty); set => SetValue(DatesFontFamilyProperty, value); }
        public Color DatesBackgroundColorOutsideMonth { get => (Color)GetValue(DatesBackgroundColorOutsideMonthProperty); set => SetValue(DatesBackgroundColorOutsideMonthProperty, value); }
        public Color DatesTextColorOutsideMonth { get => (Color)GetValue(DatesTextColorOutsideMonthProperty); set => SetValue(DatesTextColorOutsideMonthProperty, value); }
        public Color SelectedBorderColor { get => (Color)GetValue(SelectedBorderColorProperty); set => SetValue(SelectedBorderColorProperty, value); }
        public int SelectedBorderWidth { get => (int)GetValue(SelectedBorderWidthProperty); set => SetValue(SelectedBorderWidthProperty, value); }
        public double SelectedFontSize { get => (double)GetValue(SelectedFontSizeProperty); set => SetValue(SelectedFontSizeProperty, value); }
        public string SelectedFontFamily { get => (string)GetValue(SelectedFontFamilyProperty); set => SetValue(SelectedFontFamilyProperty, value); }
        public Color DisabledBackgroundColor { get => (Color)GetValue(DisabledBackgroundColorProperty); set => SetValue(DisabledBackgroundColorProperty, value); }
        public Color DisabledBorderColor { get => (Color)GetValue(DisabledBorderColorProperty); set => SetValue(DisabledBorderColorProperty, value); }
        public int DisabledBorderWidth { get => (int)GetValue(DisabledBorderWidthProperty); set => SetValue(DisabledBorderWidthProperty, value); }
        public Color DisabledTextColor { get => (Color)GetValue(DisabledTextColorProperty); set => SetValue(DisabledTextColorProperty, value); }
        public double DisabledFontSize { get => (double)GetValue(DisabledFontSizeProperty); set => SetValue(DisabledFontSizeProperty, value); }
        public string DisabledFontFamily { get => (string)GetValue(DisabledFontFamilyProperty); set => SetValue(DisabledFontFamilyProperty, value); }
        public string TitleLabelFormat { get => (string)GetValue(TitleLabelFormatProperty); set => SetValue(TitleLabelFormatProperty, value); }
        public double TitleLabelFontSize { get => (double)GetValue(TitleLabelFontSizeProperty); set => SetValue(TitleLabelFontSizeProperty, value); }
        public string TitleLabelFontFamily { get => (string)GetValue(TitleLabelFontFamilyProperty); set => SetValue(TitleLabelFontFamilyProperty, value); }
        public Color TitleLabelTextColor { get => (Color)GetValue(TitleLabelTextColorProperty); set => SetValue(TitleLabelTextColorProperty, value); }
        public Color TitleLeftArrowTextColor { get => (Color)GetValue(TitleLeftArrowTextColorProperty); set => SetValue(TitleLeftArrowTextColorProperty, value); }
        public Color TitleLeftArrowBackgroundColor { get => (Color)GetValue(TitleLeftArrowBackgroundColorProperty); set => SetValue(TitleLeftArrowBackgroundColorProperty, value); }
        public Color TitleRightArrowTextColor { get => (Color)GetValue(TitleRightArrowTextColorProperty); set => SetValue(TitleRightArrowTextColorProperty, value); }
        public Color TitleRightArrowBackgroundColor { get => (Color)GetValue(TitleRightArrowBackgroundColorProperty); set => SetValue(TitleRightArrowBackgroundColorProperty, value); }
        public Color WeekdaysTextColor { get => (Color)GetValue(WeekdaysTextColorProperty); set => SetValue(WeekdaysTextColorProperty, value); }
        public double WeekdaysFontSize { get => (double)GetValue(WeekdaysFontSizeProperty); set => SetValue(WeekdaysFontSizeProperty, value); }
        public string WeekdaysFontFamily { get => (string)GetValue(WeekdaysFontFamilyProperty); set => SetValue(WeekdaysFontFamilyProperty, value); }
    }
}
