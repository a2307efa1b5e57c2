namespace Velvetec.Helpers
{
    public static partial class Utility
    {
        /// <summary>
        /// Formats the date; with useExtendedSpecifiers, "nn" becomes the day's ordinal suffix
        /// ("st", "nd", "rd", "th") and "NN" the same in capitals, as the events page's dates read.
        /// </summary>
        public static string ToString(this System.DateTime dateTime, string format, bool useExtendedSpecifiers)
        {
            var text = dateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
            return useExtendedSpecifiers
                ? text.Replace("nn", dateTime.Day.ToOccurrenceSuffix().ToLower()).Replace("NN", dateTime.Day.ToOccurrenceSuffix().ToUpper())
                : text;
        }

        /// <summary>The ordinal suffix of a number: 1 "st", 2 "nd", 3 "rd", 11 to 13 and the rest "th".</summary>
        public static string ToOccurrenceSuffix(this int number)
        {
            if (number % 100 is 11 or 12 or 13)
                return "th";
            return (number % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" };
        }
    }
}
