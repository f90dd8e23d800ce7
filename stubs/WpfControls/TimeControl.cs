// Stand-in for a third-party control that cannot be had (the WorkDayManager3 time picker),
// written for this project from the way DorbeRex uses it.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WorkDayManager3.WPF.UserControls
{
    /// <summary>
    /// A time-of-day picker: an hour and a minute drop-down. It is empty (null) until both are
    /// chosen; the date part of the value is kept from the last value set, or today.
    /// </summary>
    public class TimeControl : UserControl
    {
        private readonly ComboBox hours = new ComboBox { Width = 50, ItemsSource = Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToList() };
        private readonly ComboBox minutes = new ComboBox { Width = 50, ItemsSource = Enumerable.Range(0, 60).Select(m => m.ToString("00")).ToList() };
        private DateTime date = DateTime.Today;

        /// <summary>Lays out "hh : mm".</summary>
        public TimeControl()
        {
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { hours, new Label { Content = ":" }, minutes } };
        }

        /// <summary>The chosen time on the kept date, or null when no hour or minute is chosen.</summary>
        public DateTime? DateTimeValue
        {
            get
            {
                if (hours.SelectedIndex < 0 || minutes.SelectedIndex < 0)
                    return null;
                return date.Date.AddHours(hours.SelectedIndex).AddMinutes(minutes.SelectedIndex);
            }
            set
            {
                if (value.HasValue)
                    date = value.Value.Date;
                hours.SelectedIndex = value.HasValue ? value.Value.Hour : -1;
                minutes.SelectedIndex = value.HasValue ? value.Value.Minute : -1;
            }
        }
    }
}
