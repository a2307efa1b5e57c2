using System;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;

namespace Velvetec.Helpers
{
    /// <summary>
    /// A clock that ticks once a second: down from the total to 0, or (isCountUp) up from
    /// startFrom to the total. RemainTime is in seconds; each tick raises PropertyChanged.
    /// </summary>
    public class Countdown : INotifyPropertyChanged
    {
        double remainTime;
        int run;

        public event PropertyChangedEventHandler PropertyChanged;

        public double RemainTime
        {
            get => remainTime;
            private set
            {
                remainTime = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RemainTime)));
            }
        }

        public void StartUpdating(int totalSeconds, bool isCountUp, int startFrom = 0, double step = 1)
        {
            int thisRun = ++run;
            RemainTime = isCountUp ? startFrom : totalSeconds;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (thisRun != run)
                {
                    return false;
                }
                RemainTime = isCountUp ? Math.Min(totalSeconds, RemainTime + step) : Math.Max(0, RemainTime - step);
                return thisRun == run && (isCountUp ? RemainTime < totalSeconds : RemainTime > 0);
            });
        }

        /// <summary>Stops the ticks; RemainTime keeps its last value.</summary>
        public void StopUpdating() => run++;
    }

    /// <summary>Shows a Countdown's seconds as "01 : 05 : 09".</summary>
    public class CountdownConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Utility.setHourMinDisplay((int)System.Convert.ToDouble(value ?? 0, CultureInfo.InvariantCulture));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Utility.getSecondsfromTimespan(((string)value ?? "").Replace(" ", ""));
    }
}
